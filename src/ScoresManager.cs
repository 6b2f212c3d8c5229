/*
 * Singleton whose Init takes a game and a flag and does nothing.
 */
using ddNet.Logic.IXS.Model;

public class ScoresManager : zfMonoBehaviourSingleton<ScoresManager>
{
    public void Init(Game game, bool boolean)
    {
    }
}
