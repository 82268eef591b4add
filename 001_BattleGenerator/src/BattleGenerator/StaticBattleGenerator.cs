/*
 * Holds the current battle in static fields that outlive scene changes. Start stores the
 * parameters, resets the revive-dialog settings and switches to the battle's scene. Finish runs
 * the result handler, clears the parameters and raises OnFinish. The enemy and frag counters are
 * written by other scripts and shown every frame by ShowerCurrentEnemies and ShowerCurrentFrags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGenerator
{
	public class StaticBattleGenerator
	{
		private static int _currentEnemiesCount = 0;
		private static int _currentFragsCount;
		private static BattleStartParams _currentBattleParams;
		private static BattleResult _lastResult;

		public static int CurrentEnemiesCount
		{
			get { return _currentEnemiesCount; }
			set { _currentEnemiesCount = value; }
		}

		public static int CurrentFragsCount
		{
			get { return _currentFragsCount; }
			set { _currentFragsCount = value; }
		}

		public static BattleStartParams CurrentBattleParams
		{
			get
			{
				// With no battle stored, a new BattleTutorial is returned on each call, so callers
				// never receive null.
				if (_currentBattleParams == null)
					return new BattleTutorial();
				return _currentBattleParams;
			}
		}

		public static BattleResult LastResult
		{
			get { return _lastResult; }
		}

		public static void Start(BattleStartParams battleParams)
		{
			GameData.Unload();

			_currentBattleParams = battleParams;
			// The revive cost is half the handler's GoldForWin by integer division, so 45 gives
			// 22. It is 0 when there is no handler.
			ReviveCharacterDialog.GoldCost = battleParams.ResultHandler != null ? battleParams.ResultHandler.GoldForWin / 2 : 0;
			ReviveCharacterDialog.ShowedCount = 0;
			ReviveCharacterDialog.AdAvailible = true;
			SceneSwitcher.SwitchScene((Scene)_currentBattleParams.SceneID);
		}

		public static event Action<BattleResult> OnFinish;

		public static void Finish(BattleResult result)
		{
			_lastResult = result;

			// Handling of game result.
			if (_currentBattleParams != null && _currentBattleParams.ResultHandler != null)
				_currentBattleParams.ResultHandler.Execute(_lastResult);

			// This is cleared before OnFinish fires, so listeners that read CurrentBattleParams
			// get a new BattleTutorial.
			_currentBattleParams = null;

			if (OnFinish != null)
			{
				OnFinish.Invoke(_lastResult);
			}
		}
	}

	/// <summary>
	/// Показывает игроку текущее количество врагов в нынешней битве.
	/// </summary>
	public class ShowerCurrentEnemies : MonoBehaviour
	{
		private Text _text;

		private void Start()
		{
			_text = GetComponent<Text>();
		}

		private void Update()
		{
			_text.text = StaticBattleGenerator.CurrentEnemiesCount.ToString();
		}
	}

	/// <summary>
	/// Показывает игроку, сколько фрагов он уже набрал в нынешней битве.
	/// </summary>
	public class ShowerCurrentFrags : MonoBehaviour
	{
		private Text _text;

		private void Start()
		{
			_text = GetComponent<Text>();
		}

		private void Update()
		{
			_text.text = StaticBattleGenerator.CurrentFragsCount.ToString();
		}
	}
}
