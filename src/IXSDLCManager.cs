using UnityEngine;
using Assets2.Scripts.Net;
using ddNet.BaseLogic.ddNetMessaging.Signals.DLC;
using ddNet.BaseLogic.DLC;
using ddNet.BaseLogic.Profile;
using ddNet.Logic.IXS.Model;
using _DDNetLibs.rMobile.Core;

/// <summary>
/// This class extends the DLCManagerBase class.
/// </summary>
public class IXSDLCManager : DLCManagerBase<Game, Player, Statistics>
{
}
