// What one phone of the example host holds beside the game: its name, its storage folder, the shared cloud,
// where its output goes, and whether its network is up.
using System;

namespace Stubs
{
    public static class Phone
    {
        public static string Name, Folder;
        public static Cloud.Services Cloud;
        public static Action<string> Print;
        public static bool Online = true, Closed;

        public static void Say(string text) => Print(Name + " " + text);
    }
}
