// The start: builds the game, then plays it from standard input, one command a line (see README.md).
using System;
using System.Globalization;
using UnityEngine;

// The prefs file is the first argument, or else playerprefs.txt in the working folder.
Game.Start(args.Length > 0 ? args[0] : "playerprefs.txt");
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float x = 0, y = 0;
    // Invariant culture reads "." as the decimal point whatever the locale; x and y are screen
    // pixels from the bottom left.
    if (words.Length == 3 && words[0] == "down" && float.TryParse(words[1], CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], CultureInfo.InvariantCulture, out y))
    {
        Input.Press(x, y);
        Engine.Frame();
    }
    else if (words.Length == 1 && words[0] == "up")
    {
        Input.Release();
        Engine.Frame();
    }
    else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key) && Enum.IsDefined(key))
    {
        // Only names that Enum.IsDefined accepts get here; a bare number such as 7, which TryParse
        // takes, is refused.
        Input.ReleaseKey(key);
        Engine.Frame();
    }
    else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], CultureInfo.InvariantCulture, out x))
    {
        // Sixty frames per second, rounded up: wait 0.5 runs 30 frames, and wait 0.51 runs 31.
        for (int frame = 0; frame < x * 60; frame++)
            Engine.Frame();
    }
    else if (words.Length == 1 && words[0] == "show")
    {
        foreach (var shown in Engine.Objects)
        {
            var text = shown.GetComponent<TextMesh>();
            var renderer = shown.GetComponent<Renderer>();
            var at = shown.transform.position;
            // Text wins over a renderer. A disabled renderer hides the object, and a null material
            // prints as [].
            var looks = text is not null ? text.text : renderer is not null && renderer.enabled ? $"[{renderer.material?.name}]" : null;
            if (looks is not null)
                Console.WriteLine(FormattableString.Invariant($"{shown.name} ({at.x:0.0}, {at.y:0.0}) {looks}"));
        }
    }
    else
        Console.WriteLine("unknown command: " + line);
}
