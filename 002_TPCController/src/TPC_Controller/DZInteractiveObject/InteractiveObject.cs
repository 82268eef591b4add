/*
 * Wraps a Unity Transform as an interactive object and keeps a static lookup from transform to
 * object. Construction registers the object with Initializer and the lookup, and Destroy reverses
 * both. Each object holds its active interactions and raises events as they are added or removed.
 * On Update it runs a fall check, then ticks only the interactions it is master of. For a
 * non-kinematic rigidbody over a NavMesh, the fall check runs once a second and puts the object
 * back when it has sunk more than a unit below the NavMesh.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;

namespace TPC_Controller.DZInteractiveObject
{
    public abstract class InteractiveObject
    {
		public static Action<InteractiveObject> OnInteractiveObjectCreated;
        public static Action<InteractiveObject> OnInteractiveObjectDestroyed;

        /// <summary>
        /// Dictionary.Add throws if a second object is built on a transform that is already
        /// registered.
        /// </summary>
        private static Dictionary<Transform, InteractiveObject> _allIntrObjs = new Dictionary<Transform, InteractiveObject>();



        private Transform _transform;
        private Rigidbody _rigidbody;
        private List<Interaction> _activeInteractions = new List<Interaction>();

        public Action<Interaction> OnAddActiveInteraction;
        public Action<Interaction> OnRemoveActiveInteraction;



        //защита от проваливания
        private const float _checkInterval = 1f;
        private float _nextCheckingTime;
        enum NavMeshInit
        {needInit, complited, failed}
        private NavMeshInit _stateNavMeshInit;
        private Vector3 _prevPosition = Vector3.zero;




        
        public InteractiveObject(Transform transform)
        {
            _transform = transform;
            // A null transform gives an object that is neither registered nor announced; Destroy
            // then returns early.
            if (_transform == null)
            {
                return;
            }

            //ищем ригидбади в объекте над которым работает этот класс
            //если он нашелся, значит объект подвержен физике
            _rigidbody = _transform.GetComponent<Rigidbody>();



            Initializer.Init();
			if (OnInteractiveObjectCreated != null)
			{
				OnInteractiveObjectCreated(this);
			}

            _allIntrObjs.Add(_transform, this);
        }



        public static InteractiveObject Get(Transform t)
        {
            InteractiveObject intrObj;

            if (_allIntrObjs.TryGetValue(t, out intrObj))
            {
                return intrObj;
            }

            return null;
        }

        public static InteractiveObject[] GetAll()
        {
            InteractiveObject[] all = new InteractiveObject[_allIntrObjs.Values.Count];
            _allIntrObjs.Values.CopyTo(all, 0);

            return all;
        }


        public Transform ObjTransform
        {
            get{return _transform;}
        }


		public virtual Vector3 GetVisiblePos()
		{
			return _transform.position;
		}

		public virtual float GetVisibleRadius()
		{
			return 0.5f;
		}


		/// <summary>
		/// Returns a copy, so callers may Start or Break interactions while looping over it.
		/// </summary>
		public Interaction[] ActiveInteractions
		{
			get {return _activeInteractions.ToArray();}
		}
        public virtual void AddActiveInteraction(Interaction interaction)
        {
            _activeInteractions.Add(interaction);

			if (OnAddActiveInteraction != null)
			{
				OnAddActiveInteraction(interaction);
			}
        }
        public virtual void RemoveActiveInteraction(Interaction interaction)
        {
            _activeInteractions.Remove(interaction);

            if (OnRemoveActiveInteraction != null)
            {
            	OnRemoveActiveInteraction(interaction);
            }
        }



        public virtual List<Interaction> GetPosibleInteractions(InteractiveObject interactiveObject)
        { 
            return new List<Interaction>();
        }



        public virtual void Update(float deltaTime)
        {  
            ProtectFallingAndJam(deltaTime);
                       
            // Interactions are listed on both objects but are ticked only from the master's side.
            for (int i = 0; i < _activeInteractions.Count; i++)
            {
                if (_activeInteractions[i].MasterObject == this)
                {
                    _activeInteractions[i].Update(deltaTime);
                }
            }
        }



        public virtual void Destroy()
        {
            if (_transform == null)
            {
                return;
            }

			if (OnInteractiveObjectDestroyed != null)
			{
				OnInteractiveObjectDestroyed(this);
			}

            _allIntrObjs.Remove(_transform);
        }





        //защита от проваливания
        private void ProtectFallingAndJam(float deltaTime)
        {
            if (_rigidbody == null || _rigidbody.isKinematic)
            {
                return;
            }




            // The first pass samples the NavMesh within 1000 units on area mask 1. If nothing is
            // found, the object is never checked again.
            if (_stateNavMeshInit == NavMeshInit.needInit)
            {
                NavMeshHit hit;
                if (NavMesh.SamplePosition(ObjTransform.position, out hit, 1000, 1))
                {
                    _stateNavMeshInit = NavMeshInit.complited;
                }
                else
                {
                    _stateNavMeshInit = NavMeshInit.failed;
                }
            }

            if (Time.time < _nextCheckingTime || _stateNavMeshInit == NavMeshInit.failed)
            {
                return;
            }


           
            // Checks run once a second. The first one only records the position and adds up to one
            // random second, which spreads out objects that started together.
            _nextCheckingTime = Time.time + _checkInterval;

            if (_prevPosition == Vector3.zero)
            {
                _prevPosition = ObjTransform.position; 
                _nextCheckingTime += UnityEngine.Random.value;
                return;
            }

            ResetPosition();


            _prevPosition = ObjTransform.position; 
        }

        private void ResetPosition()
        {
            NavMeshHit hit;

            if (NavMesh.SamplePosition(ObjTransform.position, out hit, 1000, 1))
            {
                // Example: with the NavMesh point at y 0, an object at y -1.5 is not above -1, so
                // it moves to y 1 and its velocities are zeroed; an object at y -0.5 stays.
                if (ObjTransform.position.y > hit.position.y - 1)
                {
                    return;
                }


                ObjTransform.position = hit.position + Vector3.up;
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
             }                       
        }
    }

}
