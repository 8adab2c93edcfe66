/*
 * Groups three lists of sub-binders (field, template, graph) under one component and drives them
 * together. ForEachBinder visits the lists in that order, numbering each list from zero. Error,
 * Bind and ReverseBind go through it or through the field list, so one failing sub-binder is
 * reported or skipped without stopping the others. In play mode, binders with LiveUpdate on get
 * change listeners. A shared list of those binders keeps repeated Bind calls from registering any
 * binder twice, and OnDestroy removes the listeners.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Batch binder: lists of field, template and graph binders, each with its own target game object and component.
    /// </summary>
    public class BGDataBinderBatchGo : BGDataBinderGoA
    {
        [SerializeField] private bool showResults;
        [SerializeField] private List<BGDBField> fieldBinders;
        [SerializeField] private List<BGDBTemplate> templateBinders;
        [SerializeField] private List<BGDBGraph> graphBinders;

        /// <summary>
        /// Sub-binders that already have change listeners. Bind checks it to avoid registering
        /// twice, and OnDestroy empties it after removing their listeners.
        /// </summary>
        private readonly List<BGDBA> listening = new List<BGDBA>();

        /// <summary>
        /// Show each binder's value in the inspector
        /// </summary>
        public bool ShowResults
        {
            get => showResults;
            set => showResults = value;
        }

        public List<BGDBField> FieldBinders => fieldBinders;

        public List<BGDBTemplate> TemplateBinders => templateBinders;

        public List<BGDBGraph> GraphBinders
        {
            get
            {
                // The graph list stays null until EnsureGraphBinders or serialization fills it.
                // Every read of this property resets each graph's context to this game object,
                // which is why ForEachBinder reads the property rather than the field.
                if (graphBinders != null)
                    foreach (var graph in graphBinders)
                        graph.SetContext(gameObject, false);
                return graphBinders;
            }
        }

        public List<BGDBField> EnsureFieldBinders() => fieldBinders ?? (fieldBinders = new List<BGDBField>());

        public List<BGDBTemplate> EnsureTemplateBinders() => templateBinders ?? (templateBinders = new List<BGDBTemplate>());

        public List<BGDBGraph> EnsureGraphBinders() => graphBinders ?? (graphBinders = new List<BGDBGraph>());

        /// <summary>
        /// The errors of all binders, one a line (null if none)
        /// </summary>
        public override string Error
        {
            get
            {
                var builder = new StringBuilder();
                // Indexes restart at zero for each list, so two errors read, for example, "Field
                // binder #0: ..." and "Graph binder #2: ..." on separate lines.
                ForEachBinder((kind, index, binder) =>
                {
                    var error = binder.Error;
                    if (error == null) return;
                    if (builder.Length > 0) builder.Append(Environment.NewLine);
                    builder.Append(kind).Append(" binder #").Append(index).Append(": ").Append(error);
                });
                return builder.Length == 0 ? null : builder.ToString();
            }
        }

        /// <summary>
        /// Binds every binder without an error (the errors are logged unless IgnoreErrors is on)
        /// </summary>
        public override void Bind()
        {
            ForEachBinder((kind, index, binder) =>
            {
                var error = binder.Error;
                if (error != null)
                {
                    if (!IgnoreErrors) Debug.LogException(new BGException("Batch binder $, $ binder #$: $", name, kind, index, error));
                    return;
                }

                binder.Bind();
                // Listeners are added only in play mode, only for live-update binders, and only
                // once per binder however many times Bind runs.
                if (!binder.LiveUpdate || !Application.isPlaying || listening.Contains(binder)) return;
                listening.Add(binder);
                var item = binder;
                // The listener checks the error again when a change arrives, so a binder that has
                // become invalid is left alone rather than throwing.
                binder.AddFieldsListeners(() =>
                {
                    if (item.Error == null) item.Bind();
                });
            });
        }

        /// <summary>
        /// Binds in Awake/Start even when some binders have errors (those are skipped)
        /// </summary>
        protected override void Awake()
        {
            // Calls Bind directly instead of the base BindChecked. The combined Error is non-null
            // as soon as any one sub-binder fails, and BindChecked would then stop all of them.
            if (SourceMethod == SourceMethodEnum.Awake || SourceMethod == SourceMethodEnum.PreAwake) Bind();
        }

        protected override void Start()
        {
            if (SourceMethod == SourceMethodEnum.Start || SourceMethod == SourceMethodEnum.PostAwake) Bind();
        }

        /// <summary>
        /// Field binders write their targets' values back to their cells
        /// </summary>
        public override bool SupportReverseBinding => true;

        public override void ReverseBind()
        {
            // Only field binders are written back; template and graph binders are not visited
            // here.
            if (fieldBinders == null) return;
            for (var i = 0; i < fieldBinders.Count; i++)
            {
                var binder = fieldBinders[i];
                var error = binder.Error;
                if (error != null)
                {
                    if (!IgnoreErrors) Debug.LogException(new BGException("Batch binder $, field binder #$: $", name, i, error));
                    continue;
                }

                binder.ReverseBind();
            }
        }

        private void ForEachBinder(Action<string, int, BGDBA> action)
        {
            if (fieldBinders != null)
                for (var i = 0; i < fieldBinders.Count; i++)
                    action("Field", i, fieldBinders[i]);
            if (templateBinders != null)
                for (var i = 0; i < templateBinders.Count; i++)
                    action("Template", i, templateBinders[i]);
            var graphs = GraphBinders;
            if (graphs != null)
                for (var i = 0; i < graphs.Count; i++)
                    action("Graph", i, graphs[i]);
        }

        private void OnDestroy()
        {
            foreach (var binder in listening) binder.RemoveFieldsListeners();
            listening.Clear();
        }
    }
}
