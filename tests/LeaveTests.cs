/*
 * Covers a player leaving mid-round and the reward ad offered to the winner. Point totals are
 * checked in the database file, and a dropped player's character is checked to still count when it
 * is killed.
 */
using System.IO;
using System.Linq;
using Xunit;

public class LeaveTests
{
    /// <summary>
    /// Splits the database text on "alice" and keeps the part after her name and before any later
    /// occurrence, so point checks apply only to her record.
    /// </summary>
    static string Alice(Phones phones) => File.ReadAllText(phones.DatabaseFile).Split("alice")[1];

    [Fact]
    public void QuitEndsTheRoundForTheLastOneAndTheWinnerWatchesAnAdForPoints()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // 31 seconds covers the 30 seconds before bob's seat goes, plus the 1 second until the
        // round ends.
        phones.Run("bob quit", "wait 31");
        Assert.Contains("text Winner Name: alice", phones.Screen("alice"));

        // Output keeps the ad's log line as well as the screen, which shows the ad while it plays.
        string output = phones.Output("alice click View Ad", "wait 0.2", "alice screen");
        Assert.Contains("alice Log: HandleRewardBasedVideoOpened event received", output);
        Assert.Contains("alice   ad showing", output);
        phones.Run("alice watch", "wait 0.5");
        string screen = phones.Screen("alice");
        Assert.Contains("text Reward Title: Thank you for watching!!", screen);
        Assert.Contains("text Reward Point: + 10 Point", screen);
        Assert.DoesNotContain("Winner", screen);
        // 5110 is the 5000 starting points, plus 100 for the win, plus 10 for watching the ad.
        Assert.Contains("\"point\":5110", Alice(phones));

        phones.Run("alice click Reward OK");
        Assert.DoesNotContain("Reward", phones.Screen("alice"));
    }

    [Fact]
    public void SkippedAdGivesNothing()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        phones.Run("bob quit", "wait 31", "alice click View Ad", "wait 0.2", "alice skip", "wait 0.5");
        string screen = phones.Screen("alice");
        Assert.DoesNotContain("Reward", screen);
        Assert.Contains("button Ready", screen);
        // 5100 means the win was saved but the skipped ad added nothing.
        Assert.Contains("\"point\":5100", Alice(phones));
    }

    [Fact]
    public void DroppedPlayersCharacterKilledLaterCountsThemOut()
    {
        using Phones phones = Phones.Playing("alice", "bob", "carol");
        // carol's position is read while her phone still prints it; after she quits, WalkTo steers
        // alice to that spot.
        float[] carol = phones.Followed("carol");
        phones.Run("carol quit");
        phones.WalkTo("alice", carol);
        phones.Run("alice click Attack", "wait 1");
        string screen = phones.Screen("alice");
        Assert.Contains("Die tag carol", screen);
        // Two of the three starting players remain alive once carol's abandoned character has been
        // hit.
        Assert.Contains("text Alive: Alive : 2", screen);
    }
}
