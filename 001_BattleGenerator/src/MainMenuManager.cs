/*
 * Shows exactly one of four panels (main menu, fight pit, armory, preferences) for the chosen
 * state. On Awake it registers Instance, saves game data and places the player character at the
 * spawn point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
	public enum MainMenuState { inMainMenu, toFightPit, toArmory, toPreferences };

	[SerializeField] Transform _playerSpawnPoint;
	[SerializeField] GameObject _mainMenu;
	[SerializeField] GameObject _fightPit;
	[SerializeField] GameObject _armory;
	[SerializeField] GameObject _preferences;

	public static MainMenuManager Instance;
    
	void Awake()
	{
		Instance = this;

		// Saving comes before CharacterUpdate, so the character is built after the data has been
		// written.
		GameData.GetGameData().Save();
		CharacterUpdate();
	}

	public void CharacterUpdate()
	{
		// Places the character at the spawn point's position and rotation. It can be called again
		// later to rebuild the character.
		StaticCharacterCustomizator.LoadCharOnScene(_playerSpawnPoint.position, _playerSpawnPoint.rotation);
    }

	void Start()
	{
	}

	public void OnMainMenu()
	{
		ChangeMainMenuState (MainMenuState.inMainMenu);
	}

	public void OnFightPit()
	{
		ChangeMainMenuState (MainMenuState.toFightPit);
	}

	public void OnArmory()
	{
		ChangeMainMenuState (MainMenuState.toArmory);
	}

	public void OnPreferences()
	{
		ChangeMainMenuState (MainMenuState.toPreferences);
	}

	void ChangeMainMenuState(MainMenuState state){
		// Each case turns its own panel on and the other three off.
		switch (state) {
		case MainMenuState.inMainMenu:
			_mainMenu.SetActive (true);
			_fightPit.SetActive (false);
			_armory.SetActive (false);
			_preferences.SetActive (false);
			break;
		case MainMenuState.toFightPit:
			_mainMenu.SetActive (false);
			_fightPit.SetActive (true);
			_armory.SetActive (false);
			_preferences.SetActive (false);
			break;
		case MainMenuState.toArmory:
			_mainMenu.SetActive (false);
			_fightPit.SetActive (false);
			_armory.SetActive (true);
			_preferences.SetActive (false);
			break;
		case MainMenuState.toPreferences:
			_mainMenu.SetActive (false);
			_fightPit.SetActive (false);
			_armory.SetActive (false);
			_preferences.SetActive (true);
			break;
		}
	}
}
