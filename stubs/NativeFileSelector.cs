// Stand-in for the device's native file selector: picks the file named by the environment variable
// FILE_SELECTOR_PATH, and cancels (null) when that is unset or no such file exists.
using System;
using System.IO;

public static class NativeFileSelector
{
    public static void Show(Action<string> onPicked)
    {
        string path = Environment.GetEnvironmentVariable("FILE_SELECTOR_PATH");
        onPicked(File.Exists(path) ? path : null);
    }
}
