// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.ObservableObject): the base of plain
// (non-MonoBehaviour) models such as list item controllers. NotifyProperty(name, value) raises OnBindingUpdate, which
// the BindingContext showing the object relays to its binders.
using System;

namespace Foundation.Databinding.Model
{
    public class ObservableObject : IObservableModel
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
