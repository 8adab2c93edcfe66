using System;
using System.Collections;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Maps the name of an enum type that can not be found (e.g. renamed) to its new name
    /// </summary>
    public interface BGEnumTypeNameMapper
    {
        /// <summary>
        /// New full type name for the old one (null: no mapping)
        /// </summary>
        string Map(string oldName);
    }

    /// <summary>
    /// Adds validation errors to logs
    /// </summary>
    public static class BGValidator
    {
        /// <summary>
        /// Adds the error ($ placeholders as in BGUtil.Format) to each log
        /// </summary>
        public static void Add(BGValidationLog[] logs, string error, params object[] parameters)
        {
            if (logs == null) return;
            foreach (var log in logs) log?.Add(error, parameters);
        }
    }

    /// <summary>
    /// Validates the values of a field, row by row. The default validator reports required fields without a value
    /// (null, empty string or empty collection; a relation to a deleted row has no value). Asset fields get the
    /// editor's asset validator (BansheeGz.BGDatabase.Editor.BGFieldValidatorAsset) when it is loaded, which also
    /// checks that the asset can be loaded.
    /// </summary>
    public class BGFieldValidator
    {
        private const string AssetValidatorType = "BansheeGz.BGDatabase.Editor.BGFieldValidatorAsset";

        private BGField validatedField;

        /// <summary>
        /// The validated field
        /// </summary>
        protected virtual BGField field
        {
            get => validatedField;
            set => validatedField = value;
        }

        /// <summary>
        /// Validator for the field
        /// </summary>
        public static BGFieldValidator GetValidator(BGField field)
        {
            if (field == null) throw new BGException("Can not create validator: field is null");
            BGFieldValidator result = null;
            if (field is BGFieldUnityAssetI && field is BGAssetLoaderA.WithLoaderI)
            {
                var type = BGUtil.GetType(AssetValidatorType);
                if (type != null && typeof(BGFieldValidator).IsAssignableFrom(type)) result = BGUtil.Create<BGFieldValidator>(type);
            }

            if (result == null) result = new BGFieldValidator();
            result.field = field;
            return result;
        }

        /// <summary>
        /// Validates the value of the row; logsProvider gives the logs an error goes to
        /// </summary>
        public virtual void Validate(BGEntity entity, Func<BGValidationLog[]> logsProvider)
        {
            var validated = field;
            if (validated == null || !validated.Required) return;
            object value;
            try
            {
                value = validated.GetValue(entity.Index);
            }
            catch (Exception e)
            {
                BGValidator.Add(logsProvider(), "Field [$] is required, but its value at entity #$ [$] can not be read: $", validated.FullName, entity.Index, entity.FullName, e.Message);
                return;
            }

            if (HasValue(value)) return;
            BGValidator.Add(logsProvider(), "Field [$] is required, but has no value at entity #$ [$]", validated.FullName, entity.Index, entity.FullName);
        }

        private static bool HasValue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case UnityEngine.Object unityObject:
                    return unityObject != null;
                case string text:
                    return text.Length > 0;
                case ICollection collection:
                    return collection.Count > 0;
                default:
                    return true;
            }
        }
    }
}
