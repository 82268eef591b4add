/*
 * Base of the ability tree. On each fixed step a node polls every sub-ability's `Codition`: a
 * positive value activates the child through `OnStart`, and zero or less deactivates it through
 * `OnExit`. Active children then update before the node's own `FixedUpdate`, and `OnAnimatorMove`
 * recurses through active children the same way. Abilities publish and withdraw actions through
 * delegates that the setters push down the whole subtree, so whoever sets them on the root hears
 * every ability's actions. Condition values are only compared with zero here.
 */
using System.Collections.Generic;

namespace TPC_Controller
{
    public class TPCAbstractAbility
    {
        public delegate void TPCActionDelegate(TPCAbstractAction action);
        protected DataTPC _tpcData;

        TPCActionDelegate onActionAddedDelegate;
        TPCActionDelegate onActionRemovedDelegate;
        /// <summary>
        /// The subset of `_subAbilitys` that is currently active, kept in activation order.
        /// </summary>
        List<TPCAbstractAbility> _activeSubAbilitys = new List<TPCAbstractAbility>();
        List<TPCAbstractAbility> _subAbilitys = new List<TPCAbstractAbility>();
        protected List<TPCAbstractAction> _avalibleActions = new List<TPCAbstractAction>();

        public TPCAbstractAbility(DataTPC data)
        {
            _tpcData = data;
        }

        public void AddSubAbility(TPCAbstractAbility ability)
        {
            _subAbilitys.Add(ability);
            // The child inherits the delegates the parent has now; setting them later on the
            // parent pushes them down again through the setters.
            ability.OnActionAddedDelegate = OnActionAddedDelegate;
            ability.OnActionRemovedDelegate = OnActionRemovedDelegate;
        }

        public TPCActionDelegate OnActionAddedDelegate
        {
            get { return onActionAddedDelegate; }
            set { 
                onActionAddedDelegate = value;
                foreach (var a in _subAbilitys)
                {
                    a.OnActionAddedDelegate = onActionAddedDelegate;
                }
            }
        }

        public TPCActionDelegate OnActionRemovedDelegate
        {
            get { return onActionRemovedDelegate; }
            set { onActionRemovedDelegate = value;
            foreach (var a in _subAbilitys)
            {
                a.OnActionRemovedDelegate = onActionRemovedDelegate;
            }
            }
        }

        protected void AddTPCAction(TPCAbstractAction action)
        {
            _avalibleActions.Add(action);
            if (onActionAddedDelegate != null) onActionAddedDelegate(action);
        }

        protected void RemoveTPCAction(TPCAbstractAction action)
        {
            // The delegate fires even when the action was not in the list.
            _avalibleActions.Remove(action);
            if (onActionRemovedDelegate != null) onActionRemovedDelegate(action);
        }

        public virtual int Codition() { return 0; }

        public void OnStart()
        {
            Start();
        }
        protected virtual void Start()
        {

        }

        public void OnExit()
        {
            // Active children are deactivated first, so the subtree exits depth-first before this
            // node withdraws its own actions and runs `Exit`.
            foreach (var a in _activeSubAbilitys)
            {
                a.OnExit();
            }
            _activeSubAbilitys.Clear();
            // `i` stays 0 because each `RemoveTPCAction` shrinks the list; with 3 actions the loop
            // body runs three times.
            for (int i = 0; i < _avalibleActions.Count; )
            {
                RemoveTPCAction(_avalibleActions[i]);
            }
            _avalibleActions.Clear();
            Exit();
        }

        protected virtual void Exit()
        {

        }

        public void OnFixedUpdate(float deltaTime)
        {
            foreach (var a in _subAbilitys)
            {
                // `Codition` is evaluated twice per child per step, so side effects in it run
                // twice. The second call sees the state after `OnStart`.
                if (a.Codition() > 0 && !_activeSubAbilitys.Contains(a))
                {
                    a.OnStart();
                    _activeSubAbilitys.Add(a);
                }
                if(a.Codition() <= 0 && _activeSubAbilitys.Contains(a))
                {
                    a.OnExit();
                    _activeSubAbilitys.Remove(a);
                }
            }
            // Children update before the parent's own `FixedUpdate`, in activation order.
            foreach (var a in _activeSubAbilitys)
            {
                a.OnFixedUpdate(deltaTime);
            }
            FixedUpdate(deltaTime);
        }

        public void OnAnimatorMove(float deltaTime)
        {
            foreach (var a in _activeSubAbilitys)
            {
                a.OnAnimatorMove(deltaTime);
            }
            AnimatorMove(deltaTime);
        }

        protected virtual void FixedUpdate(float deltaTime)
        {
        }

        protected virtual void AnimatorMove(float deltaTime)
        {

        }

       

    }

   



}
