// The host's part of the Unity player (Unity itself is not rebuilt): it registers the game's scene list,
// loads the scene asked for (default 0) and runs frames until the game quits or the count is reached.
// Scenes are not written: each scene holds its start objects and the few serialized values its start path reads;
// every other serialized component field gets a blank object from the stand-in's scene loader.
// Usage: dotnet run --project example -- [scene] [frames]
using System;
using System.Linq;
using System.Reflection;
using Nortevik.Localization;
using NowhereProphet;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Cards;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Convoy.Views;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Views;
using NowhereProphet.Help;
using NowhereProphet.Intro;
using NowhereProphet.Menu;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Main reads the scene index and frame count, registers every scene, checks the index, loads that
/// scene and runs frames. It exits with 2 when the scene is not in the list and with 0 after the
/// run.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // int.Parse throws a FormatException on a non-numeric argument, so a bad scene or frame
        // count ends the run before any scene is registered. With no arguments, scene 0 runs for
        // 3600 frames.
        int scene = args.Length > 0 ? int.Parse(args[0]) : 0;
        int frames = args.Length > 1 ? int.Parse(args[1]) : 3600;
        RegisterScenes();
        // This list must match the indexes passed to RegisterScene below, and 4 is in neither. For
        // example, an argument of 4 prints the error and returns exit code 2 without loading any
        // scene.
        if (!new[] { 0, 1, 2, 3, 5, 6, 7, 8 }.Contains(scene))
        {
            Console.Error.WriteLine($"Scene {scene} is not in the game's scene list.");
            return 2;
        }

        SceneManager.LoadScene(scene);
        // The count that RunFrames returns is printed as is. QuitRequested alone decides which of
        // the two endings the message names.
        int ran = EngineHost.RunFrames(frames);
        // The active scene is read after the run, so the message names the scene the game ended
        // in, which can differ from the one loaded (IntroVideo, for instance, has sceneToLoad set
        // to 1).
        Console.WriteLine($"Ran {ran} frames, now in scene {SceneManager.GetActiveScene().buildIndex} ({SceneManager.GetActiveScene().name}); {(EngineHost.QuitRequested ? "the game quit" : "the frame count was reached")}.");
        return 0;
    }

    // The game's scene list, from its own LoadScene calls.
    public static void RegisterScenes()
    {
        // Eight types are passed: the controller of each builder below that creates one, plus
        // ConvoyHolder, which the Game scene carries next to GameController. Credits creates no
        // controller of its own.
        EngineHost.RegisterStartClasses(typeof(IntroVideoController), typeof(MenuController), typeof(GameController), typeof(ConvoyHolder),
            typeof(EndScreenController), typeof(ErrorScreenController), typeof(WarningScreenController), typeof(IntroController));
        EngineHost.RegisterSceneValue(typeof(PaginatedFollowerViewInteractive), "cardCount", null);
        // One array serves both views, so CardViewVisuals and BoardFollowerView get the same three
        // Sprite objects, in the order Blessed, Wounded, Dying.
        var woundSprites = new[] { "Blessed", "Wounded", "Dying" }.Select(n => new Sprite { name = n }).ToArray();
        EngineHost.RegisterSceneValue(typeof(CardViewVisuals), "woundSprites", woundSprites);
        EngineHost.RegisterSceneValue(typeof(BoardFollowerView), "woundSprites", woundSprites);
        // These two prefab fields are given the Type objects of BuffMiniView and PowerMiniView,
        // not component instances.
        EngineHost.RegisterSceneValue(typeof(BuffMiniListView), "buffViewPrefab", typeof(BuffMiniView));
        EngineHost.RegisterSceneValue(typeof(BuffMiniListView), "powerViewPrefab", typeof(PowerMiniView));
        EngineHost.RegisterBlankWith(typeof(LocalizedTextMeshProUGUI), typeof(TextMeshProUGUI)); // a localized label is on a text
        EngineHost.RegisterBlankWith(typeof(PaginatedViewAnimator), typeof(CanvasGroup));
        EngineHost.RegisterBlankWith(typeof(CardViewButtonAnimator), typeof(CanvasGroup));
        EngineHost.RegisterBlankWith(typeof(PopupWindowAnimator), typeof(Animator));
        EngineHost.RegisterScene(0, "IntroVideo", () =>
        {
            // Unlike every other scene, IntroVideo does not call Ui. It gets a TooltipManager of
            // its own but no EventSystem, ScreenManager or PauseMenu.
            new GameObject("TooltipManager", typeof(TooltipManager));
            var movie = new GameObject("Movie", typeof(RawImage), typeof(VideoPlayer), typeof(IntroVideoMovie));
            // Resources.Load returns null when nothing of type VideoClip is at Video/Intro, and
            // the player is then left without a clip.
            movie.GetComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("Video/Intro");
            var intro = new GameObject("IntroVideo").AddComponent<IntroVideoController>();
            // The one movie is the IntroVideoMovie on the Movie object, which also carries the
            // RawImage and VideoPlayer set up above.
            intro.movies = new[] { movie.GetComponent<IntroVideoMovie>() };
            // 1 is the index registered below as Menu.
            intro.sceneToLoad = 1;
        });
        EngineHost.RegisterScene(1, "Menu", () =>
        {
            Ui();
            new GameObject("Menu", typeof(MenuController));
            // Range(0, 6) yields 0 to 5, so six bars named CostBar0 to CostBar5 go into costBars
            // in that order. The Game scene repeats this block.
            Set(new GameObject("DeckStats").AddComponent<ConflictCardDeckStats>(), "costBars",
                Enumerable.Range(0, 6).Select(cost => new GameObject("CostBar" + cost).AddComponent<FillableBarView>()).ToArray());
            // pages takes every HelpArchivePage found under HelpArchive in Resources. btnPrefab
            // takes the HelpArchivePageButton component loaded from Prefabs.
            var help = new GameObject("HelpArchive").AddComponent<HelpArchiveManager>();
            help.pages = Resources.LoadAll<HelpArchivePage>("HelpArchive");
            help.btnPrefab = Resources.Load<HelpArchivePageButton>("Prefabs/HelpArchivePageButton");
        });
        EngineHost.RegisterScene(2, "Game", () =>
        {
            Ui();
            var game = new GameObject("Game", typeof(GameController), typeof(GameStateMachine), typeof(ConflictController), typeof(CommandHandler),
                typeof(TravelController), typeof(GameEventController), typeof(ConvoyHolder));
            new GameObject("EnemyAI", typeof(EnemyAI), typeof(CommandHandler)).transform.SetParent(game.transform); // the AI simulates on a handler of its own
            new GameObject("PrefabPool", typeof(PrefabPoolManager));
            new GameObject("RoadView", typeof(RoadView), typeof(Animator));
            new GameObject("RestView", typeof(RestView), typeof(Animator));
            new GameObject("Shop", typeof(BuildingScreenShop));
            new GameObject("Recruiting", typeof(BuildingScreenRecruiting));
            new GameObject("Teacher", typeof(BuildingScreenTeacher));
            var talents = new GameObject("TalentLayout", typeof(RectTransform)).AddComponent<TalentOptionLayout>(); // the prophet screen's talents level the prophet up
            Set(talents, "levelUpOnLearn", true);
            // talentLayout gets the same TalentOptionLayout instance whose levelUpOnLearn was just
            // set, not a blank one.
            Set(new GameObject("OperatorLevelling").AddComponent<OperatorDetailsLevelling>(), "talentLayout", talents);
            Set(new GameObject("DeckStats").AddComponent<ConflictCardDeckStats>(), "costBars",
                Enumerable.Range(0, 6).Select(cost => new GameObject("CostBar" + cost).AddComponent<FillableBarView>()).ToArray());
            var followers = new GameObject("Followers").AddComponent<FollowerView>();
            // SetParent with false keeps the child's local position, rotation and scale instead of
            // preserving its world placement.
            var followerCards = new GameObject("FollowerCards", typeof(RectTransform), typeof(PaginatedFollowerViewInteractive));
            followerCards.transform.SetParent(followers.transform, false); // shown with its screen, a grid of 3 x 2 cards
            // The three fields are set through the closed generic base type because GetField on
            // the derived runtime type, which Set uses, does not return private fields declared by
            // a base class. If a name is not found here, GetField returns null and SetValue throws
            // a NullReferenceException.
            foreach (var (field, value) in new (string, object)[] { ("fixedCardCount", true), ("numCardsX", 3), ("numCardsY", 2) })
                typeof(PaginatedView<NowhereProphet.Convoy.Follower, CardFollowerViewInteractive>).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(followerCards.GetComponent<PaginatedFollowerViewInteractive>(), value);
            // paginatedCards points at the component on the child object, so the follower view and
            // its card grid are linked both by field and by hierarchy.
            Set(followers, "paginatedCards", followerCards.GetComponent<PaginatedFollowerViewInteractive>());
            // optionButtons gets the four buttons that EventOptionButtons builds, each with a
            // TextMeshProUGUI label child.
            Set(new GameObject("GameEventView").AddComponent<GameEventView>(), "optionButtons", EventOptionButtons());
            var conflictView = new GameObject("ConflictView").AddComponent<ConflictView>();
            var phase = new GameObject("PhaseButton", typeof(RectTransform)).AddComponent<ConflictPhaseButton>(); // its button calls ButtonClicked, as the scene wires it
            // The clickable Button sits on its own child of PhaseButton. The same instance is
            // stored in the phase button's button field and given the listener.
            var phaseClick = new GameObject("Button", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
            phaseClick.transform.SetParent(phase.transform, false);
            phaseClick.onClick.AddListener(phase.ButtonClicked);
            Set(phase, "button", phaseClick);
            conflictView.conflictPhaseButton = phase;
            var camp = new GameObject("CampBackground").AddComponent<CampBackgroundView>();
            // The two foreground images are stored left first, right second.
            Set(camp, "foregrounds", new[] { new GameObject("ForegroundLeft").AddComponent<Image>(), new GameObject("ForegroundRight").AddComponent<Image>() });
            // LoadAll returns every Sprite under Sprites/Camp, and ToList turns that array into a
            // List before Set stores it.
            Set(camp, "charImage", Resources.LoadAll<Sprite>("Sprites/Camp").ToList());
            var travelSound = new GameObject("TravelSound").AddComponent<AudioSource>();
            travelSound.clip = Resources.Load<AudioClip>("Audio/Travel");
            // audioClips gets AudioSource components, here the single TravelSound source holding
            // the clip from Audio/Travel.
            Set(new GameObject("ConstantSound").AddComponent<ConstantSound>(), "audioClips", new[] { travelSound });
        });
        EngineHost.RegisterScene(3, "EndScreen", () =>
        {
            Ui();
            var end = new GameObject("EndScreen").AddComponent<EndScreenController>();
            var show = new GameObject("ShowAnim").AddComponent<Animation>();
            // The clip is built in code, named EndScreenShow and 0.5 seconds long, and handed to
            // showAnim through Set.
            show.clip = new AnimationClip { name = "EndScreenShow", length = 0.5f };
            Set(end, "showAnim", show);
            new GameObject("GameStats").AddComponent<GameStatsView>();
        });
        EngineHost.RegisterScene(5, "ErrorScreen", () => { Ui(); new GameObject("ErrorScreen", typeof(ErrorScreenController)); });
        EngineHost.RegisterScene(6, "FirstPlayWarning", () => { Ui(); new GameObject("Warning", typeof(WarningScreenController)); });
        // Credits passes Ui itself as its builder, so it holds only the shared objects.
        EngineHost.RegisterScene(7, "Credits", Ui);
        EngineHost.RegisterScene(8, "IntroText", () => { Ui(); new GameObject("IntroText", typeof(IntroController)); });
    }

    // What every scene of the game holds: the event system, the screen and tooltip managers.
    static void Ui()
    {
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        new GameObject("ScreenManager", typeof(ScreenManager));
        new GameObject("TooltipManager", typeof(TooltipManager));
        // The pause menu is deactivated right after it is built, so each scene starts with it
        // inactive.
        new GameObject("PauseMenu", typeof(PauseMenu)).SetActive(false);
    }

    // The event screen's option buttons, each with its label.
    public static Button[] EventOptionButtons() => Enumerable.Range(0, 4).Select(i =>
    {
        // The buttons are named Option0 to Option3. Each label is parented with false, so it keeps
        // its local transform under its button.
        var button = new GameObject("Option" + i, typeof(RectTransform), typeof(Button));
        new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
        return button.GetComponent<Button>();
    }).ToArray();

    /// <summary>
    /// Looks up a public or private instance field on the component's runtime type and stores the
    /// value unconverted. An unknown name gives a null FieldInfo and a NullReferenceException, and
    /// a value of the wrong type gives an ArgumentException. Private fields of base classes are not
    /// found.
    /// </summary>
    static void Set(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
}
