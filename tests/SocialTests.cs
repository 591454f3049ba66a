/*
 * Drives the social song browser against a file-backed database seeded with fixed JSON: tab 0
 * lists the most liked songs, tab 1 the user's liked songs and tab 2 a keyword search. Rows are
 * read back through Play.Rows, and likes and shares are checked both on the row and in the
 * database file.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// s3 has a text like count, u2 has no liked list, and SongKeywords maps a lowercase word to
    /// song ids with a count per id.
    /// </summary>
    const string Db = @"{'UserSongs': {
        's1': {'name': 'Rock Anthem', 'likeCount': 5, 'shareCount': 1},
        's2': {'name': 'Soft Rock Ballad', 'likeCount': 12},
        's3': {'name': 'Jazz Night', 'likeCount': 'lots'},
        's4': {'name': 'Night Rock', 'likeCount': 7}},
      'SongKeywords': {'rock': {'s1': 6, 's2': 12, 's4': 7}, 'ballad': {'s2': 12}, 'night': {'s3': 0, 's4': 7}},
      'Users': {'u1': {'likedList': {'s1': true, 's3': true}}, 'u2': {}}}";
    /// <summary>
    /// 22 songs, k0 to k21, each with a like count equal to its index, all under keyword a, with k0
    /// and k1 also under b.
    /// </summary>
    static readonly string Many = "{'UserSongs':{" + string.Join(",", Enumerable.Range(0, 22).Select(i => $"'k{i}':{{'name':'Song {i}','likeCount':{i}}}"))
        + "},'SongKeywords':{'a':{" + string.Join(",", Enumerable.Range(0, 22).Select(i => $"'k{i}':{i}")) + "},'b':{'k0':0,'k1':1}}}";

    /// <summary>
    /// tabId is set before opening so the screen starts on that tab.
    /// </summary>
    static SocialSong Open(string user = null, int tab = 0, string db = Db)
    {
        Play.Start(("firebase/database.json", db));
        Environment.SetEnvironmentVariable("FB_USER_ID", user);
        SocialSong.tabId = tab;
        Play.Run("tap CoreUser FacebookLogin", "open SocialSong");
        return SocialSong.instance;
    }

    [Fact]
    public void TopTwentyListsTheMostLikedFirstInPooledRowsThatFollowTheScroll()
    {
        var social = Open(db: Many);
        // Until the load finishes the loading icon shows and a tab tap is ignored, so tabId stays
        // 0.
        Assert.True(social.loadingIcon.activeSelf);
        Play.Run("tap SocialSong Tab_Click 2", "wait 0.02");
        Assert.Equal(0, SocialSong.tabId);
        // Only ten pooled rows exist, showing Song 21 down to Song 12, while the container height
        // is 2100.
        Assert.Equal(Enumerable.Range(12, 10).Reverse().Select(i => $"Song {i} OPEN"), Play.Rows(social));
        Assert.Equal(2100, social.container.sizeDelta.y);

        // Scrolling to 500 moves the first row to Song 18, three places down, with the highest
        // active row at -300.
        social.container.anchoredPosition = new Vector2(0, 500);
        social.ScrollChange();
        Assert.Equal("Song 18 OPEN", Play.Rows(social)[0]);
        Assert.Equal(-300, social.container.Cast<Transform>().Where(t => t.gameObject.activeSelf).Max(t => t.localPosition.y));
        Play.Run("tap SocialSong Tab_Click 2");
        Assert.Equal(new[] { "TabInactive", "TabInactive", "TabActive" }, social.tabBtns.Select(b => b.sprite.name));
    }

    [Fact]
    public void LikedTabAsksForLoginElseListsTheUsersLikedSongs()
    {
        Assert.True(Open(null, 1).loginButton.activeSelf);
        Assert.True(Open("u1", 1).loadingIcon.activeSelf);
        Play.Run("tap SocialSong Tab_Click 0", "wait 0.02");
        // u1's liked songs come in the order s1 then s3, and the text like count on s3 does not
        // drop it.
        Assert.Equal(new[] { "Rock Anthem OPEN", "Jazz Night OPEN" }, Play.Rows(SocialSong.instance));
        Assert.Empty(Play.Rows(Open("u2", 1)));
    }

    [Fact]
    public void SearchFindsSongsByAnyWordByLikesOrSaysNoResult()
    {
        var social = Open(null, 2);
        // Case and punctuation are ignored, and results are ordered by keyword count: s2 12, s4 7,
        // s1 6, s3 0, with s4 listed once although both words match it.
        Play.Run("set SocialSong searchBox Night, ROCK!", "tap SocialSong Search", "wait 0.05");
        Assert.Equal(new[] { "Soft Rock Ballad OPEN", "Night Rock OPEN", "Rock Anthem OPEN", "Jazz Night OPEN" }, Play.Rows(social));
        social = Open(null, 2);
        Play.Run("set SocialSong searchBox polka", "tap SocialSong Search", "wait 0.05");
        Assert.Empty(Play.Rows(social));
        Assert.Equal("No result", social.message.text);
        Play.Run("set SocialSong searchBox rock", "tap SocialSong Search", "wait 0.05");
        Assert.Equal(new[] { "Soft Rock Ballad OPEN", "Night Rock OPEN", "Rock Anthem OPEN" }, Play.Rows(social));
        Assert.False(social.message.gameObject.activeSelf);
        // Without a login, like and share leave the count at 12.
        var row = social.container.Cast<Transform>().First(t => t.gameObject.activeSelf).GetComponent<SocialButtons>();
        row.Like_Click();
        row.Share_Click();
        Assert.Equal("12", row.likeCountText.text);
        // A search with no words never shows the loading icon.
        Play.Run("set SocialSong searchBox ?", "tap SocialSong Search");
        Assert.False(social.loadingIcon.activeSelf);
        social = Open(null, 2, Many);
        // Song 21 comes first because it has the highest count under a.
        Play.Run("set SocialSong searchBox a b", "tap SocialSong Search", "wait 0.05");
        Assert.Equal("Song 21 OPEN", Play.Rows(social)[0]);
    }

    [Fact]
    public void LikeAndShareShowAtOnceAndReachTheDatabase()
    {
        var social = Open("u1");
        Play.Run("wait 0.02");
        // The first row is s2 with 12 likes.
        var row = social.container.Cast<Transform>().First(t => t.gameObject.activeSelf).GetComponent<SocialButtons>();
        row.Like_Click();
        // A like raises the count to 13 at once, turns the background red, and writes both the
        // liked list entry and the ballad keyword count.
        Assert.Equal("13", row.likeCountText.text);
        Assert.Equal(Color.red, row.likeBg.color);
        string db = Play.Read("firebase/database.json").Replace("\r", "");
        Assert.Contains("\"s2\": true", db);
        Assert.Contains("\"ballad\": {\n      \"s2\": 13", db);
        // A second like undoes the first, which brings the stored count back to 12.
        row.Like_Click();
        Assert.Equal(Color.white, row.likeCountText.color);
        row.Share_Click();
        // Sharing twice counts only once, taking the share count from none to 1.
        row.Share_Click();
        Assert.Equal("1", row.shareCountText.text);
        Assert.Contains("\"likeCount\": 12,\n      \"shareCount\": 1", Play.Read("firebase/database.json").Replace("\r", ""));
    }
}
