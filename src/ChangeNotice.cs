/*
 * Shows the songs held in RemoteCfg's diffList in a popup; the user either deletes their local
 * files or keeps them as local songs, and both choices empty diffList before closing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNotice : PopupUI {
    private void Start() {
        string[] names = new string[RemoteCfg.instance.diffList.Count];
        int i = 0;
        foreach (var song in RemoteCfg.instance.diffList.Values) {
            names[i] = "\"" + song.name + "\"";
            ++i;
        }
        // More than ten names go on comma-separated lines, so eleven songs show as one wrapped
        // list rather than eleven lines.
        if (RemoteCfg.instance.diffList.Count > 10) {
            this.transform.Find("Window/SongList").GetComponent<Text>().text = string.Join(", ", names);
        } else {
            this.transform.Find("Window/SongList").GetComponent<Text>().text = string.Join("\n", names);
        }
    }
    public void Delete() {
        foreach (var song in RemoteCfg.instance.diffList.Values) {
            RemoteFilesData.DeleteLocalFile(song.path, false);
        }
        RemoteCfg.instance.diffList.Clear();
        this.Close();
    }
    public void Save() {
        foreach (var song in RemoteCfg.instance.diffList.Values) {
            // Each kept song is marked OPEN with diamonds set to -1 before it is added locally.
            song.type = SONGTYPE.OPEN.ToString();
            song.diamonds = -1;
            RemoteFilesData.instance.AddSongLocal(song);
        }

        RemoteCfg.instance.diffList.Clear();
        // The song list is rebuilt only when one exists.
        if (SongList.instance != null)
            SongList.instance.BuidList();
        this.Close();
    }
}
