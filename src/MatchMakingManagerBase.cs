/*
 * Starts listening in Start for match-found notifications. Joining or cancelling the queue sends a
 * signal to the game hub. The new-game screen switches into or out of its ranked state only once
 * the server confirms. When a match is found, the ranked state is left at once and the game is
 * fetched by id. It is then stored in the shared game holder, with the signed-in account as its
 * only local player and no AI players, and reloaded on the menu screen.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;

/// <summary>
/// Ranked matchmaking: join the queue, leave it, and when the server pushes a match found, open the
/// new game on the match screen.
/// </summary>
public abstract class MatchMakingManagerBase<T, Q, R> : zfMonoBehaviourSingleton<MatchMakingManagerBase<T, Q, R>>
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    private void Start()
    {
        LPManager.Instance.AddListener(typeof(NotifyMatchFoundMessage), (sender, args) => MatchFound(((NotifyMatchFoundMessage)args.Message).GameId));
    }

    /// <summary>
    /// Empty here; derived classes may override it.
    /// </summary>
    public virtual void InvitePlayerForGame(string playerid)
    {
    }

    public void JoinQueueClicked()
    {
        SoundManager.Instance.Play("Click");
        MessageManager.GameHub.JoinQueue(new JoinQueueSignal { GameRequestCount = 1 })
            .Done(() => NewGameManager.Instance.EnterRankedClicked());
    }

    public void CancelQueueClicked()
    {
        SoundManager.Instance.Play("Click");
        MessageManager.GameHub.CancelMatchMaking(new CancelMatchMakingSignal { GamePrefix = zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix })
            .Done(() => NewGameManager.Instance.ExitRankedClicked());
    }

    private void MatchFound(Guid gameId)
    {
        NewGameManager.Instance.ExitRankedClicked();
        MessageManager.GameHub.Game(new GameSignal { GameId = gameId }).Done(reply =>
        {
            // The reply's game is cast through object to the concrete game type, and the cast
            // throws if the server sends a different type.
            var game = (T)(object)reply.Game;
            // Assignment through the indexer replaces a game already held under this id instead of
            // raising a duplicate-key error.
            GameHolderBase<T, Q, R>.Instance.Games[gameId] = new GameData<T, Q, R>
            {
                Data = game,
                LocalPlayers = new List<Guid> { zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id },
                AiPlayers = new List<Guid>()
            };
            MenuScreenManagerBase<T, Q, R>.Instance.ReloadGame(game);
        });
    }
}
