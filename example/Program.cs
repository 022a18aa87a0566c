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
        Console.WriteLine($"Ran {ran} frames, now in scene {SceneManager.GetActiveScene().buildIndex} ({SceneManager.GetActiveScene().name}); {(EngineHost.QuitRequested ? "the game quit" : "the frame count was reached")}.");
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
            new GameObject("Button", typeof(RectTransform), typeof(Button)); // the blank that the scene's other buttons share
            Own<Button>(new GameObject("GameModeSelect").AddComponent<GameModeSelectScreen>(), "btnNextMode", "btnContinue");
            Own<Button>(new GameObject("LoadoutOverview").AddComponent<LoadoutOverviewScreen>(), "changeClass", "changeConvoy", "renameButton", "startGameButton");
            Own<Button>(new GameObject("LoadoutClass").AddComponent<LoadoutClassScreen>(), "selectButton:SelectClass");
            Own<Button>(new GameObject("LoadoutConvoy").AddComponent<LoadoutConvoyScreen>(), "selectButton:SelectConvoy");
            new GameObject("PageAnimator", typeof(RectTransform), typeof(CanvasGroup), typeof(PaginatedViewAnimator));
            Set(new GameObject("DeckStats").AddComponent<ConflictCardDeckStats>(), "costBars",
                Enumerable.Range(0, 6).Select(cost => new GameObject("CostBar" + cost).AddComponent<FillableBarView>()).ToArray());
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
            new GameObject("Button", typeof(RectTransform), typeof(Button)); // the blank that the scene's other buttons share
            Own<Button>(new GameObject("RestView", typeof(RestView), typeof(Animator)).GetComponent<RestView>(), "healLeaderButton", "healConvoyButton");
            Own<Button>(new GameObject("Teacher").AddComponent<BuildingScreenTeacher>(), "btnLevelUp", "btnForgetCard");
            new GameObject("LocalizedText", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LocalizedTextMeshProUGUI)); // a localized label is on a text
            Set(new GameObject("DeckStats").AddComponent<ConflictCardDeckStats>(), "costBars",
                Enumerable.Range(0, 6).Select(cost => new GameObject("CostBar" + cost).AddComponent<FillableBarView>()).ToArray());
            var buffList = new GameObject("BuffMiniList").AddComponent<BuffMiniListView>();
            Set(buffList, "powerViewPrefab", new GameObject("PowerMiniView", typeof(RectTransform)).AddComponent<PowerMiniView>());
            Set(buffList, "buffViewPrefab", new GameObject("BuffMiniView", typeof(RectTransform)).AddComponent<BuffMiniView>());
            Set(new GameObject("CardVisuals", typeof(RectTransform)).AddComponent<CardViewVisuals>(), "woundSprites", new[] { "Blessed", "Wounded", "Dying" }.Select(n => new Sprite { name = n }).ToArray());
            // the shop's own cargo grid and each details view with its own action button; the other screens' cargo grids share a blank
            new GameObject("CargoGrid", typeof(CargoGridManager));
            var shopGrid = new GameObject("ShopCargoGrid").AddComponent<CargoGridManager>();
            Set(new GameObject("Shop").AddComponent<BuildingScreenShop>(), "cargoGrid", shopGrid);
            var details = new CargoDetailsView[] { new GameObject("RewardCardDetails").AddComponent<RewardCardDetailsView>(), new GameObject("CargoDetails").AddComponent<CargoDetailsView>(), new GameObject("ShopCargoDetails").AddComponent<CargoDetailsView>() };
            foreach (var view in details)
                typeof(CargoDetailsView).GetField("actionButton", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, new GameObject("ActionButton", typeof(RectTransform)).AddComponent<Button>());
            Set(shopGrid, "cargoDetails", details[2]);
            var recruiting = new GameObject("Recruiting").AddComponent<BuildingScreenRecruiting>();
            var recruits = new GameObject("RecruitCards", typeof(RectTransform), typeof(PaginatedCardBuyableView));
            recruits.transform.SetParent(recruiting.transform, false); // shown with its screen
            Set(recruiting, "paginatedCards", recruits.GetComponent<PaginatedCardBuyableView>());
            var followers = new GameObject("Followers").AddComponent<FollowerView>();
            var followerCards = new GameObject("FollowerCards", typeof(RectTransform), typeof(PaginatedFollowerViewInteractive));
            followerCards.transform.SetParent(followers.transform, false); // shown with its screen, a grid of 3 x 2 cards
            var followerCard = new GameObject("FollowerCard", typeof(RectTransform)).AddComponent<CardFollowerViewInteractive>(); // each card with its own rename button
            var renameButton = new GameObject("RenameButton", typeof(RectTransform), typeof(Button));
            renameButton.transform.SetParent(followerCard.transform, false);
            Set(followerCard, "renameButton", renameButton.GetComponent<Button>());
            foreach (var (field, value) in new (string, object)[] { ("fixedCardCount", true), ("numCardsX", 3), ("numCardsY", 2), ("elementPrefab", followerCard) })
                typeof(PaginatedView<NowhereProphet.Convoy.Follower, CardFollowerViewInteractive>).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(followerCards.GetComponent<PaginatedFollowerViewInteractive>(), value);
            Set(followers, "paginatedCards", followerCards.GetComponent<PaginatedFollowerViewInteractive>());
            var prophetStats = new GameObject("ProphetStats", typeof(RectTransform)).AddComponent<OperatorStatsView>(); // the prophet screen's stats, with their own name label
            var prophetName = new GameObject("Name", typeof(RectTransform), typeof(TextMeshProUGUI));
            prophetName.transform.SetParent(prophetStats.transform, false);
            Set(prophetStats, "nameText", prophetName.GetComponent<TextMeshProUGUI>());
            Set(new GameObject("GameEventView").AddComponent<GameEventView>(), "optionButtons", EventOptionButtons());
            var conflictView = new GameObject("ConflictView").AddComponent<ConflictView>(); // one side view per side, each with its grid, leader and hands
            conflictView.playerSideView = SideView("Player");
            conflictView.enemySideView = SideView("Enemy");
            var camp = new GameObject("CampBackground").AddComponent<CampBackgroundView>();
            Set(camp, "foregrounds", new[] { new GameObject("ForegroundLeft").AddComponent<Image>(), new GameObject("ForegroundRight").AddComponent<Image>() });
            Set(camp, "charImage", Resources.LoadAll<Sprite>("Sprites/Camp").ToList());
            var travelSound = new GameObject("TravelSound").AddComponent<AudioSource>();
            travelSound.clip = Resources.Load<AudioClip>("Audio/Travel");
            Set(new GameObject("ConstantSound").AddComponent<ConstantSound>(), "audioClips", new[] { travelSound });
        });
        EngineHost.RegisterScene(3, "EndScreen", () =>
        {
            Ui();
            new GameObject("Text", typeof(RectTransform), typeof(TextMeshProUGUI)); // the blank that the scene's other texts share
            var end = new GameObject("EndScreen").AddComponent<EndScreenController>();
            Own<TextMeshProUGUI>(end, "header");
            var show = new GameObject("ShowAnim").AddComponent<Animation>();
            show.clip = new AnimationClip { name = "EndScreenShow", length = 0.5f };
            Set(end, "showAnim", show);
            Own<TextMeshProUGUI>(new GameObject("GameStats").AddComponent<GameStatsView>(), "labels", "values");
        });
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

    static SideViewManager SideView(string side)
    {
        var view = new GameObject(side + "Side").AddComponent<SideViewManager>();
        view.gridView = new GameObject(side + "Grid").AddComponent<GridViewManager>();
        view.leaderView = new GameObject(side + "Leader").AddComponent<LeaderView>();
        Own<DeckView>(view, "convoyHandView", "leaderHandView");
        return view;
    }

    // Elements of their own ("field" or "field:ObjectName"), as each button or text of a real scene is its own object.
    static void Own<T>(Component component, params string[] fields) where T : Component
    {
        foreach (string[] field in fields.Select(f => f.Split(':')))
            Set(component, field[0], new GameObject(field[field.Length - 1], typeof(RectTransform)).AddComponent<T>());
    }

    // The event screen's option buttons, each with its label.
    public static Button[] EventOptionButtons() => Enumerable.Range(0, 4).Select(i =>
    {
        var button = new GameObject("Option" + i, typeof(RectTransform), typeof(Button));
        new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
        return button.GetComponent<Button>();
    }).ToArray();

    static void Set(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
}
