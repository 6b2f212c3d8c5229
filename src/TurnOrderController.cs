/*
 * Assigns each player Guid a panel from a fixed serialized array and stacks the panels vertically
 * in turn order. It also drives the waiting and ready indicators and the interaction flag from the
 * current game data. Setup builds the Guid-to-panel dictionary and must run before any method that
 * reads it. UpdateTurnOrder compares the current first player with startPlayer, recorded at the
 * last layout. If they differ, it reveals rank badges one by one, then moves the panels to their
 * new slots and resolves its promise afterwards.
 */
using ddNet.Logic.IXS.Model;
using _DDNetLibs;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TurnOrderController : zfMonoBehaviourSingleton<TurnOrderController>
{
    /// <summary>
    /// Written only by SetInteraction.
    /// </summary>
    public bool InteractionAllowed { get; private set; }

    /// <summary>
    /// Must hold at least as many panels as there are players, or Setup indexes past the end.
    /// </summary>
    [SerializeField] PlayerStatsController[] playerInfos;
    Dictionary<Guid, PlayerStatsController> playerInfoDict;
    /// <summary>
    /// First player of PlayerOrder at the last layout; UpdateTurnOrder re-lays out only when this
    /// differs.
    /// </summary>
    Guid startPlayer;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Throws for a Guid not registered by Setup.
    /// </summary>
    public PlayerStatsController GetPlayerInfo(Guid playerID)
    {
        return playerInfoDict[playerID];
    }

    /// <summary>
    /// Panels are bound in PlayerGuidsSorted order, so each player keeps the same panel. Their
    /// vertical slots follow PlayerOrder instead. Surplus panels are hidden.
    /// </summary>
    public void Setup()
    {
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        playerInfoDict = new Dictionary<Guid, PlayerStatsController>();
        var count = 0;
        for (int i = 0; i < data.Data.PlayerGuidsSorted.Count; i++)
        {
            playerInfoDict.Add(data.Data.PlayerGuidsSorted[i], playerInfos[count]);
            playerInfos[count].gameObject.SetActive(true);
            playerInfos[count].HideScoreBoard();
            count++;
        }
        for (int i = count; i < playerInfos.Length; i++)
        {
            playerInfos[i].gameObject.SetActive(false);
        }

        var positions = GetPositions(data.Data.PlayerOrder.Count);
        startPlayer = data.Data.PlayerOrder[0];
        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            var info = playerInfoDict[data.Data.PlayerOrder[i]];
            info.Setup(data.Data.Players[data.Data.PlayerOrder[i]], true);
            info.SetPosition(positions[i]);
            info.Init();
        }
        zfMonoBehaviourSingleton<CommerceController>.Instance.SetActiveMarker(false);
        SetInteraction(false);
        zfMonoBehaviourSingleton<ScoringController>.Instance.SetInteraction(false);
    }

    public void HideScoreBoard()
    {
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            var info = playerInfoDict[data.Data.PlayerOrder[i]];
            info.HideScoreBoard();
        }
    }

    /// <summary>
    /// Every player except the active local one shows a waiting indicator. Those no longer listed
    /// in AwaitingInputFromPlayers are also marked ready.
    /// </summary>
    public void WaitForPlayers()
    {
        Db.LogWarning("WAIT FOR PLAYERS!");
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            if (data.Data.PlayerOrder[i] != zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer)
            {
                var info = playerInfoDict[data.Data.PlayerOrder[i]];
                info.ShowWaitingIndicator(true);
                if (!data.Data.AwaitingInputFromPlayers.Contains(data.Data.PlayerOrder[i]))
                {
                    info.ShowPlayerReady();
                }
            }
        }
    }

    public void PlayersReady()
    {
        Db.LogWarning("PLAYERS READY!");
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            var info = playerInfoDict[data.Data.PlayerOrder[i]];
            info.ShowWaitingIndicator(false);
        }
    }

    /// <summary>
    /// In the Purchasing phase, players up to and including PlayerId in turn order are marked ready
    /// and later ones lose their indicator. With order A, B, C and PlayerId B, A and B show ready
    /// and C is cleared. In other phases, a player is ready when not awaited or when it is
    /// PlayerId.
    /// </summary>
    public void CheckReady(Guid PlayerId)
    {
        Db.LogWarning("CHECK READY!");
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        var foundActive = false;
        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            var info = playerInfoDict[data.Data.PlayerOrder[i]];
            info.ShowWaitingIndicator(true);
            if (data.Data.GamePhase == GamePhase.Purchasing)
            {
                if (!foundActive)
                {
                    info.ShowPlayerReady();
                    if (data.Data.PlayerOrder[i] == PlayerId)
                        foundActive = true;
                }
                else
                {
                    info.ShowWaitingIndicator(false);
                }
            }
            else
            {
                if (!data.Data.AwaitingInputFromPlayers.Contains(data.Data.PlayerOrder[i]) || data.Data.PlayerOrder[i] == PlayerId)
                {
                    info.ShowPlayerReady();
                }
                else
                {
                    info.ShowWaitingIndicator(false);
                }
            }
        }
    }

    /// <summary>
    /// Applies the flag to every panel in the array, hidden ones included. Disabling also closes
    /// the tile view and the tile bag info.
    /// </summary>
    public void SetInteraction(bool interactable)
    {
        Db.LogWarning("SET INTERACTION: " + interactable);
        InteractionAllowed = interactable;
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].Interactable = interactable;
        }
        if (!interactable)
        {
            zfMonoBehaviourSingleton<TileViewController>.Instance.Hide();
            zfMonoBehaviourSingleton<TileBagInfoController>.Instance.Hide();
        }
    }

    /// <summary>
    /// Re-applies player data to each panel, passing false where Setup passes true.
    /// </summary>
    public void UpdateInfos()
    {
        var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

        for (int i = 0; i < data.Data.PlayerOrder.Count; i++)
        {
            var info = playerInfoDict[data.Data.PlayerOrder[i]];
            info.Setup(data.Data.Players[data.Data.PlayerOrder[i]], false);
        }
    }

    /// <summary>
    /// If the first player is unchanged since the last layout, the promise resolves at once with no
    /// animation.
    /// </summary>
    public Promise UpdateTurnOrder()
    {
        var def = new Deferred();
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        if (startPlayer == game.Data.PlayerOrder[0])
        {
            def.Resolve();
        }
        else
        {
            // Ranking list: PlayerOrder[0] is seeded first whatever its score. Each later player
            // is inserted before the first entry with a lower score, so ties land after earlier
            // equals. Scores P0 = 5, P1 = 8, P2 = 5 give [P1, P0, P2].
            var orderedPlayers = new List<Guid>();
            orderedPlayers.Add(game.Data.PlayerOrder[0]);
            
            for (int i = 1; i < game.Data.PlayerOrder.Count; i++)
            {
                var score = game.Data.Players[game.Data.PlayerOrder[i]].Score;
                var added = false;
                for (int j = 0; j < orderedPlayers.Count; j++)
                {
                    // The added flag limits insertion to the first match; the loop then runs on
                    // over the grown list without inserting again.
                    if (score > game.Data.Players[orderedPlayers[j]].Score && !added)
                    {
                        orderedPlayers.Insert(j, game.Data.PlayerOrder[i]);
                        added = true;
                    }
                }
                if (!added)
                    orderedPlayers.Add(game.Data.PlayerOrder[i]);
            }

            // Competition ranking, so tied players share a rank. Scores 8, 5, 5, 3 give ranks 1,
            // 2, 2, 4: rank becomes i + 2 only when the next score differs.
            var rank = 1;
            float addTime = 0f;
            for (int i = 0; i < orderedPlayers.Count; i++)
            {
                var info = playerInfoDict[orderedPlayers[i]];
                // Copies rank so each delayed lambda gets the value from its own iteration.
                int tempRank = rank;
                Run.After(addTime, () => { info.AddBadge(tempRank); });
                if (i < orderedPlayers.Count - 1)
                {
                    if (game.Data.Players[orderedPlayers[i]].Score != game.Data.Players[orderedPlayers[i + 1]].Score)
                    {
                        rank = i + 2;
                    }
                }
                // Badges appear one after another, 0.75 GUI durations apart.
                addTime += zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration* 0.75f;
            }

            // Adds a pause of 1.25 GUI durations after the last badge before the panels start
            // moving.
            addTime += zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration* 1.25f;

            Run.After(addTime, () =>
            {
                var positions = GetPositions(game.Data.PlayerOrder.Count);
                startPlayer = game.Data.PlayerOrder[0];
                for (int i = 0; i < game.Data.PlayerOrder.Count; i++)
                {
                    var info = playerInfoDict[game.Data.PlayerOrder[i]];
                    // The panel in the last slot is raised to the top of the draw order and
                    // follows a curve, while the others move directly.
                    if (i == game.Data.PlayerOrder.Count - 1)
                    {
                        info.transform.SetAsLastSibling();
                        info.AnimateCurvePosition(positions[i]);
                    }
                    else
                    {
                        info.AnimatePosition(positions[i]);
                    }
                }
                // Resolves 2 GUI durations after the moves start.
                Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*2f, () => def.Resolve());
            });
        }
        return def.Promise();
    }

    /// <summary>
    /// Slots are 66 units apart, centred on y = 0, top first. A count of 3 gives 66, 0, -66, and 4
    /// gives 99, 33, -33, -99.
    /// </summary>
    private Vector2[] GetPositions(int count)
    {
        Vector2[] positions = new Vector2[count];
        var offset = (count - 1) * 33;
        for (int i = 0; i < count; i++)
        {
            positions[i] = new Vector2(0, offset);
            offset -= 66;
        }

        return positions;
    }

    public void HighlightCurrentPlayer()
    {
        // Throws if the active local player has no panel.
        playerInfoDict[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer].HighlightPlayer();
    }
}
