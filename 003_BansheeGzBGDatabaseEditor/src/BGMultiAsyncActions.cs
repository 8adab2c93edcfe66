/*
 * Runs queued actions one per Tick. Start arms the first action and Next arms the following one;
 * Next after the last action resets the index and runs the final action. An exception thrown by an
 * action also runs the final action.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class  BGMultiAsyncActions
    {
        private readonly List<Action> actions = new List<Action>();

        private int index;
        private Action current;
        private readonly Action finalAction;

        /// <summary>
        /// Divides by count plus one, so with 3 actions it reads 0, 0.25 and 0.5 while they run,
        /// and drops back to 0 when Next finishes the queue.
        /// </summary>
        public float Progress => (float)index / (actions.Count + 1);
        public int CountAction => actions.Count;
        
        public BGMultiAsyncActions(Action finalAction)
        {
            this.finalAction = finalAction;
        }

        public void AddAction(Action action)
        {
            actions.Add(action);
        }

        public void Start()
        {
            index = 0;
            // With no actions nothing is armed, and Start does not run the final action.
            if (actions.Count == 0) return;
            current = actions[index];
        }

        public void Next()
        {
            index++;
            if (index >= actions.Count)
            {
                index = 0;
                finalAction.Invoke();
                return;
            }
            current = actions[index];
        }

        public void Tick()
        {
            if (current != null)
            {
                Action action = current;
                // Clearing current before invoking makes each action run once; later Ticks do
                // nothing until Next arms another.
                current = null;
                try
                {
                    action.Invoke();
                }
                catch
                {
                    finalAction.Invoke();
                }
            }
        }
    }
}
