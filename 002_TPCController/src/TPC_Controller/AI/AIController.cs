/*
 * Runs one job at a time for a character. Assigning ActiveJob breaks any current job, subscribes
 * to the new job's completion callback and starts it. Each physics step passes the fixed timestep
 * to the active job's Update. A job reports its end through OnJobComplite, which unsubscribes it
 * and empties the slot.
 */
using UnityEngine;

namespace TPC_Controller.AI
{
	public class AIController : MonoBehaviour
	{
		private AbstractAIJob _activeJob = null;
		private DZInteractiveObject.Human _human = null;

		public AIController()
		{

		}

		public AbstractAIJob ActiveJob
		{
			get
			{
				return _activeJob;
			}
			set
			{
				// Break fires the old job's callback with false, so OnJobCompleted unsubscribes it
				// and nulls _activeJob before the new value is stored.
				if (_activeJob != null)
				{
					_activeJob.Break();
				}

				_activeJob = value;

				if (_activeJob == null)
					return;

				_activeJob.OnJobComplite += OnJobCompleted;

				_activeJob.Start(this);
			}
		}

		private void OnJobCompleted(bool result)
		{
			_activeJob.OnJobComplite -= OnJobCompleted;
			_activeJob = null;
		}

		public DZInteractiveObject.Human Human
		{
			get
			{
				return _human;
			}
		}

		void Awake()
		{

		}

		private void FixedUpdate()
		{
			if(_human == null)
			{
				// The Human is looked up on the physics step, and again on each step while the
				// lookup gives null or an object that is not a Human.
				_human = DZInteractiveObject.InteractiveObject.Get(transform) as DZInteractiveObject.Human;
			}

			if(_activeJob != null)
			{
				_activeJob.Update(Time.fixedDeltaTime);
			}
		}

	}

	public abstract class AbstractAIJob
	{
		public System.Action<bool> OnJobComplite;
		protected AIController _aiController;

		public AbstractAIJob()
		{

		}

		public virtual void Start(AIController aiController)
		{
			_aiController = aiController;
		}

		public virtual void Break()
		{
			if (OnJobComplite != null)
				OnJobComplite(false);
		}

		public virtual void Complite(bool result)
		{
			if (OnJobComplite != null)
				OnJobComplite(result);
		}

		public virtual void Update(float deltaTime)
		{

		}
	}
}
