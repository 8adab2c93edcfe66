// Stands in for UnityEngine.AsyncOperation: an operation with isDone/progress and a completed event (a handler added after completion runs at once, as in the engine).
using System;

namespace UnityEngine
{
    public class AsyncOperation
    {
        private Action<AsyncOperation> completedHandlers;
        private bool done;

        public bool isDone => done;

        public float progress => done ? 1f : 0f;

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value?.Invoke(this);
                    return;
                }
                completedHandlers += value;
            }
            remove => completedHandlers -= value;
        }

        /// <summary>Marks the operation done and runs the completed handlers once.</summary>
        internal void CompleteInternal()
        {
            if (done) return;
            done = true;
            var handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }
}
