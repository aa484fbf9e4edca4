/*
 * Binds a collection to a fixed list of existing objects instead of creating new ones. The nth
 * data item goes to the BindingContext of the nth entry in Prefabs, which is also activated. Index
 * is the shared cursor into that list, and items beyond its length are dropped. Bind unsubscribes
 * from any earlier collection, clears the children and loads the new items. For an observable
 * collection it then follows add, insert, remove and clear events. Awake must run first, because
 * it drops entries without a BindingContext and wires SourceBinding.
 */
#define LOGGER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable 0414

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/ListBinderWithExistItems")]
    public class ListBinderWithExistItems : BindingBase
    {
        [HideInInspector]
        public BindingInfo SourceBinding = new BindingInfo { BindingName = "DataSource" };

        /// <summary>
        /// Pre-placed items handed out in order by GetNext, not templates that get cloned.
        /// </summary>
        public List<GameObject> Prefabs;
        public GameObject LoadingMask;
        public bool OneTime;
        /// <summary>
        /// Observable source whose events are subscribed to. It stays null for plain enumerables,
        /// which get no further updates.
        /// </summary>
        protected IObservableCollection DataList;
        protected bool IsLoaded;
        protected bool IsInit;
        /// <summary>
        /// Position of the next unused entry in Prefabs, also used to number item names.
        /// </summary>
        protected int Index;
        protected List<BindingContext> Children = new List<BindingContext>();
        protected RectTransform RectTransform;
        public bool SetAsFirstSibling;

        #region Event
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

        [SerializeField]
        public ListBinder.AddItemListener onAddItem;
        [SerializeField]
        public ListBinder.InsertItemListener onInsertItem;
        [SerializeField]
        public ListBinder.RemoveItemListener onRemoveItem;
        #endregion

        #region Getter and Setter

        private void Awake()
        {
            RectTransform = gameObject.GetComponent<RectTransform>();
           
            if (Prefabs != null && Prefabs.Count > 0)
            {
                // The counter advances only when an entry is kept, because Remove shifts the next
                // entry into slot i.
                for (int i = 0; i < Prefabs.Count;)
                {
                    var prefab = Prefabs[i];
                    if (prefab.GetComponent<BindingContext>() == null)
                    {

                        Prefabs.Remove(prefab);
                        Debug.LogError("Template item must have an Context.");
                        Destroy(prefab);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }

            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }
            Init();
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
        #endregion

        #region Method

        protected void UpdateSource(object value)
        {
            // With OneTime, later source values are ignored once a load has happened. A clear
            // event from the collection resets IsLoaded and lets the next value through.
            if (OneTime && IsLoaded)
            {
                return;
            }

           Index = 0;
           Bind(value);
        }

        /// <summary>
        /// Detaches handlers first so events from the old collection no longer reach this binder.
        /// StopAllCoroutines cancels any unfinished AddAsync before the new data is loaded.
        /// </summary>
        public void Bind(object data)
        {
            if (DataList != null)
            {
                DataList.OnObjectAdd -= OnAdd;
                DataList.OnObjectInsert -= OnInsert;
                DataList.OnClear -= OnClear;
                DataList.OnObjectRemove -= OnRemove;
            }
	        
            foreach (var child in Children)
            {
                child.DataInstance = null;
            }
            DataList = null;
            OnClear();
            StopAllCoroutines();
            // Observable collections are checked first, since they are enumerable too and would
            // otherwise lose live updates.
            if (data is IObservableCollection)
            { 
                DataList = data as IObservableCollection;
         
                StartCoroutine(AddAsync(DataList.GetObjects()));
                DataList.OnObjectAdd += OnAdd;
                DataList.OnObjectInsert += OnInsert;
                DataList.OnClear += OnClear;
                DataList.OnObjectRemove += OnRemove;

                IsLoaded = true;
            }
            else if (data is IEnumerable)
            {
                IEnumerable enumerable = data as IEnumerable;
                
                StartCoroutine(AddAsync(enumerable.Cast<object>()));
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Unbinds every child and rewinds Index to 0, so the next additions reuse the objects from
        /// the start of Prefabs. The objects themselves stay active.
        /// </summary>
        private void OnClear()
        {
            foreach (var child in Children)
            {
                child.DataInstance = null;
           }

            Children.Clear();
            Index = 0;
            IsLoaded = false;
        }

        private void OnRemove(object obj)
        {
            // Matches by reference with ==, so only the same instance that was bound is found.
            var child = Children.FirstOrDefault(o => o.DataInstance == obj);
            if (child != null)
            {
                child.DataInstance = null;
                Children.Remove(child);
              

                if (onRemoveItem != null)
                {
                    onRemoveItem.Invoke(child.gameObject);
                }
                Recycle(child.gameObject);
            }

        }

        /// <summary>
        /// Binds obj to the next free object. If Prefabs is used up, GetNext returns null and the
        /// item is silently skipped.
        /// </summary>
        private void OnAdd(object obj)
        {
            GameObject view = GetNext();

            if (view == null)
            {
                return;
            }

            BindingContext context = view.GetComponent<BindingContext>();
            context.DataInstance = obj;
            // Logs the quantity of the item placed at position 6 when it is user material details.
            if (Index == 6)
            {
                if (obj is AppData.UserMaterialDetails)
                {
                    AppData.UserMaterialDetails data = (AppData.UserMaterialDetails)obj;
                    Logger.LogMe(string.Format("Index: {0}, Quantity: {1}", Index, data.Quantity));
                }
            }
            
            // The post-increment names this object with the old Index and moves the cursor on.
            view.name = "_Item " + Index++;
            Children.Add(context);
            // With SetAsFirstSibling, each new item goes to the top, so items appear in reverse
            // order of addition.
            if (SetAsFirstSibling)
            {
                view.transform.SetAsFirstSibling();
            }
            if (onAddItem != null)
            {
                onAddItem.Invoke(view);
            }
        }

        private void OnInsert(int location, object obj)
        {
            // Takes the next unused object in Prefabs, not the one at location. location must lie
            // between 0 and Children.Count, or List.Insert throws.
            GameObject view = GetNext();
            if (view == null)
            {
                Debug.LogError("View is null");
                return;
            }
            BindingContext context = view.GetComponent<BindingContext>();
           context.DataInstance = obj;
            view.name = "_Item " + Index++;
            Children.Insert(location, context);
            if (onInsertItem != null)
            {
                onInsertItem.Invoke(view, location);
            }
            // Sibling order follows location only when SetAsFirstSibling is set.
            if (SetAsFirstSibling)
            {
                view.transform.SetSiblingIndex(location);
            }
        }

        /// <summary>
        /// Adds every item in the same frame before the single yield, so the loading mask is shown
        /// and hidden within that frame.
        /// </summary>
        private IEnumerator AddAsync(IEnumerable<object> objects)
        {
            if (LoadingMask)
            {
                LoadingMask.SetActive(true);
            }
            
            foreach (object obj in objects)
            {
                OnAdd(obj);
            }
            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }
            yield return 1;
        }

        /// <summary>
        /// Activates and returns Prefabs[Index] without moving the cursor, which the caller does.
        /// For example, with 3 entries, the 4th and later items get null.
        /// </summary>
        private GameObject GetNext()
        {
            if (Index < Prefabs.Count)
            {
                Prefabs[Index].SetActive(true);
                return Prefabs[Index];
            }
            return null;
        }
        
        private void Recycle(GameObject instance)
        {
        }

        #endregion

    }
}
