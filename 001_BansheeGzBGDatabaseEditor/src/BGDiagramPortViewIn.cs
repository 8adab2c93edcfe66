/*
 * Input port on a table node for a view that includes it, labelled with the view name plus "
 * (view)".
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramPortViewIn : BGDiagramPortA
    {
        public BGDiagramPortViewIn(BGMetaView view, BGMetaEntity meta)
            : base(true, false, typeof(object))
        {
            portName = view.Name + " (view)";
            name = GetPortName(view, meta);
        }

        /// <summary>
        /// View id followed by meta id, the name ConnectView builds to find this port.
        /// </summary>
        public static string GetPortName(BGMetaView view, BGMetaEntity meta) => view.Id + meta.Id.ToString();
    }
}
