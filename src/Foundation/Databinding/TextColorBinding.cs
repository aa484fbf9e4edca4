/*
 * Colors a set of TextMeshProUGUI targets from a bool property: TargetColor when it is true,
 * InverseTargetsColor when it is false or null. The binding is limited to bool properties.
 * WaitFrame defers the recoloring by one frame through a coroutine instead of applying it at once.
 */
using System.Collections;
using System.Linq;
using Foundation.Databinding.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Foundation.Databinding
{
    namespace Components
    {
        [AddComponentMenu("Foundation/Databinding/TextColorBinding")]
        public class TextColorBinding : BindingBase
        {
            public TextMeshProUGUI[] Targets;
            public Color32 TargetColor;
            public Color32 InverseTargetsColor;
            protected bool IsInit;
            public bool WaitFrame;

            /// <summary>
            /// Filters and types are set in the initializer, so Init only has to attach the
            /// handler.
            /// </summary>
            [HideInInspector]
            public BindingInfo ValueBinding = new BindingInfo
                                              {
                                                  Filters = BindingFilter.Properties,
                                                  FilterTypes = new[] {typeof (bool)},
                                                  BindingName = "Value"
                                              };

            private void Awake()
            {
                Init();
            }


            [ContextMenu("DoDebug")]
            public void DoDebug()
            {
                Debug.Log(ValueBinding.BindingName);
            }

            private void UpdateState(object arg)
            {
                // Null counts as false, so an unset value shows the inverse color.
                var isOn = arg != null && (bool) arg;
                if (WaitFrame)
                {
                    // The coroutine captures isOn now and applies it after one frame.
                    StartCoroutine(UpdateAsync(isOn));
                }
                else
                {
                    // Iterates over a copy of Targets; every entry must be non-null, or setting
                    // its color throws.
                    foreach (var target in Targets.ToArray())
                    {
                        if (isOn)
                        {
                            // Color32 converts implicitly to the Color the text expects.
                            target.color = TargetColor;
                        }
                        else
                        {
                            target.color = InverseTargetsColor;
                        }
                    }
                }
            }

            private IEnumerator UpdateAsync(bool isOn)
            {
                // Yielding any non-null value resumes the coroutine on the next frame.
                yield return 1;
                foreach (var target in Targets.ToArray())
                {
                    if (isOn)
                    {
                        target.color = TargetColor;
                    }
                    else
                    {
                        target.color = InverseTargetsColor;
                    }
                }
            }


            public override void Init()
            {
                if (IsInit)
                {
                    return;
                }

                IsInit = true;
                ValueBinding.Action = UpdateState;
            }
        }
    }

}
