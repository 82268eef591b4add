/*
 * Sets every UI Text that Resources.FindObjectsOfTypeAll returns, inactive ones included, to the
 * current language's font from fontMap. It runs in Start or from the component's context menu.
 * Texts in ignoredTexts, and texts on objects whose name is in the ignored names list, with or
 * without a "(Clone)" suffix, keep their font.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class FontsManager : MonoBehaviour {

    public FontMap fontMap;
    public List<Text> ignoredTexts = new List<Text>();
    public List<string> ignoredGameObjectsWithNames = new List<string>();
    
	void Start () {
		ChangeFont();
	}
	
    [ContextMenu("ChangeFont")]
	public void ChangeFont () 
	{
        var texts = Resources.FindObjectsOfTypeAll<Text>();
        SwitchTexts(ignoredGameObjectsWithNames, texts);
	}
    void SwitchTexts(List<string> ignoredGameObjectsWithNames, Text[] texts)
    {
            foreach (var text in texts)
            {
            if ( !ignoredTexts.Contains(text) && !Containts(ignoredGameObjectsWithNames, text.gameObject))
            {



                // Looks the font up again for each text. When it is missing, each such text logs
                // an error and keeps its font.
                var f = XLocalization.GetCurrentFont(fontMap);
                        if (f != null)
                            text.font = f;
                        else
                            Debug.LogError(string.Format("Font for current language not found. Current language is {0}",  XLocalization.language));

                }
                
            }
        }

    bool Containts(List<string> ignoredGameObjectsWithNames,GameObject gameObjectIgnored)
    {
        foreach (var item in ignoredGameObjectsWithNames)
        {
            // An entry "Title" matches objects named Title or Title(Clone).
            if (item == gameObjectIgnored.name || item== gameObjectIgnored.name+"(Clone)")
                return true;
        }
        return false;
       
    }
    
    
}
