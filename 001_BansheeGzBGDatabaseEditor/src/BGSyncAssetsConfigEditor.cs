/*
 * Draws an editor panel that controls how image fields of the database are synchronized with xlsx
 * spreadsheet files. Gui shows an Enable toggle and a Docs button, stops early when syncing is off
 * or the path is not an xlsx file, and otherwise builds, on first use, a two-tab view: global
 * default parameters and a per-field table. FieldsTable lists every sprite, texture and texture2d
 * field and resolves each setting the same way: the field's own settings if it has any, otherwise
 * config.GlobalParameters. Every edit writes straight into the config object and then calls
 * BGSettingsEditor.FireChange. A field gets its own settings through the Create button, which
 * copies the current globals, and loses them through Remove.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Holds the tab view and field table between repaints, so they are created once and reused on
    /// every later Gui call.
    /// </summary>
    public class BGSyncAssetsConfigEditor
    {
        /// <summary>
        /// Null until Gui first runs with syncing enabled and a valid path; Gui uses it as the flag
        /// for building both views.
        /// </summary>
        private BGTabbedViewCompact tabView;
        /// <summary>
        /// Created together with tabView; the lambdas of the Fields tab capture it.
        /// </summary>
        private FieldsTable table;

        /// <summary>
        /// Editor table with one row per supported image field. Most cells show the effective
        /// value, meaning the field's own setting or the global one. The cells edit only
        /// field-level settings.
        /// </summary>
        private class FieldsTable : BGTableView<BGField>
        {
            private readonly BGSyncAssetsConfig config;
            /// <summary>
            /// Widths of the two resizable columns, updated through their SetWidth callbacks.
            /// </summary>
            private float nameWidth = 180, pathWidth= 180;

            public FieldsTable(BGSyncAssetsConfig config) : base(null)
            {
                this.config = config;
                // The field list is collected once, when the table is built, so fields added to
                // the repo later do not show until a new table is built.
                List<BGField> fields = new List<BGField>();
                // Walks every meta; the predicate keeps only sprite, texture and texture2d fields,
                // and each one kept is appended to the list.
                BGRepo.I.ForEachMeta(meta => meta.ForEachField(fields.Add, field => field is BGFieldUnitySprite || field is BGFieldUnityTexture || field is BGFieldUnityTexture2d));

                // The provider always returns the same list instance collected above.
                Provider = () => fields;


                Add(new ColumnString("Name",
                        field => field.FullName)
                    {
                        GetWidth = () => nameWidth, SetWidth = v=>nameWidth=v,
                        Tooltip = () => "Database field full name (only following fields are supported: texture,texture2d,sprite)"
                        
                    }
                );
            
                // Read-only status column that shows the effective transfer mode as an icon,
                // without needing a field-level settings object.
                Add(new Column("S")
                    {
                        Gui = (field, context) =>
                        {//final status
                            // A null result means the field has no own settings, so the global
                            // mode decides.
                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            bool enabled = fieldSettings == null
                                ? config.GlobalParameters.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer
                                : fieldSettings.p.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer;
                        
                            // Draws an empty cell first so GUILayoutUtility.GetLastRect below has
                            // a rectangle to draw into.
                            GUILayout.Label("", BGStyle.CellLB, context.Options);
                            // The icon is drawn only during the repaint event, because layout
                            // events do not yet have final rectangles; the rect is shrunk by 2
                            // pixels of padding.
                            if (enabled && BGEditorUtility.EventIsRepaint)
                            {
                                GUI.DrawTextureWithTexCoords(BGEditorUtility.AddPadding(GUILayoutUtility.GetLastRect(), 2), BGBinaryResources.BGSelected.Texture, new Rect(0, 0, 1, 1));            
                            }
                        
                        },
                        GetWidth = () => BGEditorUtility.MinRowHeight, IsDisabled = field => true,
                        Tooltip = () => "Final status: If images are transferred instead of addresses"
                    }
                );    
                // Effective transfer flag. Reading works for every field, but the setter writes to
                // the field's own settings, which is why IsDisabled below locks the cell for
                // fields without them.
                Add(new ColumnBool("Transfer images", 
                    field =>
                    {
                        BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                        // Fallback to the global mode; for example, with a global mode of transfer
                        // and no own settings the box shows checked but disabled.
                        if (fieldSettings == null) return config.GlobalParameters.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer;
                        return fieldSettings.p.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer;
                    }, 
                    (field, b) =>
                    {
                        BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                        // Checked maps to transfer and unchecked to link; the enum has no third
                        // option here.
                        fieldSettings.p.mode = b
                            ? BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer
                            : BGSyncAssetsConfig.BGSyncAssetsModeEnum.link;
                        BGSettingsEditor.FireChange();
                    })
                {
                    GetWidth = () => 100,
                    IsDisabled = field => !config.Has(field.Id), //disabled if field setting was not created
                    Tooltip = () => "Should images be transferred instead of address"
                });                
            
                // Disable-import toggle; like the next columns it first hides itself as N/A when
                // the effective mode is link.
                Add(new Column("DI")
                    {
                        Gui = (field, context) =>
                        {
                            // IsNotAvailable already drew the N/A label, so nothing more is drawn
                            // for this cell.
                            if (IsNotAvailable(field, context)) return;

                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            bool value = fieldSettings == null
                                ? config.GlobalParameters.disableImport
                                : fieldSettings.p.disableImport;

                            // The toggle gets an explicit rect of the column width and minimum row
                            // height instead of an automatic layout slot.
                            bool newValue = EditorGUI.Toggle(
                                GUILayoutUtility.GetRect(context.Width, BGEditorUtility.MinRowHeight,
                                    BGStyle.CellToggleLB, GUILayout.Width(context.Width)), value,
                                BGStyle.CellToggleLB);
                            // Writing and firing only on a real change keeps FireChange from
                            // running on every repaint.
                            if (value != newValue)
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                fieldSettings.p.disableImport = newValue;
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 40, IsDisabled = field => IsDisabled(config, field),
                        Tooltip = () => "Disable image transferring while importing"
                    }
                );            
            
                // Same pattern as DI, but for the disableExport flag.
                Add(new Column("DE")
                    {
                        Gui = (field, context) =>
                        {
                            if (IsNotAvailable(field, context)) return;

                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            bool value = fieldSettings == null
                                ? config.GlobalParameters.disableExport
                                : fieldSettings.p.disableExport;

                            bool newValue = EditorGUI.Toggle(
                                GUILayoutUtility.GetRect(context.Width, BGEditorUtility.MinRowHeight,
                                    BGStyle.CellToggleLB, GUILayout.Width(context.Width)), value,
                                BGStyle.CellToggleLB);
                            if (value != newValue)
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                fieldSettings.p.disableExport = newValue;
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 40, IsDisabled = field => IsDisabled(config, field),
                        Tooltip = () => "Disable image transferring while exporting"
                    }
                );
            
                // Same pattern, for keeping the image aspect ratio on export.
                Add(new Column("KAR")
                    {
                        Gui = (field, context) =>
                        {
                            if (IsNotAvailable(field, context)) return;

                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            bool value = fieldSettings == null
                                ? config.GlobalParameters.keepARatio
                                : fieldSettings.p.keepARatio;

                            bool newValue = EditorGUI.Toggle(
                                GUILayoutUtility.GetRect(context.Width, BGEditorUtility.MinRowHeight,
                                    BGStyle.CellToggleLB, GUILayout.Width(context.Width)), value,
                                BGStyle.CellToggleLB);
                            if (value != newValue)
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                fieldSettings.p.keepARatio = newValue;
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 40, IsDisabled = field => IsDisabled(config, field),
                        Tooltip = () => "Keep image aspect ratio while exporting"
                    }
                );

                // Drop-down for what to do on import when a cell has no image reference.
                Add(new Column("On empty ref")
                    {//onEmptyRef
                        Gui = (field, context) =>
                        {
                            if (IsNotAvailable(field, context)) return;

                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum value = fieldSettings == null
                                ? config.GlobalParameters.onEmptyRef
                                : fieldSettings.p.onEmptyRef;

                            // EnumPopup returns the selected value as a general Enum, so it is
                            // cast back to the concrete enum type.
                            BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum newValue =
                                (BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum) EditorGUILayout.EnumPopup(
                                    value, BGStyle.CellPopupLB, context.Options);
                            if (value != newValue)
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                fieldSettings.p.onEmptyRef = newValue;
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 100, IsDisabled = field => IsDisabled(config, field),
                        Tooltip = () => "Empty reference event occurs on importing image from Excel, if field cell does not have any reference. " +
                                        "There are 2 possible resolutions: 'Skip' means the image will be ignored, " +
                                        "'CreateNew' means that new asset will be created and the path will be changed to this new asset"
                    }
                );            
                
                // Same drop-down pattern for invalid references.
                Add(new Column("On invalid ref")
                    {//onInvalidRef
                        Gui = (field, context) =>
                        {
                            if (IsNotAvailable(field, context)) return;
                    
                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum value = fieldSettings == null ? config.GlobalParameters.onInvalidRef : fieldSettings.p.onInvalidRef;
                        
                            BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum newValue = (BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum) EditorGUILayout.EnumPopup(value,BGStyle.CellPopupLB, context.Options);
                            if (value != newValue)
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                fieldSettings.p.onInvalidRef = newValue;
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 100, IsDisabled = field=>IsDisabled(config, field),
                        Tooltip = () => "Invalid reference can occur on importing image from Excel. For example Unity asset has jpeg type and image in Excel has png type or reference points to non existent assetIn this case we can not write image from Excel to the referenced Unity asset. " +
                                        "There are 2 possible resolutions: 'Skip' means the image will be ignored, " +
                                        "'CreateNew' means that new asset will be created and the path will be changed to this new asset"
                    }
                );            
                // Shows the folder for newly created image assets as a button; clicking it opens a
                // folder chooser.
                Add(new Column("New assets folder")
                    {
                        Gui = (field, context) =>
                        {
                            if (IsNotAvailable(field, context)) return;
                            BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                            string path = fieldSettings == null ? config.GlobalParameters.newAssetsFolder : fieldSettings.p.newAssetsFolder;
                            // The placeholder text is for display only and is never written back
                            // to the settings.
                            if (string.IsNullOrEmpty(path)) path = "[not set]";

                            // Button returns true only on the frame it is clicked; on other frames
                            // the cell just shows the path.
                            if (!GUILayout.Button(path, BGStyle.CellButtonLB, context.Options)) return;

                            // The chooser starts at the project's Assets folder; its callback
                            // saves the chosen path to the field's own settings.
                            BGEditorUtility.OpenFolderInProject("Select folder", Application.dataPath,
                                newPath =>
                                {
                                    // ReSharper disable once PossibleNullReferenceException
                                    fieldSettings.p.newAssetsFolder = newPath;
                                    BGSettingsEditor.FireChange();
                                });
                        },
                        GetWidth = () => pathWidth, SetWidth = w=>pathWidth=w,IsDisabled = field=>IsDisabled(config, field),
                        Tooltip = () => "Folder under project for new images. For Resources loader it should be under Resources folder, for Addressables loader the folder should be included into Addressables settings"
                    }
                );    
                // Creates or removes the field's own settings, which switches the row between
                // following the globals and having its own values.
                Add(new Column("Create/Remove")
                    {
                        Gui = (field, context) =>
                        {
                            // The button label and style follow whether the field already has its
                            // own settings.
                            bool exists = config.Has(field.Id);

                            if (!GUILayout.Button(exists ? "Remove" : "Create", exists ? BGStyle.CellButton : BGStyle.CellButtonNoValue , context.Options)) return;

                            if (exists)
                            {
                                // After removal every cell of the row falls back to
                                // config.GlobalParameters again.
                                config.RemoveFieldSettings(field.Id);
                                BGSettingsEditor.FireChange();
                            }
                            else
                            {
                                BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.EnsureFieldSettings(field.Id);
                                // The new settings start as a copy of the current globals, so
                                // creating them changes no effective value until the user edits
                                // the row.
                                fieldSettings.p.CopyFrom(config.GlobalParameters);
                                BGSettingsEditor.FireChange();
                            }
                        },
                        GetWidth = () => 100,
                        Tooltip = () => "Add/remove custom settings for the field"
                    }
                );            
                
            }

       

            /// <summary>
            /// Returns true and draws an "N/A" label when the effective mode is link, so callers
            /// can return at once. The field's own mode wins over the global one: global transfer
            /// with own link gives N/A, while global link with own transfer does not.
            /// </summary>
            private bool IsNotAvailable(BGField field, BGFieldViewContext context)
            {
                bool result = false;
                BGSyncAssetsConfig.BGSyncAssetsConfigField fieldSettings = config.GetFieldSettings(field.Id);
                if (fieldSettings != null)
                {
                    if (fieldSettings.p.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.link)
                    {
                        result = true;
                    }
                }
                else if (config.GlobalParameters.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.link)
                {
                    result = true;
                }


                if (result)
                {
                    GUILayout.Label("N/A", BGStyle.CellLB, context.Options);
                }
            
                return result;
            }

            /// <summary>
            /// True when the field has no own settings or its own mode is link. The ||
            /// short-circuits, so GetFieldSettings is only reached after Has has returned true.
            /// </summary>
            private static bool IsDisabled(BGSyncAssetsConfig config, BGField field)
            {
                return !config.Has(field.Id) || config.GetFieldSettings(field.Id).p.mode==BGSyncAssetsConfig.BGSyncAssetsModeEnum.link;
            }
        }

        /// <summary>
        /// Entry point, called every GUI frame. enabled and setter drive the Enable toggle; path is
        /// the target file, checked for the xlsx extension.
        /// </summary>
        public void Gui(BGSyncAssetsConfig config, bool enabled, string path, Action<bool> setter)
        {
            // The header row is drawn even when syncing is disabled, so the user can turn it back
            // on.
            BGEditorUtility.Horizontal(()=>
            {
                BGEditorUtility.Toggle("Enable", enabled, setter);
                if (BGEditorUtility.Button("Docs", 70))
                {
                    Application.OpenURL("http://www.docs-site.example/BGDatabase/Downloads/EditorExcelImages");
                }
                GUILayout.FlexibleSpace();
            });
            
            
            // When disabled, nothing below the header is drawn and the cached views are kept for
            // later.
            if (!enabled) return;
            // An empty path passes this check; the comparison ignores case, so "data.XLSX" passes
            // and "data.xls" shows the warning.
            if (!string.IsNullOrEmpty(path) && !path.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                BGEditorUtility.HelpBox("Only xlsx files are currently supported", MessageType.Warning);
                return;
            }
            
            // Built only on the first qualifying call; the closures capture the config given then,
            // and later calls reuse them whatever config they pass.
            if (tabView==null)
            {
                table=new FieldsTable(config);
                // Tab titles and views are matched by position: index 0 is the defaults panel and
                // index 1 is the field table.
                tabView = new BGTabbedViewCompact(new[]{"Default parameters", "Fields"}, new BGView[]
                {
                    new BGView.DefaultView(() =>
                    {
                        // parameters refers to the same global parameters object that the field
                        // table falls back to, so edits here also change the effective values of
                        // rows without own settings.
                        BGSyncAssetsConfig.BGSyncAssetsConfigParameters parameters = config.GlobalParameters;
                        BGEditorUtility.EditorToggle("Transfer images", parameters.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer,
                            b =>
                            {
                                parameters.mode = b
                                    ? BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer
                                    : BGSyncAssetsConfig.BGSyncAssetsModeEnum.link;
                                BGSettingsEditor.FireChange();
                            });
                        // Import and export options only matter when images are transferred, so in
                        // link mode only the mode toggle is shown.
                        if (parameters.mode == BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer)
                        {
                            BGEditorUtility.TabPanel("Image import", () =>
                            {
                                BGEditorUtility.Toggle("Disable", parameters.disableImport, b =>
                                {//disableImport
                                    parameters.disableImport = b;
                                    BGSettingsEditor.FireChange();
                                });
                            
                                BGEditorUtility.EnumPopup(new GUIContent("On empty reference"), parameters.onEmptyRef, (BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum v) =>
                                {//onEmptyRef
                                    parameters.onEmptyRef = v;
                                    BGSettingsEditor.FireChange();
                                });                            
                                BGEditorUtility.EnumPopup(new GUIContent("On invalid reference"), parameters.onInvalidRef, (BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum v) =>
                                {//onInvalidRef
                                    parameters.onInvalidRef = v;
                                    BGSettingsEditor.FireChange();
                                });
                                BGEditorUtility.Horizontal(() =>
                                {//newAssetsFolder
                                    // The callback ignores input, so this text field only displays
                                    // the folder; the folder is changed through the Select button.
                                    BGEditorUtility.TextField("New assets folder", string.IsNullOrEmpty(parameters.newAssetsFolder) ? "[not selected]" : parameters.newAssetsFolder, s => { });
                                    // Ping stays disabled while no folder is set or the set folder
                                    // does not exist on disk.
                                    using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(parameters.newAssetsFolder) || !UnityEngine.Windows.Directory.Exists(parameters.newAssetsFolder)))
                                    {
                                        if (BGEditorUtility.Button("Ping",60))
                                        {
                                            // Loads the folder as a project asset, then focuses
                                            // the Project window and highlights it; nothing
                                            // happens if loading returns null.
                                            Object obj = AssetDatabase.LoadAssetAtPath(parameters.newAssetsFolder, typeof(Object));
                                            if (obj != null)
                                            {
                                                EditorUtility.FocusProjectWindow();
                                                AssetDatabase.OpenAsset(obj);
                                                EditorGUIUtility.PingObject(obj);
                                            }
                                        }
                                    }
                                    if (BGEditorUtility.Button("Select", 80))
                                    {//Select Folder   
                                        // Folder chooser rooted at the project's Assets folder,
                                        // same as the per-field column.
                                        BGEditorUtility.OpenFolderInProject("Select folder", Application.dataPath,
                                            p =>
                                            {
                                                // An empty result is ignored, so the previous folder
                                                // is kept.
                                                if (string.IsNullOrEmpty(p)) return;
                                                parameters.newAssetsFolder = p;
                                                BGSettingsEditor.FireChange();
                                            });
                                    }
                                
                                });
                            });
                        
                            // Export options panel, shown only in transfer mode.
                            BGEditorUtility.TabPanel("Image export", () =>
                            {
                                BGEditorUtility.Toggle("Disable", parameters.disableExport, b =>
                                {//disableExport
                                    parameters.disableExport = b;
                                    BGSettingsEditor.FireChange();
                                });                            
                            
                                // Stored globally and copied into a field's settings when that
                                // field's settings are created.
                                BGEditorUtility.Toggle("Keep aspect ratio", parameters.keepARatio, b =>
                                {//keepARatio
                                    parameters.keepARatio = b;
                                    BGSettingsEditor.FireChange();
                                }); 
                            });
                        
                        
                        
                        }
                    }), 
                    new BGView.DefaultView(() =>
                    {
                        // Draws the field table built above; its rows resolve values against the
                        // same config.
                        table.Gui();
                    })
                }) {ExpandHeight = true};

            }
            
            // Draws the tab bar and the selected tab on every call once the views exist.
            tabView.Gui();

        }
    }
}
