using UnityEngine;
using ddNet.BaseLogic.Profile;
using ddNet.Logic.IXS.Model;

/// <summary>
/// This class extends the DLCManagerBase class.
/// </summary>
public class IXSDLCManager : DLCManagerBase<Game, Player, Statistics>
{
}
