/*
 * Declares an empty diagnostics class with no members.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGToolDiagnostics
    {
    }
    
}
