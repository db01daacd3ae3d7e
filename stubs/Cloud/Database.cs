// Stand-in for the Firebase realtime database server: one JSON tree, kept in a file between runs,
// that starts from the seed shipped beside the game.
using System.IO;
using System.Text.Json.Nodes;

namespace Cloud
{
    public class Database
    {
        readonly string file;
        readonly JsonObject root;

        public Database(string file, string seedFile)
        {
            this.file = file;
            root = JsonNode.Parse(File.ReadAllText(File.Exists(file) ? file : seedFile)).AsObject();
        }

        // raw JSON at the path, or null where nothing is stored
        public string Get(string[] path)
        {
            JsonNode node = root;
            foreach (string key in path)
            {
                node = (node as JsonObject)?[key];
            }
            return node?.ToJsonString();
        }

        public void Set(string[] path, string json)
        {
            JsonObject node = root;
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (node[path[i]] is not JsonObject child)
                {
                    node[path[i]] = child = new JsonObject();
                }
                node = child;
            }
            node[path[path.Length - 1]] = JsonNode.Parse(json);
            File.WriteAllText(file, root.ToJsonString());
        }
    }
}
