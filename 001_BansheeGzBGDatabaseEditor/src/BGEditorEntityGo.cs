/*
 * Inspector for entity components that hands its drawing to a BGEditorEntityGoDefault helper and
 * then draws the default inspector below it. The helper is built from the target, its serialized
 * object and Repaint, and is disposed and cleared in OnDestroy.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGEntityGo), true)]
    public class BGEditorEntityGo : UnityEditor.Editor
    {
        protected BGEditorEntityGoDefault delegateEditor;

        protected virtual void OnEnable()
        {
            // The null check keeps an existing helper when OnEnable runs again, so only the first
            // call builds one.
            if (delegateEditor == null)
                delegateEditor = new BGEditorEntityGoDefault(new BGEditorEntityGoDefault.BGEditorEntityGoContext((BGEntityGo) target, serializedObject, Repaint));
        }

        public override void OnInspectorGUI()
        {
            delegateEditor.Gui();
            DrawDefault();
        }

        public virtual void OnDestroy()
        {
            if (delegateEditor == null) return;
            delegateEditor.Dispose();
            delegateEditor = null;
        }

        public virtual void DrawDefault()
        {
            DrawDefaultInspector();
        }

        protected void EntityEditor(string propertyName, string labelName, BGMetaEntity meta)
        {
            delegateEditor.EntityEditor(propertyName, labelName, meta);
        }
    }
}
