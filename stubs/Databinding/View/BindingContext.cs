// Stand-in for the Foundation.Databinding library (Foundation.Databinding.View.BindingContext): the component that
// connects a model to the binders on its GameObject and below it. Its model is DataInstance: set explicitly (list
// items, detail panels) or, when never set, the component named by ViewModel (the library's context bound to a view
// model component, such as a list row's controller on the row's root), else the IObservableModel component on the same
// GameObject (the view model), or with ModelMember the named member of the model of the context above (a row's button
// bound to a member of the row); such a context follows that member: when the context above reports its change (or
// refreshes all), it takes the new value as its model and refreshes its binders.
// A subscribed binder gets the current value of each bound member at once (read by reflection: property, field or
// parameterless method, dotted paths allowed). When the model raises OnBindingUpdate, the message's value goes to the
// binders bound to that member name. Setting DataInstance again refreshes every binder.
using System;
using System.Collections.Generic;
using System.Reflection;
using Foundation.Databinding.Model;
using UnityEngine;

namespace Foundation.Databinding.View
{
    public class BindingContext : MonoBehaviour
    {
        private object _dataInstance;
        private bool _dataInstanceSet;
        private IObservableModel _observed;
        private readonly List<BindingBase> _binders = new List<BindingBase>();
        private readonly List<BindingContext> _memberContexts = new List<BindingContext>();

        /// <summary>When set, the model is this member of the model of the context above (the library's context
        /// bound to a parent's property).</summary>
        public string ModelMember;

        /// <summary>When set, the model is this component (the library's context bound to a view model component).</summary>
        public MonoBehaviour ViewModel;

        /// <summary>The model shown by the binders of this context.</summary>
        public virtual object DataInstance
        {
            get
            {
                if (!_dataInstanceSet && _dataInstance == null)
                {
                    FindModelOnGameObject();
                }
                return _dataInstance;
            }
            set
            {
                _dataInstanceSet = true;
                SetModel(value);
                RefreshAll();
            }
        }

        /// <summary>The binders now subscribed to this context.</summary>
        public IList<BindingBase> Binders
        {
            get { return _binders.AsReadOnly(); }
        }

        /// <summary>Adds a binder (moving it from its former context) and gives it the current values.</summary>
        public void SubscribeBinder(BindingBase binder)
        {
            if (binder == null)
            {
                return;
            }
            BindingContext former = binder.Context;
            if (!ReferenceEquals(former, null) && !ReferenceEquals(former, this))
            {
                former.UnsubscribeBinder(binder);
            }
            if (!_binders.Contains(binder))
            {
                _binders.Add(binder);
            }
            binder.SetContext(this);
            Refresh(binder);
        }

        public void UnsubscribeBinder(BindingBase binder)
        {
            if (ReferenceEquals(binder, null))
            {
                return;
            }
            _binders.Remove(binder);
            if (ReferenceEquals(binder.Context, this))
            {
                binder.SetContext(null);
            }
        }

        /// <summary>Gives every subscribed binder the current values of its bound members.</summary>
        public void RefreshAll()
        {
            foreach (BindingContext child in _memberContexts.ToArray())
            {
                child.FollowMember(this);
            }
            foreach (BindingBase binder in _binders.ToArray())
            {
                if (binder != null && _binders.Contains(binder))
                {
                    Refresh(binder);
                }
            }
        }

        /// <summary>Gives one binder the current values of its bound members (nothing while there is no model).</summary>
        public void Refresh(BindingBase binder)
        {
            object data = DataInstance;
            if (data == null)
            {
                return;
            }
            foreach (BindingBase.BindingInfo info in binder.GetBindingInfos())
            {
                if (!IsReadable(info))
                {
                    continue;
                }
                object value;
                bool found;
                try
                {
                    found = TryGetValue(data, info.MemberName, out value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, binder);
                    continue;
                }
                if (found)
                {
                    Deliver(binder, info, value);
                }
            }
        }

        /// <summary>Reads a member (or dotted path) of the model; false when some part does not exist.</summary>
        public static bool TryGetValue(object data, string path, out object value)
        {
            value = null;
            if (data == null || string.IsNullOrEmpty(path))
            {
                return false;
            }
            object current = data;
            foreach (string part in path.Split('.'))
            {
                if (current == null)
                {
                    value = null;
                    return true;
                }
                MemberInfo member = FindMember(current.GetType(), part);
                if (member == null)
                {
                    return false;
                }
                current = ReadMember(member, current);
            }
            value = current;
            return true;
        }

