/*
 * Plays a timed cutscene. While this object is enabled, it switches off the enabled cameras, audio
 * listeners, audio sources and canvases that lie outside its own hierarchy, and it switches them
 * back on when it is disabled. Update destroys the object once the duration has passed, which runs
 * OnDisable, restores the components and raises OnCutsceneDisabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DZ_Cutscenes
{
    public class Cutscene : MonoBehaviour
    {
        [SerializeField] private float _duration = 5f;

        public System.Action OnCutsceneDisabled;

        private float _endTime;
        private List<Behaviour> _disabledComponents = new List<Behaviour>();

        private void OnEnable()
        {
            // A fresh list is made on each enable, so OnDisable restores only what this activation
            // turned off.
            _disabledComponents = new List<Behaviour>();
            _endTime = Time.time + _duration;

            foreach (Camera camera in FindObjectsOfType<Camera>())
            {
                AddBehaviourInDisabled(camera);
            }
            foreach (AudioListener audioListener in FindObjectsOfType<AudioListener>())
            {
                AddBehaviourInDisabled(audioListener);
            }
            foreach (AudioSource audioSource in FindObjectsOfType<AudioSource>())
            {
                AddBehaviourInDisabled(audioSource);
            }
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                AddBehaviourInDisabled(canvas);
            }
        }

        /// <summary>
        /// Walks up from the component's parent, and anything below this transform keeps running.
        /// Components that are already disabled are not recorded, so they stay off afterwards.
        /// </summary>
        private void AddBehaviourInDisabled(Behaviour behaviour)
        {
            Transform parent = behaviour.transform.parent;
            while(parent!=null)
            {
                if(parent == transform)
                {
                    return;
                }
                parent = parent.parent;
            }

            if (behaviour.enabled)
            {
                _disabledComponents.Add(behaviour);
                behaviour.enabled = false;
            }
        }

        private void OnDisable()
        {
            foreach (Behaviour beh in _disabledComponents)
            {
                // In Unity, destroyed components compare equal to null and are skipped here.
                if (beh == null)
                    continue;
                beh.enabled = true;
            }
            OnCutsceneDisabled?.Invoke();
        }


        private void Update()
        {
            if (Time.time > _endTime)
                Destroy(gameObject);
        }
    }
}
