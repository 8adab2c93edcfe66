/*
 * Holds one filter condition, which is a field of the root's table paired with an operator that
 * tests entities against it. The field id and operator are kept as live objects, and
 * ISerializationCallbackReceiver mirrors them into three strings: the field id, the operator
 * type's full name and the operator config. Error validates the chain root meta, field and
 * operator, and Name and ToString depend on it. Filter hands the entity list to the operator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Functions that is used for filter.
    /// filter contains 1 or more functions
    /// each function could be nested in a function group (all functions united by OR or AND operations)
    /// each function
    /// - has filed & operator. Field - is what we test (is field value equal to some value), operator - is some test. Each operator is some constant or other parameters
    /// </summary>
    [Serializable]
    public class BGFilterFunction : BGFilterFunctionA, ISerializationCallbackReceiver
    {
        [SerializeField] private string FieldIdString;
        [SerializeField] private string OperatorType;
        [SerializeField] private string OperatorConfig;
        private BGId fieldId;

        private BGFilterOperatorA @operator;

        public BGId FieldId
        {
            get => fieldId;
            set
            {
                if (fieldId == value) return;
                fieldId = value;
            }
        }

        public BGFilterOperatorA Operator
        {
            get => @operator;
            set
            {
                if (Equals(@operator, value)) return;
                @operator = value;
            }
        }

        /// <summary>
        /// Resolves through the root's meta id on every access, so it follows later changes to the
        /// root.
        /// </summary>
        public BGField Field => BGRepo.I.GetMeta(Root.MetaId).GetField(FieldId, false);

        public BGFilterFunction()
        {
        }

        /// <summary>
        /// Parent is not copied; the operator is a new instance of the same type configured through
        /// a ConfigToString/ConfigFromString round trip, so the two functions share no operator
        /// state.
        /// </summary>
        public BGFilterFunction(BGFilterFunction other)
        {
            fieldId = other.fieldId;
            FieldIdString = other.fieldId.ToString();
            if (other.Operator != null)
            {
                var create = BGFilterOperatorA.Create(other.Operator.GetType());
                @operator = BGFilterOperatorA.Create(other.Operator.GetType());
                @operator.ConfigFromString(other.Operator.ConfigToString());
            }
        }

        public override string Name
        {
            get
            {
                var error = Error;
                // Any validation problem shows as the literal "error" in the tree.
                if (error != null) return "error";
                var f = Root.Meta.GetField(FieldId, false);
                return (f == null ? "[no field]" : f.Name) + " " +
                       (Operator == null ? "[no operator]" : Operator.ToString(this));
            }
        }

        public override string Error
        {
            get
            {
                // Checks run in order and the first failure wins, e.g. an empty field id reports
                // before a missing operator.
                var metaId = Root.MetaId;
                if (metaId.IsEmpty) return "Meta id is not defined";
                if (FieldId.IsEmpty) return "Field id is not defined";
                if (Operator == null) return "Operator is not defined";
                var meta = BGRepo.I.GetMeta(metaId);
                if (meta == null) return "Meta is not found. Id=" + metaId;
                if (!meta.HasField(FieldId)) return "Field is not found. Meta=" + meta.Name + " field Id=" + FieldId;
                var error = Operator.GetError(this);
                if (error!= null) return "Operator error: " + error;

                return null;
            }
        }

        /// <summary>
        /// Requires a non-null Operator; callers can check Error first, which is non-null whenever
        /// Operator is null.
        /// </summary>
        public List<BGEntity> Filter(List<BGEntity> entities)
        {
            return Operator.Filter(entities, this);
        }

        public void OnBeforeSerialize()
        {
            FieldIdString = FieldId.ToString();
            if (Operator != null)
            {
                // The full type name is what OnAfterDeserialize passes to BGUtil.GetType to
                // recreate the operator.
                OperatorType = Operator.GetType().FullName;
                OperatorConfig = Operator.ConfigToString();
            }
            else OperatorType = null;
        }

        public void OnAfterDeserialize()
        {
            FieldId = new BGId(FieldIdString);
            if (!string.IsNullOrEmpty(OperatorType))
            {
                // Exceptions from resolving the type or applying the config are caught so
                // deserialization of the rest continues.
                try
                {
                    Operator = BGFilterOperatorA.Create(BGUtil.GetType(OperatorType));
                    Operator.ConfigFromString(OperatorConfig);
                }
                catch
                {
                }
            }
        }

        public override string ToString()
        {
            // Field.Name is reached only when Error is null, which means the field exists in the
            // meta.
            return Error ?? Field.Name + " " + (Operator == null ? "[no operator]" : Operator.ToString(this));
        }
    }
}
