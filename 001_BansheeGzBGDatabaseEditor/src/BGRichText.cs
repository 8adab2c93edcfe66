namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Rich text markup for labels drawn with a richText style.
    /// </summary>
    public static class BGRichText
    {
        /// <summary>
        /// Colour of highlighted text when none is given; set to suit the current skin (BGRepoWindow.InitStyles).
        /// </summary>
        public static string DefaultColor = "blue";

        /// <summary>
        /// The text wrapped in a color tag: the given colour (a name or #RRGGBB), or DefaultColor.
        /// </summary>
        public static string Highlight(string text, string color = null)
        {
            return "<color=" + (color ?? DefaultColor) + ">" + text + "</color>";
        }
    }
}
