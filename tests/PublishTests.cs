/*
 * Exercises the song publishing screen through the Play script harness: each scenario seeds a
 * local song list and a zero-filled mp3, sets the login environment variables, opens the screen
 * and then drives taps, field edits and waits as text commands. Assertions read the overlay
 * message, files written under the play folder, the file-backed database and storage folder, and a
 * daily PlayerPrefs counter. Open starts a new Play session on every call, so a test that calls it
 * again begins a fresh scenario.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PublishTests
{
    /// <summary>
    /// mp3Bytes sets the size of s.mp3 so the size limit can be reached, and a null user leaves
    /// FB_USER_ID unset so the login tap leaves the player logged out; the terms toggle is switched
    /// on so only the condition under test can fail.
    /// </summary>
    static PublishSong Open(int mp3Bytes = 4000, string user = null)
    {
        Play.Start(("localSongList.json", "{'s':{'path':'s','name':'My Song','length':30}}"), ("s.mp3", new byte[mp3Bytes]));
        Environment.SetEnvironmentVariable("FB_USER_ID", user);
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Alice");
        Play.Run("tap CoreUser FacebookLogin", "open PublishSong s", "set PublishSong toggle true");
        return PublishSong.instance;
    }

    /// <summary>
    /// Status and error text from saving and publishing shows up in the Message child of the help
    /// overlay.
    /// </summary>
    static string Message => PublishSong.instance.helpOverlay.transform.Find("Message").GetComponent<Text>().text;
    static string Storage => Path.Combine(Play.folder, "firebase", "storage");

    [Fact]
    public void OpeningShowsNameAndTempoNotesAndLoginSwapsTheTitleIn()
    {
        var publish = Open();
        Assert.Equal("My Song", publish.inputFieldName.text);
        // The notes field opens prefilled with times 0.5 apart, starting at 0.
        Assert.StartsWith("0 0.5 1 1.5 ", publish.inputFieldNotes.text);
        Assert.True(publish.facebookButton.activeSelf);
        // The id is set only now, so the login started from inside the screen is the one that
        // succeeds, and the short wait lets it finish.
        Environment.SetEnvironmentVariable("FB_USER_ID", "u1");
        Play.Run("tap PublishSong FacebookLogin_Click", "wait 0.02");
        Assert.Equal("Alice", CoreUser.instance.user.name);
        Assert.True(publish.title.activeSelf);
        Assert.False(publish.facebookButton.activeSelf);
    }

    [Fact]
    public void SaveRefusesABadNameOrTooFewNotesElseRenamesAndSaves()
    {
        var publish = Open();
        // A name of only spaces counts as empty.
        Play.Run("set PublishSong inputFieldName \"  \"");
        Assert.Equal("The song name must not be empty.", publish.SaveNotes());
        // Thirty-one characters is one over the limit.
        Play.Run("set PublishSong inputFieldName " + new string('x', 31));
        Assert.Equal("The song name can have at most 30 characters.", publish.SaveNotes());
        // Notes are space separated, and three are below the minimum of ten.
        Play.Run("set PublishSong inputFieldName New Name", "set PublishSong inputFieldNotes 1 2 3");
        Assert.Equal("A song needs at least 10 notes.", publish.SaveNotes());
        Play.Run("set PublishSong inputFieldNotes 1 2 3 4 5 6 7 8 9 10", "tap PublishSong SaveNotes_Click");
        Assert.Equal("Saved.", Message);
        Assert.Contains("\"New Name\"", Play.Read("localSongList.json"));
        // Each saved note is followed by a space, including the last one.
        Assert.Equal("1 2 3 4 5 6 7 8 9 10 ", Play.Read("s.bin"));
        // The confirmation overlay hides itself within two seconds.
        Play.Run("wait 2");
        Assert.False(publish.helpOverlay.activeSelf);
    }

    [Fact]
    public void PublishRefusesEachMissingCondition()
    {
        Open();
        Play.Run("tap PublishSong Publish_Click");
        Assert.Equal("Please log in to publish your song.", Message);
        Open(user: "u1");
        // The counter key is Upload_Count plus today's date as yyyyMMdd; 5 hits the limit and 4
        // passes it.
        string count = "Upload_Count" + DateTime.Now.ToString("yyyyMMdd");
        PlayerPrefs.SetInt(count, 5);
        Play.Run("tap PublishSong Publish_Click");
        Assert.Equal("You have reached today's upload limit.", Message);
        PlayerPrefs.SetInt(count, 4);
        Play.Run("set PublishSong toggle false", "tap PublishSong Publish_Click");
        Assert.Equal("You must agree to the terms of service.", Message);
        // A set command with no value clears the name field.
        Play.Run("set PublishSong toggle true", "set PublishSong inputFieldName", "tap PublishSong Publish_Click");
        Assert.Equal("The song name must not be empty.", Message);
        Open(5000000, "u1");
        Play.Run("tap PublishSong Publish_Click");
        // 5,000,000 bytes is refused, and the missing storage folder shows nothing was uploaded.
        Assert.Equal("The song file must be under 5 MB.", Message);
        Assert.False(Directory.Exists(Storage));
    }

    [Fact]
    public void PublishUploadsBothFilesRecordsTheSongAndCloses()
    {
        Open(user: "u1");
        Play.Run("tap PublishSong Publish_Click", "wait 0.05");
        Assert.Equal("Your song is published!", Message);
        // After one publish the owner list holds exactly one id, which names both stored files and
        // the database record.
        string id = CoreUser.instance.user.ownerList.Single();
        Assert.Equal(new[] { id + ".bin", id + ".mp3" }, Directory.GetFiles(Storage).Select(Path.GetFileName).OrderBy(f => f));
        string db = Play.Read("firebase/database.json").Replace("\r", "");
        Assert.Contains("\"" + id + "\": {\n      \"name\": \"My Song\",\n      \"uploadedBy\": \"Alice\",\n      \"ownerId\": \"u1\"", db);
        Assert.Contains("\"song\": {\n      \"" + id + "\": 0", db);
        Assert.Contains("\"ownerList\": {\n        \"" + id + "\": true", db);
        // The daily counter goes from unset to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Upload_Count" + DateTime.Now.ToString("yyyyMMdd")));
        Assert.True(PublishSong.IsPublished("s"));
        Play.Run("wait 2.5");
        Assert.True(PublishSong.instance == null);
    }

    [Fact]
    public void AFailedNotesUploadShowsTheErrorAndDeletesTheUploadedMp3()
    {
        Open(user: "u1");
        // Publishing is started without advancing time, so s.bin can be deleted before the notes
        // upload reads it; the failure must then also remove the mp3 that was already stored.
        PlayerLoop.Run(PublishSong.instance.Publish_Click);
        File.Delete(Path.Combine(Play.folder, "s.bin"));
        Play.Run("wait 0.05");
        Assert.StartsWith("Upload failed: ", Message);
        Assert.Empty(Directory.GetFiles(Storage));
    }

    [Fact]
    public void DeleteRemovesTheSongItsFilesAndScores()
    {
        Open();
        // A stored best score of 10 must be reset to 0 by the delete.
        PlayerPrefs.SetInt("bestscores", 10);
        Play.Run("tap PublishSong Delete_Click", "wait 0.5");
        Assert.Empty(RemoteFilesData.instance.localSongList);
        Assert.False(File.Exists(Path.Combine(Play.folder, "s.mp3")));
        Assert.Equal(0, PlayerPrefs.GetInt("bestscores"));
        Assert.Empty(Play.Rows(SongList.instance));
        Assert.True(PublishSong.instance == null);
    }

    [Fact]
    public void HelpShowsTheGuideAndClosesUnlessLoadingAndTermsOpenTheLink()
    {
        var publish = Open();
        publish.OpenHelp();
        Assert.Equal(5, publish.helpOverlay.transform.Find("Guide").GetComponent<Text>().text.Split('\n').Length);
        // While a loading message is showing, CloseHelp leaves the overlay open.
        publish.OpenOverlayMessage("Uploading");
        publish.CloseHelp();
        Assert.True(publish.helpOverlay.activeSelf);
        publish.CloseOverlayMessage();
        publish.OpenHelp();
        publish.CloseHelp();
        Assert.False(publish.helpOverlay.activeSelf);
        // Play.Run returns the logged output, which includes the OpenURL call for the terms link.
        Assert.Contains("OpenURL https://example.com/dmca", Play.Run("tap PublishSong TOS_Click"));
    }
}
