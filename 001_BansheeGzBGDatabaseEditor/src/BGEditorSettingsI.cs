/*
 * Declares the window size properties and active meta list view that editor settings expose.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public partial interface BGEditorSettingsI
    {

        float SRWidthProp { get; set; }
        float SRHeightProp { get; set; }

        float MRWidthProp { get; set; }
        float MRHeightProp { get; set; }

        BGMetaListViewModel MetaListViewModelActiveModel { get; }
    }
}
