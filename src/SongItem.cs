using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of a song list.
/// </summary>
public class SongItem : MonoBehaviour
{
    public static string currentPlayId;
    public Text songName;
    [HideInInspector] public SONGTYPE type;
    [HideInInspector] public Item song;

    /// <summary>
    /// Shows the song's name, and hands the song to the row's SocialButtons when it has one.
    /// </summary>
    public void SetSong(SONGTYPE type, Item song)
    {
        this.type = type;
        this.song = song;
        songName.text = song.name;
        SocialButtons socialButtons = GetComponent<SocialButtons>();
        if (socialButtons != null)
            socialButtons.SetValue(song);
    }
}
