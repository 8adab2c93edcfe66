// Stands in for the engine's IMGUI core: layout of rects, recording controls into the host frame, answering queued steps.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace UnityStub
{
    internal static class Imgui
    {
        internal const float LineHeight = 18f;
        internal const float Spacing = 2f;

        private class Group
        {
            public bool Horizontal;
            public float X;
            public float Y;
            public float Width;
            public float Cursor;
            public float Extent;
            public float? FixedWidth;
            public float? FixedHeight;
        }

        private static readonly Stack<Group> groups = new Stack<Group>();

        /// <summary>the area of the window being drawn (screen position and size)</summary>
        internal static Rect WindowRect = new Rect(0, 0, 1000, 700);

        internal static Rect LastRect;

        /// <summary>text of the label drawn just before: an unlabeled field is named by it</summary>
        private static string prefixLabel;

        /// <summary>the layout group the prefix label was drawn in: only a field of the same group is named by it</summary>
        private static Group prefixGroup;

        /// <summary>rects of the controls drawn in this pass by their label (first wins), for mouse clicks on plain labels/rows</summary>
        internal static readonly Dictionary<string, Rect> LabelRects = new Dictionary<string, Rect>();

        /// <summary>rect of the control a pending `key`/`drag` step points at, found in this pass (null: not drawn)</summary>
        internal static Rect? PointRect;

        /// <summary>labels of disabled controls that a pending click or set named</summary>
        internal static readonly List<string> DisabledHits = new List<string>();

        /// <summary>starts one pass over a window: resets layout and label bookkeeping</summary>
        internal static void BeginPass(Rect window)
        {
            WindowRect = window;
            groups.Clear();
            groups.Push(new Group {X = 0, Y = 0, Width = window.width});
            LastRect = new Rect(0, 0, 0, 0);
            prefixLabel = null;
            prefixGroup = null;
            LabelRects.Clear();
            PointRect = null;
            GUI.changed = false;
            GUI.enabled = true;
            GUI.color = Color.white;
            EditorGUIHelper.ResetPass();
            GUIUtility.ResetControlIds();
            HostState.ResetDepth();
        }

        //================================= layout
        internal static Rect Next(float width, float height, GUIStyle style, GUILayoutOption[] options)
        {
            // Unity's GUILayout measures every control in a Layout event and places it in a later
            // event; here each rect is placed at once from the current group's cursor, so nothing
            // drawn later can change it.
            var group = groups.Count > 0 ? groups.Peek() : new Group {Width = WindowRect.width};
            float? fixedW = null, fixedH = null, minW = null, minH = null, maxW = null, maxH = null;
            // The style's stretchWidth is not read: a control expands in a vertical group and not
            // in a row unless a stretchWidth option says otherwise, while Unity goes by the style.
            // An expanding control in a row takes all the width left, so group width 400, cursor
            // 150 and measured width 80 give 250, and a later expanding one gets only its measured
            // width; Unity shares spare width among all stretching controls.
            var expandWidth = !group.Horizontal;
            if (style != null)
            {
                if (style.fixedWidth > 0) fixedW = style.fixedWidth;
                if (style.fixedHeight > 0) fixedH = style.fixedHeight;
            }

            if (options != null)
            {
                foreach (var option in options)
                {
                    if (option == null) continue;
                    // A stretchHeight option matches no case and is dropped, while
                    // GUILayout.ExpandHeight makes Unity grow the control; height here is only the
                    // fixed or measured value, clamped by min and max.
                    switch (option.type)
                    {
                        case GUILayoutOption.Type.fixedWidth:
                            fixedW = option.value;
                            break;
                        case GUILayoutOption.Type.fixedHeight:
                            fixedH = option.value;
                            break;
                        case GUILayoutOption.Type.minWidth:
                            minW = option.value;
                            break;
                        case GUILayoutOption.Type.maxWidth:
                            maxW = option.value;
                            break;
                        case GUILayoutOption.Type.minHeight:
                            minH = option.value;
                            break;
                        case GUILayoutOption.Type.maxHeight:
                            maxH = option.value;
                            break;
                        case GUILayoutOption.Type.stretchWidth:
                            expandWidth = option.value > 0;
                            break;
                    }
                }
            }

            // expanding in a row: what is left of the row's width
            var w = fixedW ?? (expandWidth ? (group.Horizontal ? Math.Max(group.Width - group.Cursor, width) : group.Width) : Math.Max(width, 0));
            var h = fixedH ?? Math.Max(height, 0);
            if (minW.HasValue) w = Math.Max(w, minW.Value);
            if (maxW.HasValue) w = Math.Min(w, maxW.Value);
            if (minH.HasValue) h = Math.Max(h, minH.Value);
            if (maxH.HasValue) h = Math.Min(h, maxH.Value);
            return Place(group, w, h);
        }

        private static Rect Place(Group group, float w, float h)
        {
            Rect rect;
            if (group.Horizontal)
            {
                rect = new Rect(group.X + group.Cursor, group.Y, w, h);
                group.Cursor += w + Spacing;
                group.Extent = Math.Max(group.Extent, h);
            }
            else
            {
                rect = new Rect(group.X, group.Y + group.Cursor, w, h);
                group.Cursor += h + Spacing;
                group.Extent = Math.Max(group.Extent, w);
            }

            LastRect = rect;
            return rect;
        }

        /// <summary>a control's rect from its content and style</summary>
        internal static Rect Next(GUIContent content, GUIStyle style, GUILayoutOption[] options, float minHeight = LineHeight)
        {
            var size = (style ?? GUIStyle.none).CalcSize(content ?? GUIContent.none);
            // Unity sizes a control from its style alone; this stub floors every measured control
            // at 20 wide and at minHeight (18 unless given) tall.
            return Next(Math.Max(size.x, 20), Math.Max(size.y, minHeight), style, options);
        }

        internal static void Space(float pixels)
        {
            if (groups.Count == 0) return;
            var group = groups.Peek();
            group.Cursor += pixels;
        }

        internal static Rect BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            var parent = groups.Count > 0 ? groups.Peek() : new Group {Width = WindowRect.width};
            var group = new Group {Horizontal = horizontal};
            if (parent.Horizontal)
            {
                group.X = parent.X + parent.Cursor;
                group.Y = parent.Y;
            }
            else
            {
                group.X = parent.X;
                group.Y = parent.Y + parent.Cursor;
            }

            group.Width = parent.Horizontal ? Math.Max(100, parent.Width - parent.Cursor) : parent.Width;
            if (options != null)
            {
                foreach (var option in options)
                {
                    if (option == null) continue;
                    if (option.type == GUILayoutOption.Type.fixedWidth)
                    {
                        group.FixedWidth = option.value;
                        group.Width = option.value;
                    }
                    else if (option.type == GUILayoutOption.Type.fixedHeight) group.FixedHeight = option.value;
                }
            }

            if (style != null && style.padding != null)
            {
                // Only the style's left and top padding shift the group's origin; right and bottom
                // padding and the margins do not enlarge it as they would in Unity.
                group.X += style.padding.left;
                group.Y += style.padding.top;
            }

            groups.Push(group);
            HostState.BeginGroup();
            return new Rect(group.X, group.Y, group.Width, group.FixedHeight ?? LineHeight);
        }

        internal static void EndGroup()
        {
            HostState.EndGroup();
            if (groups.Count <= 1) return;
            var group = groups.Pop();
            float w, h;
            if (group.Horizontal)
            {
                w = group.FixedWidth ?? Math.Max(group.Cursor - Spacing, 0);
                h = group.FixedHeight ?? group.Extent;
            }
            else
            {
                w = group.FixedWidth ?? Math.Max(group.Extent, group.Width);
                h = group.FixedHeight ?? Math.Max(group.Cursor - Spacing, 0);
            }

            var parent = groups.Peek();
            var rect = new Rect(group.X, group.Y, w, h);
            if (parent.Horizontal)
            {
                parent.Cursor = group.X - parent.X + w + Spacing;
                parent.Extent = Math.Max(parent.Extent, h);
            }
            else
            {
                parent.Cursor = group.Y - parent.Y + h + Spacing;
                parent.Extent = Math.Max(parent.Extent, w);
            }

            LastRect = rect;
        }

        /// <summary>an area with its own rect (GUILayout.BeginArea): a vertical group placed at the rect</summary>
        internal static void BeginArea(Rect rect)
        {
            // Rects inside keep window coordinates offset by the area's position, whereas Unity's
            // BeginArea makes the area's top-left the origin for the controls inside and clips
            // them to it.
            groups.Push(new Group {X = rect.x, Y = rect.y, Width = rect.width, FixedWidth = rect.width, FixedHeight = rect.height});
            HostState.BeginGroup();
        }

        internal static void EndArea()
        {
            HostState.EndGroup();
            if (groups.Count <= 1) return;
            groups.Pop();
        }

        //================================= recording
        internal static void Record(string kind, string label, string value, Rect rect)
        {
            if (HostState.IsPointed(label)) PointRect = rect;
            HostState.Record(kind, label, GUI.enabled ? value : (value ?? "") + " (disabled)");
        }

        /// <summary>a label-like control: its text names the unlabeled field after it, and a click on it is a mouse click on its rect (rows)</summary>
        internal static void RecordLabel(string kind, string text, string value, Rect rect)
        {
            Record(kind, text, value, rect);
            prefixLabel = text;
            prefixGroup = groups.Count > 0 ? groups.Peek() : null;
            ClickTarget(text, rect);
        }

        /// <summary>a `click` on this text that no button takes goes to this rect as a mouse click</summary>
        internal static void ClickTarget(string text, Rect rect)
        {
            if (string.IsNullOrEmpty(text) || !GUI.enabled) return;
            var key = text.Trim();
            if (!LabelRects.ContainsKey(key)) LabelRects[key] = rect;
            // `click <label> #n` on a plain label/row: the n-th control with that text, buttons before it counted
            if (HostState.IsNthClickTarget(key)) LabelRects[HostState.PendingClick] = rect;
        }

        /// <summary>the label a field is named by: its own, or the label drawn just before it; consumes the prefix</summary>
        internal static string FieldLabel(string own)
        {
            var sameGroup = prefixGroup == (groups.Count > 0 ? groups.Peek() : null);
            var result = string.IsNullOrEmpty(own) ? (sameGroup ? prefixLabel : null) ?? "" : own;
            prefixLabel = null;
            prefixGroup = null;
            return result;
        }

        /// <summary>a button's label: its text or tooltip; an icon-only button without either is named by its image (the content's, else its style's background), as a person tells it by its icon</summary>
        internal static string ButtonLabel(GUIContent content, GUIStyle style)
        {
            var label = content?.Label ?? "";
            if (label.Length > 0) return label;
            var image = content?.image?.name;
            return string.IsNullOrEmpty(image) ? style?.normal?.background?.name ?? "" : image;
        }

        /// <summary>a clickable control (button, toggle, foldout, tab) reports the pending click</summary>
        internal static bool Click(string label)
        {
            if (HostState.PendingClick == null || label == null) return false;
            if (!GUI.enabled)
            {
                if (string.Equals(HostState.PendingClick, label.Trim(), StringComparison.Ordinal)) DisabledHits.Add(label.Trim());
                return false;
            }

            if (!HostState.TakeClick(label)) return false;
            GUI.changed = true;
            return true;
        }

        /// <summary>a field takes the pending set value</summary>
        internal static bool Set(string label, out string value)
        {
            value = null;
            if (HostState.PendingSetLabel == null || label == null) return false;
            if (!GUI.enabled)
            {
                if (string.Equals(HostState.PendingSetLabel, label.Trim(), StringComparison.Ordinal)) DisabledHits.Add(label.Trim());
                return false;
            }

            if (!HostState.TakeSet(label, out value)) return false;
            GUI.changed = true;
            return true;
        }

        //================================= values
        internal static string Text(string label, string value, string kind, Rect rect)
        {
            if (Set(label, out var v)) value = v;
            Record(kind, label, value, rect);
            return value;
        }

        internal static bool Toggle(string label, bool value, string kind, Rect rect)
        {
            if (Click(label)) value = !value;
            else if (Set(label, out var v)) value = ParseBool(v, label);
            Record(kind, label, value ? "true" : "false", rect);
            return value;
        }

        internal static int Int(string label, int value, string kind, Rect rect)
        {
            if (Set(label, out var v))
            {
                if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed)) value = parsed;
                else HostState.Fail("field '" + label + "': '" + v + "' is not an integer");
            }

            Record(kind, label, value.ToString(CultureInfo.InvariantCulture), rect);
            return value;
        }

        internal static long Long(string label, long value, string kind, Rect rect)
        {
            if (Set(label, out var v))
            {
                if (long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed)) value = parsed;
                else HostState.Fail("field '" + label + "': '" + v + "' is not an integer");
            }

            Record(kind, label, value.ToString(CultureInfo.InvariantCulture), rect);
            return value;
        }

        internal static float Float(string label, float value, string kind, Rect rect)
        {
            if (Set(label, out var v))
            {
                if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)) value = parsed;
                else HostState.Fail("field '" + label + "': '" + v + "' is not a number");
            }

            Record(kind, label, value.ToString("R", CultureInfo.InvariantCulture), rect);
            return value;
        }

        internal static double Double(string label, double value, string kind, Rect rect)
        {
            if (Set(label, out var v))
            {
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)) value = parsed;
                else HostState.Fail("field '" + label + "': '" + v + "' is not a number");
            }

            Record(kind, label, value.ToString("R", CultureInfo.InvariantCulture), rect);
            return value;
        }

        /// <summary>a popup: value is the option text (or its index when no option has that text)</summary>
        internal static int Popup(string label, int selected, string[] options, string kind, Rect rect)
        {
            options ??= new string[0];
            if (Set(label, out var v))
            {
                var index = Array.FindIndex(options, o => string.Equals(Clean(o), v, StringComparison.Ordinal));
                if (index < 0) index = Array.FindIndex(options, o => string.Equals(Clean(o), v, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(v, out var asIndex) && asIndex >= 0 && asIndex < options.Length) index = asIndex;
                if (index >= 0) selected = index;
                else HostState.Fail("popup '" + label + "' has no option '" + v + "' (options: " + string.Join(", ", options) + ")");
            }

            Record(kind, label, selected >= 0 && selected < options.Length ? Clean(options[selected]) : "", rect);
            return selected;
        }

        internal static Enum EnumValue(string label, Enum value, string kind, Rect rect)
        {
            if (value == null)
            {
                Record(kind, label, "", rect);
                return null;
            }

            var type = value.GetType();
            if (Set(label, out var v))
            {
                if (Enum.TryParse(type, v, true, out var parsed)) value = (Enum) parsed;
                else HostState.Fail("enum popup '" + label + "' has no option '" + v + "' (options: " + string.Join(", ", Enum.GetNames(type)) + ")");
            }

            Record(kind, label, value.ToString(), rect);
            return value;
        }

        /// <summary>menu paths use '/' for sub menus; a popup shows the last part</summary>
        internal static string Clean(string option) => option ?? "";

        internal static bool ParseBool(string value, string label)
        {
            if (bool.TryParse(value, out var b)) return b;
            if (value == "1" || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase)) return true;
            if (value == "0" || string.Equals(value, "off", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "no", StringComparison.OrdinalIgnoreCase)) return false;
            HostState.Fail("toggle '" + label + "': '" + value + "' is not true/false");
            return false;
        }

        internal static string F(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        internal static float[] ParseFloats(string label, string value, int count)
        {
            var parts = (value ?? "").Trim('(', ')', ' ').Split(new[] {',', ';', ' '}, StringSplitOptions.RemoveEmptyEntries);
            var result = new float[count];
            if (parts.Length != count)
            {
                HostState.Fail("field '" + label + "': '" + value + "' needs " + count + " numbers separated by commas");
                return null;
            }

            for (var i = 0; i < count; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]))
                {
                    HostState.Fail("field '" + label + "': '" + parts[i] + "' is not a number");
                    return null;
                }
            }

            return result;
        }
    }
}
