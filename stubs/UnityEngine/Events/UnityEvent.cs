// Stand-in for Unity's UnityEngine.Events (not Unity's code): UnityAction delegates and UnityEvent
// with runtime listeners (AddListener, RemoveListener, RemoveAllListeners, Invoke) and persistent
// calls, the listeners a prefab holds (set in the inspector in Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A listener saved with the event: a public method of an object (a component or a GameObject),
    // called with the fixed argument where one is given (text for numbers, bools, enums and strings;
    // objectArgument for an object), else with the event's own arguments.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
        public Object objectArgument;

        internal void Invoke(object[] args)
        {
            if (target == null)
            {
                return;
            }
            bool fixedArgument = !string.IsNullOrEmpty(argument) || objectArgument != null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != method || ps.Length != (fixedArgument ? 1 : args.Length))
                {
                    continue;
                }
                object[] values = fixedArgument ? new[] { Fixed(ps[0].ParameterType) } : args;
                if (Array.TrueForAll(ps, p => values[p.Position] == null || p.ParameterType.IsInstanceOfType(values[p.Position])))
                {
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
                    return;
                }
            }
            Debug.LogError("UnityEvent: " + target.GetType().Name + " has no public method " + method + " for this call");
        }

        private object Fixed(Type type)
        {
            if (objectArgument != null || typeof(Object).IsAssignableFrom(type))
            {
                return objectArgument;
            }
            return type.IsEnum ? Enum.Parse(type, argument, true) : System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }
    }

    // Keeps the runtime listeners in the order they were added. Invoke runs the persistent calls first,
    // then a copy of the runtime list, so a listener may add or remove listeners while the event runs.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> m_Listeners = new List<Delegate>();

        private List<Delegate> Listeners
        {
            get
            {
                // A copy made without running the constructor (or a field set to null) still works.
                if (m_Listeners == null)
                {
                    m_Listeners = new List<Delegate>();
                }
                return m_Listeners;
            }
        }

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                Listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            int index = Listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                Listeners.RemoveAt(index);
            }
        }

        protected Delegate[] GetDelegates()
        {
            return Listeners.ToArray();
        }

        protected void InvokePersistentCalls(params object[] args)
        {
            foreach (PersistentCall call in (m_PersistentCalls ?? new List<PersistentCall>()).ToArray())
            {
                call.Invoke(args);
            }
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (Delegate listener in GetDelegates())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls(arg0);
            foreach (Delegate listener in GetDelegates())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistentCalls(arg0, arg1);
            foreach (Delegate listener in GetDelegates())
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }
}
