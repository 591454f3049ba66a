/*
 * Maps a song record under /UserSongs to and from the Firebase Realtime Database. A new item built
 * from a local Item gets a fresh push key, and it exists remotely only after SaveNew, which writes
 * its fields plus one /SongKeywords entry per word of its name.
 */
using Facebook.Unity;
using Firebase.Database;
using System.Collections.Generic;
public class FirebaseItem : Item
{
    public string keyPath;
    public string ownerId;
    public FirebaseItem() {  }
    public FirebaseItem(Item item)
    {
        // Push().Key creates a unique child key on the client without writing anything. This
        // constructor needs CoreUser.instance.user to be set.
        id = FirebaseSDK.instance.db.Child("/UserSongs").Push().Key;
        keyPath = "/UserSongs/" + id;
        name = item.name;
        uploadedBy = CoreUser.instance.user.name;
        ownerId = CoreUser.instance.user.auId;
    }
    public FirebaseItem(DataSnapshot snapshot)
    {
        id = snapshot.Key;
        path = id;
        keyPath = "/UserSongs/" + id;
        if (snapshot.Child("name").Value != null) name = snapshot.Child("name").Value.ToString();
        if (snapshot.Child("fullPath").Value != null) fullPath = snapshot.Child("fullPath").Value.ToString();
        if (snapshot.Child("uploadedBy").Value != null) uploadedBy = snapshot.Child("uploadedBy").Value.ToString();
        // Absent fields keep their defaults. A value that fails to parse sets the count to 0,
        // because TryParse always assigns its out argument.
        if (snapshot.Child("likeCount").Value != null) int.TryParse(snapshot.Child("likeCount").Value.ToString(), out likeCount);
        if (snapshot.Child("shareCount").Value != null) int.TryParse(snapshot.Child("shareCount").Value.ToString(), out shareCount);
    }
    public void SaveNew()
    {
        Dictionary<string, object> updates = new Dictionary<string, object>();
        updates[keyPath + "/name"] = name;
        updates[keyPath + "/uploadedBy"] = uploadedBy;
        updates[keyPath + "/ownerId"] = ownerId;
        var splited = Util.SplitWords(name);
        foreach (var word in splited)
        {
            updates["/SongKeywords/" + word + "/" + id] = shareCount + likeCount;
        }
        // All paths go in one multi-path update. The task is not awaited, so SaveOwner runs before
        // the write is confirmed.
        FirebaseSDK.instance.db.UpdateChildrenAsync(updates);
        CoreUser.instance.user.SaveOwner(this);
    }
}
