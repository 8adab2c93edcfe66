/*
 * Lists the repository's metas sorted by name for entity coloring. On repaint it marks each meta
 * that has an entity coloring setting (other than NoColor) with a translucent grey square holding
 * a question mark, drawn at the right end of its row.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEntityMetaList : BGListView<BGMetaEntity>
    {
        /// <summary>
        /// Passed by ref to Texture1X1 in ItemUi, so the grey texture it holds persists between
        /// rows and repaints.
        /// </summary>
        private Texture2D greyTexture;

        /// <summary>
        /// Buffer reused by the provider, which refills and returns this same list instance on each
        /// call.
        /// </summary>
        private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();

        public BGColoringEntityMetaList() : base("Metas")
        {
            Provider = () =>
            {
                BGRepo.I.FindMetas(metas);
                // Ordinal comparison orders by character code, so "Zeta" sorts before "alpha".
                metas.Sort((m1, m2) => string.Compare(m1.Name, m2.Name, System.StringComparison.Ordinal));
                return metas;
            };
        }

        protected override void ItemUi(BGMetaEntity meta, GUIStyle guiStyle, bool isCurrent)
        {
            base.ItemUi(meta, guiStyle, isCurrent);

            // The overlay is drawn only during the repaint event; layout and input passes skip it.
            if (BGEditorUtility.EventIsRepaint == false) return;

            BGColoringModelEntity setting = BGColoringSettings.Model.GetEntitySetting(meta.Id);
            if (setting == null || setting.Mode == BGColoringModelEntity.BGColoringModeEnum.NoColor)
                return;

            Texture2D textureTmp = BGEditorUtility.Texture1X1(ref greyTexture, () => new Color(0, 0, 0, .2f));
            BGColoringFieldTree.DrawSquareOverlay(textureTmp, " ?");
        }
    }
}
