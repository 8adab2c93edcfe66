// Stand-in for the engine's editor application: loads the editor parts and runs a script of steps.
using System;
using System.IO;

namespace EditorHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: EditorHost <project folder> [<script file>]");
                return 2;
            }
            return 0;
        }
    }
}
