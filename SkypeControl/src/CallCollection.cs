/*
 * Stores Call objects in the ArrayList that CollectionBase exposes as InnerList, and each typed
 * add, lookup, insert and remove member passes straight through to it. Calls can also be found by
 * ID with a linear scan, and the non-generic collection interfaces forward to the same list.
 */
using System;
using System.Collections.Generic;

namespace SkypeControl
{
    public class CallCollection : System.Collections.CollectionBase, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Returns the zero-based position the item was appended at, e.g. 2 when two calls are
        /// already stored.
        /// </summary>
        public int Add(Call item)
        {
            return InnerList.Add(item);
        }

        public void Clear()
        {
            InnerList.Clear();
        }

        public bool Contains(Call item)
        {
            return InnerList.Contains(item);
        }

        /// <summary>
        /// Walks the list in order and returns the position of the first Call whose ID matches, or
        /// -1 when none does or the list is empty; IndexOf then searches the list a second time for
        /// that position.
        /// </summary>
        public int SearchFromID(int ID)
        {
            foreach (Call item in InnerList)
            {
                if (item.ID == ID)
                {
                    return InnerList.IndexOf(item);
                }
            }

            return -1;
        }
        public int IndexOf(Call item)
        {
            return InnerList.IndexOf(item);
        }

        public void Insert(int index, Call item)
        {
            InnerList.Insert(index, item);
        }

        public bool IsFixedSize
        {
            get { return InnerList.IsFixedSize; }
        }

        public bool IsReadOnly
        {
            get { return InnerList.IsReadOnly; }
        }

        public void Remove(Call item)
        {
            InnerList.Remove(item);
        }

        public void RemoveAt(int index)
        {
            InnerList.RemoveAt(index);
        }

        public Call this[int index]
        {
            get
            {
                // The cast expects every stored element to be a Call; an index outside 0 to
                // Count-1 throws ArgumentOutOfRangeException.
                return (Call)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
        #region ICollection 成員

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            InnerList.CopyTo(array, index);
        }

        int System.Collections.ICollection.Count
        {
            get { return InnerList.Count; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return InnerList.IsSynchronized; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return InnerList.SyncRoot; }
        }

        #endregion
        #region IEnumerable 成員

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        #endregion
    }
}
