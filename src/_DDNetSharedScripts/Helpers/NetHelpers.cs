using System;
using System.Linq;
using Assets._DDNetLibs.Net;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;

namespace _DDNetSharedScripts.Helpers
{
    using ddNet.BaseLogic.ddNetMessaging.Signals;
    using Promises;
    using Assets._DDNetSharedScripts.Helpers;
    using Assets.__ddNetVNext.Identity.IdentityManager;

    public class NetHelpers
    {

        /// <summary>
        /// reports to the server every 30 seconds that the user is online
        /// </summary>
        /// <returns>the Run used to stop it</returns>
        public static Run CreateReportOnlineTask(string gamePrefix)
        {
            // The first report goes out after 30 seconds, not right away, and is skipped while
            // offline.
            return Run.Every(30f, 30f, () =>
            {
                if (SRManager.Instance.IsOnline)
                {
                    Net.Social.ReportOnline(new StringSignal(gamePrefix));
                }

            });
        }
        /// <summary>
        /// checks if a user is already in the ranked queue
        /// </summary>
        /// <returns>the promise to be executed when done</returns>
        public static Promise<MatchMakingRequestInfoSignal> CheckIfUserIsInRankedQueue(string gamePrefix)
        {
            var def = new Deferred<MatchMakingRequestInfoSignal>();
            Net.MatchMaking.MatchMakingRequestInfo(new StringSignal(gamePrefix))
                .Done((signal =>
                {
                    // The ranked button state follows the server: any requested games means the
                    // user is queued.
                    if (signal.MatchMakingQueueRequest.RequestedGamesCount > 0)
                    {
                        NewGameManager.Instance.EnterRankedClicked();
                    }
                    else
                    {
                        NewGameManager.Instance.ExitRankedClicked();
                    }

                    def.Resolve(signal);
                }))
                .Fail(() =>
                {
                    def.Reject();
                });
            return def.Promise();
        }

        /// <summary>
        /// fetches the current chats from the server
        /// </summary>
        /// <returns>the promise to be executed when done</returns>
        public static Promise CheckForChatMessages()
        {
            var def = new Deferred();
            Net.Social.MyChatThreadInfosWithFriends(new EmptySignal())
                .Done(signal =>
                {
                    ChatThreadsManager.Instance.Init(signal.ChatThreadWithFriendInfos);
                    def.Resolve();

                })
                .Fail(() =>
                {
                    def.Reject();
                });
            return def.Promise();
        }

        /// <summary>
        /// fetches the amount of games wich are open and wich I have to take action on from the backend
        /// </summary>
        /// <returns>the promise to be executed when done</returns>
        public static Promise CheckForOpenGamesWhereItIsMyTurn()
        {
            
            // The deferred resolves once the count is set, with or without the notifications, and
            // is rejected when the turn count fails.
            var def = new Deferred();
            MessageManager
                .GameHub
                .MyRunningGamesWithMyTurnCount(new EmptySignal())
                .Done((signal =>
                {
                    //get number of friend informing messages
                    Net.Social.RequestNotificationsThreadForUser(new StringSignal(ddNetIdentityManagervNext.Instance.GamePrefix)).Done(ct =>
                    {
                        // Only notifications for this game prefix about a custom two-player game
                        // being created are added to the count.
                        var notifyCount = ct.ChatThread.ChatMessages.Count(msg => msg.Notification != null
                                                                                   && msg.Notification.GamePrefix == ddNetIdentityManagervNext.Instance.GamePrefix
                                                                                   && msg.Notification.MessageType == typeof(ddNet.BaseLogic.ddNetMessaging.NotifyCustomTwoPlayerGameCreated).FullName);
                        BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames(signal.Integer + notifyCount);
                        def.Resolve();

                    }).Fail(() =>
                    {
                        // When the notification request fails, the count still updates, using the
                        // turn count alone.
                        BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames(signal.Integer);
                        def.Resolve();

                    });




                }))
                .Fail(() =>
                {
                    def.Reject();
                });
            return def.Promise();
        }

        public static Promise<ddNet.BaseLogic.ddNetApiCommands.Replys.MergeKeySetReply> AccountMergeInfos()
        {
            var def = new Deferred<ddNet.BaseLogic.ddNetApiCommands.Replys.MergeKeySetReply>();
            zfMonoBehaviourSingleton<WebServiceHelper>.Instance.ApiCall<ddNet.BaseLogic.ddNetApiCommands.Replys.MergeKeySetReply,ddNet.Logic.Base.ddNetApiCommands.MergeKeySetRequestCommand>(new ddNet.Logic.Base.ddNetApiCommands.MergeKeySetRequestCommand())
                .Done(((wrapper) =>
                {
                    def.Resolve(wrapper.Reply);
                }))
                .Fail(((wrapper) =>
                {
                    def.Reject();
                }));

            return def.Promise();
        }
    }
}
