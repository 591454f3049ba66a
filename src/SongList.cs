using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;

/// <summary>
/// The song list: one row for each of the player's songs and the remote ones. Only windowSize rows
/// exist, pooled, and show the songs from the scrolled index on.
/// </summary>
public class SongList : MonoBehaviour
{
    public static SongList instance;
    public static float itemHeight = 100;
    public GameObject songItem;
    public RectTransform container;
    public int windowSize = 10;
    [HideInInspector] public float startY;
    [HideInInspector] public float positionY;
    List<(SONGTYPE type, Item song, float y)> rows = new List<(SONGTYPE, Item, float)>();

    void Awake()
    {
        instance = this;
        songItem.SetActive(false);
        ObjectPool.CreatePool(songItem, windowSize);
    }

    void Start()
    {
        startY = songItem.GetComponent<RectTransform>().anchoredPosition.y;
        BuidList();
    }

    public void ResetList()
    {
        rows.Clear();
        positionY = 0;
        ObjectPool.RecycleAll(songItem);
    }

    /// <summary>
    /// Adds a row's data; y is its distance below the first row.
    /// </summary>
    public void AddSongItemRaw(SONGTYPE type, Item song, float y)
    {
        rows.Add((type, song, y));
    }

    /// <summary>
    /// Shows the rows from firstIndex on, up to windowSize, on the pooled items.
    /// </summary>
    public void ProcessPool(int firstIndex)
    {
        ObjectPool.RecycleAll(songItem);
        firstIndex = Mathf.Max(firstIndex, 0);
        for (int i = firstIndex; i < rows.Count && i < firstIndex + windowSize; i++)
        {
            GameObject row = ObjectPool.Spawn(songItem);
            row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, startY - rows[i].y);
            row.GetComponent<SongItem>().SetSong(rows[i].type, rows[i].song);
        }
    }

    public void BuidList()
    {
        ResetList();
        foreach (Item song in RemoteFilesData.instance.localSongList.Values.Concat(RemoteFilesData.instance.songList.Values))
        {
            AddSongItemRaw(CoreData.GetSongType(song.path, song.type), song, positionY);
            positionY += itemHeight;
        }
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 100);
        ProcessPool((int)(container.anchoredPosition.y / itemHeight) - 2);
    }

    public void PrepareShowFileSelector(float delay)
    {
        StartCoroutine(ShowFileSelector(delay));
    }

    /// <summary>
    /// The picked mp3 is copied to the device and added as the player's own OPEN song, named after
    /// the file, with its length read from the mp3's frames.
    /// </summary>
    IEnumerator ShowFileSelector(float delay)
    {
        yield return new WaitForSeconds(delay);
        NativeFileSelector.Show(file =>
        {
            if (file == null)
                return;
            string path = Path.GetFileNameWithoutExtension(file);
            File.Copy(file, RemoteFilesData.LocalSongPath(path), true);
            float length = 0;
            using (FileStream stream = File.OpenRead(file))
            {
                Mp3Frame frame;
                while ((frame = Mp3Frame.LoadFromStream(stream)) != null)
                    length += (float)frame.SampleCount / frame.SampleRate;
            }
            RemoteFilesData.instance.AddSongLocal(new Item { path = path, name = path, type = SONGTYPE.OPEN.ToString(), length = length });
            BuidList();
        });
    }
}
