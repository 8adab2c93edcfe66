using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    public abstract partial class BGMetaEntity
    {
        private static readonly Dictionary<string, BGEntity.EntityFactory> typeName2Factory = new Dictionary<string, BGEntity.EntityFactory>();

        /// <summary>
        /// A new row object: an instance of the class generated for this table (found by the code generation add-on's
        /// class names) if the add-on is on and the class is compiled, else a plain BGEntity
        /// </summary>
        private BGEntity NewEntityInstance(BGId id)
        {
            var addon = repo.Addons.Get<BGAddonCodeGen>();
            if (addon == null) return new BGEntity(this, id);

            var factoryTypeName = addon.GetMetaTypeWithPackage(Name) + "+Factory";
            BGEntity.EntityFactory factory;
            lock (typeName2Factory)
            {
                if (!typeName2Factory.TryGetValue(factoryTypeName, out factory))
                {
                    var factoryType = BGUtil.GetType(factoryTypeName);
                    factory = factoryType != null && typeof(BGEntity.EntityFactory).IsAssignableFrom(factoryType)
                        ? (BGEntity.EntityFactory) Activator.CreateInstance(factoryType)
                        : null;
                    typeName2Factory[factoryTypeName] = factory;
                }
            }

            return factory == null ? new BGEntity(this, id) : factory.NewEntity(this, id);
        }
    }
}
