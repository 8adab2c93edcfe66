using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Cell values of a spreadsheet (Excel workbook or Google spreadsheet) as text: sheets of rows of cells.
    /// The first row of a table's sheet holds the column names.
    /// </summary>
    public class BGSyncBook
    {
        /// <summary>
        /// One sheet: rows of cells (rows may be of different length)
        /// </summary>
        public class Sheet
        {
            public readonly string Name;
            public readonly List<List<string>> Rows = new List<List<string>>();

            /// <summary>
            /// Set when the sync changed the sheet (it needs to be written back)
            /// </summary>
            public bool Changed;

            public Sheet(string name)
            {
                Name = name;
            }

            public string Get(int row, int column)
            {
                if (row < 0 || row >= Rows.Count) return null;
                var cells = Rows[row];
                return column < 0 || column >= cells.Count ? null : cells[column];
            }

            public void Set(int row, int column, string value)
            {
                while (Rows.Count <= row) Rows.Add(new List<string>());
                var cells = Rows[row];
                while (cells.Count <= column) cells.Add(null);
                if (string.Equals(cells[column] ?? "", value ?? "")) return;
                cells[column] = value;
                Changed = true;
            }

            public List<string> Header => Rows.Count == 0 ? new List<string>() : Rows[0];

            public bool IsRowEmpty(int row)
            {
                if (row >= Rows.Count) return true;
                foreach (var cell in Rows[row])
                    if (!string.IsNullOrEmpty(cell))
                        return false;
                return true;
            }
        }

        public readonly List<Sheet> Sheets = new List<Sheet>();

        public Sheet Get(string name) => Sheets.Find(sheet => string.Equals(sheet.Name, name, StringComparison.Ordinal));

        public Sheet Add(string name)
        {
            var sheet = new Sheet(name);
            Sheets.Add(sheet);
            return sheet;
        }

        public bool Changed => Sheets.Exists(sheet => sheet.Changed);
    }
}
