// The host's part of the Unity player (Unity itself is not rebuilt): it registers the game's scene list,
// loads the scene asked for (default 0) and runs frames until the game quits or the count is reached.
// Usage: dotnet run --project example -- [scene] [frames]
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    // What each scene index holds, from the game's own LoadScene calls: the objects and their start classes.
    static readonly (int index, string name, string[][] objects)[] Scenes =
    {
        (0, "IntroVideo", new[] { new[] { "IntroVideoController" }, new[] { "TooltipManager" } }),
        (1, "Menu", new[] { new[] { "MenuController" }, new[] { "ScreenManager" }, new[] { "TooltipManager" } }),
        (2, "Game", new[] { new[] { "GameController", "GameStateMachine", "ConflictController", "CommandHandler", "EnemyAI", "TravelController", "GameEventController" }, new[] { "ConvoyHolder" }, new[] { "ScreenManager" }, new[] { "TooltipManager" } }),
        (3, "EndScreen", new[] { new[] { "EndScreenController" } }),
        (5, "ErrorScreen", new[] { new[] { "ErrorScreenController" } }),
        (6, "FirstPlayWarning", new[] { new[] { "WarningScreenController" } }),
        (8, "IntroText", new[] { new[] { "IntroController" } }),
    };

    public static int Main(string[] args)
    {
        int scene = args.Length > 0 ? int.Parse(args[0]) : 0;
        int frames = args.Length > 1 ? int.Parse(args[1]) : 3600;
        Assembly game = Assembly.Load("NowhereProphet");

        string missing = null;
        foreach (var (index, name, objects) in Scenes)
        {
            Type[][] types = objects.Select(o => o.Select(n => Find(game, n)).ToArray()).ToArray();
            if (index == scene)
                missing = string.Join(", ", objects.SelectMany(o => o).Where(n => Find(game, n) == null));
            if (types.Any(o => o.Any(t => t == null)))
                continue;
            EngineHost.RegisterScene(index, name, () =>
            {
                new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));
                foreach (Type[] components in types)
                    new GameObject(components[0].Name, components);
            });
        }

        if (!string.IsNullOrEmpty(missing))
        {
            Console.Error.WriteLine($"Scene {scene}: {missing} is not built yet.");
            return 2;
        }
        if (!Scenes.Any(s => s.index == scene))
        {
            Console.Error.WriteLine($"Scene {scene} is not in the game's scene list.");
            return 2;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        int ran = EngineHost.RunFrames(frames);
        Console.WriteLine($"Ran {ran} frames; {(EngineHost.QuitRequested ? "the game quit" : "the frame count was reached")}.");
        return 0;
    }

    static Type Find(Assembly game, string name) =>
        game.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
}
