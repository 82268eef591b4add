// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (not Unity's code): the link to the
// GameObject, GetComponent* shortcuts, tag, SendMessage; Behaviour.enabled with OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject == null ? null : _gameObject._transform; }
        }

        public override string name
        {
            get { return _gameObject == null ? base.name : _gameObject.name; }
            set
            {
                if (_gameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    _gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                // Only MonoBehaviours react here; for other behaviours such as AudioSource just
                // the flag changes, whereas Unity stops a disabled AudioSource's playback.
                if (this is MonoBehaviour mb && _gameObject != null && !_gameObject.isAsset && !destroyed && _gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        mb.EngineEnable();
                    }
                    else
                    {
                        mb.EngineDisable();
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }
}
