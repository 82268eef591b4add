/*
 * One language name and its font, editable in the inspector as an entry of FontMap's list.
 */
using UnityEngine;

 [System.Serializable]
public class LangFontPair
{
    public string lang;
    public Font font;
 }
