/*
 * Shows or hides groups of GameObjects according to bound values. Init is called from Awake and
 * guarded so it runs once. It gives each BindingList entry an Action that passes the bound value
 * to UpdateState for that entry's Targets. Targets become visible only for a non-null true value,
 * and WaitFrame puts the SetActive calls off by a frame through a coroutine.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Foundation.Databinding.View
{

    [AddComponentMenu("Foundation/Databinding/MultiVisibilityBinder")]
    public class MultiVisibilityBinder : BindingBase
    {
        [Serializable]
        public struct VisibilityBind
        {
            public GameObject[] Targets;
            public BindingInfo binding;
        }

        public VisibilityBind[] BindingList;
        protected bool IsInit;

        public bool WaitFrame;
        void Awake()
        {
            Init();
        }

        [ContextMenu("DoDebug")]
        public void DoDebug()
        {
            Logger.Log(BindingList);
        }

        void UpdateState(GameObject[] Targets, object arg)
        {
            // A null value hides the targets; any other value must be a boolean or the cast
            // throws.
            bool isVisible = arg != null && (bool)arg;

            if (WaitFrame)
            {
                StartCoroutine(UpdateAsync(Targets, isVisible));
            }
            else
            {
                foreach (var target in Targets)
                {
                    // Unity's bool conversion skips null and destroyed targets.
                    if (target)
                    {
                        target.SetActive(isVisible);
                    }
                }
            }
        }

        IEnumerator UpdateAsync(GameObject[] Targets, bool isVisible)
        {
            // Yielding a plain object resumes the coroutine on the next frame.
            yield return 1;

            foreach (var target in Targets)
            {
                if (target)
                {
                    target.SetActive(isVisible);
                }
            }
        }

        public override void Init()
        {
            if (IsInit)
                return;

            IsInit = true;
            if (BindingList != null)
                for (int i = 0; i < BindingList.Length; ++i)
                {
                    // The lambda captures this copy of i so each entry's Action uses its own
                    // index, not the loop's final value.
                    int index = i;
                    BindingList[i].binding.Action = (obj) =>
                    {
                        UpdateState(BindingList[index].Targets, obj);
                    };
                }
        }
    }
}
