// Part of the Unity engine stand-in (not Unity's code): runs a call on a later frame, for the store
// and ads stand-ins whose answers come back asynchronously. A hidden kept-alive runner object does it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class DeferredCalls
    {
        private struct Call
        {
            public int postedAt;
            public Action action;
        }

        private static readonly List<Call> s_Calls = new List<Call>();
        private static Runner s_Runner;

        static DeferredCalls()
        {
            EngineHost.Resetting += () => s_Calls.Clear();
        }

        // The call runs in the Update of the first frame that starts after this one.
        public static void Post(Action action)
        {
            if (s_Runner == null)
            {
                GameObject holder = new GameObject("StandIn deferred calls");
                Object.DontDestroyOnLoad(holder);
                s_Runner = holder.AddComponent<Runner>();
            }
            s_Calls.Add(new Call { postedAt = Time.frameCount, action = action });
        }

        private static void RunDue()
        {
            int now = Time.frameCount;
            List<Call> due = s_Calls.FindAll(c => c.postedAt < now);
            s_Calls.RemoveAll(c => c.postedAt < now);
            foreach (Call call in due)
            {
                call.action();
            }
        }

        internal class Runner : MonoBehaviour
        {
            private void Update()
            {
                RunDue();
            }
        }
    }
}
