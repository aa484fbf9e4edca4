// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.ObservableBehaviour): the base of
// MonoBehaviour models (view models). A BindingContext on the same GameObject with no DataInstance set takes the
// behaviour as its model; NotifyProperty(name, value) raises OnBindingUpdate, which the context relays to its binders.
using System;
using UnityEngine;

namespace Foundation.Databinding.Model
{
    public class ObservableBehaviour : MonoBehaviour, IObservableModel
    {
        private Action<ObservableMessage> _onBindingUpdate;

        public event Action<ObservableMessage> OnBindingUpdate
        {
            add { _onBindingUpdate += value; }
            remove { _onBindingUpdate -= value; }
        }

        /// <summary>Tells the bound views that the member memberName now holds paramater.</summary>
        public virtual void NotifyProperty(string memberName, object paramater)
        {
            RaiseBindingUpdate(memberName, paramater);
        }

        public void RaiseBindingUpdate(string memberName, object paramater)
        {
            Action<ObservableMessage> handler = _onBindingUpdate;
            if (handler != null)
            {
                handler(new ObservableMessage(this, memberName, paramater));
            }
        }
    }
}
