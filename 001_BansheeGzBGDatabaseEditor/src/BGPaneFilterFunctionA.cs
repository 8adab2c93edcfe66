using System;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// base pane for the left selected item
    /// </summary>
    public abstract class BGPaneFilterFunctionA : BGVerticalPane
    {
        public Action<BGFilterFunctionA> OnDelete { get; set; }
    }
}
