using UnityEngine;

public class AppInfo : ScriptableObject
{
	public enum LANGUAGE
	{
		None,
		English,
		Russian,
		Spanish,
		Chinese
	}
	private const string AppInfoSettingPath = "Resources";

	// название ассета с настройками. 
	private const string AppInfoSettingsAssetName = "AppInfo";

	// расширение файла ассета с настройками.
	private const string AppInfoSettingsAssetExtension = ".asset";

	// язык по умолчанию
	public LANGUAGE DefaultLanguage;

	// пользователь купил pro версию
	public bool proVersion = false;

	public string FacebookPublicUrl = "https://www.facebook.com/demostudio";

	// android AppUrl
	public string AndroidAppUrl = string.Empty;

	// android AccountUrl
	public string AndroidAccountUrl = string.Empty;

	public string[] sharingKeywords;

	// ios AppUrl
	public string IOSAppUrl = string.Empty;

	// ios AccountUrl
	public string IOSAccountUrl = string.Empty;

	public string[] notifications;

	// Mac app.
	public string MacOSAccountUrl = string.Empty;

	public string MacOSAppUrl = string.Empty;


	public string AccountUrl { get { return AndroidAccountUrl; } }
	public string AppUrl { get { return AndroidAppUrl; } }

	// имя текущего игрока 
	public string PlayerName
	{
		get
		{
			return PlayerPrefs.GetString("AppPlayerName", "New Player");
		}
		set
		{
			PlayerPrefs.SetString("AppPlayerName", value);
		}
	}

	public int Rating
	{
		get
		{
			return PlayerPrefs.GetInt("AppRating", 0);
		}
		set
		{
			PlayerPrefs.SetInt("AppRating", value);
		}
	}

	// музыка
	public float MusicVolume
	{
		get
		{
			return PlayerPrefs.GetFloat("AppMusicVolume", 1.0f);
		}
		set
		{
			PlayerPrefs.SetFloat("AppMusicVolume", value);
		}
	}

	// звуки
	public float SoundVolume
	{
		get
		{
			return PlayerPrefs.GetFloat("AppSoundVolume", 1.0f);
		}
		set
		{
			PlayerPrefs.SetFloat("AppSoundVolume", value);
		}
	}

	// пауза
	private bool pause;

	public bool Pause
	{
		get
		{
			return pause;
		}
		set
		{
			Time.timeScale = value ? 0 : 1;
			pause = value;
		}
	}

	// инстанс настроек.
	private static AppInfo instance;


	// экземпляр настроек AppInfo, который можно получить из любой точки приложения.
	public static AppInfo Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load<AppInfo>(AppInfoSettingsAssetName);
				if (instance == null)
				{
					instance = ScriptableObject.CreateInstance<AppInfo>();
				}
			}

			return instance;
		}
	}
}
