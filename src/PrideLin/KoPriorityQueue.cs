using System;
using System.Collections.Generic;

namespace PrideLin
{
    /// <summary>
    /// Binary min-heap kept in a list. The item at index i has children at 2i+1 and 2i+2 and its
    /// parent at (i-1)/2; for example, index 4 has parent 1. The smallest item by CompareTo is at
    /// index 0. Equal items come out in no set order.
    /// </summary>
    public class KoPriorityQueue<T> where T : IComparable<T>
    {
        private List<T> data;

        public KoPriorityQueue()
        {
            this.data = new List<T>();
        }

        /// <summary>
        /// Sift-up: appends the item, then swaps it upward while it is smaller than its parent, in
        /// O(log n) steps.
        /// </summary>
        public void Enqueue(T item)
        {
            data.Add(item);
            int ci = data.Count - 1; // child index; start at end
            while (ci > 0)
            {
                int pi = (ci - 1) / 2; // parent index
                if (data[ci].CompareTo(data[pi]) >= 0) break; // child item is larger than (or equal) parent so we're done
                T tmp = data[ci]; data[ci] = data[pi]; data[pi] = tmp;
                ci = pi;
            }
        }

        public T Dequeue()
        {
            // assumes pq is not empty; up to calling code
            int li = data.Count - 1; // last index (before removal)
            // On an empty queue li is -1 and data[0] throws ArgumentOutOfRangeException.
            T frontItem = data[0];
            // Moving the last item into the root keeps the list gap-free. With one item it copies
            // onto itself, is removed, and the loop exits at once.
            data[0] = data[li];
            data.RemoveAt(li);

            --li; // last index (after removal)
            int pi = 0; // parent index. start at front of pq
            while (true)
            {
                int ci = pi * 2 + 1; // left child index of parent
                if (ci > li) break;  // no children so done
                int rc = ci + 1;     // right child
                if (rc <= li && data[rc].CompareTo(data[ci]) < 0) // if there is a rc (ci + 1), and it is smaller than left child, use the rc instead
                    ci = rc;
                if (data[pi].CompareTo(data[ci]) <= 0) break; // parent is smaller than (or equal to) smallest child so done
                T tmp = data[pi]; data[pi] = data[ci]; data[ci] = tmp; // swap parent and child
                pi = ci;
            }
            return frontItem;
        }

        /// <summary>
        /// Returns the smallest item without removing it; throws on an empty queue just like
        /// Dequeue.
        /// </summary>
        public T Peek()
        {
            return data[0];
        }

        public int Count()
        {
            return data.Count;
        }

        /// <summary>
        /// Lists the items in heap array order, not sorted order.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            for (int i = 0; i < data.Count; ++i)
                s += data[i].ToString() + " ";
            s += "count = " + data.Count;
            return s;
        }

        /// <summary>
        /// Stored items must not change their ordering while queued. This O(n) check detects a
        /// broken heap.
        /// </summary>
        public bool IsConsistent()
        {
            // is the heap property true for all data?
            if (data.Count == 0) return true;
            int li = data.Count - 1; // last index
            for (int pi = 0; pi < data.Count; ++pi) // each parent index
            {
                int lci = 2 * pi + 1; // left child index
                int rci = 2 * pi + 2; // right child index

                if (lci <= li && data[pi].CompareTo(data[lci]) > 0) return false; // if lc exists and it's greater than parent then bad.
                if (rci <= li && data[pi].CompareTo(data[rci]) > 0) return false; // check the right child too.
            }
            return true; // passed all checks
        } // IsConsistent
    } // PriorityQueue
}
