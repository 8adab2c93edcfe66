#if UNITY_2018_3_OR_NEWER
using BansheeGz.BGDatabase;
using UnityEditor.Experimental.GraphView;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramViewNode: BGDiagramMetaNode
    {
        private readonly BGMetaView view;

        public BGMetaView View => view;

        public BGDiagramViewNode(BGMetaView view, bool isNew)
            : base(view.DelegateMeta, isNew)
        {
            this.view = view;

            title = (isNew ? "(NEW*) " : "") + view.Name + " [view]";

            outputContainer.Add(new BGDiagramPortViewOut(view));

            view.RelationsInbound.ForEach(relation => inputContainer.Add(new BGDiagramPortRelationIn(view.Id, relation)));

        }

    }
}
#endif
