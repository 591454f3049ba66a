/*
 * Covers three reward screens: doubling a run's diamonds, unlocking a remote video song for good,
 * and the new challenge notice. The tests check animated counter text at fixed waits, saved
 * PlayerPrefs, static instances and the log returned by Play.Run, which lists played sounds and
 * analytics events.
 */
using UnityEngine;
using Xunit;

public class RewardTests
{
    /// <summary>
    /// One remote song of type VIDEO, served as songList.json.
    /// </summary>
    const string Remote = "{'r':{'path':'r','name':'Remote One','type':'VIDEO'}}";
    static GameObject Ball => UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;

    [Fact]
    public void DoublingPaysTheTopBarDoublesTheRunAndShowsTheBallBeforeClosing()
    {
        Play.Start();
        // With 30 diamonds the counter reads +16 at 0.5 seconds and reaches +30 by 1.1 seconds.
        Play.Run("set GameController diamond 30", "open X2Diamond", "wait 0.5");
        Assert.False(Ball.activeSelf);
        Assert.Equal("+16", X2Diamond.instance.diamondText.text);
        Play.Run("wait 0.6");
        Assert.Equal("+30", X2Diamond.instance.diamondText.text);
        Assert.Contains("Sound GameButton", Play.Run("tap X2Diamond X2Diamond_Click", "wait 0.2"));
        // After doubling, the run holds 60, while PlayerPrefs and the top bar show 30.
        Assert.Equal((60, 30, "30"), (GameController.controller.diamond, PlayerPrefs.GetInt("diamond"), TopBar.instance.diamondText.text));
        // The unlock ball is shown while the screen is still open, and the screen closes within
        // another 0.1 seconds.
        Assert.True(Ball.activeSelf && X2Diamond.instance != null);
        Play.Run("wait 0.1");
        Assert.True(X2Diamond.instance == null);
    }

    [Fact]
    public void UnlockingAPushSongOpensItForGoodOnce()
    {
        Play.Start(("songList.json", Remote));
        Play.Run("open UnlockPushSong r");
        Assert.Equal("Watch a video to unlock <color='#00E031'>Remote One</color> for good.", UnlockPushSong.instance.title.text);
        Assert.Contains("Sound", Play.Run("tap UnlockPushSong Unlock_Click"));
        // A second tap logs nothing, so the unlock runs only once.
        Assert.Empty(Play.Run("tap UnlockPushSong Unlock_Click"));
        Assert.Equal(new[] { "Remote One OPEN" }, Play.Rows(SongList.instance));
        // Restarting shows that the unlock survives a new session.
        Play.Restart();
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("r", "VIDEO"));

        Play.Start(("songList.json", Remote));
        // Clearing the song list instance checks that unlocking still works when no list is open.
        SongList.instance = null;
        Play.Run("open UnlockPushSong r", "tap UnlockPushSong Unlock_Click");
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("r", "VIDEO"));
        // Cancel clears the stored song id and destroys the screen object.
        Play.Run("open UnlockPushSong r", "tap UnlockPushSong Cancel", "wait 0.5");
        Assert.Null(UnlockPushSong.songid);
        Assert.True(Scene.objects["UnlockPushSong"] == null);
    }

    [Fact]
    public void TheChallengeNoticeNamesTheRemoteValueAndResetsGravity()
    {
        Play.Start(("remoteconfig.json", "{'Unlock_NewChallenge':25}"));
        // Gravity is zeroed first so the test proves that opening the notice restores it to -9.8.
        Physics.gravity = Vector3.zero;
        Assert.Contains("Analytics event: Challenge_Start", Play.Run("open UnlockChallenge"));
        Assert.Contains(" 25 ", UnlockChallenge.instance.desc.text);
        Assert.Equal(new Vector3(0, -9.8f, 0), Physics.gravity);
    }
}
