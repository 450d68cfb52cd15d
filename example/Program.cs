// The example's start: reads commands from standard input, one a line (blank lines and lines starting
// with # skipped), and runs each in the world.
using System;
using Example;

using (World world = new World()) {
    string line;
    while ((line = Console.ReadLine()) != null) {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) continue;
        Console.WriteLine("> " + line);
        world.Run(line);
    }
}
