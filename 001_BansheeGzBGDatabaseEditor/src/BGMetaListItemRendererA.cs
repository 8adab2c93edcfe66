using BansheeGz.BGDatabase;
using UnityEngine;
using UnityEngine.Serialization;

namespace BansheeGz.BGDatabase.Editor
{
    /// <inheritdoc />
    public abstract class BGMetaListItemRendererA : BGMetaListItemRendererI
    {
        /// <summary>
        /// Render meta list item
        /// </summary>
        public abstract void RenderItem(BGMetaListItemRendererContext context);
    }
}
