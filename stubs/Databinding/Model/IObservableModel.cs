// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Model.IObservableModel): a model that tells the
// views bound to it when a member changes. A BindingContext whose DataInstance is such a model listens to
// OnBindingUpdate and hands each message's Value to the binders bound to the member named in the message.
using System;

namespace Foundation.Databinding.Model
{
    public interface IObservableModel
    {
        /// <summary>Raised with the member's name and new value each time the model changes a bound member.</summary>
        event Action<ObservableMessage> OnBindingUpdate;
    }
}
