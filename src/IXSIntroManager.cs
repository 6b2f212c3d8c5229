using ddNet.Logic.IXS.Model;


/// <summary>
/// This class extends the IntroManagerBase class and plays the theme once loading is complete.
/// </summary>
public class IXSIntroManager : IntroManagerBase<Game, Player, Statistics>
{
    /// <summary>
    /// The theme starts before the base completion logic runs, so it is already playing when that
    /// logic carries on.
    /// </summary>
    protected override void OnLoadComplete()
    {
        SoundManager.Instance.Play("Theme");
        base.OnLoadComplete();
    }
}
