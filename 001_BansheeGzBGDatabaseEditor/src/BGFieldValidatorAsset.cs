/*
 * Checks that a required Unity asset field really resolves to a loadable asset for a given entity,
 * and logs a validation error when it does not. Assigning the field setter caches the field
 * manager, the field's asset loader and that loader's manager, and maps the field's value type to
 * an integer constant. Validate reads the stored asset path and calls Load, which switches on that
 * constant to a typed helper that casts the cached manager to the matching asset manager. The
 * field must be assigned before Validate runs, since every later step reads these cached values.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldValidatorAsset : BGFieldValidator
    {
        /// <summary>
        /// Stays -1 when the value type is not one of the listed asset types; Load then returns
        /// null, so a required field of such a type is always reported as empty.
        /// </summary>
        private int typeConstant = -1;

        private BGField _field;

        private BGAssetLoaderManagerA loaderManager;
        private BGAssetLoaderA loader;
        private BGFieldManagerA manager;

        protected override BGField field
        {
            get { return _field; }
            set
            {
                _field = value;

                // Manager and loader are resolved once here rather than on every Validate call;
                // the cast below requires the field to implement WithLoaderI.
                manager = BGFieldManagerA.GetManager(_field.GetType(), true);
                BGAssetLoaderA.WithLoaderI f = (BGAssetLoaderA.WithLoaderI) _field;
                loader = f.AssetLoader;
                loaderManager = BGAssetLoaderManagerA.GetManager(f.AssetLoader.GetType());

                var valueType = _field.ValueType;
                // Matching uses exact type equality, so a type not listed here gets -1 even if it
                // derives from a listed one; for example Sprite maps to 6 and Sprite[] maps to 9.
                if (valueType == typeof(AudioClip)) typeConstant = 0;
                else if (valueType == typeof(Font)) typeConstant = 1;
                else if (valueType == typeof(Material)) typeConstant = 2;
                else if (valueType == typeof(UnityEngine.Object)) typeConstant = 3;
                else if (valueType == typeof(GameObject)) typeConstant = 4;
                else if (valueType == typeof(ScriptableObject)) typeConstant = 5;
                else if (valueType == typeof(Sprite)) typeConstant = 6;
                else if (valueType == typeof(Texture)) typeConstant = 7;
                else if (valueType == typeof(Texture2D)) typeConstant = 8;
                else if (valueType == typeof(Sprite[])) typeConstant = 9;
                else typeConstant = -1;


            }
        }


        public override void Validate(BGEntity entity, Func<BGValidationLog[]> logsProvider)
        {
            // Optional fields are skipped entirely; only required fields can produce a log entry.
            if (!field.Required) return;
            var path = ((BGFieldUnityAssetI) field).GetAssetPath(entity.Index);
            // An empty path and a path that loads nothing both fall through to the same error
            // below.
            if (!string.IsNullOrEmpty(path))
            {
                var o = Load(path);
                if ( o != null) return;
                    
            } 
            
            BGValidator.Add(logsProvider(), "Field [$] is required, but has no value at entity #$ [$]", field.FullName, entity.Index, entity.FullName);
        }
        
        
       private object Load(string path)
        {
            if (typeConstant == -1) return null;
            
            object ret = null;
            
            switch (typeConstant)
            {
                case 0:
                    ret = Load<AudioClip>(path);
                    break;
                case 1:
                    ret = Load<Font>(path);
                    break;
                case 2:
                    ret = Load<Material>(path);
                    break;
                case 3:
                    ret = Load<UnityEngine.Object>(path);
                    break;
                case 4:
                    ret = Load<GameObject>(path);
                    break;
                case 5:
                    ret = Load<ScriptableObject>(path);
                    break;
                case 6:
                    ret = Load<Sprite>(path);
                    break;
                case 7:
                    ret = Load<Texture>(path);
                    break;
                case 8:
                    ret = Load<Texture2D>(path);
                    break;
                case 9:
                    // For sprite arrays an empty result counts as no value, so ret stays null and
                    // the field is reported.
                    var ret2 = LoadAll<Sprite>(path);
                    if (ret2 != null && ret2.Length > 0)
                        ret = ret2;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Each cast must agree with the typeConstant mapping: constant 0 leads to the AudioClip
        /// manager, and so on.
        /// </summary>
        private T Load<T>(string path) where T : UnityEngine.Object => ((BGFieldManagerUnityAssetA<T>) manager).Load(loaderManager, loader, path);
        private T[] LoadAll<T>(string path) where T : UnityEngine.Object => ((BGFieldManagerUnityAssetArrayA<T>) manager).Load(loaderManager, loader, path);

    }
}
