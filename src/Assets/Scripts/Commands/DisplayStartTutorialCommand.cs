/*
 * Starts one of the tutorial scenarios as a local game, chosen by a checkpoint index passed to the
 * constructor. Execute clears console messages, switches the top panel to the in-game state and
 * dispatches to one setup method per checkpoint, or leaves to the main menu for index 4. Each
 * setup method builds a fresh game with new Guids, registers it in GameHolder as the current game,
 * hides the menus, sets phase and round, places any seeded tiles and then initialises the game
 * screen. For indices 0 to 3 the returned promise resolves only after the screen is ready, the
 * PlayStart transition has played and the tutorial has been advanced to its first step.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using System;
using Promises;
using UnityEngine;
using System.Collections.Generic;
using ddNet.Logic.IXS.AI;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using ddNet.Logic.IXS.Model;
using ddNet.Logic.IXS.Controller;
using Assets.Scripts.AIBehaveRuntime;

namespace Assets.Scripts.Commands
{
    public class DisplayStartTutorialCommand : ICommand
    {
        /// <summary>
        /// Checkpoint to start: 0 is the intro, 1 to 3 resume from a checkpoint, 4 leaves to the
        /// main menu; any other value sets nothing up and fails the command.
        /// </summary>
        private int tutindex;

        public DisplayStartTutorialCommand(int tutindex)
        {
            this.tutindex = tutindex;
        }

        /// <summary>
        /// For indices 0 to 3 the promise stays pending until the chosen setup method's transition
        /// callback calls Resolve; for 4 it is resolved, and for out-of-range values rejected,
        /// before this method returns.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            // Both calls run outside the try, so an exception from either leaves this method
            // directly instead of rejecting the promise.
            MessageManager.Instance.consoleMessages.Clear();
            TopPanelManager.Instance.ChangeState(GameState.InGame);
            try
            {
                // The checks are independent ifs, so exactly one branch runs for any value.
                if(tutindex == 0)
                    StartIntroTut(deferred);

                if (tutindex == 1)
                    StartFromCheckPoint1(deferred);

                if (tutindex == 2)
                    StartFromCheckPoint2(deferred);

                if (tutindex == 3)
                    StartFromCheckPoint3(deferred);

                // Step 4 has no game to set up and resolves once the way to the menu has started.
                if (tutindex == 4)
                {
                    MainGameScreenManager.Instance.ToMainMenuClicked();
                    deferred.Resolve();
                }

                // Reached for any value below 0 or above 4; the exception carries the parameter
                // name "tutindex".
                if (tutindex < 0 || tutindex > 4)
                    deferred.Reject(new ArgumentOutOfRangeException("tutindex"));

            }
            catch (Exception ex)
            {
                // Turns errors raised while a setup method runs synchronously, such as in game
                // creation or tile placement, into a rejection of the returned promise.
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }

        /// <summary>
        /// Intro scenario: a two-player game in which the local player already owns a 13-tile
        /// layout, followed by the Basic tutorial from step 0.
        /// </summary>
        void StartIntroTut(Deferred<Exception> def)
        {
            // Game and player ids are new on every call, so running the command again adds another
            // entry to GameHolder rather than reusing an existing one.
            Guid gameId = System.Guid.NewGuid();
            
            Guid player1Guid = System.Guid.NewGuid();
            Guid player2Guid = System.Guid.NewGuid();

            string name = PlayerPrefs.GetString("ProfileName");
            if (name == string.Empty)
                name = I2.Loc.ScriptLocalization.Get("Local Player");

            // Both players get fixed names; player1Guid is the first entry and is registered as
            // the local player below.
            List<PlayerIdNamePic> playerIdNames = new List<PlayerIdNamePic>()
            {
                new PlayerIdNamePic()
            {
                Id = player1Guid,
                Name = "MacLeod"
            },
            new PlayerIdNamePic()
            {
                Id = player2Guid,
                Name = "MacDonald"
            }
            };

            // The game is stored under gameId first; every later line reads it back through
            // GameHolder.Instance.Games[gameId].
            GameHolder.Instance.Games[gameId] = new GameData<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>()
            {
                Data = GameLogicController.CreateNewGame(GameType.Tutorial, gameId, 900000, playerIdNames, false, new List<int>() { 0, 1, 2, 3 }, false, false),
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>()
            };
            // Sets entry 1 of the AI selection table to 0; every setup method makes the same
            // write.
            Assets.Scripts.AIBehaveRuntime.AIHolder.Instance.SelectedAIIndex[1] = 0;
            // Player 1 is driven locally and player 2 by the AI, matching the two entries of the
            // name list.
            GameHolder.Instance.Games[gameId].LocalPlayers.Add(player1Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player2Guid);
            ddNet.Logic.IXS.Model.Game game = GameHolder.Instance.Games[gameId].Data;
            game.CurrentPlayer = player1Guid;
            // Filled in only when CreateNewGame left it null, stamping the game with the currently
            // loaded bundle version.
            if (GameHolder.Instance.Games[gameId].Data.NetworkGameInfos == null)
            {
                GameHolder.Instance.Games[gameId].Data.NetworkGameInfos = new ddNet.BaseLogic.BaseModel.NetworkGameInfos() { Version = LPManager.Instance.CurrentBundleVersion };
            }
            // Marks this game as the current one for the rest of the UI; InitGameScreen also
            // receives gameId directly below.
            GameHolder.Instance.CurrentGameGuid = gameId;

            // In every setup method MacLeod gets TutorialAvatarA and MacDonald TutorialAvatarB.
            game.Players[player2Guid].ImageUrl = "TutorialAvatarB";
            game.Players[player1Guid].ImageUrl = "TutorialAvatarA";

            // The menu and its extra backgrounds are hidden and the game screen enabled before
            // InitGameScreen is called.
            MenuManager.Instance.gameObject.SetActive(false);
            MenuManager.Instance.AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);

            // Phase and round index are assigned directly, without playing through the rounds
            // before them.
            game.GamePhase = GamePhase.MatchterStarts;
            game.CurrentRoundIndex = 5;

            // The hand receives exactly the 13 ids placed below, in the same order, so every
            // PlacePiece call refers to a tile the player already holds.
            game.Players[player1Guid].TilesToPlace.AddRange(new List<int>()
            {
                16,
                12,
                33,
                55,
                63,
                39,
                14,
                56,
                7,
                67,
                35,
                4,
                41
            });
            // After the tile id, the second and third values range over 15 to 19 and 17 to 21, and
            // the fourth over 0 to 3.
            TileController.PlacePiece(game, game.Players[player1Guid], 16, 18, 17, 0, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 12, 19, 18, 3, false);

            TileController.PlacePiece(game, game.Players[player1Guid], 33, 18, 19, 1, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 55, 17, 18, 2, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 63, 17, 17, 1, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 39, 17, 19, 2, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 14, 19, 19, 2, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 56, 16, 17, 0, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 7, 17, 20, 3, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 67, 18, 20, 2, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 35, 19, 20, 1, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 4, 15, 17, 2, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 41, 19, 21, 2, false);

            // Commits all queued placements for player 1 in one pass, so they are already part of
            // the game state when InitGameScreen builds the screen.
            TileController.DoAllPlacementOrders(game.Players[player1Guid], game, new IXSDummyMessageManager());

            // Callbacks are nested: screen setup first, then the PlayStart transition, and only
            // inside that are the tutorial type and step set and the promise resolved.
            MainGameScreenManager.Instance.InitGameScreen(false, true, gameId).Done(
            () =>
            {
                zfTransitionQueueManager.Instance.Play("PlayStart", () =>
                {
                    // Type and step are both set before AdvanceTutorial is called, so the advance
                    // works on the Basic sequence starting from step 0.
                    MainGameScreenManager.Instance.Tutorial = (int)TutorialHelper.TutorialType.Basic;
                    MainGameScreenManager.Instance.TutorialStep = 0;
                    MainGameScreenManager.Instance.AdvanceTutorial();
                    def.Resolve();
                });
            }
            );
        }

        /// <summary>
        /// Checkpoint 1: a three-player game in which the local player appears under their own
        /// profile name and picture against two AI players, with no tiles placed here, followed by
        /// the Placement tutorial.
        /// </summary>
        void StartFromCheckPoint1(Deferred<Exception> def)
        {
            Guid gameId = System.Guid.NewGuid();

            Guid player1Guid = System.Guid.NewGuid();
            Guid player2Guid = System.Guid.NewGuid();
            Guid player3Guid = System.Guid.NewGuid();

            // Unity's PlayerPrefs.GetString returns an empty string for a missing key, which the
            // check below replaces with the localized "Local Player" text.
            string name = PlayerPrefs.GetString("ProfileName");
            if (name == string.Empty)
                name = I2.Loc.ScriptLocalization.Get("Local Player");

            // The local player is the last of the three entries, after the two fixed-name players.
            List<PlayerIdNamePic> playerIdNames = new List<PlayerIdNamePic>()
            {
                new PlayerIdNamePic()
            {
                Id = player2Guid,
                Name = "MacLeod"
            },
            new PlayerIdNamePic()
            {
                Id = player3Guid,
                Name = "MacDonald"
            },
            new PlayerIdNamePic()
            {
                Id = player1Guid,
                Name = name
            }
            };
            
            // Falls back to the identity manager's GamePrefix followed by "_STD" when no profile
            // image has been saved.
            string imageUrl = PlayerPrefs.GetString("ProfileImage", ddNetIdentityManagervNext.Instance.GamePrefix + "_STD");

            GameHolder.Instance.Games[gameId] = new GameData<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>()
            {
                Data = GameLogicController.CreateNewGame(GameType.Tutorial, gameId, 900000, playerIdNames, false, new List<int>() { 0, 1, 2, 3 }, false, false),
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>()
            };
            Assets.Scripts.AIBehaveRuntime.AIHolder.Instance.SelectedAIIndex[1] = 0;
            GameHolder.Instance.Games[gameId].LocalPlayers.Add(player1Guid);
            // Both fixed-name players are registered as AI, leaving player1Guid as the only local
            // player.
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player2Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player3Guid);
            ddNet.Logic.IXS.Model.Game game = GameHolder.Instance.Games[gameId].Data;
            game.CurrentPlayer = player1Guid;
            if (GameHolder.Instance.Games[gameId].Data.NetworkGameInfos == null)
            {
                GameHolder.Instance.Games[gameId].Data.NetworkGameInfos = new ddNet.BaseLogic.BaseModel.NetworkGameInfos() { Version = LPManager.Instance.CurrentBundleVersion };
            }
            GameHolder.Instance.CurrentGameGuid = gameId;

            game.Players[player2Guid].ImageUrl = "TutorialAvatarA";
            game.Players[player3Guid].ImageUrl = "TutorialAvatarB";
            // The local player shows the profile image read above, while the two AI players keep
            // the fixed tutorial avatars.
            game.Players[player1Guid].ImageUrl = imageUrl;

            MenuManager.Instance.gameObject.SetActive(false);
            MenuManager.Instance.AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);

            // Same phase and round index as the intro, but the board gets no tiles from this
            // method.
            game.GamePhase = GamePhase.MatchterStarts;
            game.CurrentRoundIndex = 5;
           
            MainGameScreenManager.Instance.InitGameScreen(false, true, gameId).Done(
            () =>
            {
                zfTransitionQueueManager.Instance.Play("PlayStart", () =>
                {
                    // Type and step are set before AdvanceTutorial so the Placement sequence
                    // starts from step 0.
                    MainGameScreenManager.Instance.Tutorial = (int)TutorialHelper.TutorialType.Placement;
                    MainGameScreenManager.Instance.TutorialStep = 0;
                    MainGameScreenManager.Instance.AdvanceTutorial();
                    def.Resolve();
                });
            }
            );
        }


        /// <summary>
        /// Checkpoint 2: the same three players as checkpoint 1, but in the Construction phase at
        /// round 0 with two tiles placed per player, followed by the Scoring tutorial.
        /// </summary>
        void StartFromCheckPoint2(Deferred<Exception> def)
        {
            Guid gameId = System.Guid.NewGuid();

            Guid player1Guid = System.Guid.NewGuid();
            Guid player2Guid = System.Guid.NewGuid();
            Guid player3Guid = System.Guid.NewGuid();

            string name = PlayerPrefs.GetString("ProfileName");
            if (name == string.Empty)
                name = I2.Loc.ScriptLocalization.Get("Local Player");

            List<PlayerIdNamePic> playerIdNames = new List<PlayerIdNamePic>()
            {
                new PlayerIdNamePic()
            {
                Id = player2Guid,
                Name = "MacLeod"
            },
            new PlayerIdNamePic()
            {
                Id = player3Guid,
                Name = "MacDonald"
            },
            new PlayerIdNamePic()
            {
                Id = player1Guid,
                Name = name
            }
            };
            
            string imageUrl = PlayerPrefs.GetString("ProfileImage", ddNetIdentityManagervNext.Instance.GamePrefix + "_STD");

            GameHolder.Instance.Games[gameId] = new GameData<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>()
            {
                Data = GameLogicController.CreateNewGame(GameType.Tutorial, gameId, 900000, playerIdNames, false, new List<int>() { 0, 1, 2, 3 }, false, false),
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>()
            };
            Assets.Scripts.AIBehaveRuntime.AIHolder.Instance.SelectedAIIndex[1] = 0;
            GameHolder.Instance.Games[gameId].LocalPlayers.Add(player1Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player2Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player3Guid);
            ddNet.Logic.IXS.Model.Game game = GameHolder.Instance.Games[gameId].Data;
            game.CurrentPlayer = player1Guid;
            if (GameHolder.Instance.Games[gameId].Data.NetworkGameInfos == null)
            {
                GameHolder.Instance.Games[gameId].Data.NetworkGameInfos = new ddNet.BaseLogic.BaseModel.NetworkGameInfos() { Version = LPManager.Instance.CurrentBundleVersion };
            }
            GameHolder.Instance.CurrentGameGuid = gameId;

            game.Players[player2Guid].ImageUrl = "TutorialAvatarA";
            game.Players[player3Guid].ImageUrl = "TutorialAvatarB";
            game.Players[player1Guid].ImageUrl = imageUrl;

            MenuManager.Instance.gameObject.SetActive(false);
            MenuManager.Instance.AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);

            // Round index 0 with the Construction phase, unlike the MatchterStarts phase and round
            // 5 of the other checkpoints.
            game.GamePhase = GamePhase.Construction;
            game.CurrentRoundIndex = 0;


            // Each player's two tiles are added, placed and committed before the next player's are
            // queued, in the order MacLeod, MacDonald, then the local player.
            game.Players[player2Guid].TilesToPlace.AddRange(new List<int>()
            {
                3,
                1
            });
            TileController.PlacePiece(game, game.Players[player2Guid], 3, 18, 19, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 1, 19, 18, 1, false);
            // Commits MacLeod's two placements before MacDonald's tiles are queued.
            TileController.DoAllPlacementOrders(game.Players[player2Guid], game, new IXSDummyMessageManager());

            game.Players[player3Guid].TilesToPlace.AddRange(new List<int>()
           {
                5,
                2
           });
            TileController.PlacePiece(game, game.Players[player3Guid], 5, 19, 18, 1, false);
            TileController.PlacePiece(game, game.Players[player3Guid], 2, 20, 18, 3, false);
            // Commits MacDonald's placements; the local player's tiles are placed after both AI
            // players' pieces are in the game.
            TileController.DoAllPlacementOrders(game.Players[player3Guid], game, new IXSDummyMessageManager());

            game.Players[player1Guid].TilesToPlace.AddRange(new List<int>()
            {
                69,
                59
            });
            TileController.PlacePiece(game, game.Players[player1Guid], 69, 18, 19, 0, false);
            TileController.PlacePiece(game, game.Players[player1Guid], 59, 19, 19, 1, false);
            // The local player's placements are committed last, so all six tiles are in the game
            // before the screen is initialised.
            TileController.DoAllPlacementOrders(game.Players[player1Guid], game, new IXSDummyMessageManager());

            MainGameScreenManager.Instance.InitGameScreen(false, true, gameId).Done(
            () =>
            {
                zfTransitionQueueManager.Instance.Play("PlayStart", () =>
                {
                    // Type and step are set before AdvanceTutorial so the Scoring sequence starts
                    // from step 0.
                    MainGameScreenManager.Instance.Tutorial = (int)TutorialHelper.TutorialType.Scoring;
                    MainGameScreenManager.Instance.TutorialStep = 0;
                    MainGameScreenManager.Instance.AdvanceTutorial();
                    def.Resolve();
                });
            }
            );
        }

        /// <summary>
        /// Checkpoint 3: three players at phase MatchterStarts and round 5, with the intro's
        /// 13-tile layout owned by MacLeod instead of the local player, followed by the Finishing
        /// tutorial.
        /// </summary>
        void StartFromCheckPoint3(Deferred<Exception> def)
        {
            Guid gameId = System.Guid.NewGuid();

            Guid player1Guid = System.Guid.NewGuid();
            Guid player2Guid = System.Guid.NewGuid();
            Guid player3Guid = System.Guid.NewGuid();

            string name = PlayerPrefs.GetString("ProfileName");
            if (name == string.Empty)
                name = I2.Loc.ScriptLocalization.Get("Local Player");

            List<PlayerIdNamePic> playerIdNames = new List<PlayerIdNamePic>()
            {
                new PlayerIdNamePic()
            {
                Id = player2Guid,
                Name = "MacLeod"
            },
            new PlayerIdNamePic()
            {
                Id = player3Guid,
                Name = "MacDonald"
            },
            new PlayerIdNamePic()
            {
                Id = player1Guid,
                Name = name
            }
            };
            
            string imageUrl = PlayerPrefs.GetString("ProfileImage", ddNetIdentityManagervNext.Instance.GamePrefix + "_STD");

            GameHolder.Instance.Games[gameId] = new GameData<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>()
            {
                Data = GameLogicController.CreateNewGame(GameType.Tutorial, gameId, 900000, playerIdNames, false, new List<int>() { 1, 5, 7, 12 }, false, false),
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>()
            };
            Assets.Scripts.AIBehaveRuntime.AIHolder.Instance.SelectedAIIndex[1] = 0;
            GameHolder.Instance.Games[gameId].LocalPlayers.Add(player1Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player2Guid);
            GameHolder.Instance.Games[gameId].AiPlayers.Add(player3Guid);
            ddNet.Logic.IXS.Model.Game game = GameHolder.Instance.Games[gameId].Data;
            game.CurrentPlayer = player1Guid;
            if (GameHolder.Instance.Games[gameId].Data.NetworkGameInfos == null)
            {
                GameHolder.Instance.Games[gameId].Data.NetworkGameInfos = new ddNet.BaseLogic.BaseModel.NetworkGameInfos() { Version = LPManager.Instance.CurrentBundleVersion };
            }
            GameHolder.Instance.CurrentGameGuid = gameId;

            game.Players[player2Guid].ImageUrl = "TutorialAvatarA";
            game.Players[player3Guid].ImageUrl = "TutorialAvatarB";
            game.Players[player1Guid].ImageUrl = imageUrl;

            MenuManager.Instance.gameObject.SetActive(false);
            MenuManager.Instance.AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);

            game.GamePhase = GamePhase.MatchterStarts;
            game.CurrentRoundIndex = 5;

            // Same ids, order and positions as in the intro, but given to MacLeod (player2Guid),
            // so the local player starts with no tiles of its own.
            game.Players[player2Guid].TilesToPlace.AddRange(new List<int>()
            {
                16,
                12,
                33,
                55,
                63,
                39,
                14,
                56,
                7,
                67,
                35,
                4,
                41
            });
            TileController.PlacePiece(game, game.Players[player2Guid], 16, 18, 17, 0, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 12, 19, 18, 3, false);

            TileController.PlacePiece(game, game.Players[player2Guid], 33, 18, 19, 1, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 55, 17, 18, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 63, 17, 17, 1, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 39, 17, 19, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 14, 19, 19, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 56, 16, 17, 0, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 7, 17, 20, 3, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 67, 18, 20, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 35, 19, 20, 1, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 4, 15, 17, 2, false);
            TileController.PlacePiece(game, game.Players[player2Guid], 41, 19, 21, 2, false);
            // Commits MacLeod's 13 placements before InitGameScreen, so the layout is already part
            // of the game state when the screen is built.
            TileController.DoAllPlacementOrders(game.Players[player2Guid], game, new IXSDummyMessageManager());

            MainGameScreenManager.Instance.InitGameScreen(false, true, gameId).Done(
            () =>
            {
                zfTransitionQueueManager.Instance.Play("PlayStart", () =>
                {
                    // Type and step are set before AdvanceTutorial so the Finishing sequence
                    // starts from step 0.
                    MainGameScreenManager.Instance.Tutorial = (int)TutorialHelper.TutorialType.Finishing;
                    MainGameScreenManager.Instance.TutorialStep = 0;
                    MainGameScreenManager.Instance.AdvanceTutorial();
                    def.Resolve();
                });
            }
            );
        }
        
        /// <summary>
        /// Returns an empty string, so this command provides no message text of its own.
        /// </summary>
        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
