/*
 * Binds the generic game invite notification to this game's Game, Player and Statistics types.
 */
using ddNet.Logic.IXS.Model;

public class IXSGameInviteNotification : GameInviteNotificationBase<Game, Player, Statistics>
{
}
