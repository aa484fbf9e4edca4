// Stand-in for the Foundation.Databinding library (Foundation.Databinding.View.BindingBase): the base of every binder.
// A binder declares BindingInfo fields (BindingName = its slot, MemberName = the model member it shows, Action = what
// it does with a value, set in Init). When enabled it finds the nearest BindingContext on its GameObject or a parent,
// subscribes there and gets the current values at once; the context then calls Action again whenever the model
// reports a change of that member. Disabled, it unsubscribes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding.View
{
    public abstract class BindingBase : MonoBehaviour
    {
        /// <summary>Which kind of model member a BindingInfo may be bound to (a hint for choosing MemberName).</summary>
        public enum BindingFilter
        {
            Properties = 1,
            Methods = 2,
            Commands = 4,
        }

        /// <summary>One bound slot of a binder.</summary>
        [Serializable]
        public class BindingInfo
        {
            /// <summary>The binder's name for the slot ("Label", "Value", "DataSource"...).</summary>
            public string BindingName;

            /// <summary>The member of the model bound to the slot; a dotted path ("Monster.Name") reads through members.
            /// Empty: the slot is not bound.</summary>
            public string MemberName;

            /// <summary>Kind of member the slot accepts.</summary>
            public BindingFilter Filters = BindingFilter.Properties;

            /// <summary>Member types the slot accepts (a hint for choosing MemberName).</summary>
            [NonSerialized]
            public Type[] FilterTypes;

            /// <summary>Called with the member's value when the slot is refreshed or the member changes.</summary>
            [NonSerialized]
            public Action<object> Action;

            public override string ToString()
            {
                return BindingName + " -> " + (string.IsNullOrEmpty(MemberName) ? "(unbound)" : MemberName);
            }
        }

        /// <summary>Optional animation of value changes: the TweenBehaviour on this GameObject, if any.</summary>
        [NonSerialized]
        public TweenBehaviour tweenBehaviour;

        /// <summary>Logs what the binder receives.</summary>
        public bool DebugMode;

        /// <summary>The context the binder is subscribed to while enabled.</summary>
        public BindingContext Context { get; protected set; }

        /// <summary>Wires each BindingInfo's Action; called by subclasses from Awake and again (harmlessly) on enable.</summary>
        public virtual void Init()
        {
        }

        protected virtual void OnEnable()
        {
            Init();
            if (tweenBehaviour == null)
            {
                tweenBehaviour = GetComponent<TweenBehaviour>();
            }
            BindingContext context = FindContext();
            if (context != null)
            {
                context.SubscribeBinder(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (!ReferenceEquals(Context, null))
            {
                Context.UnsubscribeBinder(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (!ReferenceEquals(Context, null))
            {
                Context.UnsubscribeBinder(this);
            }
        }

        /// <summary>The nearest BindingContext on this GameObject or above it.</summary>
        public BindingContext FindContext()
        {
            Transform t = transform;
            while (t != null)
            {
                BindingContext c = t.GetComponent<BindingContext>();
                if (c != null)
                {
                    return c;
                }
                t = t.parent;
            }
            return null;
        }

        internal void SetContext(BindingContext context)
        {
            Context = context;
        }

        /// <summary>Every BindingInfo of this binder: its BindingInfo fields, and those inside arrays, lists and
        /// structs held in its fields.</summary>
        public BindingInfo[] GetBindingInfos()
        {
            List<BindingInfo> list = new List<BindingInfo>();
            foreach (FieldInfo field in BindingFields(GetType()))
            {
                Collect(field.FieldType, field.GetValue(this), list, 0);
            }
            return list.ToArray();
        }

        /// <summary>The fields of a binder type that can hold a BindingInfo (cached per type).</summary>
        private static FieldInfo[] BindingFields(Type binderType)
        {
            FieldInfo[] fields;
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(binderType, out fields))
                {
                    return fields;
                }
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type type = binderType; type != null && type != typeof(BindingBase); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = field.FieldType;
                    if (MayHoldBinding(t))
                    {
                        list.Add(field);
                    }
                }
            }
            fields = list.ToArray();
            lock (FieldCache)
            {
                FieldCache[binderType] = fields;
            }
            return fields;
        }

        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        private static void Collect(Type declared, object value, List<BindingInfo> list, int depth)
        {
            if (value == null || depth > 3)
            {
                return;
            }
            BindingInfo info = value as BindingInfo;
            if (info != null)
            {
                if (!list.Contains(info)) list.Add(info);
                return;
            }
            Type type = value.GetType();
            if (value is string || type.IsPrimitive || type.IsEnum || value is UnityEngine.Object || value is Delegate)
            {
                return;
            }
            if (value is IList items)
            {
                Type element = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object));
                if (!MayHoldBinding(element)) return;
                foreach (object item in items)
                {
                    Collect(element, item, list, depth + 1);
                }
                return;
            }
            if (!MayHoldBinding(type))
            {
                return;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Collect(field.FieldType, field.GetValue(value), list, depth + 1);
            }
        }

        /// <summary>Whether a value of this type can contain a BindingInfo: BindingInfo itself, or an array, list,
        /// or [Serializable] struct/class of the game whose fields can (up to three levels down).</summary>
        private static bool MayHoldBinding(Type type)
        {
            return MayHoldBinding(type, 0);
        }

        private static bool MayHoldBinding(Type type, int depth)
        {
            if (type == typeof(BindingInfo)) return true;
            if (depth > 3 || type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type)) return false;
            bool cached;
            lock (HoldCache)
            {
                if (HoldCache.TryGetValue(type, out cached)) return cached;
                HoldCache[type] = false;
            }
            bool result = false;
            if (type.IsArray)
            {
                result = MayHoldBinding(type.GetElementType(), depth + 1);
            }
            else if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
            {
                result = MayHoldBinding(type.GetGenericArguments()[0], depth + 1);
            }
            else
            {
                bool serializable = (type.Attributes & TypeAttributes.Serializable) != 0;
                string ns = type.Namespace ?? "";
                bool engine = ns.StartsWith("System", StringComparison.Ordinal) || ns.StartsWith("UnityEngine", StringComparison.Ordinal);
                if (serializable && !engine)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (MayHoldBinding(field.FieldType, depth + 1))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            lock (HoldCache)
            {
                HoldCache[type] = result;
            }
            return result;
        }

        private static readonly Dictionary<Type, bool> HoldCache = new Dictionary<Type, bool>();
    }
}
