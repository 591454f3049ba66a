using System.IO;
using UnityEngine;

/// <summary>
/// A song. path is its key in the song lists and names its files on the device: the mp3, the MIDI
/// file beside it and the custom notes file.
/// </summary>
public class Item
{
    public string id;
    public string name;
    public string path;
    public string fullPath;
    public string uploadedBy;
    public string type;
    public int diamonds;
    public int likeCount;
    public int shareCount;
    public float bmp = 120;
    public float length;
    public float startTime;

    public string GetID()
    {
        return string.IsNullOrEmpty(id) ? path : id;
    }

    public string GetLocalMp3Path()
    {
        return RemoteFilesData.LocalSongPath(path);
    }

    public string GetCustomMidiRelativePath()
    {
        return path + ".bin";
    }

    public string GetCustomMidiAbsolutePath()
    {
        return Path.Combine(Application.persistentDataPath, GetCustomMidiRelativePath());
    }
}
