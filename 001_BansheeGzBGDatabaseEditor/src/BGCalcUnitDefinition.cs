/*
 * Describes one node type that can be placed in a calc graph: its unit type, its slash-separated
 * menu path and an optional creation delegate. AllUnitTypes scans every BGCalcUnitI implementation
 * once, keeps those with a non-hidden BGCalcUnitDefinitionAttribute, caches the result and hands
 * out copies. Custom providers instead call CreateDefinition and set a delegate, so that Create
 * returns a preconfigured unit rather than a default instance.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcUnitDefinition
    {
        private static readonly Dictionary<string, BGCalcUnitDefinition> type2Definition = new Dictionary<string, BGCalcUnitDefinition>();
        private static List<BGCalcUnitDefinition> allUnitTypes;

        public static List<BGCalcUnitDefinition> AllUnitTypes
        {
            get
            {
                // The cache is filled on first access only, and every caller gets its own copy to
                // extend or filter.
                if (allUnitTypes != null) return new List<BGCalcUnitDefinition>(allUnitTypes);

                allUnitTypes = new List<BGCalcUnitDefinition>();
                var types = BGUtil.GetAllImplementations(typeof(BGCalcUnitI));

                foreach (var type in types)
                {
                    var def = GetDefinition(type);
                    if (def == null) continue;

                    allUnitTypes.Add(def);
                }

                return new List<BGCalcUnitDefinition>(allUnitTypes);
            }
        }

        private static BGCalcUnitDefinition GetDefinition(Type type)
        {
            var attr = BGUtil.GetAttribute<BGCalcUnitDefinitionAttribute>(type);
            // Types without the attribute, or with the attribute marked hidden, produce no
            // definition and are left out of the menu.
            if (attr == null || attr.hidden) return null;

            var def = new BGCalcUnitDefinition(type, attr.name);

            return def;
        }

        public Func<BGCalcUnitI> CreateDelegate;

        public Type UnitType
        {
            get { return unitType; }
        }

        public string UnitPath
        {
            get { return unitPath; }
        }

        public string UnitName
        {
            get
            {
                // For "Special/Set result", UnitName is "Set result" and Folder is "Special". A
                // path without '/' gives null for both.
                var i = unitPath.LastIndexOf('/');
                if (i == -1) return null;
                return unitPath.Substring(i + 1, unitPath.Length - i - 1);
            }
        }

        public string Folder
        {
            get
            {
                var i = unitPath.LastIndexOf('/');
                if (i == -1) return null;
                return unitPath.Substring(0, i);
            }
        }

        private BGCalcUnitDefinition(Type unitType, string unitPath)
        {
            // An empty path or a null type throws an exception at construction, so every
            // definition has both.
            if (string.IsNullOrEmpty(unitPath)) throw new Exception("Unit name can not be null!");
            this.unitType = unitType ?? throw new Exception("Unit type can not be null!");
            this.unitPath = unitPath;
        }

        public BGCalcUnitI Create()
        {
            // A delegate takes precedence. Otherwise the type is created through its parameterless
            // constructor, and Init() is called if the unit implements BGCalcUnitInitializable.
            if (CreateDelegate != null) return CreateDelegate();

            var unit = (BGCalcUnitI) Activator.CreateInstance(unitType);
            if (unit is BGCalcUnitInitializable init) init.Init();
            return unit;
        }

        public override string ToString()
        {
            return UnitPath;
        }

        public static BGCalcUnitDefinition CreateDefinition(Type unitType, string unitPath)
        {
            return new BGCalcUnitDefinition(unitType, unitPath);
        }

        private readonly Type unitType;
        private readonly string unitPath;
    }
}
