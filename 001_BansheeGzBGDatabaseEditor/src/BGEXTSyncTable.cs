/*
 * Draws an editor table for one sheet in an import-structure wizard, with one row per
 * BGSyncFieldData in meta.fields. The constructor registers columns for header, field name,
 * revert, ignore flag, type, existing field and status; each resizable column reads and writes its
 * width through an instance field. Gui builds the table title before each draw, and
 * AdditionalHeader draws a bar for the meta name, an ignore toggle, the overall status and a bulk
 * type menu. The Type popup, the existing-field button and the bulk menu each write fieldType and
 * then set or clear addHandler and addHandlerTest together. Ignore flags are copied into the
 * meta's disabled config when it has one, and a settings change is fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BansheeGz.BGDatabase.BGSyncDataStructure;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEXTSyncTable : BGTableView<BGSyncFieldData>
    {

        /// <summary>
        /// Shared by every table instance and created on first use by CustomNameHighlight.
        /// </summary>
        private static Texture2D customNameHighlight;

        private readonly BGSyncMetaData meta;

        /// <summary>
        /// Column widths in pixels. Each column's SetWidth writes back here, so a user's resizing
        /// lasts as long as this table instance.
        /// </summary>
        private float headerWidth = 130, fieldNameWidth = 130, disabledWidth = 60, typeWidth = 160, existingWidth = 120, statusWidth = 260;

        /// <summary>
        /// One row per sheet column: the header read from the sheet, the field name and type it is
        /// imported to, the ignore flag, the field already in the database (if any) and the status.
        /// </summary>
        public BGEXTSyncTable(int index, BGSyncMetaData meta) : base(null, () => meta.fields)
        {
            this.index = index;
            this.meta = meta;

            // Read-only: shows the header text as it came from the sheet.
            Add(new ColumnString("Header", field => field.headerName) {GetWidth = () => headerWidth, SetWidth = f => headerWidth = f});
            Add(new Column("Field name")
            {
                Gui = (field, context) =>
                {
                    // Edits the name in place. The Existing field and Status columns look the
                    // field up by this name, so they follow the edit on the next draw.
                    field.fieldName = EditorGUILayout.TextField(field.fieldName, BGStyle.CellLB, context.Options);
                    // Marks a field name that differs from the sheet's header name.
                    if (!field.disabled && !string.Equals(field.headerName, field.fieldName) && BGEditorUtility.EventIsRepaint)
                        GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), CustomNameHighlight, new Rect(0, 0, 1, 1));
                },
                GetWidth = () => fieldNameWidth, SetWidth = f => fieldNameWidth = f,
                IsDisabled = field => field.disabled
            });
            Add(new ColumnWithButton("R", () => BGStyle.ButtonRevert, field => "", field =>
            {
                field.fieldName = field.headerName;
                BGEditorUtility.ResetHotControl();
            }) {GetWidth = () => BGEditorUtility.MinRowHeight, Tooltip = () => "Revert field name to default value (header name)", IsDisabled = field => field.fieldName == field.headerName});
            // Goes through SetDisabled rather than only setting the flag, so the data source's
            // disabled config stays in step.
            Add(new ColumnBool("Ignored", field => field.disabled, SetDisabled) {GetWidth = () => disabledWidth, SetWidth = f => disabledWidth = f});
            Add(new Column("Type")
            {
                Gui = (field, context) =>
                {
                    // Shows "Folder/Name" from GetFieldPath. For a folder "primitive" and name
                    // "int" it shows "primitive/int". The text is also the tooltip, so a cut-off
                    // path can still be read.
                    var content = field.fieldType == null ? "[not set]" : GetFieldPath(field.fieldType);
                    if (!GUILayout.Button(new GUIContent(content, content), BGStyle.CellButtonLB, context.Options)) return;
                    // The popup opens at the click point, taken now while the GUI matrix is valid.
                    var position = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
                    ShowAllFields(field, () => position);
                },
                GetWidth = () => typeWidth, SetWidth = f => typeWidth = f,
                IsDisabled = field => field.disabled
            });
            Add(new Column("Existing field")
            {
                Gui = (field, context) =>
                {
                    // Checks the live BGRepo.I by the current meta and field name. An empty name
                    // or a missing meta gives null, which shows as "New".
                    var existing = GetField(meta.metaName, field.fieldName);
                    if (existing == null)
                    {
                        GUILayout.Label("New", BGStyle.CellLB, context.Options);
                        return;
                    }

                    // An existing field's type differing from the chosen one is an error: the button
                    // takes over the existing field's type.
                    var existingType = existing.GetType();
                    // Uses the FieldDescriptor attribute's name when present, otherwise the class
                    // name.
                    var label = GetFieldName(existingType);
                    if (existingType == field.fieldType) GUILayout.Label(label, BGStyle.CellLB, context.Options);
                    else if (GUILayout.Button(new GUIContent(label, "Press to use the existing field's type"), BGStyle.CellButtonLB, context.Options)) Set(field, existingType);
                },
                GetWidth = () => existingWidth, SetWidth = f => existingWidth = f,
                IsDisabled = field => field.disabled
            });
            Add(new Column("Status")
            {
                Gui = (field, context) =>
                {
                    if (field.disabled)
                    {
                        GUILayout.Label("Disabled", BGStyle.Cell, context.Options);
                        return;
                    }

                    // A null Error means the row is valid.
                    var error = field.Error;
                    if (error == null) GUILayout.Label("Ok", new GUIStyle(BGStyle.Cell) {normal = {textColor = GreenHighlightColor}}, context.Options);
                    else GUILayout.Label(new GUIContent("Error: " + error, error), GetCellErrorStyle(true), context.Options);
                },
                GetWidth = () => statusWidth, SetWidth = f => statusWidth = f
            });
        }

        /// <summary>
        /// Sets the flag and keeps the data source's disabled config (if any) in step, as the table's flag does.
        /// </summary>
        private static void SetDisabled(BGSyncFieldData field, bool value)
        {
            field.disabled = value;
            // With no disabled config only the row's flag changes and no change event is fired.
            var config = field.Meta.DisabledConfig;
            if (config == null) return;
            // The list and the map below are created on demand, so a fresh config needs no setup.
            if (config.IgnoreFields == null) config.IgnoreFields = new List<BGSyncDisabledConfig.MetaMap>();
            // Each meta name has one MetaMap, found by exact string comparison and added if
            // missing.
            var map = config.IgnoreFields.Find(m => string.Equals(m.MetaName, field.Meta.metaName));
            if (map == null) config.IgnoreFields.Add(map = new BGSyncDisabledConfig.MetaMap(field.Meta.metaName));
            if (map.Fields == null) map.Fields = new List<string>();
            if (value)
            {
                // The name is added only once, so ignoring a field twice leaves no duplicate
                // entry.
                if (!map.Fields.Contains(field.fieldName)) map.Fields.Add(field.fieldName);
            }
            else map.Fields.Remove(field.fieldName);
            // Fired only after the config was changed, matching the header toggle, which also
            // fires only when a config exists.
            BGSettingsEditor.FireChange();
        }


        /// <summary>
        /// Lighter tints are used on the dark skin so the text stays readable on a dark background.
        /// </summary>
        public static Color BlueHighlightColor => BGStyle.GuiSkin == BGGuiSkin.Dark ? new Color(0.74f, 0.73f, 1) : Color.blue;
        public static Color RedHighlightColor => BGStyle.GuiSkin == BGGuiSkin.Dark ? new Color(1, 0.84f, 0.87f) : Color.red;
        public static Color GreenHighlightColor => BGStyle.GuiSkin == BGGuiSkin.Dark ? new Color(0.9f, 1, 0.91f) : new Color(0, 0.59f, 0);


        /// <summary>
        /// last picks BGStyle.Cell, otherwise BGStyle.CellLB. The Status column, which is the
        /// rightmost, passes true.
        /// </summary>
        public static GUIStyle GetCellErrorStyle(bool last) => new GUIStyle(last ? BGStyle.Cell : BGStyle.CellLB) {normal = {textColor = BGStyle.GuiSkin == BGGuiSkin.Dark ? Color.white : Color.red}};

        /// <summary>
        /// Each read builds a new GUIStyle.
        /// </summary>
        public static GUIStyle BlueStyle => new GUIStyle(BGStyle.Editor_label) {normal = {textColor = BlueHighlightColor}};

        public static GUIStyle GreenStyle => new GUIStyle(BGStyle.Editor_label) {normal = {textColor = GreenHighlightColor}};

        public static GUIStyle RedStyle => new GUIStyle(BGStyle.Editor_label) {normal = {textColor = RedHighlightColor}};

        public static Texture2D CustomNameHighlight
        {
            get
            {
                // Built once: the skin in effect at first access decides the tint, and Texture1X1
                // fills the field through ref.
                if (customNameHighlight != null) return customNameHighlight;

                BGEditorUtility.Texture1X1(ref customNameHighlight,
                    () => BGStyle.GuiSkin == BGGuiSkin.Dark ? new Color(0, 1f, 0, 0.1f) : new Color(0, 1, 0, 0.2f)
                );

                return customNameHighlight;
            }
        }

        public BGSyncMetaData Meta => meta;

        public override void Gui()
        {
            // Rebuilt on every draw because the meta name can be edited in the header. Index 2,
            // sheet "Items", meta "Item" gives "#2 Items (Item)"; if both names are "Items" it
            // gives "#2 Items".
            name = "#" + index + " " + (string.Equals(meta.sheetName, meta.metaName) ? meta.sheetName : meta.sheetName + " (" + meta.metaName + ")");
            base.Gui();
        }

        /// <summary>
        /// The handlers were built for the old type, so they are dropped together with it.
        /// </summary>
        private static void Set(BGSyncFieldData field, Type type)
        {
            field.fieldType = type;
            field.addHandlerTest = null;
            field.addHandler = null;
        }
        
        private void ShowAllFields(BGSyncFieldData field, Func<Vector2> positionProvider)
        {
            // Lists the available field types, with locale fields filtered out.
            var folders = BGNewFieldManager.GetFieldDescriptors(type => !BGLocalizationUglyHacks.IsLocaleField(type));
            // Marks the row's current type in the list. It is null when the type is unset or not
            // in any folder.
            var currentField = GetCurrentField(field.fieldType, folders);
            // Resets the static selection held by BGNewFieldManager before the popup draws its
            // folders.
            BGNewFieldManager.CurrentField = null;
            BGPopup.Popup("Select type", 800, 600, popup =>
            {
                BGEditorUtility.Vertical(() =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.FlexibleSpace();
                        GUILayout.Label("Additional parameters", BGStyle.TableName);
                    });

                    BGEditorUtility.Vertical(BGStyle.TableBack, () =>
                    {
                        var addHandler = field.addHandler as BGFieldManagerA.AddHandler;
                        if (addHandler != null && addHandler.HasGUI)
                        {
                            // The handler draws its own options against the real meta when the
                            // repo has it. Otherwise it uses the throwaway TempMeta.
                            addHandler.OnGui(BGRepo.I.GetMeta(field.Meta.metaName) ?? TempMeta, currentField.FieldType);
                        }
                        else GUILayout.Label("", BGStyle.Editor_label);
                    });

                }, GUILayout.Height(100));

                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.FlexibleSpace();
                    if (BGEditorUtility.Button("Close", 80))
                    {
                        popup.Close();
                        // Repaints the wizard so the table shows the type chosen in the popup.
                        BGImportStructureWizard.I.Repaint();
                    }
                });

                GUILayout.Label("Available field types", BGStyle.TableBack);

                for (var i = 0; i < folders.Count; i++)
                {
                    // The callback runs when a type is picked. It updates the captured
                    // currentField so the highlight moves, and writes the new type to the row.
                    BGNewFieldManager.ShowFolder(folders[i], 200, currentField, description =>
                    {
                        currentField = description;
                        field.fieldType = description.FieldType;
                        var fieldManager = BGFieldManagerA.GetManager(description.FieldType, true);
                        var addHandler = fieldManager.GetAddHandler();
                        if (addHandler != null)
                        {
                            // When run, this builds a new BGRepo from BGRepo.I, creates the meta
                            // there if it is absent, and adds the field. It reads the field name
                            // and type at call time, not when the closure is made.
                            field.addHandlerTest = () =>
                            {
                                var repo = new BGRepo(BGRepo.I, false);
                                var meta = repo.GetMeta(field.Meta.metaName) ?? new BGMetaRow(repo, field.Meta.metaName);
                                addHandler.AddField(meta, field.fieldName, field.fieldType);
                            };

                            field.addHandler = addHandler;
                        }
                        else
                        {
                            field.addHandler = null;
                            field.addHandlerTest = null;
                        }

                        // Repaints the popup so the new selection shows at once.
                        popup.Repaint();
                    });
                }
            }, mousePositionProvider: positionProvider);

        }

        /// <summary>
        /// Created once, in its own new repo, and reused for handlers whose meta does not exist
        /// yet.
        /// </summary>
        public BGMetaEntity TempMeta
        {
            get
            {
                if (tempMeta != null) return tempMeta;
                
                var repo = new BGRepo();
                tempMeta = new BGMetaRow(repo, "temp");
                return tempMeta;
            }
        }
        
        /// <summary>
        /// 18 plus one row height per field, plus two rows for the column header and the additional
        /// header. For example, with a row height of 20 and 5 fields: 18 + 20 × 7 = 158.
        /// </summary>
        public int ContentHeight => 18 + BGEditorUtility.MinRowHeight * (meta.fields.Count + /*2 => 1 header+1 additional*/ 2);
        private BGMetaEntity tempMeta;
        private readonly int index;

        private BGNewFieldManager.FieldDescription GetCurrentField(Type fieldType, List<BGNewFieldManager.FolderWithFieldsDescription> folders)
        {
            // Takes the first description across all folders whose FieldType equals the given
            // type, or null if none matches.
            return folders.SelectMany(folder => folder.Fields.Where(fieldDescription => fieldType == fieldDescription.FieldType)).FirstOrDefault();
        }

        protected override void AdditionalHeader()
        {
            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
            {
                GUILayout.Label("Sheet", BGStyle.Editor_label);
                GUILayout.Label(meta.sheetName, BlueStyle);

                GUILayout.Label("Meta", BGStyle.Editor_label);
                // A null meta name shows as empty. Edits write straight back, which changes the
                // table title, the existence lookups and the status.
                meta.metaName = GUILayout.TextField(meta.metaName ?? "", BGStyle.Editor_textField, GUILayout.Width(140));
                
                BGEditorUtility.Toggle(new GUIContent("Ignored", "If ignored, the table is excluded from import"), meta.disabled, b =>
                {
                    // Fires a change only when a disabled config exists, as SetDisabled does for
                    // single fields.
                    meta.SetDisabled(b);
                    if (meta.DisabledConfig != null) BGSettingsEditor.FireChange();
                });
                
                GUILayout.Label("Status ", BGStyle.Editor_label);
                if (meta.disabled) GUILayout.Label("Disabled", BGStyle.Editor_label);
                else
                {
                    // Covers errors in the meta itself and in its fields.
                    var error = meta.ErrorIncludingFields;
                    // "Existing" or "New" depends on whether BGRepo.I already has a meta with this
                    // name.
                    if (error == null) GUILayout.Label("Ok (" + (BGRepo.I.HasMeta(meta.metaName) ? "Existing" : "New") + ")", GreenStyle);
                    else GUILayout.Label("Error: " + error, RedStyle);
                }

                if (BGEditorUtility.Button("Set type for all fields"))
                {
                    ShowAllFieldsTypeMenu();
                }

                GUILayout.FlexibleSpace();
            }, GUILayout.Height(BGEditorUtility.MinRowHeight));
        }

        private void ShowAllFieldsTypeMenu()
        {
            var menu = new GenericMenu();
            // Offers four fixed types; any other type has to be chosen per field through the Type
            // popup.
            menu.AddItem(new GUIContent("string"),false,() => ShowAllFieldsType(typeof(BGFieldString)));
            menu.AddItem(new GUIContent("int"),false,() => ShowAllFieldsType(typeof(BGFieldInt)));
            menu.AddItem(new GUIContent("float"),false,() => ShowAllFieldsType(typeof(BGFieldFloat)));
            menu.AddItem(new GUIContent("bool"),false,() => ShowAllFieldsType(typeof(BGFieldBool)));
            menu.ShowAsContext();
        }
        
        /// <summary>
        /// Applies to every row, ignored ones included.
        /// </summary>
        private void ShowAllFieldsType(Type type)
        {
            // The type is replaced, and handlers chosen earlier for individual fields are
            // cleared.
            foreach (var data in meta.fields) Set(data, type);
        }
        
        private BGField GetField(string metaName, string fieldName)
        {
            // An empty name never matches, so the row counts as a new field.
            if (string.IsNullOrEmpty(fieldName)) return null;
            var metaEntity = BGRepo.I.GetMeta(metaName);
            return metaEntity?.GetField(fieldName);
        }

        private static string GetFieldName(Type type)
        {
            var attr = type.GetAttribute<BGField.FieldDescriptor>();
            // Falls back to the class name when the type has no FieldDescriptor attribute.
            return attr != null ? attr.Name : type.Name;
        }

        /// <summary>
        /// Adds the folder and a slash only when the descriptor has a folder; otherwise the result
        /// is just the name from BGAttribute.GetName.
        /// </summary>
        private static string GetFieldPath(Type type) =>
            (string.IsNullOrEmpty(BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type).Folder) ? "" : BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type).Folder + "/") + BGAttribute.GetName(type);

    }
}
