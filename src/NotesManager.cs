/*
 * Builds the timed note list for a song and prepares it for play. LoadNoteData reads a saved text
 * list of times, parses it with StringToNotes and thins it with FilterNote. If that yields no
 * notes, it asks NoteGeneration to build them from the song's MIDI file, and in raw mode a tempo
 * grid is the last resort. Outside raw mode, AddNecessaryNotes adds lead-in and trailing notes and
 * AddDuration fills each note's gap, so both must run after filtering. Every step keeps noteCount
 * equal to the list length, and SaveNotes writes times back in the form StringToNotes reads.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;
using Evvezo.Piano;
using Evvezo.Midi.Configs;
using Evvezo.Data;

public class NotesManager : MonoBehaviour
{
    /// <summary>
    /// A note whose stringIndex has this value marks a background colour switch; FilterNote sets
    /// isMidiSwitchBg when it meets one and the remote switch is enabled.
    /// </summary>
    public const int SWITCH_NOTE = 4;

    /// <summary>
    /// FilterNote drops any note closer than one of these bounds to the previous kept note, and
    /// PopulatePositionX interpolates between them.
    /// </summary>
    public const float HARD_DURATION_MIN = 0.2f;
    public const float HARD_DURATION_MAX = 0.36f;

    public static NotesManager instance;
    [HideInInspector] public List<NoteData> noteDatas;
    [HideInInspector] public int noteCount;
    [HideInInspector] public float firstJumpTime;
    [HideInInspector] public float delayTime;
    [HideInInspector] public float minDuration;
    [HideInInspector] public bool isMidiSwitchBg = true;

    Item song;
    void Awake()
    {
        instance = this;
    }

    public void LoadNoteData(Item song, bool rawNote = false)
    {
        this.song = song;
        noteCount = 0;
        isMidiSwitchBg = false;
        noteDatas = new List<NoteData>();
        string data = RemoteFilesData.LoadFile(song.GetCustomMidiRelativePath());

        if (!string.IsNullOrEmpty(data))
        {
            StringToNotes(data);
            FilterNote(rawNote);

            // Under 10 notes counts as unusable, so the list is cleared and the MIDI path below
            // runs.
            if (noteCount < 10)
            {
                noteDatas.Clear();
                noteCount = 0;
            }
            if (!rawNote)
            {
                AddNecessaryNotes();
                AddDuration();
            }
        }

        if (noteDatas.Count == 0)
        {
            var path = RemoteFilesData.LocalSongPath(song.path);
            path = Util.SongToMidi(path);
            var midiBytes = RemoteFilesData.LoadFileBinary(path);
            // Files of 10 bytes or fewer are skipped.
            if (midiBytes != null && midiBytes.Length > 10)
            {
                try
                {
                    NoteGeneration.LoadFileContent(RemoteFilesData.LoadFileBinary(path), Difficulty.EASY, response =>
                    {
                        // The callback replaces the list and resets noteCount before the same
                        // filtering and padding as the text path.
                        noteDatas = response;
                        noteCount = noteDatas.Count;
                        FilterNote(rawNote);
                        if (!rawNote)
                        {
                            AddNecessaryNotes();
                            AddDuration();
                        }
                    }, error =>
                    {
                        Debug.LogError("Error:" + error);
                    });
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                }
            }
        }

        // Raw mode with still no notes falls back to one note per beat; for example bmp 120 gives
        // a 0.5 s beat, so startTime 0 and length 2 give notes at 0, 0.5, 1.0 and 1.5.
        if (rawNote && noteDatas.Count == 0)
        {
            float beat = 60f / song.bmp;
            if (Mathf.Approximately(song.length, 0f))
            {
                song.length = 2f;
            }
            for (float time = song.startTime; time < song.length; time += beat)
            {
                NoteData noteData = new NoteData();
                noteData.timeAppear = time;
                noteDatas.Add(noteData);
            }
            noteCount = noteDatas.Count;
        }
    }

    void FilterNote(bool rawNote = false)
    {
        if (noteDatas.Count > 1)
        {
            if (!rawNote)
            {
                // Only notes later than the offset's size are shifted, so a negative offset never
                // takes a time below zero; with -0.3, a note at 0.2 stays and one at 0.5 becomes
                // 0.2.
                float offset = RemoteCfg.GetFloat(RemoteCfg.Key.Modify_MidiTime);
                float offsetSize = Mathf.Abs(offset);
                for (int i = 0; i < noteCount; i++)
                {
                    if (noteDatas[i].timeAppear > offsetSize)
                    {
                        noteDatas[i].timeAppear += offset;
                    }
                }
            }

            float preTime = 0.0f;
            float hardDuration = IsNotCloserTiles(song) ? HARD_DURATION_MAX : HARD_DURATION_MIN;

            var switchBgColor = RemoteCfg.GetBool(RemoteCfg.Key.Enable_MidiColorSwitching);
            for (int i = 0; i < noteCount; i++)
            {
                // Copying the marker to a note at the same time means it can survive the spacing
                // check below, which removes one of two same-time notes.
                if (noteDatas[i].stringIndex == SWITCH_NOTE && switchBgColor)
                {
                    isMidiSwitchBg = true;
                    if (i - 1 >= 0 && Mathf.Approximately(noteDatas[i - 1].timeAppear, noteDatas[i].timeAppear))
                    {
                        noteDatas[i - 1].stringIndex = SWITCH_NOTE;
                    }
                    else if (i + 1 < noteCount && Mathf.Approximately(noteDatas[i + 1].timeAppear, noteDatas[i].timeAppear))
                    {
                        noteDatas[i + 1].stringIndex = SWITCH_NOTE;
                    }
                }

                // Times 1.0, 1.1 and 1.3 with a 0.2 bound keep 1.0 and 1.3; i is stepped back
                // because RemoveAt shifts the next note into slot i.
                if (preTime > 0.0f && noteDatas[i].timeAppear - preTime < hardDuration)
                {
                    noteDatas.RemoveAt(i);
                    i--;
                    noteCount--;
                }
                else
                {
                    preTime = noteDatas[i].timeAppear;
                }
            }
        }
    }

    void AddNecessaryNotes()
    {
        if (noteDatas.Count > 1)
        {
            // With first notes at 1.0 and 1.5 the gap is 0.5 and a lead-in note goes at 0.5; a
            // first note at 0.4 would give a negative time, so none is added.
            firstJumpTime = noteDatas[1].timeAppear - noteDatas[0].timeAppear;
            float appearTime = noteDatas[0].timeAppear - firstJumpTime;

            if (appearTime > 0.0f)
            {
                NoteData n = new NoteData();
                n.timeAppear = appearTime;
                n.nodeID = -1;
                noteDatas.Insert(0, n);
                noteCount++;
            }

            // nodeID -1 tags the last real note and the two trailing notes added one gap apart,
            // for example 10.5 and 11.0 after a note at 10.0.
            noteDatas[noteDatas.Count - 1].nodeID = -1;
            for (int i = 2; i > 0; i--)
            {
                NoteData n = new NoteData();
                n.timeAppear = noteDatas[noteDatas.Count - 1].timeAppear + firstJumpTime;
                n.nodeID = -1;
                noteDatas.Add(n);
                noteCount++;
            }
        }
    }

    void AddDuration()
    {
        float preTime = 0.0f;
        // Starts high and takes only gaps of at least HARD_DURATION_MIN; the first note's gap is
        // its own time, since preTime starts at 0.
        minDuration = 10f;

        for (int i = 0; i < noteCount; i++)
        {
            float duration = noteDatas[i].timeAppear - preTime;
            noteDatas[i].duration = duration;
            preTime = noteDatas[i].timeAppear;

            if (duration < minDuration && duration >= HARD_DURATION_MIN)
            {
                minDuration = duration;
            }
        }
    }

    /// <summary>
    /// Below HARD_DURATION_MAX a non-default gp gives 0, otherwise the position is scaled from 0 to
    /// 3 keeping the sign; duration 0.28 gives 0.5 of the way, so 1.5.
    /// </summary>
    public static float PopulatePositionX(float positionX, float duration, GAME_PLAY gp, out bool isChanged)
    {
        if (duration < HARD_DURATION_MAX)
        {
            isChanged = true;
            if (gp != default(GAME_PLAY))
            {
                return 0.0f;
            }
            else
            {
                return Mathf.Lerp(0f, 3f, (duration - HARD_DURATION_MIN) / (HARD_DURATION_MAX - HARD_DURATION_MIN)) * Mathf.Sign(positionX);
            }
        }

        isChanged = false;
        return positionX;
    }

    public string NotesToString()
    {
        StringBuilder curent = new StringBuilder();
        for (int i = 0; i < noteCount; i++)
        {
            // Times rounded to two decimals and separated by spaces, the form StringToNotes splits
            // on.
            curent.Append(Math.Round(noteDatas[i].timeAppear, 2));
            curent.Append(' ');
        }

        return curent.ToString();
    }

    public void StringToNotes(string data)
    {
        data = data.Replace("\n", " ");
        string[] timeData = data.Split(' ');
        int count = timeData.Length;
        noteDatas.Clear();
        float prevTime = 0f;
        for (int i = 0; i < count; i++)
        {
            if (!string.IsNullOrEmpty(timeData[i]))
            {
                var noteData = new NoteData();
                noteData.timeAppear = 0f;
                // A failed parse leaves 0, which the range check below rejects.
                float.TryParse(timeData[i].Trim(), out noteData.timeAppear);

                // A jump of more than 10 s past the last accepted note ends parsing, including a
                // first note later than 10 s.
                if (noteData.timeAppear - prevTime > 10f)
                {
                    // Crack data, notes end here
                    break;
                }

                // Only times strictly between 0 and the song length are kept.
                if (noteData.timeAppear > 0f && noteData.timeAppear < song.length)
                {
                    noteDatas.Add(noteData);
                    prevTime = noteData.timeAppear;
                }
            }
        }
        // Sorted so FilterNote's spacing check compares neighbours in time order.
        noteDatas.Sort((x, y) => { return x.timeAppear.CompareTo(y.timeAppear); });
        noteCount = noteDatas.Count;
    }

    public void SaveNotes()
    {
        string relativePath = song.GetCustomMidiRelativePath();
        RemoteFilesData.instance.SaveFile(NotesToString(), relativePath);
    }

    public static bool IsNotCloserTiles(Item song)
    {
        // True for a remote OPEN song outside the content tool, or whenever closer tiles are
        // disabled remotely; FilterNote then uses the larger spacing.
        return (!RemoteFilesData.instance.IsLocalSong(song.path) && song.type == SONGTYPE.OPEN.ToString() && !Configuration.instance.isContentTool)
            || !RemoteCfg.GetBool(RemoteCfg.Key.Enable_CloserTiles);
    }
}
