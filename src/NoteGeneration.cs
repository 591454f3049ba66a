using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvezo.Data;
using Evvezo.Midi.Configs;
using NAudio.Midi;

namespace Evvezo.Piano
{
    public static class NoteGeneration
    {
        /// <summary>
        /// One note a note-on of the MIDI file, in time order: timeAppear in seconds through the file's
        /// tempo changes, stringIndex the channel counted from 0. A file that can't be read goes to onError.
        /// </summary>
        public static void LoadFileContent(byte[] data, Difficulty difficulty, Action<List<NoteData>> onDone, Action<string> onError)
        {
            MidiFile midi;
            try
            {
                midi = new MidiFile(new MemoryStream(data), false);
            }
            catch (Exception ex)
            {
                onError(ex.Message);
                return;
            }

            List<NoteData> notes = new List<NoteData>();
            double seconds = 0;
            long tick = 0;
            // 120 beats a minute until the first tempo change.
            double secondsPerTick = 0.5 / midi.DeltaTicksPerQuarterNote;
            foreach (MidiEvent midiEvent in midi.Events.SelectMany(track => track).OrderBy(e => e.AbsoluteTime))
            {
                seconds += (midiEvent.AbsoluteTime - tick) * secondsPerTick;
                tick = midiEvent.AbsoluteTime;
                if (midiEvent is TempoEvent tempo)
                {
                    secondsPerTick = tempo.MicrosecondsPerQuarterNote / 1000000.0 / midi.DeltaTicksPerQuarterNote;
                }
                else if (MidiEvent.IsNoteOn(midiEvent))
                {
                    notes.Add(new NoteData { timeAppear = (float)seconds, stringIndex = midiEvent.Channel - 1 });
                }
            }
            onDone(notes);
        }
    }
}
