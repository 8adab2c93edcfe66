/*
 * Builds the meta-coloring tab as a split pane: BGColoringMetaList on the left, 180 pixels wide,
 * and BGColoringMetaPane on the right, which takes over the list's selection callback. Gui only
 * forwards to the split pane.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringMetaView : BGView
    {
        private BGListView<BGMetaEntity> metaList;
        private BGSplitPane<BGView, BGView> splitPane;

        private BGColoringMetaPane pane;

        public BGColoringMetaView(BGColoringWindow window)
        {
            BGColoringWindow w = window;

            metaList = new BGColoringMetaList
            {
                HeightProvider = () => (int)w.position.height
            };
            pane = new BGColoringMetaPane(metaList);

            // The window height is read on every call, so both heights follow resizing.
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
