using System.Linq;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows a rewarded video and gives the reward once it is watched. Without an id, the song to
    /// unlock is the one of that name in the remote song list.
    /// </summary>
    public void ShowRewardAds(VIDEOREWARD reward, string songName = null, string songId = null)
    {
        RewardedVideo.Show(watched =>
        {
            if (!watched)
                return;
            if (reward == VIDEOREWARD.X2DIAMOND)
            {
                X2Diamond.instance.X2DiamondFinish();
            }
            else
            {
                if (songId == null)
                    songId = RemoteFilesData.instance.songList.Values.First(song => song.name == songName).path;
                CoreData.UnlockSong(songId);
                if (SongList.instance != null)
                    SongList.instance.BuidList();
            }
        });
    }
}
