/*
 * Feeds text commands to the started scene and checks what they print: a slider value shown as a
 * rounded percent, and bad commands that each give one error line without stopping the commands
 * after them.
 */
using System.Linq;
using Xunit;

/// <summary>The start: commands from standard input reach the scripts of the scene it builds.</summary>
public class HostTests
{
    [Fact]
    public void SliderChangeShowsTheRoundedPercent()
    {
        Play.Start();
        string shown = Play.Run("open GameSettings", "set GameSettings slider 0.456", "tap GameSettings Slider_Change", "show GameSettings");
        // 0.456 is 45.6 percent, shown rounded as 46.
        Assert.Contains("GameSettings/SliderValue active text=\"46\"", shown);
    }

    [Fact]
    public void AMistypedCommandPrintsOneLineAndTheNextRuns()
    {
        Play.Start();
        string[] lines = Play.Run("fly", "tap Nobody Close", "open Nowhere", "tap Ball Nothing", "set Ball nothing 1", "show Ball").Split('\n');
        Assert.Equal(5, lines.Count(l => l.StartsWith("error: ")));
        Assert.StartsWith("Ball active timeScale=1", lines[5]);
    }
}
