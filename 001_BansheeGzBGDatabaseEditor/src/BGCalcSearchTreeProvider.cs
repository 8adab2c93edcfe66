/*
 * Supplies the node-creation search window for the calc graph editor. CreateSearchTree collects
 * the attribute-defined unit definitions and the definitions from every BGCalcCustomNodeProviderI
 * implementation. It then applies the optional Filter, sorts by path, and turns each
 * slash-separated path into nested group entries plus a leaf that carries the definition as
 * userData. The context should be set first, as Get does, because it is handed to every provider.
 * OnSelect must be assigned before an entry is chosen, since the selection is forwarded to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Experimental.GraphView;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcSearchTreeProvider : ScriptableObject, ISearchWindowProvider
    {
        public Func<SearchTreeEntry, SearchWindowContext, bool> OnSelect;
        public Func<BGCalcUnitDefinition, bool> Filter;
        public BGCalcGraphViewContext context;

        public List<SearchTreeEntry> CreateSearchTree(SearchWindowContext ctx)
        {
            var tree = new List<SearchTreeEntry>
            {
                new SearchTreeGroupEntry(new GUIContent("Create Node"), 0)
            };

            // AllUnitTypes returns a fresh copy, so adding provider entries here leaves the cached
            // list unchanged.
            var allUnitTypes = BGCalcUnitDefinition.AllUnitTypes;

            var allProviderTypes = BGUtil.GetAllImplementations(typeof(BGCalcCustomNodeProviderI));
            foreach (var type in allProviderTypes)
            {
                // A new provider instance is created on each tree build, which requires a public
                // parameterless constructor.
                var provider = (BGCalcCustomNodeProviderI) Activator.CreateInstance(type);
                var additional = provider.GetDefinitions(context);
                if (additional == null) continue;
                allUnitTypes.AddRange(additional);
            }

            //filter
            if (Filter != null)
            {
                allUnitTypes = allUnitTypes.Where(Filter).ToList();
            }


            var definitions = allUnitTypes.OrderBy(def => def.UnitPath);
            var folders = new HashSet<string>();
            foreach (var definition in definitions)
            {
                var path = definition.UnitPath;
                var name = path;
                var level = 0;

                // For example, "Database/Meta [Items]/Get [Items]" splits into three parts. It
                // adds the groups "Database" (level 1) and "Meta [Items]" (level 2) if they are
                // new, and the leaf "Get [Items]" at level 3. A path without '/' becomes a level 1
                // leaf.
                var divs = path.Split('/');
                if (divs.Length > 1)
                {
                    level++;
                    name = divs[divs.Length - 1];
                    var folder = "";
                    for (var i = 0; i < divs.Length - 1; i++)
                    {
                        var div = divs[i];
                        folder += div;
                        level = i + 1;
                        // The folders set holds the accumulated prefixes, so each group is emitted
                        // only on its first appearance. Sorting by path keeps the entries of one
                        // folder together beneath it.
                        if (!folders.Contains(folder))
                        {
                            tree.Add(new SearchTreeGroupEntry(new GUIContent(div), 0) {level = level});
                            folders.Add(folder);
                        }
                    }
                }

                tree.Add(new SearchTreeEntry(new GUIContent(name)) {level = level + 1, userData = definition});
            }

            return tree;
        }

        public bool OnSelectEntry(SearchTreeEntry SearchTreeEntry, SearchWindowContext context)
        {
            return OnSelect(SearchTreeEntry, context);
        }

        public static BGCalcSearchTreeProvider Get(BGCalcGraphViewContext context)
        {
            var searchWindowProvider = CreateInstance<BGCalcSearchTreeProvider>();
            searchWindowProvider.context = context;
            return searchWindowProvider;
        }
    }
}
