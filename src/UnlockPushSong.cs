/*
 * Offers to unlock a song permanently through a reward ad. The song ID is a static that callers
 * set before the popup starts, and it is cleared after an unlock attempt or a cancel, so later
 * clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockPushSong : PopupUI
{
    public static string songid;
    public Text title;
    public static UnlockPushSong instance;

    void Start()
    {
        instance = this;
        title.text = LocalizationManager.instance.GetLocalizedValue("PERRMANENTLY_UNLOCK").Replace("{0}",
            "<color='#00E031'>" + RemoteFilesData.instance.songList[songid].name + "</color>");

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.UNLOCK_PUSH_SONG);
    }

    public void Unlock_Click()
    {
        if (songid != null)
        {
            SoundManager.instance.PlayGameButton();
            // The song ID is passed to the ad call only while a song list exists.
            if (SongList.instance!=null)
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songid].name, songid);
            else
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songid].name);
            AnalyticHelper.FireString("PushNewSong_Unlock");
            songid = null;
        }
    }
    public void Cancel()
    {
        songid = null;
        Close();
    }
}
