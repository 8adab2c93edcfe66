using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Template binder model: a text with placeholders {Table.field.row} (names of the default database's table,
    /// field and row; the row name is everything after the second dot) is filled with the cells' values
    /// and written to a string target. "{{" and "}}" stand for the braces themselves.
    /// </summary>
    [Serializable]
    public class BGDBTemplate : BGDBA
    {
        [SerializeField] private string template;

        public string Template
        {
            get => template;
            set => template = value;
        }

        protected override Type ValueType => typeof(string);

        public override object ValueToBind => Fill(template, null);

        public override string Error
        {
            get
            {
                string error = null;
                Fill(template, e => error = error ?? e);
                return error ?? base.Error;
            }
        }

        protected override void ForEachSourceField(Action<BGField> action)
        {
            var fields = new List<BGField>();
            ForEachPlaceholder(template, (placeholder, _) =>
            {
                var field = Resolve(placeholder, out BGEntity _, out string _);
                if (field != null && !fields.Contains(field)) fields.Add(field);
            });
            fields.ForEach(action);
        }

        /// <summary>
        /// The text with the placeholders replaced by the values (a placeholder that can not be resolved is
        /// reported to onError and left as it is)
        /// </summary>
        public static string Fill(string template, Action<string> onError)
        {
            if (string.IsNullOrEmpty(template)) return template;
            var builder = new StringBuilder();
            ForEachPlaceholder(template, (placeholder, text) =>
            {
                if (placeholder == null)
                {
                    builder.Append(text);
                    return;
                }

                var field = Resolve(placeholder, out var entity, out var error);
                if (error != null)
                {
                    onError?.Invoke(error);
                    builder.Append('{').Append(placeholder).Append('}');
                    return;
                }

                builder.Append(field.GetValue(entity.Index));
            }, onError);
            return builder.ToString();
        }

        /// <summary>
        /// Splits the template into text (placeholder = null) and placeholders (text = null)
        /// </summary>
        private static void ForEachPlaceholder(string template, Action<string, string> action, Action<string> onError = null)
        {
            if (string.IsNullOrEmpty(template)) return;
            var text = new StringBuilder();
            var i = 0;
            while (i < template.Length)
            {
                var c = template[i];
                if ((c == '{' || c == '}') && i + 1 < template.Length && template[i + 1] == c)
                {
                    text.Append(c);
                    i += 2;
                    continue;
                }

                if (c == '{')
                {
                    var end = template.IndexOf('}', i + 1);
                    if (end == -1)
                    {
                        onError?.Invoke("Template: '{' at position " + i + " is not closed");
                        text.Append(template, i, template.Length - i);
                        break;
                    }

                    if (text.Length > 0) action(null, text.ToString());
                    text.Clear();
                    action(template.Substring(i + 1, end - i - 1), null);
                    i = end + 1;
                    continue;
                }

                text.Append(c);
                i++;
            }

            if (text.Length > 0) action(null, text.ToString());
        }

        /// <summary>
        /// The field and row named by a placeholder Table.field.row (error text if not found)
        /// </summary>
        private static BGField Resolve(string placeholder, out BGEntity entity, out string error)
        {
            entity = null;
            error = null;
            var parts = placeholder.Split(new[] {'.'}, 3);
            if (parts.Length != 3)
            {
                error = BGUtil.Format("Template: placeholder {$} should be {Table.field.row}", placeholder);
                return null;
            }

            var meta = BGRepo.I.GetMeta(parts[0]);
            if (meta == null)
            {
                error = BGUtil.Format("Template: meta $ is not found", parts[0]);
                return null;
            }

            var field = meta.GetField(parts[1], false);
            if (field == null)
            {
                error = BGUtil.Format("Template: field $ is not found in meta $", parts[1], meta.Name);
                return null;
            }

            entity = meta.GetEntity(parts[2]);
            if (entity == null)
            {
                error = BGUtil.Format("Template: entity $ is not found in meta $", parts[2], meta.Name);
                return null;
            }

            return field;
        }
    }
}
