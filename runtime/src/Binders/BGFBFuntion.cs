using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Function that converts a field's value before a field binder writes it to its target.
    /// A custom function extends this class (with a public parameterless constructor); the editor offers every subclass.
    /// </summary>
    public abstract class BGFBFuntion
    {
        /// <summary>
        /// Name shown in the field chooser
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Type of the converted value
        /// </summary>
        public abstract Type ReturnType { get; }

        /// <summary>
        /// Can the function convert values of the field?
        /// </summary>
        public abstract bool Supports(BGField field);

        /// <summary>
        /// The converted value
        /// </summary>
        public abstract object Convert(object value);

        public override bool Equals(object obj) => obj != null && obj.GetType() == GetType();

        public override int GetHashCode() => GetType().GetHashCode();
    }

    /// <summary>
    /// Converts any value to its string form
    /// </summary>
    public class BGFBFuntionToString : BGFBFuntion
    {
        internal static readonly BGFBFuntionToString Instance = new BGFBFuntionToString();

        public override string Name => "toString";

        public override Type ReturnType => typeof(string);

        public override bool Supports(BGField field) => field.ValueType != typeof(string);

        public override object Convert(object value) => value?.ToString();
    }
}
