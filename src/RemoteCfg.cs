using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The remote config: built-in defaults, overridden by the cached remoteconfig.json in
/// persistentDataPath, e.g. {"PublishSong_MaximumUploadPerDay": 3}.
/// </summary>
public class RemoteCfg : MonoBehaviour
{
    public enum Key
    {
        Modify_MidiTime,
        Enable_MidiColorSwitching,
        Enable_CloserTiles,
        PublishSong_MaximumUploadPerDay,
        DMCA_Link,
        Unlock_NewChallenge
    }

    static readonly Dictionary<Key, object> defaults = new Dictionary<Key, object>
    {
        { Key.Modify_MidiTime, 0f },
        { Key.Enable_MidiColorSwitching, true },
        { Key.Enable_CloserTiles, true },
        { Key.PublishSong_MaximumUploadPerDay, 5 },
        { Key.DMCA_Link, "https://example.com/dmca" },
        { Key.Unlock_NewChallenge, 10 }
    };

    public static RemoteCfg instance;

    /// <summary>
    /// Songs whose mp3 is on the device but that neither song list holds any more, by path.
    /// </summary>
    public Dictionary<string, Item> diffList = new Dictionary<string, Item>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Each mp3 in persistentDataPath whose name is in neither song list goes into diffList,
        // with the file name as both path and name.
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.mp3"))
        {
            string path = Path.GetFileNameWithoutExtension(file);
            if (!RemoteFilesData.instance.songList.ContainsKey(path) && !RemoteFilesData.instance.IsLocalSong(path))
                diffList[path] = new Item { path = path, name = path };
        }
    }

    static object Get(Key key)
    {
        // The file is read and parsed on every call; without the file, or without the key, the
        // default is used.
        string data = RemoteFilesData.LoadFile("remoteconfig.json");
        JToken value = data == null ? null : JObject.Parse(data)[key.ToString()];
        // A JSON null gives a null value, which converts to 0, false or an empty string; an array
        // or object value throws InvalidCastException.
        return value == null ? defaults[key] : ((JValue)value).Value;
    }

    public static int GetInt(Key key)
    {
        // A value beyond the int range throws OverflowException; 2.6 rounds to 3.
        return Convert.ToInt32(Get(key));
    }

    public static float GetFloat(Key key)
    {
        return Convert.ToSingle(Get(key));
    }

    public static bool GetBool(Key key)
    {
        return Convert.ToBoolean(Get(key));
    }

    public static string GetString(Key key)
    {
        return Convert.ToString(Get(key));
    }
}
