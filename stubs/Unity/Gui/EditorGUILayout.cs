// Stands in for UnityEditor.EditorGUILayout: auto-layout editor fields; each records a line into the host frame and answers the queued step.
using System;
using UnityEngine;
using UnityStub;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class EditorGUILayout
    {
        private static Rect Line(GUIStyle style, GUILayoutOption[] options) => Imgui.Next(200, EditorGUIUtility.singleLineHeight, style, options);

        private static string Name(GUIContent label) => Imgui.FieldLabel(label?.Label);

        internal static string[] Texts(GUIContent[] contents) => contents == null ? new string[0] : Array.ConvertAll(contents, c => c?.text ?? "");

        //================================= groups
        public static Rect BeginHorizontal(params GUILayoutOption[] options) => Imgui.BeginGroup(true, null, options);

        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(true, style, options);

        public static void EndHorizontal() => Imgui.EndGroup();

        public static Rect BeginVertical(params GUILayoutOption[] options) => Imgui.BeginGroup(false, null, options);

        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(false, style, options);

        public static void EndVertical() => Imgui.EndGroup();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => GUILayout.BeginScrollView(scrollPosition, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => GUILayout.BeginScrollView(scrollPosition, style, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => GUILayout.BeginScrollView(scrollPosition, horizontalScrollbar, verticalScrollbar, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => GUILayout.BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) =>
            GUILayout.BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar, verticalScrollbar, background, options);

        public static void EndScrollView() => Imgui.EndGroup();

        public class HorizontalScope : IDisposable
        {
            public Rect rect { get; }

            public HorizontalScope(params GUILayoutOption[] options)
            {
                rect = BeginHorizontal(options);
            }

            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options)
            {
                rect = BeginHorizontal(style, options);
            }

            public void Dispose() => EndHorizontal();
        }

        public class VerticalScope : IDisposable
        {
            public Rect rect { get; }

            public VerticalScope(params GUILayoutOption[] options)
            {
                rect = BeginVertical(options);
            }

            public VerticalScope(GUIStyle style, params GUILayoutOption[] options)
            {
                rect = BeginVertical(style, options);
            }

            public void Dispose() => EndVertical();
        }

        public class ScrollViewScope : IDisposable
        {
            public Vector2 scrollPosition { get; }

            public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options)
            {
                this.scrollPosition = BeginScrollView(scrollPosition, options);
            }

            public ScrollViewScope(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
            {
                this.scrollPosition = BeginScrollView(scrollPosition, style, options);
            }

            public void Dispose() => EndScrollView();
        }

        public static void Space() => Imgui.Space(6);

        public static void Space(float width) => Imgui.Space(width);

        public static void Separator() => Imgui.Space(6);

        //================================= labels
        public static void PrefixLabel(string label) => PrefixLabel(GUIContent.Of(label), EditorStyles.label);

        public static void PrefixLabel(string label, GUIStyle style) => PrefixLabel(GUIContent.Of(label), style);

        public static void PrefixLabel(GUIContent label) => PrefixLabel(label, EditorStyles.label);

        public static void PrefixLabel(GUIContent label, GUIStyle style)
        {
            var rect = Imgui.Next(EditorGUIUtility.labelWidth, EditorGUIUtility.singleLineHeight, style, null);
            if (label != null && !string.IsNullOrWhiteSpace(label.Label)) Imgui.RecordLabel("Label", label.Label, "", rect);
        }

        public static void LabelField(string label, params GUILayoutOption[] options) => LabelField(GUIContent.Of(label), EditorStyles.label, options);

        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) => LabelField(GUIContent.Of(label), style, options);

        public static void LabelField(GUIContent label, params GUILayoutOption[] options) => LabelField(label, EditorStyles.label, options);

        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(label, style, options);
            if (label != null && !string.IsNullOrEmpty(label.Label)) Imgui.RecordLabel("Label", label.Label, "", rect);
        }

        public static void LabelField(string label, string label2, params GUILayoutOption[] options) => LabelField(GUIContent.Of(label), GUIContent.Of(label2), EditorStyles.label, options);

        public static void LabelField(string label, string label2, GUIStyle style, params GUILayoutOption[] options) => LabelField(GUIContent.Of(label), GUIContent.Of(label2), style, options);

        public static void LabelField(GUIContent label, GUIContent label2, params GUILayoutOption[] options) => LabelField(label, label2, EditorStyles.label, options);

        public static void LabelField(GUIContent label, GUIContent label2, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            Imgui.Record("Label", label?.Label, label2?.Label, rect);
            Imgui.ClickTarget(label?.Label, rect);
        }

        public static void SelectableLabel(string text, params GUILayoutOption[] options) => SelectableLabel(text, EditorStyles.label, options);

        public static void SelectableLabel(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(GUIContent.Of(text), style, options);
            Imgui.Record("Label", text, "", rect);
            Imgui.ClickTarget(text, rect);
        }

        public static void HelpBox(string message, MessageType type) => HelpBox(message, type, true);

        /// <summary>
        /// The wide argument is ignored in this stub, and the box is always laid out the same way.
        /// In Unity, wide decides whether the box spans the full width including the label column.
        /// </summary>
        public static void HelpBox(string message, MessageType type, bool wide)
        {
            var rect = Imgui.Next(GUIContent.Of(message), EditorStyles.helpBox, null, 38);
            EditorGUIHelper.HelpBox(message, type, rect);
        }

        public static void HelpBox(GUIContent content, bool wide = true) => HelpBox(content?.text, MessageType.None, wide);

        //================================= toggles and foldouts
        public static bool Toggle(bool value, params GUILayoutOption[] options) => Toggle(GUIContent.none, value, EditorStyles.toggle, options);

        public static bool Toggle(bool value, GUIStyle style, params GUILayoutOption[] options) => Toggle(GUIContent.none, value, style, options);

        public static bool Toggle(string label, bool value, params GUILayoutOption[] options) => Toggle(GUIContent.Of(label), value, EditorStyles.toggle, options);

        public static bool Toggle(string label, bool value, GUIStyle style, params GUILayoutOption[] options) => Toggle(GUIContent.Of(label), value, style, options);

        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options) => Toggle(label, value, EditorStyles.toggle, options);

        public static bool Toggle(GUIContent label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Toggle(Name(label), value, "Toggle", rect);
        }

        public static bool Foldout(bool foldout, string content) => Foldout(foldout, GUIContent.Of(content), false, EditorStyles.foldout);

        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick) => Foldout(foldout, GUIContent.Of(content), toggleOnLabelClick, EditorStyles.foldout);

        public static bool Foldout(bool foldout, string content, GUIStyle style) => Foldout(foldout, GUIContent.Of(content), false, style);

        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick, GUIStyle style) => Foldout(foldout, GUIContent.Of(content), toggleOnLabelClick, style);

        public static bool Foldout(bool foldout, GUIContent content) => Foldout(foldout, content, false, EditorStyles.foldout);

        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick) => Foldout(foldout, content, toggleOnLabelClick, EditorStyles.foldout);

        public static bool Foldout(bool foldout, GUIContent content, GUIStyle style) => Foldout(foldout, content, false, style);

        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick, GUIStyle style)
        {
            var rect = Line(style, null);
            return EditorGUI.Foldout(rect, foldout, content, toggleOnLabelClick, style);
        }

        //================================= text
        public static string TextField(string text, params GUILayoutOption[] options) => TextField(GUIContent.none, text, EditorStyles.textField, options);

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => TextField(GUIContent.none, text, style, options);

        public static string TextField(string label, string text, params GUILayoutOption[] options) => TextField(GUIContent.Of(label), text, EditorStyles.textField, options);

        public static string TextField(string label, string text, GUIStyle style, params GUILayoutOption[] options) => TextField(GUIContent.Of(label), text, style, options);

        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options) => TextField(label, text, EditorStyles.textField, options);

        public static string TextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Text(Name(label), text, "TextField", rect);
        }

        /// <summary>
        /// In this stub every DelayedTextField overload is a plain TextField and returns an edit in
        /// the same call. In Unity, a delayed field returns the new text only after the user
        /// presses Enter or the field loses focus; until then it returns the old text.
        /// </summary>
        public static string DelayedTextField(string text, params GUILayoutOption[] options) => TextField(GUIContent.none, text, EditorStyles.textField, options);

        public static string DelayedTextField(string text, GUIStyle style, params GUILayoutOption[] options) => TextField(GUIContent.none, text, style, options);

        public static string DelayedTextField(string label, string text, params GUILayoutOption[] options) => TextField(GUIContent.Of(label), text, EditorStyles.textField, options);

        public static string DelayedTextField(string label, string text, GUIStyle style, params GUILayoutOption[] options) => TextField(GUIContent.Of(label), text, style, options);

        public static string DelayedTextField(GUIContent label, string text, params GUILayoutOption[] options) => TextField(label, text, EditorStyles.textField, options);

        public static string DelayedTextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options) => TextField(label, text, style, options);

        public static string TextArea(string text, params GUILayoutOption[] options) => TextArea(text, EditorStyles.textArea, options);

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(GUIContent.Of(text), style, options);
            return Imgui.Text(Name(null), text, "TextArea", rect);
        }

        //================================= numbers
        public static int IntField(int value, params GUILayoutOption[] options) => IntField(GUIContent.none, value, EditorStyles.numberField, options);

        public static int IntField(int value, GUIStyle style, params GUILayoutOption[] options) => IntField(GUIContent.none, value, style, options);

        public static int IntField(string label, int value, params GUILayoutOption[] options) => IntField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static int IntField(string label, int value, GUIStyle style, params GUILayoutOption[] options) => IntField(GUIContent.Of(label), value, style, options);

        public static int IntField(GUIContent label, int value, params GUILayoutOption[] options) => IntField(label, value, EditorStyles.numberField, options);

        public static int IntField(GUIContent label, int value, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Int(Name(label), value, "IntField", rect);
        }

        /// <summary>
        /// Both DelayedIntField overloads act as IntField in this stub, so an edit comes back at
        /// once. Unity returns the new value only once the user presses Enter or moves focus away.
        /// </summary>
        public static int DelayedIntField(int value, params GUILayoutOption[] options) => IntField(GUIContent.none, value, EditorStyles.numberField, options);

        public static int DelayedIntField(string label, int value, params GUILayoutOption[] options) => IntField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static long LongField(long value, params GUILayoutOption[] options) => LongField(GUIContent.none, value, EditorStyles.numberField, options);

        public static long LongField(long value, GUIStyle style, params GUILayoutOption[] options) => LongField(GUIContent.none, value, style, options);

        public static long LongField(string label, long value, params GUILayoutOption[] options) => LongField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static long LongField(GUIContent label, long value, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Long(Name(label), value, "LongField", rect);
        }

        public static float FloatField(float value, params GUILayoutOption[] options) => FloatField(GUIContent.none, value, EditorStyles.numberField, options);

        public static float FloatField(float value, GUIStyle style, params GUILayoutOption[] options) => FloatField(GUIContent.none, value, style, options);

        public static float FloatField(string label, float value, params GUILayoutOption[] options) => FloatField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static float FloatField(string label, float value, GUIStyle style, params GUILayoutOption[] options) => FloatField(GUIContent.Of(label), value, style, options);

        public static float FloatField(GUIContent label, float value, params GUILayoutOption[] options) => FloatField(label, value, EditorStyles.numberField, options);

        public static float FloatField(GUIContent label, float value, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Float(Name(label), value, "FloatField", rect);
        }

        /// <summary>
        /// Both DelayedFloatField overloads act as FloatField in this stub, so an edit is returned
        /// immediately. Unity holds it back until Enter is pressed or focus leaves the field.
        /// </summary>
        public static float DelayedFloatField(float value, params GUILayoutOption[] options) => FloatField(GUIContent.none, value, EditorStyles.numberField, options);

        public static float DelayedFloatField(string label, float value, params GUILayoutOption[] options) => FloatField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static double DoubleField(double value, params GUILayoutOption[] options) => DoubleField(GUIContent.none, value, EditorStyles.numberField, options);

        public static double DoubleField(double value, GUIStyle style, params GUILayoutOption[] options) => DoubleField(GUIContent.none, value, style, options);

        public static double DoubleField(string label, double value, params GUILayoutOption[] options) => DoubleField(GUIContent.Of(label), value, EditorStyles.numberField, options);

        public static double DoubleField(GUIContent label, double value, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Double(Name(label), value, "DoubleField", rect);
        }

        public static float Slider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Slider(GUIContent.none, value, leftValue, rightValue, options);

        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Slider(GUIContent.Of(label), value, leftValue, rightValue, options);

        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            var rect = Line(null, options);
            return Math.Clamp(Imgui.Float(Name(label), value, "Slider", rect), Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
        }

        //================================= popups
        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Popup("", selectedIndex, displayedOptions, EditorStyles.popup, options);

        public static int Popup(int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Popup("", selectedIndex, displayedOptions, style, options);

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Popup(label, selectedIndex, displayedOptions, EditorStyles.popup, options);

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.Popup(Imgui.FieldLabel(label), selectedIndex, displayedOptions, "Popup", rect);
        }

        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) => Popup(GUIContent.none, selectedIndex, displayedOptions, EditorStyles.popup, options);

        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Popup(GUIContent.none, selectedIndex, displayedOptions, style, options);

        public static int Popup(GUIContent label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Popup(label?.Label, selectedIndex, displayedOptions, EditorStyles.popup, options);

        public static int Popup(GUIContent label, int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Popup(label?.Label, selectedIndex, displayedOptions, style, options);

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) => Popup(label, selectedIndex, displayedOptions, EditorStyles.popup, options);

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Popup(label?.Label, selectedIndex, Texts(displayedOptions), style, options);

        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => IntPopup("", selectedValue, displayedOptions, optionValues, EditorStyles.popup, options);

        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options) => IntPopup("", selectedValue, displayedOptions, optionValues, style, options);

        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => IntPopup(label, selectedValue, displayedOptions, optionValues, EditorStyles.popup, options);

        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options)
        {
            optionValues ??= new int[0];
            var index = Array.IndexOf(optionValues, selectedValue);
            var rect = Line(style, options);
            var newIndex = Imgui.Popup(Imgui.FieldLabel(label), index, displayedOptions, "Popup", rect);
            return newIndex >= 0 && newIndex < optionValues.Length ? optionValues[newIndex] : selectedValue;
        }

        public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options) => EnumPopup(GUIContent.none, selected, EditorStyles.popup, options);

        public static Enum EnumPopup(Enum selected, GUIStyle style, params GUILayoutOption[] options) => EnumPopup(GUIContent.none, selected, style, options);

        public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options) => EnumPopup(GUIContent.Of(label), selected, EditorStyles.popup, options);

        public static Enum EnumPopup(string label, Enum selected, GUIStyle style, params GUILayoutOption[] options) => EnumPopup(GUIContent.Of(label), selected, style, options);

        public static Enum EnumPopup(GUIContent label, Enum selected, params GUILayoutOption[] options) => EnumPopup(label, selected, EditorStyles.popup, options);

        public static Enum EnumPopup(GUIContent label, Enum selected, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Line(style, options);
            return Imgui.EnumValue(Name(label), selected, "EnumPopup", rect);
        }

        //================================= objects, colors, vectors
        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => ObjectField(GUIContent.none, obj, objType, allowSceneObjects, options);

        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => ObjectField(GUIContent.Of(label), obj, objType, allowSceneObjects, options);

        public static Object ObjectField(GUIContent label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            var rect = Line(null, options);
            return EditorGUIHelper.ObjectValue(Name(label), obj, objType, allowSceneObjects, rect);
        }

        public static Color ColorField(Color value, params GUILayoutOption[] options) => ColorField(GUIContent.none, value, options);

        public static Color ColorField(string label, Color value, params GUILayoutOption[] options) => ColorField(GUIContent.Of(label), value, options);

        public static Color ColorField(GUIContent label, Color value, params GUILayoutOption[] options)
        {
            var rect = Line(null, options);
            return EditorGUIHelper.ColorValue(Name(label), value, rect);
        }

        public static AnimationCurve CurveField(AnimationCurve value, params GUILayoutOption[] options) => EditorGUI.CurveField(Line(null, options), value);

        public static Vector2 Vector2Field(string label, Vector2 value, params GUILayoutOption[] options) => Vector2Field(GUIContent.Of(label), value, options);

        public static Vector2 Vector2Field(GUIContent label, Vector2 value, params GUILayoutOption[] options)
        {
            var f = EditorGUIHelper.Floats(Name(label), "Vector2Field", new[] {value.x, value.y}, Line(null, options));
            return new Vector2(f[0], f[1]);
        }

        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options) => Vector3Field(GUIContent.Of(label), value, options);

        public static Vector3 Vector3Field(GUIContent label, Vector3 value, params GUILayoutOption[] options)
        {
            var f = EditorGUIHelper.Floats(Name(label), "Vector3Field", new[] {value.x, value.y, value.z}, Line(null, options));
            return new Vector3(f[0], f[1], f[2]);
        }

        public static Vector4 Vector4Field(string label, Vector4 value, params GUILayoutOption[] options) => Vector4Field(GUIContent.Of(label), value, options);

        public static Vector4 Vector4Field(GUIContent label, Vector4 value, params GUILayoutOption[] options)
        {
            var f = EditorGUIHelper.Floats(Name(label), "Vector4Field", new[] {value.x, value.y, value.z, value.w}, Line(null, options));
            return new Vector4(f[0], f[1], f[2], f[3]);
        }

        public static Rect RectField(Rect value, params GUILayoutOption[] options) => RectField(GUIContent.none, value, options);

        public static Rect RectField(string label, Rect value, params GUILayoutOption[] options) => RectField(GUIContent.Of(label), value, options);

        public static Rect RectField(GUIContent label, Rect value, params GUILayoutOption[] options)
        {
            var f = EditorGUIHelper.Floats(Name(label), "RectField", new[] {value.x, value.y, value.width, value.height}, Line(null, options));
            return new Rect(f[0], f[1], f[2], f[3]);
        }

        public static Bounds BoundsField(Bounds value, params GUILayoutOption[] options) => BoundsField(GUIContent.none, value, options);

        public static Bounds BoundsField(string label, Bounds value, params GUILayoutOption[] options) => BoundsField(GUIContent.Of(label), value, options);

        /// <summary>value: center x, y, z, size x, y, z</summary>
        public static Bounds BoundsField(GUIContent label, Bounds value, params GUILayoutOption[] options)
        {
            var c = value.center;
            var s = value.size;
            var f = EditorGUIHelper.Floats(Name(label), "BoundsField", new[] {c.x, c.y, c.z, s.x, s.y, s.z}, Imgui.Next(200, EditorGUIUtility.singleLineHeight * 3, null, options));
            return new Bounds(new Vector3(f[0], f[1], f[2]), new Vector3(f[3], f[4], f[5]));
        }

        //================================= properties
        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) => PropertyField(property, null, false, options);

        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) => PropertyField(property, null, includeChildren, options);

        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => PropertyField(property, label, false, options);

        /// <summary>
        /// includeChildren is ignored in this stub. The height and the drawing come only from
        /// property and label, so a true value draws no child properties. In Unity, true also draws
        /// the property's children when the property is expanded.
        /// </summary>
        public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options)
        {
            var height = EditorGUIHelper.PropertyHeight(property, label);
            var rect = Imgui.Next(200, height, null, options);
            return EditorGUIHelper.PropertyField(rect, property, label);
        }
    }
}
