using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController controller;
    public Item song;
    public int diamond;
    public int stars;
    public float pauseTime;

    void Awake()
    {
        controller = this;
    }

    /// <summary>
    /// Sets the run of the song up again: reloads its notes and puts the spawner back at the first
    /// jump, keeping the spawner's bpm; the song is kept as the one last played.
    /// </summary>
    public void GamePrepare()
    {
        NotesManager.instance.LoadNoteData(song);
        Spawner.s.jumpIndex = 0;
        CoreData.instance.SetCurrentSong(song);
    }
}
