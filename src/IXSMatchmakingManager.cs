using Assets.Scripts.IXSHubs;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals.AsyncMatchmaking;
using ddNet.BaseLogic.ddNetMessaging.Signals.Profile;
using Promises;
using Assets.Scripts;
using Assets2.Scripts.Net;

using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using _DDNetLibs.Base;
using _DDNetLibs.rMobile.Core;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.IXS.Model;
using _DDNetLibs.Net;

/// <summary>
/// This class extends the MatchMakingManagerBase class.
/// </summary>
public class IXSMatchmakingManager : MatchMakingManagerBase<Game, Player, Statistics>
{
    /// <summary>
    /// Left empty, so direct invites from matchmaking do nothing in this game.
    /// </summary>
    public override void InvitePlayerForGame(string playerid)
    {
    }
}
