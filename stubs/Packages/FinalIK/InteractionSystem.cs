// Stand-in for Final IK's InteractionSystem (not the maker's code), written from the game's
// callers: StartInteraction puts an effector on an InteractionObject; from the next frame on the
// interaction's clock runs with the game time, sends each event's messages once its time is
// reached (so a pick-up's "OnConnectEvent" arrives on a later frame and becomes a hold) and ends
// after the last event. While it runs the effector has full weight on its target's position.
// StopInteraction ends it early. Nothing runs while the component is disabled.
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class InteractionSystem : MonoBehaviour
    {
        private class Running
        {
            public FullBodyBipedEffector effector;
            public InteractionObject interactionObject;
            public bool startedThisFrame;
            public float time;
            public int eventsSent;
        }

        public FullBodyBipedIK fullBody;

        private List<Running> _running = new List<Running>();

        public FullBodyBipedIK ik
        {
            get
            {
                if (fullBody == null)
                {
                    fullBody = GetComponent<FullBodyBipedIK>();
                }
                return fullBody;
            }
        }

        // A copy made by Instantiate starts with no interactions of its own.
        private void Awake()
        {
            _running = new List<Running>();
        }

        public bool StartInteraction(FullBodyBipedEffector effectorType, InteractionObject interactionObject, bool interrupt)
        {
            if (!enabled || interactionObject == null)
            {
                return false;
            }
            Running current = Find(effectorType);
            if (current != null)
            {
                if (!interrupt)
                {
                    return false;
                }
                End(current);
            }
            _running.Add(new Running { effector = effectorType, interactionObject = interactionObject, startedThisFrame = true });
            return true;
        }

        public bool StopInteraction(FullBodyBipedEffector effectorType)
        {
            Running current = Find(effectorType);
            if (current == null)
            {
                return false;
            }
            End(current);
            return true;
        }

        private void Update()
        {
            foreach (Running r in _running.ToArray())
            {
                if (!_running.Contains(r))
                {
                    continue;
                }
                if (r.startedThisFrame)
                {
                    r.startedThisFrame = false;
                    continue;
                }
                if (r.interactionObject == null)
                {
                    End(r);
                    continue;
                }
                r.time += Time.deltaTime;
                Hold(r);

                InteractionObject.InteractionEvent[] events = r.interactionObject.events;
                while (r.eventsSent < events.Length && events[r.eventsSent].time <= r.time)
                {
                    foreach (InteractionObject.Message message in events[r.eventsSent].messages)
                    {
                        message.Send(r.interactionObject);
                    }
                    r.eventsSent++;
                }
                if (_running.Contains(r) && r.eventsSent >= events.Length && r.time >= r.interactionObject.length)
                {
                    End(r);
                }
            }
        }

        private void Hold(Running r)
        {
            if (ik == null)
            {
                return;
            }
            IKEffector effector = ik.solver.GetEffector(r.effector);
            effector.positionWeight = 1f;
            effector.rotationWeight = 1f;
            InteractionTarget target = r.interactionObject.GetTarget(r.effector);
            if (target != null)
            {
                effector.position = target.transform.position;
            }
        }

        private void End(Running r)
        {
            _running.Remove(r);
            if (ik != null)
            {
                IKEffector effector = ik.solver.GetEffector(r.effector);
                effector.positionWeight = 0f;
                effector.rotationWeight = 0f;
            }
        }

        private Running Find(FullBodyBipedEffector effectorType)
        {
            foreach (Running r in _running)
            {
                if (r.effector == effectorType)
                {
                    return r;
                }
            }
            return null;
        }
    }
}
