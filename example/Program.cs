using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The host: builds the main scene, runs frames, prints each screen change, and takes `tap <object name>` and
// `wait <seconds>` from stdin; at the end of input it quits as the player would.
public static class Program
{
    static UIScreenType? shown;
    static GameObject root;

    public static int Main()
    {
        root = MainScene.Build();
        // A small map is often placed within the tap that starts the match: look at the screen once more when
        // spawning completes (this handler runs before the loading screen's own, which then opens the game).
        AIManager.Instance.SpawnCompleted += Check;
        Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            if (parts[0] == "tap")
                Tap(arg);
            else if (parts[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                for (float t = 0; t < seconds - 1e-4f; t += 0.02f)
                    Frame();
            else
                Console.WriteLine("unknown command: " + line);
        }
        Engine.Quit();
        return 0;
    }

    static void Tap(string name)
    {
        var target = GameObject.Find(name);
        var button = target == null ? null : target.GetComponent<Button>();
        // Same-named buttons (the achievement rows' collectButton): the first one that takes a tap.
        if (button == null || !button.isActiveAndEnabled || !button.interactable)
            button = root.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name && b.isActiveAndEnabled && b.interactable) ?? button;
        if (button == null)
            Console.WriteLine(target == null ? "nothing active named " + name : name + " has no Button");
        else if (!button.isActiveAndEnabled || !button.interactable)
            Console.WriteLine(name + " is not interactable");
        else
            button.onClick.Invoke();
        Check();
    }

    static void Frame()
    {
        Engine.Frame();
        Check();
    }

    static void Check()
    {
        var controller = UIScreenController.Instance;
        if (controller != null && controller.CurrentScreenType != shown)
        {
            shown = controller.CurrentScreenType;
            Console.WriteLine("screen: " + shown);
        }
    }
}
