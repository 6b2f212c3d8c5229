/*
 * Receives server-pushed message batches over a SignalR hub, unpacks them on thread-pool threads
 * and hands them to the main thread through concurrent queues. NewMessages and NewDirectMessages
 * turn a NewMessagesSignal into a list of JObjects and enqueue it, while worker-thread exceptions
 * go to a separate queue. Update drains both message queues, looks up each message's type by name
 * in the base-logic assembly and then the game assembly, deserializes it and passes it to
 * LPManager. Regular batches are checked against recent message IDs and acknowledged through
 * SignalRConnection; direct batches get neither step. SignalRConnection also serves as a periodic
 * poll when no messages have arrived for a while.
 */
#pragma warning disable CS1591
using UnityEngine;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ddNet.BaseLogic.Helpers;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging;
using Promises;
using ddNet.BaseLogic;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using System.Reflection;
using System.Threading;
using System.Linq;
using Newtonsoft.Json.Linq;
using _DDNetLibs;
using Assets.__ddNetVNext.Identity.IdentityManager;

namespace Assets._DDNetLibs.Net.SignalRHubs
{
    /// <summary>
    /// Hub bound to the server-side hub name passed to the base constructor; Update has to be
    /// called regularly for any queued message to be handled.
    /// </summary>
    public class ddNetMessageFeedHub : Hub
    {
        #region Private Data
        private Assembly assemblyBaseLogic;
        private Assembly assemblyGameLogic;
        private Guid oldSessionId;
        /// <summary>
        /// IDs of recently handled messages, checked before dispatch so a redelivered message is
        /// acknowledged but not handled again.
        /// </summary>
        private LogRingBuffer<Guid> receivedMessages = new LogRingBuffer<Guid>(50);
        private Guid sessionId = Guid.NewGuid();
        /// <summary>
        /// Starts at MinValue so the first online safety check always exceeds the window and
        /// triggers a SignalRConnection call.
        /// </summary>
        private DateTime lastMessagesReceived = DateTime.MinValue;
        /// <summary>
        /// Poll window of 15 seconds while a non-local game is loaded, one minute otherwise.
        /// </summary>
        private TimeSpan msgUpdateWindowInGame = TimeSpan.FromSeconds(15);
        private TimeSpan msgUpdateWindowMenue = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Filled from thread-pool threads and drained on the Update thread, hence concurrent
        /// queues.
        /// </summary>
        ConcurrentQueue<List<JObject>> messagesToProcess = new ConcurrentQueue<List<JObject>>();
        ConcurrentQueue<List<JObject>> directMessagesToProcess = new ConcurrentQueue<List<JObject>>();
        ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();

        #endregion

        #region ctor

        public ddNetMessageFeedHub()
            : base("ddNetMessageFeedHub")
        {
            // The previous launch's session ID is read before this launch's ID overwrites the key;
            // reversing the two lines would report the current session as the old one. A missing
            // key yields Guid.Empty.
            this.oldSessionId = new Guid(PlayerPrefs.GetString("ddnet_sigrOldSessionId", Guid.Empty.ToString()));
            PlayerPrefs.SetString("ddnet_sigrOldSessionId", sessionId.ToString());

            // Maps server-invoked method names to their handlers.
            On("NewMessages", NewMessages);
            On("NewDirectMessages", NewDirectMessages);
            On("GlobalNotification", GlobalNotification);
            On("ForceLogoutByServer", ForceLogoutByServer);

        }

        public Guid SessionId
        { get { return sessionId; } }

        #endregion

        /// <summary>
        /// The base-logic assembly comes from ddNetMessageBase's assembly, the game assembly from
        /// the caller; both are searched by type name when batches are run.
        /// </summary>
        public void SetAssemblys(Assembly gameasm, string prefix)
        {
            //message type lookup assemblies
            assemblyBaseLogic = typeof(ddNet.Logic.Base.ddNetMessaging.ddNetMessageBase).Assembly;
            assemblyGameLogic = gameasm;
        }

