// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.IObservableCollection): a list that
// tells list binders about each change (added, inserted, removed item, cleared) so they add or drop one view at a
// time instead of rebuilding.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Databinding.Model
{
    public interface IObservableCollection : IEnumerable
    {
        /// <summary>Raised after an item was appended, with the item.</summary>
        event Action<object> OnObjectAdd;

        /// <summary>Raised after an item was inserted, with its index and the item.</summary>
        event Action<int, object> OnObjectInsert;

        /// <summary>Raised after an item was removed, with the item.</summary>
        event Action<object> OnObjectRemove;

        /// <summary>Raised after the list was emptied.</summary>
        event Action OnClear;

        /// <summary>The items in order.</summary>
        IEnumerable<object> GetObjects();
    }
}
