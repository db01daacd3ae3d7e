/*
 * Checks the lobby scenery on a phone that has not signed up, after five seconds: the cloud's
 * position, the windmill and rotor turned by 25, and where the lobby camera stands, all as fixed
 * printed values.
 */
using Xunit;

public class SceneryTests
{
    [Fact]
    public void CloudDriftsWindmillTurnsAndCameraTakesTheLobbyView()
    {
        using var phones = new Phones("alice");
        phones.Run("wait 5");
        string screen = phones.Screen("alice");
        Assert.Contains("scenery Cloud at (-25.00, 25.00, 40.00)", screen);
        Assert.Contains("scenery Windmill at (25.00, 0.00, 30.00) turned 25", screen);
        Assert.Contains("scenery Rotor at (21.62, 7.25, 29.00) turned 25", screen);
        Assert.Contains("camera at (-0.13, 8.42, -5.93)", screen);
    }
}
