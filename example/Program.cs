using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads commands, one a line, from standard input and prints the game's log:
/// load SCENE, wait SECONDS, send PATH METHOD [ARG], popup NAME, key NAME, answer yes|no, show.
/// Saves are kept under ./save (or the folder given as the first argument).
/// </summary>
public static class Program {

    public static void Main(string[] args) {
        PlayerLoop.Logged += Console.WriteLine;
        Host.Boot(Path.GetFullPath(args.Length > 0 ? args[0] : "save"));
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            if (!Host.Command(line, Console.Out))
                Console.WriteLine("unknown command: " + line);
        }
    }
}
