using System;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Collects a text log (lines indented by Indent, $ placeholders as in BGUtil.Format) and counts warnings.
    /// </summary>
    public class BGLogger
    {
        private readonly bool on;
        private readonly StringBuilder builder = new StringBuilder();

        /// <summary>
        /// Indent level of the following lines (2 spaces a level)
        /// </summary>
        public int Indent { get; set; }

        /// <summary>
        /// Number of warnings appended
        /// </summary>
        public int Warnings { get; private set; }

        /// <summary>
        /// The log text
        /// </summary>
        public string Log => builder.ToString();

        /// <param name="on">if false, nothing is collected</param>
        public BGLogger(bool on)
        {
            this.on = on;
        }

        public void AppendLine(string message, params object[] parameters)
        {
            if (!on) return;
            builder.Append(' ', Indent * 2).AppendLine(BGUtil.Format(message, parameters));
        }

        public void AppendWarning(string message, params object[] parameters)
        {
            Warnings++;
            AppendLine("WARNING! " + message, parameters);
        }

        /// <summary>
        /// Appends the other logger's text (and its warnings)
        /// </summary>
        public void Append(BGLogger other)
        {
            if (other == null) return;
            Warnings += other.Warnings;
            if (on) builder.Append(other.Log);
        }

        /// <summary>
        /// Logs the section's name, runs it with lines indented one level deeper, and logs its duration
        /// </summary>
        public void Section(string name, Action action)
        {
            AppendLine("Section: $", name);
            var started = DateTime.Now;
            Indent++;
            try
            {
                action();
            }
            finally
            {
                Indent--;
                AppendLine("Section $ finished in $ ms", name, (int) (DateTime.Now - started).TotalMilliseconds);
            }
        }

        public override string ToString() => Log;
    }
}
