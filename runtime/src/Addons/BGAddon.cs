using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// An optional feature of a database (code generation, localization, partitions...). An add-on
    /// type carries an AddonDescriptor, has a public parameterless constructor, and keeps its
    /// settings in ConfigToString/ConfigFromString (and ConfigToBytes/ConfigFromBytes for the binary format).
    /// </summary>
    public abstract class BGAddon : BGConfigurableI
    {
        /// <summary>
        /// Describes an add-on type. Name is its display name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public class AddonDescriptor : BGAttribute
        {
        }

        private static List<Type> addonTypes;

        /// <summary>
        /// All add-on types found in the loaded assemblies
        /// </summary>
        public static List<Type> AddonTypes => addonTypes ?? (addonTypes = BGUtil.GetAllSubTypes(typeof(BGAddon)));

        /// <summary>
        /// The database this add-on belongs to (null until added)
        /// </summary>
        public BGRepo Repo { get; internal set; }

        /// <summary>
        /// Display name (from the AddonDescriptor, or the type name)
        /// </summary>
        public virtual string Name => BGAttribute.GetName(GetType()) ?? GetType().Name;

        public virtual string ConfigToString() => null;

        public virtual void ConfigFromString(string config)
        {
        }

        /// <summary>
        /// Settings for the binary format (default: the UTF-8 bytes of ConfigToString)
        /// </summary>
        public virtual byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            return config == null ? null : System.Text.Encoding.UTF8.GetBytes(config);
        }

        public virtual void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(System.Text.Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }

        /// <summary>
        /// Add-on types this add-on needs (null if none)
        /// </summary>
        public virtual System.Collections.Generic.List<Type> GetRequiredAddons() => null;

        /// <summary>
        /// Called before the editor adds the add-on to the database; throws to refuse
        /// </summary>
        public virtual void OnBeforeAdd(BGRepo repo)
        {
        }

        /// <summary>
        /// Called after the add-on is added to a database
        /// </summary>
        public virtual void OnAdded()
        {
        }

        /// <summary>
        /// Called after the add-on is removed from its database
        /// </summary>
        public virtual void OnRemoved()
        {
        }

        /// <summary>
        /// Adds a copy (same type and settings) of this add-on to another database
        /// </summary>
        public BGAddon CloneAndAddTo(BGRepo repo)
        {
            var clone = BGUtil.Create<BGAddon>(GetType());
            var config = ConfigToBytes();
            if (config != null) clone.ConfigFromBytes(new ArraySegment<byte>(config));
            repo.Addons.Add(clone);
            return clone;
        }
    }

    /// <summary>
    /// The add-ons of a database (at most one of each type)
    /// </summary>
    public class BGAddons
    {
        private readonly BGRepo repo;
        private readonly List<BGAddon> addons = new List<BGAddon>();

        public BGAddons(BGRepo repo)
        {
            this.repo = repo;
        }

        /// <summary>
        /// Copy of the list of add-ons
        /// </summary>
        public List<BGAddon> Addons => new List<BGAddon>(addons);

        public int Count => addons.Count;

        public T Get<T>() where T : BGAddon => (T) Get(typeof(T));

        public BGAddon Get(Type type)
        {
            foreach (var addon in addons)
                if (addon.GetType() == type)
                    return addon;
            return null;
        }

        public bool Has<T>() where T : BGAddon => Get(typeof(T)) != null;

        public bool Has(Type type) => Get(type) != null;

        /// <summary>
        /// Adds the add-on (throws if one of its type is already added)
        /// </summary>
        public void Add(BGAddon addon)
        {
            if (addon == null) throw new BGException("Addon is null");
            if (Has(addon.GetType())) throw new BGException("Addon $ is already added", addon.Name);
            addons.Add(addon);
            addon.Repo = repo;
            addon.OnAdded();
            repo.Events.FireAnyChange();
        }

        public void Remove<T>() where T : BGAddon => Remove(typeof(T));

        public void Remove(Type type)
        {
            var addon = Get(type);
            if (addon == null) return;
            addons.Remove(addon);
            addon.OnRemoved();
            addon.Repo = null;
            repo.Events.FireAnyChange();
        }

        public void ForEachAddon(Action<BGAddon> action)
        {
            foreach (var addon in addons.ToArray()) action(addon);
        }

        internal void Clear()
        {
            foreach (var addon in addons.ToArray()) Remove(addon.GetType());
        }
    }
}