        /// <summary>The property, field or method called name on type (or a base type), cached.</summary>
        public static MemberInfo FindMember(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MemberInfo member;
            lock (MemberCache)
            {
                if (MemberCache.TryGetValue(key, out member))
                {
                    return member;
                }
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && member == null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0 && property.GetGetMethod(true) != null)
                {
                    member = property;
                    break;
                }
                FieldInfo field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    member = field;
                    break;
                }
                foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition)
                    {
                        if (member == null || method.GetParameters().Length == 0)
                        {
                            member = method;
                        }
                    }
                }
            }
            lock (MemberCache)
            {
                MemberCache[key] = member;
            }
            return member;
        }

        private static object ReadMember(MemberInfo member, object target)
        {
            PropertyInfo property = member as PropertyInfo;
            if (property != null)
            {
                return property.GetValue(property.GetGetMethod(true).IsStatic ? null : target, null);
            }
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                return field.GetValue(field.IsStatic ? null : target);
            }
            MethodInfo method = (MethodInfo)member;
            if (method.GetParameters().Length == 0)
            {
                return method.Invoke(method.IsStatic ? null : target, null);
            }
            return null;
        }

        private static bool IsReadable(BindingBase.BindingInfo info)
        {
            return info != null
                && info.Action != null
                && !string.IsNullOrEmpty(info.MemberName)
                && info.Filters != BindingBase.BindingFilter.Methods;
        }

        private void SetModel(object value)
        {
            if (_observed != null)
            {
                _observed.OnBindingUpdate -= OnModelUpdate;
                _observed = null;
            }
            _dataInstance = value;
            _observed = value as IObservableModel;
            if (_observed != null)
            {
                _observed.OnBindingUpdate += OnModelUpdate;
            }
        }

        private void FindModelOnGameObject()
        {
            if (gameObject == null)
            {
                return;
            }
            if (ViewModel != null)
            {
                SetModel(ViewModel);
                return;
            }
            if (!string.IsNullOrEmpty(ModelMember))
            {
                // A context bound to a member of the context above it (a row's button showing the row's MasterGacha).
                BindingContext above = transform.parent != null ? transform.parent.GetComponentInParent<BindingContext>() : null;
                object member;
                if (above != null && !above._memberContexts.Contains(this))
                {
                    above._memberContexts.Add(this);
                }
                if (above != null && above.DataInstance != null && TryGetValue(above.DataInstance, ModelMember, out member))
                {
                    SetModel(member);
                }
                return;
            }
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                if (behaviour != null && !ReferenceEquals(behaviour, this) && behaviour is IObservableModel)
                {
                    SetModel(behaviour);
                    return;
                }
            }
        }

        /// <summary>Relays a model's change message to the binders bound to the changed member. A message with no
        /// name refreshes every binder.</summary>
        private void OnModelUpdate(ObservableMessage message)
        {
            if (message == null)
            {
                return;
            }
            string name = message.Name;
            object value = message.Value;
            if (string.IsNullOrEmpty(name))
            {
                RefreshAll();
                return;
            }
            string prefix = name + ".";
            foreach (BindingContext child in _memberContexts.ToArray())
            {
                if (child.ModelMember == name || child.ModelMember.StartsWith(prefix, StringComparison.Ordinal))
                {
                    child.FollowMember(this);
                }
            }
            foreach (BindingBase binder in _binders.ToArray())
            {
                if (binder == null || !_binders.Contains(binder))
                {
                    continue;
                }
                foreach (BindingBase.BindingInfo info in binder.GetBindingInfos())
                {
                    if (!IsReadable(info))
                    {
                        continue;
                    }
                    if (info.MemberName == name)
                    {
                        Deliver(binder, info, value);
                    }
                    else if (info.MemberName.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        object pathValue;
                        bool found;
                        try
                        {
                            found = TryGetValue(_dataInstance, info.MemberName, out pathValue);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, binder);
                            continue;
                        }
                        if (found)
                        {
                            Deliver(binder, info, pathValue);
                        }
                    }
                }
            }
        }

        /// <summary>A context bound to a member of the context above takes that member's new value and refreshes.</summary>
        private void FollowMember(BindingContext above)
        {
            object member;
            if (this == null)
            {
                above._memberContexts.Remove(this);
                return;
            }
            if (_dataInstanceSet || above.DataInstance == null || !TryGetValue(above.DataInstance, ModelMember, out member))
            {
                return;
            }
            SetModel(member);
            RefreshAll();
        }

        private static void Deliver(BindingBase binder, BindingBase.BindingInfo info, object value)
        {
            if (binder.DebugMode)
            {
                Debug.Log(binder.name + " " + info + " = " + (value ?? "null"), binder);
            }
            try
            {
                info.Action(value);
            }
            catch (Exception e)
            {
                Debug.LogException(e, binder);
            }
        }

        protected virtual void Start()
        {
            // A view model added after the binders subscribed is picked up here.
            if (!_dataInstanceSet && _dataInstance == null)
            {
                FindModelOnGameObject();
                if (_dataInstance != null)
                {
                    RefreshAll();
                }
            }
        }

        protected virtual void OnDestroy()
        {
            if (_observed != null)
            {
                _observed.OnBindingUpdate -= OnModelUpdate;
                _observed = null;
            }
            foreach (BindingBase binder in _binders.ToArray())
            {
                if (!ReferenceEquals(binder, null) && ReferenceEquals(binder.Context, this))
                {
                    binder.SetContext(null);
                }
            }
            _binders.Clear();
        }

        private static readonly Dictionary<string, MemberInfo> MemberCache = new Dictionary<string, MemberInfo>();
    }
}
