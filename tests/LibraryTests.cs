/*
 * Checks the song list built from files placed in the data folder. Local songs are listed before
 * remote ones. An mp3 picked through the file selector joins the local list. A notice for mp3
 * files that no list names either deletes them or keeps them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// One local song, key a, shown as Mine with type OPEN.
    /// </summary>
    const string Local = "{'a':{'path':'a','name':'Mine','type':'OPEN'}}";

    [Fact]
    public void TheListShowsTheLocalThenTheRemoteSongsWithTheirTypes()
    {
        // Eleven remote entries, r0 to r10, all of type VIDEO, so twelve songs exist while the
        // list asserted below shows ten rows.
        string remote = "{" + string.Join(",", Enumerable.Range(0, 11).Select(i => $"'r{i}':{{'path':'r{i}','name':'R{i}','type':'VIDEO'}}")) + "}";
        Play.Start(("localSongList.json", Local), ("songList.json", remote));
        Assert.Equal(new[] { "Mine OPEN", "R0 VIDEO" }, Play.Rows(SongList.instance).Take(2));
        Assert.Equal(10, Play.Rows(SongList.instance).Length);
        Assert.Equal(1300, SongList.instance.container.sizeDelta.y);
    }

    [Fact]
    public void AnImportedMp3JoinsTheListWithItsLengthAndOpensInPublish()
    {
        Play.Start(("localSongList.json", Local), ("picked/Cool Tune.mp3", Play.Mp3(383)));
        Play.Run("open PermissionNeeded", "tap PermissionNeeded Confirm");
        // Without a picked path, the confirm leaves only the one listed song.
        Assert.Single(RemoteFilesData.instance.localSongList);

        Environment.SetEnvironmentVariable("FILE_SELECTOR_PATH", Path.Combine(Play.folder, "picked", "Cool Tune.mp3"));
        Play.Run("tap PermissionNeeded Confirm", "wait 0.02");
        Item song = RemoteFilesData.instance.localSongList["Cool Tune"];
        // 383 frames of 1152 samples at 44100 Hz come to about 10.005 seconds.
        Assert.Equal(383 * 1152 / 44100f, song.length, 3);
        Assert.True(File.Exists(Path.Combine(Play.folder, "Cool Tune.mp3")));
        Assert.Equal(new[] { "Mine OPEN", "Cool Tune OPEN" }, Play.Rows(SongList.instance));
        Play.Run("open PublishSong Cool Tune");
        Assert.Equal("Cool Tune", PublishSong.instance.inputFieldName.text);
    }

    static string Notice(int songs)
    {
        Play.Start(Enumerable.Range(0, songs).Select(i => ("old" + i + ".mp3", (object)new byte[1])).Append(("localSongList.json", Local)).ToArray());
        Play.Run("open ChangeNotice");
        return Scene.objects["ChangeNotice"].transform.Find("Window/SongList").GetComponent<Text>().text;
    }

    [Fact]
    public void TheNoticeListsSongsNoListHoldsAndDeletesOrKeepsThem()
    {
        Assert.Equal(new[] { "\"old0\"", "\"old1\"" }, Notice(2).Split('\n').OrderBy(n => n));
        Play.Run("tap ChangeNotice Delete", "wait 0.5");
        Assert.False(File.Exists(Path.Combine(Play.folder, "old0.mp3")));
        Assert.Empty(RemoteCfg.instance.diffList);
        Assert.True(Scene.objects["ChangeNotice"] == null);

        // With eleven unlisted files, the names come back joined by commas instead of one per
        // line.
        Assert.Equal(11, Notice(11).Split(", ").Length);
        Play.Run("tap ChangeNotice Save");
        Assert.Equal(12, RemoteFilesData.instance.localSongList.Count);
        // Save lists all eleven files beside Mine, each with diamonds at -1, yet the list still
        // shows ten rows.
        Assert.All(RemoteFilesData.instance.localSongList.Values.Skip(1), s => Assert.Equal(-1, s.diamonds));
        Assert.Equal(10, Play.Rows(SongList.instance).Length);
        Assert.Empty(RemoteCfg.instance.diffList);
    }
}
