// The one start: one device per name given, then the players' commands from standard input, one a line.
using System;
using System.IO;

var host = new Host(Path.Combine(Environment.CurrentDirectory, ".data"), Console.WriteLine);
foreach (string name in args)
{
    host.Start(name);
}
string line;
while ((line = Console.ReadLine()) != null)
{
    host.Run(line);
}
