// Stands in for UnityEngine.UIElements inline styles (IStyle, StyleLength, StyleColor, StyleEnum, Length) and their enums; values are kept, not rendered.
using System;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public enum Position
    {
        Relative,
        Absolute
    }

    public enum FlexDirection
    {
        Column,
        ColumnReverse,
        Row,
        RowReverse
    }

    public enum DisplayStyle
    {
        Flex,
        None
    }

    /// <summary>
    /// Only a number is kept; Unity's Length also has a unit, pixels by default or percent.
    /// </summary>
    public struct Length
    {
        public float value { get; set; }

        public Length(float value)
        {
            this.value = value;
        }

        public static implicit operator Length(float value) => new Length(value);
    }

    /// <summary>A length set on an element (0 when not set).</summary>
    public struct StyleLength
    {
        /// <summary>
        /// No keyword is kept, unlike Unity's StyleLength, whose keyword can mark auto or initial
        /// instead of a length.
        /// </summary>
        public Length value { get; }

        public StyleLength(float v) : this(new Length(v))
        {
        }

        public StyleLength(Length v)
        {
            value = v;
        }

        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
    }

    public struct StyleColor
    {
        public Color value { get; }

        public StyleColor(Color v)
        {
            value = v;
        }

        public static implicit operator StyleColor(Color v) => new StyleColor(v);
    }

    /// <summary>An enum style value (the enum's first value when not set).</summary>
    public struct StyleEnum<T> where T : struct, IConvertible
    {
        public T value { get; }

        public StyleEnum(T v)
        {
            value = v;
        }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }

    /// <summary>The style properties the editor sets on its elements.</summary>
    public interface IStyle
    {
        StyleEnum<Position> position { get; set; }
        StyleLength left { get; set; }
        StyleLength top { get; set; }
        StyleLength right { get; set; }
        StyleLength bottom { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength minWidth { get; set; }
        StyleLength minHeight { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength marginBottom { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleColor color { get; set; }
        StyleLength fontSize { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
    }

    /// <summary>
    /// Values are only stored; in Unity, setting an inline style also relayouts and repaints the
    /// element.
    /// </summary>
    internal class InlineStyle : IStyle
    {
        public StyleEnum<Position> position { get; set; }
        public StyleLength left { get; set; }
        public StyleLength top { get; set; }
        public StyleLength right { get; set; }
        public StyleLength bottom { get; set; }
        public StyleLength width { get; set; }
        public StyleLength height { get; set; }
        public StyleLength minWidth { get; set; }
        public StyleLength minHeight { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength marginTop { get; set; }
        public StyleLength marginRight { get; set; }
        public StyleLength marginBottom { get; set; }
        public StyleEnum<FlexDirection> flexDirection { get; set; }
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleColor color { get; set; }
        public StyleLength fontSize { get; set; }
        public StyleEnum<TextAnchor> unityTextAlign { get; set; }
    }
}
