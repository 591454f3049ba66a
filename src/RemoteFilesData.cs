using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The song lists and the song files on the device. songList holds the songs offered remotely and
/// localSongList the player's own, both keyed by song path and kept as JSON in persistentDataPath.
/// </summary>
public class RemoteFilesData : MonoBehaviour
{
    public const string SONG_LIST_FILE = "songList.json";
    public const string LOCAL_SONG_LIST_FILE = "localSongList.json";

    public static RemoteFilesData instance;
    public Dictionary<string, Item> songList;
    public Dictionary<string, Item> localSongList;

    void Awake()
    {
        instance = this;
        songList = LoadList(SONG_LIST_FILE);
        localSongList = LoadList(LOCAL_SONG_LIST_FILE);
    }

    static Dictionary<string, Item> LoadList(string relativePath)
    {
        string data = LoadFile(relativePath);
        return data == null ? new Dictionary<string, Item>() : JsonConvert.DeserializeObject<Dictionary<string, Item>>(data);
    }

    public static string LocalSongPath(string path)
    {
        return Path.Combine(Application.persistentDataPath, path + ".mp3");
    }

    public static string LoadFile(string relativePath)
    {
        string file = Path.Combine(Application.persistentDataPath, relativePath);
        return File.Exists(file) ? File.ReadAllText(file) : null;
    }

    public static byte[] LoadFileBinary(string absolutePath)
    {
        return File.Exists(absolutePath) ? File.ReadAllBytes(absolutePath) : null;
    }

    /// <summary>
    /// Deletes the song's mp3 and MIDI file, and its custom notes file unless keepNotes is set.
    /// </summary>
    public static void DeleteLocalFile(string path, bool keepNotes)
    {
        File.Delete(LocalSongPath(path));
        File.Delete(Util.SongToMidi(LocalSongPath(path)));
        if (!keepNotes)
            File.Delete(new Item { path = path }.GetCustomMidiAbsolutePath());
    }

    public void SaveFile(string text, string relativePath)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, relativePath), text);
    }

    public void SaveFileLocalSong()
    {
        SaveFile(JsonConvert.SerializeObject(localSongList), LOCAL_SONG_LIST_FILE);
    }

    public void AddSongLocal(Item song)
    {
        localSongList[song.path] = song;
        SaveFileLocalSong();
    }

    public void RemoveSongLocal(string path)
    {
        localSongList.Remove(path);
        SaveFileLocalSong();
        DeleteLocalFile(path, false);
    }

    public bool IsLocalSong(string path)
    {
        return localSongList.ContainsKey(path);
    }
}
