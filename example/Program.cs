// Starts the game on the scene that Scene builds and plays it on commands read from standard input:
// tap NAME, touch X Y, release, wait SECONDS. A status line follows each command.
using System;
using System.Globalization;
using UnityEngine;

int seed = args.Length == 2 && args[0] == "--seed" ? int.Parse(args[1]) : 1;
var scene = new Scene(seed);
Engine.Frame(Scene.Step);
Console.WriteLine(scene.Status());

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
    switch (words[0])
    {
        case "tap" when words.Length == 2:
            if (!scene.Tap(words[1])) Console.WriteLine(words[1] + " is not there");
            break;
        case "touch" when words.Length == 3:
            scene.Touch(Number(1), Number(2));
            break;
        case "release":
            scene.Release();
            break;
        case "wait" when words.Length == 2:
            scene.Wait(Number(1));
            break;
        default:
            Console.WriteLine("commands: tap NAME, touch X Y, release, wait SECONDS");
            continue;
    }
    Console.WriteLine(scene.Status());
}
