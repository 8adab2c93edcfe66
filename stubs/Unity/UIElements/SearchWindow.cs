// Stands in for UnityEditor.Experimental.GraphView's node search window (SearchWindow, ISearchWindowProvider, SearchTreeEntry, SearchTreeGroupEntry, SearchWindowContext).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Experimental.GraphView
{
    public struct SearchWindowContext
    {
        public Vector2 screenMousePosition { get; }

        public SearchWindowContext(Vector2 screenMousePosition)
        {
            this.screenMousePosition = screenMousePosition;
        }
    }

    /// <summary>One line of the search tree: the tree is a flat list where each entry's level says how deep it is.</summary>
    public class SearchTreeEntry
    {
        public int level;
        public GUIContent content;
        public object userData;

        public SearchTreeEntry(GUIContent content)
        {
            this.content = content;
        }

        public string name => content == null ? "" : content.text;
    }

    /// <summary>A folder of the search tree; the entries after it with a greater level are inside it.</summary>
    public class SearchTreeGroupEntry : SearchTreeEntry
    {
        public SearchTreeGroupEntry(GUIContent content, int level = 0) : base(content)
        {
            this.level = level;
        }
    }

    public interface ISearchWindowProvider
    {
        List<SearchTreeEntry> CreateSearchTree(SearchWindowContext context);

        /// <summary>true closes the window</summary>
        bool OnSelectEntry(SearchTreeEntry SearchTreeEntry, SearchWindowContext context);
    }

    /// <summary>
    /// The node search popup. Open keeps the provider as the open window; the host's next `search` step picks an entry
    /// from the tree the provider builds (UnityStub.UIHost).
    /// </summary>
    public class SearchWindow
    {
        /// <summary>the provider of the open search window (null if none is open)</summary>
        internal static ISearchWindowProvider OpenProvider;

        internal static SearchWindowContext OpenContext;

        public static bool Open<T>(SearchWindowContext context, T provider) where T : ScriptableObject, ISearchWindowProvider
        {
            if (provider == null) return false;
            OpenProvider = provider;
            OpenContext = context;
            return true;
        }

        internal static void Close()
        {
            OpenProvider = null;
        }
    }
}
