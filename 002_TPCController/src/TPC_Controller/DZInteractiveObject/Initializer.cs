/*
 * Keeps the global list of live interactive objects and creates the object that ticks them.
 * InteractiveObject's constructor calls Init before raising its created event, so even the first
 * object is recorded. The updater GameObject is made once, when the first object appears.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TPC_Controller.DZInteractiveObject
{
    internal class Initializer
    {
        /// <summary>
        /// Filled and emptied only through the created and destroyed events.
        /// </summary>
        public static List<InteractiveObject> _allObjects = new List<InteractiveObject>();

        private static GameObject _updater  = null;
        private static bool _initCompleted = false;

        public static void Init()
        {
            if (_initCompleted)
            {
                return;
            }
            _initCompleted = true;

            InteractiveObject.OnInteractiveObjectCreated    += OnInteractiveObjectCreated;
            InteractiveObject.OnInteractiveObjectDestroyed  += OnInteractiveObjectDestroy;
        }

        private static void OnInteractiveObjectCreated(InteractiveObject intrObj)
        {
            if (_updater == null)
            {
                _updater = new GameObject("InteractiveObjectUpdater");
                _updater.AddComponent<InteractiveObjectUpdater>();
            }

            _allObjects.Add(intrObj);
        }

        private static void OnInteractiveObjectDestroy(InteractiveObject intrObj)
        {
            _allObjects.Remove(intrObj);
        }
    }
}
