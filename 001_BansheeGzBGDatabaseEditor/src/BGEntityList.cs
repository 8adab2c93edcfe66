/*
 * Draws each entity row for the list view base class: an index cell, the display name and, when
 * the meta has a sprite field, a small sprite preview. The sprite field and its loader manager are
 * resolved once in the constructor and reused for every row.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityList : BGListView<BGEntity>
    {
        private readonly BGMetaEntity meta;

        private readonly BGFieldUnitySprite spriteField;
        private readonly BGAssetLoaderManagerA spriteLoaderManager;

        public BGEntityList(string name, BGMetaEntity meta, Func<List<BGEntity>> provider) : base(name, provider)
        {
            this.meta = meta;
            spriteField = BGSpriteEditor.GetSpriteField(meta);
            // The loader manager is looked up by the runtime type of the field's asset loader; it
            // stays null when the meta has no sprite field.
            spriteLoaderManager = spriteField==null?null:BGAssetLoaderManagerA.GetManager(spriteField.AssetLoader.GetType());
        }

        public BGEntityList(BGMetaEntity meta, Func<List<BGEntity>> provider) : this(meta.Name, meta, provider)
        {
        }

        protected override void ItemUi(BGEntity item, GUIStyle guiStyle, bool isCurrent)
        {
            BGEditorUtility.Horizontal(() =>
            {
                var predefinedIndexWidth = 50;
                // Index cell style: the selected style for the current row, otherwise the LB
                // variant that matches the row's alternating style.
                var style = isCurrent ? BGStyle.CellSelected : guiStyle == BGStyle.Cell ? BGStyle.CellLB : BGStyle.Cell2LB;
                GUILayout.Label("#" + item.Index, style, GUILayout.Width(predefinedIndexWidth));
               
                var name = customNameProvider == null ? item.Name : customNameProvider(item);
                // Null or empty names show a placeholder so the row is not blank.
                if (string.IsNullOrEmpty(name)) name = "[no name]";

                // With a positive MaxWidth the name gets what remains after the 50-pixel index
                // cell, for example 250 - 50 = 200.
                if (MaxWidth > 0)
                {
                    GUILayout.Label(name, guiStyle, GUILayout.Width(MaxWidth - predefinedIndexWidth));
                }
                else
                {
                    GUILayout.Label(name, guiStyle);
                }

                // The sprite lookup runs only on Repaint events; the preview is a square as tall
                // as the name label, placed at its right edge.
                if (spriteField!=null && BGEditorUtility.EventIsRepaint)
                {
                  
                    var s = BGSpriteEditor.GetSprite(spriteField, item, spriteLoaderManager);
                    if (s != null && s.sprite != null)
                    {
                        var rect1 = GUILayoutUtility.GetLastRect();
                        BGSpriteEditor.ShowValue(new Rect(rect1){width = rect1.height, x = rect1.xMax-rect1.height}, s.sprite, FilterMode.Point);
                    }
                }
            });
        }
    }
}
