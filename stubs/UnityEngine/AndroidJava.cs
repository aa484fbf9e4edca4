// Stand-in for the Unity engine's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass): there is no Java VM,
// so every call returns the default of its return type (null for strings and objects) and is recorded in
// AndroidJavaObject.Calls ("ClassName.method").
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made through the bridge, as "className.methodName", in order.</summary>
        public static readonly List<string> Calls = new List<string>();

        protected readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; Record("<init>"); }
        protected AndroidJavaObject() { }

        protected void Record(string method) { lock (Calls) Calls.Add(m_ClassName + "." + method); }

        public void Call(string methodName, params object[] args) { Record(methodName); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName); return default(T); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName); return default(T); }
        public T Get<T>(string fieldName) { Record(fieldName); return default(T); }
        public void Set<T>(string fieldName, T val) { Record(fieldName); }
        public T GetStatic<T>(string fieldName) { Record(fieldName); return default(T); }
        public void SetStatic<T>(string fieldName, T val) { Record(fieldName); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;
        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
