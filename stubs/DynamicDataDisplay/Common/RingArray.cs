// Stand-in for DynamicDataDisplay's RingArray<T>: a fixed-capacity list that drops its oldest item when full.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    public class RingArray<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly T[] items;
        private int start;

        public RingArray(int capacity)
        {
            items = new T[capacity];
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count { get; private set; }

        /// <summary>Index 0 is the oldest item, Count - 1 the newest.</summary>
        public T this[int index]
        {
            get { return items[(start + index) % items.Length]; }
        }

        public void Add(T item)
        {
            if (Count == items.Length)
            {
                items[start] = item;
                start = (start + 1) % items.Length;
            }
            else
            {
                items[(start + Count) % items.Length] = item;
                Count++;
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
