/*
 * Binds the generic game holder to the Game, Player and Statistics model types.
 */
using ddNet.Logic.IXS.Model;

public class GameHolder : GameHolderBase<Game, Player, Statistics>
{
}
