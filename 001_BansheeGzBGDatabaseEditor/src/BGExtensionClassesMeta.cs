/*
 * Builds the code model of the generated partial entity class for one meta: a nested factory, a
 * static names class, private constructors, a lazily cached meta property, static find, get and
 * create helpers, field properties, inbound relation lists, key and index lookups and, optionally,
 * one static property per named entity. Init drives all of this and must run after construction,
 * since the constructor leaves the class unnamed. Field builders come from a static cache, filled
 * on first use by scanning subtypes marked with the FieldBuilder attribute. Invalid entity-derived
 * identifiers abort generation by throwing BGException.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase.Editor {
  /// <summary>
  /// Very important code-gen class, generates class for BGMetaEntity
  /// </summary>
  public class BGExtensionClassesMeta : BGCodeGenClass, ICloneable {
    /// <summary>
    /// MetaPropertyName names the generated static property for the class's meta, and emitted
    /// bodies reach the meta through it. MetaFieldName is that property's backing field.
    /// </summary>
    public const string MetaPropertyName = "MetaDefault";
    public const string MetaConstName = "Meta";
    public const string MetaFieldName = "_metaDefault";

    /// <summary>
    /// Set in Init from the generator or the meta. When true, the NewEntity helpers are not
    /// emitted.
    /// </summary>
    protected bool readonlyMode;

    /// <summary>
    /// Maps a field's runtime type to a prototype builder. The map is shared by all instances and
    /// filled lazily.
    /// </summary>
    private static readonly Dictionary<Type, BGExtensionClassesField> FieldType2Builder = new Dictionary<Type, BGExtensionClassesField>();

    public static BGExtensionClassesField GetFieldBuilder(Type type, BGField field, string name, BGExtensionClassesGenerator generator) {
      // The map is filled while it is empty, i.e. on the first call. A builder type listing
      // several field types is registered for each of them, and a later registration for the same
      // field type replaces an earlier one.
      if (FieldType2Builder.Count == 0) {
        BGEditorUtility.ForEachWithAttribute<BGExtensionClassesGenerator.FieldBuilder>(BGUtil.GetAllSubTypes(typeof(BGExtensionClassesField)), (t, a) => {
          var fieldBuilder = BGUtil.Create<BGExtensionClassesField>(t);
          foreach (var ft in a.FieldTypes) {
            FieldType2Builder[ft] = fieldBuilder;
          }
        });
      }

      // Unregistered field types fall back to a plain BGExtensionClassesField. For registered
      // types, Init is called on a clone rather than on the cached prototype.
      var classBuilder = BGUtil.Get(FieldType2Builder, type);
      var result = classBuilder == null ? new BGExtensionClassesField() : (BGExtensionClassesField) classBuilder.Clone();
      result.Init(field, name, generator);
      return result;
    }

    /// <summary>
    /// The class has no name yet, and Init assigns ClassName, so an instance is incomplete until
    /// Init runs.
    /// </summary>
    public BGExtensionClassesMeta() : base((string) null) {
    }

    public virtual void Init(BGExtensionClassesGenerator generator, BGMetaEntity meta) {
      // Readonly mode is on if either the generator or the meta asks for it.
      readonlyMode = generator.Readonly || meta.UserDefinedReadonly;

      var metaClass = generator.GetMetaClass(meta);

      ClassName = metaClass;
      IsPartial = true;
      Extends = "BGEntity";
      Comment = meta.Comment;

      // Factory
      var factory = new BGCodeGenClass("Factory") {Extends = "BGEntity.EntityFactory"};
      factory.Add(new BGCodeGenClass.Method("NewEntity", "BGEntity",
          b => b.AppendLine("return new $(meta);", metaClass),
          new BGCodeGenClass.MethodArg("meta", "BGMetaEntity")));
      factory.Add(new BGCodeGenClass.Method("NewEntity", "BGEntity",
          builder => builder.AppendLine("return new $(meta, id);", metaClass),
          new BGCodeGenClass.MethodArg("meta", "BGMetaEntity"), new BGCodeGenClass.MethodArg("id", "BGId")));

      Add(factory);

      // names class
      var namesClass = new BGCodeGenClass("__Names") {IsStatic = true};
      namesClass.Add(new BGCodeGenClass.Constant(MetaConstName, "string", "\"" + meta.Name + "\"") {IsPublic = true});
      meta.ForEachField(field => namesClass.Add(new BGCodeGenClass.Constant(field.Name, "string", "\"" + field.Name + "\"") {IsPublic = true}));
      meta.ForEachKey(key => namesClass.Add(new BGCodeGenClass.Constant(key.Name, "string", "\"" + key.Name + "\"") {IsPublic = true}));
      meta.ForEachIndex(index => namesClass.Add(new BGCodeGenClass.Constant(index.Name, "string", "\"" + index.Name + "\"") {IsPublic = true}));

      Add(namesClass);

      //---------- constructor
      Add(new BGCodeGenClass.Constructor() {Extends = "base(" + MetaPropertyName + ")", AccessLevel = AccessLevel.Private});
      Add(new BGCodeGenClass.Constructor(new BGCodeGenClass.MethodArg("id", "BGId")) {Extends = "base(" + MetaPropertyName + ", id)", AccessLevel = AccessLevel.Private});
      Add(new BGCodeGenClass.Constructor(new BGCodeGenClass.MethodArg("meta", "BGMetaEntity")) {Extends = "base(meta)", AccessLevel = AccessLevel.Private});
      Add(new BGCodeGenClass.Constructor(new BGCodeGenClass.MethodArg("meta", "BGMetaEntity"), new BGCodeGenClass.MethodArg("id", "BGId")) {
        Extends = "base(meta, id)",
        AccessLevel = AccessLevel.Private
      });

      Add(GetMetaProperty(meta));

      //---------- meta properties/methods
      var events = new BGCodeGenClass.Property {IsStatic = true, ProperyName = "Events", Type = typeof(BGRepoEvents).FullName, Getter = b => b.AppendLine("return BGRepo.I.Events;")};
      Add(events);
      // UseExpressionBody is set on this method, and its emitted line carries no return keyword.
      var methodFind = new BGCodeGenClass.Method("FindEntity", metaClass, b => { b.AppendLine("BGCodeGenUtils.FindEntity(" + MetaPropertyName + ", filter);"); }, new BGCodeGenClass.MethodArg("filter", BGCodeGenClass.GenericPredicate(metaClass))) {
        isStatic = true,
        UseExpressionBody = true
      };
      Add(methodFind);

      var methodFind2 = new BGCodeGenClass.Method("FindEntities", BGCodeGenClass.GenericList(metaClass), builder => { builder.AppendLine("BGCodeGenUtils.FindEntities($, filter, result, sort);", MetaPropertyName); }, new BGCodeGenClass.MethodArg("filter", BGCodeGenClass.GenericPredicate(metaClass)),
          new BGCodeGenClass.MethodArg("result", BGCodeGenClass.GenericList(metaClass)) {DefaultValue = "null"}, new BGCodeGenClass.MethodArg("sort", BGCodeGenClass.GenericComparison(metaClass)) {DefaultValue = "null"}) {isStatic = true};
      Add(methodFind2);

      var method = new BGCodeGenClass.Method("ForEachEntity", null,
          b => { b.AppendLine("BGCodeGenUtils.ForEachEntity(" + MetaPropertyName + ", action, filter, sort);"); },
          new BGCodeGenClass.MethodArg("action", BGCodeGenClass.GenericAction(metaClass)), new BGCodeGenClass.MethodArg("filter", BGCodeGenClass.GenericPredicate(metaClass)) {DefaultValue = "null"},
          new BGCodeGenClass.MethodArg("sort", BGCodeGenClass.GenericComparison(metaClass)) {DefaultValue = "null"}) {isStatic = true, UseExpressionBody = true};
      Add(method);

      var method2 = new BGCodeGenClass.Method("GetEntity", metaClass, b => { b.AppendLine("return ($) $.GetEntity(entityId);", metaClass, MetaPropertyName); }, new BGCodeGenClass.MethodArg("entityId", "BGId")) {isStatic = true};
      Add(method2);
      // The index lookup goes through the meta's indexer and casts the result to the generated
      // class.
      var method3 = new BGCodeGenClass.Method("GetEntity", metaClass, b => b.AppendLine("return ($) $[index];", metaClass, MetaPropertyName), new BGCodeGenClass.MethodArg("index", "int")) {isStatic = true};
      Add(method3);
      var method4 = new BGCodeGenClass.Method("GetEntity", metaClass, b => b.AppendLine("return ($) $.GetEntity(entityName);", metaClass, MetaPropertyName), new BGCodeGenClass.MethodArg("entityName", "string")) {isStatic = true};
      Add(method4);

      var property = new BGCodeGenClass.Property {IsStatic = true, Type = "int", ProperyName = "CountEntities", Getter = b => b.AppendLine("return $.CountEntities;", MetaPropertyName)};
      Add(property);

      if (!readonlyMode) {
        var method5 = new BGCodeGenClass.Method("NewEntity", metaClass, b => { b.AppendLine("return ($) $.NewEntity();", metaClass, MetaPropertyName); }) {isStatic = true};
        Add(method5);

        var method6 = new BGCodeGenClass.Method("NewEntity", metaClass, b => { b.AppendLine("return ($) $.NewEntity(entityId);", metaClass, MetaPropertyName); }, new BGCodeGenClass.MethodArg("entityId", "BGId")) {isStatic = true};
        Add(method6);

        // The callback receives the new entity already cast to the generated class, wrapped in a
        // NewEntityContext.
        var method7 = new BGCodeGenClass.Method("NewEntity", metaClass, b => { b.AppendLine("return ($) $.NewEntity(new BGMetaEntity.NewEntityContext(entity => callback(($)entity)));", metaClass, MetaPropertyName, metaClass); },
            new BGCodeGenClass.MethodArg("callback", BGCodeGenClass.GenericAction(metaClass))) {
          isStatic = true,
          UseExpressionBody = true
        };
        Add(method7);
      }

      //---------- fields
      //properties
      meta.ForEachField(
          field => {
            // Each field gets its own builder, which first contributes members through OnBuild and
            // is then added itself.
            var fieldBuilder = GetFieldBuilder(field.GetType(), field, generator.GetFieldName(field), generator);
            fieldBuilder.OnBuild(field, this, generator);
            Add(fieldBuilder);
          });

      // A second pass adds a field-meta member for every field, after all the field builders have
      // been added.
      meta.ForEachField(field => Add(new BGExtensionClassesFieldMeta(field, generator.GetFieldName(field))));

      // "Id" is the expression that inbound relation getters pass as the current entity.
      ProcessIncomingRelations(this, meta, generator, "Id");

      //fields
      meta.ForEachKey(key => {
        Add(new BGExtensionClassesKey(key));
        BGExtensionClassesKey.AddGetMethods(this, generator, key);
      });

      meta.ForEachIndex(index => {
        Add(new BGExtensionClassesIndex(index));
        BGExtensionClassesIndex.AddGetMethods(this, generator, index);
      });

      // "Index" and "Id" are passed on as the index and id names used by the addressables loader
      // code.
      AddAddressablesFieldLoaderMethods(this, meta, generator.GetFieldName, "Index", "Id");

      // Per-entity properties are emitted only when the generator asks for them and the meta
      // requires unique names.
      if (generator.IsGeneratingPropertyForEachEntity && meta.UniqueName) {
        //all unique names
        var name2Entity = new Dictionary<string, BGEntity>();
        var count = 0;

        BGField<string> customNameField = null;
        // When the meta has a custom name field, its values replace entity.Name as the source of
        // the identifier.
        if (BGEditorUtility.IsMetaHasCustomNameField(meta)) {
          customNameField = (BGField<string>) meta.GetField(BGSettingsEditor.Model.GetNameFieldId(meta.Id));
        }

        meta.ForEachEntity(
            entity => {
              var entityName = customNameField == null ? entity.Name : customNameField[entity.Index];
              // Null or whitespace-only names produce no property.
              if (entityName == null || string.IsNullOrEmpty(entityName.Trim())) {
                return;
              }

              // Names are sanitized first: "Sword (Big)" becomes "Sword_Big_". A name with no
              // usable characters yields an empty string and is skipped.
              var generateName = GetEntityName(entityName);
              if (string.IsNullOrEmpty(generateName)) {
                return;
              }

              count++;
              // Distinct names can collide after sanitizing; e.g. "a.b" and "a(b" both give "a_b".
              // This check throws before the dictionary Add would.
              if (name2Entity.TryGetValue(generateName, out var alreadyPresent)) {
                EntityPrefixError(meta, "Two entities produce identical c# identifier [$]. Entities names should be unique. Entities indexes are [$] and [$]", generateName, entity.Index, alreadyPresent.Index);
              }

              name2Entity.Add(generateName, entity);
              Add(new BGCodeGenClass.Property {
                IsStatic = true,
                Type = metaClass,
                ProperyName = generator.GetEntityName(generateName),
                Getter = b => {
                  // Without a custom name field, the getter looks the entity up by its name. With
                  // one, it looks the entity up by id, since the custom value is not the entity
                  // name.
                  if (customNameField == null) {
                    b.AppendLine("return ($) $.GetEntity(\"$\");", metaClass, MetaPropertyName, entity.Name);
                  }
                  else {
                    entity.Id.ToULongKeys(out var u1, out var u2);
                    b.AppendLine("return ($) $.GetEntity(new BGId($UL, $UL));", metaClass, MetaPropertyName, u1, u2);
                  }
                }
              });
            }
        );

        // The limit is checked only after all entities were visited and their properties added.
        // Exceeding it throws.
        if (count > 50000) {
          EntityPrefixError(meta, "Number of entities with unique name exceed max number, $>50000 ", count);
        }
      }
    }

    //---------  incoming relations
    public static void ProcessIncomingRelations(BGCodeGenClass clazz, BGMetaEntity meta, BGCodeGeneratorA generator, string entityId) {
      // Each incoming relation field adds a using alias for the other meta's class and a public
      // list property on this class.
      ForEachIncomingRelation(meta, field => {
        clazz.AddImport(GetClassAliasImport(field.Meta, generator.GetMetaClassWithPackage(field.Meta)));
        // Inside the emitted getter, the relation field's field-meta property is read through the
        // alias class.
        var propertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(generator.GetFieldName(field));

        clazz.Add(new BGCodeGenClass.Property {
          ProperyName = GetPropertyNameForInboundRelation(field),
          Type = BGCodeGeneratorA.GetListClass(GetClassAlias(field.Meta)),
          IsPublic = true,
          Getter = b => b.AppendLine("BGCodeGenUtils.GetRelatedInbound<$>($.$, $);", GetClassAlias(field.Meta), GetClassAlias(field.Meta), propertyName, entityId)
        });
      });
    }


    //---------  field loader methods
    public static void AddAddressablesFieldLoaderMethods(BGCodeGenClass codeGenClass, BGMetaEntity meta, Func<BGField, string> fieldNameProvider, string indexName, string idName) {
      BGExtensionClassesAddressables.AddTo(codeGenClass, meta, fieldNameProvider, indexName, idName);
    }

    // generic methods
    public static void EntityPrefixError(BGMetaEntity meta, string message, params object[] args) {
      // The prefix has its own placeholder, so the meta name is inserted as the first argument;
      // e.g. args (name, 3, 1) become (metaName, name, 3, 1). The method always throws.
      var m = "Error while generating getters for entities for [$] meta: " + message;

      object[] newArgs;
      if (args == null || args.Length == 0) {
        newArgs = new[] {meta.Name};
      }
      else {
        var tmp = new List<object>(args);
        tmp.Insert(0, meta.Name);
        newArgs = tmp.ToArray();
      }


      throw new BGException(m, newArgs);
    }


    /// <summary>
    /// Make only A-z chars and _ left (others are replaced by "_")
    /// </summary>
    public static string GetEntityName(string name) {
      // The characters ., [, ], ( and ) become underscores. Any character that
      // char.IsLetterOrDigit accepts, including non-Latin letters and digits, is kept, as is '_'.
      // Everything else, such as spaces or '-', is dropped.
      var builder = new StringBuilder(name.Length);
      foreach (var c in name) {
        if (c == '.' || c == '[' || c == ']' || c == '(' || c == ')') {
          builder.Append('_');
          continue;
        }

        if (char.IsLetterOrDigit(c) || c == '_') {
          builder.Append(c);
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Returns the first character that is not a letter, digit or '_', or null when there is none,
    /// including for an empty string.
    /// </summary>
    public static char? IsValidIdentifier(string text) {
      for (var idx = 0; idx < text.Length; ++idx) {
        var character = text[idx];
        if (!char.IsLetterOrDigit(character) && ('_' != character)) {
          return character;
        }
      }

      return null;
    }

    /// <summary>
    /// The generated getter returns the cached static field or fills it via BGCodeGenUtils.GetMeta,
    /// passing the meta id as two ulong literals and a callback that clears the field. The meta's
    /// own runtime type is the property type.
    /// </summary>
    public static BGCodeGenClass.Property GetMetaProperty(BGMetaEntity meta) {
      return new BGCodeGenClass.Property {
        IsPublic = true,
        IsStatic = true,
        ProperyName = MetaPropertyName,
        Type = meta.GetType().FullName,
        PreBuild = b => b.AppendLine("private static $ $;", meta.GetType().FullName, MetaFieldName),
        Getter = b => {
          meta.Id.ToULongKeys(out var u1, out var u2);
          b.AppendLine("$ ?? ($ = BGCodeGenUtils.GetMeta<$>(new BGId($UL,$UL), () => $ = null));", MetaFieldName, MetaFieldName, meta.GetType().FullName, u1, u2, MetaFieldName);
        }
      };
    }

    /// <summary>
    /// Returns a fresh, uninitialized instance rather than a copy of this one's state, so Init must
    /// be called on it.
    /// </summary>
    public virtual object Clone() {
      return new BGExtensionClassesMeta();
    }
    
    //---------  incoming relations 
    /// <summary>
    /// For each field, that is subclass of BGAbstractRelationI and has relatedmeta = meta
    /// </summary>
    public static void ForEachIncomingRelation(BGMetaEntity meta,Action<BGField> action) {
      //--- scan repo for every abstractrelation
      meta.Repo.ForEachMeta(m => m.ForEachField(action, f => {
        if (!(f is BGAbstractRelationI)) {
          return false;
        }

        if (f is BGRelationI relation) {
          if (!Equals(relation.RelatedMeta, meta)) {
            return false;
          }

          if (!(f is BGFieldRelationSingle) && !(f is BGFieldRelationMultiple)) {
            return false;
          }

          // relation in nested meta, which is the owner relation of this nested meta
          if (f.Meta is BGMetaNested nested && Equals(nested.OwnerRelation, f)) {
            return false;
          }
        }

        if (f is BGManyTablesRelationI tables) {
          return tables.RelatedMetas.Contains(meta);
        }

        return true;
      }));
    }

    /// <summary>
    /// Produces "alias = full class name" for a using alias directive.
    /// </summary>
    public static string GetClassAliasImport(BGMetaEntity metaEntity, string metaClassNameWithPackage) {
      return GetClassAlias(metaEntity) + " = " + metaClassNameWithPackage;
    }
    
    /// <summary>
    /// The alias is a fixed prefix plus the meta name.
    /// </summary>
    public static string GetClassAlias(BGMetaEntity metaEntity) {
      return "Alias_rifegrt_"+ metaEntity.Name;
    }
    
    /// <summary>
    /// For example, meta "Order" with field "Customer" gives
    /// "RelatedOrderListUsingCustomerRelation".
    /// </summary>
    public static string GetPropertyNameForInboundRelation(BGField f) {
      return "Related" + f.Meta.Name + "ListUsing" + f.Name + "Relation";
    }
  }
}
