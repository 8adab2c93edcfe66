/*
 * Builds the field-coloring tab as a split pane: BGColoringFieldTree on the left, 320 pixels wide,
 * and BGColoringFieldPane on the right, which subscribes to the tree's selection. Gui forwards to
 * the split pane.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringFieldView : BGView
    {
        private readonly BGSplitPane<BGView, BGView> splitPane;
        private readonly BGColoringFieldTree tree;
        private readonly BGColoringFieldPane pane;

        public BGColoringFieldView(BGColoringWindow window)
        {
            BGColoringWindow w = window;

            tree = new BGColoringFieldTree()
            {
                HeightProvider = () => (int)w.position.height - BGEditorUtility.MinRowHeight * 3
            };

            pane = new BGColoringFieldPane(w, tree);

            splitPane = new BGSplitPane<BGView, BGView>(tree, pane)
            {
                Window = w,
                HeightGetter = () => (int)w.position.height - BGEditorUtility.MinRowHeight * 1.5f
            };
            splitPane.SetLeftWidth(320);
        }

        public override void Gui()
        {
            splitPane.Gui();
        }
    }
}
