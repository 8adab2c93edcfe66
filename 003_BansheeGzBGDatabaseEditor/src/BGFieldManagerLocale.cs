/*
 * Empty abstract base for locale field managers, adding nothing to BGFieldManagerA.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    public abstract class BGFieldManagerLocale : BGFieldManagerA {		

    }
}
