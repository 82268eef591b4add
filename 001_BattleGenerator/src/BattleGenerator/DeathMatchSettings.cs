/*
 * Keeps the Deathmatch bet and difficulty in static fields, so they persist while the panel is
 * closed and other scripts can read them, and builds and starts the match from them. UI buttons
 * call AddBet, GrowDifficult, DownDifficult and StartDeathMatch, and each change redraws the
 * possible-winning label. While the panel is enabled it listens to GameData.OnGoldChanged and
 * switches between the betting panel and a rewarded-ad offer whenever gold is below 10. Watching
 * the ad sets gold to 10 and resets the bet. Starting fills six slots with the player plus five
 * random NPCs and passes a BattleSPDeathMatch to StaticBattleGenerator.Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DZ_RPG_Engine;

namespace BattleGenerator
{
	/// <summary>
	/// Настройки ставки и сложности для Deathmatch и его запуск.
	/// </summary>
	public class DeathMatchSettings : MonoBehaviour
	{
		/// <summary>
		/// After OnEnable or AddBet the bet is always between 10 and 100.
		/// </summary>
		private static int _currentBet = 10;
		/// <summary>
		/// Always 1..3, and it also serves as the arena number used to pick opponents and as the
		/// reward scale.
		/// </summary>
		private static int _difficultMultiplier = 1;
		
		/// <summary>
		/// Максимальная ставка.
		/// </summary>
		private const int _maxBet = 100;
		[SerializeField]
		private Text _maximumWinningCounterText;
		[SerializeField]
		private Text _text;
		
		[SerializeField]
		private GameObject _btnFight;
		[SerializeField]
		private GameObject _betPanel;
		[SerializeField]
		private GameObject _betForAdsPanel;
		
		[SerializeField]
		private GameObject _maxBetMessage;
		[SerializeField]
		private GameObject _notEnoughGoldDialog;
		[SerializeField]
		private GameObject _adWatchedDialog;
		
		[SerializeField]
		private GameObject _biggerRewardText;

		public static int CurrentBet
		{
			get { return _currentBet; }
		}
		
		public static int DifficultMultiplier
		{
			get { return _difficultMultiplier; }
		}

		private void OnEnable()
		{
			// The bet is clamped to the gold owned and the 100 cap, then the floor below raises it
			// to 10 even when gold is lower; with 5 gold the clamp gives 5 and the floor gives 10.
			_currentBet = Mathf.Clamp(_currentBet, 0, Mathf.Min(GameData.GetGameData().CurrentGold, _maxBet));

			if (_currentBet < 10)
			{
				_currentBet = 10;
			}
			
			_text.text = _currentBet.ToString();	
			// The possible winning is bet × 5 × difficulty, so a bet of 20 at difficulty 2 shows
			// 200.
			_maximumWinningCounterText.text = (_currentBet * 5 * _difficultMultiplier).ToString();				
			
			CheckEnoughGold();
			// Paired with the unsubscribe in OnDisable, so a hidden panel does not react to gold
			// changes.
			GameData.OnGoldChanged += OnGoldChanged;
		}
		
		private void OnDisable()
		{
			GameData.OnGoldChanged  -= OnGoldChanged;
            // Clears the shortfall set by CheckEnoughGold and any pending rewarded-video callback
            // when the panel closes.
            InAppsManager.difficitGold = 0;
            AdsEventAdapter.ClearEvent();
        }
        
		private void OnGoldChanged(int gold)
		{
			CheckEnoughGold();
		}
		
		public void AddBet(int count)
		{
			_currentBet = _currentBet + count;
			// From a bet of 10, adding 50 gives 60, which becomes 40 with 40 gold or stays 60 with
			// 300 gold; adding 100 stops at the 100 cap.
			_currentBet = Mathf.Clamp(_currentBet, 0, Mathf.Min(GameData.GetGameData().CurrentGold, _maxBet));

			if (_currentBet < 10)
			{
				_currentBet = 10;
			}

			_text.text = _currentBet.ToString();	
			_maximumWinningCounterText.text = (_currentBet * 5 * _difficultMultiplier).ToString();				
		}       

		public void GrowDifficult()
		{
		    // Cycles 1→2→3→1.
		    _difficultMultiplier++;
            if (_difficultMultiplier > 3)
            {
                _difficultMultiplier = 1;
            }
			
			_maximumWinningCounterText.text = (_currentBet * 5 * _difficultMultiplier).ToString();
		}
		
		public void DownDifficult()
		{
		   // Cycles 3→2→1→3.
		   _difficultMultiplier--;
            if (_difficultMultiplier < 1)
            {
                _difficultMultiplier = 3;
            }
			
			_maximumWinningCounterText.text = (_currentBet * 5 * _difficultMultiplier).ToString();
		}
		
		private void OnAddComplited()
		{
			MediatorUnityAnalytics.SendEvent("RV_noMoneyDM", AnalyticEventOnBtnUp.dictionryForAnalityc);
			// Gold is set to 10, not increased by 10, which is exactly the minimum needed to
			// fight. It is saved at once.
			GameData.GetGameData().CurrentGold = 10;
			GameData.GetGameData().Save();
			
			// Resetting to 0 before AddBet(10) makes the clamp and the floor yield a bet of
			// exactly 10.
			_currentBet = 0;
			AddBet(10);
			
			CheckEnoughGold();
			_notEnoughGoldDialog.SetActive(false);
			_adWatchedDialog.SetActive(true);
		}
		
		public void ShowAd()
		{
			if (!AdsManager.IsInternetConection())
			{
				MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description"));
				return;
			}

			// Either failed check shows a localized dialog and returns before any video is
			// requested, so OnAddComplited runs only through ShowRewardedVideo.
			if (!AdsManager.IsReadyRewardedVideoStatic(PrilaVo.AdvertisingManager.UnityPlacementIDs.noMoneyDM))
			{
				MessagesManager.ShowDialog(XLocalization.Get("in-apps-ad-not-found"), XLocalization.Get("in-apps-ad-not-found-description"));
				return;
			}

			AdsEventAdapter.ShowRewardedVideo(OnAddComplited, PrilaVo.AdvertisingManager.UnityPlacementIDs.noMoneyDM);			
		}
		
		public void ShowMaxBet()
		{
			_maxBetMessage.SetActive(true);
			// Invoke finds the method by name, so renaming HideMaxBet stops the message from
			// hiding after 3 seconds.
			Invoke("HideMaxBet", 3);
		}
		
		private void HideMaxBet()
		{
			_maxBetMessage.SetActive(false);
		}
		
		public void CloseDialog()
		{
			_notEnoughGoldDialog.SetActive(false);
			_adWatchedDialog.SetActive(false);
		}
		
		public void StartDeathMatch()
		{
			if (GameData.GetGameData().CurrentGold < 10)
			{
				_notEnoughGoldDialog.SetActive(true);
				return;
			}

			HumanCharacter[] characters = new HumanCharacter[6];
			// Slot 0 always holds the player's main character, and slots 1 to 5 hold opponents.
			characters[0] = GameData.GetGameData().MainCharacter;

			int currentBattleId = TournamentAdapterStatic.GetCurrentBattleIndex();

			currentBattleId = currentBattleId + (_difficultMultiplier * 3 - 6);
						
			currentBattleId = Mathf.Clamp(currentBattleId, 0, TournamentAsset.Instance.AllBattles.Length - 3);
			
			System.Collections.Generic.List<int> lstIndexes = new System.Collections.Generic.List<int>();
			
			// Gathers the character indexes of every battle whose ArenaNum equals the difficulty.
			// The pool must not be empty, because indexing it below would throw.
			foreach (var battle in TournamentAsset.Instance.AllBattles)
			{
				if (battle.ArenaNum == _difficultMultiplier)
				{
					lstIndexes.AddRange(battle.AllCharacters);
				}
			}
	
			for (int i = 1; i < characters.Length; i++)
			{
				// Picks with replacement, so the same NPC can appear more than once.
				characters[i] = RPGObjectsAsset.Instance.Npcs[lstIndexes[UnityEngine.Random.Range(0, lstIndexes.Count)]].GetHuman(2);
			}

			// The first handler argument is the bet clamped to 10..10000 times the difficulty, so
			// a bet of 40 at difficulty 3 gives 120.
			BattleSPDeathMatch battleToStart = new BattleSPDeathMatch(_difficultMultiplier, new BattleResultHandler(Mathf.Clamp(_currentBet, 10, 10000) * _difficultMultiplier, 0, _difficultMultiplier, 0, false) , characters);
			StaticBattleGenerator.Start(battleToStart);
		}

		private void CheckEnoughGold()
		{
			bool hasEnoughGold = GameData.GetGameData().CurrentGold >= 10;
			
			// Показ кнопки или поля предложения посмотреть рекламу при нехватке золота.
			_btnFight.GetComponent<Image>().color = new Color(1, 1, 1, hasEnoughGold ? 1 : 0.5f);
			// Copies the label colour so only its alpha changes and its RGB is kept.
			Color textColor = _btnFight.GetComponentInChildren<Text>().color;
			textColor.a = hasEnoughGold ? 1 : 0.5f;
			_btnFight.GetComponentInChildren<Text>().color = textColor;

			_betPanel.SetActive(hasEnoughGold);
			_betForAdsPanel.SetActive(!hasEnoughGold);
			_biggerRewardText.SetActive(hasEnoughGold);            

            if (hasEnoughGold)
            {
                InAppsManager.difficitGold = 0;
            }
            else
            {
                // 10 is the shortfall exposed to InAppsManager while gold is below the minimum.
                InAppsManager.difficitGold = 10;
            }
        }
	}
}
