/*
 * The single multi-capacity output port of a view node, carrying one edge per included table.
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramPortViewOut : BGDiagramPortA
    {
        public BGDiagramPortViewOut(BGMetaView view) : base(false, true, typeof(object))
        {
            portName = "includes";
            name = GetPortName(view);
        }

        /// <summary>
        /// The "out_" prefix plus the view id gives the name ConnectView looks up.
        /// </summary>
        public static string GetPortName(BGMetaView view) => "out_" + view.Id;
    }
}
