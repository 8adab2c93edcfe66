/*
 * Builds the inspector for a localization component. It uses reflection to scan the other
 * components on the same GameObject for fields and properties that can take the current locale's
 * value type. It lists them in a Target popup and writes the chosen one into the serialized
 * component. InitTargets rebuilds the option list when the entity or the include-private flag
 * changes, and Gui compares cached state with the component to decide when to rebuild. Scanning
 * descends through non-basic members to a fixed depth, carrying a copied path so each option
 * records how its member is reached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGEditorEntityGoLocalization : BGEditorEntityGoDefault
	{
		/// <summary>
		/// Depth limit for nested members. InitTargets starts at level 0 and Init increments on
		/// entry, so top-level members are level 1. Nested objects are followed while level is at
		/// most 3, which means members up to level 4 are checked as targets.
		/// </summary>
		private const int MaxRecursion = 3;

		/// <summary>
		/// Properties skipped during scanning, matched by name when the listed type is assignable
		/// from the scanned type. The check runs before setter and nesting checks, so an excluded
		/// property is neither offered nor recursed into.
		/// </summary>
		private static readonly List<PropertyExclusion> PropertyExcludeList = new List<PropertyExclusion>
		{
			new PropertyExclusion(typeof(Renderer), "material"),
			new PropertyExclusion(typeof(Object), "name"),
			new PropertyExclusion(typeof(Component), "tag"),
			new PropertyExclusion(typeof(Component), "transform"),
			new PropertyExclusion(typeof(Component), "gameObject"),
			new PropertyExclusion(typeof(Component), "rigidbody"),
			new PropertyExclusion(typeof(Component), "rigidbody2D"),
			new PropertyExclusion(typeof(Component), "camera"),
			new PropertyExclusion(typeof(Component), "light"),
			new PropertyExclusion(typeof(Component), "animation"),
			new PropertyExclusion(typeof(Component), "constantForce"),
			new PropertyExclusion(typeof(Component), "renderer"),
			new PropertyExclusion(typeof(Component), "audio"),
			new PropertyExclusion(typeof(Component), "guiText"),
			new PropertyExclusion(typeof(Component), "networkView"),
			new PropertyExclusion(typeof(Component), "guiElement"),
			new PropertyExclusion(typeof(Component), "guiTexture"),
			new PropertyExclusion(typeof(Component), "collider"),
			new PropertyExclusion(typeof(Component), "collider2D"),
			new PropertyExclusion(typeof(Component), "hingeJoint"),
			new PropertyExclusion(typeof(Component), "particleEmitter"),
			new PropertyExclusion(typeof(Component), "particleSystem"),
			new PropertyExclusion(typeof(GameObject), "tag")
		};

		/// <summary>
		/// Full dotted paths (type full name, nested path, member) that ToString rebuilds and looks
		/// up here to add a [RECOMMENDED] prefix to popup labels.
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
			"UnityEngine.AudioSource.clip",
		};

		/// <summary>
		/// Popup entries. After each rebuild, index 0 is the empty target that renders as None, so
		/// targetIndex 0 means the component's current target was not found.
		/// </summary>
		private readonly List<LocalizationTarget> targetOptions = new List<LocalizationTarget>();

		private BGLocalizationGoA localizationGo => (BGLocalizationGoA) entityGo;

		/// <summary>
		/// Entity and include-private flag captured at the last rebuild; Gui compares them with the
		/// component to detect when InitTargets must run again.
		/// </summary>
		private BGEntity lastEntity;
		private int targetIndex;
		private bool includePrivate;

		public BGEditorEntityGoLocalization(BGEditorEntityGoContext context) : base(context)
		{
			lastEntity = localizationGo.Entity;
			includePrivate = localizationGo.IncludePrivate;
			InitTargets();
		}

		/// <summary>
		/// Restricts the meta tree to localization metas.
		/// </summary>
		public override BGTreeViewMeta.TreeConfig MetaTreeConfig => new BGTreeViewMeta.TreeConfig
		{
			metaFilter = (meta) => meta is BGMetaLocalizationA
		};

		/// <summary>
		/// Rebuilds the options from scratch and resets the selection to None. When an entity and a
		/// localization meta exist, it reads the value type of the entity's field named after the
		/// addon's current locale. It then scans every component except this one and its Transform.
		/// </summary>
		private void InitTargets()
		{
			lastEntity = localizationGo.Entity;
			includePrivate = localizationGo.IncludePrivate;

			targetIndex = 0;
			targetOptions.Clear();
			targetOptions.Add(new LocalizationTarget());
			if (lastEntity == null || !(localizationGo.Meta is BGMetaLocalizationA metaLocalizationA)) return;

			BGAddonLocalization localizationAddon = lastEntity.Repo.Addons.Get<BGAddonLocalization>();
			// If the entity's meta has no field for the current locale name, there is no value
			// type to match, so only None remains.
			BGField sourceField = lastEntity.Meta.GetField(localizationAddon.CurrentLocale);
			if (sourceField == null) return;
			Type sourceType = sourceField.ValueType;

			Component[] components = localizationGo.GetComponents<Component>();
			var count = 0;
			foreach (Component component in
				     components)
			{
				if (component == localizationGo || component is Transform) continue;
				Init(ref count, 0, component, sourceType, component.GetType(), null);
			}
		}

		/// <summary>
		/// Scans one type's instance fields, then its properties. A member that accepts the value
		/// type directly or as an array element becomes an option. Any other non-basic member is
		/// followed recursively, with its name appended to a copy of the path.
		/// </summary>
		private void Init(ref int count, int level, Component component, Type valueType, Type objType,
			List<BGLocalizationGoA.LocalizationPath> path)
		{
			count++;
			level++;

			//fields
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			// The same flag is passed to GetSetMethod below, so private setters become acceptable
			// at the same time as private fields.
			if (includePrivate) flags |= BindingFlags.NonPublic;

			FieldInfo[] fieldInfos = objType.GetFields(flags);

			foreach (FieldInfo fieldInfo in fieldInfos)
			{
				Type targetType = fieldInfo.FieldType;
				if (IsAssignable(targetType, valueType))
				{
					AddOption(component, fieldInfo.Name, path, fieldInfo.IsPublic, false, false, 0);
					continue;
				}

				//arrays
				if (targetType.IsArray && IsAssignable(targetType.GetElementType(), valueType))
				{
					// Array options start at element 0; Gui shows an arrayIndex field for array
					// targets so the element can be picked afterwards.
					AddOption(component, fieldInfo.Name, path, fieldInfo.IsPublic, false, true, 0);
					continue;
				}

				//other objects
				if (!IsBasic(targetType) && level <= MaxRecursion)
				{
					// Each branch gets its own list because options keep a reference to the path;
					// appending to a shared list would alter the paths of sibling options.
					var copyPath = path == null
						? new List<BGLocalizationGoA.LocalizationPath>()
						: new List<BGLocalizationGoA.LocalizationPath>(path);
					copyPath.Add(new BGLocalizationGoA.LocalizationPath
					{
						Field = fieldInfo.Name
					});

					Init(ref count, level, component, valueType, targetType, copyPath);
				}
			}

			//properties
			PropertyInfo[] propertyInfos = objType.GetProperties(flags);

			foreach (PropertyInfo property in propertyInfos)
			{
				Type propType = property.PropertyType;
				// Checking exclusions first also stops recursion into getters such as transform or
				// gameObject, which would otherwise lead back into GameObject and component
				// graphs.
				if (IsException(objType, property.Name)) continue;

				//try set
				MethodInfo set = property.GetSetMethod(includePrivate);

				// Only settable properties become targets; a read-only property can still be
				// descended into through its getter below.
				if (set != null && IsAssignable(propType, valueType))
				{
					AddOption(component, property.Name, path, set.IsPublic, true, false, 0);
					continue;
				}

				//arrays
				if (set != null && propType.IsArray && IsAssignable(propType.GetElementType(), valueType))
				{
					AddOption(component, property.Name, path, set.IsPublic, true, true, 0);
					continue;
				}

				//other objects
				if (IsBasic(propType) || property.GetGetMethod() == null || level > MaxRecursion) continue;
				{
					var copyPath = path == null
						? new List<BGLocalizationGoA.LocalizationPath>()
						: new List<BGLocalizationGoA.LocalizationPath>(path);
					// Recursion into a property requires a public getter, since GetGetMethod()
					// with no argument yields null for non-public ones. IsProperty records that
					// this step is a property rather than a field.
					copyPath.Add(new BGLocalizationGoA.LocalizationPath
					{
						Field = property.Name,
						IsProperty = true
					});
					Init(ref count, level, component, valueType, propType, copyPath);
				}
			}
		}

		/// <summary>
		/// Normally the member must accept the value type, so a string source matches string or
		/// object members. When the value type is exactly UnityEngine.Object the test reverses: any
		/// member whose type derives from Object matches, such as a Sprite or AudioClip field.
		/// </summary>
		private bool IsAssignable(Type fieldType, Type valueType)
		{
			return valueType != typeof(Object) ? fieldType.IsAssignableFrom(valueType) : valueType.IsAssignableFrom(fieldType);
		}

		/// <summary>
		/// Appends an option and selects it if the component reports it as its current target. With
		/// several matches, the last one added is selected.
		/// </summary>
		private void
			AddOption(Component component, string targetField, List<BGLocalizationGoA.LocalizationPath> path, bool isPublic, bool isProperty, bool isArray, int arrayIndex)
		{
			LocalizationTarget target = new LocalizationTarget
			{
				Component = component,
				Field = targetField,
				Path = path,
				IsPublic = isPublic,
				IsProperty = isProperty,
				IsArray = isArray,
				ArrayIndex = arrayIndex
			};
			targetOptions.Add(target);
			if (localizationGo.IsTarget(target.Component, target.Field, target.Path))
			{
				targetIndex = targetOptions.Count - 1;
			}
		}

		private bool IsException(Type type, string property)
		{
			foreach (PropertyExclusion exclusion in
				PropertyExcludeList)
			{
				if (String.Equals(property, exclusion.Name) && exclusion.Type.IsAssignableFrom(type)) return true;
			}

			return false;
		}

		/// <summary>
		/// Primitives, string, decimal, DateTime and enums have a TypeCode other than Object and
		/// are not descended into. Arrays and structs such as Vector3 report Object and are.
		/// </summary>
		private bool IsBasic(Type fieldType)
		{
			return Type.GetTypeCode(fieldType) != TypeCode.Object;
		}

		/// <summary>
		/// With an entity and a localization meta, it rebuilds stale targets and then draws the
		/// entity section, the target type, the private toggle and the target popup. Otherwise only
		/// the entity section is drawn.
		/// </summary>
		public override void Gui()
		{
			if (localizationGo.Entity != null && localizationGo.Meta is BGMetaLocalizationA metaLocalizationA)
			{
				if (includePrivate != localizationGo.IncludePrivate || !object.Equals(lastEntity, localizationGo.Entity))
				{
					InitTargets();
				}

				EntityGui();

				EditorGUILayout.LabelField("Target type: " + GetTargetType(metaLocalizationA));

				bool newIncludePrivate = GUILayout.Toggle(localizationGo.IncludePrivate, "Include private",
					BGStyle.Editor_toggle);
				if (newIncludePrivate != localizationGo.IncludePrivate)
				{
					Change(serializedObject, "includePrivate", property => property.boolValue = newIncludePrivate);
					// ExitGUI ends this layout pass after the flag is written; a later Gui call
					// sees the cached includePrivate differ from the component and rebuilds the
					// list.
					GUIUtility.ExitGUI();
				}

				var newIndex = EditorGUILayout.Popup("Target", targetIndex,
					targetOptions.ConvertAll(i => i.ToString()).ToArray(),
					BGStyle.Editor_MiniPopup);

				if (targetIndex != newIndex)
				{
					var option = targetOptions[newIndex];
					// Path is assigned on the component directly, while the other target settings
					// go through serialized properties.
					localizationGo.Path = option.Path;
					Change(serializedObject, "targetComponent",
						property => property.objectReferenceValue = option.Component);
					Change(serializedObject, "targetField", property => property.stringValue = option.Field);
					Change(serializedObject, "isTargetProperty", property => property.boolValue = option.IsProperty);
					Change(serializedObject, "isArray", property => property.boolValue = option.IsArray);
					Change(serializedObject, "arrayIndex", property => property.intValue = option.ArrayIndex);
					targetIndex = newIndex;
				}

				if (localizationGo.IsArray)
				{
					EditorGUILayout.PropertyField(serializedObject.FindProperty("arrayIndex"));
				}
			}

			//no connection or wrong meta
			else
			{
				EntityGui();
			}
		}

		/// <summary>
		/// Returns the delegate field type named by the attribute on the meta's field type, or
		/// Unknown when either the field type or the attribute is missing.
		/// </summary>
		private string GetTargetType(BGMetaLocalizationA localizationGoMeta)
		{
			Type type = localizationGoMeta?.FieldType;
			if (type == null)
			{
				return "Unknown";
			}

			BGLocaleFieldAttribute attribute = BGLocaleFieldAttribute.Get(type);

			return attribute == null ? "Unknown" : BGAttribute.GetName(attribute.DelegateFieldType);
		}

		protected override void ShowFields(BGEntity entity)
		{
			if (entity != null && !(entity.Meta is BGMetaLocalizationA))
			{
				BGEditorUtility.HelpBox("Entity is connected to wrong meta. Meta should be of type localization", MessageType.Error);
				return;
			}

			base.ShowFields(entity);
		}

		/// <summary>
		/// Every entity update also rebuilds the target list after the base handling.
		/// </summary>
		protected override void EntityChanged(object sender, BGEventArgsEntityUpdated e)
		{
			base.EntityChanged(sender, e);
			InitTargets();
		}

		/// <summary>
		/// Type and member-name pair for the exclusion list; equality and hashing use both values.
		/// </summary>
		private class PropertyExclusion
		{
			public readonly Type Type;
			public readonly string Name;

			public PropertyExclusion(Type type, string name)
			{
				Type = type;
				Name = name;
			}

			protected bool Equals(PropertyExclusion other)
			{
				return Equals(Type, other.Type) && string.Equals(Name, other.Name);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((PropertyExclusion) obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// Multiplies one hash by 397 and xors in the other; a null member contributes
					// 0.
					return ((Type != null ? Type.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
				}
			}
		}

		/// <summary>
		/// One popup option. On selection, its component, member, flags and array index are copied
		/// into the serialized component, and Path is assigned to it.
		/// </summary>
		class LocalizationTarget
		{
			public Component Component;
			public string Field;
			public bool IsProperty;
			public bool IsPublic;
			public bool IsArray;
			public int ArrayIndex;
			public List<BGLocalizationGoA.LocalizationPath> Path;

			/// <summary>
			/// Builds ShortType.path.member plus bracketed details, and a full-name twin for the
			/// recommended lookup. For example, a public Text.text property yields "Text.text
			/// [property]", and because "UnityEngine.UI.Text.text" is listed the label becomes
			/// "[RECOMMENDED] Text.text [property]".
			/// </summary>
			public override string ToString()
			{
				if (Component == null || String.IsNullOrEmpty(Field))
					return "None";
				Type type = Component.GetType();
				string message = type.Name;
				string wellKnown = type.FullName;
				if (Path != null && Path.Count > 0)
				{
					foreach (BGLocalizationGoA.LocalizationPath path in
						Path)
					{
						message += "." + path.Field;
						wellKnown += "." + path.Field;
					}
				}

				message += "." + Field;
				wellKnown += "." + Field;

				var detailsAdded = false;
				message = AddDetails(message, ref detailsAdded, IsProperty, "property");
				message = AddDetails(message, ref detailsAdded, !IsPublic, "private");
				message = AddDetails(message, ref detailsAdded, IsArray, "array");
				if (detailsAdded)
				{
					message += "]";
				}

				//check if recommended
				if (WellKnownTargetList.Contains(wellKnown))
				{
					message = "[RECOMMENDED] " + message;
				}

				return message;
			}

			/// <summary>
			/// Opens " [" for the first true detail and uses commas after that; for example, a
			/// private array field gives " [private,array". ToString adds the closing bracket only
			/// if a detail was added.
			/// </summary>
			private string AddDetails(string message, ref bool detailsAdded, bool condition, string detail)
			{
				if (!condition)
					return message;

				if (!detailsAdded)
				{
					message += " [";
				}
				else
				{
					message += ",";
				}

				message += detail;
				detailsAdded = true;
				return message;
			}
		}
	}
}
