using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The texts of the game, read from the English strings file Strings/en.json beside the program.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    Dictionary<string, string> localizedText;

    void Awake()
    {
        instance = this;
        string file = Path.Combine(AppContext.BaseDirectory, "Strings", "en.json");
        localizedText = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
    }

    /// <summary>
    /// A key the file doesn't hold comes back as itself.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        string value;
        return localizedText.TryGetValue(key, out value) ? value : key;
    }
}
