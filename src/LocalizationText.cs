/*
 * Turns keys into display texts from the Resources JSON asset "Localization", parsed into a
 * dictionary on the first GetText call. JsonUtility fills the private table classes by field name,
 * so those names must match the file's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by "@KEY", read once from the Localization data file. An unknown key is shown as it is.
/// </summary>
public static class LocalizationText
{
    [Serializable]
    private class LocalizationEntry
    {
        public string key;
        public string text;
    }

    [Serializable]
    private class LocalizationTable
    {
        public List<LocalizationEntry> items = new List<LocalizationEntry>();
    }

    private static Dictionary<string, string> texts;

    public static string GetText(string key)
    {
        if (texts == null)
            Load();

        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }

    private static void Load()
    {
        // Created before the asset check, so a missing file leaves an empty table that is never
        // reloaded, and every key then comes back as given.
        texts = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            Debug.LogWarning("Localization file missing");
            return;
        }

        LocalizationTable table = new LocalizationTable();
        JsonUtility.FromJsonOverwrite(asset.text, table);
        for (int i = 0; i < table.items.Count; i++)
        {
            // A repeated key keeps its last text.
            texts[table.items[i].key] = table.items[i].text;
        }
    }
}
