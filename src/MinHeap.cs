/*
 * Keeps items in a binary min-heap packed into an array, with the children of slot i at 2i+1 and
 * 2i+2, so the smallest item always sits in slot 0. Add puts a new item after the last one and
 * moves larger parents down until it fits. ExtractFirst takes the root, then sinks the former last
 * item from the top until neither child is smaller.
 */
using System;

namespace bounty1
{
    /// <summary>
    /// Binary heap in an array that doubles when full; ExtractFirst returns the smallest item.
    /// </summary>
    public class MinHeap<T> where T : IComparable<T>
    {
        private T[] items;
        private int count;

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Capacity must be at least 1, because Add grows the array by doubling its length and 0 *
        /// 2 stays 0.
        /// </summary>
        public MinHeap(int capacity)
        {
            items = new T[capacity];
        }

        public void Add(T item)
        {
            if (count == items.Length)
            {
                Array.Resize(ref items, items.Length * 2);
            }

            // Sift up from the new last slot.
            int index = count;
            count++;
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                // An equal parent ends the climb, so a tie leaves the earlier item above the new
                // one.
                if (items[parent].CompareTo(item) <= 0)
                {
                    break;
                }
                items[index] = items[parent];
                index = parent;
            }
            items[index] = item;
        }

        /// <summary>
        /// Call this only when Count is above zero, since slot 0 is read before anything is
        /// checked.
        /// </summary>
        public T ExtractFirst()
        {
            T first = items[0];
            count--;
            T last = items[count];
            // Clearing the vacated slot means the array keeps no reference to an item that has
            // left the heap.
            items[count] = default(T);

            // Sift the former last item down from the root.
            int index = 0;
            while (count > 0)
            {
                int child = index * 2 + 1;
                if (child >= count)
                {
                    break;
                }
                if (child + 1 < count && items[child + 1].CompareTo(items[child]) < 0)
                {
                    child++;
                }
                if (last.CompareTo(items[child]) <= 0)
                {
                    break;
                }
                items[index] = items[child];
                index = child;
            }
            if (count > 0)
            {
                items[index] = last;
            }

            return first;
        }
    }
}
