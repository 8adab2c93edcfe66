/*
 * Builds and shows the menu of members a binder can write to. Update scans every component on a
 * game object except binders. It collects instance fields and settable properties whose type
 * BGUtil.IsAssignable accepts for the target type, and descends one level into other members to
 * reach nested ones. Each candidate becomes a TargetOption holding the component, member name,
 * parent path and flags. After Update, slot 0 of the list is null for "None", and targetIndex
 * points at the option matching the selection passed in. IsException and the Exclusions list prune
 * members, especially on Transform, and ShowAsDropDownMenu lists None and recommended options
 * first and the rest in submenus.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{

    /// <summary>
    /// Helper class used for the dropdown for DataBinder target field selector.
    /// </summary>
    public class BGEditorDataBinderTargets
    {
        /// <summary>
        /// For stupid users like me: recommend the following options first (most probable fields/properties users might want)
        /// </summary>
        private static readonly List<string> WellKnownTargetList = new List<string>
        {
            "UnityEngine.SpriteRenderer.sprite",
            "UnityEngine.Material.mainTexture",
            "UnityEngine.MeshRenderer.sharedMaterial",
            "UnityEngine.MeshRenderer.sharedMaterial.mainTexture",
            "UnityEngine.UI.Text.text",
            "UnityEngine.TextMesh.text",
            "UnityEngine.UI.Image.sprite",
            "UnityEngine.AudioSource.clip"
        };

        /// <summary>
        /// Singe menu for dropdown
        /// </summary>
        public class TargetOption
        {
            /// <summary>
            /// Component whose member is written; options compare it by object equality.
            /// </summary>
            public Component Component;
            public string Field;
            public bool IsProperty;
            public bool IsPublic;
            /// <summary>
            /// Chain of members walked from the component to the object that owns Field; null or
            /// empty means Field sits on the component itself.
            /// </summary>
            public List<BGDataBinderGoA.PathItem> Path;

            /// <summary>
            /// Null and empty paths count as equal; otherwise items are compared pairwise with
            /// PathItem.Equals. IsPublic is not compared, so the same member with different
            /// visibility flags still matches.
            /// </summary>
            protected bool Equals(TargetOption other)
            {
                var equals = Equals(Component, other.Component) && string.Equals(Field, other.Field) && IsProperty == other.IsProperty;
                if (!equals) return false;

                var count = Path == null ? 0 : Path.Count;

                var otherCount = other.Path == null ? 0 : other.Path.Count;


                if (count == 0 && otherCount == 0) return true;
                if (count == 0 || otherCount == 0) return false;
                if (count != otherCount) return false;
                for (var i = 0; i < count; i++)
                {
                    if (!Path[i].Equals(other.Path[i])) return false;
                }

                return true;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((TargetOption) obj);
            }

            /// <summary>
            /// Path is left out of the hash, which keeps equal options hashing alike since they
            /// share component, field and property flag.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var hashCode = Component != null ? Component.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ (Field != null ? Field.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ IsProperty.GetHashCode();
                    return hashCode;
                }
            }


            public static bool operator ==(TargetOption left, TargetOption right)
            {
                // The static object.Equals handles null on either side, then calls the override
                // above.
                return Equals(left, right);
            }

            public static bool operator !=(TargetOption left, TargetOption right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                return ToString(true);
            }


            /// <summary>
            /// Example: a private property that is recommended gives
            /// "[property,private,RECOMMENDED] SpriteRenderer.sprite", while a public,
            /// non-recommended field gives just the dotted path. The RECOMMENDED tag is added even
            /// when includeDetails is false.
            /// </summary>
            public string ToString(bool includeDetails)
            {
                var name = FullPath;
                var details = "";
                if (includeDetails)
                {
                    AddDetails(ref details, IsProperty, "property");
                    AddDetails(ref details, !IsPublic, "private");
                }

                AddDetails(ref details, IsRecommended, "RECOMMENDED");

                if (!string.IsNullOrEmpty(details)) name = details + "] " + name;

                return name;
            }

            public bool IsRecommended
            {
                // Matches on the fully qualified name, so a same-named type in another namespace
                // is not recommended.
                get { return WellKnownTargetList.Contains(FullName); }
            }

            /// <summary>
            /// This name is written to file.
            /// Do not localize this; do not change this
            /// </summary>
            public string FullName
            {
                get
                {
                    // Incomplete options become "None", which matches no well-known entry.
                    if (Component == null || string.IsNullOrEmpty(Field)) return "None";

                    var type = Component.GetType();
                    var name = type.FullName;
                    // Example: a MeshRenderer with path [sharedMaterial] and Field mainTexture
                    // gives "UnityEngine.MeshRenderer.sharedMaterial.mainTexture".
                    if (Path != null && Path.Count > 0)
                        foreach (var item in Path)
                        {
                            name += "." + item.Field;
                        }

                    name += "." + Field;
                    return name;
                }
            }

            /// <summary>
            /// Display name
            /// </summary>
            public string FullPath
            {
                get
                {
                    if (Component == null || string.IsNullOrEmpty(Field)) return "None";

                    var type = Component.GetType();
                    // Uses the short type name, so the same option reads
                    // "MeshRenderer.sharedMaterial.mainTexture"; the menu turns these dots into
                    // submenu separators.
                    var name = type.Name;
                    if (Path != null && Path.Count > 0)
                        foreach (var item in Path)
                        {
                            name += "." + item.Field;
                        }

                    var s = name + "." + Field;
                    return s;
                }
            }


            /// <summary>
            /// Opens with "[" for the first detail and joins later ones with commas; ToString adds
            /// the closing "] " only if some detail was added.
            /// </summary>
            private void AddDetails(ref string details, bool condition, string detail)
            {
                if (!condition) return;
                if (details.Length == 0) details = "[";
                else details += ",";
                details += detail;
            }
        }

        /// <summary>
        /// After Update, slot 0 is null for the None entry, and real options follow in discovery
        /// order.
        /// </summary>
        private readonly List<TargetOption> targetOptions = new List<TargetOption>();
        /// <summary>
        /// Index into targetOptions of the current selection; it stays 0 (None) unless an option
        /// matches the current target.
        /// </summary>
        private int targetIndex;
        private GameObject go;
        private Type targetType;
        private Component currentComponent;
        private string currentField;
        private List<BGDataBinderGoA.PathItem> currentPath;
        /// <summary>
        /// Overwritten by every Update, and it chooses which binding flags InitTarget reflects
        /// with.
        /// </summary>
        private bool includePrivate = true;


        public int TargetIndex
        {
            get { return targetIndex; }
            set { targetIndex = value; }
        }

        public List<TargetOption> TargetOptions
        {
            get { return targetOptions; }
        }

        public TargetOption CurrentOption
        {
            get
            {
                // Returns null for any out-of-range index, including one set from outside through
                // TargetIndex.
                if (targetIndex < 0 || targetIndex >= targetOptions.Count) return null;

                return targetOptions[targetIndex];
            }
        }

        public int Count
        {
            get { return targetOptions.Count; }
        }

        public TargetOption this[int index]
        {
            get { return targetOptions[index]; }
        }


        /// <summary>
        /// Refresh + init current item (if any) - so Current will not be NULL on the next Update
        /// </summary>
        /// <param name="go"></param>
        /// <param name="targetType"></param>
        /// <param name="includePrivate"></param>
        /// <param name="currentComponent"></param>
        /// <param name="currentField"></param>
        /// <param name="currentPath"></param>
        public void Update(GameObject go, Type targetType, bool includePrivate, Component currentComponent, string currentField, List<BGDataBinderGoA.PathItem> currentPath)
        {
            // The current selection is stored so AddTargetOption can recognise it while the list
            // is rebuilt.
            this.go = go;
            this.targetType = targetType;
            this.includePrivate = includePrivate;
            this.currentComponent = currentComponent;
            this.currentField = currentField;
            this.currentPath = currentPath;

            // Rebuilt from scratch on every call, with the selection reset to the None slot.
            targetOptions.Clear();
            targetIndex = 0;

            targetOptions.Add(null);

            // Without a target type or game object, the list holds only the None slot.
            if (this.targetType == null || this.go == null) return;

            var count = 0;

            var all = this.go.GetComponents<Component>();

            foreach (var component in all)
            {
                if (component == null) continue;
                // Binder components are skipped, so no binder is offered as a target.
                if (component is BGDataBinderGoA) continue;

                InitTarget(ref count, 0, component, component.GetType(), null);
            }
        }

        /// <summary>
        /// Depth limit for InitTarget: members of the component plus one level below.
        /// </summary>
        protected const int MaxRecursion = 1;


        private void InitTarget(ref int count, int level, Component component, Type objType, List<BGDataBinderGoA.PathItem> path)
        {
            // Trace: the top call passes level 0, which becomes 1, so non-assignable members are
            // descended into. The nested call gets 1, which becomes 2, and descends no further, so
            // every path has at most one item.
            count++;
            level++;
            // Static members are never scanned; non-public ones only when includePrivate is set.
            var flags = includePrivate ? BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance : BindingFlags.Public | BindingFlags.Instance;

            var fields = objType.GetFields(flags);
            foreach (var fieldInfo in fields)
            {
                var fieldType = fieldInfo.FieldType;
                // The component is passed alongside the reflected type, so the Transform rule in
                // IsException also hides nested members reached through a Transform.
                if (IsException(component, objType, fieldInfo.Name, fieldType)) continue;


                // Assignable fields become options, and only non-assignable ones are descended
                // into.
                if (IsAssignable(fieldType))
                    AddTargetOption(component, fieldInfo.Name, path, fieldInfo.IsPublic, false);
                else if (level <= MaxRecursion)
                {
                    // The parent path is copied so sibling branches never share and mutate one
                    // list.
                    var newPath = path == null ? new List<BGDataBinderGoA.PathItem>() : new List<BGDataBinderGoA.PathItem>(path);
                    newPath.Add(new BGDataBinderGoA.PathItem {Field = fieldInfo.Name});
                    InitTarget(ref count, level, component, fieldType, newPath);
                }
            }

            var properties = objType.GetProperties(flags);
            foreach (var propertyInfo in properties)
            {
                var propertyType = propertyInfo.PropertyType;
                if (IsException(component, objType, propertyInfo.Name, propertyType)) continue;

                var assignable = IsAssignable(propertyType);
                // With includePrivate, a non-public setter is returned as well. An assignable
                // property without a setter is not offered, but may still be descended into below.
                var setter = propertyInfo.GetSetMethod(includePrivate);
                if (assignable && setter != null)
                    AddTargetOption(component, propertyInfo.Name, path, setter.IsPublic, true);
                else if (propertyInfo.GetGetMethod() != null && level <= MaxRecursion)
                {
                    // Only properties with a public getter are descended into, since GetGetMethod
                    // without arguments ignores non-public getters; the path item is flagged as a
                    // property.
                    var newPath = path == null ? new List<BGDataBinderGoA.PathItem>() : new List<BGDataBinderGoA.PathItem>(path);
                    newPath.Add(new BGDataBinderGoA.PathItem {Field = propertyInfo.Name, IsProperty = true});
                    InitTarget(ref count, level, component, propertyType, newPath);
                }
            }
        }

        private void AddTargetOption(Component component, string targetField, List<BGDataBinderGoA.PathItem> path, bool isPublic, bool isProperty)
        {
            var targetOption = new TargetOption()
            {
                Component = component, Field = targetField, Path = path, IsPublic = isPublic, IsProperty = isProperty
            };
            targetOptions.Add(targetOption);
            // If several options match the current target, the last one added wins.
            if (IsTarget(targetOption.Component, targetOption.Field, targetOption.Path)) targetIndex = targetOptions.Count - 1;
        }

        private bool IsTarget(Component componentToCompare, string fieldToCompare, List<BGDataBinderGoA.PathItem> pathToCompare)
        {
            // Follows the same rules as TargetOption.Equals on raw values: null and empty paths
            // match, and the property flag is not compared.
            if (!Equals(currentComponent, componentToCompare) || !string.Equals(currentField, fieldToCompare)) return false;
            var thisEmpty = currentPath == null || currentPath.Count == 0;
            var otherEmpty = pathToCompare == null || pathToCompare.Count == 0;
            if (thisEmpty && otherEmpty) return true;

            if (thisEmpty || otherEmpty) return false;


            if (currentPath.Count != pathToCompare.Count) return false;

            for (var i = 0; i < currentPath.Count; i++)
            {
                var pathItem = currentPath[i];
                var item = pathToCompare[i];
                if (!Equals(pathItem, item)) return false;
            }

            return true;
        }


        /// <summary>
        /// Type-and-name pairs hidden on component types; a member is hidden only when both its
        /// declared type and its name equal an entry.
        /// </summary>
        private static readonly List<Exclusion> Exclusions = new List<Exclusion>
        {
            new Exclusion(typeof(Transform), "transform"),
            new Exclusion(typeof(Component), "rigidbody2D"),
            new Exclusion(typeof(Component), "rigidbody"),
            new Exclusion(typeof(Component), "camera"),
            new Exclusion(typeof(Component), "light"),
            new Exclusion(typeof(Component), "renderer"),
            new Exclusion(typeof(Component), "guiText"),
            new Exclusion(typeof(Component), "networkView"),
            new Exclusion(typeof(Component), "guiElement"),
            new Exclusion(typeof(Component), "constantForce"),
            new Exclusion(typeof(Component), "particleEmitter"),
            new Exclusion(typeof(Component), "particleSystem"),
            new Exclusion(typeof(Component), "collider"),
            new Exclusion(typeof(Component), "collider2D"),
            new Exclusion(typeof(Component), "animation"),
            new Exclusion(typeof(Component), "audio"),
            new Exclusion(typeof(Component), "guiTexture"),
            new Exclusion(typeof(Component), "hingeJoint"),
            new Exclusion(typeof(GameObject), "gameObject"),
            new Exclusion(typeof(string), "tag"),
            new Exclusion(typeof(string), "name"),
        };

        /// <summary>
        /// Only these Transform members are offered; every other member reached through a Transform
        /// is hidden.
        /// </summary>
        private static readonly HashSet<string> TransformIncluded = new HashSet<string>
        {
            "tag",
            "position", "localPosition", "rotation", "eulerAngles", "localEulerAngles", "right", "up", "forward", "localRotation", "localScale", "lossyScale", "parent", "root", "worldToLocalMatrix", "localToWorldMatrix"
        };

        /// <summary>
        /// Looks like a bad hack (and it is); it's here just because Transform has too many fields
        /// </summary>
        /// <param name="component"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        protected static bool IsException(Component component, Type type, string name, Type propertyType)
        {
            // Checked first, so for a Transform the rules below never apply; "position" passes,
            // while any name missing from the set is hidden.
            if (component is Transform) return !TransformIncluded.Contains(name);

            //you cannot assign anything to GameObject, only name
            if (type == typeof(GameObject)) return !"name".Equals(name);


            // Hides name on every UnityEngine.Object type other than GameObject, which already
            // returned above.
            if ("name".Equals(name) && typeof(Object).IsAssignableFrom(type)) return true;

            // The Exclusions list applies only while reflecting a Component type. The member's
            // declared type must also match the entry, so the same name with a different type
            // stays visible.
            return typeof(Component).IsAssignableFrom(type) && Exclusions.Contains(new Exclusion(propertyType, name));
        }



        /// <summary>
        /// Is it possible to assign something from our database to field of this type?
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        protected bool IsAssignable(Type fieldType)
        {
            // Uses the target type stored by Update, so Update must run before any scan relies on
            // this.
            return BGUtil.IsAssignable(fieldType, targetType);
        }

        /// <summary>
        /// Convert target options to array of strings
        /// </summary>
        /// <param name="includeDetails"></param>
        /// <returns></returns>
        public string[] ToStringArray(bool includeDetails)
        {
            // Keeps the order of targetOptions, so an array index is also an index into
            // targetOptions.
            return targetOptions.ConvertAll(i => i == null ? "None" : i.ToString(includeDetails)).ToArray();
        }

        /// <summary>
        /// Show dropdown menu from target options
        /// </summary>
        /// <param name="action"></param>
        public void ShowAsDropDownMenu(Action<TargetOption> action)
        {
            // Each item carries its option as GenericMenu user data, and the click callback casts
            // it back.
            var menu = new GenericMenu();

            //recommended
            for (var i = 0; i < targetOptions.Count; i++)
            {
                var option = targetOptions[i];
                if (option == null)
                {
                    // After Update, slot 0 is null, so None is the first menu item and is checked
                    // when nothing else matched.
                    menu.AddItem(new GUIContent("[None]"), targetIndex == i, data => action(null), null);
                    continue;
                }

                //RECOMMENDED options
                if (!option.IsRecommended) continue;
                // Recommended options sit at the top level with their dotted path left intact.
                menu.AddItem(new GUIContent(option.FullPath + " [RECOMMENDED]"), targetIndex == i, data => action((TargetOption) data), option);
            }

            //the rest
            for (var i = 0; i < targetOptions.Count; i++)
            {
                var targetOption = targetOptions[i];
                var selected = targetIndex == i;
                if (targetOption == null || targetOption.IsRecommended) continue;
                // Replacing dots with '/' makes GenericMenu nest the item, so
                // "Component.member.field" appears under Component, then member.
                menu.AddItem(new GUIContent(targetOption.FullPath.Replace('.', '/')), selected, data => action((TargetOption) data), targetOption);
            }

            // Opens as a context menu; the callback fires later, when an item is chosen, after
            // this method has returned.
            menu.ShowAsContext();
        }


        /// <summary>
        /// Key for the Exclusions list: equality and hash both use the member type and the name.
        /// </summary>
        private class Exclusion
        {
            private readonly Type propertyType;
            private readonly string name;


            protected bool Equals(Exclusion other)
            {
                return Equals(propertyType, other.propertyType) && string.Equals(name, other.name);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((Exclusion) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((propertyType != null ? propertyType.GetHashCode() : 0) * 397) ^ (name != null ? name.GetHashCode() : 0);
                }
            }

            public static bool operator ==(Exclusion left, Exclusion right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(Exclusion left, Exclusion right)
            {
                return !Equals(left, right);
            }

            public Exclusion(Type propertyType, string name)
            {
                this.propertyType = propertyType;
                this.name = name;
            }
        }
    }
}
