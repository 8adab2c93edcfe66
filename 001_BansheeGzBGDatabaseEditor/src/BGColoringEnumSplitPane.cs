/*
 * Pairs the enum list with its edit pane; the pane hooks the list's OnSelect in its constructor,
 * so the list must exist first. The public model and enumType let the caller decide when to
 * rebuild.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEnumSplitPane : BGSplitPane<BGColoringEnumList, BGColoringEnumPane>
    {
        public Type enumType;
        public BGColoringModelCell model;

        internal BGColoringEnumSplitPane(BGColoringModelCell model, Type enumType) : base(null, null)
        {
            this.model = model;
            this.enumType = enumType;
            var left = new BGColoringEnumList(enumType);
            LeftView = left;
            RightView = new BGColoringEnumPane(left, model);

            SetLeftWidth(160);
        }
    }
}
