/*
 * Accumulates generated source text line by line, prefixing each formatted line with one tab per
 * indent level and filling $ placeholders from the arguments in order. Braces returns a helper
 * that writes an opening brace and indents, then on dispose outdents and writes the closing brace,
 * so using blocks keep braces balanced.
 */
using System;
using System.Text;

namespace BansheeGz.BGDatabase.Editor {
    public class BGCodeGenBuilder : BGCodeGenBuilder.BuilderI {
        public struct BracesHelper : IDisposable {
            private readonly BuilderI codeGen;

            public BracesHelper(BuilderI codeGen) {
                this.codeGen = codeGen;
                // The brace is written before the indent grows, so it lines up with the statement
                // it follows.
                codeGen.AppendLine("{");
                codeGen.Indent++;
            }

            public void Dispose() {
                codeGen.Indent--;
                codeGen.AppendLine("}");
            }
        }

        private int linesCount;

        public int Indent { get; set; }
        public IDisposable Braces => new BracesHelper(this);

        protected readonly StringBuilder stringBuilder;
        public string Content => stringBuilder.ToString();
        public int LinesCount => linesCount;

        public BGCodeGenBuilder() {
            stringBuilder = new StringBuilder();
        }


        public void AppendLine(string line, params object[] args) {
            linesCount++;
            if (Indent > 0) stringBuilder.Append('\t', Indent);
            // Without arguments the line is written as is and $ stays literal; with arguments
            // every $ is a placeholder and cannot be escaped.
            if (args == null || args.Length == 0) {
                stringBuilder.AppendLine(line);
                return;
            }
            
            try {
                var length = args.Length;
                // "return $;" with _out splits into "return " and ";" and yields return _out;.
                // More $ than arguments throws, and extra arguments are ignored.
                var split = line.Split('$');
                if (split.Length > length + 1) throw new BGException("Incorrect usage of Format() method: number of tokens greater than number of arguments+1: $>$",split.Length, length + 1);

                stringBuilder.Append(split[0]);
                for (var i = 1; i < split.Length; i++) {
                    stringBuilder.Append(args[i - 1]).Append(split[i]);
                }

                stringBuilder.AppendLine();
            } catch (Exception e) {
                throw new Exception("Can not format a message: " + e.Message, e);
            }
        }

        public void AppendLine() {
            linesCount++;
            stringBuilder.AppendLine();
        }

        public void Clear() {
            stringBuilder?.Clear();
            linesCount = 0;
            Indent = 0;
        }

        public bool Has(string value) => value == null ? false : Content?.Contains(value) == true;

        public interface BuilderI {
            int LinesCount { get; }
            void AppendLine(string line, params object[] args);
            void AppendLine();
            IDisposable Braces { get; }
            int Indent { get; set; }
            string Content { get; }
            void Clear();
        }
    }
}
