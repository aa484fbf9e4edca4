// Stand-in for the Unity engine (UnityEngine.Animator): keeps its controller, speed and parameters (SetTrigger/SetBool/
// SetInteger/SetFloat in a dictionary, readable through GetBool/GetInteger/GetFloat) and the name of the last state
// played. Nothing animates: the current state is reported as already finished (normalizedTime 1), so a caller waiting
// for an animation moves on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_StateName = string.Empty;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        // An animator is initialised once it is active with a controller.
        public bool isInitialized
        {
            get { return isActiveAndEnabled && m_Controller != null; }
        }

        public void SetTrigger(string name) { m_Parameters[name] = true; }

        public void ResetTrigger(string name) { m_Parameters[name] = false; }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }

        public bool GetBool(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is bool b && b;
        }

        public void SetInteger(string name, int value) { m_Parameters[name] = value; }

        public int GetInteger(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is int i ? i : 0;
        }

        public void SetFloat(string name, float value) { m_Parameters[name] = value; }

        public float GetFloat(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is float f ? f : 0f;
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_StateName = stateName ?? string.Empty;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            m_StateName = stateName ?? string.Empty;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateName, 1f, 0f);
        }
    }
}
