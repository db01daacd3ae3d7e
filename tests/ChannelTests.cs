/*
 * Checks how players move between channels through the lobby buttons: joining a named private
 * channel, joining a random one, and trying to join a private channel that is full. Each test
 * signs players up through Phones and drives them with text commands. It then checks the lines
 * their screens print, or the database file written to the temporary folder.
 */
using System.Linq;
using Xunit;

public class ChannelTests
{
    [Fact]
    public void PrivateChannelBringsTwoPlayersTogetherAndBackLeadsToMain()
    {
        using Phones phones = Phones.SignedUp("alice", "bob", "carol");
        // The half-second wait lets the join finish before alice's screen is read; Screen keeps
        // only the lines that start with her name and three spaces.
        phones.Run("alice click Private Channel", "alice type ChannelName den", "alice click Join", "wait 0.5");
        Assert.Contains("text Game Message: Joined den channel succesful.", phones.Screen("alice"));
        phones.Run("bob click Private Channel", "bob type ChannelName den", "bob click Join", "wait 0.5");

        // carol stays in the public room: only the two in den start a match
        phones.Run("alice click Ready", "carol click Ready", "wait 0.5", "bob click Ready", "wait 0.5");
        // alice counts down with only bob ready beside her in den, so carol's Ready in the public
        // room is not counted toward den's start.
        Assert.Contains("text Game Message: Match startest in..", phones.Screen("alice"));
        Assert.Contains("text Game Message: Wait for player..", phones.Screen("carol"));

        // Opening the private channel panel and pressing Back without typing a name must return
        // carol to the main lobby, and the Ready button shows that it did.
        phones.Run("carol click Private Channel", "carol click Back");
        Assert.Contains("button Ready", phones.Screen("carol"));

        // no points are won in a private channel
        phones.Run("wait 10", "bob quit", "wait 31");
        string alice = phones.Screen("alice");
        Assert.Contains("text Winner Name: alice", alice);
        // A public win shows a Winner Point line and saves 5000 + 100 = 5100, as PlayTests checks;
        // neither the line nor 5100 anywhere in the database may appear here.
        Assert.DoesNotContain("Winner Point", alice);
        Assert.DoesNotContain("5100", System.IO.File.ReadAllText(phones.DatabaseFile));
    }

    [Fact]
    public void RandomChannelLeavesAndJoinsAVisibleRoom()
    {
        using Phones phones = Phones.SignedUp("alice", "bob");
        // Output returns every line these commands printed, so the expected line carries bob's
        // full prefix of name and three spaces instead of going through Screen.
        string output = phones.Output("bob click Random Channel", "wait 0.5", "bob screen");
        Assert.Contains("bob   text Game Message: Joined channel succesful.", output);

        // back in alice's room
        phones.Run("alice click Ready", "bob click Ready", "wait 0.5");
        Assert.Contains("text Game Message: Match startest in..", phones.Screen("alice"));
    }

    [Fact]
    public void FullPrivateChannelSendsTheEleventhToARandomOne()
    {
        // Builds the eleven names p1 to p11; p11 is the last to press Join, so it is the one the
        // assertion expects to be sent elsewhere.
        string[] names = Enumerable.Range(1, 11).Select(i => "p" + i).ToArray();
        using Phones phones = Phones.SignedUp(names);
        // Each player's three commands run back to back in name order with no wait between
        // players, so all eleven joins are issued before the single wait that follows.
        phones.Run(names.SelectMany(name => new[] { name + " click Private Channel", name + " type ChannelName den", name + " click Join" }).ToArray());
        phones.Run("wait 0.5");
        Assert.Contains("text Game Message: Failed to join den channel. join to random channel.", phones.Screen("p11"));
    }
}
