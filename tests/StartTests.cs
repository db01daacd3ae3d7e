/*
 * Tests start-up: signing up, then being recognised when the host runs again on the same folder,
 * database notices that stop the start on the error panel, and starting offline.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerSignsUpAndIsKnownOnTheNextStart()
    {
        using var phones = new Phones("alice");
        phones.Run("wait 1");
        Assert.Contains("button Sign Up", phones.Screen("alice"));
        phones.SignUp("alice");
        Assert.Contains("Joined channel succesful.", phones.Screen("alice"));

        // the same phone again, in a new run of the host
        var again = new Host(Path.GetDirectoryName(phones.DatabaseFile), phones.Lines.Add);
        again.Start("alice");
        string screen = phones.Output("wait 1", "alice screen");
        Assert.Contains("text Game Message: Joined channel succesful.", screen);
        Assert.Contains("button Ready: Ready", screen);
    }

    [Theory]
    [InlineData("\"maintenance\": 0", "\"maintenance\": 1", "maintance Notice")]
    [InlineData("\"version\": 1.0", "\"version\": 2", "not latest version")]
    public void DatabaseNoticeEndsTheStartOnTheErrorPanel(string seed, string set, string message)
    {
        // The database.json beside the test binaries is copied with one value replaced,
        // maintenance set to 1 or version to 2, before alice's phone starts.
        using var phones = Phones.With(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "database.json")).Replace(seed, set), "alice");
        phones.Run("wait 2");
        string screen = phones.Screen("alice");
        Assert.Contains("text Error Message: " + message, screen);
        // Sign Up never appearing shows the start stopped at the notice.
        Assert.DoesNotContain("Sign Up", screen);
    }

    [Fact]
    public void OfflineStartEndsOnNotConnected()
    {
        using var phones = new Phones("alice");
        phones.Run("alice offline", "wait 2");
        // Starting offline ends on its own message rather than the Failed to connect one seen
        // inside a room.
        Assert.Contains("text Error Message: Not connected to internet.", phones.Screen("alice"));
    }
}
