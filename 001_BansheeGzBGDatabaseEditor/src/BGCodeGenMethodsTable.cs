/*
 * Shows an editor table of code-generation methods, one row per model returned by the provider
 * delegate. The Method column is a read-only label. The Include column is a checkbox that reads
 * and writes each model's enabled state through the IsEnabled and SetEnabled delegates, so the
 * flag lives wherever the caller's delegates keep it.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCodeGenMethodModel : BGObjectI
    {
        public string name;
        public string tooltip;

        /// <summary>
        /// The enabled state is held by whatever these delegates close over; the model stores no
        /// flag of its own.
        /// </summary>
        public Func<bool> IsEnabled;
        public Action<bool> SetEnabled;

        public BGId Id { get; private set; }

        /// <summary>
        /// The tooltip is not set here and stays null until it is assigned afterwards.
        /// </summary>
        public BGCodeGenMethodModel(string name, Func<bool> isEnabled, Action<bool> enabled)
        {
            Id = BGId.NewId;
            this.name = name;
            IsEnabled = isEnabled;
            SetEnabled = enabled;
        }
    }

    public class BGCodeGenMethodsTable<T> : BGTableView<T> where T : BGCodeGenMethodModel
    {
        private class MethodNameColumn : Column
        {
            public MethodNameColumn() : base("Method")
            {
                IsDisabled = model => true;
                GetWidth = () => 140f;
                Gui = (m, context) =>
                {
                    // The last column gets the plain cell style; any earlier column uses CellLB.
                    var style = context.ColumnIndex == context.ColumnsCount - 1 ? BGStyle.Cell : BGStyle.CellLB;
                    GUILayout.Label(new GUIContent(m.name, m.tooltip), style, context.Options);
                };
            }
        }

        public BGCodeGenMethodsTable(Func<List<T>> provider) : base(null, provider)
        {
            Add(new MethodNameColumn());
            Add(
                new ColumnBool("Include",
                    model => model.IsEnabled(),
                    (model, b) => model.SetEnabled(b)
                )
                {
                    GetWidth = () => 60,
                }
            );
        }
    }
}
