/*
 * Output port for one relation field, labelled with the field name and its class's attribute name
 * in brackets, as in "name [type]".
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramPortRelationOut : BGDiagramPortA
    {
        public BGDiagramPortRelationOut(BGAbstractRelationI relation) : base(false, false, ((BGField) relation).ValueType)
        {
            var field = (BGField) relation;

            portName = field.Name + " [" + BGAttribute.GetName(field.GetType()) + "]";
            name = GetPortName(field);
        }

        /// <summary>
        /// The field id alone is enough because each relation field has exactly one out-port, on
        /// its own node.
        /// </summary>
        public static string GetPortName(BGField field) => field.Id.ToString();
    }
}
