/*
 * Base for editor tree lists that draw a header, a body of root nodes that can scroll, and a
 * selectable label for each item. Gui draws the header and then ShowData, which passes a render
 * context to each root; nodes draw their items back through OnGui. OnGui picks the row style and
 * turns a mouse-down inside the row into a selection. When scrolling with a HeightProvider, a
 * viewport context lets only the rows in view be laid out and fills the rest with space.
 * Subclasses change how an item is drawn by overriding ItemUi.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGTreeView<T> : BGView where T : BGObjectWithNameI
    {
        public readonly List<BGTreeNode<T>> Roots = new List<BGTreeNode<T>>();
        public Action OnAdd;
        public Action<T> OnDelete;
        public Action<T> OnSelect;
        public bool UseScrollView = true;
        public Action CustomHeader;
        public Func<int> HeightProvider;

        private Texture2D linkTexture;
        private readonly string name;
        private T selected;
        private readonly BGScrollView scrollView = new BGScrollView();
        private Vector2 scrollViewPosition;

        /// <summary>
        /// Single-pixel texture stored in linkTexture: light grey on the dark skin, black
        /// otherwise.
        /// </summary>
        public Texture2D LinkTexture => BGEditorUtility.Texture1X1(ref linkTexture, () => BGStyle.GuiSkin == BGGuiSkin.Dark ? new Color(0.770f, 0.770f, 0.770f) : Color.black);

        protected BGTreeView(string name)
        {
            this.name = name;
        }

        public T Selected
        {
            get { return selected; }
            set { SetSelected(value, true); }
        }

        internal void SetSelected(T value, bool fireEvents)
        {
            // OnSelect fires only when the value actually changes and events are requested;
            // ExitGUI then ends the current GUI pass right after the callback.
            var hasChanged = !Equals(selected, value);
            selected = value;
            if (hasChanged && fireEvents && OnSelect != null)
            {
                OnSelect(selected);
                GUIUtility.ExitGUI();
            }
        }

        public BGScrollView ScrollView => scrollView;

        public void ForEachRoot(Action<BGTreeNode<T>> action, Predicate<BGTreeNode<T>> filter = null)
        {
            // Walks the list backwards, so the action can remove the root it is given without
            // skipping any other root.
            for (var i = Roots.Count - 1; i >= 0; i--)
            {
                var root = Roots[i];
                if (filter == null || filter(root))
                {
                    action(root);
                }
            }
        }

        public BGTreeNode<T> Find(Predicate<T> func)
        {
            // Searches roots in list order and returns the first match, or null if none matches.
            foreach (var root in Roots)
            {
                var node = root.Find(func);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }

        public override void Gui()
        {
            if (CustomHeader != null)
            {
                //special header
                CustomHeader();
            }
            else
            {
                //plus & minus buttons
                BGEditorUtility.Horizontal(() =>
                {
                    if (OnAdd != null)
                    {
                        if (GUILayout.Button("", BGStyle.ButtonAdd, BGEditorUtility.OptionsMinRect))
                        {
                            OnAdd();
                            GUIUtility.keyboardControl = 0;
                            GUIUtility.ExitGUI();
                        }
                    }

                    GUILayout.Label(name, BGStyle.CellHeader, GUILayout.Height(BGEditorUtility.MinRowHeight));

                    if (OnDelete != null)
                    {
                        if (GUILayout.Button("", BGStyle.ButtonDelete, BGEditorUtility.OptionsMinRect))
                        {
                            BGEditorUtility.ExitIf(selected == null, "Please, select a row to remove");
                            OnDelete(selected);
                        }
                    }
                });
            }

            if (UseScrollView)
            {
                scrollView.Gui(ShowData);
            }
            else
            {
                ShowData();
            }
        }

        private void ShowData()
        {
            if (UseScrollView && HeightProvider != null)
            {
                //using viewport to hack ScrollView perfomance issues
                if (BGEditorUtility.EventIsLayout)
                {
                    // The position is read only on Layout events, so the Layout pass and the later
                    // Repaint pass use the same offset and lay out the same rows.
                    scrollViewPosition = scrollView.Position;
                }

                // With a row height of 20, y = 95 and a height of 210, the offset is 4 and the
                // limit is Ceil(10.5) = 11, so rows 4 to 15 are drawn.
                var viewPortOffset = scrollViewPosition.y < BGEditorUtility.MinRowHeight ? 0 : (int) Mathf.Floor(scrollViewPosition.y / BGEditorUtility.MinRowHeight);
                var viewPortLimit = (int) Mathf.Ceil(HeightProvider() / (float) BGEditorUtility.MinRowHeight);

                // At offset 0 no rows are skipped, so the context starts in ShowingData and no
                // leading space is added.
                var context = new BGTreeRenderViewportContext(viewPortOffset, viewPortOffset + viewPortLimit, viewPortOffset == 0 ? BGTreeRenderViewportContext.ViewPortState.ShowingData : BGTreeRenderViewportContext.ViewPortState.Header);

                foreach (var root in Roots)
                {
                    root.OnGui(context);
                }

                //viewport footer
                if (context.viewPortFooter > 0)
                {
                    GUILayout.Space((float) context.viewPortFooter * BGEditorUtility.MinRowHeight);
                }

                context.Complete();
            }
            else
            {
                var context = new BGTreeRenderContext();
                foreach (var root in Roots)
                {
                    root.OnGui(context);
                }
            }
        }

        public void OnGui(BGTreeRenderContext context, T obj)
        {
            var isCurrent = Equals(Selected, obj);

            // The selected row gets its own style; the other rows alternate styles by whether the
            // row index is even or odd.
            var style = isCurrent ? BGStyle.CellSelected : (context.CurrentRow & 1) == 0 ? BGStyle.Cell : BGStyle.Cell2;

            ItemUi(obj, style, isCurrent);
            //analyze mouse clicks
            var evt = Event.current;
            if (evt.type == EventType.MouseDown)
            {
                // GetLastRect returns the last element ItemUi laid out, so an override should end
                // with an element that covers the row; assigning Selected fires OnSelect through
                // SetSelected.
                if (GUILayoutUtility.GetLastRect().Contains(evt.mousePosition))
                {
                    Selected = obj;
                }
            }
        }

        protected virtual void ItemUi(T obj, GUIStyle style, bool isCurrent)
        {
            GUILayout.Label(obj.Name, style);
        }
    }
}
