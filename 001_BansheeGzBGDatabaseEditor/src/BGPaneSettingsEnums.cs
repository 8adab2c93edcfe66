/*
 * Builds the "Enumerations" settings pane. One tab edits a list of old-to-new enum type name
 * mappings, which is kept as JSON in editor prefs. The other tab lists the enum fields in the
 * loaded database. The mapping table works on an in-memory MappingData object. Each cell edit or
 * row delete writes the whole object back through the Data property. The statistics tab either
 * lists each enum field with its enum type or groups the fields under each enum type, depending on
 * the groupByEnumType toggle.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettingsEnums : BGVerticalPane, BGSettingsViewI
    {
        public const string PaneName = "Enumerations";

        public int Order => 20;

        public string Name => PaneName;

        public BGPaneSettingsEnums()
        {
            UseScrollView = true;

            Add(new BGView.DefaultView(delegate
        {
            BGEditorUtility.HelpBox("This tool provide utility for mapping enum type names to resolve conflicts and overall statistics of using enum fields in database." +
                "[WARNING] Once the conflict is resolved- click on 'Clear the mappings' and 'Save repo' buttons.", MessageType.Info);
        }));

            // The three tables are created once and captured by the tab lambdas, so their column
            // widths and data persist between GUI passes.
            var statTable = new StatisticsTable();
            var statEnumTable = new StatisticsTableByEnum();
            var mappingTable = new MappingTable();
            var tabbedView = new BGTabbedViewCompact(new[] { "Type names mapping", "Statistics" },
                new BGView.DefaultView(delegate

                {
                    BGEditorUtility.Horizontal(BGStyle.TableBack, delegate
                    {
                        if (BGEditorUtility.Button("Help"))
                        {
                            Application.OpenURL("https://www.bansheegz.com/BGDatabase/SupportedFields/guide_change_enum_type.html");
                        }
                        // Greys out the clear button when the current mapping has no items. If
                        // MappingData or its items is null, the comparison is false and the button
                        // stays enabled.
                        using (BGUsingEditor.DisableGUI(mappingTable.MappingData?.items?.Count == 0))
                        {
                            BGEditorUtility.Label("Once the conflict is solved- press on both buttons->");
                            if (BGEditorUtility.Button("Clear the mappings"))
                            {
                                // Clearing stores a new empty mapping in editor prefs and gives
                                // that same object to the table, so both now refer to the same
                                // data.
                                var data = new MappingData();
                                Data = data;
                                mappingTable.MappingData = data;
                            }
                        }

                        if (BGEditorUtility.Button("Save repo"))
                        {
                            BGRepoWindow.Instance.SaveRepo();
                        }

                        GUILayout.FlexibleSpace();
                    });
                    mappingTable.Gui();
                }), new BGView.DefaultView(delegate

                {
                    if (!BGRepo.Ok)
                    {
                        BGEditorUtility.HelpBox("Database is not loaded", MessageType.Error);
                        return;
                    }

                    // groupByEnumType is an instance field, declared below the constructor, so the
                    // choice lasts only as long as this pane object.
                    BGEditorUtility.Toggle("Group by enum type", groupByEnumType,
                        b => { groupByEnumType = b; });

                    if (groupByEnumType)
                    {
                        statEnumTable.Gui();
                    }
                    else
                    {
                        statTable.Gui();
                    }
                }))
            { ExpandHeight = true };
            Add(tabbedView);

            Add(new BGView.DefaultView(delegate
            {
                GUILayout.Space(44);
            }));
        }

        private bool groupByEnumType;

        /// <summary>
        /// Marked [Serializable] with public fields so JsonUtility can read and write it.
        /// </summary>
        [Serializable]
        internal class MappingData
        {
            public List<MappingItem> items = new List<MappingItem>();
        }

        /// <summary>
        /// Each get parses the prefs string into a new object, or returns a new empty mapping when
        /// the string is null or empty. Setting null stores null in prefs, and any other value is
        /// stored as JSON.
        /// </summary>
        internal static MappingData Data
        {
            get
            {
                var value = BGEditorPrefs.EnumsMap;
                if (!string.IsNullOrEmpty(value))
                    return JsonUtility.FromJson<MappingData>(value);

                return new MappingData();
            }
            private set => BGEditorPrefs.EnumsMap = value == null ? null : JsonUtility.ToJson(value);
        }

        [Serializable]
        internal class MappingItem
        {
            public string OldType;
            public string NewType;
        }

        private class MappingTable : BGTableView<MappingItem>
        {
            public MappingData MappingData { get; set; }

            private float oldWidth = 200, newWidth = 200;

            public MappingTable()
            {
                // Takes one parsed copy at construction. Edits change this copy and are persisted
                // only where a callback assigns it back to Data.
                MappingData = Data;
                Provider = () => MappingData.items;

                // Appends a blank item to the in-memory list.
                OnAdd = delegate { MappingData.items.Add(new MappingItem()); };

                Add(new ColumnString("Old type name", delegate (MappingItem item)
                    {
                        return item.OldType;
                    }, delegate (MappingItem item, string s)
                    {
                        item.OldType = s;
                        // Every edit rewrites the whole mapping to prefs, not just the changed
                        // item.
                        Data = MappingData;
                    })
                    { GetWidth = () => oldWidth, SetWidth = w => oldWidth = w }
                );

                // Read-only column that shows whether the old type name resolves to an enum type.
                Add(new TypeColumn("Old type", delegate (MappingItem item)
                {
                    return item.OldType;
                })
                );

                Add(new ColumnString("New type name", delegate (MappingItem item)
    {
        return item.NewType;
    }, delegate (MappingItem item, string s)
    {
        item.NewType = s;
        Data = MappingData;
    })
    { GetWidth = () => newWidth, SetWidth = w => newWidth = w }
                );

                Add(new TypeColumn("New type", delegate (MappingItem item)
                {
                    return item.NewType;
                })
);

                // Delete button column. It is marked as a service column, and its width equals the
                // minimum row height.
                Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete,
                    item => "",
                    delegate (MappingItem item)
                    {
                        // Removes the entry at the table's CurrentRow, then saves the shortened
                        // list back to prefs.
                        MappingData.items.RemoveAt(CurrentRow);
                        Data = MappingData;
                    })
                {
                    IsServiceColumn = true, GetWidth = () => BGEditorUtility.MinRowHeight
                });
            }
        }

        /// <summary>
        /// Column drawn through OnGui instead of a plain string getter, with a fixed width of 80.
        /// </summary>
        private class TypeColumn : BGTableView<MappingItem>.Column
        {
            private readonly Func<MappingItem, string> typeNameProvider;

            public TypeColumn(string name, Func<MappingItem, string> typeNameProvider) : base(name)
            {
                UseGuiMethod = true;
                this.typeNameProvider = typeNameProvider;

                GetWidth = () => { return 80; };
            }

            public override void OnGui(MappingItem row, BGFieldViewContext context)
            {
                var typeName = typeNameProvider(row);

                string message = null;

                // Checks in order: an empty name gives "Not set", a name BGUtil.GetType cannot
                // resolve gives "Not found", and a type that resolves but is not an enum gives
                // "Not enum".
                if (String.IsNullOrEmpty(typeName))
                {
                    message = "Not set";
                }
                else
                {
                    var type = BGUtil.GetType(typeName);
                    if (type == null)
                        message = "Not found";
                    else if (!type.IsEnum) message = "Not enum";
                }

                // message stays null only when the type resolved to an enum. That case is drawn as
                // "Ok!" in the normal cell style, and every other case is drawn in red.
                if (message == null)
                {
                    GUILayout.Label("Ok!", BGStyle.CellLB, context.Options);
                }
                else
                {
                    GUILayout.Label(message,
                        new GUIStyle(BGStyle.CellLB)
                            {normal = {textColor = Color.red}}, context.Options);
                }

            }
        }

        /// <summary>
        /// One row per enum field, holding the field's full name and its enum type's full name. The
        /// list is rebuilt each time the Provider is called.
        /// </summary>
        private class StatisticsTable : BGTableView<Tuple<string, string>>
        {
            private float fieldWidth = 200, enumWidth = 200;

            public StatisticsTable()
            {
                Provider = () =>
                {
                    var result = new List<Tuple<string, string>>();

                    BGRepo.I
                        .ForEachMeta(meta =>
                        {
                            meta.ForEachField(field =>
                            {
                                // Fields that do not implement BGFieldEnumI are skipped.
                                var enumField = field as BGFieldEnumI;
                                if (enumField == null) return;

                                result.Add(new Tuple<string, string>(field.FullName, enumField.EnumType.FullName));
                            });
                        });

                    return result;
                };

                Add(new ColumnString("Field", tuple => tuple.Item1)
                {
                    GetWidth = () => fieldWidth,
                    SetWidth = w => fieldWidth = w
                });

                Add(new ColumnString("Enum type", tuple => tuple.Item2)
                {
                    GetWidth = () => enumWidth,
                    SetWidth = w => enumWidth = w
                });
            }
        }

        /// <summary>
        /// One row per enum type, holding the type's full name and a comma-joined list of the
        /// fields that use it.
        /// </summary>
        private class StatisticsTableByEnum : BGTableView<Tuple<string, string>>
        {
            private float fieldWidth = 200, enumWidth = 200;

            public StatisticsTableByEnum()
            {
                Provider = () =>
                {
                    var enumType2Fields = new Dictionary<string, string>();

                    BGRepo.I
                        .ForEachMeta(meta =>
                        {
                            meta.ForEachField(field =>
                            {
                                var enumField = field as BGFieldEnumI;
                                if (enumField == null) return;

                                // fields is true when this enum type already has an entry.
                                // fieldList then holds the names joined so far.
                                var fields = enumType2Fields.TryGetValue(enumField.EnumType.FullName, out var fieldList);

                                if (!fields)
                                {
                                    enumType2Fields.Add(enumField.EnumType.FullName, field.FullName);
                                    return;
                                }

                                // Worked example: fields M.a then N.b, both of the same enum, end
                                // up as "M.a, N.b".
                                enumType2Fields[enumField.EnumType.FullName] = fieldList + ", " + field.FullName;
                            });
                        });

                    // The dictionary is copied into tuples so the table gets one row per distinct
                    // enum type name.
                    var result = new List<Tuple<string, string>>();

                    foreach (var pair in enumType2Fields)
                    {
                        result.Add(new Tuple<string, string>(pair.Key, pair.Value));
                    }

                    return result;
                };

                Add(new ColumnString("Enum type", tuple => tuple.Item1)
                {
                    GetWidth = () => enumWidth,
                    SetWidth = w => enumWidth = w
                });

                Add(new ColumnString("Fields", tuple => tuple.Item2)
                {
                    GetWidth = () => fieldWidth,
                    SetWidth = w => fieldWidth = w
                });
            }
        }
    }
}
