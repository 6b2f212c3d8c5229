/*
 * Steps through a replay of the current game. ReplayManager's TurnStepIndex and ActionIndex point
 * into game.TurnSteps and their Actions, and each Execute feeds actions to LPManager. It then
 * calls MessageManager.InteractionAdvanceReplay again while the replay is playing or a step has
 * just finished.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Commands;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.Logic.Base.ddNetMessaging;
using ddNet.Logic.IXS.Model;
using Promises;
using UnityEngine;

namespace _DDNetSharedScripts.Commands.Interactions
{
    public class InteractionAdvanceReplayCommand : ICommand
    {
        public InteractionAdvanceReplayCommand()
        {
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData().Data;
                // A TurnStepIndex equal to the step count means the replay is over, so the command
                // resolves without asking for another advance.
                if (game.TurnSteps.Count == ReplayManager.Instance.TurnStepIndex)
                {
                    deferred.Resolve();
                }
                else
                {
                    // Actions are fed only when the message queues are empty. While playing with
                    // busy queues, the command just asks for another advance to retry later.
                    if (MessageManager.Instance.AreQueuesEmpty())
                    {
                        DoReplay(ReplayManager.Instance.ActionIndex, game.TurnSteps[ReplayManager.Instance.TurnStepIndex].Actions, advance =>
                        {
                            // advance is true when the step's actions have run out. The indices
                            // then move to the first action of the next step, and another advance
                            // is requested even when paused.
                            if (advance)
                            {
                                ReplayManager.Instance.ActionIndex = 0;
                                ReplayManager.Instance.TurnStepIndex++;
                            }
                            if (ReplayManager.Instance.Playing || advance)
                            {
                                MessageManager.Instance.InteractionAdvanceReplay();
                            }
                        });
                    }
                    else if (ReplayManager.Instance.Playing)
                    {
                        MessageManager.Instance.InteractionAdvanceReplay();
                    }
                    deferred.Resolve();
                }
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }
            return deferred.Promise();
        }

        /// <summary>
        /// Handles one action, records index+1 as ActionIndex, and recurses while playing with
        /// empty queues. With three actions, starting at index 1 while playing, actions 1 and 2
        /// run, index 3 equals Count and oncomplete(true) fires. When paused, only action 1 runs
        /// and oncomplete(false) fires.
        /// </summary>
        public void DoReplay(int index, List<ddNetMessageBase> messages, Action<bool> oncomplete)
        {
            if (index == messages.Count)
            {
                oncomplete(true);
            }
            else
            {
                LPManager.Instance.HandleMessage(messages[index], true);
                ReplayManager.Instance.ActionIndex = index = index + 1;
                if (ReplayManager.Instance.Playing && MessageManager.Instance.AreQueuesEmpty())
                {
                    DoReplay(ReplayManager.Instance.ActionIndex, messages, oncomplete);
                }
                else
                {
                    oncomplete(false);
                }
            }
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
