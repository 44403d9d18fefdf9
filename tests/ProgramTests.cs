/*
 * Starts each program as a child dotnet process with two devices in WARBLE_DEVICES and collects
 * its output up to the expected last line. It then sends Enter and requires the process to exit.
 * The output must include a scan line for each device, and the remaining lines must show only the
 * device named exactly MetaWear being found and connected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class ProgramTests
{
    [Theory]
    [InlineData("MetaWear.NETCore", "Disconnected from Wrable C++!")]
    [InlineData("NETCore", "Disconnected !")]
    public async Task ConnectsToTheMetaWearOnlyAndEndsOnEnter(string program, string lastLine)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, program + ".dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["WARBLE_DEVICES"] = "7C:D1:C3:4A:88:02,MetaWear 2,-90;E5:6A:01:9C:22:10,MetaWear,-47";
        using var process = Process.Start(start);
        var lines = new List<string>();
        var read = Task.Run(() =>
        {
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != lastLine) lines.Add(line);
            // Adds the line that ended the loop: lastLine, or null if output closed first, which
            // fails the final comparison.
            lines.Add(line);
        });
        try
        {
            // Fails if lastLine is not read within 60 seconds.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(60000)));
            process.StandardInput.WriteLine();
            Assert.True(process.WaitForExit(10000), "Enter did not end the program");
        }
        finally
        {
            process.Kill(true);
        }

        Assert.Contains("mac: 7C:D1:C3:4A:88:02 power: -90", lines);
        Assert.Contains("mac: E5:6A:01:9C:22:10 power: -47", lines);
        var expected = new List<string>
        {
            "Scanning for sensors ....", "****FOUND: E5:6A:01:9C:22:10:MetaWear:-47",
            "Connecting ..", "Connected!", "Disconnecting ...", "Disconnected !",
        };
        // Only the MetaWear.NETCore run continues after the shared sequence with a second
        // connection message and its own last line.
        if (lastLine != expected.Last()) expected.AddRange(new[] { "Connected!  from Wrable C++", lastLine });
        Assert.Equal(expected, lines.Where(line => !line.StartsWith("mac: ")));
    }
}
