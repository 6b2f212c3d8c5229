/*
 * Sets up push notifications and sends a player who opens one to the game it names. Start
 * configures the OneSignal client so notifications received while the app is in focus are not
 * displayed, and registers the open handler. The handler reads a game id from the notification's
 * additional data. An empty id goes to the menu or the running-games view. A non-empty id loads
 * that game, either after skipping the intro or by asking MessageManager to switch games. The
 * static cancel flag is shared between the loading blocker's cancel button and the game fetch
 * reply.
 */
using System;
using UnityEngine;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;

using ddNet.Logic.IXS.Model;

public class OneSignalInit : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null) // google_project_number
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
            .HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();
    }

    private static bool cancel = false;
    private static OneSignal.NotificationOpened aom;

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        if(zfMonoBehaviourSingleton<Assets._DDNetSharedScripts.Amplitude.AmplitudeManager>.Instance != null)
        {
            // The boot analytics event is sent with the source "notification" only if no boot
            // event has gone out yet.
            if (!zfMonoBehaviourSingleton<Assets._DDNetSharedScripts.Amplitude.AmplitudeManager>.Instance.Bootsent)
            {
                zfMonoBehaviourSingleton<Assets._DDNetSharedScripts.Amplitude.AmplitudeManager>._.SendAmplitudeEvent(new Assets._DDNetSharedScripts.Amplitude.App_Boot("notification"));
            }
        }
        var payload = result.notification.payload;
        var additionalData = payload.additionalData;

        cancel = false;
        // The payload must carry an "Id" string. The Guid constructor throws on a malformed value.
        Guid gameid = new Guid((string) additionalData["Id"]);

        if (gameid == Guid.Empty)
        {
            // An empty id means the notification names no game. If the intro has not yet accepted
            // continue, it is skipped; otherwise the player goes to running games or back to the
            // menu.
            if (zfMonoBehaviourSingleton<IntroManagerBase<Game, Player, Statistics>>.Instance.acceptcontinue == false)
            {
                Debug.Log("OneSignal SkipAll");
                zfMonoBehaviourSingleton<IntroManagerBase<Game, Player, Statistics>>.Instance.SkipAll();
            }
            else if(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid == Guid.Empty)
            {
                Debug.Log("OneSignal RunningClicked");
                zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.RunningClicked();
            }
            else
            {
                Debug.Log("OneSignal RequestBacktoMenu");
                zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(true);
            }
        }
        else if (zfMonoBehaviourSingleton<IntroManagerBase<Game, Player, Statistics>>.Instance.acceptcontinue == false)
        {
            Debug.Log("OneSignal SkipAll and load game");
            zfMonoBehaviourSingleton<IntroManagerBase<Game, Player, Statistics>>.Instance.SkipAll();
            zfMonoBehaviourSingleton<IntroManagerBase<Game, Player, Statistics>>.Instance.AfterStartAction = () =>
            {
                zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.PlayClicked();
                // The blocker's cancel action sets cancel, which makes the pending fetch reply
                // below return without loading.
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"), I2.Loc.ScriptLocalization.Get("Cancel"),()=>
                {
                    cancel = true;
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                }, 0f, false);

                MessageManager.GameHub.Game(new GameSignal() {GameId = gameid})
                    .Done(reply =>
                    {
                        if (cancel)
                        {
                            return;
                        }

                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
                        // The fetched game is stored under its id in a new GameData entry, and the
                        // game screen is reloaded from it.
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameid] = new GameData<Game, Player, Statistics>();
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameid].Data =
                            reply.Game;
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.ReloadGame(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameid].Data);
                    });
            };
        }
        else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid != gameid)
        {
            Debug.Log("OneSignal load game");
            zfMonoBehaviourSingleton<MessageManager>.Instance.RequestChangeGame(gameid);
        }
    }


}
