using System;
using System.IO;

/// <summary>
/// The start: builds the scenes, starts Menu (or the scene named as the argument) and plays it from
/// the commands typed on standard input, one a line. The log is the output.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Setup(Path.Combine(Directory.GetCurrentDirectory(), "src"));
        Host.Start(args.Length > 0 ? args[0] : "Menu");
        Host.Run(Console.In);
    }
}
