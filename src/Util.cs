using System;
using System.IO;
using System.Linq;

public static class Util
{
    /// <summary>
    /// The lower-case words of a title, punctuation dropped, each word once: "Rock & Roll, rock!"
    /// gives "rock" and "roll".
    /// </summary>
    public static string[] SplitWords(string text)
    {
        string plain = new string(text.ToLower().Where(c => !char.IsPunctuation(c) && !char.IsSymbol(c)).ToArray());
        return plain.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
    }

    public static string SongToMidi(string path)
    {
        return Path.ChangeExtension(path, ".mid");
    }
}
