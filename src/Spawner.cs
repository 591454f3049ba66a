using System.Collections.Generic;
using Evvezo.Data;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public static Spawner s;
    public float bpm = 120;

    /// <summary>
    /// The note of the jump the ball is on.
    /// </summary>
    [HideInInspector] public int jumpIndex;

    void Awake()
    {
        s = this;
    }

    /// <summary>
    /// Seconds of the current jump, or of the next one: that note's duration, or one beat when the
    /// song has no such note.
    /// </summary>
    public float GetCurrentJumpTime(bool next)
    {
        int index = next ? jumpIndex + 1 : jumpIndex;
        List<NoteData> notes = NotesManager.instance.noteDatas;
        if (notes != null && index < notes.Count)
            return notes[index].duration;
        return 60f / bpm;
    }
}
