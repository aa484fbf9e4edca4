// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Components.ListBinder): binds a list member
// of the model (DataSource) to child views. Each item gets an instance of Prefab under this transform, whose
// BindingContext takes the item as DataInstance. An IObservableCollection is followed item by item
// (add, insert, remove, clear); any other IEnumerable is shown as it is. onAddItem/onInsertItem/onRemoveItem report
// the views.
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.Events;

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/ListBinder")]
    public class ListBinder : BindingBase
    {
        [Serializable]
        public class AddItemListener : UnityEvent<GameObject>
        {
        }

        [Serializable]
        public class InsertItemListener : UnityEvent<GameObject, int>
        {
        }

        [Serializable]
        public class RemoveItemListener : UnityEvent<GameObject>
        {
        }

        [HideInInspector]
        public BindingInfo SourceBinding = new BindingInfo { BindingName = "DataSource" };

        /// <summary>The item view; its root must carry a BindingContext.</summary>
        public GameObject Prefab;

        public GameObject LoadingMask;
        public bool OneTime;
        public bool SetAsFirstSibling;

        [SerializeField]
        public AddItemListener onAddItem = new AddItemListener();
        [SerializeField]
        public InsertItemListener onInsertItem = new InsertItemListener();
        [SerializeField]
        public RemoveItemListener onRemoveItem = new RemoveItemListener();

        protected IObservableCollection DataList;
        protected bool IsLoaded;
        protected bool IsInit;
        protected readonly List<BindingContext> Children = new List<BindingContext>();

        protected void Awake()
        {
            Init();
            if (Prefab != null)
            {
                // The template stays hidden; only its instances are shown.
                Prefab.SetActive(false);
            }
            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            SourceBinding.Action = UpdateSource;
            SourceBinding.Filters = BindingFilter.Properties;
            SourceBinding.FilterTypes = new[] { typeof(IEnumerable) };
        }

        protected void UpdateSource(object value)
        {
            if (OneTime && IsLoaded)
            {
                return;
            }
            Bind(value);
        }

        public void Bind(object data)
        {
            if (DataList != null)
            {
                DataList.OnObjectAdd -= OnAdd;
                DataList.OnObjectInsert -= OnInsert;
                DataList.OnObjectRemove -= OnRemove;
                DataList.OnClear -= OnClear;
                DataList = null;
            }
            OnClear();

            IObservableCollection collection = data as IObservableCollection;
            if (collection != null)
            {
                DataList = collection;
                foreach (object item in collection.GetObjects())
                {
                    OnAdd(item);
                }
                DataList.OnObjectAdd += OnAdd;
                DataList.OnObjectInsert += OnInsert;
                DataList.OnObjectRemove += OnRemove;
                DataList.OnClear += OnClear;
                IsLoaded = true;
            }
            else if (data is IEnumerable && !(data is string))
            {
                foreach (object item in (IEnumerable)data)
                {
                    OnAdd(item);
                }
                IsLoaded = true;
            }
        }

        protected virtual void OnAdd(object item)
        {
            GameObject view = CreateView(item);
            if (view == null)
            {
                return;
            }
            if (SetAsFirstSibling)
            {
                view.transform.SetAsFirstSibling();
            }
            if (onAddItem != null)
            {
                onAddItem.Invoke(view);
            }
        }

        protected virtual void OnInsert(int index, object item)
        {
            GameObject view = CreateView(item, index);
            if (view == null)
            {
                return;
            }
            view.transform.SetSiblingIndex(index);
            if (onInsertItem != null)
            {
                onInsertItem.Invoke(view, index);
            }
        }

        protected virtual void OnRemove(object item)
        {
            BindingContext child = Children.Find(c => c != null && ReferenceEquals(c.DataInstance, item))
                ?? Children.Find(c => c != null && Equals(c.DataInstance, item));
            if (child == null)
            {
                return;
            }
            Children.Remove(child);
            if (onRemoveItem != null)
            {
                onRemoveItem.Invoke(child.gameObject);
            }
            Destroy(child.gameObject);
        }

        protected virtual void OnClear()
        {
            foreach (BindingContext child in Children)
            {
                if (child != null)
                {
                    Destroy(child.gameObject);
                }
            }
            Children.Clear();
            IsLoaded = false;
        }

        private GameObject CreateView(object item, int index = -1)
        {
            if (Prefab == null)
            {
                Debug.LogError("ListBinder has no Prefab", this);
                return null;
            }
            GameObject view = Instantiate(Prefab, transform, false);
            view.name = Prefab.name + " " + Children.Count;
            view.SetActive(true);
            BindingContext context = view.GetComponent<BindingContext>();
            if (context == null)
            {
                Debug.LogError("Template item must have a BindingContext.", this);
                context = view.AddComponent<BindingContext>();
            }
            context.DataInstance = item;
            if (index >= 0 && index <= Children.Count)
            {
                Children.Insert(index, context);
            }
            else
            {
                Children.Add(context);
            }
            return view;
        }
    }
}
