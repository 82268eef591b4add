/*
 * Base for a relation between a master object and an optional submessive object. Start registers
 * the interaction on both, subscribes to their add and remove events, then calls VirtualStart.
 * Break undoes the registration and subscriptions, then calls VirtualBreak. Subclasses set up in
 * VirtualStart, clean up in VirtualBreak, and get ticks through Update from the master's loop.
 */
using UnityEngine;


namespace TPC_Controller.DZInteractiveObject
{
    public abstract class Interaction
    {
        private InteractiveObject _masterObject;
        private InteractiveObject _submessiveObject;

        public Interaction(InteractiveObject masterObject, InteractiveObject submessiveObject)
        {
            _masterObject       = masterObject;
            _submessiveObject   = submessiveObject;
        }


        public InteractiveObject MasterObject
        {
            get{return _masterObject;}
        }
        public InteractiveObject SubmessiveObject
        {
            get{return _submessiveObject;}
        }



        public void Start()
        {
            // The add event fires before this interaction subscribes, so its own hooks never see
            // its own addition.
            _masterObject.AddActiveInteraction(this);
            _masterObject.OnAddActiveInteraction += OnAddInteractionOnMaster;
            _masterObject.OnRemoveActiveInteraction += OnRemoveInteractionOnMaster;

            if (_submessiveObject != null)
            {
                _submessiveObject.AddActiveInteraction(this);
                _submessiveObject.OnAddActiveInteraction     += OnAddInteractionOnSubmessive;
                _submessiveObject.OnRemoveActiveInteraction  += OnRemoveInteractionOnSubmessive;               
            }

            // VirtualStart runs after registration, so a subclass scanning ActiveInteractions
            // there finds itself in the list.
            VirtualStart();
        }
        protected virtual void VirtualStart() { }
        protected virtual void VirtualComplete() { }

        public void Break()
        {
			_masterObject.RemoveActiveInteraction(this);
			_masterObject.OnAddActiveInteraction -= OnAddInteractionOnMaster;
            _masterObject.OnRemoveActiveInteraction -= OnRemoveInteractionOnMaster;

            if (_submessiveObject != null)
            {
                _submessiveObject.RemoveActiveInteraction(this);
                _submessiveObject.OnAddActiveInteraction     -= OnAddInteractionOnSubmessive;
                _submessiveObject.OnRemoveActiveInteraction  -= OnRemoveInteractionOnSubmessive;
            }


            // VirtualBreak runs after removal, so scans made there no longer see this interaction.
            VirtualBreak();
        }
        protected virtual void VirtualBreak() { }



        public virtual void Update(float deltaTime){}

        protected virtual void OnAddInteractionOnMaster(Interaction intr){}
        protected virtual void OnRemoveInteractionOnMaster(Interaction intr){}

        protected virtual void OnAddInteractionOnSubmessive(Interaction intr){}
        protected virtual void OnRemoveInteractionOnSubmessive(Interaction intr){}
    }
}
