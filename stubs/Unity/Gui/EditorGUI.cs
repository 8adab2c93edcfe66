// Stands in for UnityEditor.EditorGUI: fixed-rect editor fields; each records a line into the host frame and answers the queued step.
using System;
using UnityEngine;
using UnityStub;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class EditorGUI
    {
        //================================= change checks and disabled groups
        public static void BeginChangeCheck()
        {
            EditorGUIHelper.ChangeChecks.Push(GUI.changed);
            GUI.changed = false;
        }

        public static bool EndChangeCheck()
        {
            var changed = GUI.changed;
            var outer = EditorGUIHelper.ChangeChecks.Count > 0 && EditorGUIHelper.ChangeChecks.Pop();
            GUI.changed = outer || changed;
            return changed;
        }

        //================================= properties
        public static GUIContent BeginProperty(Rect totalPosition, GUIContent label, SerializedProperty property) => label;

        /// <summary>
        /// Empty in this stub; in Unity it closes the property scope that BeginProperty opened.
        /// </summary>
        public static void EndProperty()
        {
        }

        public static bool PropertyField(Rect position, SerializedProperty property) => EditorGUIHelper.PropertyField(position, property, null);

        /// <summary>
        /// includeChildren is ignored in this stub, unlike Unity, where false draws only the
        /// property itself without its children.
        /// </summary>
        public static bool PropertyField(Rect position, SerializedProperty property, bool includeChildren) => EditorGUIHelper.PropertyField(position, property, null);

        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label) => EditorGUIHelper.PropertyField(position, property, label);

        /// <summary>
        /// includeChildren is dropped here too; in Unity it decides whether nested fields are
        /// drawn.
        /// </summary>
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label, bool includeChildren) => EditorGUIHelper.PropertyField(position, property, label);

        public static float GetPropertyHeight(SerializedProperty property) => EditorGUIHelper.PropertyHeight(property, null);

        public static float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIHelper.PropertyHeight(property, label);

        /// <summary>
        /// The includeChildren flag is ignored in this stub, unlike Unity, where false gives the
        /// height of the property alone.
        /// </summary>
        public static float GetPropertyHeight(SerializedProperty property, GUIContent label, bool includeChildren) => EditorGUIHelper.PropertyHeight(property, label);

        public static float GetPropertyHeight(SerializedProperty property, bool includeChildren) => EditorGUIHelper.PropertyHeight(property, null);

        //================================= labels
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label) => PrefixLabel(totalPosition, label, EditorStyles.label);

        /// <summary>
        /// The control id is ignored in this stub; Unity uses it to tie the label to the control it
        /// names.
        /// </summary>
        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label) => PrefixLabel(totalPosition, label, EditorStyles.label);

        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label, GUIStyle style) => PrefixLabel(totalPosition, label, style);

        public static Rect PrefixLabel(Rect totalPosition, GUIContent label, GUIStyle style)
        {
            var labelWidth = EditorGUIUtility.labelWidth;
            var labelRect = new Rect(totalPosition.x, totalPosition.y, labelWidth, Math.Min(totalPosition.height, EditorGUIUtility.singleLineHeight));
            Imgui.LastRect = labelRect;
            if (label != null && !string.IsNullOrWhiteSpace(label.Label)) Imgui.RecordLabel("Label", label.Label, "", labelRect);
            return new Rect(totalPosition.x + labelWidth + 2, totalPosition.y, Math.Max(0, totalPosition.width - labelWidth - 2), totalPosition.height);
        }

        public static void LabelField(Rect position, string label) => LabelField(position, GUIContent.Of(label), EditorStyles.label);

        public static void LabelField(Rect position, string label, GUIStyle style) => LabelField(position, GUIContent.Of(label), style);

        public static void LabelField(Rect position, GUIContent label) => LabelField(position, label, EditorStyles.label);

        /// <summary>
        /// The style is ignored here and in every other field of this stub that takes one, unlike
        /// Unity, which draws with it.
        /// </summary>
        public static void LabelField(Rect position, GUIContent label, GUIStyle style)
        {
            Imgui.LastRect = position;
            if (label != null && !string.IsNullOrEmpty(label.Label)) Imgui.RecordLabel("Label", label.Label, "", position);
        }

        public static void LabelField(Rect position, string label, string label2) => LabelField(position, GUIContent.Of(label), GUIContent.Of(label2), EditorStyles.label);

        public static void LabelField(Rect position, string label, string label2, GUIStyle style) => LabelField(position, GUIContent.Of(label), GUIContent.Of(label2), style);

        public static void LabelField(Rect position, GUIContent label, GUIContent label2) => LabelField(position, label, label2, EditorStyles.label);

        public static void LabelField(Rect position, GUIContent label, GUIContent label2, GUIStyle style)
        {
            Imgui.LastRect = position;
            Imgui.Record("Label", label?.Label, label2?.Label, position);
            Imgui.ClickTarget(label?.Label, position);
        }

        public static void HelpBox(Rect position, string message, MessageType type)
        {
            Imgui.LastRect = position;
            EditorGUIHelper.HelpBox(message, type, position);
        }

        public static void FocusTextInControl(string name)
        {
            GUI.FocusControl(name);
        }

        //================================= toggles and foldouts
        public static bool Toggle(Rect position, bool value) => Toggle(position, GUIContent.none, value, EditorStyles.toggle);

        public static bool Toggle(Rect position, bool value, GUIStyle style) => Toggle(position, GUIContent.none, value, style);

        public static bool Toggle(Rect position, string label, bool value) => Toggle(position, GUIContent.Of(label), value, EditorStyles.toggle);

        public static bool Toggle(Rect position, string label, bool value, GUIStyle style) => Toggle(position, GUIContent.Of(label), value, style);

        public static bool Toggle(Rect position, GUIContent label, bool value) => Toggle(position, label, value, EditorStyles.toggle);

        public static bool Toggle(Rect position, GUIContent label, bool value, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Toggle(Imgui.FieldLabel(label?.Label), value, "Toggle", position);
        }

        public static bool Foldout(Rect position, bool foldout, string content) => Foldout(position, foldout, GUIContent.Of(content), false, EditorStyles.foldout);

        public static bool Foldout(Rect position, bool foldout, string content, bool toggleOnLabelClick) => Foldout(position, foldout, GUIContent.Of(content), toggleOnLabelClick, EditorStyles.foldout);

        public static bool Foldout(Rect position, bool foldout, GUIContent content) => Foldout(position, foldout, content, false, EditorStyles.foldout);

        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick) => Foldout(position, foldout, content, toggleOnLabelClick, EditorStyles.foldout);

        public static bool Foldout(Rect position, bool foldout, string content, GUIStyle style) => Foldout(position, foldout, GUIContent.Of(content), false, style);

        /// <summary>
        /// toggleOnLabelClick is ignored in this stub; in Unity it decides whether a click on the
        /// label, not just on the arrow, opens the foldout.
        /// </summary>
        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick, GUIStyle style)
        {
            Imgui.LastRect = position;
            var label = content?.Label ?? "";
            if (Imgui.Click(label)) foldout = !foldout;
            Imgui.Record("Foldout", label, foldout ? "open" : "closed", position);
            return foldout;
        }

        //================================= text and numbers
        public static string TextField(Rect position, string text) => TextField(position, GUIContent.none, text, EditorStyles.textField);

        public static string TextField(Rect position, string text, GUIStyle style) => TextField(position, GUIContent.none, text, style);

        public static string TextField(Rect position, string label, string text) => TextField(position, GUIContent.Of(label), text, EditorStyles.textField);

        public static string TextField(Rect position, string label, string text, GUIStyle style) => TextField(position, GUIContent.Of(label), text, style);

        public static string TextField(Rect position, GUIContent label, string text) => TextField(position, label, text, EditorStyles.textField);

        public static string TextField(Rect position, GUIContent label, string text, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Text(Imgui.FieldLabel(label?.Label), text, "TextField", position);
        }

        public static string DelayedTextField(Rect position, string text) => DelayedTextField(position, GUIContent.none, text, EditorStyles.textField);

        public static string DelayedTextField(Rect position, string text, GUIStyle style) => DelayedTextField(position, GUIContent.none, text, style);

        public static string DelayedTextField(Rect position, string label, string text) => DelayedTextField(position, GUIContent.Of(label), text, EditorStyles.textField);

        public static string DelayedTextField(Rect position, string label, string text, GUIStyle style) => DelayedTextField(position, GUIContent.Of(label), text, style);

        public static string DelayedTextField(Rect position, GUIContent label, string text) => DelayedTextField(position, label, text, EditorStyles.textField);

        /// <summary>
        /// Gives the edited text at once, exactly as TextField does, unlike Unity, which returns a
        /// new value only when editing ends with Enter or loss of focus.
        /// </summary>
        public static string DelayedTextField(Rect position, GUIContent label, string text, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Text(Imgui.FieldLabel(label?.Label), text, "TextField", position);
        }

        public static string TextArea(Rect position, string text) => TextArea(position, text, EditorStyles.textArea);

        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Text(Imgui.FieldLabel(null), text, "TextArea", position);
        }

        public static int IntField(Rect position, int value) => IntField(position, GUIContent.none, value, EditorStyles.numberField);

        public static int IntField(Rect position, int value, GUIStyle style) => IntField(position, GUIContent.none, value, style);

        public static int IntField(Rect position, string label, int value) => IntField(position, GUIContent.Of(label), value, EditorStyles.numberField);

        public static int IntField(Rect position, GUIContent label, int value) => IntField(position, label, value, EditorStyles.numberField);

        public static int IntField(Rect position, GUIContent label, int value, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Int(Imgui.FieldLabel(label?.Label), value, "IntField", position);
        }

        public static long LongField(Rect position, long value) => LongField(position, GUIContent.none, value);

        public static long LongField(Rect position, GUIContent label, long value)
        {
            Imgui.LastRect = position;
            return Imgui.Long(Imgui.FieldLabel(label?.Label), value, "LongField", position);
        }

        public static float FloatField(Rect position, float value) => FloatField(position, GUIContent.none, value, EditorStyles.numberField);

        public static float FloatField(Rect position, float value, GUIStyle style) => FloatField(position, GUIContent.none, value, style);

        public static float FloatField(Rect position, string label, float value) => FloatField(position, GUIContent.Of(label), value, EditorStyles.numberField);

        public static float FloatField(Rect position, GUIContent label, float value) => FloatField(position, label, value, EditorStyles.numberField);

        public static float FloatField(Rect position, GUIContent label, float value, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Float(Imgui.FieldLabel(label?.Label), value, "FloatField", position);
        }

        public static double DoubleField(Rect position, double value) => DoubleField(position, GUIContent.none, value);

        public static double DoubleField(Rect position, GUIContent label, double value)
        {
            Imgui.LastRect = position;
            return Imgui.Double(Imgui.FieldLabel(label?.Label), value, "DoubleField", position);
        }

        //================================= popups
        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions) => Popup(position, "", selectedIndex, displayedOptions, EditorStyles.popup);

        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions, GUIStyle style) => Popup(position, "", selectedIndex, displayedOptions, style);

        public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions) => Popup(position, label, selectedIndex, displayedOptions, EditorStyles.popup);

        public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Popup(Imgui.FieldLabel(label), selectedIndex, displayedOptions, "Popup", position);
        }

        public static int Popup(Rect position, int selectedIndex, GUIContent[] displayedOptions) => Popup(position, GUIContent.none, selectedIndex, displayedOptions, EditorStyles.popup);

        public static int Popup(Rect position, GUIContent label, int selectedIndex, GUIContent[] displayedOptions) => Popup(position, label, selectedIndex, displayedOptions, EditorStyles.popup);

        public static int Popup(Rect position, GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Popup(Imgui.FieldLabel(label?.Label), selectedIndex, EditorGUILayout.Texts(displayedOptions), "Popup", position);
        }

        public static Enum EnumPopup(Rect position, Enum selected) => EnumPopup(position, GUIContent.none, selected, EditorStyles.popup);

        public static Enum EnumPopup(Rect position, Enum selected, GUIStyle style) => EnumPopup(position, GUIContent.none, selected, style);

        public static Enum EnumPopup(Rect position, string label, Enum selected) => EnumPopup(position, GUIContent.Of(label), selected, EditorStyles.popup);

        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected) => EnumPopup(position, label, selected, EditorStyles.popup);

        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.EnumValue(Imgui.FieldLabel(label?.Label), selected, "EnumPopup", position);
        }

        //================================= objects, colors, curves
        public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) => ObjectField(position, GUIContent.none, obj, objType, allowSceneObjects);

        public static Object ObjectField(Rect position, string label, Object obj, Type objType, bool allowSceneObjects) => ObjectField(position, GUIContent.Of(label), obj, objType, allowSceneObjects);

        public static Object ObjectField(Rect position, GUIContent label, Object obj, Type objType, bool allowSceneObjects)
        {
            Imgui.LastRect = position;
            return EditorGUIHelper.ObjectValue(Imgui.FieldLabel(label?.Label), obj, objType, allowSceneObjects, position);
        }

        public static Color ColorField(Rect position, Color value) => ColorField(position, GUIContent.none, value);

        public static Color ColorField(Rect position, string label, Color value) => ColorField(position, GUIContent.Of(label), value);

        public static Color ColorField(Rect position, GUIContent label, Color value)
        {
            Imgui.LastRect = position;
            return EditorGUIHelper.ColorValue(Imgui.FieldLabel(label?.Label), value, position);
        }

        /// <summary>
        /// Records the field but never edits it, always returning the curve passed in; Unity lets
        /// the user change it in a curve editor.
        /// </summary>
        public static AnimationCurve CurveField(Rect position, AnimationCurve value)
        {
            Imgui.LastRect = position;
            Imgui.Record("CurveField", Imgui.FieldLabel(null), value == null ? "None" : "curve", position);
            return value;
        }

        /// <summary>
        /// Likewise gives back the gradient unchanged, where Unity opens a gradient editor.
        /// </summary>
        public static Gradient GradientField(Rect position, Gradient gradient)
        {
            Imgui.LastRect = position;
            Imgui.Record("GradientField", Imgui.FieldLabel(null), gradient == null ? "None" : "gradient", position);
            return gradient;
        }
    }
}
