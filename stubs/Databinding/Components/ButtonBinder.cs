// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Components.ButtonBinder): a Button that calls
// a method of the model when clicked. OnClick.MemberName names the method; it is looked up on this binder's context
// model and then on the models of the contexts above it (so an item's button can call the screen's view model). A
// method with one parameter gets this binder's BindingContext, its GameObject or its model, whichever the parameter
// type accepts. The optional Enabled binding drives Button.interactable.
using System;
using System.Reflection;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
    [RequireComponent(typeof(Button))]
    [AddComponentMenu("Foundation/Databinding/ButtonBinder")]
    public class ButtonBinder : BindingBase
    {
        protected Button Button;
        protected bool IsInit;

        [HideInInspector]
        public BindingInfo OnClick = new BindingInfo { BindingName = "OnClick", Filters = BindingFilter.Methods };

        [HideInInspector]
        public BindingInfo EnabledBinding = new BindingInfo { BindingName = "Enabled" };

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            Button = GetComponent<Button>();
            OnClick.Filters = BindingFilter.Methods;
            EnabledBinding.Action = UpdateEnabled;
            EnabledBinding.Filters = BindingFilter.Properties;
            EnabledBinding.FilterTypes = new[] { typeof(bool) };
            if (Button != null)
            {
                Button.onClick.AddListener(Call);
            }
        }

        private void UpdateEnabled(object arg)
        {
            if (Button != null)
            {
                Button.interactable = arg is bool && (bool)arg;
            }
        }

        /// <summary>Calls the bound model method (nothing while the button is not interactable or the binder is
        /// disabled).</summary>
        public void Call()
        {
            if (!enabled || (Button != null && !Button.IsInteractable()))
            {
                return;
            }
            string methodName = OnClick.MemberName;
            if (string.IsNullOrEmpty(methodName))
            {
                return;
            }
            BindingContext own = Context ?? FindContext();
            for (Transform t = own != null ? own.transform : transform; t != null; t = t.parent)
            {
                foreach (BindingContext context in t.GetComponents<BindingContext>())
                {
                    object model = context.DataInstance;
                    if (model == null)
                    {
                        continue;
                    }
                    MethodInfo method = BindingContext.FindMember(model.GetType(), methodName) as MethodInfo;
                    if (method == null)
                    {
                        continue;
                    }
                    Invoke(method, model, own);
                    return;
                }
            }
            Debug.LogWarning("ButtonBinder: no model method " + methodName, this);
        }

        private void Invoke(MethodInfo method, object model, BindingContext own)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object target = method.IsStatic ? null : model;
            try
            {
                if (parameters.Length == 0)
                {
                    method.Invoke(target, null);
                    return;
                }
                Type type = parameters[0].ParameterType;
                object argument = null;
                if (own != null && type.IsInstanceOfType(own))
                {
                    argument = own;
                }
                else if (type.IsInstanceOfType(gameObject))
                {
                    argument = gameObject;
                }
                else if (own != null && own.DataInstance != null && type.IsInstanceOfType(own.DataInstance))
                {
                    argument = own.DataInstance;
                }
                else
                {
                    argument = ConverterHelper.ConvertTo(type, null);
                }
                method.Invoke(target, new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }
    }
}
