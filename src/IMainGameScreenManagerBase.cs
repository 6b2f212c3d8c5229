/*
 * Shared logic for the in-game screen: toggling the menu and chat panels, tearing down a finished
 * or left game, sending match start and stop analytics events, surrender and small-profile popups,
 * and saving local games. Game state is read through the concrete game holder for Game, Player and
 * Statistics rather than the type parameters. End_Reason links the handlers: the quit and
 * surrender handlers set it, and SendMatchStopToAmplitude sends it. The tutorial properties feed
 * the mode field of both events. Saving on focus loss or quit happens only while CurrentGameGuid
 * is not empty, and EndGame clears it.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using System.Collections.Generic;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands;
using Assets.Scripts.Shared;
using System.Linq;

using ddNet.BaseLogic.AI;
using ddNet.Logic.IXS.AI;
using ddNet.Logic.IXS.Model;
using I2.Loc;
using Assets._DDNetSharedScripts.Amplitude;
using Assets._DDNetSharedScripts.Amplitude.Events;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.Profile;
using _DDNetLibs;
using UnityEngine;
using UnityEngine.UI;

public abstract partial class IMainGameScreenManagerBase<T, TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<T> where T : MonoBehaviour where TGame : IBaseGame<TGame, TPlayer, TStatistics> where TPlayer : IBasePlayer<TPlayer, TStatistics> where TStatistics : IGameStatistics
{
    public zfUGUITweener MenuTweener;
    /// <summary>
    /// Kept in step with MenuTweener's Enter and Exit transitions by the handlers below.
    /// </summary>
    public bool menuShown;
    public bool chatShown;

    public zfUGUITweener ChatTweener;
    public Toggle GameFxToggle;
    public Toggle GameMusicToggle;

    /// <summary>
    /// The quit handlers replace it only when it equals string.Empty, so a value already set, such
    /// as "resign", is kept for the stop event; a null value is not replaced.
    /// </summary>
    public string End_Reason;

    public TGame LastStadium { get; set; }
    /// <summary>
    /// When true, surrendering skips the confirmation popup; the ready-to-play command clears it
    /// once the game has started.
    /// </summary>
    public bool Reloading { get; set; }
    public bool SkipAnimations { get; set; }
    public bool InTutorial { get; set; }
    public int Tutorial { get; set; }
    /// <summary>
    /// Sent as two digits after Tutorial, e.g. Tutorial 2 and step 5 give "205".
    /// </summary>
    public int TutorialStep { get; set; }
    public bool TutorialDone { get; set; }
    public float TimeInSession { get; set; }
    protected IMainGameScreenManagerBase()
    { }

    
    /// <summary>
    /// toRunning chooses whether the menu opens on the running games list afterwards.
    /// </summary>
    public void EndGame(bool toRunning)
    {
        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            zfMonoBehaviourSingleton<AmplitudeManager>.Instance.InGame = false;
        }

        // Only a local game is saved, and only if current game data and its Data are present.
        if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData() != null)
        {
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data != null)
            {
                var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
                if (game != null)
                {
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[game.Id].IsLocal)
                    {
                        SaveLocalGame();
                    }
                }
            }
        }

        zfMonoBehaviourSingleton<YesNoActionPanelManager>._.Hide();
        // Children are gathered first and destroyed in a second loop, so the transform's child
        // list is not enumerated while it is being changed.
        var list = new List<GameObject>();
        foreach (Transform trans in zfMonoBehaviourSingleton<MovementLayerManager>._.transform)
        {
            list.Add(trans.gameObject);
        }
        foreach (var go in list)
        {
            Destroy(go);
        }
        // The rest of the teardown runs in the transition callback, behind the loading screen.
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
        {
            SoundManager.Instance.StopAllSounds();
            zfMonoBehaviourSingleton<AIHolderBase<IAIObject<IIXSAI, Game>, IIXSAI, Game>>._.ClearAIInstances();

            zfMonoBehaviourSingleton<AchievementsManager>.Instance.UnlockQueuedAchievements(true, true);

            // Clearing this stops OnApplicationFocus and OnApplicationQuit from saving, and tells
            // a pending ready-to-play command not to start the game.
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid = System.Guid.Empty;
            zfMonoBehaviourSingleton<MessageManager>._.EmptyQueues();

            // Both branches stop the game music and show the menu background; they differ only in
            // the FullyLoaded argument and in opening the running games list.
            if (!toRunning)
            {
                SoundManager.Instance.StopPlayingGameMusic();
                zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBars", () =>
                {
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.FullyLoaded(true);
                });
            }
            else
            {
                SoundManager.Instance.StopPlayingGameMusic();
                zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBars", () =>
                {
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.FullyLoaded(false);
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.RunningClicked();
                });
            }
        });
    }

    /// <summary>
    /// Expects current game data to exist whenever the analytics manager does.
    /// </summary>
    protected void SendMatchStartToAmplitude()
    {
        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            var _game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            var d = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
            var mode = "not_applicable";
            if (InTutorial)
            {
                mode = "Tuto_" + Tutorial;
            }
            int localPlayerCount = 0;
            int AICount = 0;
            // Here every non-AI player counts as local; the stop event counts differently.
            foreach (var p in _game.Players)
            {
                if (p.Value.IsAI)
                {
                    ++AICount;
                }
                else
                {
                    ++localPlayerCount;
                }
            }
            string winner = "null";
            if (_game.MetaGameInfos.WinnerId != System.Guid.Empty)
            {
                if (d.LocalPlayers.Contains(_game.MetaGameInfos.WinnerId))
                {
                    winner = "victory";
                }
                else
                {
                    winner = "defeat";
                }

            }
            // Each AI's difficulty is taken from which configured AI name its name contains,
            // checked in order easy, medium, else hard; e.g. two AIs matching the first name and
            // neither name give "easy,hard" once the trailing comma is removed.
            string diffs = string.Empty;
            foreach (Player player in _game.Players.Values)
            {
                if (player.IsAI)
                {
                    if (player.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[0]))
                    {
                        diffs = diffs + "easy,";
                    }
                    else if (player.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[1]))
                    {
                        diffs = diffs + "medium,";
                    }
                    else
                    {
                        diffs = diffs + "hard,";
                    }

                }
            }
            if (diffs.Length == 0)
            {
                diffs = "not_applicable";
            }
            else
            {
                diffs = diffs.Remove(diffs.Length - 1);
            }
            bool challenge = true;
            // Only one hour or more of additional time per turn counts as a challenge; 30 minutes
            // gives 0.5 hours and false.
            if (_game.MetaGameInfos.AdditionalTimePerTurn.TotalHours < 1)
            {
                challenge = false;
            }
            // A game with recorded turn steps is reported as resumed; only a game with none is
            // classified by its type, and types not listed stay "resume".
            string joinWay = "resume";
            if (_game.TurnSteps == null || _game.TurnSteps.Count == 0)
            {
                if (_game.MetaGameInfos.GameType == GameType.Local)
                {
                    joinWay = "create";
                }
                else if (_game.MetaGameInfos.GameType == GameType.Automatch)
                {
                    joinWay = "matchmaking";
                }
                else if (_game.MetaGameInfos.GameType == GameType.OnlineInvite)
                {
                    // The player listed first in Players is treated as the one who sent the
                    // invite.
                    if (_game.Players.Keys.First() == zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId)
                    {
                        joinWay = "inviteSent";
                    }
                    else
                    {
                        joinWay = "inviteReceived";
                    }

                }
            }
            // A tutorial always reports "create", overriding the type-based choice.
            if (InTutorial)
            {
                joinWay = "create";
            }
            if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
            {
                // The online flag is true for every game type except Local and OnlineClosed.
                zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Match_Start(_game.Id.ToString(), _game.MetaGameInfos.GameType.ToString(), mode, "null", (localPlayerCount).ToString(), (AICount).ToString(), joinWay, diffs, (!(_game.MetaGameInfos.GameType == GameType.Local || _game.MetaGameInfos.GameType == GameType.OnlineClosed)).ToString(), InTutorial.ToString(), challenge.ToString(), (_game.MetaGameInfos.GameType == GameType.OnlineInvite).ToString(), (_game.MetaGameInfos.GameType == GameType.Automatch).ToString()));
            }
        }
    }

    /// <summary>
    /// Called by the quit handlers before they ask to return to the menu, so End_Reason must
    /// already be set.
    /// </summary>
    public void SendMatchStopToAmplitude()
    {
        if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
        {
            var _game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            var d = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
            var mode = "not_applicable";
            if (InTutorial)
            {
                // Leaving an unfinished tutorial also reports the step it was quit at.
                if (!TutorialDone)
                {
                    var step = Tutorial.ToString() + TutorialStep.ToString("00");
                    zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Tutorial_Step("Tutorial_" + step, step, "quit", "false"));
                }
                mode = "Tuto_" + Tutorial;
            }

            int localPlayerCount = 0;
            int AICount = 0;
            foreach (var p in _game.Players)
            {
                // An AI-controlled player who is also in LocalPlayers counts as local and is left
                // out of the difficulty list.
                if (p.Value.IsAI && !d.LocalPlayers.Contains(p.Key))
                {
                    ++AICount;
                }
                else
                {
                    ++localPlayerCount;
                }
            }

            string winner = "null";
            if (_game.MetaGameInfos.WinnerId != System.Guid.Empty)
            {
                if (d.LocalPlayers.Contains(_game.MetaGameInfos.WinnerId))
                {
                    winner = "victory";
                }
                else
                {
                    winner = "defeat";
                }
            }

            string diffs = string.Empty;
            foreach (Player player in _game.Players.Values)
            {
                if (player.IsAI && !d.LocalPlayers.Contains(player.Id))
                {
                    if (player.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[0]))
                    {
                        diffs = diffs + "easy,";
                    }
                    else if (player.Name.Contains(zfMonoBehaviourSingleton<ParameterHolder>.Instance.AINames[1]))
                    {
                        diffs = diffs + "medium,";
                    }
                    else
                    {
                        diffs = diffs + "hard,";
                    }
                }
            }
            if (diffs.Length == 0)
            {
                diffs = "not_applicable";
            }
            else
            {
                diffs = diffs.Remove(diffs.Length - 1);
            }

            bool challenge = true;
            if (_game.MetaGameInfos.AdditionalTimePerTurn.TotalHours < 1)
            {
                challenge = false;
            }
            // The highest score among local players, starting at 0, so a negative score reports 0
            // and no local players reports 0.
            float highscore = 0;
            if (d.LocalPlayers.Count > 0)
            {
                foreach (var p in d.LocalPlayers)
                {
                    if (_game.Players[p].Score > highscore)
                    {
                        highscore = _game.Players[p].Score;
                    }
                }
            }
            if (zfMonoBehaviourSingleton<AmplitudeManager>.Instance != null)
            {
                zfMonoBehaviourSingleton<AmplitudeManager>.Instance.SendAmplitudeEvent(new Match_Stop(_game.MetaGameInfos.GameType.ToString(), mode, "null", (localPlayerCount).ToString(), (AICount).ToString(), End_Reason, winner, diffs, (!(_game.MetaGameInfos.GameType == GameType.Local || _game.MetaGameInfos.GameType == GameType.OnlineClosed)).ToString(), InTutorial.ToString(), challenge.ToString(), (_game.MetaGameInfos.GameType == GameType.OnlineInvite).ToString(), (_game.MetaGameInfos.GameType == GameType.Automatch).ToString(), _game.CurrentRoundIndex.ToString(), highscore.ToString()));
            }
        }
    }

    /// <summary>
    /// Differs from ToMainMenuClicked only in leaving replay controls as they are and passing true
    /// to RequestBackToMenu.
    /// </summary>
    public void ToRunningGamesClicked()
    {
        if (End_Reason == string.Empty)
        {
            End_Reason = "quit";
        }
        menuShown = false;
        MenuTweener.StartTransition("Exit");
        SoundManager.Instance.Play("Click");
        zfMonoBehaviourSingleton<ReplayManager>.Instance.Pause();
        SendMatchStopToAmplitude();
        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(true);
    }

    public void ToMainMenuClicked()
    {
        if (End_Reason == string.Empty)
        {
            End_Reason = "quit";
        }
        menuShown = false;
        MenuTweener.StartTransition("Exit");
        SoundManager.Instance.Play("Click");
        zfMonoBehaviourSingleton<ReplayManager>.Instance.Pause();
        zfMonoBehaviourSingleton<ReplayManager>.Instance.ToggleControls(false);
        SendMatchStopToAmplitude();
        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(false);
    }

    /// <summary>
    /// During a reload or a tutorial the game is left at once as a resignation, with no
    /// confirmation and no surrender request.
    /// </summary>
    public void SurrenderClicked()
    {
        if (Reloading || InTutorial)
        {
            End_Reason = "resign";
            ToMainMenuClicked();
            return;
        }
        zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(
                ScriptLocalization.Get("Surrender Popup"),
                () =>
                {
                    System.Guid playerid = System.Guid.Empty;
                    var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
                    // In a local game without AI the player whose input is awaited surrenders;
                    // with AI present the first local player does.
                    if (game.IsLocal)
                    {
                        if (game.AiPlayers.Count == 0)
                        {
                            playerid = game.Data.AwaitingInputFromPlayers[0];

                        }
                        else
                        {
                            playerid = game.LocalPlayers[0];
                        }
                    }
                    else
                    {
                        if (game.LocalPlayers.Count > 0)
                        {
                            playerid = game.LocalPlayers[0];
                        }
                        else
                        {
                            // An online game with no local player cannot surrender; the popup
                            // action ends without changing End_Reason.
                            Db.Log("Dont know who is surrendering");
                            return;
                        }
                    }
                    menuShown = false;
                    MenuTweener.StartTransition("Exit");

                    End_Reason = "resign";

                    // End_Reason is set before the request, so the later stop event reports
                    // "resign".
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestSurrenderAction(playerid, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid);

                },
                () =>
                {
                });
    }
    /// <summary>
    /// playerindex indexes PlayerGuidsSorted, the same order the start overlay uses.
    /// </summary>
    public void ShowSmallProfile(int playerindex)
    {
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        System.Guid playerid = game.Data.PlayerGuidsSorted[playerindex];

        var player = game.Data.Players[playerid];

        var isown = game.LocalPlayers.Contains(playerid);
        if (game.Data.MetaGameInfos.GameType != GameType.Local)
        {
            System.Guid ownid = zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id;
            // Online games wait for the friend list of the own account before showing the profile.
            zfMonoBehaviourSingleton<ProfileRepo>.Instance.Friends(ownid).Done(infos =>
            {
                FriendInfo info;
                infos.TryGetValue(player.Id, out info);
                // The friend button appears only for someone not in the list and not the own
                // profile; accept and reject appear only for a listed friend whose AcceptedSelf is
                // false.
                var showfriendbutton = info == null && player.Id != zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID;
                var showAcceptRejectFriend = !showfriendbutton && info != null && !info.AcceptedSelf;
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterSmallProfile", () =>
                {
                    zfMonoBehaviourSingleton<SmallProfileManager>.Instance.Init(player.IsAI, false, player.Id, player.Name, player.ImageUrl, isown, showfriendbutton, showAcceptRejectFriend);
                });
            });
        }
        else
        {
            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterSmallProfile", () =>
            {
                // For local games AI status comes from the game's AiPlayers list, and the profile
                // is always marked as own with no friend buttons.
                zfMonoBehaviourSingleton<SmallProfileManager>.Instance.Init(game.AiPlayers.Contains(playerid), true, player.Id, player.Name, player.ImageUrl, true, false, false);
            });

        }
    }

    /// <summary>
    /// Only losing focus saves, and only while a game is current.
    /// </summary>
    public void OnApplicationFocus(bool focusStatus)
    {
        Db.Log("Focus changed. Focusstatus: " + focusStatus);
        if (!focusStatus)
        {
            if ((zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance != null) && (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid != System.Guid.Empty))
            {
                SaveLocalGame();
            }
        }
    }
    public void ToMenuView()
    {
        // Opening the menu also closes the chat panel and marks the chat manager as hidden.
        if (!menuShown)
        {
            MenuTweener.StartTransition("Enter");
            menuShown = true;
            ChatTweener.StartTransition("Exit");
            chatShown = false;
            zfMonoBehaviourSingleton<GameChatManager>._.Shown = false;
        }
        else
        {
            menuShown = false;
            MenuTweener.StartTransition("Exit");
        }
    }
    /// <summary>
    /// Unlike OnApplicationFocus, this reads the holder instance without a null check.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid != System.Guid.Empty)
        {
            SaveLocalGame();
        }
    }
}
