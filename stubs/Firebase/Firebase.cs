// Stand-in for the Firebase client: anonymous sign-in with the user id kept in the phone's storage, and the
// realtime database read and written on the cloud's JSON tree. Tasks fault while the phone is offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Stubs;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        internal static Task<T> Online<T>(Func<T> work)
        {
            return Phone.Online ? Task.FromResult(work()) : Task.FromException<T>(new Exception("Network error: the phone is offline."));
        }
    }
}

namespace Firebase.Unity.Editor
{
    // the editor's connection settings: the database here is the cloud's
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
        }

        public static void SetEditorP12FileName(this FirebaseApp app, string fileName)
        {
        }

        public static void SetEditorServiceAccountEmail(this FirebaseApp app, string email)
        {
        }

        public static void SetEditorP12Password(this FirebaseApp app, string password)
        {
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        // a new id on the phone's first sign-in, the same one after
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return FirebaseApp.Online(() =>
            {
                string file = Path.Combine(Phone.Folder, "user-id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return new FirebaseUser { UserId = File.ReadAllText(file) };
            });
        }
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference => new DatabaseReference(new string[0]);
    }

    public class DatabaseReference
    {
        readonly string[] path;

        internal DatabaseReference(string[] path)
        {
            this.path = path;
        }

        public DatabaseReference Child(string pathString) => new DatabaseReference(path.Concat(pathString.Split('/')).ToArray());

        public Task<DataSnapshot> GetValueAsync()
        {
            return FirebaseApp.Online(() => new DataSnapshot(Parse(Phone.Cloud.Database.Get(path))));
        }

        /// <summary>
        /// Offline, the task faults at once in this stub, whereas the Firebase client keeps the
        /// write locally and completes the task once the server has it.
        /// </summary>
        public Task SetRawJsonValueAsync(string json)
        {
            return FirebaseApp.Online(() =>
            {
                Phone.Cloud.Database.Set(path, json);
                return true;
            });
        }

        static JsonNode Parse(string json) => json == null ? null : JsonNode.Parse(json);
    }

    public class DataSnapshot
    {
        readonly JsonNode node;

        internal DataSnapshot(JsonNode node)
        {
            this.node = node;
        }

        // a number, string or bool as the database holds it
        public object Value
        {
            get
            {
                // In this stub an object or array node gives null, whereas Firebase gives its
                // children as a dictionary or list.
                if (node is not JsonValue value)
                {
                    return null;
                }
                if (value.TryGetValue(out long whole))
                {
                    return whole;
                }
                if (value.TryGetValue(out double number))
                {
                    return number;
                }
                return value.TryGetValue(out bool flag) ? flag : value.GetValue<string>();
            }
        }

        public IEnumerable<DataSnapshot> Children => (node as JsonObject)?.Select(pair => new DataSnapshot(pair.Value)) ?? Enumerable.Empty<DataSnapshot>();

        /// <summary>
        /// This stub checks only a direct key, whereas Firebase also accepts a slash-separated
        /// relative path.
        /// </summary>
        public bool HasChild(string path) => node is JsonObject o && o.ContainsKey(path);

        public string GetRawJsonValue() => node?.ToJsonString();
    }
}
