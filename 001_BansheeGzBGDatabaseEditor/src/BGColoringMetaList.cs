/*
 * Lists the repository's non-nested metas sorted by name. On repaint it draws, at the right end of
 * each row, the texture that the coloring decorator of the meta-list renderer returns for that
 * meta.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringMetaList : BGListView<BGMetaEntity>
    {
        private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();

        public BGColoringMetaList() : base("Metas")
        {
            Provider = () =>
            {
                // Nested metas are filtered out, so they do not appear in this list.
                BGRepo.I.FindMetas(metas, m => (m is BGMetaNested) == false);
                // Ordinal comparison orders by character code, so uppercase names sort before
                // lowercase ones.
                metas.Sort((m1, m2) => string.Compare(m1.Name, m2.Name, System.StringComparison.Ordinal));
                return metas;
            };
        }

        protected override void ItemUi(BGMetaEntity item, GUIStyle guiStyle, bool isCurrent)
        {
            base.ItemUi(item, guiStyle, isCurrent);

            if (BGEditorUtility.EventIsRepaint == false) return;

            // A texture is fetched only when the active renderer is the coloring decorator; with
            // any other renderer the rows stay plain.
            BGMetaListItemRendererI renderer = BGMetaListItemRendererProvider.Renderer;
            BGMetaListItemColoringDecorator decorator = renderer as BGMetaListItemColoringDecorator;
            if (decorator != null)
            {
                Texture2D texture = decorator.GetTexture(item.Index, item.Id, false);

                // No square is drawn when the decorator returns no texture for this meta.
                if (texture != null)
                {
                    Rect mainRect = GUILayoutUtility.GetLastRect();
                    GUI.DrawTexture(new Rect(mainRect.xMax - BGEditorUtility.MinRowHeight, mainRect.y, BGEditorUtility.MinRowHeight, BGEditorUtility.MinRowHeight), texture);
                }
            }
        }
    }
}
