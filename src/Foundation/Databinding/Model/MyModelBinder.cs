/*
 * Wraps any object so binding code can read its members, call its methods and set values by member
 * name, and can listen for its changes through one OnBindingUpdate event. Member lookups go
 * through reflection and are cached in a static dictionary shared by every binder. Changes come
 * either from the wrapped object's own IObservableModel event, passed on unchanged, or from
 * INotifyPropertyChanged, turned into a message carrying the property's current value read through
 * GetValue. Dispose detaches from the wrapped object and must be the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding.Model
{
    public class MyModelBinder : IObservableModel, IDisposable
    {
        /// <summary>
        /// One message object is reused for every raise, so handlers must read Name and Value
        /// during the call and not keep the reference.
        /// </summary>
        private ObservableMessage _bindingMessage = new ObservableMessage();
        /// <summary>
        /// Starts as a no-op so the event has a target even before anyone subscribes.
        /// </summary>
        private Action<ObservableMessage> _onBindingEvent = a => { };
        private Type _myType;
        private object _instance;
        private MonoBehaviour _insanceBehaviour;
        private IObservableModel _bindableInstance;
        private System.ComponentModel.INotifyPropertyChanged   _notifyInstance;

        public MyModelBinder(object instance)
        {
            _instance = instance;
            _myType = _instance.GetType();
            _insanceBehaviour = instance as MonoBehaviour;
            _bindableInstance = instance as IObservableModel;
            _notifyInstance = instance as System.ComponentModel.INotifyPropertyChanged;

            // An object that is both IObservableModel and INotifyPropertyChanged is subscribed
            // only through IObservableModel.
            if (_bindableInstance != null)
            {
                _bindableInstance.OnBindingUpdate += _bindableInstance_OnBindingUpdate;
            }
            else
            if (_notifyInstance != null)
            {
                _notifyInstance.PropertyChanged += _notifyInstance_PropertyChanged;
            }
        }

        private void _notifyInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_onBindingEvent != null)
            {
                // Sender is not set here, so it keeps whatever the last RaiseBindingUpdate left in
                // the shared message.
                _bindingMessage.Name = e.PropertyName;
                _bindingMessage.Value = GetValue(e.PropertyName);
                _onBindingEvent(_bindingMessage);
            }
        }

        private void _bindableInstance_OnBindingUpdate(ObservableMessage obj)
        {
            if (_onBindingEvent != null)
            {//referenece binding update
                _onBindingEvent(obj);
            }
        }

        public virtual void NotifyProperty(string propertyName, object propValue)
        {
            RaiseBindingUpdate(propertyName, propValue);
        }

        public event Action<ObservableMessage> OnBindingUpdate
        {
            add
            {
                _onBindingEvent += value;
            }

            remove
            {
                _onBindingEvent -= value;
            }
        }

        public void RaiseBindingUpdate(string memberName, object paramater)
        {
            if (_onBindingEvent != null)
            {
                _bindingMessage.Name = memberName;
                _bindingMessage.Sender = this;
                _bindingMessage.Value = paramater;
                _onBindingEvent(_bindingMessage);
            }
        }

        [HideInInspector]
        public object GetValue(string memberName)
        {
            return GetValue(memberName, null);
        }

        public object GetValue(string memberName, object paramater)
        {
            MemberInfo member;
            // The key joins the type's name and the member name, which lets one static cache serve
            // binders of different types.
            var key = _myType.ToString() + memberName;
            if (dictCache.ContainsKey(key))
            {
                member = dictCache[key];
            }
            else
            {
                // When several members share the name, such as method overloads, the first one
                // reflection returns is used.
                member = _myType.GetMember(memberName).FirstOrDefault();
                // A name that matches nothing is cached as null, so it is looked up once but is
                // logged and returns null on every call.
                dictCache.Add(key, member);
            }

            if (member == null)
            {
                Debug.LogError("Member not found ! " + memberName + " " + _myType);
                return null;
            }

            if (member is MethodInfo)
            {
                var method = member as MethodInfo;
                if (paramater == null)
                {
                    return method.Invoke(_instance, null);
                }
                else
                {
                    // find paramater
                    var par = method.GetParameters().FirstOrDefault();
                    // A method with no parameters ignores the supplied value and is called through
                    // the no-argument path.
                    if (par == null)
                    {
                        return GetValue(memberName);
                    }
                    // Only the first parameter is filled, with the value converted to its type by
                    // ConverterHelper.
                    var value = ConverterHelper.ConvertTo(par.ParameterType, paramater);
                    return method.Invoke(_instance, new[] { value });
                }
            }
            else if (member is PropertyInfo)
            {
                return (member as PropertyInfo).GetValue(_instance, null);
            }
            else
            {
                return (member as FieldInfo).GetValue(_instance);
            }
        }

        [HideInInspector]
        public void Command(string memberName)
        {
            Command(memberName, null);
        }

        public void Command(string memberName, object paramater)
        {
            var key = _myType.ToString() + memberName;
            MemberInfo member;
            if (dictCache.ContainsKey(key))
            {
                member = dictCache[key];
            }
            else
            {
                member = _myType.GetMember(memberName).FirstOrDefault();
                dictCache.Add(key, member);
            }

            if (member == null)
            { 
                Debug.LogError("Member not found ! " + memberName + " " + _myType);
                return;
            }

            // Command shares GetValue's cache; the value is converted to the member's parameter
            // type and applied through SetMemberValue.
            var value = ConverterHelper.ConvertTo(member.GetParamaterType(), paramater);
            member.SetMemberValue(_instance, value);
        }

        [HideInInspector]
        public void Dispose()
        {
            _bindingMessage.Dispose();
            if (_bindableInstance != null)
            {
                _bindableInstance.OnBindingUpdate -= _bindableInstance_OnBindingUpdate;
            }

            if (_notifyInstance != null)
            {
                _notifyInstance.PropertyChanged -= _notifyInstance_PropertyChanged;
            }

            // Handlers added to OnBindingUpdate are not removed; with the type and instance
            // cleared, GetValue and Command must not be called afterwards.
            _myType = null;
            _instance = null;
            _insanceBehaviour = null;
            _bindableInstance = null;
            _bindingMessage = null;
            _notifyInstance = null;
        }

        private static Dictionary<string, MemberInfo> dictCache = new Dictionary<string, MemberInfo>();
    }
}
