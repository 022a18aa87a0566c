// The host's part of the Unity player (Unity itself is not rebuilt): it registers the game's scene list,
// loads the scene asked for (default 0) and runs frames until the game quits or the count is reached.
// Scenes are not written: each scene holds its start objects and the few serialized values its start path reads;
// every other serialized component field gets a blank object from the stand-in's scene loader.
// Usage: dotnet run --project example -- [scene] [frames]
using System;
using System.Linq;
using System.Reflection;
using NowhereProphet;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy.Views;
using NowhereProphet.GameEvents;
using NowhereProphet.Intro;
using NowhereProphet.Menu;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Program
{
    public static int Main(string[] args)
    {
        int scene = args.Length > 0 ? int.Parse(args[0]) : 0;
        int frames = args.Length > 1 ? int.Parse(args[1]) : 3600;
        RegisterScenes();
        if (!new[] { 0, 1, 2, 3, 5, 6, 8 }.Contains(scene))
        {
            Console.Error.WriteLine($"Scene {scene} is not in the game's scene list.");
            return 2;
        }

        SceneManager.LoadScene(scene);
        int ran = EngineHost.RunFrames(frames);
        Console.WriteLine($"Ran {ran} frames; {(EngineHost.QuitRequested ? "the game quit" : "the frame count was reached")}.");
        return 0;
    }

    // The game's scene list, from its own LoadScene calls.
    public static void RegisterScenes()
    {
        EngineHost.RegisterStartClasses(typeof(IntroVideoController), typeof(MenuController), typeof(GameController), typeof(ConvoyHolder),
            typeof(EndScreenController), typeof(ErrorScreenController), typeof(WarningScreenController), typeof(IntroController));
        EngineHost.RegisterUnsetField(typeof(PaginatedFollowerViewInteractive), "cardCount");
        EngineHost.RegisterScene(0, "IntroVideo", () =>
        {
            new GameObject("TooltipManager", typeof(TooltipManager));
            var movie = new GameObject("Movie", typeof(RawImage), typeof(VideoPlayer), typeof(IntroVideoMovie));
            movie.GetComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("Video/Intro");
            var intro = new GameObject("IntroVideo").AddComponent<IntroVideoController>();
            intro.movies = new[] { movie.GetComponent<IntroVideoMovie>() };
            intro.sceneToLoad = 1;
        });
        EngineHost.RegisterScene(1, "Menu", () =>
        {
            Ui();
            new GameObject("Menu", typeof(MenuController));
        });
        EngineHost.RegisterScene(2, "Game", () =>
        {
            Ui();
            new GameObject("Game", typeof(GameController), typeof(GameStateMachine), typeof(ConflictController), typeof(CommandHandler),
                typeof(EnemyAI), typeof(TravelController), typeof(GameEventController), typeof(ConvoyHolder));
            new GameObject("PrefabPool", typeof(PrefabPoolManager));
            new GameObject("RoadView", typeof(RoadView), typeof(Animator));
            new GameObject("RestView", typeof(RestView), typeof(Animator));
            var camp = new GameObject("CampBackground").AddComponent<CampBackgroundView>();
            Set(camp, "foregrounds", new[] { new GameObject("ForegroundLeft").AddComponent<Image>(), new GameObject("ForegroundRight").AddComponent<Image>() });
            Set(camp, "charImage", Resources.LoadAll<Sprite>("Sprites/Camp").ToList());
            var travelSound = new GameObject("TravelSound").AddComponent<AudioSource>();
            travelSound.clip = Resources.Load<AudioClip>("Audio/Travel");
            Set(new GameObject("ConstantSound").AddComponent<ConstantSound>(), "audioClips", new[] { travelSound });
        });
        EngineHost.RegisterScene(3, "EndScreen", () => { Ui(); new GameObject("EndScreen", typeof(EndScreenController)); });
        EngineHost.RegisterScene(5, "ErrorScreen", () => { Ui(); new GameObject("ErrorScreen", typeof(ErrorScreenController)); });
        EngineHost.RegisterScene(6, "FirstPlayWarning", () => { Ui(); new GameObject("Warning", typeof(WarningScreenController)); });
        EngineHost.RegisterScene(8, "IntroText", () => { Ui(); new GameObject("IntroText", typeof(IntroController)); });
    }

    // What every scene of the game holds: the event system, the screen and tooltip managers.
    static void Ui()
    {
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        new GameObject("ScreenManager", typeof(ScreenManager));
        new GameObject("TooltipManager", typeof(TooltipManager));
        new GameObject("PauseMenu", typeof(PauseMenu)).SetActive(false);
    }

    static void Set(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
}
