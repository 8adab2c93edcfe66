/*
 * Draws the editor pane for the settings addon. It covers the database file format, the
 * multi-threaded loading and zipped-content toggles, and encryption. The encryptor list is built
 * on first draw from all BGEncryptor implementations, with a leading "[None]" entry. Selecting an
 * entry writes the class name to the addon, and a selection other than None shows a config text
 * area and a SaveLoad toggle. The check button round-trips random bytes through the chosen
 * encryptor. The lazily created format button group is dropped in Disable.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettings : BGAddonPane<BGAddonSettings>
    {
        /// <summary>
        /// Occupies index 0 of the encryptor list. Selecting it stores a null EncryptorType.
        /// </summary>
        private const string None = "[None]";
        private readonly List<string> encryptors = new List<string>();
        /// <summary>
        /// Index into the encryptor list. It stays 0 when the stored EncryptorType matches no
        /// discovered class name.
        /// </summary>
        private int selectedIndex;
        private BGButtonGroup formatGroup;

        private Vector2 scrollPos;
        protected override string Description => "Addon adds customizable settings for the database";
        protected override string HelpUrl => "www.vendor-docs.example/BGDatabase/Addons/Settings/";

        protected override void GuiEnabled(BGAddonSettings addon)
        {
            // The button index is cast straight to FormatEnum, so button order (Binary, JSON) must
            // match the enum's numeric values.
            if (formatGroup == null) formatGroup = new BGButtonGroup(new[] {new GUIContent("Binary"), new GUIContent("JSON")}, new[] {70, 70}, () =>  addon.Format = (BGAddonSettings.FormatEnum)formatGroup.Current);
            
            //DB asset format
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label(new GUIContent("DB asset format",
                    "Format for bansheegz_database.bytes file.\nWARNING! JSON format takes MUCH MORE space and memory!"));
                formatGroup.Gui((int)addon.Format);
                GUILayout.FlexibleSpace();
            });
            if (addon.Format == BGAddonSettings.FormatEnum.JSON)
                GUILayout.Label(
                    "Do not use JSON format in builds! Json serialization is MUCH slower and consumes MUCH MORE memory",
                    BGStyle.Attention);


            //Encryptor
            if (encryptors.Count == 0)
            {
                encryptors.Add(None);
                // Filled only while the list is empty, so new implementations appear only once the
                // pane instance is recreated. Types implementing SkipMeInEditor are excluded. The
                // match loop starts at 1 to skip "[None]"; if duplicate names occur, the last
                // match wins.
                encryptors.AddRange(
                    BGUtil.GetAllImplementations(typeof(BGEncryptor), type => !typeof(BGUtil.SkipMeInEditor).IsAssignableFrom(type)).ConvertAll(t=>t.FullName));
                if (!string.IsNullOrEmpty(addon.EncryptorType))
                    for (var i = 1; i < encryptors.Count; i++)
                    {
                        if (string.Equals(encryptors[i], addon.EncryptorType)) selectedIndex = i;
                    }
            }
            //Multi-thread loading
            BGEditorUtility.Toggle("Multi-Threaded loading", addon.MultiThreadedLoading,b => addon.MultiThreadedLoading = b);
            BGEditorUtility.HelpBox("'Multi-Threaded loading' can boost loading time in case your database is big enough", MessageType.Info);

            //Zip
            BGEditorUtility.Toggle("Zipped content", addon.ZippedContent,b => addon.ZippedContent = b);
            BGEditorUtility.HelpBox("'Zipped content' means, that database is compressed before saving, and uncompressed before loading. This can reduce the size of the database, however loading/saving will be a little bit slower", MessageType.Info);


            //Encryptor
            BGEditorUtility.HelpBox("Please, before changing encryption parameters below 1) backup your database 2) make sure encryptor works correctly!", MessageType.Warning);
            // The popup writes into newIndex inside the horizontal block. The change is applied
            // afterwards, so selectedIndex still holds the previous choice during this pass.
            var newIndex = selectedIndex;
            BGEditorUtility.Horizontal(() =>
            {
                newIndex = EditorGUILayout.Popup(new GUIContent("Encryptor class", "Full name for C# class, implementing BGEncryptor interface"), selectedIndex, encryptors.ConvertAll(input=>new GUIContent(input)).ToArray(), BGStyle.Editor_MiniPopup);
                //test
                if (BGEditorUtility.Button("Check encryptor", 140))
                {
                    // Checks the stored selection, not a choice made in the popup during this same
                    // pass.
                    BGEditorUtility.ExitIf(selectedIndex == 0, "Please, select an encryptor first");
                    Check(encryptors[selectedIndex]);
                }
            });
            if (newIndex != selectedIndex)
            {
                // Choosing None clears the type directly. Any other choice is assigned inside
                // CatchException, so if the setter throws, selectedIndex keeps its old value and
                // the popup reverts.
                if (newIndex == 0)
                {
                    addon.EncryptorType = null;
                    selectedIndex = newIndex;
                }
                else
                {
                    BGEditorUtility.CatchException(() =>
                    {
                        addon.EncryptorType = encryptors[newIndex];
                        selectedIndex = newIndex;
                    });
                }
                

                // Called only after the popup value differed from the stored selection, whether or
                // not the assignment succeeded.
                BGEditorUtility.ExitGui();
            }



            if (selectedIndex != 0)
            {
                BGEditorUtility.Label("Encryptor config:");
                addon.EncryptorConfig =
                    BGTextAreaFieldEditor.TextArea(addon.EncryptorConfig, BGStyle.Editor_textArea, ref scrollPos, 65);
                
                //encrypt saveload
                BGEditorUtility.Toggle(new GUIContent(@"Encrypt SaveLoad addon data", "If this toggle is on, SaveLoad addon also encrypt its data"),addon.EncryptSaveLoadAddon,b => addon.EncryptSaveLoadAddon=b);
            }

        }

        /// <summary>
        /// Creates the encryptor from its class name, fills 1000–1999 bytes with cryptographic
        /// random data, and uses a segment that skips the first 10–19 bytes. For example, 1500
        /// bytes with offset 12 gives a 1488-byte segment starting at 12, so an encryptor that
        /// ignores segment offsets fails the check. The decrypted result must match in length and
        /// in every byte, with each segment read at its own offset.
        /// </summary>
        private void Check(string encryptorType)
        {
            try
            {
                var encryptor = Activator.CreateInstance(BGUtil.GetType(encryptorType)) as BGEncryptor;
                if(encryptor == null) throw new BGException("Can not create encryptor instance using Activator.CreateInstance!");
                var bytes = new byte[UnityEngine.Random.Range(1000, 2000)];
                System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(bytes);

                var offset = UnityEngine.Random.Range(10,20);
                var source = new ArraySegment<byte>(bytes,offset,bytes.Length-offset);
              
                var encrypted = encryptor.Encrypt(source, null);
                
                var decrypted = encryptor.Decrypt(encrypted, null);

                //Check length
                if(source.Count != decrypted.Count) throw new BGException("Data length mismatch after roundtrip encryption/decryption!");
                
                //Check content
                for (var i = 0; i < source.Count; i++)
                {
                    var b1 = source.Array[i+source.Offset];
                    var b2 = decrypted.Array[i+decrypted.Offset];
                    if(b1 != b2) throw new BGException("Data mismatch after roundtrip encryption/decryption!");                    
                }
                BGEditorUtility.ExitOk("It seems like it works ok.");
            }
            catch (Exception e)
            {
                // An ExitGUIException, such as one raised inside the try block, is rethrown rather
                // than reported as a failed check.
                if(e is ExitGUIException) throw;
                BGEditorUtility.Exit("Check failed! $", e.Message);
            }
        }
        
        
        protected override bool Disable()
        {
            // Drops the button group so it is rebuilt, with its callback bound to the addon passed
            // then, on the next GuiEnabled call.
            formatGroup = null;
            return true;
        }
    }
}
