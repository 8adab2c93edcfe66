/*
 * Sets up the wizard's table of found fields. The constructor stores the table and the field list,
 * sets the starting column widths, points the row provider at Nodes and adds each column that
 * Columns yields.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGFieldsExtractionWizard
    {
        /// <summary>
        /// The table's rows are the wizard's own list of found fields, and its columns are the ones
        /// Columns describes.
        /// </summary>
        private partial class FieldsTable
        {
            public FieldsTable(BGMetaEntity meta, List<FieldInformation> fields) : base("Fields", null)
            {
                this.meta = meta;
                this.fields = fields;
                nameWidth = 200;
                typeWidth = 200;
                settingsWidth = 60;
                errorWidth = 200;
                // Rows come from Nodes through a delegate rather than from a copy taken here.
                Provider = () => Nodes;
                foreach (var column in Columns) Add(column);
            }

            /// <summary>
            /// With a null tooltip the column gets no tooltip delegate; otherwise the delegate
            /// returns the fixed text.
            /// </summary>
            private Column Column(string name, Func<float> getWidth, Action<float> setWidth, Action<FieldInformation, BGFieldViewContext> gui, string tooltip = null)
            {
                return new Column(name) {GetWidth = getWidth, SetWidth = setWidth, Gui = gui, Tooltip = tooltip == null ? (Func<string>) null : () => tooltip};
            }
        }
    }
}
