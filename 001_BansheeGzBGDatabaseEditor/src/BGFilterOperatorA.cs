/*
 * Base for the operators a filter function can apply, plus a registry of them. On first access,
 * Operators creates one instance of every subtype through BGUtil. It logs and skips any type that
 * fails to construct or whose Name is already taken, and caches the list. GetOperators then picks
 * the cached instances whose Support accepts a given field. Operators are equal when their names
 * match, and subclasses can add an editor GUI, error text and a string form of their settings.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Filter operation for function
    /// </summary>
    public abstract class BGFilterOperatorA : BGConfigurableI
    {
        /// <summary>
        /// supported operators
        /// </summary>
        private static List<BGFilterOperatorA> operators;

        /// <summary>
        /// supported operators
        /// </summary>
        private static List<BGFilterOperatorA> Operators
        {
            get
            {
                // Built once; the same instances are returned on every later call.
                if (operators != null)
                {
                    return operators;
                }

                operators = new List<BGFilterOperatorA>();

                var subTypes = BGUtil.GetAllSubTypes(typeof(BGFilterOperatorA), null);
                foreach (var type in subTypes)
                {
                    BGFilterOperatorA instance;

                    try
                    {
                        instance = Create(type);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("BGDatabase WARNING! Can not create operator of type " + type.FullName +
                                                  ". Exception is printed below.");
                        UnityEngine.Debug.LogException(e);
                        continue;
                    }

                    // Contains relies on Equals, which compares Names, so a second type reporting
                    // an existing name is rejected.
                    if (operators.Contains(instance))
                    {
                        UnityEngine.Debug.Log("BGDatabase WARNING! Can not add operator with name " + instance.Name +
                                                  ". Duplicate operator with such name.");
                        continue;
                    }

                    operators.Add(instance);
                }

                return operators;
            }
        }

        public abstract string Name { get; }
        public abstract bool Support(BGField field);
        public abstract List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function);


        public static List<BGFilterOperatorA> GetOperators(BGField field)
        {
            return Operators.FindAll(o => o.Support(field));
        }

        public static string GetEntityValue(BGField field, BGEntity entity)
        {
            // Fields that supply their own search value are matched on it; other fields use their
            // text form at the entity's row index.
            var searchValueProvider = field as BGCustomSearchValueProviderI;
            var value = searchValueProvider != null
                ? searchValueProvider.GetSearchValue(entity.Index)
                : field.ToString(entity.Index);
            return value;
        }

        public static BGFilterOperatorA Create(Type operatorType)
        {
            return BGUtil.Create<BGFilterOperatorA>(operatorType);
        }

        public virtual string Description => null;

        public virtual void Gui(BGFilterFunction filterFunction)
        {
        }

        public virtual string GetError(BGFilterFunction function)
        {
            return null;
        }

        public virtual string ConfigToString()
        {
            return null;
        }

        public virtual void ConfigFromString(string config)
        {
        }

        /// <summary>
        /// Identity is the Name alone, and GetHashCode matches it, so operators with the same Name
        /// are equal whatever their settings.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BGFilterOperatorA other))
            {
                return false;
            }

            return string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public virtual string ToString(BGFilterFunction function)
        {
            return Name;
        }
    }
}
