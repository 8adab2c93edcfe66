/*
 * Inspector for localization components and their subclasses, which creates the localization
 * editor as its delegate once, on enable.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGLocalizationGoA), true)]
    public class BGEditorLocalizationGo : BGEditorEntityGo
    {
        public BGEditorLocalizationGo()
        {
        }

        protected override void OnEnable()
        {
            if (delegateEditor == null)
                delegateEditor = new BGEditorEntityGoLocalization(new BGEditorEntityGoDefault.BGEditorEntityGoContext((BGEntityGo) target, serializedObject, Repaint));
        }
    }
}
