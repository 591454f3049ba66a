using System;
using System.Linq;
using UnityEngine;

public class CoreData : MonoBehaviour
{
    const string CURRENT_SONG = "current_song";
    const string UNLOCKED = "unlocked_";

    public static CoreData instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The song last played, else the first of the player's songs or of the remote ones, else an
    /// empty song.
    /// </summary>
    public Item GetCurrentSong()
    {
        Item song;
        string path = PlayerPrefs.GetString(CURRENT_SONG);
        if (RemoteFilesData.instance.localSongList.TryGetValue(path, out song) || RemoteFilesData.instance.songList.TryGetValue(path, out song))
            return song;
        return RemoteFilesData.instance.localSongList.Values.Concat(RemoteFilesData.instance.songList.Values).FirstOrDefault() ?? new Item();
    }

    public void SetCurrentSong(Item song)
    {
        PlayerPrefs.SetString(CURRENT_SONG, song.path);
    }

    /// <summary>
    /// OPEN once the song is unlocked on this device, else the type named (OPEN when none is).
    /// </summary>
    public static SONGTYPE GetSongType(string path, string type)
    {
        SONGTYPE songType;
        if (PlayerPrefs.GetInt(UNLOCKED + path) == 1 || !Enum.TryParse(type, out songType))
            return SONGTYPE.OPEN;
        return songType;
    }

    public static void UnlockSong(string path)
    {
        PlayerPrefs.SetInt(UNLOCKED + path, 1);
    }
}
