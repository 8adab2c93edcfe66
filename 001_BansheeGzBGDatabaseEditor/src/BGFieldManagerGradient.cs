/*
 * Edits Gradient values inline through EditorGUI.GradientField, which is found by reflection. The
 * lookup includes non-public methods and requires the overload that takes a Rect and a Gradient.
 */
using UnityEngine;
using UnityEditor;
using System.Reflection;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerGradient : BGFieldManagerUnityClassInlinedA<Gradient>
    {
        private static MethodInfo editorMethod;

        private static MethodInfo EditorMethod
        {
            get
            {
                // The lookup result is cached in a static field, so reflection runs again only
                // while the previous lookup has returned null.
                if (editorMethod != null) return editorMethod;
                editorMethod = typeof(EditorGUI).GetMethod("GradientField",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
                    null, new[] {typeof(Rect), typeof(Gradient)}, null);
                return editorMethod;
            }
        }


        protected override Gradient Edit(Rect position, Gradient value)
        {
            return EditorMethod.Invoke(null, new object[] {position, value}) as Gradient;
        }
    }
}
