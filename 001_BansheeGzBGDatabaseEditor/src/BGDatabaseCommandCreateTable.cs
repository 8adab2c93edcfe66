/*
 * Defines a two-stage command that creates a table in a BGRepo and adds typed fields to it. Init
 * takes the table name from the header tokens. AddParameters is called once per following line and
 * turns "name type [key=value ...]" into a FieldProto. Execute creates the table as a BGMetaRow if
 * it is missing, then builds each field through a static map from a field type's descriptor name
 * to a factory delegate. Asset-field factories set up a loader from the parameters, and relation
 * and enum factories resolve the "related" and "enumType" parameters. Fields whose name already
 * exists on the table are left untouched.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDatabaseCommandCreateTable : BGDatabaseCommandA
    {
        /// <summary>
        /// Holds one parsed field line: the source line number used in error messages, the field
        /// name, the type key into Type2Factory, and the raw parameter tokens. Parameters is null
        /// when the line had only a name and a type.
        /// </summary>
        public class FieldProto
        {
            public readonly int Line;
            public readonly string Name;
            public readonly string Type;
            public readonly string[] Parameters;

            public FieldProto(int line, string name, string type)
            {
                Line = line;
                Name = name;
                Type = type;
            }

            /// <summary>
            /// Parameters stay in unparsed "key=value" form. They are only read when the factory
            /// for this field runs.
            /// </summary>
            public FieldProto(int line, string name, string type, string[] parameters) : this(line, name, type)
            {
                Parameters = parameters;
            }
        }

        /// <summary>
        /// Kept in the order AddParameters received the lines, and Execute creates fields in that
        /// same order. A relation field's "related" table is looked up when the field is created,
        /// so it must already be in the repo by then.
        /// </summary>
        private readonly List<FieldProto> fields=new List<FieldProto>();
        /// <summary>
        /// The key is the Name from each field class's FieldDescriptor attribute, and the value
        /// builds that field on a given meta. The map is filled once by the static constructor.
        /// Dictionary.Add throws on a duplicate key, so two registered classes with the same
        /// descriptor name would make the type initializer fail.
        /// </summary>
        private static readonly Dictionary<string, Func<BGMetaEntity, FieldProto, BGField>> Type2Factory;
        private string metaName;

        /// <summary>
        /// Init expects the table name as the third token, right after these two words.
        /// </summary>
        public override string[] Identifiers
        {
            get { return new[] {"CREATE", "TABLE"}; }
        }

        public override int Stages
        {
            get { return 2; }
        }

        /// <summary>
        /// GetFieldType indexes [0] into the attribute array. Every class registered here must
        /// carry a FieldDescriptor, or the type initializer throws and the whole command type
        /// becomes unusable.
        /// </summary>
        static BGDatabaseCommandCreateTable()
        {
            //create field map
            Type2Factory=new Dictionary<string, Func<BGMetaEntity, FieldProto, BGField>>();
            Type2Factory.Add(GetFieldType(typeof(BGFieldBool)), (meta, fieldProto) => new BGFieldBool(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldBounds)), (meta, fieldProto) => new BGFieldBounds(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldColor)), (meta, fieldProto) => new BGFieldColor(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldDouble)), (meta, fieldProto) => new BGFieldDouble(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldFloat)), (meta, fieldProto) => new BGFieldFloat(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldDecimal)), (meta, fieldProto) => new BGFieldDecimal(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldGuid)), (meta, fieldProto)  => new BGFieldGuid(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldId)), (meta, fieldProto) => new BGFieldId(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldInt)), (meta, fieldProto) => new BGFieldInt(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldLong)), (meta, fieldProto) => new BGFieldLong(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldQuaternion)), (meta, fieldProto) => new BGFieldQuaternion(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldRay)), (meta, fieldProto) => new BGFieldRay(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldRay2d)), (meta, fieldProto) => new BGFieldRay2d(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldRect)), (meta, fieldProto) => new BGFieldRect(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldString)), (meta, fieldProto) => new BGFieldString(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldText)), (meta, fieldProto) => new BGFieldText(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector2)), (meta, fieldProto) => new BGFieldVector2(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector3)), (meta, fieldProto) => new BGFieldVector3(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector4)), (meta, fieldProto) => new BGFieldVector4(meta, fieldProto.Name));
            //Nullable
            Type2Factory.Add(GetFieldType(typeof(BGFieldBoolNullable)), (meta, fieldProto) => new BGFieldBoolNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldColorNullable)), (meta, fieldProto) => new BGFieldColorNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldDoubleNullable)), (meta, fieldProto) => new BGFieldDoubleNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldFloatNullable)), (meta, fieldProto) => new BGFieldFloatNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldGuidNullable)), (meta, fieldProto) => new BGFieldGuidNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldIntNullable)), (meta, fieldProto) => new BGFieldIntNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldKeyCode)), (meta, fieldProto) => new BGFieldKeyCode(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListBool)), (meta, fieldProto) => new BGFieldListBool(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListColor)), (meta, fieldProto) => new BGFieldListColor(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListDouble)), (meta, fieldProto) => new BGFieldListDouble(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListFloat)), (meta, fieldProto) => new BGFieldListFloat(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListGuid)), (meta, fieldProto) => new BGFieldListGuid(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListInt)), (meta, fieldProto) => new BGFieldListInt(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListLong)), (meta, fieldProto) => new BGFieldListLong(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListQuaternion)), (meta, fieldProto) => new BGFieldListQuaternion(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListString)), (meta, fieldProto) => new BGFieldListString(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListVector2)), (meta, fieldProto) => new BGFieldListVector2(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListVector3)), (meta, fieldProto) => new BGFieldListVector3(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldListVector4)), (meta, fieldProto) => new BGFieldListVector4(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldLongNullable)), (meta, fieldProto) => new BGFieldLongNullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldQuaternionNullable)), (meta, fieldProto) => new BGFieldQuaternionNullable(meta, fieldProto.Name));
            //Unity Extension
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityFont)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityFont(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityMaterial)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityMaterial(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityObject)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityObject(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityPrefab)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityPrefab(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnitySprite)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnitySprite(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityTexture)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityTexture(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityTexture2d)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityTexture2d(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnityAudioClip)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnityAudioClip(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldUnitySpriteMultiple)), (meta, fieldProto) => AssetField(fieldProto, new BGFieldUnitySpriteMultiple(meta, fieldProto.Name)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldReferenceToUnityObject)), (meta, fieldProto) => new BGFieldReferenceToUnityObject(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldReferenceListMV)), (meta, fieldProto) => new BGFieldReferenceListMV(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldReferenceToEntityGo)), (meta, fieldProto) => new BGFieldReferenceToEntityGo(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldReferenceToEntityGoList)), (meta, fieldProto) => new BGFieldReferenceToEntityGoList(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldReferenceToUnityObjectList)), (meta, fieldProto) => new BGFieldReferenceToUnityObjectList(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector2Nullable)), (meta, fieldProto) => new BGFieldVector2Nullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector3Nullable)), (meta, fieldProto) => new BGFieldVector3Nullable(meta, fieldProto.Name));
            Type2Factory.Add(GetFieldType(typeof(BGFieldVector4Nullable)), (meta, fieldProto) => new BGFieldVector4Nullable(meta, fieldProto.Name));
            // Relation fields take their target table from the "related" parameter, resolved when
            // Execute runs.
            Type2Factory.Add(GetFieldType(typeof(BGFieldRelationSingle)), (meta, fieldProto) => new BGFieldRelationSingle(meta, fieldProto.Name, GetRelated(fieldProto, meta)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldRelationMultiple)), (meta, fieldProto) => new BGFieldRelationMultiple(meta, fieldProto.Name, GetRelated(fieldProto, meta)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldNested)), (meta, fieldProto) => new BGFieldNested(meta, fieldProto.Name));
            // Enum-based fields need the "enumType" parameter, resolved to a System.Type when the
            // field is created.
            Type2Factory.Add(GetFieldType(typeof(BGFieldEnum)), (meta, fieldProto) => new BGFieldEnum(meta, fieldProto.Name, GetEnumType(fieldProto, meta)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldEnumByte)), (meta, fieldProto) => new BGFieldEnumByte(meta, fieldProto.Name, GetEnumType(fieldProto, meta)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldEnumShort)), (meta, fieldProto) => new BGFieldEnumShort(meta, fieldProto.Name, GetEnumType(fieldProto, meta)));
            Type2Factory.Add(GetFieldType(typeof(BGFieldEnumList)), (meta, fieldProto) => new BGFieldEnumList(meta, fieldProto.Name, GetEnumType(fieldProto, meta)));
        }

        /// <summary>
        /// There are two overloads, one for single-asset bases and one for asset-array bases. Both
        /// pass the field to SetUpLoader through the shared WithLoaderI interface and return the
        /// same instance.
        /// </summary>
        private static BGField AssetField<T>(FieldProto fieldProto, BGFieldUnityAssetA<T> field) where T: UnityEngine.Object
        {
            SetUpLoader(field, fieldProto);
            return field;
        }

        private static BGField AssetField<T>(FieldProto fieldProto, BGFieldUnityAssetArrayA<T> field) where T:UnityEngine.Object
        {
            SetUpLoader(field, fieldProto);
            return field;
        }

        /// <summary>
        /// If there are no parameters, nothing is changed and the field keeps its default loader.
        /// Otherwise each non-empty token must be name=value, with the name compared in lower case
        /// and the value kept as written. Only "loader" and "bundle" are accepted. For example,
        /// ["loader=A.B", "bundle=ui"] gives loader "A.B" and bundle "ui", while "Loader=A.B" is
        /// also accepted.
        /// </summary>
        private static void SetUpLoader(BGAssetLoaderA.WithLoaderI field, FieldProto fieldProto)
        {
            var parameters = fieldProto.Parameters;
            if (parameters == null || parameters.Length == 0) return; // have only type and name
            string loader = null;
            
            string bundle = null;
            for (var i = 0; i < parameters.Length; i++)
            {
                var token = parameters[i];
                if (string.IsNullOrEmpty(token)) continue;
                // A value that contains '=' produces more than two parts and is rejected. For
                // example, "bundle=a=b" splits into 3 parts and throws.
                var parts = token.Split('=');
                if (parts.Length != 2) throw new BGException("Invalid token $ at line($). Should be in name=value format",token, fieldProto.Line);
                var name = parts[0];
                var value = parts[1];
                switch (name.ToLower())
                {
                    case "loader":
                        loader = value;
                        break;
                    case "bundle":
                        bundle = value;
                        break;
                    default:
                        throw new BGException("Invalid token $ at line($). Unrecognizable parameter name: $",token, fieldProto.Line, name);
                }
            }
            // Once any parameter is given, a loader class is required.
            if (loader == null) throw new BGException("Required 'loader' parameter is missing at line($)",fieldProto.Line);
            //loader class
            var loaderTypes = BGAssetLoaderA.LoaderTypes;
            Type type = null;
            foreach (var t in loaderTypes)
            {
                if (!string.Equals(t.FullName,loader)) continue;
                type = t;
                break;
            }
            if(type==null) throw   new BGException("Can not find class for loader at line($), class=$",fieldProto.Line, loader);
            //create loader
            var loaderObject = Activator.CreateInstance(type) as BGAssetLoaderA;
            switch (loaderObject)
            {
                // Only the asset-bundle loader gets extra setup, and it requires "bundle". A
                // "bundle" given with any other loader is accepted and ignored.
                case BGAssetLoaderAssetBundle s:
                    if(bundle==null) throw new BGException("Required parameter bundle is missing at line($)",fieldProto.Line);
                    s.AssetBundle = bundle;
                    break;
            }

            if(loaderObject==null) throw new BGException("Can not create a loader at line($), loader class=",fieldProto.Line,loader);
            
            field.AssetLoader = loaderObject;
        }

        /// <summary>
        /// The parameter name is matched case-sensitively here, unlike in SetUpLoader. The result
        /// of BGUtil.GetType is returned without a null check.
        /// </summary>
        private static Type GetEnumType(FieldProto fieldProto, BGMetaEntity meta)
        {
            const string parameterName = "enumType";
            var enumType = GetParameter(parameterName, fieldProto.Parameters);
            if (string.IsNullOrEmpty(enumType)) throw new BGException("Missing required 'enumType' parameter for enum field (line $): table='$', field='$'. Correct format: [fieldName] enum enumType=[Full Enum Type name]" , fieldProto.Line, meta.Name, fieldProto.Name);
            var type = BGUtil.GetType(enumType);
            return type;
        }

        /// <summary>
        /// Resolves the "related" table name through the meta's own repo. It throws when the
        /// parameter is absent or empty, or when no table has that name.
        /// </summary>
        private static BGMetaEntity GetRelated(FieldProto fieldProto, BGMetaEntity meta)
        {
            const string parameterName = "related";
            var related = GetParameter(parameterName, fieldProto.Parameters);
            if(string.IsNullOrEmpty(related))throw new BGException("Missing required 'related' parameter for relationSingle field (line $): table='$', field='$'. Correct format: [fieldName] relationSingle related=[RelatedTableName]" , fieldProto.Line, meta.Name, fieldProto.Name);
            var relatedMeta = meta.Repo.GetMeta(related);
            if (relatedMeta == null) throw new BGException("Can not find related table for relationSingle field, line($), missing table: $", fieldProto.Line, related);
            return relatedMeta;
        }

        /// <summary>
        /// Returns the value of the first token whose key exactly equals name, for example "Items"
        /// for name "related" and tokens ["related=Items"]. Empty or malformed tokens are skipped
        /// rather than rejected. Returns null when parameters is null or no key matches.
        /// </summary>
        private static string GetParameter(string name, string[] parameters)
        {
            if (parameters == null) return null;
            foreach (var token in parameters)
            {
                if(string.IsNullOrEmpty(token)) continue;
                var parts = token.Split('=');
                if(parts.Length != 2 || !string.Equals(name,parts[0])) continue;
                return parts[1];
            }
            return null;
        }

        /// <summary>
        /// Reads the Name of the FieldDescriptor attribute declared directly on the type, ignoring
        /// inherited attributes. This string is the type word users write on a field line.
        /// </summary>
        public static string GetFieldType(Type type)
        {
            var desc = type.GetCustomAttributes(typeof(BGField.FieldDescriptor), false)[0] as BGField.FieldDescriptor;
            return desc.Name;
        }

        /// <summary>
        /// Tokens are the header line split into words. tokens[0] and tokens[1] are the
        /// identifiers, tokens[2] is the table name, and any further tokens are ignored.
        /// BGMetaObject.CheckName returns error text, or null when the name is acceptable.
        /// </summary>
        public override void Init(BGRepo repo, int line, string[] tokens)
        {
            base.Init(repo, line, tokens);
            if (tokens.Length<3) throw new BGException("Invalid format for '$' command, line($) : table name is missing", Name, line);
            metaName = tokens[2];
            var error = BGMetaObject.CheckName(metaName);
            if (error != null) throw new BGException("Invalid table name for '$' command, line($) : $", Name, line, error);
        }

        /// <summary>
        /// Splits on spaces and drops empty entries, so repeated spaces are harmless. The type is
        /// checked against Type2Factory right away, so an unknown type fails while parsing, with
        /// its line number. For example, "hp T a=1 b=2" gives Name "hp", Type "T" and Parameters
        /// ["a=1", "b=2"]. The field name itself is not validated here.
        /// </summary>
        public override void AddParameters(int line, string command)
        {
            var tokens = command.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length < 2) throw new BGException("Invalid parameters for '$' command, line($) : expected [FieldName] and [FieldType]", Name, line);
            var fieldName = tokens[0];
            var fieldType = tokens[1];
            if (!Type2Factory.ContainsKey(fieldType)) throw new BGException("Unknown field type for '$' command, line($) : $", Name, line, fieldType);
            if (tokens.Length == 2)
            {
                fields.Add(new FieldProto(line, fieldName, fieldType));
            }
            else
            {
                var length = tokens.Length - 2;
                var parameters = new string[length];
                Array.Copy(tokens, 2, parameters, 0, length);
                fields.Add(new FieldProto(line, fieldName, fieldType, parameters));
            }
        }

        /// <summary>
        /// Must run after Init, since metaName is set there. The new BGMetaRow is not stored, and
        /// the following lookup through the inherited repo relies on the new table being reachable
        /// there. If a table with this name already exists, it is reused and only missing fields
        /// are added.
        /// </summary>
        public override void Execute()
        {
            if (!repo.HasMeta(metaName)) new BGMetaRow(repo, metaName);
            var meta = repo[metaName];
            foreach (var fieldProto in fields)
            {
                CreateField(fieldProto, meta);
            }
        }

        /// <summary>
        /// Public and static, so it can be called without a command instance. A field with the same
        /// name is skipped even if its type differs. BGUtil.Get is used for the lookup, and a null
        /// result is treated as an unknown type, which covers callers that bypass AddParameters.
        /// The created field is not returned.
        /// </summary>
        public static void CreateField(FieldProto fieldProto, BGMetaEntity meta)
        {
            //skip exisiting fields
            var field = meta.GetField(fieldProto.Name, false);
            if (field != null) return;
            var type = fieldProto.Type;
            var creator = BGUtil.Get(Type2Factory, type);
            if (creator == null) throw new BGException("Unknown field type at line($) : $", fieldProto.Line, type);
            creator(meta, fieldProto);
        }

        /// <summary>
        /// Returns a fresh instance with an empty field list and no table name, so parsed state is
        /// never shared between commands.
        /// </summary>
        public override BGDatabaseCommandI Create()
        {
            return new BGDatabaseCommandCreateTable();
        }
    }
}
