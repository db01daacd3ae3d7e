/*
 * Tests how failures reach the player: a dropped connection inside a room, an exception during
 * sign-up, points that cannot be saved at the end of a round, and Error OK closing the app. Most
 * cases use Phones and read the error panel text. The last starts the built Example.dll as its own
 * dotnet process and feeds it commands through standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ErrorTests
{
    [Fact]
    public void LostConnectionInARoomShowsFailedToConnect()
    {
        using Phones phones = Phones.SignedUp("alice");
        phones.Run("alice offline", "wait 0.2");
        Assert.Contains("text Error Message: Failed to connect to server.", phones.Screen("alice"));
    }

    [Fact]
    public void ExceptionShowsTheUnexpectedError()
    {
        using var phones = new Phones("alice");
        // The one-second wait lets start-up finish while online; going offline only afterwards
        // makes the sign-up request itself fail.
        phones.Run("wait 1", "alice offline", "alice type PlayerName alice");
        // The exception is printed to the output, while the screen shows only the general message
        // checked next.
        Assert.Contains("alice Exception:", phones.Output("alice click Sign Up", "wait 0.5"));
        Assert.Contains("text Error Message: Sorry, An unexpected error occurred.", phones.Screen("alice"));
    }

    [Fact]
    public void PointsThatCannotBeSavedShowTheUnexpectedError()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // bob's seat goes after 30 s and the round ends 1 s later: alice's points are read in that frame and
        // written in the next, and she goes offline between the two
        phones.Run("bob quit", "wait 30.97", "alice offline", "wait 0.5");
        // The result panel still appears, so the failed write happens after the winner is known.
        Assert.Contains("text Winner Name: alice", phones.Screen("alice"));
        Assert.Contains("text Error Message: Sorry, An unexpected error occurred.", phones.Screen("alice"));
    }

    [Fact]
    public void ErrorOkClosesTheApp()
    {
        // A fresh temporary folder as the working directory keeps this process's files apart from
        // other tests; it is deleted at the end.
        string folder = Directory.CreateTempSubdirectory().FullName;
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + " alice")
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using Process host = Process.Start(start);
        // One command per line; closing standard input afterwards ends the host's input, so
        // ReadToEnd can return once the process stops.
        host.StandardInput.Write("alice offline\nwait 1\nalice click Error OK\nwait 1\nalice screen\n");
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(30000));
        // The final screen command printing no camera line for alice shows the app had closed
        // after Error OK; the nonzero exit code confirms it.
        Assert.DoesNotContain("alice   camera", output);
        Assert.NotEqual(0, host.ExitCode);
        Directory.Delete(folder, true);
    }
}
