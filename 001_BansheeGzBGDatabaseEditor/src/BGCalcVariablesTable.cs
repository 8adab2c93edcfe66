/*
 * Shows a calc graph's variables as a scrollable table; by default it lists only public variables,
 * with name, type and value columns. Subclasses change the column set by overriding AddColumns,
 * which the constructor calls after storing the graph. Each value cell is drawn by the editor
 * found for the variable's type code, and column widths live in fields, so resizing lasts as long
 * as the table.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVariablesTable : BGTableView<BGCalcVar>
    {
        public const string PublicColumnName = "Public", ValueColumnName = "Value";
        protected readonly BGCalcGraph graph;
        public Action OnHeaderDrawDelegate, MarkDirtyRepaint;
        public Action<BGCalcVar> OnBeforeVarDelete;
        private float nameWidth = 80, typeWidth = 60, systemWidth = 60, publicWidth = 60, valueWidth = 140;

        public BGCalcVariablesTable(BGCalcGraph graph)
            : base("Public variables")
        {
            this.graph = graph;
            Provider = () => graph.GetVars(true).Variables.Where(v => v.IsPublic).ToList();
            UseScrollView = true;
            // Virtual call from the constructor: an override runs before the subclass constructor
            // body, so it can use graph but nothing the subclass sets afterwards.
            AddColumns();
        }


        protected virtual void AddColumns()
        {
            AddColumnName();
            AddColumnType();
            AddColumnValue();
        }


        protected void AddColumnValue()
        {
            Add(new Column(ValueColumnName)
            {
                GetWidth = () => valueWidth,
                SetWidth = w => valueWidth = w,
                Gui = (v, viewContext) => { BGCalcVarEditorA.Get(v.TypeCode.TypeCode).Edit(v, viewContext); }
            });
        }


        protected void AddColumnPublic()
        {
            Add(new ColumnBool(PublicColumnName, v => v.IsPublic, (@var, b) => @var.IsPublic = b)
            {
                GetWidth = () => publicWidth,
                SetWidth = w => publicWidth = w
            });
        }


        protected void AddColumnType()
        {
            Add(new ColumnString("Type", v => v.TypeCode.TypeTitle)
            {
                GetWidth = () => typeWidth,
                SetWidth = w => typeWidth = w
            });
        }


        protected void AddColumnName()
        {
            Add(new ColumnString("Name", v => v.Name)
            {
                IsDelayed = true,
                GetWidth = () => nameWidth,
                SetWidth = w => nameWidth = w
            });
        }

        protected override void OnHeaderDraw()
        {
            OnHeaderDrawDelegate?.Invoke();
        }
    }
}
