/*
 * Supplies the editor view for the multithreading addon as a new BGPaneMT.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerMT : BGAddonManagerA
    {
        public override BGView GetView()
        {
            return new BGPaneMT();
        }
    }
}
