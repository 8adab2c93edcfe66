/*
 * Debounced save scheduler for editor data. SaveRequest marks data changed and, when autosave is
 * on, no save is pending and the editor isn't playing, hooks SaveCallback into
 * EditorApplication.update, which saves and calls refresh once Delay seconds have passed.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGSaverA
    {


        public abstract bool Autosave { get; }

        /// <summary>
        /// -1 means no pending save; otherwise the realtimeSinceStartup of the request.
        /// </summary>
        protected float saveRequested = -1;
        protected abstract float Delay { get; }
        private readonly System.Action refresh;
        private bool changed;

        protected BGSaverA(System.Action refresh)
        {
            this.refresh = refresh;
        }

        public bool SaveInProgress
        {
            get { return saveRequested > 0; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        protected void SaveCallback()
        {
            // Example: Delay 2, requested at 10.0; at 11.5 it returns, at 12.1 it saves.
            if (Delay > Time.realtimeSinceStartup - saveRequested) return;
            ForceSave();
        }

        protected void ForceSave()
        {
            Save();
            refresh();
        }

        protected void SaveRequest()
        {
            changed = true;
            if (!Autosave || SaveInProgress) return;

            if (EditorApplication.isPlaying) return;

            refresh();
            saveRequested = Time.realtimeSinceStartup;
            EditorApplication.update += SaveCallback;
        }

        /// <summary>
        /// Overrides must call base.Save or MarkSaved, or SaveCallback stays subscribed.
        /// </summary>
        public virtual void Save()
        {
            MarkSaved();
        }

        protected void MarkSaved()
        {
            EditorApplication.update -= SaveCallback;
            saveRequested = -1;
            changed = false;
        }

        /// <summary>
        /// Clears only the changed flag; a pending save stays scheduled.
        /// </summary>
        public void Reset()
        {
            changed = false;
        }
    }
}
