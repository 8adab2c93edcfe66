/*
 * Returns a nullable color for an entity cell renderer context.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public interface BGCellColorProvider
    {
        Color? GetColor(BGEntityCellRendererContext context);
    }
}
