// Stand-in for Unity's UnityEngine.MonoBehaviour (not Unity's code): messages found by reflection on any
// access level and in base classes, Invoke/InvokeRepeating/CancelInvoke, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool running;   // OnEnable was called and OnDisable not since
        internal bool started;

        internal void EngineAwake()
        {
            if (awoken || destroyed)
            {
                return;
            }
            awoken = true;
            Messages.Call(this, "Awake");
        }

        internal void EngineEnable()
        {
            EngineAwake();
            if (running || destroyed || !_enabled)
            {
                return;
            }
            running = true;
            Messages.Call(this, "OnEnable");
        }

        internal void EngineDisable()
        {
            if (!running)
            {
                return;
            }
            running = false;
            Messages.Call(this, "OnDisable");
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_gameObject == null || !_gameObject.activeInHierarchy || _gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }
    }

    // Finds and calls message methods (any access level, declared on the type or a base class).
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (Cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            Cache[key] = found;
            return found;
        }

        internal static bool Has(Object target, string name)
        {
            return Find(target.GetType(), name, 0) != null;
        }

        internal static void Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m != null)
            {
                Run(target, m, null);
            }
        }

        internal static void Call(Object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m != null)
            {
                Run(target, m, new object[] { arg });
            }
        }

        // SendMessage: a method with one parameter gets the value, one without parameters is called plainly.
        internal static void Send(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m != null)
            {
                Run(target, m, new object[] { value });
                return;
            }
            m = Find(target.GetType(), name, 0);
            if (m != null)
            {
                Run(target, m, null);
            }
        }

        private static void Run(Object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake included, although Unity does not run Awake as a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
