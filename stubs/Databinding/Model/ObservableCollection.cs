// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.ObservableCollection<T>): a list of
// items bound to a list binder. Add/Insert/Remove/RemoveAt/Clear change the list and then raise the matching
// IObservableCollection event, so the binder adds or removes one item view.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Databinding.Model
{
    public class ObservableCollection<T> : IObservableCollection, IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> _items = new List<T>();

        public event Action<object> OnObjectAdd;
        public event Action<int, object> OnObjectInsert;
        public event Action<object> OnObjectRemove;
        public event Action OnClear;

        public ObservableCollection()
        {
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                // A replaced item is announced as removed, then inserted at the same place.
                T old = _items[index];
                _items[index] = value;
                if (OnObjectRemove != null) OnObjectRemove(old);
                if (OnObjectInsert != null) OnObjectInsert(index, value);
            }
        }

        public void Add(T item)
        {
            _items.Add(item);
            if (OnObjectAdd != null) OnObjectAdd(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (T item in new List<T>(items))
            {
                Add(item);
            }
        }

        // Generic so that Add(null) still means one null item (type inference fails on null).
        public void Add<TItem>(IEnumerable<TItem> items) where TItem : T
        {
            if (items == null) return;
            foreach (TItem item in new List<TItem>(items))
            {
                Add(item);
            }
        }

        /// <summary>Removes each of the given items that the collection holds.</summary>
        public void Remove(IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (T item in new List<T>(items))
            {
                Remove(item);
            }
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            if (OnObjectInsert != null) OnObjectInsert(index, item);
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0) return false;
            T removed = _items[index];
            _items.RemoveAt(index);
            if (OnObjectRemove != null) OnObjectRemove(removed);
            return true;
        }

        public void RemoveAt(int index)
        {
            T removed = _items[index];
            _items.RemoveAt(index);
            if (OnObjectRemove != null) OnObjectRemove(removed);
        }

        public void Clear()
        {
            _items.Clear();
            if (OnClear != null) OnClear();
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerable<object> GetObjects()
        {
            // A copy, so a binder may walk it while the list changes.
            object[] copy = new object[_items.Count];
            for (int i = 0; i < _items.Count; i++)
            {
                copy[i] = _items[i];
            }
            return copy;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
