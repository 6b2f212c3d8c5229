/*
 * Handles a player of a known game being handed to the AI. The bridge applies the takeover to that
 * game's data. If the player taken over is local, the scores and end-game screen are shown and the
 * menu panel slides out. Unknown game ids are skipped and the promise still resolves.
 */
using System;
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using ddNet.Logic.IXS.Model;
using Promises;
namespace Assets.Scripts.Commands.Displays
{
    public class DisplayAiTakeOverCommand : ICommand
    {
        private Guid _takeOverId;
        private Guid gameId;

        public DisplayAiTakeOverCommand(Guid takeOverId, Guid gameid)
        {
            _takeOverId = takeOverId;
            gameId = gameid;
        }
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // Guards the lookups below, so a takeover for a game no longer held does nothing.
                if (zfMonoBehaviourSingleton<GameHolderBase<Game,Player,Statistics>>.Instance.Games.ContainsKey(gameId))
                {
                    GameControllerBridge.AiTakeOver(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data, _takeOverId, zfMonoBehaviourSingleton<MessageManager>.Instance);
                    // A local player taken over by the AI is out of the game and sees its end.
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].LocalPlayers.Contains(_takeOverId))
                    {
                        // Scores are built from the current game's data rather than the game
                        // looked up by gameId.
                        zfMonoBehaviourSingleton<ScoresManager>.Instance.Init(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data, true);
                        zfMonoBehaviourSingleton<MainGameScreenManager>._.DisplayEndGame();
                        zfMonoBehaviourSingleton<MainGameScreenManager>._.MenuTweener.StartTransition("Exit");
                        def.Resolve();
                    }

                }
                // Reached on every path that does not throw, including when the game id is
                // unknown.
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
