/*
 * Declares audio layer kinds and the contract for a view element bound to a settable observable
 * model, which receives binding messages and refresh calls.
 */
using UnityEngine;
using Foundation.Databinding.Model;

namespace Foundation.Databinding.View
{
    public enum AudioLayer
    {
        Sfx,
        Music,
        UISfx,
    }

    public interface IBindingElement
    {
        BindingContext Context { get; }
        IObservableModel Model { get; set; }
        void OnBindingMessage(ObservableMessage message);
        void OnBindingRefresh();
    }
}
