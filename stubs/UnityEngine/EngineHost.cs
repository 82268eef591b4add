// The host entry of the engine stand-in (not a Unity API): runs frames, resets the world. World keeps the
// live objects and does activation, Start/Update passes and destruction.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static event Action Resetting;
        public static event Action PhysicsStep;
        public static event Action<int> SceneLoading;

        // One frame: Time, FixedUpdate steps (+ OnAnimatorMove beside an enabled Animator, as in the
        // animate-physics mode, + PhysicsStep), Start, Update, coroutines, Invokes, LateUpdate,
        // end-of-frame coroutines, destroys, scene loading.
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.frameUnscaledDeltaTime = deltaTime;
            Time.frameDeltaTime = deltaTime * Time.timeScale;
            Time.unscaledTimeAsDouble += deltaTime;
            Time.timeAsDouble += Time.frameDeltaTime;

            // Unity clamps a frame's time to Time.maximumDeltaTime, which limits the fixed steps
            // per frame. No such cap applies here, so one large step runs every fixed step it
            // covers: Step(1f) with a 0.02 s fixed step runs 50 FixedUpdates in that frame.
            while (Time.fixedDeltaTime > 0f && Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-7)
            {
                Time.fixedTimeAsDouble += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    World.RunStarts();
                    World.CallAll("FixedUpdate");
                    // OnAnimatorMove is sent only in fixed steps here, so every Animator behaves
                    // as in animate-physics mode. Unity sends it once per frame, in the Update
                    // phase, for an Animator in the Normal update mode.
                    World.CallBesideAnimator("OnAnimatorMove");
                    PhysicsStep?.Invoke();
                    Scheduler.RunCoroutines(Scheduler.WaitKind.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            World.RunStarts();
            World.CallAll("Update");
            Scheduler.RunCoroutines(Scheduler.WaitKind.Frame);
            Scheduler.RunInvokes();
            World.CallAll("LateUpdate");
            Scheduler.RunCoroutines(Scheduler.WaitKind.EndOfFrame);
            World.RunDestroys();
            UnityEngine.SceneManagement.SceneManager.EndOfFrame();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Step(deltaTime);
            }
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
            }
            return condition();
        }

        public static void Reset()
        {
            World.Clear();
            Scheduler.Clear();
            Time.Reset();
            UnityEngine.SceneManagement.SceneManager.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reset();
            RemoteSettings.Reset();
            Application.Reset();
            Resetting?.Invoke();
        }

        internal static void RaiseSceneLoading(int buildIndex)
        {
            SceneLoading?.Invoke(buildIndex);
        }
    }

    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<KeyValuePair<Object, double>> PendingDestroys = new List<KeyValuePair<Object, double>>();

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        // A component added to a live object: Awake and OnEnable at once when the object is active.
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (c._gameObject.activeInHierarchy)
                {
                    mb.EngineAwake();
                    mb.EngineEnable();
                }
            }
        }

        // The object's activeInHierarchy changed to `active`: walk the part of the tree that follows it.
        internal static void PropagateActive(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active)
                    {
                        mb.EngineAwake();
                        if (go.activeInHierarchy)
                        {
                            mb.EngineEnable();
                        }
                    }
                    else
                    {
                        mb.EngineDisable();
                        Scheduler.StopAll(mb);
                    }
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf && go.activeInHierarchy == active)
                {
                    PropagateActive(child._gameObject, active);
                }
            }
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.running && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.running && mb.started && !mb.destroyed && Messages.Has(mb, message))
                {
                    Messages.Call(mb, message);
                }
            }
        }

        // Messages the behaviours that share their GameObject with an enabled Animator.
        internal static void CallBesideAnimator(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.running && mb.started && !mb.destroyed && Messages.Has(mb, message))
                {
                    Animator animator = mb.GetComponent<Animator>();
                    if (animator != null && animator.isActiveAndEnabled)
                    {
                        Messages.Call(mb, message);
                    }
                }
            }
        }

        // Messages every live behaviour that has the message, with one argument (OnApplicationPause etc.).
        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.running && !mb.destroyed)
                {
                    Messages.Call(mb, message, arg);
                }
            }
        }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, double when)
        {
            PendingDestroys.Add(new KeyValuePair<Object, double>(obj, when));
        }

        internal static void RunDestroys()
        {
            List<KeyValuePair<Object, double>> due = PendingDestroys.FindAll(p => p.Value <= Time.timeAsDouble + 1e-7);
            PendingDestroys.RemoveAll(p => p.Value <= Time.timeAsDouble + 1e-7);
            foreach (KeyValuePair<Object, double> p in due)
            {
                if (!p.Key.destroyed)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb.destroyed)
                        {
                            mb.EngineDisable();
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                        {
                            Messages.Call(mb, "OnDestroy");
                        }
                    }
                }
                if (go._transform._parent != null)
                {
                    go._transform._parent._children.Remove(go._transform);
                    go._transform._parent = null;
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        Forget(c);
                    }
                    Objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    mb.EngineDisable();
                    if (mb.awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
                if (comp._gameObject != null)
                {
                    comp._gameObject.components.Remove(comp);
                }
                Forget(comp);
            }
            else
            {
                if (obj is ScriptableObject && !obj.destroyed)
                {
                    Messages.Call(obj, "OnDisable");
                    Messages.Call(obj, "OnDestroy");
                }
                obj.destroyed = true;
            }
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Behaviours.Remove(mb);
                Scheduler.StopAll(mb);
                Scheduler.CancelInvoke(mb, null);
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Collect(child._gameObject, into);
            }
        }

        // Scene change: every root not kept by DontDestroyOnLoad goes, with OnDisable/OnDestroy.
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.destroyed && go._transform._parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            PendingDestroys.RemoveAll(p => p.Key.destroyed);
        }

        internal static void MarkTreeDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go._transform._children)
            {
                MarkTreeDestroyed(child._gameObject);
            }
        }

        // Reset: everything is gone (loaded and created assets too).
        internal static void Clear()
        {
            // As when the player quits, live objects get OnDisable and OnDestroy first.
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.destroyed && go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            foreach (ScriptableObject so in ScriptableObjects)
            {
                so.destroyed = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            ScriptableObjects.Clear();
            PendingDestroys.Clear();
        }
    }
}
