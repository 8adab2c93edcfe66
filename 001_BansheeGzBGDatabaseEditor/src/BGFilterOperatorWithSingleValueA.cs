/*
 * Base for operators that take one typed-in value: Gui edits the raw string, it is stored as the
 * config verbatim and shown by ToString, and subclasses interpret it.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFilterOperatorWithSingleValueA : BGFilterOperatorA
    {
        protected string value;

        public override void Gui(BGFilterFunction filterFunction)
        {
            value = EditorGUILayout.TextField("Value", value, BGStyle.Editor_textField);
        }

        public override string ConfigToString()
        {
            return value;
        }

        public override void ConfigFromString(string config)
        {
            value = config;
        }

        public override string ToString(BGFilterFunction function)
        {
            // A null or empty value shows as "[no value]".
            return Name + " " + (string.IsNullOrEmpty(value) ? "[no value]" : value);
        }
    }
}
