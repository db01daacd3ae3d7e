// The shared cloud of the example host: what lives off the phones and is shared by every device
// (the clock, the Photon server stand-in and the Firebase database stand-in). Devices reach it with plain .NET types only.
using System;

namespace Cloud
{
    public class Services
    {
        public const double FrameMs = 1000.0 / 30;

        // cloud clock in ms (PhotonNetwork.ServerTimestamp); it moves only when frames run
        public double Clock = 1000;
        public readonly PhotonServer Photon;
        public readonly Database Database;

        public Services(string databaseFile, string seedFile)
        {
            Photon = new PhotonServer(this);
            Database = new Database(databaseFile, seedFile);
        }

        public void Tick()
        {
            Clock += FrameMs;
            Photon.Tick();
        }
    }

    // One phone as the host and the tests drive it.
    public interface IDevice
    {
        bool Closed { get; }
        void Start(string name, string folder, Services cloud, Action<string> print);
        // what the network brought since the last frame
        void Receive();

        void Frame();
        void Do(string[] words);
    }
}
