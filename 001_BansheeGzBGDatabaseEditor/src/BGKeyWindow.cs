/*
 * Edits a key of an entity, either creating a new key or changing an existing one. Open reuses the
 * window and calls Init. Init copies the key's name, uniqueness flag and fields into local state,
 * or sets defaults for a new key, and builds the fields table. On every GUI pass, GetError
 * validates that local state and Submit stays disabled while an error exists. Submit either
 * constructs a new BGKey or writes changed values back to the existing key, and then closes the
 * window. The key itself is not touched before Submit.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGKeyWindow : EditorWindow
    {
        private BGMetaEntity meta;
        /// <summary>
        /// A null value means a new key is being created.
        /// </summary>
        private BGKey key;
        private BGKeyFieldsTable table;
        /// <summary>
        /// Both this and unique are working copies, and Submit is the only place they are applied
        /// to the key.
        /// </summary>
        private string keyName;
        private bool unique;

        public static void Open(BGMetaEntity meta, BGKey key)
        {
            // GetWindow returns an already open window of this type if there is one, so opening
            // another key replaces that window's state through Init.
            var keyEditor = GetWindow<BGKeyWindow>();
            keyEditor.Init(meta,key);
            keyEditor.Show();
        }

        private void Init(BGMetaEntity meta, BGKey key)
        {
            titleContent = new GUIContent("BGKey");

            this.meta = meta;
            this.key = key;

            // The table height follows the window height.
            table = new BGKeyFieldsTable(meta)
            {
                HeightProvider = () => (int) position.height
            };

            if (key != null)
            {
                keyName = key.Name;
                unique = key.IsUnique;
                // The fields are copied into the table's own list, so reordering or deleting rows
                // leaves the key unchanged until Submit.
                table.Fields.AddRange(key.FindFields(null, null));
            }
            else
            {
                unique = false;
                keyName = "NewKey";
            }
        }


        private void OnGUI()
        {
            try
            {
                BGEditorUtility.UniformStyle(() =>
                {
                    // If the entity or the edited key was deleted, or there is no entity, only a
                    // notice is shown and no edits are possible.
                    if (meta == null || meta.IsDeleted || (key?.IsDeleted ?? false))
                    {
                        BGEditorUtility.HelpBox("Please, reopen this window cause the context was lost", MessageType.Info);
                        return;
                    }
                    ShowGui();
                });
            }catch (ExitGUIException)
            {
                // The exception comes from GUI exits such as a table row being deleted. The window
                // is repainted so the changed list shows, and the exception is rethrown so Unity
                // still handles it.
                Repaint();
                throw;
            }
        }

        private void ShowGui()
        {
            // The error is computed before the name field is drawn, so a name typed in this frame
            // is validated on the next pass.
            var error = GetError();

            BGEditorUtility.Horizontal(() =>
                {
                    // Closing here discards the working copies without applying anything.
                    if (BGEditorUtility.Button("Revert", 100)) Close();
                    BGEditorUtility.Label("Key name:", 70);
                    keyName = EditorGUILayout.TextField(keyName, BGStyle.Editor_textField, GUILayout.ExpandWidth(true));
                    using (BGUsingEditor.DisableGUI(error != null))
                    {
                        if (BGEditorUtility.Button("Submit", 100))
                        {
                            if(Submit()) Close();
                        }
                    }
                }); 
            unique = EditorGUILayout.Toggle("Is unique", unique, BGStyle.Editor_Toggle);

            if (error == null) BGEditorUtility.Label("Status: ok");
            else GUILayout.Label(error, BGStyle.Attention);

            table.Gui();
        }



        /// <summary>
        /// Returns the first problem found, or null when the state is valid. The clash checks
        /// against fields and other meta objects apply only to a new key. Renaming an existing key
        /// still goes through CheckName and the duplicate-key lookup.
        /// </summary>
        private string GetError()
        {
            string err = null;
            if(string.IsNullOrEmpty(keyName)) err = "Enter the name";
            else if(table.Fields.Count == 0) err = "Add at least one field";
            else
            {
                //meta name is ok?
                try
                {
                    if (key == null)
                    {
                        meta.CheckFieldName(keyName);
                        BGUtil.CheckNameForNewMetaObjectWithException(keyName);
                    }
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
            }

            // These checks run only when the earlier ones found nothing.
            if (err == null)
            {
                err = BGMetaObject.CheckName(keyName);
                if(err == null)
                {
                    var found = meta.GetKey(keyName, false);
                    if (found != null)
                    {
                        // A key found under the same name is accepted only if it is the key being
                        // edited. For example, renaming key A to existing key B gives "Key with
                        // name B already exists", while keeping A's own name passes.
                        if(key == null || (! Equals(key,found))) err = "Key with name " + keyName + " already exists";
                    }
                }

            }
            return err;
        }

        /// <summary>
        /// Returns false when the action throws, which leaves the window open with the user's input
        /// intact.
        /// </summary>
        private bool Submit()
        {
            var ok = true;
            BGEditorUtility.CatchException(
                () =>
                {
                    if (key == null)
                    {
                        // The new key is built from a copy of the chosen fields in table order,
                        // and uniqueness is set after construction.
                        new BGKey(keyName, table.Fields.ToArray()) { IsUnique = unique };
                        return;
                    }
                    
                    // Name and uniqueness are assigned only when they changed, but the field list
                    // is always replaced.
                    if(! string.Equals(keyName, key.Name)) key.Name = keyName;
                    if(unique != key.IsUnique) key.IsUnique = unique;
                    key.SetFields(table.Fields);
                },
                ()=> ok = false,
                null
                ,true);
            return ok;
        }
        

    }
}
