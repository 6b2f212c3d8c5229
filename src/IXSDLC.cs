using UnityEngine;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.Profile;
using ddNet.Logic.IXS.Model;


/// <summary>
/// This class extends the DLCBase class.
/// </summary>
public class IXSDLC : DLCBase {

    /// <summary>
    /// Activating this content initialises the shared content manager for this game's model types.
    /// </summary>
    protected override void ActivateAction()
    {
        DLCManagerBase<Game, Player, Statistics>._.Init();
    }
}