        #region Method Handlers

        //Method is called when the server forces the user to sign out.
        private void ForceLogoutByServer(Hub hub, MethodCallMessage methodcall)
        {


            Db.Log("ForceLogoutByServer");
            zfMonoBehaviourSingleton<ddNetIdentityManagervNext>._.RemoveAllCredentialsFromPlayerPrefs();
            zfMonoBehaviourSingleton<MessageManager>._.RestartApp();
        }

        //Method is called when a global notification should be presented.
        private void GlobalNotification(Hub hub, MethodCallMessage methodcall)
        {
            // Exactly one argument, the message text, is expected; anything else is logged and
            // dropped.
            if (methodcall.Arguments.Length != 1)
            {
                Db.LogError("GlobalNotification error, arguments != 1");
                return;
            }

            
            string message = Convert.ToString(methodcall.Arguments[0]);
            // Shows the text as a blocking dialog whose localized Ok button only hides it.
            zfMonoBehaviourSingleton<LoadingBlockerManager>._.ShowBlock(message, I2.Loc.ScriptLocalization.Get("Ok"), delegate() {
                        zfMonoBehaviourSingleton<LoadingBlockerManager>._.HideBlock();
                    });
        }

        /// <summary>
        /// Sends the acknowledged message IDs together with the current and previous session IDs
        /// and the game prefix. With an empty list it acts as a keep-alive poll.
        /// </summary>
        public Promise<EmptySignal> SignalRConnection(List<Guid> recMsgs)
        {
            // The timer is reset when the request is made, not when it succeeds, so the safety
            // check waits a full window before polling again.
            lastMessagesReceived = DateTime.UtcNow;
            var sig = new ConnectionSignal
            {
                ReadMessages = recMsgs,
                SessionId = sessionId,
                OldSessionId = oldSessionId,
                GamePrefix = zfMonoBehaviourSingleton<ddNetIdentityManagervNext>._.GamePrefix,
            };
            return ddNetSignalRHubRunner.Execute<EmptySignal, ConnectionSignal>(this, "SignalrConnection", sig, Guid.NewGuid(), false, false);
        }


        public void SendChatMessage()
        {
            // A false return from Call is logged as a hub call error; a server-side failure is
            // logged through the failure callback.
            if (!Call(
                "SendChatMsg",
                delegate(Hub hub, ClientMessage origmsg, ResultMessage res) { },
                delegate(Hub hub, ClientMessage origmsg, FailureMessage error)
                {
                    Debug.LogError("HUBERROR: " + error.ErrorMessage);
                },
                delegate(Hub hub, ClientMessage origmsg, ProgressMessage prog) { }
                ))
            {
                Debug.LogError("Hub call error");
            }
        }
                       
        /// <summary>
        /// Runs the conversion on a thread-pool thread: the JObject becomes Tsig, is unpacked, and
        /// its SerializedMessages string is deserialized into a JObject list. Failures are queued
        /// for Update to log and the promise is rejected, so Done callbacks only run on success.
        /// </summary>
        Promise<List<JObject>> UnpackMessages<Tsig>(JObject jobj) where Tsig : NewMessagesSignal, new()
        {
            var def = new Deferred<List<JObject>>();

            ThreadPool.QueueUserWorkItem((o) =>
            {               
                try
                {
                    var theobj = jobj.ToObject<Tsig>();
                    var mes = theobj.Unpack(JsonHelper.Deserialize<Tsig>);
                    var list = JsonHelper.Deserialize<List<JObject>>(mes.SerializedMessages);
                    def.Resolve(list);
                }
                catch (Exception exc)
                {
                    exceptions.Enqueue(exc);
                    def.Reject();
                }                
            });
            return def.Promise();
        }

