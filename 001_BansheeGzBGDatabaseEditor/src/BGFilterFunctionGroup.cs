/*
 * Holds a tree of filter conditions: each group combines its own functions and nested groups with
 * one operator, AND or OR. Filter passes the same input list to every child and merges the
 * results, by union for OR and by intersection for AND, so nesting builds expressions such as (A
 * AND (B OR C)). ToString renders the same tree as bracketed text. Error reports the first child
 * error, checking nested groups before functions. Setup links every child back to its parent once
 * the tree is built or deserialized, and the copy constructor makes a deep copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Group of functions or other function groups
    /// </summary>
    [Serializable]
    public class BGFilterFunctionGroup : BGFilterFunctionA
    {
        /// <summary>
        /// is functions gathered in 'OR' or 'AND' group?
        /// </summary>
        public bool Or
        {
            get => or;
            set
            {
                if (or == value)
                {
                    return;
                }

                or = value;
            }
        }


        /// <summary>
        /// Serialized backing value for Or; false, the default, combines children with AND.
        /// </summary>
        [SerializeField] private bool or;

        /// <summary>
        /// List of function groups
        /// </summary>
        [SerializeField] private List<BGFilterFunctionGroup> functionGroups = new List<BGFilterFunctionGroup>();

        /// <summary>
        /// List of filter funcions
        /// </summary>
        [SerializeField] private List<BGFilterFunction> functions = new List<BGFilterFunction>();


        /// <summary>
        /// Does this group have functions in it?
        /// </summary>
        public bool HasFunction
        {
            // Recurses depth-first, so a group that holds only empty nested groups reports false.
            get
            {
                if (functions.Count > 0)
                {
                    return true;
                }

                foreach (var functionGroup in functionGroups)
                {
                    if (functionGroup.HasFunction)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private string OperatorAsString => Or ? "OR" : "AND";

        public override string Name => "Group (" + OperatorAsString + ")";

        /// <summary>
        /// Checks nested groups recursively before this group's own functions; null means the whole
        /// subtree is valid.
        /// </summary>
        public override string Error
        {
            get
            {
                foreach (var functionGroup in functionGroups)
                {
                    var error = functionGroup.Error;
                    if (error != null)
                    {
                        return error;
                    }
                }

                foreach (var function in functions)
                {
                    var error = function.Error;
                    if (error != null)
                    {
                        return error;
                    }
                }

                return null;
            }
        }

        public BGFilterFunctionGroup()
        {
        }

        public BGFilterFunctionGroup(BGFilterFunctionGroup other)
        {
            CopyFrom(other);
        }

        public void Remove(BGFilterFunction function)
        {
            functions.Remove(function);
        }

        /// <summary>
        /// Add group
        /// </summary>
        public void Add(BGFilterFunctionGroup functionGroup)
        {
            functionGroups.Add(functionGroup);
        }


        /// <summary>
        /// Add function
        /// </summary>
        public void Add(BGFilterFunction function)
        {
            functions.Add(function);
        }

        /// <summary>
        /// Remove group
        /// </summary>
        public void Remove(BGFilterFunctionGroup functionGroup)
        {
            functionGroups.Remove(functionGroup);
        }

        public void ForEachFunction(Action<BGFilterFunction> action)
        {
            foreach (var function in functions)
            {
                action(function);
            }
        }

        public void ForEachFunctionGroup(Action<BGFilterFunctionGroup> action)
        {
            foreach (var functionGroup in functionGroups)
            {
                action(functionGroup);
            }
        }


        /// <summary>
        /// Filter given entities
        /// </summary>
        public virtual List<BGEntity> Filter(List<BGEntity> entities)
        {
            // An empty group applies no condition, so the input list itself is returned.
            if (functionGroups.Count == 0 && functions.Count == 0)
            {
                return entities;
            }

            if (Or)
            {
                // Each child filters the full input, and Union merges the results without
                // duplicates, so an entity passes if any child keeps it.
                var res = new List<BGEntity>();
                foreach (var functionGroup in functionGroups)
                {
                    var subRes = functionGroup.Filter(entities);
                    res = res.Union(subRes).ToList();
                }

                foreach (var function in functions)
                {
                    var subRes = function.Filter(entities);
                    res = res.Union(subRes).ToList();
                }

                // Intersect keeps the order of its first sequence, so this puts the union back in
                // input order. Example: input [e1,e2,e3] with child results [e3] and [e1] gives
                // union [e3,e1], then [e1,e3].
                res = entities.Intersect(res).ToList();
                return res;
            }

            //And
            {
                var res = entities;
                foreach (var functionGroup in functionGroups)
                {
                    var subRes = functionGroup.Filter(entities);
                    res = res.Intersect(subRes).ToList();
                    // Once nothing is left, no later child can add entities back, so the remaining
                    // children are skipped.
                    if (res.Count == 0)
                    {
                        return res;
                    }
                }

                foreach (var function in functions)
                {
                    var subRes = function.Filter(entities);
                    res = res.Intersect(subRes).ToList();
                    if (res.Count == 0)
                    {
                        return res;
                    }
                }

                // res is already a subset of the input, so this keeps the same members in the
                // input's order.
                res = entities.Intersect(res).ToList();
                return res;
            }
        }

        public virtual void Clear()
        {
            functionGroups.Clear();
            functions.Clear();
        }

        public override string ToString()
        {
            if (functionGroups.Count == 0 && functions.Count == 0)
            {
                return "";
            }

            // The text starts as "(", so a length of 1 means nothing has been appended yet and no
            // operator goes before the first child. An empty nested group renders as "" and leaves
            // the length unchanged. Example: two functions under OR give "(f1 OR f2)".
            var res = "(";
            foreach (var functionGroup in functionGroups)
            {
                if (res.Length != 1)
                {
                    res += " " + OperatorAsString + " ";
                }

                res += functionGroup.ToString();
            }

            foreach (var f in functions)
            {
                if (res.Length != 1)
                {
                    res += " " + OperatorAsString + " ";
                }

                res += f.ToString();
            }

            res += ")";
            return res;
        }


        /// <summary>
        /// Add does not set Parent, so call this after changing the tree so that every child, at
        /// any depth, points to its group.
        /// </summary>
        public void Setup()
        {
            foreach (var functionGroup in functionGroups)
            {
                functionGroup.Parent = this;
                functionGroup.Setup();
            }

            foreach (var function in functions)
            {
                function.Parent = this;
            }
        }

        /// <summary>
        /// Clear runs first and is virtual, so a subclass also drops its own state. Each nested
        /// group and function is then copied through its copy constructor, not shared. A null
        /// source leaves the group empty and keeps its current operator. Parent links are not set
        /// here.
        /// </summary>
        protected void CopyFrom(BGFilterFunctionGroup source)
        {
            Clear();
            if (source != null)
            {
                or = source.or;
                foreach (var functionGroup in source.functionGroups)
                {
                    this.functionGroups.Add(new BGFilterFunctionGroup(functionGroup));
                }

                foreach (var function in source.functions)
                {
                    this.functions.Add(new BGFilterFunction(function));
                }
            }
        }
    }
}
