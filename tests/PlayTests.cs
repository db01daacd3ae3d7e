/*
 * Tests play inside a round: swings and kills, falling off the ground, the round clock,
 * spectating, stick movement and the camera, NPC movement and emotes, and emoji. Each test starts
 * from Phones.Playing and moves characters with stick commands or WalkTo. It compares positions
 * that Phones.Vector parses from the screen lines of different phones. This checks both what the
 * acting phone does and what the other phones see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PlayTests
{
    [Fact]
    public void SwingKillsTheTouchedPlayerAndTheLastOneStandingWins()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // WalkTo stops within 0.7 of bob's position, close enough for alice's swing to touch him.
        phones.WalkTo("alice", phones.Followed("bob"));
        // Output holds lines from every phone, so alice's swing sound and bob's hit effect and
        // sound can be checked together.
        string output = phones.Output("alice click Attack", "wait 0.5");
        Assert.Contains("alice sound Swing", output);
        Assert.Contains("bob effect Hit Effect", output);
        Assert.Contains("bob sound Hit", output);
        string alice = phones.Screen("alice");
        Assert.Contains("Die tag bob", alice);
        Assert.Contains("text Alive: Alive : 1", alice);

        // 1.5 more seconds let the round end after the last death and bring up the result on both
        // phones.
        phones.Run("wait 1.5");
        foreach (string name in new[] { "alice", "bob" })
        {
            string screen = phones.Screen(name);
            Assert.Contains("text Winner Name: alice", screen);
            Assert.Contains("text Winner Point: + 100 point", screen);
            Assert.DoesNotContain("character", screen);
        }
        // 5100 is the 5000 starting points plus the 100 shown for the win.
        Assert.Contains("\"playerName\":\"alice\",\"hasCharacters\":[0],\"point\":5100", System.IO.File.ReadAllText(phones.DatabaseFile));
        phones.Run("bob click Winner OK");
        Assert.Contains("button Ready: Ready", phones.Screen("bob"));
    }

    [Fact]
    public void CharacterOffTheGroundFallsAndDies()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // Holding the stick along x for 25 seconds carries alice off the ground; her fall leaves
        // bob the winner.
        phones.Run("alice stick 1 0", "wait 25");
        Assert.Contains("text Winner Name: bob", phones.Screen("alice"));
    }

    [Fact]
    public void RoundClockRunningOutIsADraw()
    {
        using Phones phones = Phones.Playing("alice", "bob", "carol");
        // 181 seconds runs past the 03 : 00 round time shown at the start.
        phones.Run("wait 181");
        Assert.Contains("text Winner Name: Draw game", phones.Screen("bob"));

        // the master counted everyone out for all: the next round counts only its own players
        phones.Run("alice quit", "bob click Winner OK", "carol click Winner OK", "bob click Ready", "carol click Ready", "wait 10.5");
        // Alive 2 counts only bob and carol; alice, who quit, is not carried over from the last
        // round.
        Assert.Contains("text Alive: Alive : 2", phones.Screen("bob"));
    }

    [Fact]
    public void KilledPlayerWatchesFromTheLobbyAndSwitchesTheWatchedPlayer()
    {
        using Phones phones = Phones.Playing("alice", "bob", "carol", "dave");
        float[] alice = phones.Followed("alice");
        phones.WalkTo("bob", alice);
        // bob stops and waits a second before the swing, so he attacks while standing beside
        // alice.
        phones.Run("bob stick 0 0", "wait 1", "bob click Attack", "wait 1.5");
        string screen = phones.Screen("alice");
        Assert.Contains("button Another Player", screen);

        // each of the three alive players in turn
        var watched = new HashSet<string>();
        // Three presses of Another Player must visit three different players, recorded as their
        // joined followed coordinates.
        for (int i = 0; i < 3; i++)
        {
            watched.Add(string.Join(" ", phones.Followed("alice")));
            phones.Run("alice click Another Player", "wait 0.1");
        }
        Assert.Equal(3, watched.Count);
    }

    [Fact]
    public void StickMovesTheCharacterForEveryoneAndTheCameraFollowsAndTurns()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        float[] start = phones.Followed("alice");
        string output = phones.Output("alice stick 0 1", "wait 1", "alice stick 0 0", "wait 0.5");
        Assert.Contains("alice sound Footstep", output);
        Assert.DoesNotContain("bob sound Footstep", output);
        string screen = phones.Screen("alice");
        float[] moved = phones.Followed("alice");
        // Stick 0 1 moves along z only: x stays within 0.01, and z grows by 2.5 to 3.5.
        Assert.Equal(start[0], moved[0], 0.01);
        Assert.InRange(moved[2] - start[2], 2.5, 3.5);
        // The camera sits 1 to the left, 2.5 up and 5 back from the character; a character at
        // (2.00, 0, 3.00) puts it at (1.00, 2.50, -2.00).
        Assert.Contains(FormattableString.Invariant($"camera at ({moved[0] - 1:F2}, 2.50, {moved[2] - 5:F2})"), screen);
        // bob's phone shows alice's character at the same x and z, on the ground and facing 0.
        Assert.Contains(FormattableString.Invariant($"at ({moved[0]:F2}, 0.00, {moved[2]:F2}) facing 0"), phones.Screen("bob"));

        phones.Run("alice drag 3 -100");
        Assert.Contains("facing (50.00, 15.00, 0.00)", phones.Screen("alice"));
    }

    /// <summary>
    /// Adds the x and z differences and ignores height, for comparing positions printed on two
    /// phones.
    /// </summary>
    static float Distance(float[] a, float[] b) => MathF.Abs(a[0] - b[0]) + MathF.Abs(a[2] - b[2]);

    [Fact]
    public void MasterDrivesTheNpcsAndEveryPhoneSeesThem()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // A snapshot of bob's character lines, so the lines changed six seconds later can be
        // counted.
        string[] before = Phones.Characters(phones.Screen("bob"));
        phones.Run("wait 6");
        string[] alice = Phones.Characters(phones.Screen("alice")), bob = Phones.Characters(phones.Screen("bob"));
        Assert.True(bob.Except(before).Count() > 10);
        // At least one character shows one of the four emote names.
        Assert.Contains(bob, line => new[] { "Happy", "Wave", "Waiting", "Laughing" }.Any(line.Contains));
        foreach (string line in bob)
        {
            float[] at = Phones.Vector(line);
            // Every character bob sees has one on alice's screen within 0.5 in x plus z, so both
            // phones agree on the NPC positions.
            Assert.Contains(alice, other => Distance(Phones.Vector(other), at) < 0.5);
        }
    }

    [Fact]
    public void NpcButtonPlaysAnEmoteOnEveryPhone()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        float[] at = phones.Followed("alice");
        phones.Run("alice click NPC", "wait 0.2");
        foreach (string name in new[] { "alice", "bob" })
        {
            // Orders each phone's character lines by distance from alice's position and expects
            // the nearest one to show an emote.
            string line = Phones.Characters(phones.Screen(name)).OrderBy(l => Distance(Phones.Vector(l), at)).First();
            Assert.Contains(new[] { "Happy", "Wave", "Waiting", "Laughing" }, line.Contains);
        }
    }

    [Fact]
    public void EmojiShowsWithTheSenderOnEveryPhoneForTwoSeconds()
    {
        using Phones phones = Phones.Playing("alice", "bob");
        // A second press of Cool within the first second finds no button, which Output records as
        // "no button Cool".
        Assert.Contains("alice no button Cool", phones.Output("alice click Cool", "wait 1", "alice click Cool"));
        foreach (string name in new[] { "alice", "bob" })
        {
            string screen = phones.Screen(name);
            Assert.Contains("image Image: cool", screen);
            Assert.Contains("text Sender: alice", screen);
        }
        // By now cool was sent about 2.8 seconds ago and has gone after its two seconds, while
        // angel, sent 1.2 seconds ago, still shows.
        phones.Run("wait 0.6", "alice click Angel", "wait 1.2");
        string bob = phones.Screen("bob");
        Assert.DoesNotContain("image Image: cool", bob);
        Assert.Contains("image Image: angel", bob);
    }
}
