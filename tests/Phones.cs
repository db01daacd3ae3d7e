// Drives devices through the example host, as the players would, and reads what their screens print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

public class Phones : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "phones-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Lines = new List<string>();
    public readonly Host Host;

    public Phones(params string[] names) : this(null, names)
    {
    }

    // with the database as given
    public static Phones With(string database, params string[] names) => new Phones(database, names);

    Phones(string database, string[] names)
    {
        if (database != null)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(DatabaseFile, database);
        }
        Host = new Host(folder, Lines.Add);
        foreach (string name in names)
        {
            Host.Start(name);
        }
    }

    public string DatabaseFile => Path.Combine(folder, "database.json");

    public void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Run(command);
        }
    }

    // what the commands printed from now on
    public string Output(params string[] commands)
    {
        int from = Lines.Count;
        Run(commands);
        return string.Join("\n", Lines.Skip(from));
    }

    public string Screen(string name)
    {
        return string.Join("\n", Output(name + " screen").Split('\n').Where(l => l.StartsWith(name + "   ")));
    }

    // a new player signs up and joins a channel
    public void SignUp(string name)
    {
        Run("wait 1", name + " type PlayerName " + name, name + " click Sign Up", "wait 1");
    }

    // new players, signed up, in one room
    public static Phones SignedUp(params string[] names)
    {
        var phones = new Phones(names);
        foreach (string name in names)
        {
            phones.SignUp(name);
        }
        return phones;
    }

    // new players, all ready, in a round that has just started
    public static Phones Playing(params string[] names)
    {
        Phones phones = SignedUp(names);
        phones.Run(names.Select(name => name + " click Ready").ToArray());
        phones.Run("wait 10.5");
        return phones;
    }

    public static string[] Characters(string screen) => screen.Split('\n').Where(line => line.Contains("character ")).ToArray();

    // the character that the phone's camera follows
    public float[] Followed(string name)
    {
        return Vector(Screen(name).Split('\n').First(l => l.Contains("followed")));
    }

    // holds the stick toward the target until the character stands before it
    public void WalkTo(string name, float[] target)
    {
        for (int i = 0; i < 300; i++)
        {
            float[] at = Followed(name);
            float dx = target[0] - at[0], dz = target[2] - at[2], distance = MathF.Sqrt(dx * dx + dz * dz);
            if (distance < 0.7f)
            {
                break;
            }
            Run(FormattableString.Invariant($"{name} stick {dx / distance} {dz / distance}"), "wait 0.1");
        }
        Run(name + " stick 0 0", "wait 0.2");
    }

    public static float[] Vector(string text)
    {
        return Regex.Match(text, @"\(([-\d.]+), ([-\d.]+), ([-\d.]+)\)").Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }
}
