/*
 * Lets any tree of T expose its children and parent for generic traversal.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace LinqToVisualTree
{
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();
        T Parent { get; }
    }
}
