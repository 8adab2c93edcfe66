/*
 * Base type for one detected difference between two databases, shown as a table row and applied on
 * request. Subclasses report where the change lives, what kind it is, and an Order used for
 * sorting. Each instance gets a fresh BGId at construction. Static helpers reject system or
 * addon-owned tables before applying and format before/after text for the details column.
 */
using System;
using System.Runtime.CompilerServices;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeModelA: BGObjectI
    {
        protected BGMergeModelA(BGRepo repo, BGRepo repo2)
        {
            this.repo = repo;
            this.repo2 = repo2;
            id = BGId.NewId;
        }
    
        public BGId Id => id;

        private readonly BGId id;

        public virtual string Details => "";

        /// <summary>
        /// Optional custom view; when set, the table's Details cell becomes a button that opens it.
        /// </summary>
        public Action<BGMergeTableContext> Gui;

        /// <summary>
        /// Only called if validation is Ok
        /// </summary>
        public abstract void Apply();

        protected BGRepo Repo => repo;

        protected BGRepo Repo2 => repo2;

        private readonly BGRepo repo;
        private readonly BGRepo repo2;
        public abstract SourceEnum Source { get; }
        public abstract string SourceName { get; }

        public virtual string SourceId => "";

        public abstract OperationEnum Operation { get; }
        /// <summary>
        /// Sort key used by BGMergeResult.SortChanges; lower values come first.
        /// </summary>
        public abstract int Order { get; }


        /// <summary>
        /// Write-only hook; the base ignores the value, so only overriding subclasses react to it.
        /// </summary>
        public virtual bool DisableApply
        {
            set { }
        }


    
    
        protected static void CheckNotSystem(BGMetaObject metaObject)
        {
            BGEditorUtility.Throw(metaObject.System, "Can not apply: $ is system", metaObject.Name);
            BGEditorUtility.Throw(!string.IsNullOrEmpty(metaObject.Addon), "Can not apply: $ belongs to addon $", metaObject.Name, metaObject.Addon);
        
        }

        /// <summary>
        /// Appends 'name [value2-&gt;value1]' only when the values differ, with a comma before any
        /// earlier entry. For example, name 'Name', value1 'B', value2 'A' adds 'Name [A-&gt;B]'.
        /// </summary>
        protected static void AddDetail(System.Text.StringBuilder stringBuilder, string name, object value1, object value2)
        {
            if (Equals(value1, value2)) return;
            if (stringBuilder.Length != 0) stringBuilder.Append(", ");
            stringBuilder.Append(name).Append(" [").Append(value2).Append("->").Append(value1).Append("]");
        }


        /// <summary>
        /// Unlike AddDetail, this prints value1 before value2 and does not skip equal values.
        /// </summary>
        protected static string GetChange(string name, object value1, object value2)
        {
            return name + " (" + value1 + "->" + value2 + ")";
        }

        public enum OperationEnum
        {
            Changed, Added, Deleted, OrderChanged, LocaleAdded, LocaleDeleted
        }

        public enum SourceEnum
        {
            NotDefined, Meta, Field, Entities, Entity, Addon, Metas, Fields, Key, Index, View, Locale
        }
    }
}
