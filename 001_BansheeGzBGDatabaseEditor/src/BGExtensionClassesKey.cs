/*
 * Generates, for one database key, a static property on the generated entity class that lazily
 * resolves the key object, and static lookup methods that find entities by key values. The
 * constructor sets up the property's backing field and getter text. AddGetMethods then adds one
 * lookup overload for each leading run of the key's fields, plus list-returning overloads when the
 * key is not unique. In the emitted text each "$" is filled by the next argument, in order.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor {
  /// <summary>
  /// Property that returns Key for generated class
  /// </summary>
  public class BGExtensionClassesKey : BGCodeGenClass.Property {

    public BGExtensionClassesKey(BGKey key) {
      IsPublic = true;
      IsStatic = true;

      var keyName = key.Name;
      ProperyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(keyName);
      Type = typeof(BGKey).FullName;
      // The backing field name is a fixed prefix plus the key name, so each differently named key
      // on one class gets its own field.
      var _key = "_edeht3sdad33_" + keyName;
      PreBuild = b => b.AppendLine("private static $ $;", Type, _key);
      // The generated getter returns the cached static field. If the field is empty, it fills it
      // through BGCodeGenUtils.GetKey, passing the meta property, the key id split into two ulong
      // literals, and a callback that sets the field back to null.
      Getter = b => {
        key.Id.ToULongKeys(out var u1, out var u2);
        b.AppendLine("$ ?? ($ = BGCodeGenUtils.GetKey($, new BGId($UL, $UL), () => $ = null));", _key, _key, BGExtensionClassesMeta.MetaPropertyName, u1, u2, _key);
      };
    }

    //---------- get

    public static void AddGetMethods(BGExtensionClassesMeta classesMeta, BGExtensionClassesGenerator generator, BGKey key) {
      var metaClass = generator.GetMetaClass(key.Meta);

      var count = key.CountFields;
      // For a key over fields (A:int, B:string), i1=0 emits GetEntityByKeyX(A) and i1=1 emits
      // GetEntityByKeyX(A, B), so callers may pass any leading subset of the key's fields.
      for (var i1 = 0; i1 < count; i1++) {
        var methodArgs = new BGCodeGenClass.MethodArg[i1 + 1];

        //prepare
        var methodParams = new System.Text.StringBuilder();
        for (var i2 = 0; i2 <= i1; i2++) {
          var field = key.GetField(i2);
          var fieldBuilder = BGExtensionClassesMeta.GetFieldBuilder(field.GetType(), field, generator.GetFieldName(field), generator);

          string type;
          // A builder that supplies its own type overrides the value-type mapping for the
          // parameter type.
          if (fieldBuilder is BGExtensionClassesField.CustomFieldTypeProvider) {
            type = ((BGExtensionClassesField.CustomFieldTypeProvider) fieldBuilder).GetFieldType();
          }
          else {
            type = BGCodeGeneratorA.GetValueType(field.ValueType);
          }

          methodArgs[i2] = new BGCodeGenClass.MethodArg(field.Name, type);

          if (methodParams.Length != 0) {
            methodParams.Append(", ");
          }

          methodParams.Append(field.Name);
        }

        var fieldName = "GetEntityByKey" + key.Name;
        // With up to four key arguments the call is emitted with explicit type arguments, e.g.
        // "<int, string>". Longer keys use the call form without them.
        if (methodArgs.Length <= 4) {
          var genericParams = "<";
          foreach (var methodArg in methodArgs) {
            if (genericParams.Length != 1) {
              genericParams += ", ";
            }
            genericParams += methodArg.Type;
          }

          genericParams += ">";


          classesMeta.Add(new BGCodeGenClass.Method(fieldName, metaClass,
              b => b.AppendLine("return ($) $.GetEntityByKey$($);", metaClass, BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name), genericParams, methodParams),
              methodArgs) {
            isStatic = true
          });
        }
        else {
          classesMeta.Add(new BGCodeGenClass.Method(fieldName, metaClass,
              b => b.AppendLine("return ($) $.GetEntityByKey($);", metaClass, BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name), methodParams),
              methodArgs) {
            isStatic = true
          });
        }

        //if not unique then list
        if (!key.IsUnique) {
          var fieldName2 = "GetEntitiesByKey" + key.Name;
          var returnType = BGCodeGenClass.GenericList(metaClass);

          // The list form puts the entity class first, e.g. "<MyClass, int, string>".
          var genericParams = "<" + metaClass;
          foreach (var methodArg in methodArgs) {
            genericParams += ", ";
            genericParams += methodArg.Type;
          }

          genericParams += ">";
          // This replaces methodArgs with a new array ending in an optional result list. The
          // single-entity method added above keeps the earlier array.
          methodArgs = new List<BGCodeGenClass.MethodArg>(methodArgs) {new BGCodeGenClass.MethodArg("result", returnType) {DefaultValue = "null"}}.ToArray();

          // Five arguments here means at most four key fields plus result, matching the limit of
          // the single-entity form.
          if (methodArgs.Length <= 5) {
            classesMeta.Add(new BGCodeGenClass.Method(fieldName2, returnType,
                b => b.AppendLine("return $.GetEntitiesByKey$(result, $);", BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name), genericParams, methodParams),
                methodArgs) {
              isStatic = true
            });
          }
          else {
            classesMeta.Add(new BGCodeGenClass.Method(fieldName2, returnType,
                b => b.AppendLine("return $.GetEntitiesByKey<$>(result, $);", BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name), metaClass, methodParams),
                methodArgs) {
              isStatic = true
            });
          }
        }
      }
    }
  }
}
