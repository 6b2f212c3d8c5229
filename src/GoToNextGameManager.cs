/*
 * Shows a button for the online game that next needs the local player's move, and switches to that
 * game on click. UpdateData asks the game hub for the player's games, merges new ones into
 * GameHolder, picks the candidate with the earliest turn deadline and stores its id in
 * chosenGameGuid. Clicked later reads that id. IXSOnlinePlayManager calls UpdateData after each
 * game refresh while a game is open.
 */
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using GalleLix.Util;

public class GoToNextGameManager : zfMonoBehaviourSingleton<GoToNextGameManager>
{
    [SerializeField] private RawImage profilePic;
    [SerializeField] private Text title;
    /// <summary>
    /// Id of the game picked by the last UpdateData that found one; Clicked switches to it.
    /// </summary>
    private Guid chosenGameGuid;

    public void UpdateData()
    {
        // Offline there is nothing to fetch, so the button is simply hidden.
        if (!SRManager.Instance.IsOnline)
        {
            gameObject.SetActive(false);
            return;
        }
        
         MessageManager.GameHub.MyGames(new EmptySignal()).
            Done(
                (MyGamesReplySignal<Game> signal) =>
                {
                    Game nextgame = null;
                    foreach (Game game in signal.Games)
                    {
                        // Only games missing from GameHolder are added; existing entries keep
                        // their data, and this reply does not overwrite it.
                        if (!GameHolder.Instance.Games.ContainsKey(game.Id))
                        {
                            GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>();
                            GameHolder.Instance.Games[game.Id].Data = game;
                        }
                    }

                    foreach (var keyValuePair in GameHolder.Instance.Games)
                    {
                        if (keyValuePair.Value.IsLocal)
                            continue;

                        if (keyValuePair.Value.Data.MetaGameInfos.GameType == GameType.Tutorial)
                            continue;

                        if (keyValuePair.Key == GameHolder.Instance.CurrentGameGuid)
                            continue;

                        if (!keyValuePair.Value.Data.AwaitingInputFromPlayers.Contains(ddNetIdentityManagervNext.Instance.ddNetId))
                            continue;

                        // While in the tutorial every game is skipped, so the button ends up
                        // hidden.
                        if (MainGameScreenManager.Instance.InTutorial)
                            continue;
                        
                        if (keyValuePair.Value.Data.MetaGameInfos.GameEnded)
                            continue;
                        
                        // Keeps the earliest NextTurnDueTime. With deadlines of 10:00 and 09:30
                        // the 09:30 game wins, and on a tie the game met first stays because the
                        // test is strict.
                        if (nextgame == null || nextgame.MetaGameInfos.NextTurnDueTime > keyValuePair.Value.Data.MetaGameInfos.NextTurnDueTime)
                        {
                            nextgame = keyValuePair.Value.Data;
                        }
                    }

                    if (nextgame == null)
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    
                    gameObject.SetActive(true);
                    
                    var opponent = nextgame.Players.Values.
                                       First(player => player.Id != ddNetIdentityManagervNext.Instance.ddNetId);
                    
                    // The picture arrives later and is set when its promise completes, while the
                    // name is set right away.
                    ProfilePicsRepo.Instance.GetProfilePic(opponent.ImageUrl).
                        Done((tuple) =>
                        {
                            profilePic.texture = tuple.Item2;
                        });

                    title.text = opponent.Name;
                    chosenGameGuid = nextgame.Id;
                });
    }

    public void Clicked()
    {
        // An ended current game is archived on the server and dropped from GameHolder before the
        // switch, so it is not offered again.
        if (GameHolder.Instance.GetCurrentGameData().Data.MetaGameInfos.GameEnded)
        {
            MessageManager.GameHub.ArchiveGame(new GuidSignal(GameHolder.Instance.CurrentGameGuid));
            GameHolder.Instance.Games.Remove(GameHolder.Instance.CurrentGameGuid);
        }
        MessageManager.Instance.RequestChangeGame(chosenGameGuid);
    }
}
