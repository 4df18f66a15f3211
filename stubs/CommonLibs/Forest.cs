// Stand-in for the host's foundation libraries: forests of tree nodes and the recursive search in them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
    /// <summary>A forest: trees given by their top nodes.</summary>
    public interface IForest<T>
    {
        /// <summary>Gets the top nodes of the trees.</summary>
        IEnumerable<T> TopNodes { get; }
    }
}

namespace torneTec.Common.Foundation.Misc
{
    /// <summary>Searches trees of nodes.</summary>
    public static class EnumerationHelper
    {
        /// <summary>
        /// Searches the node and, depth first, its children (the items of a node that is enumerable)
        /// for the first node the predicate accepts; false when there is none.
        /// </summary>
        public static bool FindRecursive<T>(T node, Func<T, bool> predicate, out T found) where T : class
        {
            return FindRecursive(node, predicate, ChildrenOf, out found);
        }

        /// <summary>
        /// Searches the node and, depth first, the children the selector gives for the first node
        /// the predicate accepts; false when there is none.
        /// </summary>
        public static bool FindRecursive<T>(T node, Func<T, bool> predicate, Func<T, IEnumerable<T>> children, out T found) where T : class
        {
            found = null;
            if (node == null || predicate == null)
            {
                return false;
            }
            if (predicate(node))
            {
                found = node;
                return true;
            }
            IEnumerable<T> childNodes = children != null ? children(node) : null;
            if (childNodes != null)
            {
                foreach (T child in childNodes)
                {
                    if (FindRecursive(child, predicate, children, out found))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static IEnumerable<T> ChildrenOf<T>(T node) where T : class
        {
            if (node is IEnumerable items && !(node is string))
            {
                foreach (object item in items)
                {
                    if (item is T child && !ReferenceEquals(child, node))
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
