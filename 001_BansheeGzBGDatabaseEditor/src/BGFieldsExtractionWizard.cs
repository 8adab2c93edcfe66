/*
 * Reads the instance fields, and optionally the properties, of a C# class or struct named by the
 * user through reflection and turns each one into a candidate database field on a target meta.
 * Open sets Meta, which builds the table over the same fields list that Extract fills and
 * CreateFields reads, so OnGUI works only after Meta is set. Extract matches each member's CLR
 * type to a field type by creating throwaway sample fields. Each row keeps its own validation
 * error, and CreateFields adds only the rows whose error is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGFieldsExtractionWizard : EditorWindow
    {
        /// <summary>
        /// Treats two fields as equal when they have the same declaring type and name, so the same
        /// field reported while walking several levels of a hierarchy is kept only once.
        /// </summary>
        private class FieldInfoComparer : IEqualityComparer<FieldInfo>
        {
            public bool Equals(FieldInfo x, FieldInfo y)
            {
                return x.DeclaringType == y.DeclaringType && x.Name == y.Name;
            }

            public int GetHashCode(FieldInfo obj)
            {
                unchecked
                {
                    // Combines the same two values that Equals compares, so fields that compare
                    // equal always get the same hash.
                    return obj.Name.GetHashCode() ^ obj.DeclaringType.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Property counterpart of FieldInfoComparer, with the same declaring-type-plus-name
        /// equality.
        /// </summary>
        private class PropertyInfoComparer : IEqualityComparer<PropertyInfo>
        {
            public bool Equals(PropertyInfo x, PropertyInfo y)
            {
                return x.DeclaringType == y.DeclaringType && x.Name == y.Name;
            }

            public int GetHashCode(PropertyInfo obj)
            {
                unchecked
                {
                    return obj.Name.GetHashCode() ^ obj.DeclaringType.GetHashCode();
                }
            }
        }

        private partial class FieldsTable : BGTableView<FieldInformation>
        {
            private readonly BGMetaEntity meta;
            /// <summary>
            /// The same list instance the wizard owns, so rows removed here are also gone when the
            /// wizard extracts or creates fields.
            /// </summary>
            private readonly List<FieldInformation> fields;
            /// <summary>
            /// Column widths are stored by each column's resize callback and read back by its width
            /// getter.
            /// </summary>
            private float nameWidth;
            private float typeWidth;
            private readonly float settingsWidth;
            private float errorWidth;

            protected int NodesCount => fields.Count;

            protected List<FieldInformation> Nodes => fields;

            protected Column[] Columns =>
                new Column[]
                {
                    Column("Field name", () => nameWidth, width =>
                    {
                        nameWidth = width;
                        // Aborts the current GUI pass after a resize; OnGUI catches the resulting
                        // exception and repaints with the new width.
                        GUIUtility.ExitGUI();
                    }, (model, context) => { model.Name = EditorGUILayout.TextField(model.Name, BGStyle.CellLB, context.Options); }),
                    Column("Field type", () => typeWidth, width =>
                        {
                            typeWidth = width;
                            GUIUtility.ExitGUI();
                        },
                        (model, context) => { model.fieldTypeChooser.Gui(null, BGStyle.CellButtonLB, context.Options, false); },
                        "Scalar/reference/list/map field types"
                    ),
                    Column("Error", () => errorWidth, width =>
                    {
                        errorWidth = width;
                        GUIUtility.ExitGUI();
                    }, (model, context) =>
                    {
                        if (model.error == null)
                        {
                            GUILayout.Label("", BGStyle.CellLB, context.Options);
                        }
                        else
                        {
                            // Builds a copy of the cell style with red text on each draw, so the
                            // shared CellLB style is not changed.
                            GUILayout.Label(model.error, new GUIStyle(BGStyle.CellLB) {normal = {textColor = Color.red}}, context.Options);
                        }
                    },
                        "Error"
                    ),
                    Column("Settings", () => settingsWidth, null, (model, context) =>
                    {
                        // Shows an Edit button only when the chosen field type's add handler has
                        // settings to draw; the popup lets that handler edit them for this meta
                        // and type.
                        var onAddHandler = model.fieldTypeChooser.OnAddHandler;
                        if (onAddHandler != null && onAddHandler.HasGUI)
                        {
                            if (GUILayout.Button("Edit", BGStyle.CellButtonLB, context.Options))
                            {
                                BGPopup.Popup("Field settings", 300f, 200f, popup => { onAddHandler.OnGui(meta, model.fieldTypeChooser.FieldType); }, null, null, null);
                            }
                        }
                        else
                        {
                            GUILayout.Label("n/a", BGStyle.CellLB, context.Options);
                        }
                    }, "Edit field settings"),
                    Column("", () => BGEditorUtility.MinRowHeight, null,
                        (model, context) =>
                        {
                            if (GUILayout.Button("", BGStyle.ButtonDelete, context.Options))
                            {
                                // Removes the row while the table is being drawn, then ends the
                                // pass so the rest of the layout does not run against the changed
                                // list.
                                fields.Remove(model);
                                GUIUtility.ExitGUI();
                            }
                        },
                        "Remove row"
                    )
                };
        }

        /// <summary>
        /// One candidate field row; a null error means the row will be created by CreateFields.
        /// </summary>
        private class FieldInformation : BGObjectI
        {
            public readonly BGFieldsExtractionWizard wizard;

            public BGId Id => id;
            private readonly BGId id = BGId.NewId;

            private string name;

            public string Name
            {
                get { return name; }
                set
                {
                    // Revalidates only when the name actually changes.
                    if (name != value)
                    {
                        name = value;
                        UpdateError();
                    }
                }
            }

            public BGFieldChooser fieldTypeChooser;
            public string error;

            public FieldInformation(string name, BGFieldsExtractionWizard wizard, Type fieldType)
            {
                this.name = name;
                this.wizard = wizard;

                fieldTypeChooser = new BGFieldChooser(wizard.meta, null);
                // Choosing a different field type revalidates the row, which can clear or set the
                // "No field type" error.
                fieldTypeChooser.OnChange += UpdateError;

                // A null type leaves the chooser empty, so the row starts with the "No field type"
                // error unless an earlier check already failed.
                if (fieldType != null)
                {
                    fieldTypeChooser.FieldType = fieldType;
                }

                // Runs before Extract adds this row to the list, so a row is checked for
                // duplicates only against rows added before it.
                UpdateError();
            }

            public FieldInformation(FieldInfo fieldInfo, BGFieldsExtractionWizard wizard, Type fieldType) : this(fieldInfo.Name, wizard, fieldType)
            {
            }

            public FieldInformation(PropertyInfo propertyInfo, BGFieldsExtractionWizard wizard, Type fieldType) : this(propertyInfo.Name, wizard, fieldType)
            {
            }

            /// <summary>
            /// Checks run in order, and the first failure sets the message: empty name, invalid
            /// name, name already on the meta, duplicate row name, then missing type. Only this
            /// row's error is updated; other rows keep their cached errors.
            /// </summary>
            public void UpdateError()
            {
                error = null;
                if (string.IsNullOrEmpty(name))
                {
                    error = "No name";
                    return;
                }

                var nameError = BGMetaObject.CheckName(name);
                if (nameError != null)
                {
                    this.error = nameError;
                    return;
                }

                if (wizard.meta.HasField(name))
                {
                    this.error = "Meta already has field with name " + name;
                    return;
                }

                // Example: if two members are both named "hp", the first row finds no match when
                // it is built, and the second finds the first and gets "Duplicate name hp".
                foreach (var fieldInformation in wizard.fields)
                {
                    if (fieldInformation != this && fieldInformation.name == name)
                    {
                        error = "Duplicate name " + name;
                        break;
                    }
                }

                if (error == null && fieldTypeChooser.FieldType == null)
                {
                    error = "No field type";
                }
            }
        }

        private BGMetaEntity meta;
        public BGMetaEntity Meta
        {
            set
            {
                meta = value;
                // Passes the wizard's own fields list, so the table and the wizard share rows.
                table = new FieldsTable(meta, fields);
            }
        }

        private FieldsTable table;

        public static void Open(BGMetaEntity meta)
        {
            // Returns the existing window when one is open, so rows from an earlier extraction
            // remain until the next Extract.
            var window = GetWindow<BGFieldsExtractionWizard>();
            window.Meta = meta;
            window.titleContent = new GUIContent("BGDatabase:Fields extraction");
            window.Show();
        }

        private readonly List<FieldInformation> fields = new List<FieldInformation>();
        private string className;
        private bool includeProperties;

        private void OnGUI()
        {
            // A window the editor restores without a call to Open has no meta or table, so it only
            // shows this message.
            if (meta == null || table == null)
            {
                BGEditorUtility.HelpBox("Please, reopen this window, cause context was lost", MessageType.Error);
                return;
            }

            try
            {
                BGEditorUtility.UniformStyle(
                    () =>
                    {
                        BGEditorUtility.HelpBox("This wizard extracts fields/properties from C# class/struct and adds them to the database meta", MessageType.Info);
                        EditorGUILayout.LabelField("Target meta:", meta.Name, BGStyle.Editor_label);
                        className = EditorGUILayout.TextField("Class/struct full name:", className, BGStyle.Editor_textField);

                        includeProperties = EditorGUILayout.Toggle("Include properties:", includeProperties, BGStyle.Editor_toggle);

                        BGEditorUtility.Horizontal(() =>
                        {
                            GUILayout.FlexibleSpace();

                            if (BGEditorUtility.Button(new GUIContent("Extract!", "Extract fields/properties from specified C# class/struct"), 60))
                            {
                                Extract();
                            }

                            if (BGEditorUtility.Button(new GUIContent("Create fields!", "Add database fields to specified meta"), 100))
                            {
                                CreateFields();
                            }
                        });

                        table.Gui();
                    }
                );
            }
            catch (ExitGUIException)
            {
                // Repaints so the change that caused the early exit is shown, then rethrows so
                // Unity can end the GUI pass itself.
                Repaint();
                throw;
            }
        }

        /// <summary>
        /// Uses each row's cached error rather than revalidating. Example: with five rows where one
        /// has an error and one throws while being added, the summary reports 3 created and 2
        /// skipped.
        /// </summary>
        private void CreateFields()
        {
            BGEditorUtility.ExitIf(fields.Count == 0, "No fields to add!");

            var okCount = 0;
            var errorCount = 0;

            foreach (var fieldInformation in fields)
            {
                if (fieldInformation.error != null)
                {
                    Debug.LogError(fieldInformation.error);
                    errorCount++;
                    continue;
                }

                try
                {
                    // When an add handler exists, it adds the field, so the settings edited in the
                    // Settings popup can be applied.
                    if (fieldInformation.fieldTypeChooser.OnAddHandler != null)
                    {
                        fieldInformation.fieldTypeChooser.OnAddHandler.AddField(meta, fieldInformation.Name, fieldInformation.fieldTypeChooser.FieldType);
                    }
                    else
                    {
                        BGUtil.Create<BGField>(fieldInformation.fieldTypeChooser.FieldType, false, meta, fieldInformation.Name);
                    }

                    okCount++;
                }
                catch (Exception e)
                {
                    // A failure in one row is logged and counted, and the loop continues with the
                    // next row.
                    Debug.LogException(e);
                    errorCount++;
                }
            }

            if (errorCount == 0)
            {
                BGEditorUtility.ShowInfo("$ fields created!", okCount);
            }
            else
            {
                BGEditorUtility.ShowInfo("$ fields created, $ fields skipped due to errors! Please, see console log for details!", okCount, errorCount);
            }
        }

        /// <summary>
        /// Resolves the type name, builds a map from CLR value types to field types, then rebuilds
        /// all rows from the type's members.
        /// </summary>
        private void Extract()
        {
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(className), "Class/struct name is not set!");

            var type = BGUtil.GetType(className);
            BGEditorUtility.ExitIf(type == null, "Can not find type $! Please, use the full class/struct name (including namespace)", className);

            // Keeps only field types that carry a FieldDescriptor attribute with a non-empty name.
            var allFieldTypes = BGField.FieldTypes.FindAll(type1 =>
                {
                    if (!BGUtil.HasAttribute<BGField.FieldDescriptor>(type1, false))
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type1).Name))
                    {
                        return false;
                    }

                    return true;
                }
            );

            // A separate repo and meta hold the sample fields, so the target meta is not changed
            // while the map is built.
            var repo = new BGRepo();
            var metaRow = new BGMetaRow(repo, "temp");

            // String is mapped to BGFieldString up front, and because existing keys are never
            // replaced, no other field type with a string value can take it.
            var typesMap = new Dictionary<Type, Type>
            {
                {typeof(string), typeof(BGFieldString)}
            };
            for (var i = 0; i < allFieldTypes.Count; i++)
            {
                var fieldType = allFieldTypes[i];
                BGField field;
                try
                {
                    // Each sample field gets a distinct name (f0, f1, and so on); a field type
                    // that cannot be created this way is left out of the map.
                    field = BGField.Create(metaRow, fieldType.FullName, BGId.NewId, ("f" + i), "", false);
                }
                catch
                {
                    continue;
                }

                // The first field type in BGField.FieldTypes order wins for each value type; later
                // types with the same value type are ignored.
                if (!typesMap.TryGetValue(field.ValueType, out _))
                {
                    typesMap.Add(field.ValueType, fieldType);
                }
            }


            fields.Clear();
            var fieldInfos = GetFieldInfos(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var fieldInfo in fieldInfos)
            {
                // Skips members whose names contain '<', such as auto-property backing fields.
                if (fieldInfo.Name.IndexOf("<", StringComparison.Ordinal) != -1)
                {
                    continue;
                }

                // The field type found for the member's CLR type, if any, is preselected in the
                // row's chooser.
                fields.Add(new FieldInformation(fieldInfo, this, typesMap.Get(fieldInfo.FieldType)));
            }

            if (includeProperties)
            {
                var propertyInfos = GetPropertiesInfos(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var propertyInfo in propertyInfos)
                {
                    if (propertyInfo.Name.IndexOf("<", StringComparison.Ordinal) != -1)
                    {
                        continue;
                    }

                    // Properties go through the same name filter and type lookup as fields.
                    fields.Add(new FieldInformation(propertyInfo, this, typesMap.Get(propertyInfo.PropertyType)));
                }
            }

            BGEditorUtility.ExitOk("$ fields extracted!", fields.Count);
        }

        /// <summary>
        /// If the direct base is object, one call returns everything. Otherwise it walks from the
        /// type itself up to, but not including, object and unions each level's properties, because
        /// private members of base types are not returned by the call on the derived type. The
        /// comparer removes entries seen at more than one level.
        /// </summary>
        private static PropertyInfo[] GetPropertiesInfos(Type type, BindingFlags bindingFlags)
        {
            var fieldInfos = type.GetProperties(bindingFlags);
            if (type.BaseType == typeof(object))
            {
                return fieldInfos;
            }


            var baseType = type;
            var comparer = new PropertyInfoComparer();
            var hashSet = new HashSet<PropertyInfo>(fieldInfos, comparer);
            while (baseType != typeof(object))
            {
                fieldInfos = baseType.GetProperties(bindingFlags);
                hashSet.UnionWith(fieldInfos);
                baseType = baseType.BaseType;
            }

            return hashSet.ToArray();
        }

        /// <summary>
        /// Same hierarchy walk as GetPropertiesInfos, but for fields. Example: for B deriving from
        /// A, the loop visits B and then A, so A's private fields come from the A pass and the
        /// fields of A that B inherits are merged into one entry each.
        /// </summary>
        public static FieldInfo[] GetFieldInfos(Type type, BindingFlags bindingFlags)
        {
            var fieldInfos = type.GetFields(bindingFlags);
            if (type.BaseType == typeof(object))
            {
                return fieldInfos;
            }


            var baseType = type;
            var comparer = new FieldInfoComparer();
            var hashSet = new HashSet<FieldInfo>(fieldInfos, comparer);
            while (baseType != typeof(object))
            {
                fieldInfos = baseType.GetFields(bindingFlags);
                hashSet.UnionWith(fieldInfos);
                baseType = baseType.BaseType;
            }

            return hashSet.ToArray();
        }
    }
}
