/*
 * Starts new games from the menu. LocalClicked sets up an offline game, while CustomClicked sets
 * up an online custom game, after an optional parental lock. Both then prepare scoring selection
 * and play the MenuToLocal transition. InitCustomGame logs the user in, loads the profile and
 * friend list, and fills the lobby with the local player in the first drop slot, one draggable
 * entry per eligible friend and one AI entry.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using System.Linq;
using System;
using System.Runtime.CompilerServices;

using Promises;
using Assets;
using Assets.Scripts;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.Profile;

using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.IXS.Model;
using NetS = Assets._DDNetLibs.Net.Net;

/// <summary>
/// This class handels a new game
/// </summary>
public class IXSNewGameManager : NewGameManager
{
    public int[] ScoringTiles;
    public bool AsyncAIPricing;
    public bool AsyncAIConstruction;
    
    
    /**
     *  Creates a new local (offline) game
     **/
	public override void LocalClicked()
	{
        SoundManager.Instance.Play("Click");

        // The game is initialized before scoring selection is set up and the transition starts.
        InitLocalGame();
        
        ScoringSelectionController.Instance.Setup();

        zfTransitionQueueManager.Instance.Play("MenuToLocal");
    }
		
    public override void CustomClicked()
	{
        SoundManager.Instance.Play("Click");
        // Wrapped in an action so the parental lock can receive it instead of it running at once.
        Action action = () =>
        {
            InitCustomGame();
            ScoringSelectionController.Instance.Setup();
            zfTransitionQueueManager.Instance.Play("MenuToLocal");
        };

        // Both flags must be set for the lock to apply; otherwise the custom game starts straight
        // away.
        if (ParameterHolder.Instance.ParentalLockOn && ParameterHolder.Instance.UseParentalLock)
        {
            ParentalLockManager.Instance.Init(action);
        }
        else
        {
            action();
        }
    }

    public override void InitCustomGame()
    {
        Clear();
        // Shuffle is stored as an int, and only 1 turns the toggle on. A missing key reads as 0,
        // which means off.
        SuffleToggle.isOn = (1 == PlayerPrefs.GetInt("Shuffle", 0));
        mode = GameManagerMode.Online;
        // Each step starts only after the previous promise is done: identity login, LPManager
        // login, own profile, then the friend list for that profile's id.
        ddNetIdentityManagervNext.Instance.RegisterOrLogin().Done((() =>
        {
            LPManager.Instance.Login().Done((s =>
            {
                ProfileRepo.Instance.MyProfile.Done((info =>
                {
                    NetS.Social.Friends(new GuidSignal(info.ddNetId)).Done((
                        signal =>
                        {
                            var go = UnityEngine.Object.Instantiate(MenuPlayerDragPrefab);
                            MenuPlayer localPlayer = go.GetComponent<MenuPlayer>();
                            localPlayer.Init(true, false, 0, info.DisplayName, new FriendInfo{ddNetAccountID = info.ddNetId, DisplayName = info.DisplayName}, info.ProfilePicUrl);
                            
                            // The local player always fills drop slot 0 and is registered as
                            // player 0 through SetPlayer.
                            go.transform.SetParent(DropHandlers[0].transform);
                            DropHandlers[0].GetComponent<PlayerDropHandler>().Content = go;
                            DropHandlers[0].GetComponent<PlayerDropHandler>().CheckContent();
                            SetPlayer(go.GetComponent<MenuPlayer>(), 0);
                            
                            // Position, scale and rotation are reset after parenting so the entry
                            // sits at the slot's origin at unit size.
                            go.transform.localPosition = Vector3.zero;
                            go.transform.localScale = new Vector3(1,1,1);
                            go.transform.localRotation = Quaternion.identity;
                            
                            // The prefab carries one of two drag handlers; whichever it has is set
                            // to start drags horizontally.
                            if (go.GetComponent<PlayerDragHandler>() != null)
                            {
                                go.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                            }
                            else
                            {
                                go.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                            }
                            
                            // Any friend at all hides PlayerInfo, even if none passes the filters
                            // below.
                            if (signal.Friends.Count > 0)
                            {
                                PlayerInfo.gameObject.SetActive(false);
                            }

                            // Keeps only friends whose GamesInfo.Games contains this game's
                            // prefix. The loop below also skips friendships not accepted on both
                            // sides.
                            var playeronly = signal.Friends.Where( friendInfo => friendInfo.GamesInfo.Games.Contains( ddNetIdentityManagervNext.Instance.GamePrefix ));
                            
                            foreach (var friend in playeronly)
                            {
                                if (!friend.AcceptedOther || !friend.AcceptedSelf)
                                {
                                    continue;
                                }

                                var player = UnityEngine.Object.Instantiate(MenuPlayerDragPrefab);
                                player.GetComponent<MenuPlayer>().Init(
                                    false,
                                    false,
                                    0,
                                    friend.DisplayName,
                                    friend,
                                    friend.ProfilePicUrl);

                                player.transform.SetParent(PlayerContainer);
                                player.transform.localPosition = Vector3.zero;
                                player.transform.localScale = new Vector3(1,1,1);
                                player.transform.localRotation = Quaternion.identity;
                                
                                // Each entry captures its own instance, so clicking it passes that
                                // instance to PlayerClicked.
                                player.GetComponent<Button>().onClick.AddListener(
                                    () => { PlayerClicked(player);  });    
                            }

                            // The AI entry is added once, only when the friend list is non-empty.
                            // It is built from the copy-drag prefab and a FriendInfo with IsAI
                            // set.
                            if (signal.Friends.Count > 0)
                            {
                                var pl = UnityEngine.Object.Instantiate(MenuPlayerCopyDragPrefab);
                                var comp = pl.GetComponent<MenuPlayer>();

                                comp.Init(
                                    false,
                                    true,
                                    0,
                                    "AI",
                                    new FriendInfo(){DisplayName = "AI", IsAI = true, ProfilePicUrl = "AI_2"},
                                    "AI_2");

                                pl.transform.SetParent(PlayerContainer);
                                pl.transform.localPosition = Vector3.zero;
                                pl.transform.localScale = new Vector3(1,1,1);
                                pl.transform.localRotation = Quaternion.identity;
                                
                                pl.GetComponent<Button>().onClick.AddListener(
                                    () => { PlayerClicked(pl); });
                                

                            }
                        }));
                }
                ));
            }));
        }));
    }
}
