using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Validation errors of one object (database, table, row, field or scene)
    /// </summary>
    public class BGValidationLog
    {
        private readonly List<string> errors = new List<string>();

        public bool HasError => errors.Count > 0;

        public int Count => errors.Count;

        public List<string> Errors => new List<string>(errors);

        /// <summary>
        /// Adds an error ($ placeholders as in BGUtil.Format)
        /// </summary>
        public void Add(string error, params object[] parameters) => errors.Add(BGUtil.Format(error, parameters));

        public void Clear() => errors.Clear();

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var error in errors) builder.AppendLine(error);
            return builder.ToString();
        }

        /// <summary>
        /// At most maxErrors lines, then a line counting the rest.
        /// </summary>
        public string ToString(int maxErrors)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < errors.Count && i < maxErrors; i++) builder.AppendLine(errors[i]);
            if (errors.Count > maxErrors) builder.AppendLine("... (" + (errors.Count - maxErrors) + " more)");
            return builder.ToString();
        }
    }
}
