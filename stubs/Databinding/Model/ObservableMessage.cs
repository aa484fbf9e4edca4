// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.ObservableMessage): the message a model
// raises through IObservableModel.OnBindingUpdate when one of its members changes: the member's name, its new value and
// the model that sent it. A sender may reuse one message object, so a listener copies Name/Value before keeping them.
using System;

namespace Foundation.Databinding.Model
{
    public class ObservableMessage : IDisposable
    {
        /// <summary>Name of the changed member (property, field or method) of the model.</summary>
        public string Name;

        /// <summary>The member's new value.</summary>
        public object Value;

        /// <summary>The model that raised the message.</summary>
        public object Sender;

        public ObservableMessage()
        {
        }

        public ObservableMessage(object sender, string name, object value)
        {
            Sender = sender;
            Name = name;
            Value = value;
        }

        public void Dispose()
        {
            Name = null;
            Value = null;
            Sender = null;
        }

        public override string ToString()
        {
            return "ObservableMessage " + Name + " = " + (Value ?? "null");
        }
    }
}
