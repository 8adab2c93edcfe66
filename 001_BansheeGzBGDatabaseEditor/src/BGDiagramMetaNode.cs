/*
 * A GraphView node for one table. It shows a title, up to MaxFields plain fields, and a "more"
 * button for the rest. It has one out-port per relation field, and in-ports for inbound relations
 * and for views that include the table. The node's element name is the meta id, which
 * BGDiagramGraph uses to find it, and port names follow each port class's GetPortName so edges can
 * be connected.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEditor.Experimental.GraphView;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramMetaNode : Node
    {
        /// <summary>
        /// With 14 non-relation fields, 10 rows are shown and the button reads "4 more...".
        /// </summary>
        public const int MaxFields = 10;
        private readonly BGMetaEntity meta;
        
        public BGId MetaId=> meta.Id;
        public BGMetaEntity Meta => meta;

        /// <summary>
        /// Recomputed on every access by scanning the container's direct children, so the result
        /// reflects ports added later.
        /// </summary>
        public List<BGDiagramPortI> InPorts => FindPorts(inputContainer);
        public List<BGDiagramPortI> OutPorts => FindPorts(outputContainer);

        public BGDiagramMetaNode(BGMetaEntity meta,bool isNew)
        {
            this.meta = meta;


            //meta attribute -title
            var attribute = BGUtil.GetAttribute<BGAttribute>(meta.GetType());

            // The type label comes from the meta class's BGAttribute, falling back to "custom"
            // when the attribute is missing or has an empty name.
            var type = attribute == null || string.IsNullOrEmpty(attribute.Name) ? "custom" : attribute.Name;
            // The "(NEW*) " prefix marks nodes that had no stored position when the graph was
            // built.
            title = $"{(isNew?"(NEW*) ":"")}{meta.Name} [{type}]";
            name = meta.Id.ToString();

            // Plain fields become rows, and relation fields become ports further down in the same
            // output container.
            var fields = meta.FindFields(null, field => !(field is BGAbstractRelationI));
            for (var index = 0; index < fields.Count && index < MaxFields; index++)
            {
                var field = fields[index];
                outputContainer.Add(new BGDiagramField(field));
            }
            if (fields.Count > MaxFields)
            {
                outputContainer.Add(new BGDiagramMoreFields(meta,fields));
            }


            meta.ForEachField(field =>
                {
                    outputContainer.Add(
                        new BGDiagramPortRelationOut((BGAbstractRelationI) field));
                },
                field =>
                {
                    return field is BGAbstractRelationI relation && !IsNestedServiceRelation(relation);
                });


            // View relations get their in-ports on view nodes, where ConnectNodes draws them, so
            // they are skipped here along with nested service relations.
            meta.RelationsInbound.ForEach(relation =>
            {
                if (IsNestedServiceRelation(relation) || relation is BGFieldViewRelationI) return;
                inputContainer.Add(new BGDiagramPortRelationIn(MetaId, relation));
            });


            // One in-port for each view that includes this meta, with the name ConnectView looks
            // up.
            meta.Repo.ForEachView(view => { inputContainer.Add(new BGDiagramPortViewIn(view, meta)); },
                view => { return view.Mappings.IsIncluded(meta.Id); });
        }


        /// <summary>
        /// Looks the port up by element name and returns null when none matches.
        /// </summary>
        public T FindInPort<T>(string name) where T : VisualElement, BGDiagramPortI
        {
            return FindPort<T>(inputContainer, name);
        }

        public T FindOutPort<T>(string name) where T : VisualElement, BGDiagramPortI
        {
            return FindPort<T>(outputContainer, name);
        }

        private T FindPort<T>(VisualElement container, string name) where T : VisualElement, BGDiagramPortI
        {
            return container.Q<T>(name);
        }


        /// <summary>
        /// Keeps only direct children that implement BGDiagramPortI, optionally filtered further.
        /// </summary>
        private List<BGDiagramPortI> FindPorts(VisualElement container, System.Predicate<BGDiagramPortI> filter = null)
        {
            List<BGDiagramPortI> result = new List<BGDiagramPortI>();

            for (var index = 0; index < container.childCount; index++)
            {
                var child = container[index];
                if (child is BGDiagramPortI port)
                {
                    if (filter == null || filter(port)) result.Add(port);
                }
            }

            return result;
        }


        public override void BuildContextualMenu(ContextualMenuPopulateEvent evt)
        {
            //do not build default context menu
        }


        /// <summary>
        /// True for a single-relation field that belongs to a nested meta and is that meta's owner
        /// relation. Both node ports and graph edges use this test to hide such fields.
        /// </summary>
        public static bool IsNestedServiceRelation(BGAbstractRelationI relation)
        {
            return relation is BGFieldRelationSingle
                   && ((BGField) relation).Meta is BGMetaNested nestedMeta
                   && nestedMeta.OwnerRelationId == ((BGField) relation).Id;
        }
    }
}
