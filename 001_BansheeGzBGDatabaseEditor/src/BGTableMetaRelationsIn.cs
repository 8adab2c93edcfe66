/*
 * Shows a table of relations pointing into a meta: id, name, owning table and whether the relation
 * spans several tables. Rows come from the provider passed to the constructor. The first three
 * columns keep their widths in editor settings and fire a change notification when resized, while
 * the Multi? column has a fixed width of 40.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableMetaRelationsIn : BGTableView<BGObjectWithNameI>
    {
        private int relatedTypeIndex;

        public BGTableMetaRelationsIn(Func<List<BGObjectWithNameI>> provider) : base(null, provider)
        {
            Add(new ColumnId("Id", o => o.Id)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthRelationInId,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthRelationInId = width;
                    BGSettingsEditor.FireChange();
                }
            });

            Add(new ColumnString("Name", o => o.Name, null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthRelationInName,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthRelationInName = width;
                    BGSettingsEditor.FireChange();
                },
                Tooltip=()=>"The name of relation"

            });

            // Each row is cast to BGField, so the provider must supply field objects.
            Add(new ColumnString("From", relation => ((BGField) relation).Meta.Name, null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthRelationInFrom,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthRelationInFrom = width;
                    BGSettingsEditor.FireChange();
                },
                Tooltip=()=>"The tables relation belong to"
            });

            // Reports "yes" for relations implementing BGManyTablesRelationI and "no" for all
            // others.
            Add(new ColumnString("Multi?", relation => relation is BGManyTablesRelationI ? "yes" : "no", null)
            {
                GetWidth = () => 40,
                Tooltip=()=>"Is relation to one single table or multiple tables"
            });
        }
    }
}
