/*
 * Nullable color manager that draws with the shared color editor, whose callback writes the picked
 * color into the entity's row; with CustomGui true, that path takes the place of Edit, which
 * throws.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerColorNullable : BGFieldManagerNullableA<Color>
    {
        protected override bool CustomGui { get { return true; } }

        protected override void ShowCustomGui(BGField field, BGEntity entity, Color value, BGFieldViewContext context )
        {
            BGFieldManagerColor.ShowEditor(context, value, color => ((BGFieldColorNullable) field)[entity.Index] = color);
        }

        protected override Color Edit(Color value, BGFieldViewContext fieldContext)
        {
            throw new System.NotImplementedException("this class use custom gui");
        }
    }
}
