/*
 * Edits AnimationCurve values inline with Unity's curve field and defines no add handler of its
 * own.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerAnimationCurve2020 : BGFieldManagerUnityClassInlinedA<AnimationCurve>
    {
        protected override AnimationCurve Edit(Rect position, AnimationCurve value)
        {
            return EditorGUI.CurveField(position, value);
        }
    }
}
