using Assets._DDNetLibs.Net.SignalRHubs;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.Logic.IXS.Model;
using Promises;

namespace Assets.Scripts.IXSHubs
{
    /// <summary>This game's server hub: the shared game calls plus the end of a turn.</summary>
    public class garvoVoGameIXSHub : GameHubBase<GameReplySignal<Game>, MyGamesReplySignal<Game>, IXSAdditionalData>
    {
        public garvoVoGameIXSHub()
            : base("ddNetGameIXSHub")
        {
        }

        /// <summary>Sends the moves queued during the turn together with its end; fails if the server refuses one.</summary>
        public Promise EndTurn(EndTurnSignal signal)
        {
            var def = new Deferred();
            ddNetSignalRHubRunner.Execute<GameCommandReplySignal, EndTurnSignal>(this, "EndTurn", signal)
                .Done(reply =>
                {
                    if (reply != null && reply.Success)
                    {
                        def.Resolve();
                    }
                    else
                    {
                        global::_DDNetLibs.Db.LogWarning("EndTurn refused: " + (reply != null ? reply.Error : "no reply"));
                        def.Reject();
                    }
                })
                .Fail(() => def.Reject());
            return def.Promise();
        }
    }
}
