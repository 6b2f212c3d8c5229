/*
 * Supplies the extra setup step run when the current game changes: the game is registered in the
 * GameHolderBase table under its id.
 */
using System;
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Model;

public class RequestChangeGameCommand : Assets.Scripts.Commands.Requests.RequestChangeGameCommandBase
    {
        public RequestChangeGameCommand(Guid gameid)
            : base(gameid)
        {
        }

        #region Implementation of CommandBase
        
        protected override void AdditionalGameSetupStep(IBaseGameBase game)
        {
            // A new GameData replaces any entry already held under this id; the cast throws if
            // game is not a Game.
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>();
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[game.Id].Data =
                (Game)game;
        }
        #endregion
    }
