/*
 * Editor manager for the 2017 animation curve field: values are edited inline with Unity's curve
 * field. Its add handler shows a warning that points users to the 2020 field. When the field is
 * added, the handler constructs a BGFieldAnimationCurve2017 from the meta and name.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerAnimationCurve2017 : BGFieldManagerUnityClassInlinedA<AnimationCurve>
    {
        protected override AnimationCurve Edit(Rect position, AnimationCurve value)
        {
            return EditorGUI.CurveField(position, value);
        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerUnityObject();
        }

        private class AddHandlerUnityObject : AddHandler
        {
            public override void OnGui(BGMetaEntity meta, System.Type fieldType)
            {
                BGEditorUtility.HelpBox("This field targets Unity 2017. If you use Unity >= 2018, use animationCurve2020 field instead", MessageType.Warning);
            }

            public override void AddField(BGMetaEntity meta, string name, System.Type fieldType)
            {
                // The new instance is not stored here; the constructor gets the meta and name it
                // needs.
                new BGFieldAnimationCurve2017(meta, name);
            }
        }
    }
}
