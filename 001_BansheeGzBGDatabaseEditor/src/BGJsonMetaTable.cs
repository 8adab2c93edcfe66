/*
 * An editor table that lists every repository meta for a JSON data source in three columns. Name
 * shows the meta and tints it green on repaint when the data source reports it as included.
 * Override switches whether a per-meta settings entry exists in the data source. Include edits
 * that entry's Included flag and stays blank for metas without an entry. Each change is followed
 * by BGSettingsEditor.FireChange so the settings are updated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGJsonMetaTable : BGTableView<BGMetaEntity>
    {
        public BGJsonMetaTable(BGDsJson ds) : base("Metas")
        {
            UseScrollView = true;
            // The provider clears and refills one reused list on each call, so the table picks up
            // metas that were added or removed.
            Provider = () =>
            {
                metas.Clear();
                BGRepo.I.FindMetas(metas);
                return metas;
            };

            Add(new Column("Name")
            {
                Gui = (meta, context) =>
                {
                    var include = ds.IsMetaIncluded(meta.Id);
                    GUILayout.Label(meta.Name, BGStyle.CellLB, context.Options);
                    // The tint is drawn only during repaint, because GetLastRect gives a real
                    // rectangle only after layout has run.
                    if (include && BGEditorUtility.EventIsRepaint)
                    {
                        GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), IncludedTexture, new Rect(0, 0, 1, 1));
                    }
                },
                Tooltip = () => "The name of the meta. If it's highlighted in green, it means the meta is included",
                GetWidth = () => 300
            });

            // Override is true exactly when settings exist. Turning it off removes the settings,
            // and the meta's Include choice goes with them.
            Add(new ColumnBool("Override", meta =>
                {
                    var settings = ds.GetMetaSettings(meta.Id);
                    return settings != null;
                },
                (meta, val) =>
                {
                    if (val)
                    {
                        ds.EnsureMetaSettings(meta.Id);
                    }
                    else
                    {
                        ds.RemoveMetaSettings(meta.Id);
                    }
                    BGSettingsEditor.FireChange();
                })
            {
                Tooltip = () => "If set, creates a custom setting for this meta. Use 'Include' column to include the meta",
                GetWidth = () => 80
            });

            Add(new Column("Include")
            {
                Gui = (meta, context) =>
                {
                    var settings = ds.GetMetaSettings(meta.Id);
                    if (settings == null)
                    {
                        GUILayout.Label("", BGStyle.CellLB, context.Options);
                        return;
                    }

                    var val = GUILayout.Toggle(settings.Included, "", BGStyle.CellToggle, context.Options);

                    // The flag is written and FireChange is raised only when the toggle actually
                    // changed.
                    if (settings.Included != val)
                    {
                        settings.Included = val;
                        BGSettingsEditor.FireChange();
                    }
                },
                Tooltip = () => "Includes the meta if 'Override' is toggled on.",
                GetWidth = () => 80
            });
        }

        private Texture2D includedTexture;

        private Texture2D IncludedTexture
        {
            get
            {
                // The 1x1 translucent green texture is made on first use and then reused by this
                // table.
                if (includedTexture != null) return includedTexture;

                includedTexture = BGEditorUtility.Texture1X1(new Color(0, 1f, 0, 0.14f));
                return includedTexture;
            }
        }

        private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();

    }
}
