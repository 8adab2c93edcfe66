/*
 * Builds the entity-coloring tab as a split pane: BGColoringEntityMetaList on the left, 180 pixels
 * wide, and BGColoringEntityMetaPane on the right. The pane subscribes to the list's selection,
 * and Gui just forwards to the split pane.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEntityMetaView : BGView
    {
        private BGListView<BGMetaEntity> metaList;
        private BGSplitPane<BGView, BGView> splitPane;

        private BGColoringEntityMetaPane pane;

        public BGColoringEntityMetaView(BGColoringWindow window)
        {
            BGColoringWindow w = window;

            metaList = new BGColoringEntityMetaList
            {
                HeightProvider = () => (int)w.position.height
            };
            pane = new BGColoringEntityMetaPane(metaList, w);

            // Both height lambdas read the window size on every call, so they follow resizing; the
            // split pane leaves 1.5 row heights free.
            splitPane = new BGSplitPane<BGView, BGView>(metaList, pane)
            {
                Window = w,
                HeightGetter = () => (int)w.position.height - BGEditorUtility.MinRowHeight * 1.5f
            };
            splitPane.SetLeftWidth(180);
        }

        public override void Gui()
        {
            splitPane.Gui();
        }
    }
}
