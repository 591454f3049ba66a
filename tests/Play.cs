using System;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new device folder, the scene built on it as the start builds it, and the start's commands.</summary>
static class Play
{
    public static string folder;

    public static void Start(params (string file, object content)[] files)
    {
        folder = Directory.CreateTempSubdirectory().FullName;
        foreach (string name in new[] { "PERSISTENT_DATA_PATH", "FIREBASE_DIR", "FB_USER_ID", "FB_USER_NAME", "FILE_SELECTOR_PATH" })
            Environment.SetEnvironmentVariable(name, name == "PERSISTENT_DATA_PATH" ? folder : null);
        SocialSong.tabId = 0;
        foreach (var (file, content) in files)
            Write(file, content);
        Program.Start();
    }

    public static void Restart() => Program.Start();

    public static void Write(string file, object content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
        if (content is byte[] bytes) File.WriteAllBytes(Path.Combine(folder, file), bytes);
        else File.WriteAllText(Path.Combine(folder, file), content.ToString().Replace('\'', '"'));
    }

    public static string Read(string file) => File.Exists(Path.Combine(folder, file)) ? File.ReadAllText(Path.Combine(folder, file)) : null;

    /// <summary>Runs the command lines and returns what they print.</summary>
    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { foreach (string line in lines) Program.Command(line); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>The rows a list shows, top down: the song's name and type.</summary>
    public static string[] Rows(SongList list) => list.container.Cast<Transform>().Select(t => t.GetComponent<SongItem>())
        .Where(r => r.gameObject.activeSelf).OrderBy(r => -r.transform.localPosition.y).Select(r => r.song.name + " " + r.type).ToArray();

    /// <summary>An mp3 of MPEG-1 layer III frames at 44100 Hz, 1152 samples each.</summary>
    public static byte[] Mp3(int frames) =>
        Enumerable.Repeat(new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413]), frames).SelectMany(f => f).ToArray();

    /// <summary>A MIDI file of 480 ticks a beat at 120 bpm, then 60 bpm from tempoTick; notes (tick, channel from 1).</summary>
    public static byte[] Midi(long tempoTick, params (long tick, int channel)[] notes)
    {
        var events = new MidiEventCollection(1, 480);
        var track = events.AddTrack();
        track.Add(new TempoEvent(1000000, tempoTick));
        foreach (var (tick, channel) in notes)
            track.Add(new NoteOnEvent(tick, channel, 60, 100, 10));
        track.Add(new MetaEvent(MetaEventType.EndTrack, 0, notes.Max(n => n.tick) + 10));
        events.PrepareForExport();
        var stream = new MemoryStream();
        MidiFile.Export(stream, events);
        return stream.ToArray();
    }
}
