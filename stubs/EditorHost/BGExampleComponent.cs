// Stand-in for a game's own script (the caller's part): a component with one field of each database reference type, so the host's `inspect BGExampleComponent` shows the four property drawers.
using System.Text;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace EditorHost
{
    /// <summary>
    /// Example component: a table, a row, rows and a field of the default database, chosen in the inspector,
    /// and a text for a data binder to fill.
    /// </summary>
    public class BGExampleComponent : MonoBehaviour
    {
        public BGMetaReference table = new BGMetaReference();
        public BGEntityReference row = new BGEntityReference();
        public BGEntityListReference rows = new BGEntityListReference();
        public BGFieldReference field = new BGFieldReference();

        /// <summary>a plain text a data binder can fill from a cell</summary>
        public string caption;

        /// <summary>
        /// What the references point to, one a line
        /// </summary>
        public string Describe()
        {
            var builder = new StringBuilder();
            builder.AppendLine("table: " + (table.Meta == null ? "[None]" : table.Meta.Name));
            builder.AppendLine("row: " + (row.Entity == null ? "[None]" : row.Entity.FullName));
            builder.AppendLine("rows: " + rows.Entities.Count);
            builder.AppendLine("field: " + (field.Field == null ? "[None]" : field.Field.FullName));
            builder.AppendLine("caption: " + caption);
            return builder.ToString();
        }

        private void Start() => Debug.Log(Describe());
    }
}
