/*
 * Input port on a table node for a relation field pointing at that table, labelled with the
 * field's full name, or empty when that is null.
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramPortRelationIn : BGDiagramPortA
    {
        public BGDiagramPortRelationIn(BGId metaId, BGAbstractRelationI relation) :
            base(true, false, ((BGField) relation).ValueType)
        {
            var field = (BGField) relation;

            portName = field.FullName ?? "";
            name = GetPortName(metaId, field);
        }

        /// <summary>
        /// The name joins field id and target meta id, so a many-tables relation has a distinct
        /// in-port on each target.
        /// </summary>
        public static string GetPortName(BGId targetMetaId, BGField field) => field.Id + $"{targetMetaId}";
    }
}