        /// <summary>
        /// Like UnpackMessages but starts from an already typed signal, enqueues straight into the
        /// regular queue and does not touch lastMessagesReceived.
        /// </summary>
        public void NewMessagesVNext(NewMessagesSignal newmsg)
        {        
            ThreadPool.QueueUserWorkItem((o) =>
            {   
                try
                {
                    var mes = newmsg.Unpack(JsonHelper.Deserialize<NewMessagesSignal>);
                    var list = JsonHelper.Deserialize<List<JObject>>(mes.SerializedMessages).ToList();
                    messagesToProcess.Enqueue(list);                    
                }
                catch (Exception exc)
                {
                    exceptions.Enqueue(exc);
                }
            });
        }


        //Method is called when new messages are available.
        private void NewMessages(Hub hub, MethodCallMessage methodcall)
        {
            // The first argument must be a JObject; the cast throws on any other type.
            var jobj = (JObject)methodcall.Arguments.First();            
            UnpackMessages<NewMessagesSignal>(jobj)
                .Done((list) =>
                {
                    try
                    {
                        messagesToProcess.Enqueue(list);                        
                    }
                    catch (Exception exc)
                    {
                        exceptions.Enqueue(exc);
                    }
                    // Set only after a successful unpack, so failed unpacks do not delay the next
                    // poll.
                    lastMessagesReceived = DateTime.UtcNow;
                });
                       
                       

        }

        private void NewDirectMessages(Hub hub, MethodCallMessage methodcall)
        {

            var jobj = (JObject)methodcall.Arguments.First();            
            // Direct batches use the same signal type as regular ones and differ only in the queue
            // they go to.
            UnpackMessages<NewMessagesSignal>(jobj)
                .Done((list) =>
                {
                    try
                    {
                        directMessagesToProcess.Enqueue(list);                        
                    }
                    catch (Exception exc)
                    {
                        exceptions.Enqueue(exc);
                    }
                    lastMessagesReceived = DateTime.UtcNow;
                });
        }


        /// <summary>
        /// Handles each message in turn and then acknowledges every collected ID with one
        /// SignalRConnection call, including duplicates, unknown types and messages that failed
        /// after their ID was read.
        /// </summary>
        private void RunMessageBatch(List<JObject> msgs)
        {
            var processedMsgIds = new List<Guid>();
            var msgTypeString = "unknown";
            foreach (var msg in msgs)
            {
                try
                {
                    Db.Log("Try to process LP Message: " + msg);
                    // msgTypeString carries over between iterations, so if reading this message's
                    // type fails the logged type belongs to the previous message.
                    msgTypeString = (string)msg["MessageType"];
                    var msgID = new Guid(Convert.ToString(msg["MessageID"]));

                    // A duplicate is still acknowledged so the server stops resending it, and its
                    // ID is enqueued again.
                    if (receivedMessages.Contains(msgID))
                    {
                        Debug.LogWarning("Message received twice, discarding");
                        //In any way thats been processed and should be ignored:
                        processedMsgIds.Add(msgID);
                        receivedMessages.Enqueue(msgID);
                        continue;
                    }

                    // The ID is recorded before type lookup and deserialization, so a message that
                    // later fails is still acknowledged and later copies count as duplicates.
                    processedMsgIds.Add(msgID);
                    receivedMessages.Enqueue(msgID);

                    //determine message type in assemblies
                    var type = assemblyBaseLogic.GetType(msgTypeString);
                    // The base-logic assembly is searched first; a name present in both assemblies
                    // resolves to the base-logic type.
                    if (type == null)
                    {
                        type = assemblyGameLogic.GetType(msgTypeString);
                        if (type == null)
                        {
                            Db.Log("Message with type " + msgTypeString + " not found in assembly. Ignoring it.");
                            continue;
                        }
                    }


                    // Deserializes to the resolved runtime type so LPManager receives the concrete
                    // message object.
                    var deserms = JsonHelper.Deserialize(msg, type);
                    zfMonoBehaviourSingleton<LPManager>._.HandleMessage(deserms);

                }
                catch (Exception e)
                {
                    // One failing message is logged and skipped without stopping the rest of the
                    // batch.
                    Db.LogException("Exception while processing a LP Message of type " + msgTypeString, e);
                }
            }

            //confirm all processed messages!
            SignalRConnection(processedMsgIds);
        }


