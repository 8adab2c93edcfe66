/*
 * Table shown in a popup for picking a field path, optionally paired with a function, for a meta
 * and a target type. The constructor builds all rows once. It first adds plain field paths from
 * BGEditorDataBinderFieldGo.FillFields, then adds one row per field and per function that supports
 * it, creating the functions from each BGFBFuntion subclass through its parameterless constructor.
 * On each draw the rows are filtered by path text. A click reports the row through OnSelect, and
 * Clear value reports null. Close only sets a flag, and the popup window closes on the next
 * Gui(window) call.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGFBFieldsTable : BGTableView<BGFBFieldsTable.FieldWithFunction>
    {
        private readonly Action additionalGui;
        private readonly BGFBFilter<FieldWithFunction> filter = new BGFBFilter<FieldWithFunction>((type, s) => type.field.PathAsNames.IndexOf(s, StringComparison.OrdinalIgnoreCase) != -1);
        /// <summary>
        /// Set by Close and read by Gui(window), so the window is closed during its next draw
        /// rather than at once.
        /// </summary>
        private bool closeRequested;
        public Action<FieldWithFunction> OnSelect;

        public BGFBFieldsTable(BGMetaEntity meta, Type targetType, BGDBField.FieldPath fieldPath, Action additionalGui)
        {
            this.additionalGui = additionalGui;
            
            var fullFieldList= new List<BGDBField.FieldPath>();
            BGEditorDataBinderFieldGo.FillFields(meta, targetType, fullFieldList);
            var fieldList = new List<FieldWithFunction>();
            foreach (var field in fullFieldList)
            {
                fieldList.Add(new FieldWithFunction(field));
            }

            var allFunctions = BGUtil.GetAllSubTypes(typeof(BGFBFuntion));
            var functionInstances= new List<BGFBFuntion>();
            foreach (var type in allFunctions)
            {
                // A subclass that can't be created is logged and skipped, so the remaining
                // functions still load.
                try
                {
                    var instance = (BGFBFuntion) Activator.CreateInstance(type);
                    functionInstances.Add(instance);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            FillFields(meta, targetType, fieldList, functionInstances);
            
            // The provider filters the full row list on every call, so clearing the filter text
            // brings all rows back.
            Provider = () => filter.DoFilter(fieldList);

            Add(new ColumnWithButton("Field", () => BGStyle.CellButtonLB, t => t == null || t.field == null ? "None" : t.field.PathAsNames, f => OnSelect?.Invoke(f)) {GetWidth = () => 400});
            Add(new ColumnString("Type", t => t == null ? "" : t.type) {GetWidth = () => 100});
            Add(new ColumnString("Function", t => t == null || t.function == null ? "" : t.function.Name) {GetWidth = () => 100});
            HeightProvider = () => 500;
        }

        protected override void AdditionalHeader()
        {

            BGEditorUtility.Horizontal(() =>
            {
                filter.Gui();
                additionalGui?.Invoke();
                if (BGEditorUtility.Button("Clear value"))
                {
                    // Reporting null lets the caller clear its current value.
                    OnSelect?.Invoke(null);
                }
            });
        }

        public void Close()
        {
            closeRequested = true;
        }

        public void Gui(BGPopup window)
        {
            if (closeRequested)
            {
                // Returning here skips drawing the table once the window is closing.
                window.Close();
                return;
            }
            Gui();
        }

        public static void FillFields(BGMetaEntity meta, Type targetType, List<FieldWithFunction> fieldList, List<BGFBFuntion> functions)
        {
            GatherFields(meta, targetType, fieldList, 0, new List<BGFieldRelationSingle>(), functions);
        }

        /// <summary>
        /// Walks the meta's fields depth first and follows single relations into their target
        /// metas. Level starts at 0 and the walk stops at 3, so a path holds at most two relations.
        /// A root field is reached at level 0, relation A then a field of A's meta at level 1, and
        /// A then B then a field at level 2. A relation met at level 2 leads to a call that returns
        /// at once. A null target type yields no rows.
        /// </summary>
        private static void GatherFields(BGMetaEntity meta, Type targetType, List<FieldWithFunction> fieldList, int level, List<BGFieldRelationSingle> basePath, List<BGFBFuntion> functions)
        {
            if (targetType == null) return;
            
            if (level>=3) return;
            
            meta.ForEachField(field =>
            {
                foreach (var function in functions)
                {
                    if(!function.Supports(field)) continue;
                    // The Type column shows the field type's BGAttribute name, or its CLR type
                    // name when that lookup gives null.
                    var name = BGAttribute.GetName(field.GetType())??field.GetType().Name;
                    fieldList.Add(new FieldWithFunction(new BGDBField.FieldPath(field, basePath), name, function));
                }

                if (field is BGFieldRelationSingle relation)
                {
                    // The nested call gets a new list with the relation appended, which leaves
                    // basePath unchanged for the remaining fields of this meta.
                    GatherFields(relation.To, targetType, fieldList, level+1, new List<BGFieldRelationSingle>(basePath){relation}, functions);
                }
            }, field => !IsAssignableFrom(targetType, field) || field is BGFieldRelationSingle);
        }

        private static bool IsAssignableFrom(Type targetType, BGField field)
        {
            // Checks whether targetType accepts the field's value type, for example an Object
            // target accepts a Transform field.
            return targetType.IsAssignableFrom(field.ValueType);
        }

        /// <summary>
        /// One table row. Equality and the hash use only the field path and the function and ignore
        /// the type text, so rows that differ only in type text compare equal.
        /// </summary>
        internal class FieldWithFunction
        {
            public readonly BGDBField.FieldPath field;
            public readonly BGFBFuntion function;
            public readonly string type;

            public FieldWithFunction(BGDBField.FieldPath field)
            {
                this.field = field;
                type = "";
            }

            public FieldWithFunction(BGDBField.FieldPath field, string type, BGFBFuntion function)
            {
                this.field = field;
                this.type = type;
                this.function = function;
            }

            protected bool Equals(FieldWithFunction other)
            {
                return Equals(field, other.field) && Equals(function, other.function);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((FieldWithFunction) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // A null field or function counts as 0 in the hash.
                    return ((field != null ? field.GetHashCode() : 0) * 397) ^ (function != null ? function.GetHashCode() : 0);
                }
            }

            public static bool operator ==(FieldWithFunction left, FieldWithFunction right)
            {
                // The static object.Equals handles nulls on either side before calling the
                // override. Two nulls are equal, and a null and a row are not.
                return Equals(left, right);
            }

            public static bool operator !=(FieldWithFunction left, FieldWithFunction right)
            {
                return !Equals(left, right);
            }
        }
    }
}
