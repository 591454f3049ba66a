/*
 * Checks in-game UI and effects through commands and waits. Settings save the sensitivity and the
 * tempo. A pause counts down while game time is stopped. Stars sit under a tile, wave bars rise
 * after a hit, a line break plays once per showing, and an object follows its parent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayFieldTests
{
    static GameObject Ball => UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;

    [Fact]
    public void SettingsShowAndSaveTheSensitivityAndTheAdminTempo()
    {
        Play.Start(("localSongList.json", "{'a':{'path':'a','name':'A'}}"));
        Play.Run("open GameSettings", "set GameSettings slider 0.7");
        Assert.False(Ball.activeSelf || GameSettings.instance.bpm.gameObject.activeSelf);
        Play.Run("tap GameSettings Close", "wait 0.5");
        Assert.True(Ball.activeSelf);
        Play.Run("set Configuration isContentTool true", "open GameSettings");
        // The slider keeps 0.7 after closing, and the tempo field, now shown for the content tool,
        // reads 120.
        Assert.Equal((0.7f, "120"), (GameSettings.instance.slider.value, GameSettings.instance.bpm.text));
        Play.Run("set GameSettings bpm 90", "tap GameSettings bpm_change", "open GameSettings");
        Assert.Equal((90f, "90"), (Spawner.s.bpm, GameSettings.instance.bpm.text));
        // The current song key a is stored in player prefs.
        Assert.Equal("a", PlayerPrefs.GetString("current_song"));
    }

    [Fact]
    public void PauseFadesInCountsDownOnRealTimeAndResumesTheAudio()
    {
        Play.Start();
        var pause = Scene.objects["PauseUI"].GetComponent<PauseUI>();
        Play.Run("set GameController pauseTime 12.5", "open PauseUI");
        // Opening the pause stops game time, yet the waits below still advance the countdown, so
        // it runs on real time.
        Assert.Equal(0, Time.timeScale);
        Play.Run("wait 0.5", "tap PauseUI CountDown", "tap PauseUI CountDown", "wait 1");
        Assert.Equal((1f, "1"), (pause.overlay.canvasRenderer.GetAlpha(), pause.countDownText.text));
        Play.Run("wait 1");
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        var audio = SuperpoweredSDK.instance;
        // Resuming after the countdown starts the audio at the stored pause time of 12.5 with a
        // one-second fade-in.
        Assert.Equal((12.5f, 1f, 1f, true), (audio.position, audio.volume, audio.fadeInTime, audio.isPlaying));

        Play.Run("open PauseUI", "tap PauseUI Resume");
        Assert.False(pause.gameObject.activeSelf);
        // The Resume button hides the pause at once and fades the audio in over 0.5 s.
        Assert.Equal(0.5f, audio.fadeInTime);
    }

    [Fact]
    public void StarsSitUnderTheirParentAndBurstWhenEaten()
    {
        Play.Start();
        var stars = GameItems.instance.starManager;
        Play.Run("tap StarManager SetStars 2 Tile");
        Assert.Equal("Tile", stars.transform.parent.gameObject.name);
        // Two stars fill the outer slots of three, the first one unit to the left.
        Assert.Equal(new[] { true, false, true }, stars.stars.Select(s => s.activeSelf));
        Assert.Equal(Vector3.left, stars.stars[0].transform.localPosition);
        Play.Run("tap StarManager SetStars 3 Tile", "tap StarManager Eat");
        Assert.False(stars.IsActive());
        Assert.All(stars.effects, e => Assert.True(e.isPlaying));
        // Eating three stars plays every burst, the third at 1.8 units to the right, and leaves
        // the stars count at 3.
        Assert.Equal(Vector3.right * 1.8f, stars.effects[2].transform.localPosition);
        Assert.Equal(3, GameController.controller.stars);
    }

    [Fact]
    public void AHitRaisesThreeFreeBarsAfterTheJumpAndFreesThemAfterASecond()
    {
        Play.Start();
        var wave = WaveEffect.instance;
        Play.Run("tap WaveEffect Hit", "wait 0.4");
        // 0.4 s after a hit, no bar has risen yet.
        Assert.All(wave.waveImages, b => Assert.Equal(0, b.fillAmount));
        Play.Run("wait 0.5");
        Assert.Equal(3, wave.waveImages.Count(b => b.fillAmount >= 0.35f && b.fillAmount <= 0.7f));
        Play.Run("wait 0.6");
        // By 1.5 s the bars are freed again, six ids in all.
        Assert.Equal(6, wave.inActiveIds.Count);

        // Leaving only two free ids limits the next hit to two bars.
        wave.inActiveIds.RemoveRange(0, 4);
        Play.Run("tap WaveEffect Hit", "wait 0.9");
        Assert.Equal(2, wave.waveImages.Count(b => b.fillAmount > 0));
    }

    [Fact]
    public void ALineBreakPlaysMovesBackAndHidesOnceUntilShownAgain()
    {
        Play.Start();
        var line = Scene.objects["LineBreak"];
        Assert.Equal("Front", line.GetComponent<Renderer>().sortingLayerName);
        Assert.Contains("Sound CheckPoint", Play.Run("touch LineBreak"));
        Assert.True(line.transform.position.z < 0);
        // A second touch prints nothing, and after 0.5 s the line is hidden with its z back at 0.
        Assert.Empty(Play.Run("touch LineBreak", "wait 0.5"));
        Assert.False(line.activeSelf);
        Assert.Equal(0, line.transform.localPosition.z);
        Assert.Contains("Sound CheckPoint", Play.Run("open LineBreak", "tap LineBreak StartHide"));
    }

    [Fact]
    public void AFrontObjectFollowsItsParent()
    {
        Play.Start();
        Play.Run("set Tile localPosition 3,4,5");
        Assert.Equal(new Vector3(3, 4, 5), Scene.objects["FrontObject"].transform.position);
    }
}