        /// <summary>
        /// Same dispatch as RunMessageBatch but without the duplicate check and without sending an
        /// acknowledgment.
        /// </summary>
        private void RunDirectMessageBatch(List<JObject> msgs)
        {
            var msgTypeString = "unknown";
            foreach (var msg in msgs)
            {
                try
                {
                    Db.Log("Try to process Direct LP Message: " + msg);
                    msgTypeString = (string)msg["MessageType"];

                    //determine message type in assemblies
                    var type = assemblyBaseLogic.GetType(msgTypeString);
                    if (type == null)
                    {
                        type = assemblyGameLogic.GetType(msgTypeString);
                        if (type == null)
                        {
                            Db.Log("Message with type " + msgTypeString + " not found in assembly. Ignoring it.");
                            continue;
                        }
                    }


                    var deserms = JsonHelper.Deserialize(msg, type);
                    zfMonoBehaviourSingleton<LPManager>._.HandleMessage(deserms);

                }
                catch (Exception e)
                {
                    Db.LogException("Exception while processing a LP Message of type " + msgTypeString, e);
                }
            }

                    
        }

        #endregion

        #region Update (SignalR Message Dispatch)

        /// <summary>
        /// Order per call: dispatch queued messages, log worker exceptions, then decide whether a
        /// poll is due.
        /// </summary>
        public void Update()
        {
            ProcessMessages();
            CheckForExceptionsInUnpackThread();
            SafetyCheckForUnreceivedMessages();
        }

        private void SafetyCheckForUnreceivedMessages()
        {
            if (zfMonoBehaviourSingleton<SRManager>._.IsOnline)
            {
                var msgUpdateWin = msgUpdateWindowMenue;
                // The shorter in-game window applies only when current game data exists and is not
                // local.
                if (zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>._.GetCurrentGameData() != null && !zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>._.GetCurrentGameData().IsLocal)
                    msgUpdateWin = msgUpdateWindowInGame;

                // Example: in the menu with the last receipt 70 seconds ago, 70 s exceeds 60 s, so
                // an empty connection call is sent, which also resets the timer.
                if ((DateTime.UtcNow - lastMessagesReceived) > msgUpdateWin)
                {
                    this.SignalRConnection(new List<Guid>());
                }
            }
        }

        private void CheckForExceptionsInUnpackThread()
        {
            if (!exceptions.IsEmpty)
            {
                // Drains every exception queued so far; a failed TryDequeue just retries the loop.
                while (!exceptions.IsEmpty)
                {
                    Exception e;
                    if (exceptions.TryDequeue(out e))
                    {
                        Db.LogException("Exception in UpnackMessageThread", e);
                    }
                }
            }
        }

        private void ProcessMessages()
        {
            if (!messagesToProcess.IsEmpty)
            {
                // Merging makes one RunMessageBatch call, and so one acknowledgment request, per
                // Update no matter how many batches arrived.
                var tempList = new List<JObject>();

                // Every queued batch is merged and run this frame.
                while (!messagesToProcess.IsEmpty)
                {
                    List<JObject> newList;
                    if (messagesToProcess.TryDequeue(out newList))
                    {
                        tempList.AddRange(newList);
                    }
                }
                RunMessageBatch(tempList);
            }
            // Direct batches are merged separately and run after the regular batch in the same
            // Update.
            if (!directMessagesToProcess.IsEmpty)
            {
                var tempList = new List<JObject>();

                while (!directMessagesToProcess.IsEmpty)
                {
                    List<JObject> newList;
                    if (directMessagesToProcess.TryDequeue(out newList))
                    {
                        tempList.AddRange(newList);
                    }
                }

                RunDirectMessageBatch(tempList);
            }
        }

        #endregion

    }
}
