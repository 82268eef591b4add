/*
 * Asset that maps language ids to fonts through a serialized list of pairs.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "FontMap",menuName ="Localization/FontMap", order = 1)]
public class FontMap : ScriptableObject
{
    public List<LangFontPair> langfontpairs;
    public Font GetFontByID(string id )
    {
        if (langfontpairs.Count > 0)
        { 
            // Returns the font of the first pair whose lang equals id. An empty list or no match
            // returns null.
            return langfontpairs.Find(x => x.lang == id )?.font;
        }
        else return null;
    }
}
