/*
 * Loads note data for song a, listed with a length of 60, from a notes text file, a MIDI file or
 * neither. It checks the resulting times, string indexes and durations, the added lead-in and
 * trailing notes, and the saved text form.
 */
using System.Linq;
using Evvezo.Data;
using Xunit;

public class NotesTests
{
    const string Songs = "{'a':{'path':'a','name':'A','type':'OPEN','length':60}}";

    static NotesManager Load(bool raw, params (string, object)[] files)
    {
        Play.Start(files.Append(("localSongList.json", Songs)).ToArray());
        Play.Run("tap NotesManager LoadNoteData a " + raw);
        return NotesManager.instance;
    }

    static float[] Times => NotesManager.instance.noteDatas.Select(n => n.timeAppear).ToArray();

    [Fact]
    public void ACustomNotesFileOfTenNotesGetsLeadInTrailingNotesAndDurations()
    {
        var notes = Load(false, ("a.bin", "1 1.5 2 2.5 3 3.5 4 4.5 5 5.5"));
        Assert.Equal(new[] { 0.5f, 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 4.5f, 5, 5.5f, 6, 6.5f }, Times);
        // The lead-in at 0.5, the last file note at 5.5 and the two notes added after it carry
        // node ID -1.
        Assert.Equal(new[] { -1, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1, -1, -1 }, notes.noteDatas.Select(n => n.nodeID));
        Assert.All(notes.noteDatas, n => Assert.Equal(0.5f, n.duration, 3));
    }

    [Fact]
    public void FewerThanTenCustomNotesFallToTheMidiReadThroughItsTempoChange()
    {
        // 120 bpm until tick 1920 (2 s), then 60 bpm; the note at tick 1500 is too close to 1440.
        byte[] midi = Play.Midi(1920, (480, 1), (960, 3), (1440, 1), (1500, 1), (1920, 1), (2400, 1), (2880, 1));
        var notes = Load(false, ("a.bin", "1 2 3"), ("a.mid", midi));
        // At 120 bpm, 480 ticks take 0.5 s, giving 0.5 to 2 up to tick 1920. At 60 bpm, each later
        // 480-tick step takes 1 s, giving 3 and 4. The tick-1500 note is gone.
        Assert.Equal(new[] { 0.5f, 1, 1.5f, 2, 3, 4, 4.5f, 5 }, Times);
        Assert.Equal(2, notes.noteDatas[1].stringIndex);
        // Each duration equals the gap to the next time, 1 across the 60 bpm stretch, and the last
        // duration is 0.5.
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 1, 1, 0.5f, 0.5f }, notes.noteDatas.Select(n => n.duration));
    }

    [Fact]
    public void AnUnreadableMidiGoesToTheErrorCallback()
    {
        Play.Start(("localSongList.json", Songs), ("a.mid", "this is not a midi file"));
        Assert.Contains("Error:", Play.Run("tap NotesManager LoadNoteData a false"));
        Assert.Empty(NotesManager.instance.noteDatas);
    }

    [Fact]
    public void RawModeAddsNothingAndWithoutFilesMakesTempoNotes()
    {
        Load(true, ("a.mid", Play.Midi(1920, (480, 1), (960, 1), (1440, 1))));
        Assert.Equal(new[] { 0.5f, 1, 1.5f }, Times);

        Play.Start(("localSongList.json", "{'b':{'path':'b','length':3,'startTime':1,'bmp':120},'c':{'path':'c','bmp':60}}"));
        Play.Run("tap NotesManager LoadNoteData b true");
        // Song b has beats every 0.5 s from its start time of 1, up to but not including its
        // length of 3.
        Assert.Equal(new[] { 1, 1.5f, 2, 2.5f }, Times);
        Play.Run("tap NotesManager LoadNoteData c true");
        Assert.Equal(new[] { 0f, 1 }, Times);
    }

    [Fact]
    public void NotesTextKeepsTwoDecimalsSkipsOutsideTimesEndsAtAJumpAndSavesForLoading()
    {
        var notes = Load(true);
        notes.StringToNotes("3.456 -1 1.2\n2 x -3 7.5 4 5 6 6.5 7 7.25 18 5.5");
        // The text is read in order until the jump to 18, so the 5.5 after it is lost. Negatives
        // and x are skipped, and the rest is sorted, with 3.456 rounded to 3.46 and each value
        // followed by a space.
        Assert.Equal("1.2 2 3.46 4 5 6 6.5 7 7.25 7.5 ", notes.NotesToString());
        notes.SaveNotes();
        Assert.Equal("1.2 2 3.46 4 5 6 6.5 7 7.25 7.5 ", Play.Read("a.bin"));
        notes.LoadNoteData(RemoteFilesData.instance.localSongList["a"], true);
        Assert.Equal("1.2 2 3.46 4 5 6 6.5 7 7.25 7.5 ", notes.NotesToString());
    }

    [Fact]
    public void FilterMovesLateNotesByTheOffsetAndKeepsTheSwitchOfAChordAtTheStart()
    {
        Load(false, ("remoteconfig.json", "{'Modify_MidiTime':-0.5}"), ("a.bin", "0.2 1 2 3 4 5 6 7 8 9"));
        // 0.2 stays where it is, while 1 and 2 move back by the 0.5 offset.
        Assert.Equal(new[] { 0.2f, 0.5f, 1.5f }, Times.Take(3));

        var notes = Load(false, ("a.mid", Play.Midi(99999, (480, 1), (480, 5), (960, 1), (1440, 1))));
        Assert.Equal(new[] { 0.5f, 1, 1.5f }, Times.Take(3));
        // Two notes at tick 480, on channels 1 and 5, leave one note at 0.5 marked as a switch.
        Assert.Equal(NotesManager.SWITCH_NOTE, notes.noteDatas[0].stringIndex);
        Assert.True(notes.isMidiSwitchBg);
    }

    [Fact]
    public void PositionAndTileSpacingFollowTheirRules()
    {
        Play.Start(("localSongList.json", Songs), ("songList.json", "{'r':{'path':'r','type':'OPEN'}}"));
        bool changed;
        // -2 at 0.28 in normal play comes back as -1.5, 2 at 0.3 in challenge comes back as 0, and
        // 2 at 0.4 comes back unchanged.
        Assert.Equal(-1.5f, NotesManager.PopulatePositionX(-2, 0.28f, GAME_PLAY.NORMAL, out changed), 3);
        Assert.Equal(0, NotesManager.PopulatePositionX(2, 0.3f, GAME_PLAY.CHALLENGE, out changed));
        Assert.Equal(2, NotesManager.PopulatePositionX(2, 0.4f, GAME_PLAY.NORMAL, out changed));
        Assert.False(changed);

        Item remote = RemoteFilesData.instance.songList["r"], local = RemoteFilesData.instance.localSongList["a"];
        Assert.True(NotesManager.IsNotCloserTiles(remote));
        Assert.False(NotesManager.IsNotCloserTiles(local));
        Play.Write("remoteconfig.json", "{'Enable_CloserTiles':false}");
        // The config is read again after it is written, with no restart, so the result for the
        // local song flips.
        Assert.True(NotesManager.IsNotCloserTiles(local));
    }
}
