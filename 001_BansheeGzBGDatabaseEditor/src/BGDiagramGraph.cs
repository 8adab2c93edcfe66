/*
 * Draws the database's tables (metas) and views as a Unity GraphView diagram and keeps node
 * positions in the addon. Build clears the graph and creates one node per meta and per view. Nodes
 * with stored coordinates go back to those coordinates, and the remaining new nodes are laid out
 * in a grid below them. Edges for view inclusions and relation fields are then drawn. Edges are
 * found by looking ports up by element name, so the names must match each port class's GetPortName
 * helper. After construction, any graph change rewrites the addon's stored positions from the
 * nodes currently present.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;
using Type = System.Type;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramGraph : GraphView
    {
        /// <summary>
        /// Estimated pixel width of one caption character, used to guess column widths without
        /// measuring text.
        /// </summary>
        private const int AverageLetterWidth = 8;
        private readonly BGAddonDiagram addon;

        /// <summary>
        /// While true, GraphViewChanged passes changes through without touching stored positions.
        /// It is set only while the constructor builds the graph, so the initial clearing and
        /// adding cannot overwrite the saved layout.
        /// </summary>
        private bool noModelPropagation;
        private MiniMap miniMap;
        private readonly BGDiagramGraphOverlay overlay;

        /// <summary>
        /// Height of one port row, used by GetNodeHeight to estimate how tall a node is.
        /// </summary>
        private static int PortHeight => (int) BGEditorUtility.MinRowHeight;

        public BGDiagramGraph(BGAddonDiagram addon)
        {
            this.addon = addon;

            noModelPropagation = true;


            graphViewChanged = GraphViewChanged;
            // A minimum zoom of 0.05 lets very large diagrams be zoomed out to fit on screen.
            SetupZoom(.05f, ContentZoomer.DefaultMaxScale);

            this.AddManipulator(new ContentDragger());
            this.AddManipulator(new SelectionDragger());
            this.AddManipulator(new RectangleSelector());
            this.AddManipulator(new ClickSelector());

            Build();

            var overlay = new BGDiagramGraphOverlay(this);
            overlay.BringToFront();

            Add(overlay);

            noModelPropagation = false;
        }

        /// <summary>
        /// Nodes are named with their meta id's string (see the BGDiagramMetaNode constructor), so
        /// this finds a table or view node by id and returns null when no such node exists.
        /// </summary>
        public BGDiagramMetaNode GetMetaNode(BGId metaId)
        {
            return contentContainer.Q<BGDiagramMetaNode>(metaId.ToString());
        }

        public List<BGDiagramMetaNode> MetaViews => contentContainer.Query<BGDiagramMetaNode>().ToList();


        /// <summary>
        /// The order of steps matters. Meta nodes are added before views because ConnectView looks
        /// up the metas a view includes. Relation edges are drawn only after every node exists
        /// because a relation can target any table or view. Alignment runs last so new nodes go
        /// below the lowest saved node.
        /// </summary>
        public void Build()
        {
            //1)remove everything
            ClearNodes();


            var nodeViews = new List<BGDiagramMetaNode>();
            // Bottom edge of the lowest node that has a saved position; new nodes start 10 units
            // below it.
            var maxY = 0f;

            var newViews = new List<BGDiagramMetaNode>();

            //2)entities
            addon.Repo.ForEachMeta(meta =>
                AddNode(addon, meta, ref maxY, nodeViews, newViews, isNew => { return AddNode(meta, isNew); }));

            //3)views
            addon.Repo.ForEachView(view =>
            {
                var metaNode = AddNode(addon, view, ref maxY, nodeViews, newViews, isNew => { return AddNode(view, isNew); });


                //connect
                ConnectView((BGDiagramViewNode) metaNode);
            });
            
            
            //4)connect nodes
            ConnectNodes(nodeViews);

            //5)align new nodes
            AlignNewNodes(newViews, maxY + 10);
        }


        /// <summary>
        /// The factory gets isNew = true when the addon has no stored data for the id, which marks
        /// the node's title. A saved node is moved to its stored X and Y and may push maxY down,
        /// for example a node at Y = 100 with 3 in-ports and 5 out-ports reaches 100 + 5 *
        /// PortHeight + 42. A new node is collected for AlignNewNodes instead.
        /// </summary>
        private static BGDiagramMetaNode AddNode<T>(BGAddonDiagram addon, T meta, ref float maxY,
            List<BGDiagramMetaNode> nodeViews, List<BGDiagramMetaNode> newViews, System.Func<bool, BGDiagramMetaNode> newNode)
            where T : BGMetaObject
        {
            var metaData = addon.Get(meta.Id);

            var node = newNode(metaData == null);
            nodeViews.Add(node);


            if (metaData != null)
            {
                node.SetPosition(new Rect(new Vector2(metaData.X, metaData.Y), Vector2.one));
                var y = metaData.Y + GetNodeHeight(node.InPorts, node.OutPorts);
                if (y > maxY) maxY = y;
            }
            else
            {
                newViews.Add(node);
            }


            return node;
        }

        /// <summary>
        /// Draws one edge from the view's "includes" out-port to the view's in-port on each
        /// included meta node. A null or empty inclusion list draws nothing, and included metas
        /// with no node are skipped.
        /// </summary>
        private void ConnectView(BGDiagramViewNode node)
        {
            var includedMetas = node.View.Mappings.IncludedMetas;
            if (includedMetas == null || includedMetas.Length == 0) return;

            //for each included meta - add edge
            foreach (var metaId in includedMetas)
            {
                var target = GetMetaNode(metaId);
                if (target == null) continue;

                // The same multi-capacity out-port is used for every included meta, so one view
                // port carries several edges.
                var from = node.FindOutPort<BGDiagramPortViewOut>(BGDiagramPortViewOut.GetPortName(node.View));
                var to = target.FindInPort<BGDiagramPortViewIn>(BGDiagramPortViewIn.GetPortName(node.View, target.Meta));
                var edge = from.ConnectTo<BGDiagramEdge>(to);
                AddElement(edge);
            }
        }

        private BGDiagramMetaNode AddNode(BGMetaEntity meta, bool isNew)
        {
            var node = new BGDiagramMetaNode(meta, isNew);
            AddElement(node);
            return node;
        }

        private BGDiagramViewNode AddNode(BGMetaView view, bool isNew)
        {
            var node = new BGDiagramViewNode(view, isNew);
            AddElement(node);
            return node;
        }


        /// <summary>
        /// Removes all table and view nodes, then any diagram edges still in the graph.
        /// </summary>
        public void ClearNodes()
        {
            var views = this.Query<BGDiagramMetaNode>().ToList();
            DeleteElements(views);

            var edges = this.Query<BGDiagramEdge>().ToList();
            DeleteElements(edges);
        }

        /// <summary>
        /// Each relation field, except nested service relations, gets an edge from its out-port to
        /// an in-port on the target. A view relation targets the view node, a single-table relation
        /// targets the related meta, and a many-tables relation draws one edge per related meta.
        /// In-port names combine field id and target id, so each target of a many-tables relation
        /// has its own in-port. A field matching several cases takes only the first.
        /// </summary>
        public void ConnectNodes(List<BGDiagramMetaNode> nodes)
        {
            foreach (var node in nodes)
            {
                var fields = node.Meta.FindFields(null, field =>
                {
                    return field is BGAbstractRelationI relation && !BGDiagramMetaNode.IsNestedServiceRelation(relation);
                });
                foreach (var field in fields)
                {
                    var port = node.FindOutPort<BGDiagramPortRelationOut>(BGDiagramPortRelationOut.GetPortName(field));

                    switch (field)
                    {
                        case BGFieldViewRelationI viewRelation:
                        {
                            // The cast relies on the view id resolving to a view node, which Build
                            // created in step 3.
                            var target = (BGDiagramViewNode) GetMetaNode(viewRelation.ViewId);
                            var toPort = target.FindInPort<BGDiagramPortRelationIn>(
                                BGDiagramPortRelationIn.GetPortName(target.View.Id, field));
                            var edge = port.ConnectTo<BGDiagramEdge>(toPort);
                            AddElement(edge);
                            break;
                        }
                        case BGRelationI rel:
                        {
                            //related meta
                            var relatedMetaId = rel.RelatedMeta.Id;
                            var target = GetMetaNode(relatedMetaId);
                            var toPort =
                                target.FindInPort<BGDiagramPortRelationIn>(
                                    BGDiagramPortRelationIn.GetPortName(target.Meta.Id, field));

                            var edge = port.ConnectTo<BGDiagramEdge>(toPort);
                            AddElement(edge);
                            break;
                        }
                        case BGManyTablesRelationI manyRelation:
                        {
                            var relatedMetas = manyRelation.RelatedMetas;
                            foreach (var meta in relatedMetas)
                            {
                                var target = GetMetaNode(meta.Id);
                                var toPort = target.FindInPort<BGDiagramPortRelationIn>(
                                    BGDiagramPortRelationIn.GetPortName(meta.Id, field));
                                var edge = port.ConnectTo<BGDiagramEdge>(toPort);
                                AddElement(edge);
                            }

                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Calling this twice adds only one minimap, anchored at the top-left and 200 by 200 in
        /// size.
        /// </summary>
        public void AddMiniMap()
        {
            if (miniMap != null) return;
            miniMap = new MiniMap {anchored = true};
            miniMap.SetPosition(new Rect(0, 0, 200, 200));
            Add(miniMap);
        }

        public void RemoveMiniMap()
        {
            if (miniMap == null) return;
            Remove(miniMap);
            miniMap = null;
        }

        /// <summary>
        /// Release only removes the minimap.
        /// </summary>
        public void Release()
        {
            RemoveMiniMap();
        }


        /// <summary>
        /// Invoked by GraphView when elements change. It wipes all stored metadata and re-records
        /// the position of every node still present. Deleted nodes thereby lose their entries, and
        /// moved nodes keep their new coordinates. The change itself is returned unmodified.
        /// </summary>
        private GraphViewChange GraphViewChanged(GraphViewChange graphViewChange)
        {
            if (noModelPropagation) return graphViewChange;

            //1)remove all existing metadata, corresponding to existing nodes
            addon.Clear();

            //2)reapply the position for new/remaining nodes
            var metaViews = MetaViews;
            if (metaViews != null)
                foreach (var node in metaViews)
                {
                    // Ensure creates an entry for the id when none exists, so a node always gets a
                    // record to write into.
                    var metaData = addon.Ensure(node.MetaId);

                    var position = node.GetPosition();
                    metaData.X = position.x;
                    metaData.Y = position.y;
                }

            return graphViewChange;
        }

        /// <summary>
        /// The empty override suppresses GraphView's default context menu.
        /// </summary>
        public override void BuildContextualMenu(ContextualMenuPopulateEvent evt)
        {
            //dont add anything
        }

        /// <summary>
        /// Copy, cut, paste, duplicate and delete are disabled, so the standard commands cannot
        /// change the diagram's structure.
        /// </summary>
        protected override bool canCopySelection => false;
        protected override bool canCutSelection => false;
        protected override bool canPaste => false;
        protected override bool canDuplicateSelection => false;
        protected override bool canDeleteSelection => false;

        /// <summary>
        /// Returns the widest caption estimate, for example a 12-character caption gives 12 * 8 =
        /// 96. An empty list gives 0.
        /// </summary>
        private static float GetMaxWidth<T>(List<T> elements)
            where T : BGDiagramPortI
        {
            var result = 0f;
            foreach (var port in elements)
            {
                var width = port.Caption.Length * AverageLetterWidth;
                if (width > result) result = width;
            }

            return result;
        }

        /// <summary>
        /// Places new nodes in rows of up to five, each row starting at x = 0 and advancing x by
        /// each node's estimated width. Each row's y is the previous row's y plus that row's
        /// tallest node plus a 10-unit gap; the first row sits at baseHeight.
        /// </summary>
        private static void AlignNewNodes(List<BGDiagramMetaNode> newViews, float baseHeight)
        {
            var index = 0;
            while (index < newViews.Count)
            {
                var height = 0f;
                var y = baseHeight;
                var line = 0;
                while (index < newViews.Count)
                {
                    // height still holds the previous row's tallest node here, and the gap is
                    // skipped on the first row.
                    y += height + (line == 0 ? 0 : 10);
                    height = 0;

                    var x = 0f;
                    for (var column = 0; column < 5 && index < newViews.Count; index++, column++)
                    {
                        var newView = newViews[index];
                        newView.SetPosition(new Rect(new Vector2(x, y), Vector2.one));
                        var inPorts = newView.InPorts;
                        var outPorts = newView.OutPorts;

                        var left = GetMaxWidth(inPorts);
                        var right = GetMaxWidth(outPorts);

                        // The width is the left column plus 20 if there are input ports, plus the
                        // right column, but at least (title length + 10) * 8, plus 5. For example,
                        // inputs of 80 and outputs of 120 give 220, a 12-character title gives
                        // 176, so the node is 225 wide.
                        var width = Mathf.Max((left > 0 ? left + 20 : 0) + right, (newView.title.Length + 10) * 8) + 5;
                        x += width;


                        var portHeight = GetNodeHeight(inPorts, outPorts);
                        if (height < portHeight)
                        {
                            height = portHeight;
                        }
                    }

                    line++;
                }
            }
        }


        /// <summary>
        /// The taller port column sets the height, for example 3 in-ports and 5 out-ports give 5 *
        /// PortHeight + 42.
        /// </summary>
        private static int GetNodeHeight(List<BGDiagramPortI> inPorts, List<BGDiagramPortI> outPorts)
        {
            var maxPorts = Mathf.Max(inPorts.Count, outPorts.Count);
            var portHeight = maxPorts * PortHeight + 42;
            return portHeight;
        }
    }
}
