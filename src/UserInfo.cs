using System.Collections.Generic;
using System.Linq;
using Firebase.Database;

/// <summary>
/// The logged-in player. The lists hold song ids and are kept under /Users/auId in the database.
/// </summary>
public class UserInfo
{
    public string name;
    public string auId;
    public List<string> likedList;
    public List<string> sharedList;
    public List<string> ownerList;

    public UserInfo(string auId, string name, DataSnapshot snapshot)
    {
        this.auId = auId;
        this.name = name;
        likedList = snapshot.Child("likedList").Children.Select(child => child.Key).ToList();
        sharedList = snapshot.Child("sharedList").Children.Select(child => child.Key).ToList();
        ownerList = snapshot.Child("ownerList").Children.Select(child => child.Key).ToList();
    }

    public void SaveOwner(FirebaseItem song)
    {
        ownerList.Add(song.GetID());
        FirebaseSDK.instance.db.Child("/Users/" + auId + "/ownerList/" + song.GetID()).SetValueAsync(true);
    }

    public void SaveLike(Item song)
    {
        likedList.Add(song.GetID());
        song.likeCount++;
        SaveSong(song, "likedList", true, "likeCount", song.likeCount);
    }

    public void RemoveLike(Item song)
    {
        likedList.Remove(song.GetID());
        song.likeCount--;
        SaveSong(song, "likedList", null, "likeCount", song.likeCount);
    }

    public void SaveShare(Item song)
    {
        sharedList.Add(song.GetID());
        song.shareCount++;
        SaveSong(song, "sharedList", true, "shareCount", song.shareCount);
    }

    /// <summary>
    /// In one update: the mark in the user's list (null removes it), the song's count and its
    /// keyword scores, shares plus likes as FirebaseItem.SaveNew scores them.
    /// </summary>
    void SaveSong(Item song, string list, object mark, string counter, int count)
    {
        Dictionary<string, object> updates = new Dictionary<string, object>();
        updates["/Users/" + auId + "/" + list + "/" + song.GetID()] = mark;
        updates["/UserSongs/" + song.GetID() + "/" + counter] = count;
        foreach (string word in Util.SplitWords(song.name))
            updates["/SongKeywords/" + word + "/" + song.GetID()] = song.shareCount + song.likeCount;
        FirebaseSDK.instance.db.UpdateChildrenAsync(updates);
    }
}
