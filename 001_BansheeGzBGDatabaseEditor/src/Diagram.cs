/*
 * Adds the diagram addon to the editor. The pane opens the graph window for the addon and asks for
 * confirmation before disabling, because disabling removes the saved graph layout. The file also
 * defines a graph edge type that carries a role, and a label element that shows one field in the
 * graph.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.UIElements;
using Edge = UnityEditor.Experimental.GraphView.Edge;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerDiagram : BGAddonManagerA
    {
        public override BGView GetView() => new BGPaneDiagram();
    }

    public class BGPaneDiagram : BGAddonPane<BGAddonDiagram>
    {
        protected override string Description => "Diagram addon let you review database structure as a graph.";

        protected override string HelpUrl => "http://www.docs.example/BGDatabase/Addons/Diagram/";

        protected override void GuiEnabled(BGAddonDiagram addon)
        {
            if (BGEditorUtility.Button("Edit graph", 100)) BGDiagramWindow.OpenWindow(addon);
        }

        protected override bool Disable()
        {
            // Returning false when the user declines keeps the addon enabled and its layout
            // intact.
            if (!BGEditorUtility.Confirm("Disabling this addon will remove graph view layout! Are you sure?")) return false;

            return true;
        }
    }


    public class BGDiagramEdge : Edge
    {
        public RoleEnum Role
        {
            get => role;
            set
            {
            }
        }

        private RoleEnum role;

        public enum RoleEnum : byte
        {
            Regular,
            Nested
        }
    }

    public class BGDiagramField : Label, BGDiagramPortI
    {
        public string Caption => text;

        public BGDiagramField(BGField field)
        {
            // Caption combines the field name and a type label; for example, a field "hp" whose
            // type has no BGAttribute and whose value type is int reads "hp [Int32]".
            text = $"{field.Name} [{GetFieldType(field)}]";

            // The element name holds the field id string, apart from the visible caption.
            name = field.Id.ToString();
            style.marginTop = 4;
            style.marginLeft = 4;
            style.marginBottom = 4;
            style.marginRight = 4;
            style.unityTextAlign = TextAnchor.MiddleLeft;
        }

        internal static string GetFieldType(BGField field)
        {
            string fieldType;
            // Entity name fields are checked first and get a fixed label; other fields use the
            // BGAttribute name of their class, or the value type's name when that attribute is
            // missing.
            if (field is BGFieldEntityName) fieldType = "entityName";
            else
            {
                var attrib = BGUtil.GetAttribute<BGAttribute>(field.GetType());
                fieldType = attrib == null ? field.ValueType.Name : attrib.Name;
            }

            return fieldType;
        }
    }
}
