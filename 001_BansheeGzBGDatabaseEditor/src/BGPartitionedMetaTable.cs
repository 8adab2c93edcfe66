/*
 * Editor table listing each meta that has a partition field, with its meta type, partition field
 * type and the names of the metas nested below it. Rebuild refills the models list from
 * BGMetaPartitionModelProvider, and the table reads that list through Provider. The Disable column
 * deletes a meta's dbPartition field after confirmation, rebuilds the list and raises OnRebuild so
 * other views can update.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Table holding partitioned metas
    /// </summary>
    public class BGPartitionedMetaTable : BGTableView<BGPartitionedMetaTable.PartitionedMetaModel>
    {
        /// <summary>
        /// A handler for rebuild event
        /// </summary>
        public event Action OnRebuild;


        /// <summary>
        /// Reused list: Rebuild clears and refills it, and Provider always returns this same
        /// instance.
        /// </summary>
        private readonly List<PartitionedMetaModel> models = new List<PartitionedMetaModel>();

        /// <summary>
        /// Column widths. Each column reads and writes its own field, so resized widths persist
        /// while this table lives.
        /// </summary>
        private float metaNameWidth = 200f;
        private float metaTypeWidth = 80f;
        private float fieldTypeWidth = 100f;
        private float nestedWidth = 200f;
        private float disableWidth = 60f;

        /// <summary>
        /// Constructor
        /// </summary>
        public BGPartitionedMetaTable()
        {
            // The table height follows the repository window's split pane, minus five minimum row
            // heights.
            HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 5;
            Add(new ColumnString("Meta", model => model.Meta.Name) {GetWidth = () => metaNameWidth, SetWidth = w => metaNameWidth = w});
            Add(new ColumnString("Meta Type", model => BGMetaManagerA.GetManager(model.Meta.GetType()).MetaTypeName.ToUpper()) {GetWidth = () => metaTypeWidth, SetWidth = w => metaTypeWidth = w});
            Add(new ColumnString("Field type", model => model.FieldType.ToString()) {GetWidth = () => fieldTypeWidth, SetWidth = w => fieldTypeWidth = w});
            Add(new ColumnString("Nested metas", model => model.Nested) {GetWidth = () => nestedWidth, SetWidth = w => nestedWidth = w});
            Add(new ColumnWithButton("Disable", () => BGStyle.CellButton, model => "Disable", model =>
            {
                BGEditorUtility.Confirm("This will remove the partition field and all related data. Are you sure?", () =>
                {
                    var field = model.Meta.GetField("dbPartition", false);
                    // ExitIf stops the action with this message if the field is already gone.
                    BGEditorUtility.ExitIf(field == null, "Unable to remove partition field- field is not found!");
                    field.Delete();
                    // Rebuild runs before OnRebuild, so this table is already current when
                    // listeners react.
                    Rebuild();
                    OnRebuild?.Invoke();
                });
            }) {GetWidth = () => disableWidth, SetWidth = w => disableWidth = w});

            // The first fill happens in the constructor, so the table has rows on its first draw.
            Rebuild();
            Provider = () => models;
        }

        /// <summary>
        /// Rebuilds table
        /// </summary>
        public void Rebuild()
        {
            models.Clear();

            var provider = new BGMetaPartitionModelProvider();
            // Only the meta and field type are kept from each provider model; nested names are
            // gathered by the PartitionedMetaModel constructor.
            provider.ForEachModelWithField(BGRepo.I, model => { models.Add(new PartitionedMetaModel(model.Meta, model.FieldType)); });
        }

        /// <summary>
        /// Information about meta metas
        /// </summary>
        public class PartitionedMetaModel : BGObjectI
        {
            private readonly BGMetaEntity meta;
            private readonly BGPartitionFieldTypeEnum fieldType;


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="fieldType"></param>
            public PartitionedMetaModel(BGMetaEntity meta, BGPartitionFieldTypeEnum fieldType)
            {
                this.meta = meta;
                this.fieldType = fieldType;
                GatherNested(meta);
            }

            /// <summary>
            /// id
            /// </summary>
            public BGId Id => meta.Id;

            /// <summary>
            /// meta
            /// </summary>
            public BGMetaEntity Meta => meta;

            /// <summary>
            /// Filled once by GatherNested in the constructor; it stays empty when the meta has no
            /// nested fields.
            /// </summary>
            private string nested = "";


            /// <summary>
            /// nested metas comma separated
            /// </summary>
            public string Nested => nested;

            /// <summary>
            /// field type
            /// </summary>
            public BGPartitionFieldTypeEnum FieldType => fieldType;

            /// <summary>
            /// Depth-first walk over nested fields only (the second lambda is the filter). It
            /// appends each related meta's name, then descends into that meta. Example: if A nests
            /// only B and B nests only C, A's list is "B,C".
            /// </summary>
            private void GatherNested([NotNull] BGMetaEntity metaEntity)
            {
                metaEntity.ForEachField(field =>
                    {
                        // A comma goes before every name except the first, across all recursion
                        // levels, because every level writes to the same string.
                        if (nested.Length != 0) nested += ",";
                        var nestedMeta = ((BGFieldNested) field).RelatedMeta;
                        nested += nestedMeta.Name;

                        GatherNested(nestedMeta);
                    },
                    field => field is BGFieldNested);
            }
        }
    }
}
