// Stand-in for the host's common data types library: the string and object collections
// (StringsClass, LongsClass, UnknownsClass) the plug-in and the host hand to each other.
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.Common.DataTypes
{
    /// <summary>The host's string collection.</summary>
    public class StringsClass : IStrings
    {
        private readonly List<string> items = new List<string>();

        /// <summary>Gets the number of strings.</summary>
        public int Count => items.Count;

        /// <summary>Appends the string.</summary>
        public void Add(string item)
        {
            items.Add(item);
        }

        /// <summary>Gets the index of the string (exact match), or -1.</summary>
        public int Find(string item)
        {
            return items.FindIndex(s => string.Equals(s, item, StringComparison.Ordinal));
        }

        /// <summary>Gets the string at the index.</summary>
        public string Item(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return items[index];
        }

        /// <summary>Removes the string at the index.</summary>
        public void Remove(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            items.RemoveAt(index);
        }

        /// <summary>Removes all strings.</summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>Enumerates the strings.</summary>
        public IEnumerator<string> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The host's number collection.</summary>
    public class LongsClass : ILongs
    {
        private readonly List<int> items;

        /// <summary>Initializes the collection with the numbers.</summary>
        public LongsClass(IEnumerable<int> items)
        {
            this.items = new List<int>(items);
        }

        /// <inheritdoc/>
        public int Count => items.Count;

        /// <inheritdoc/>
        public int Item(int index) => items[index];

        /// <inheritdoc/>
        public IEnumerator<int> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A collection of objects.</summary>
    public interface IUnknowns : IEnumerable<object>
    {
        /// <summary>Gets the number of objects.</summary>
        int Count { get; }

        /// <summary>Appends the object.</summary>
        void Add(object item);

        /// <summary>Gets the object at the index.</summary>
        object Item(int index);
    }

    /// <summary>The host's object collection.</summary>
    public class UnknownsClass : IUnknowns
    {
        private readonly List<object> items = new List<object>();

        /// <summary>Gets the number of objects.</summary>
        public int Count => items.Count;

        /// <summary>Appends the object.</summary>
        public void Add(object item)
        {
            items.Add(item);
        }

        /// <summary>Gets the object at the index.</summary>
        public object Item(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return items[index];
        }

        /// <summary>Removes all objects.</summary>
        public void Clear()
        {
            items.Clear();
        }

        /// <summary>Enumerates the objects.</summary>
        public IEnumerator<object> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
