// The example host: it loads the start menu, then plays the game from typed commands, one a line
// (README.md lists them), running the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Register(name => Console.WriteLine($"scene: {name}"));
Host.Boot("Start Menu");

string line;
while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case null:
            break;
        case "seed" when words.Length == 2 && int.TryParse(words[1], out var seed):
            UnityEngine.Random.InitState(seed);
            break;
        case "click" when words.Length is 2 or 3 && Click(words[1], words.Skip(2).ToArray()):
            break;
        case "frames" when words.Length >= 2 && int.TryParse(words[1], out var count) && Hold(words.Skip(2), out var axes, out var pressed):
            for (int i = 0; i < count && !Host.QuitRequested; i++)
            {
                Host.Frame(axes, i == 0 ? pressed : null);
            }
            break;
        case "show":
            Console.WriteLine($"time {Time.time:F2}, scene {Host.ActiveScene}");
            foreach (var root in Host.Roots)
            {
                Show(root, 0);
            }
            break;
        default:
            Console.WriteLine($"skipped: {line}");
            break;
    }
}
if (Host.QuitRequested)
{
    Console.WriteLine("quit");
}

// What a button of the active scene does: a public method of its loadScene, in one frame.
static bool Click(string method, string[] arguments)
{
    var menu = UnityEngine.Object.FindObjectsOfType<loadScene>().FirstOrDefault();
    var action = typeof(loadScene).GetMethod(method);
    if (!menu || action == null || action.GetParameters().Length != arguments.Length)
    {
        return false;
    }
    action.Invoke(menu, arguments);
    if (!Host.QuitRequested)
    {
        Host.Frame();
    }
    return true;
}

// AXIS=VALUE words hold an axis; any other word is a button or key pressed.
static bool Hold(IEnumerable<string> words, out Dictionary<string, float> axes, out List<string> pressed)
{
    axes = new Dictionary<string, float>();
    pressed = new List<string>();
    foreach (var word in words)
    {
        var parts = word.Split('=');
        if (parts.Length == 1)
        {
            pressed.Add(word);
        }
        else if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            axes[parts[0]] = value;
        }
        else
        {
            return false;
        }
    }
    return true;
}

static void Show(GameObject shown, int depth)
{
    var at = shown.transform.position;
    var off = shown.GetComponents<Behaviour>().Where(b => !b.enabled).Select(b => b.GetType().Name)
        .Concat(shown.GetComponents<Renderer>().Where(r => !r.enabled).Select(r => r.GetType().Name))
        .Prepend(shown.activeSelf ? null : "inactive")
        .Where(name => name != null)
        .ToList();
    var text = shown.GetComponent<TextMeshProUGUI>();
    Console.WriteLine($"{new string(' ', depth * 2)}{shown.name} ({at.x:F2}, {at.y:F2}) {shown.transform.rotation.eulerAngles.z:0.#}°"
        + (off.Count > 0 ? " off: " + string.Join(", ", off) : "")
        + (text ? $" \"{text.text}\"" : ""));
    if (shown.activeSelf)
    {
        foreach (Transform child in shown.transform)
        {
            Show(child.gameObject, depth + 1);
        }
    }
}
