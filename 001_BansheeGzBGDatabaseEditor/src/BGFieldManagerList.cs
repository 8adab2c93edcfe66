/*
 * Binds list fields of each element type to an editor. Most classes override Show and delegate
 * per-element drawing to the static Show of the matching single-value manager. The string and
 * color lists instead use CustomGui. CustomGui edits one element, writes the whole list back to
 * the row, and returns whether anything changed.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;

namespace BansheeGz.BGDatabase.Editor
{
    //List bool
    public class BGFieldManagerListBool : BGFieldManagerListA<bool> {
        protected override bool Show(bool value, BGFieldViewContext fieldContext) {
            return BGFieldManagerBool.Show(value, fieldContext);
        }
    }
    
    //List double
    public class BGFieldManagerListDouble : BGFieldManagerListA<double> {
        protected override double Show(double value, BGFieldViewContext fieldContext) {
            return BGFieldManagerDouble.Show(value, fieldContext);
        }
    }
    
    //List float
    public class BGFieldManagerListFloat : BGFieldManagerListA<float> {
        protected override float Show(float value, BGFieldViewContext fieldContext) {
            return BGFieldManagerFloat.Show(value, fieldContext);
        }
    }
    
    //List guid
    public class BGFieldManagerListGuid : BGFieldManagerListA<Guid> {
        protected override Guid Show(Guid value, BGFieldViewContext fieldContext) {
            return BGFieldManagerGuid.Show(value, fieldContext);
        }
    }

    //List int
    public class BGFieldManagerListInt : BGFieldManagerListA<int> {
        protected override int Show(int value, BGFieldViewContext fieldContext) {
            return BGFieldManagerInt.Show(value, fieldContext);
        }
    }
    
    //List long
    public class BGFieldManagerListLong : BGFieldManagerListA<long> {
        protected override long Show(long value, BGFieldViewContext fieldContext) {
            return BGFieldManagerLong.Show(value, fieldContext);
        }
    }
    
    //List string
    public class BGFieldManagerListString : BGFieldManagerListA<string> {
        /// <summary>
        /// The custom per-element GUI is used only when the delegate string manager has RichText
        /// on.
        /// </summary>
        protected override bool UseCustomGui => delegateManager.RichText;

        /// <summary>
        /// One BGFieldManagerString instance per list manager. Its RichText setting drives
        /// UseCustomGui, GetMyButtonStyle and CustomGui together.
        /// </summary>
        private readonly BGFieldManagerString delegateManager = new BGFieldManagerString();

        protected override string Show(string value, BGFieldViewContext fieldContext) {
            return delegateManager.Show(value, fieldContext);
        }
        protected override UnityEngine.GUIStyle GetMyButtonStyle(bool last, bool hasValue) {
            var style = base.GetMyButtonStyle(last, hasValue); 
            // Builds a new GUIStyle from the base one before enabling richText, so only the
            // returned copy is changed.
            return delegateManager.RichText ? new UnityEngine.GUIStyle(style) {richText = true} : style;
        }

        protected override bool CustomGui(BGFieldViewContext context, BGEntity entity, BGField field, ListItemValue value) {
            // The identifier joins the row index and the element index, for example row 3, element
            // 1 gives "3_1", so each element gets its own identifier.
            var stringValue = delegateManager.EditWithRichText(context, entity.Index + "_" + value.Index.ToString(), value.Value);
            // The list is written back only when the text differs, and the true result reports the
            // change.
            if (!String.Equals(value.Value, stringValue)) {
                BGFieldListString meta = (BGFieldListString) field;
                // The list is read, the single element replaced, and then the list reassigned to
                // the row, so the change goes through the field's setter rather than only mutating
                // the list in place.
                var list = meta[entity.Index];
                list[value.Index] = stringValue;
                meta[entity.Index] = list;
                return true;
            }

            return false;
        }
    }
    
    //List color
    public class BGFieldManagerListColor : BGFieldManagerListA<UnityEngine.Color>
    {
        protected override bool UseCustomGui => true;

        protected override bool CustomGui(BGFieldViewContext context, BGEntity entity, BGField field, ListItemValue value) {
            var changed = false;
            
            // changed becomes true only if ShowEditor invokes this callback. The callback also
            // writes the new color into the row's list and reassigns the list.
            BGFieldManagerColor.ShowEditor(context, value.Value, color => {
                changed = true;
                var meta = (BGFieldListColor) field;
                var list = meta[entity.Index];
                list[value.Index] = color;
                meta[entity.Index] = list;
            });
            
            // Returns false when the callback was not invoked on this pass.
            return changed;
        }
    }
    
    //List quaternion
    public class BGFieldManagerListQuaternion : BGFieldManagerListA<UnityEngine.Quaternion> {
        protected override UnityEngine.Quaternion Show(UnityEngine.Quaternion value, BGFieldViewContext fieldContext) {
            return BGFieldManagerQuaternion.Show(value, fieldContext);
        }
    }
    
    //List vector2
    public class BGFieldManagerListVector2 : BGFieldManagerListA<UnityEngine.Vector2> {
        protected override UnityEngine.Vector2 Show(UnityEngine.Vector2 value, BGFieldViewContext fieldContext) {
            return BGFieldManagerVector2.Show(value, fieldContext);
        }
    }
    
    //List vector3
    public class BGFieldManagerListVector3 : BGFieldManagerListA<UnityEngine.Vector3> {
        protected override UnityEngine.Vector3 Show(UnityEngine.Vector3 value, BGFieldViewContext fieldContext) {
            return BGFieldManagerVector3.Show(value, fieldContext);
        }
    }
    
    //List vector4
    public class BGFieldManagerListVector4 : BGFieldManagerListA<UnityEngine.Vector4> {
        protected override UnityEngine.Vector4 Show(UnityEngine.Vector4 value, BGFieldViewContext fieldContext) {
            return BGFieldManagerVector4.Show(value, fieldContext);
        }
    }
}
