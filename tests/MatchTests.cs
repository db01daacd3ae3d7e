/*
 * Exercises the ready countdown and the start of a round on several phones. Two ready players
 * start a countdown, and a cancel or a quit can stop it. It then checks how a started round looks
 * to players, spectators and late joiners, and whether NPCs keep moving after one phone quits.
 * Timings follow Phones.Playing, where a round is under way 10.5 seconds after Ready.
 */
using System.Linq;
using Xunit;

public class MatchTests
{
    [Fact]
    public void TwoReadyCountDownAndACancelStopsItForAll()
    {
        using Phones phones = Phones.SignedUp("alice", "bob", "carol");
        // One ready player alone is told to wait; no countdown starts.
        phones.Run("alice click Ready", "wait 0.5");
        Assert.Contains("text Game Message: Wait for player..", phones.Screen("alice"));

        // The timer shows 8 after 2.5 seconds and 7 about half a second later, consistent with a
        // round starting 10.5 seconds after Ready.
        phones.Run("bob click Ready", "carol click Ready", "wait 2.5");
        foreach (string name in new[] { "alice", "bob" })
        {
            string screen = phones.Screen(name);
            Assert.Contains("text Game Message: Match startest in..", screen);
            Assert.Contains("text Timer Text: 8", screen);
        }

        // one of three cancels: two stay ready and the countdown goes on
        phones.Run("carol click Ready", "wait 0.5");
        Assert.Contains("button Ready: Ready", phones.Screen("carol"));
        Assert.Contains("text Timer Text: 7", phones.Screen("alice"));

        // With alice cancelling as well, bob is the only one still ready, so the countdown stops
        // and his lobby buttons come back.
        phones.Run("alice click Ready", "wait 0.5");
        string bob = phones.Screen("bob");
        Assert.Contains("text Game Message: Canceled start game by another player", bob);
        Assert.Contains("button Ready: Ready", bob);
        // The newline after "Inventory" checks that the line ends there, with no suffix after the
        // label.
        Assert.Contains("button Inventory: Inventory\n", bob);
        Assert.DoesNotContain("Timer Text", bob);
    }

    [Fact]
    public void RoundStartsWithCharactersForReadyPlayersAndSpectatorsWatch()
    {
        using Phones phones = Phones.SignedUp("alice", "bob", "carol");
        // The whole start, on every phone, must print no exception.
        Assert.DoesNotContain("Exception", phones.Output("alice click Ready", "bob click Ready", "wait 10.5"));
        string alice = phones.Screen("alice");
        Assert.Contains("text Alive: Alive : 2", alice);
        Assert.Contains("text Round Time: 03 : 00", alice);
        Assert.Contains("button Attack", alice);
        // alice's camera follows exactly one character.
        Assert.Single(alice.Split('\n'), line => line.Contains("followed"));

        // carol, not ready, watches one of the players; every phone has the same characters
        phones.Run("wait 1");
        string carol = phones.Screen("carol");
        Assert.Contains("button Another Player", carol);
        Assert.Contains("followed", carol);
        int count = Phones.Characters(carol).Length;
        // The range allows a varying number of characters; the real check is that carol's count
        // equals alice's.
        Assert.InRange(count, 20, 42);
        Assert.Equal(count, Phones.Characters(phones.Screen("alice")).Length);
    }

    [Fact]
    public void ReadyPlayerWhoQuitsDuringTheCountdownStopsTheStart()
    {
        using Phones phones = Phones.SignedUp("alice", "bob", "carol");
        // carol is one of three ready players, so her quitting leaves two and the countdown goes
        // on; bob's quit then leaves one and cancels it.
        phones.Run("alice click Ready", "bob click Ready", "carol click Ready", "wait 1", "carol quit", "wait 0.5");
        Assert.Contains("text Game Message: Match startest in..", phones.Screen("alice"));
        phones.Run("bob quit", "wait 0.5");
        Assert.Contains("text Game Message: Canceled start game by another player", phones.Screen("alice"));
        phones.Run("wait 10");
        // No character lines after ten more seconds show that no round began.
        Assert.DoesNotContain("character", phones.Screen("alice"));
    }

    [Fact]
    public void LateJoinerGetsTheRoundStateAndTheCharacters()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // carol's phone starts only after the round has begun; SignUp then waits, types her name
        // and signs her up.
        phones.Run("start carol");
        phones.SignUp("carol");
        string carol = phones.Screen("carol");
        Assert.Contains("text Game Message: The round has already started. please wait..", carol);
        Assert.Equal(Phones.Characters(phones.Screen("alice")).Length, Phones.Characters(carol).Length);
    }

    [Fact]
    public void NextPlayerDrivesTheNpcsWhenTheMasterDrops()
    {
        using Phones phones = Phones.Playing("alice", "bob", "carol");
        // After alice quits, more than ten changed character lines over the next three seconds
        // show the NPCs are still being moved.
        phones.Run("alice quit", "wait 1");
        string[] before = Phones.Characters(phones.Screen("carol"));
        phones.Run("wait 3");
        // Except counts lines of the later screen that were absent before, meaning characters
        // whose printed line changed.
        Assert.True(Phones.Characters(phones.Screen("carol")).Except(before).Count() > 10);
    }
}
