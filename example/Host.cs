// The example host: plays the part of the phones and the Unity player. Each device is its own copy of the
// game, the stand-ins and this host, loaded in its own AssemblyLoadContext; the cloud is shared by all.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Cloud;

public class Host
{
    class DeviceContext : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name != "Cloud" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly string folder;
    readonly Action<string> print;
    readonly Services cloud;
    readonly Dictionary<string, IDevice> devices = new Dictionary<string, IDevice>();

    public Host(string folder, Action<string> print)
    {
        this.folder = folder;
        this.print = print;
        Directory.CreateDirectory(folder);
        cloud = new Services(Path.Combine(folder, "database.json"), Path.Combine(AppContext.BaseDirectory, "database.json"));
    }

    public void Start(string name)
    {
        Assembly copy = new DeviceContext().LoadFromAssemblyPath(typeof(Host).Assembly.Location);
        var device = (IDevice)Activator.CreateInstance(copy.GetType("Device"));
        string storage = Path.Combine(folder, "phones", name);
        Directory.CreateDirectory(storage);
        devices[name] = device;
        device.Start(name, storage, cloud, print);
    }

    public void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "start")
        {
            Start(words[1]);
        }
        else if (words.Length == 2 && words[0] == "wait")
        {
            for (int i = 0; i < Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 30); i++)
            {
                Frame();
            }
        }
        else if (words.Length > 1 && devices.TryGetValue(words[0], out IDevice device) && !device.Closed)
        {
            device.Do(words.Skip(1).ToArray());
            Frame();
        }
        else if (words.Length > 0)
        {
            print("? " + line);
        }
    }

    void Frame()
    {
        cloud.Tick();
        List<IDevice> running = devices.Values.Where(d => !d.Closed).ToList();
        running.ForEach(d => d.Receive());
        running.ForEach(d => d.Frame());
    }
}
