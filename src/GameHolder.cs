using ddNet.BaseLogic.Mechanics.Achievements;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using ddNet.Mechanics;
using Assets.Scripts.UIScripts;
using I2.Loc;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using Assets._DDNetLibs.Net;

/// <summary>
/// Binds the generic holder to this game's Game, Player and Statistics model types.
/// </summary>
public class GameHolder : GameHolderBase<Game, Player, Statistics>
{
}
