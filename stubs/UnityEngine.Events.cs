// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners run in order, exceptions propagate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners are not copied by Instantiate, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only runtime listeners exist here; Unity's UnityEvent also invokes persistent listeners
        /// set in the inspector.
        /// </summary>
        [NonSerialized] List<Delegate> calls;
        protected List<Delegate> Calls => calls ??= new List<Delegate>();
        public void RemoveAllListeners() => Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveListener(UnityAction call) => Calls.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
        }
    }
}
