/*
 * Base table for editing a live-update URL's name/value parameters, with columns for name, value,
 * an optional graph and a delete button. When a parameter has a graph, the value column is
 * read-only and shows the graph's string result, computed by running the graph in a pooled flow
 * context each time the cell is drawn. Column widths live in instance fields that start at 100 and
 * change through the width setters. Subclasses supply the rows, the add action and the delete
 * behaviour.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGLiveUpdateParametersTableA<T> : BGTableView<T> where T : BGLiveUpdateUrl.ParameterWithGraph
    {
        protected readonly BGLiveUpdateUrl url;
        
        public BGLiveUpdateParametersTableA(string name, BGLiveUpdateUrl url) : base(name, null)
        {
            this.url = url;
            UseScrollView = true;

            Add(new ColumnString("Name", parameter => parameter.Name, (parameter, s) => parameter.Name = s) {GetWidth = GetNameWidth, SetWidth = SetNameWidth});
            Add(new ColumnString("Value", parameter => parameter.Graph == null ? parameter.Value : GetServerValue(parameter), (parameter, s) => parameter.Value = s) {GetWidth = GetValueWidth, SetWidth = SetValueWidth, IsDisabled = parameter => parameter.Graph!=null});
            Add(new Column("Graph") {Gui = GuiGraph, GetWidth = GetGraphWidth, SetWidth = SetGraphWidth});
            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, parameter => "", OnDelete) {GetWidth = () => BGEditorUtility.MinRowHeight});
        }

        protected abstract void OnDelete(T obj);

        float nameWidth = 100;

        private float GetNameWidth() => nameWidth;

        void SetNameWidth(float w) => nameWidth = w;

        float valueWidth = 100;

        private float GetValueWidth() => valueWidth;

        void SetValueWidth(float w) => valueWidth = w;

        float graphWidth = 100;

        private float GetGraphWidth() => graphWidth;

        void SetGraphWidth(float w) => graphWidth = w;

        private static string GetServerValue(T parameter)
        {
            var context = BGCalcFlowContext.Get();
            try
            {
                context.Graph = parameter.Graph;
                context.GraphType = BGCalcGraphTypeEnum.Graph;
                return parameter.Graph.Execute<string>(context);
            }
            finally
            {
                // Returning the context in finally puts it back in the pool even when Execute
                // throws.
                BGCalcFlowContext.Return(context);
            }
        }

        void GuiGraph(T parameter, BGFieldViewContext context)
        {
            if (parameter.Graph == null)
            {
                if (GUILayout.Button("Create", BGStyle.CellButtonLB, context.Options))
                {
                    // The new graph is typed as string, matching the Execute<string> call in
                    // GetServerValue.
                    parameter.Graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.String);
                }

                return;
            }

            // Halves the cell width so that each of the two buttons gets half of the cell.
            context.WithWidthHeight(context.Width*0.5f, context.Height, () =>
            {
                if (GUILayout.Button("Edit [" + parameter.Graph.UnitsCount + "]", BGStyle.CellButtonLB, context.Options))
                {
                    BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(parameter.Graph, BGCalcTypeCodeRegistry.String, BGCalcGraphTypeEnum.Graph), () => BGRepo.I.Events.FireAnyChange());
                }

                if (GUILayout.Button("Delete", BGStyle.CellButtonLB, context.Options))
                {
                    // Dropping the graph makes the value column editable again and shows the
                    // stored Value instead of the graph result.
                    parameter.Graph = null;
                }
            });
        }
    }
}
