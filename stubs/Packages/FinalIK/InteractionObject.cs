// Stand-in for Final IK's InteractionObject and InteractionTarget (not the maker's code), written
// from the game's callers and data: an object a character's effectors reach for, with its targets
// (InteractionTarget components under targetsRoot, one per effector), the space its offsets are in,
// and timed events whose messages are sent to a recipient (the object's own GameObject when none
// is named) while an InteractionSystem plays the interaction.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class InteractionObject : MonoBehaviour
    {
        [Serializable]
        public class Message
        {
            public string function;
            public GameObject recipient;

            // Sends the message to the recipient's behaviours (with the interaction object as its
            // value, which a receiver without parameters ignores).
            public void Send(InteractionObject sender)
            {
                GameObject target = recipient != null ? recipient : sender.gameObject;
                if (string.IsNullOrEmpty(function))
                {
                    return;
                }
                target.SendMessage(function, sender);
            }
        }

        [Serializable]
        public class InteractionEvent
        {
            public float time;
            public Message[] messages = new Message[0];
        }

        public Transform targetsRoot;
        public Transform positionOffsetSpace;
        public InteractionEvent[] events = new InteractionEvent[0];

        // The time of the last event: an interaction with this object is over once it has passed.
        public float length
        {
            get
            {
                float last = 0f;
                foreach (InteractionEvent e in events)
                {
                    last = Mathf.Max(last, e.time);
                }
                return last;
            }
        }

        public InteractionTarget[] GetTargets()
        {
            return targetsRoot.GetComponentsInChildren<InteractionTarget>();
        }

        public InteractionTarget GetTarget(FullBodyBipedEffector effectorType)
        {
            foreach (InteractionTarget target in GetTargets())
            {
                if (target.effectorType == effectorType)
                {
                    return target;
                }
            }
            return null;
        }
    }

    public class InteractionTarget : MonoBehaviour
    {
        public FullBodyBipedEffector effectorType;
    }
}
