// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, HumanBodyBones and StateMachineBehaviour
// (not Unity's code): the animator keeps its parameters and the state a host gives it; no animation is
// played, so root motion is zero and states change only through SetStateForHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips,
        LeftUpperLeg,
        RightUpperLeg,
        Spine,
        Chest
    }

    public struct AnimatorStateInfo
    {
        private string _name;
        private string _tag;
        private float _normalizedTime;

        // Host-facing: a state called name (a short name or a "Layer.State" path) with a tag.
        public AnimatorStateInfo(string name, string tag, float normalizedTime)
        {
            _name = name;
            _tag = tag;
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        public bool IsName(string name)
        {
            string own = _name ?? "";
            if (name == own)
            {
                return true;
            }
            int dot = own.LastIndexOf('.');
            return dot >= 0 && name == own.Substring(dot + 1);
        }

        public bool IsTag(string tag)
        {
            return tag == (_tag ?? "");
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        // Bones are looked up as children named "mixamorig:" + the rig's name for the bone.
        private static readonly Dictionary<HumanBodyBones, string> MixamoNames = new Dictionary<HumanBodyBones, string>
        {
            { HumanBodyBones.Hips, "Hips" },
            { HumanBodyBones.LeftUpperLeg, "LeftUpLeg" },
            { HumanBodyBones.RightUpperLeg, "RightUpLeg" },
            { HumanBodyBones.Spine, "Spine" },
            { HumanBodyBones.Chest, "Spine1" }
        };

        // Dictionaries are not copied by Instantiate, so a clone starts with no parameters set.
        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        private Dictionary<int, int> _integers = new Dictionary<int, int>();
        private Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private Dictionary<int, AnimatorStateInfo> _layers = new Dictionary<int, AnimatorStateInfo>();
        private Dictionary<int, string> _layerStateNames = new Dictionary<int, string>();
        [System.NonSerialized] private List<KeyValuePair<string, StateMachineBehaviour>> _behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        [SerializeField] private bool m_ApplyRootMotion;

        public bool applyRootMotion
        {
            get { return m_ApplyRootMotion; }
            set { m_ApplyRootMotion = value; }
        }

        // No animation is played, so the root does not move.
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public Quaternion deltaRotation
        {
            get { return Quaternion.identity; }
        }

        // CRC-32 of the name's UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return _floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            _integers[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return _integers.TryGetValue(id, out value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            _bools[StringToHash(name)] = value;
        }

        // Also reads a trigger: true while it is set and not reset.
        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(StringToHash(name), out value) && value;
        }

        // A trigger stays set until ResetTrigger (no transition consumes it here).
        public void SetTrigger(string name)
        {
            _bools[StringToHash(name)] = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return _layers.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo("", "", 0f);
        }

        // Finds the descendant named "mixamorig:" + the bone's rig name; null if there is none.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            string rigName;
            if (!MixamoNames.TryGetValue(humanBoneId, out rigName))
            {
                return null;
            }
            return FindDescendant(transform, "mixamorig:" + rigName);
        }

        private static Transform FindDescendant(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                Transform found = FindDescendant(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Host-facing: attaches a behaviour to the state called stateName (matched as IsName does).
        public void AddBehaviourForHost(string stateName, StateMachineBehaviour behaviour)
        {
            _behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(stateName, behaviour));
        }

        // Host-facing: makes name the current state of the layer. When the name changes, the old
        // state's behaviours get OnStateExit and then the new state's behaviours get OnStateEnter.
        public void SetStateForHost(int layerIndex, string name, float normalizedTime = 0f, string tag = "")
        {
            AnimatorStateInfo old = GetCurrentAnimatorStateInfo(layerIndex);
            string oldName;
            bool changed = !_layerStateNames.TryGetValue(layerIndex, out oldName) || oldName != name;
            AnimatorStateInfo info = new AnimatorStateInfo(name, tag, normalizedTime);
            _layers[layerIndex] = info;
            _layerStateNames[layerIndex] = name;
            if (!changed)
            {
                return;
            }
            var behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>(_behaviours);
            if (oldName != null)
            {
                foreach (var pair in behaviours)
                {
                    if (old.IsName(pair.Key))
                    {
                        pair.Value.OnStateExit(this, old, layerIndex);
                    }
                }
            }
            foreach (var pair in behaviours)
            {
                if (info.IsName(pair.Key))
                {
                    pair.Value.OnStateEnter(this, info, layerIndex);
                }
            }
        }
    }
}
