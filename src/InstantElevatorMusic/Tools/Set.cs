using System.Collections.Generic;

namespace InstantElevatorMusic.Tools
{
    /// <summary>
    /// A set of values, each held at most once.
    /// </summary>
    public class Set<T>
    {
        private HashSet<T> _Items = new HashSet<T>();

        public bool Has(T item)
        {
            return _Items.Contains(item);
        }

        public void Put(T item)
        {
            _Items.Add(item);
        }

        public void Remove(T item)
        {
            _Items.Remove(item);
        }

        public int Count()
        {
            return _Items.Count;
        }
    }
}
