using UnityEngine;

namespace BattleGenerator.Tutorial
{
	/// <summary>
	/// Родительский класс шага обучения.
	/// </summary>
	public class TutorialStep : MonoBehaviour
	{
		[SerializeField]
		private TutorialStep _nextStep;	

		[SerializeField]
		private TutorialStep _skipToStep;

		private void Start()
		{
			OnStepStart();
		}

		private void Update()
		{
			OnStepUpdate(Time.deltaTime);
		}

		/// <summary>
		/// Начало шага обучениия.
		/// </summary>
		protected virtual void OnStepStart() {}
		/// <summary>
		/// Каждый следующий кадр шага обучения.
		/// </summary>
		protected virtual void OnStepUpdate(float deltaTime) {}
		/// <summary>
		/// Завершение шага обучения.
		/// </summary>
		protected virtual void OnStepFinished() {}

		/// <summary>
		/// Сигнал для перехода на следующий шаг обучения.
		/// </summary>
		protected void StepCompleted()
		{
			OnStepFinished();

			gameObject.SetActive(false);

			if (_nextStep != null)
			{
				_nextStep.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Пропуск обучения к следующему шагу (для более опытных игроков).
		/// </summary>
		public void SkipStep()
		{
			OnStepFinished();

			if (_skipToStep != null)
			{
				gameObject.SetActive(false);

				_skipToStep.gameObject.SetActive(true);
			}
		}

		protected virtual void OnDestroy()
		{
			
		}
	}
}
