/*
 * Picks the game language once and stores its name and list index in XLocalization. It uses the
 * configured default if that is in the supported list, else the device language if supported, else
 * English. Later calls to Init return at once.
 */
using UnityEngine;
using System.Collections.Generic;
using PrilaVo;

public class Languages{
	/// <summary>
	/// List order gives the index written to XLocalization.langIndex: English 0 through Portuguese
	/// 5.
	/// </summary>
	static List<string> langMap = new List<string>() { "English", "Russian", "Spanish", "Chinese", "Turkish", "Portuguese" };

	static bool _wasInit = false;
	public static void Init()
	{   
		if (!_wasInit)
		{
			_wasInit = true;
			string lang = "English";
			
			// A default of None gives the name "None", which is not in langMap, so the device
			// language is tried next.
			if (CheckLanguage(PrilaVo.AppInfo.Instance.DefaultLanguage.ToString()))
			{
				lang = PrilaVo.AppInfo.Instance.DefaultLanguage.ToString();
			}
			else
			{
				string sysLang;
				switch (Application.systemLanguage)
				{
					// All Chinese variants become "Chinese" so they can match the list entry.
					case SystemLanguage.ChineseSimplified:
					case SystemLanguage.ChineseTraditional:
					case SystemLanguage.Chinese:
						sysLang = SystemLanguage.Chinese.ToString();
						break;
						
						
					default:
						sysLang=Application.systemLanguage.ToString();
						break;
				}
				if (CheckLanguage(sysLang))
				{
					lang = sysLang;
				}
			
			}
			Debug.Log("[Languages] SYSTEM LANGUAGE: " + Application.systemLanguage.ToString());
			
			// lang is either English or a name that passed CheckLanguage, so IndexOf never returns
			// -1 here.
			XLocalization.langIndex = langMap.IndexOf(lang);
			XLocalization.language = lang;
			Debug.Log("[Languages] Language set to: " + XLocalization.language);
		}
	}
	
	
	
	static bool CheckLanguage(string lang)
	{
		string res = langMap.Find(x => x == lang);
		return res != null;
	}
}
