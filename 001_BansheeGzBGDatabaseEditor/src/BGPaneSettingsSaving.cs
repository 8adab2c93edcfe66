/*
 * Preferences pane of the settings window, editing per-user editor options stored in
 * BGEditorPrefs. Most options are mirrored in a private field that Init loads from BGEditorPrefs.
 * The drawing lambda shows that field, and on a change the callback writes both the field and the
 * pref, so the next draw shows the new value. Colors are kept separately for the Light and Dark
 * skins. Switching skin runs Release, stores the new skin, then runs Init, which reloads the
 * colors for that skin. Colorization, chooser popup sizes and the EXPERIMENTAL options are read
 * from their own sources on every draw instead of from cached fields.
 */
using System;
using System.Linq;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettingsSaving : BGVerticalPane, BGSettingsViewI
    {
        /// <summary>
        /// These hold the colors of the current skin only. Init, the change callbacks and the reset
        /// callbacks keep them in step with the pref of that skin.
        /// </summary>
        private Color highlightColor;
        private Color selectedColor;
        private Color assetBackColor;
        private bool verticalTab;
        private bool disableWarning;
        private bool disableCopyPasteMode;
        private bool caseInsensitiveCheck;
        private bool disableRuntimeWarnings;
        /// <summary>
        /// 0 shows the full path and 1 only the subasset name, matching the popup values drawn in
        /// the Misc tab.
        /// </summary>
        private int subAssets;
        /// <summary>
        /// Current is cast to BGGuiSkin everywhere in this class, so the button order has to match
        /// that enum's values.
        /// </summary>
        private BGButtonGroup guiSkin;
        private bool disableExportImportConfirmation;

        private bool ignoreNavigationHistoryWithoutEntity;
        private bool disableNavigationButtons;
        private bool disableRightClickNavigation;
        private bool savePopupPosition;
        private bool enableRichText;
        private bool doNotSyncActiveTable;
        private bool showPopupEditorColumn;
        private bool showPopupEditorOnAdd;

        /// <summary>
        /// BGSplitPaneSettings sorts all discovered settings views ascending by Order and lists
        /// them under Name. With Order 1, this pane comes before any view with a higher Order.
        /// </summary>
        public int Order => 1;
        public string Name => "Preferences";

        /// <summary>
        /// Builds the skin selector, loads the cached values, then adds one view whose lambda draws
        /// the tabs in order: Skin, Navigation, Popup row editor, Misc and EXPERIMENTAL.
        /// </summary>
        public BGPaneSettingsSaving()
        {
            //scrolling
            UseScrollView = true;

            // Two buttons 100 wide. The callback first runs Release, dropping cached styles and
            // icon textures, then stores the chosen skin in the pref. Init then reads that pref
            // back and reloads the colors.
            guiSkin = new BGButtonGroup(new[] {new GUIContent("Light"), new GUIContent("Dark"),}, new[] {100, 100}, () =>
                {
                    Release();
                    BGEditorPrefs.GuiSkin = guiSkin.Current;
                    Init();
                }
            );

            // Init has to run after guiSkin is constructed, because it assigns guiSkin.Current and
            // then reads it to pick the colors.
            Init();

            // This lambda is the pane's drawing code. It reads the cached fields each time it
            // runs, so values set by the callbacks show up on the next draw.
            Add(new DefaultView(() =>
            {
                //---------------------------   colors
                BGEditorUtility.TabPanel("Skin", () =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Skin");
                        guiSkin.Gui();
                        GUILayout.FlexibleSpace();
                    });

                    // The label is passed as a Func so the skin name in it is rebuilt on every
                    // draw rather than fixed when the field is created.
                    ColorField(() => "Current row highlight color (" + ((BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? "Dark" : "Light") + " skin)",
                        "The color to use for highlighting current row in the table under 'Database' tab",
                        highlightColor,
                        color =>
                        {
                            highlightColor = color;
                            // Only the pref of the active skin is written, so switching skin later
                            // shows that skin's own stored color.
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    BGEditorPrefs.CurrentRowColor = color;
                                    break;
                                case BGGuiSkin.Dark:
                                    BGEditorPrefs.CurrentRowColorDS = color;
                                    break;
                                // A BGGuiSkin value other than Light or Dark ends in
                                // ArgumentOutOfRangeException, here and in every other color
                                // switch in this pane.
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        },
                        () =>
                        {
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    // The reset helper returns the default color, which replaces
                                    // the cached field so the picker shows the default on the next
                                    // draw.
                                    highlightColor = BGEditorPrefs.ResetHighlightColor();
                                    break;
                                case BGGuiSkin.Dark:
                                    highlightColor = BGEditorPrefs.ResetHighlightColorDS();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        });

                    // This follows the same pattern as the highlight color, using the
                    // SelectedRowColor and SelectedRowColorDS pair.
                    ColorField(() => "Selected row highlight color (" + ((BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? "Dark" : "Light") + " skin)",
                        "The color to use for highlighting selected rows in the table under 'Database' tab",
                        selectedColor,
                        color =>
                        {
                            selectedColor = color;
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    BGEditorPrefs.SelectedRowColor = color;
                                    break;
                                case BGGuiSkin.Dark:
                                    BGEditorPrefs.SelectedRowColorDS = color;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        },
                        () =>
                        {
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    selectedColor = BGEditorPrefs.ResetSelectedColor();
                                    break;
                                case BGGuiSkin.Dark:
                                    selectedColor = BGEditorPrefs.ResetSelectedColorDS();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        });

                    ColorField(() => "Asset background color (" + ((BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? "Dark" : "Light") + " skin)",
                        "The color to use as a background color for Unity assets preview (works well for transparent sprites mostly)",
                        assetBackColor,
                        color =>
                        {
                            assetBackColor = color;
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    BGEditorPrefs.AssetBackColor = color;
                                    break;
                                case BGGuiSkin.Dark:
                                    BGEditorPrefs.AssetBackColorDS = color;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            // This is the only color whose change and reset paths also call into
                            // another class, BGSpriteEditor.ResetAssetBackgound.
                            BGSpriteEditor.ResetAssetBackgound();
                        },
                        () =>
                        {
                            switch ((BGGuiSkin) guiSkin.Current)
                            {
                                case BGGuiSkin.Light:
                                    assetBackColor = BGEditorPrefs.ResetAssetBackColor();
                                    break;
                                case BGGuiSkin.Dark:
                                    assetBackColor = BGEditorPrefs.ResetAssetBackColorDS();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            BGSpriteEditor.ResetAssetBackgound();
                        });

                    //coloring
                    if (BGSettingsEditor.Ok)
                        BGEditorUtility.Horizontal(() =>
                        {
                            // This row appears only while BGSettingsEditor.Ok holds. The enabled
                            // state is read from BGColoringSettings on each draw instead of from a
                            // cached field.
                            var coloringEnabled = BGColoringSettings.Enabled;

                            BGEditorUtility.Label("Colorization enabled", 140);
                            var newColoringEnabled = GUILayout.Toggle(coloringEnabled, "", BGStyle.Editor_toggle);
                            if (coloringEnabled != newColoringEnabled)
                                BGEditorUtility.CatchException(() =>
                                {
                                    // Enabling happens at once. Disabling needs confirmation, and
                                    // a declined dialog leaves colorization on, so the toggle
                                    // shows on again next draw. Exceptions from either call go
                                    // through CatchException with refreshAll set.
                                    if (newColoringEnabled)
                                        BGColoringSettings.Enable();
                                    else if (BGEditorUtility.Confirm("All colorization settings will be deleted! Continue?"))
                                        BGColoringSettings.Disable();
                                }, null, null, refreshAll: true);

                            // This uses the state read at the start of this draw, so after a
                            // toggle click the Open settings button changes its enabled state only
                            // on the following draw.
                            using (BGUsingEditor.DisableGUI(!coloringEnabled))
                            {
                                if (BGEditorUtility.Button("Open settings", 0))
                                    BGColoringWindow.Open();
                            }

                            GUILayout.FlexibleSpace();
                        });
                });

                //---------------------------   navigation
                BGEditorUtility.TabPanel("Navigation", () =>
                {
                    // Each BoolField setter stores the new value in the cached field as well as in
                    // BGEditorPrefs. Writing only the pref would leave the toggle drawn from the
                    // old field value.
                    BoolField("Disable navigation buttons ", "If set to true, back/forward navigation buttons are hidden",
                        disableNavigationButtons, b =>
                        {
                            disableNavigationButtons = b;
                            BGEditorPrefs.DisableNavigationButtons = b;
                        });

                    BoolField("Disable right-click navigation", "If set to true, right-click navigation is disabled",
                        disableRightClickNavigation, b =>
                        {
                            disableRightClickNavigation = b;
                            BGEditorPrefs.DisableRightClickNavigation = b;
                        });


                    BoolField("Ignore navigation history if current entity is not set",
                        "If set to true, table will not be added to navigation history (back/forward buttons) if the current entity is not selected ",
                        ignoreNavigationHistoryWithoutEntity, b =>
                        {
                            ignoreNavigationHistoryWithoutEntity = b;
                            BGEditorPrefs.IgnoreNavigationHistoryWithoutEntity = b;
                        });
                });

                //---------------------------   popup row editor
                BGEditorUtility.TabPanel("Popup row editor", () =>
                {
                    // Both popup editor options follow the same field-plus-pref pattern and have
                    // no other effect in this pane.
                    BoolField("Show editor column ",
                        "If set to true, row editor column will be shown under 'Database' tab. Row editor column contains a button, which can be used to open popup row editor",
                        showPopupEditorColumn, b =>
                        {
                            showPopupEditorColumn = b;
                            BGEditorPrefs.ShowPopupEditorColumn = b;
                        });

                    BoolField("Show editor on row adding",
                        "If set to true, popup row editor will be shown after row is added",
                        showPopupEditorOnAdd, b =>
                        {
                            showPopupEditorOnAdd = b;
                            BGEditorPrefs.ShowPopupEditorOnAdd = b;
                        });
                });

                //---------------------------   misc
                BGEditorUtility.TabPanel("Misc", () =>
                {
                    BoolField("Vertical tab", "If set to true, Tab key move cursor vertically, not horizontally in the table under 'Database' tab",
                        verticalTab, b =>
                        {
                            verticalTab = b;
                            BGEditorPrefs.VerticalTab = b;
                        });

                    //---------------------------  warning
                    BoolField("Disable warning popup on entity deleting", "If this toggle is on, there will not be deletion warning popup while removing an entity ",
                        disableWarning, b =>
                        {
                            disableWarning = b;
                            BGEditorPrefs.DisableDeleteWarning = b;
                        });

                    //---------------------------  disable CopyPaste mode
                    BoolField("Disable CopyPaste mode", "CopyPaste mode allows to copy cell values by hovering over the cells and pressing Ctrl+C/V/X",
                        disableCopyPasteMode, b =>
                        {
                            disableCopyPasteMode = b;
                            BGEditorPrefs.DisableCopyPasteMode = b;
                        });

                    BoolField("Enable case-insensitive table name check",
                        "By default you can create tables, whose names are different case-sensitive, but equal case-insensitive (for example, test and Test). However, Excel and GoogleSheets require names to be different case-insensitive.You can enable case-insensitive check for better compatibility with Excel/GoogleSheets ",
                        caseInsensitiveCheck, b =>
                        {
                            caseInsensitiveCheck = b;
                            BGEditorPrefs.CaseInsensitiveCheck = b;
                        });

                    //---------------------------  runtime warning
                    BoolField("Disable runtime warnings on database/settings saving",
                        "By default warnings are shown when you try to save database/settings at runtime (while playing). This setting allow to disable these warnings ",
                        disableRuntimeWarnings, b =>
                        {
                            disableRuntimeWarnings = b;
                            BGEditorPrefs.DisableRuntimeWarningsOnSave = b;
                        });

                    //---------------------------  export/import warning
                    BoolField("Disable confirmation dialog on exporting/importing data ",
                        "By default when you press on export import buttons located on main toolbar, confirmation dialog is shown. This setting allow to disable these dialogs ",
                        disableExportImportConfirmation, b =>
                        {
                            disableExportImportConfirmation = b;
                            BGEditorPrefs.DisableExportImportConfirmation = b;
                        });

                    //---------------------------   subassets
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label(new GUIContent("Subassets display mode",
                            "How subassets values are shown in the database table: 1) the raw database value is shown, 2) Only subasset name is shown"));
                        // IntPopup maps the two labels to 0 and 1, and the pref is written only
                        // when the choice differs from the cached value.
                        var selected = EditorGUILayout.IntPopup(subAssets, new[] {"Full path", "Subasset name only"}, new[] {0, 1}, BGStyle.Editor_MiniPopup);
                        if (selected != subAssets)
                        {
                            subAssets = selected;
                            BGEditorPrefs.SubAssets = selected;
                        }
                        GUILayout.FlexibleSpace();
                    });

                    //---------------------------   entity chooser popup size
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Single entity chooser popup size- ");
                        BGEditorUtility.Label("width");
                        // Each slider runs from 600 up to the current screen width or height. The
                        // result is assigned to the settings model on every draw, changed or not.
                        BGSettingsEditor.Model.SRWidthProp = EditorGUILayout.Slider(BGSettingsEditor.Model.SRWidthProp, 600, Screen.currentResolution.width);
                        BGEditorUtility.Label("height");
                        BGSettingsEditor.Model.SRHeightProp = EditorGUILayout.Slider(BGSettingsEditor.Model.SRHeightProp, 600, Screen.currentResolution.height);
                        // Reset sets 600 by 600, the slider minimums, so the values are always
                        // ones the sliders can show.
                        if (BGEditorUtility.Button("Reset", 50))
                        {
                            BGSettingsEditor.Model.SRWidthProp = 600;
                            BGSettingsEditor.Model.SRHeightProp = 600;
                        }
                    });
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Many entities chooser popup size- ");
                        BGEditorUtility.Label("width");
                        // The limits here are 900 for width and 400 for height, and Reset below
                        // returns to exactly those minimums.
                        BGSettingsEditor.Model.MRWidthProp = EditorGUILayout.Slider(BGSettingsEditor.Model.MRWidthProp, 900, Screen.currentResolution.width);
                        BGEditorUtility.Label("height");
                        BGSettingsEditor.Model.MRHeightProp = EditorGUILayout.Slider(BGSettingsEditor.Model.MRHeightProp, 400, Screen.currentResolution.height);
                        if (BGEditorUtility.Button("Reset", 50))
                        {
                            BGSettingsEditor.Model.MRWidthProp = 900;
                            BGSettingsEditor.Model.MRHeightProp = 400;
                        }
                    });

                    //---------------------------   popup position
                    BoolField("Save popup positions",
                        "By default popup windows are opened under mouse position. If this setting is on, popup positions will be persisted between sessions. There are several window groups, each group has it's own position ",
                        savePopupPosition, b =>
                        {
                            savePopupPosition = b;
                            BGEditorPrefs.SavePopupPosition = b;

                            // Keys are deleted only when the option is switched off, and switching
                            // it on deletes nothing.
                            if (!b)
                            {
                                //remove popup value from editor prefs
                                BGEditorPrefs.DeleteKey("BGZ.D.WPRS");
                                BGEditorPrefs.DeleteKey("BGZ.D.WPRM");
                                BGEditorPrefs.DeleteKey("BGZ.D.WPAS");
                                BGEditorPrefs.DeleteKey("BGZ.D.WPASC");
                                BGEditorPrefs.DeleteKey("BGZ.D.WPLS");
                                BGEditorPrefs.DeleteKey("BGZ.D.WPSL");
                            }
                        });

                    //---------------------------   rich text
                    BoolField("Enable rich text",
                        "If set to true, string fields containing rich text tags- will be shown as formatted rich text",
                        enableRichText, b =>
                        {
                            enableRichText = b;
                            BGEditorPrefs.RichText = b;
                        });

                    //---------------------------   displayed tables
                    BoolField("Do not sync active table between DB and Config tabs",
                        "If set to true, you can select active table independently in 'Database' and 'Configuration' tabs",
                        doNotSyncActiveTable, b =>
                        {
                            doNotSyncActiveTable = b;
                            BGEditorPrefs.DoNotSyncActiveTable = b;
                            // An open repo window also gets the value set on its own property.
                            // With no active window, only the pref changes.
                            if (BGRepoWindow.Active)
                                BGRepoWindow.Instance.DoNotSyncActiveTable = b;
                        });
                });

                //---------------------------   autosave repo
                BGEditorUtility.TabPanel("EXPERIMENTAL", () =>
                {
                    // The options in this tab bypass cached fields, reading and writing
                    // BGEditorPrefs directly on every draw.
                    BGEditorUtility.HelpBox("Repo auto-saving is an experimental feature!", MessageType.Warning);

                    //autosave
                    BGEditorUtility.Toggle("Repo autosave", BGEditorPrefs.RepoAutosave, b => { BGEditorPrefs.RepoAutosave = b; });
                    // The delay field is greyed out while repo autosave is off, but its stored
                    // value is left untouched.
                    using (BGUsingEditor.DisableGUI(!BGEditorPrefs.RepoAutosave))
                    {
                        //delay
                        BGEditorUtility.FloatField("Repo autosave delay", BGEditorPrefs.RepoAutosaveDelay, f => { BGEditorPrefs.RepoAutosaveDelay = f; });
                    }

                    //settings autosave
                    BGEditorUtility.Toggle("Settings autosave", BGEditorPrefs.SettingsAutosave, b => { BGEditorPrefs.SettingsAutosave = b; });
                    using (BGUsingEditor.DisableGUI(!BGEditorPrefs.SettingsAutosave))
                    {
                        // Disabled while settings autosave is off. The typed float is stored as
                        // is, with no range check in this pane.
                        BGEditorUtility.FloatField("Settings autosave delay", BGEditorPrefs.SettingsAutosaveDelay, f => { BGEditorPrefs.SettingsAutosaveDelay = f; });
                    }
                });
            }));
        }

        /// <summary>
        /// Loads every cached field from BGEditorPrefs and is called by the constructor and after
        /// each skin switch. Each color comes from the DS-suffixed property when the skin is Dark
        /// and from the plain property for any other value. For example, a Light skin reads
        /// CurrentRowColor, SelectedRowColor and AssetBackColor.
        /// </summary>
        private void Init()
        {
            //current gui skin
            guiSkin.Current = BGEditorPrefs.GuiSkin;

            //row color
            highlightColor = (BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? BGEditorPrefs.CurrentRowColorDS : BGEditorPrefs.CurrentRowColor;
            selectedColor = (BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? BGEditorPrefs.SelectedRowColorDS : BGEditorPrefs.SelectedRowColor;
            assetBackColor = (BGGuiSkin) guiSkin.Current == BGGuiSkin.Dark ? BGEditorPrefs.AssetBackColorDS : BGEditorPrefs.AssetBackColor;

            //popup editor
            showPopupEditorColumn = BGEditorPrefs.ShowPopupEditorColumn;
            showPopupEditorOnAdd = BGEditorPrefs.ShowPopupEditorOnAdd;

            //vertical tab
            verticalTab = BGEditorPrefs.VerticalTab;

            //disable warning
            disableWarning = BGEditorPrefs.DisableDeleteWarning;

            //disable copy/paste mode
            disableCopyPasteMode = BGEditorPrefs.DisableCopyPasteMode;

            caseInsensitiveCheck = BGEditorPrefs.CaseInsensitiveCheck;

            //runtime warnings
            disableRuntimeWarnings = BGEditorPrefs.DisableRuntimeWarningsOnSave;
            disableExportImportConfirmation = BGEditorPrefs.DisableExportImportConfirmation;

            //navigation
            disableNavigationButtons = BGEditorPrefs.DisableNavigationButtons;
            disableRightClickNavigation = BGEditorPrefs.DisableRightClickNavigation;
            ignoreNavigationHistoryWithoutEntity = BGEditorPrefs.IgnoreNavigationHistoryWithoutEntity;

            //subassets
            subAssets = BGEditorPrefs.SubAssets;

            //popup position
            savePopupPosition = BGEditorPrefs.SavePopupPosition;

            //rich text
            enableRichText = BGEditorPrefs.RichText;

            //do not sync active table
            doNotSyncActiveTable = BGEditorPrefs.DoNotSyncActiveTable;

            // Runs after guiSkin.Current has been set from the stored pref.
            BGRepoWindow.InitStyles();
        }

        /// <summary>
        /// Clears cached visuals before a skin change. It resets the skin button styles, releases
        /// textures of icon fields and nulls GUIStyle fields by reflection. It then calls
        /// ResetStyles on BGEditorIcon, BGLocalizationEditorUglyHacks, BGDeltaManager and
        /// BGRepoWindow.
        /// </summary>
        private void Release()
        {
            //buttons
            guiSkin.ResetStyles();

            Type[] types =
            {
                typeof(BGBinaryResourcesLight), typeof(BGBinaryResourcesDark),
            };

            Type[] binaryTypes =
            {
                typeof(BGStyleLight), typeof(BGStyleDark),
            };

            foreach (var type in types)
            {
                // Only public static fields whose declared type is exactly BGEditorIcon are
                // handled. GetValue takes null because the fields are static, and null icons are
                // skipped by the null-conditional call.
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
                foreach (var field in fields)
                {
                    if (field.FieldType != typeof(BGEditorIcon)) continue;
                    var bgEditorIcon = (BGEditorIcon) field.GetValue(null);
                    bgEditorIcon?.ReleaseTexture();
                }
            }

            foreach (var type in binaryTypes)
            {
                // This loop also covers non-public static fields. Every field typed exactly
                // GUIStyle in BGStyleLight and BGStyleDark is set to null.
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                foreach (var field in fields)
                {
                    if (field.FieldType != typeof(GUIStyle)) continue;
                    field.SetValue(null, null);
                }
            }

            //icons
            BGEditorIcon.ResetStyles();

            //localization markers
            BGLocalizationEditorUglyHacks.ResetStyles();

            //delta
            global::BGDeltaManager.ResetStyles();

            //repo window
            BGRepoWindow.ResetStyles();
        }


        /// <summary>
        /// Draws a label with tooltip and a toggle in one row. The setter is called only when the
        /// toggle result differs from value, so a draw with no click writes nothing.
        /// </summary>
        private void BoolField(string message, string tooltip, bool value, Action<bool> setter)
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label(new GUIContent(message, tooltip), BGStyle.Editor_label);
                var newValue = GUILayout.Toggle(value, "", BGStyle.Editor_toggle);

                if (newValue != value) setter(newValue);

                GUILayout.FlexibleSpace();
            });
        }

        /// <summary>
        /// Draws a label, an 80-wide color picker and a 60-wide Reset button in one row.
        /// BeginChangeCheck and EndChangeCheck limit newColorAction to draws where the picker was
        /// edited, and resetAction runs only on a Reset click.
        /// </summary>
        private void ColorField(Func<string> message, string tooltip, Color color, Action<Color> newColorAction, Action resetAction)
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label(new GUIContent(message(), tooltip), BGStyle.Editor_label);
                EditorGUI.BeginChangeCheck();
                var color1 = EditorGUILayout.ColorField(color, GUILayout.Width(80));
                if (EditorGUI.EndChangeCheck()) newColorAction(color1);

                if (BGEditorUtility.Button("Reset", 60)) resetAction();

                GUILayout.FlexibleSpace();
            });
        }
    }
}
