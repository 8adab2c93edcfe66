/*
 * Serves two roles: it is the drawer for BGMetaReference, which shows only the meta chooser, and
 * the base for the other reference drawers. ShowMeta reads the metaId string, resolves it in the
 * repository and draws a button. When a meta is chosen from the popup list, it writes the new id
 * with undo and runs the caller's onChange before applying. ExtractMeta instead resolves the meta
 * from the reference object's MetaIdConstraint. It finds that object by walking the property path
 * with reflection through GetTargetObjectOfProperty and the GetValue_Imp helpers.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomPropertyDrawer(typeof(BGMetaReference))]
    public class BGMetaReferenceDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            ShowMeta(position, property, label);
        }

        protected BGMetaEntity ShowMeta(Rect metaRect, SerializedProperty property, GUIContent label, Action onChange = null)
        {
            BGMetaEntity meta = null;

            var metaProp = property.FindPropertyRelative("metaId");
            var metaId = GetId(metaProp.stringValue);

            if (!metaId.IsEmpty)
            {
                meta = BGRepo.I.GetMeta(metaId);
            }

            metaRect = EditorGUI.PrefixLabel(metaRect, label);

            // An unset meta and an unresolved meta both show "[None]" in the error style.
            if (GUI.Button(metaRect, meta == null ? "[None]" : meta.Name, meta == null ? BGStyle.ButtonError : BGStyle.Button))
            {
                var listView = new BGFBMetasList(meta);
                listView.OnSelect = newMeta =>
                {
                    Undo.RecordObject(property.serializedObject.targetObject, "meta change");
                    if (newMeta == null) metaProp.stringValue = null;
                    else metaProp.stringValue = newMeta.Id.ToString();

                    // onChange runs before ApplyModifiedProperties, so the caller's reset of the
                    // dependent id is applied in the same step as the meta change.
                    onChange?.Invoke();
                    
                    property.serializedObject.ApplyModifiedProperties();
                    listView.Close();
                    // ExitGUI stops the current GUI pass after the serialized object changed
                    // during it.
                    GUIUtility.ExitGUI();
                };

                BGPopup.Popup("Choose a meta", 400, 500, popup => { listView.Gui(popup); });
            }

            return meta;
        }

        protected static BGId GetId(string idStr) => BGId.Parse(idStr);

        protected static bool ExtractMeta(Rect position, SerializedProperty property, out BGMetaEntity meta) 
        {
            MemberInfo field = null;
            // Reads the live C# object behind the property, not its serialized values, to get
            // MetaIdConstraint.
            var metaReference = GetTargetObjectOfProperty(property, out field) as BGMetaReference;
            var metaId = metaReference.MetaIdConstraint;
            if (metaId.IsEmpty)
            {
                GUI.Label(position, "MetaIdConstraint is not provided",BGStyle.Attention);
                meta = null;
                return false;
            }
            meta = BGRepo.I.GetMeta(metaId);
            if (meta == null)
            {
                GUI.Label(position, $"Meta with id={metaId} is not found",BGStyle.Attention);
                return false;
            }

            return true;
        }
        
        public static object GetTargetObjectOfProperty(SerializedProperty prop, out MemberInfo field )
        {
            field = null;
            if ( prop == null ) return null;

            // Array elements appear in the path as "Array.data[i]". Collapsing them turns
            // "refs.Array.data[2].entity" into the segments "refs[2]" and "entity", so each
            // segment is a member name with an optional index.
            var path = prop.propertyPath.Replace( ".Array.data[", "[" );
            object obj = prop.serializedObject.targetObject;
            var elements = path.Split( '.' );
      
            foreach ( var element in elements )
            {
                if ( element.Contains( "[" ) )
                {
                    var elementName = element.Substring( 0, element.IndexOf( "[" ) );
                    // The index is the text between the brackets, so "refs[2]" gives 2.
                    var index = Convert.ToInt32( element.Substring( element.IndexOf( "[" ) ).Replace( "[", "" ).Replace( "]", "" ) );
                    obj = GetValue_Imp( obj, elementName, index, out field );
                }
                else
                {
                    // After the loop, field holds the member for the last segment, which callers
                    // use to read its attributes.
                    obj = GetValue_Imp( obj, element, out field );
                }
            }

            return obj;
        }
  
  
        private static object GetValue_Imp(object source, string name, out MemberInfo field)
        {
            field = null;
            if (source == null) return null;
            var type = source.GetType();
     
            // Base types are walked one by one because GetField on a derived type does not return
            // private fields declared in its base classes.
            while (type != null)
            {
                var f = type.GetField( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
                if ( f != null )
                {
                    field = f;
                    return f.GetValue( source );
                }

                // Properties are matched ignoring case, while fields must match exactly.
                var p = type.GetProperty( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase );
                if ( p != null )
                {
                    field = p;
                    return p.GetValue( source, null );
                }

                type = type.BaseType;
            }
            // An unknown name returns null, and every later segment then also returns null.
            return null;
        }
  
        private static object GetValue_Imp(object source, string name, int index,out MemberInfo field)
        {
            field = null;
            var enumerable = GetValue_Imp(source, name, out field) as IEnumerable;
            if (enumerable == null) return null;
            var enm = enumerable.GetEnumerator();

            // The loop advances index+1 times, so index 0 stops on the first item. An index past
            // the end returns null.
            for (var i=0; i<=index; i++)
            {
                if (!enm.MoveNext()) return null;
            }
            return enm.Current;
        }        
    }
}
