/*
 * Tests the two lobby screens: sign-up, checked against names already in the database file, and
 * the inventory, where characters are bought with points and selected. Database assertions compare
 * the JSON text that the host writes to the Phones temporary folder.
 */
using System.IO;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void SignUpRegistersAFreeNameAndRefusesATakenOne()
    {
        using var phones = new Phones("alice", "bob");
        phones.SignUp("alice");
        // A new record starts with 5000 points, owns character 0 and has it selected.
        Assert.Contains("{\"playerName\":\"alice\",\"hasCharacters\":[0],\"point\":5000,\"currentCharacter\":0,\"roomId\":0}", File.ReadAllText(phones.DatabaseFile));

        // bob types the name alice already holds, so he must stay on the sign-up screen with the
        // taken message.
        phones.Run("bob type PlayerName alice", "bob click Sign Up", "wait 1");
        string screen = phones.Screen("bob");
        Assert.Contains("text Game Message: This name is already taken.", screen);
        Assert.Contains("button Sign Up", screen);
    }

    [Fact]
    public void InventoryBuysAndSelectsWhatThePointsAllow()
    {
        using Phones phones = Phones.SignedUp("alice");
        phones.Run("alice click Inventory");
        string screen = phones.Screen("alice");
        Assert.Contains("text Player Name: alice", screen);
        Assert.Contains("text Point: 5000", screen);
        Assert.Contains("button Ita Select: selected (not interactable)", screen);

        // Skye is pressed twice but costs one purchase of 1000, taking 5000 down to 4000; Ecla,
        // priced at 6000, cannot be bought with the 4000 left.
        phones.Run("alice click Skye Select", "wait 0.5", "alice click Skye Select", "wait 0.5", "alice click Ecla Select", "wait 0.5");
        screen = phones.Screen("alice");
        Assert.Contains("text Point: 4000", screen);
        Assert.Contains("button Skye Select: selected (not interactable)", screen);
        Assert.Contains("button Ita Select: select", screen);
        Assert.Contains("button Ecla Select: 6000 Point", screen);
        Assert.Contains("\"hasCharacters\":[0,1],\"point\":4000,\"currentCharacter\":1", File.ReadAllText(phones.DatabaseFile));

        // Main returns from the inventory to the lobby, where Ready is shown again.
        phones.Run("alice click Main");
        Assert.Contains("button Ready", phones.Screen("alice"));
    }
}
