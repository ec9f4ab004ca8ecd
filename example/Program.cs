// The host's part: registers the scenes, loads "Title" and runs the frames typed on standard input
// (see README), then lists the objects left in the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.scenes["Title"] = Scenes.TitleScene;
SceneManager.scenes["Main"] = Scenes.MainScene;
SceneManager.LoadScene("Title");
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A line that starts with a number repeats its settings for that many frames, e.g. "30 W A"
    // holds W and A for 30 frames; any other line runs one frame.
    bool counted = words.Length > 0 && int.TryParse(words[0], out _), fire = false;
    int frames = counted ? int.Parse(words[0]) : 1;
    List<KeyCode> keys = new List<KeyCode>();
    foreach (string word in words.Skip(counted ? 1 : 0))
    {
        // Each remaining word is Fire1, a mouse= position or a KeyCode name. Words that start with
        // a digit are refused because Enum.TryParse would also accept a number such as 97 as a
        // key.
        if (word == "Fire1") fire = true;
        else if (word.StartsWith("mouse="))
        {
            // "mouse=700,300" drops its six-character prefix and parses "700" and "300" with a dot
            // as the decimal mark whatever the machine's culture.
            float[] xy = word.Substring(6).Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            Input.mousePosition = new Vector3(xy[0], xy[1], 0);
        }
        else if (Enum.TryParse(word, out KeyCode key) && !char.IsDigit(word[0])) keys.Add(key);
        else Console.WriteLine("Unknown input: " + word);
    }
    // Hold replaces the whole held set, so a key not typed on this line is released for all of
    // this line's frames.
    Input.Hold(fire, keys.ToArray());
    for (int i = 0; i < frames; i++) Engine.Frame();
}
foreach (GameObject g in Engine.Scene) Console.WriteLine(g.name + " " + g.transform.position);
