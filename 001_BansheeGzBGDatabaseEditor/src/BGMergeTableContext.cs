/*
 * Passes a header-drawing callback, such as a back button, to a change's custom view.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeTableContext
    {

        public System.Action Header;
    }
}
