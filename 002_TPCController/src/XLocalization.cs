using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised texts from the table Resources/Localization (tab-separated text): a header line, then
/// one line per key, "key, English, Russian, Spanish, Chinese, Turkish, Portuguese" - the order of
/// Languages' map, so langIndex + 1 is the column. An empty or missing cell falls back to English,
/// a missing key returns the key itself. "\n" in a cell is a line break.
/// </summary>
public static class XLocalization
{
    private const string TablePath = "Localization";

    public static string language = "English";
    public static int langIndex = 0;

    private static Dictionary<string, string[]> _table;

    public static string Get(string key)
    {
        if (_table == null)
            Load();

        string[] row;
        if (key == null || _table == null || !_table.TryGetValue(key, out row))
            return key;

        int column = langIndex + 1;
        if (column > 0 && column < row.Length && row[column] != string.Empty)
            return row[column];
        if (row.Length > 1 && row[1] != string.Empty)
            return row[1];
        return key;
    }

    public static Font GetCurrentFont(FontMap fontMap)
    {
        return fontMap.GetFontByID(language);
    }

    /// <summary>
    /// Stays unloaded while the table is missing, so a later call tries again.
    /// </summary>
    private static void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>(TablePath);
        if (asset == null)
            return;

        _table = new Dictionary<string, string[]>();
        string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
        // Line 0 is the header with the language names.
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i] == string.Empty)
                continue;

            string[] row = lines[i].Replace("\\n", "\n").Split('\t');
            _table[row[0]] = row;
        }
    }
}
