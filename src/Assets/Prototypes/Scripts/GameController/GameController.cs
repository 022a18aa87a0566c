/*
 * Runs one play session in the game scene. Once the loading screen finishes, it wires up the
 * conflict, travel and event sub-controllers, builds the factories, then either loads a saved run
 * or creates a new one from values passed through DataTransfer. Finally it puts the state machine
 * into the stored start state. Sub-controllers never switch states themselves: they raise events
 * that this class forwards to the GameStateMachine, or that end the game or request a save. Saves
 * are five keyed files with backups, and the initialized flag gates every save, so nothing is
 * written before setup has completed.
 */
using NowhereProphet.Conflict;
using NowhereProphet.GameEvents;
using NowhereProphet.Menu;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Views;
using Nortevik.ScriptableObjectDatabase;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using LoadoutClassData = NowhereProphet.AssetPrototypes.LoadoutClassData;
using LoadoutClassDatabase = NowhereProphet.AssetPrototypes.LoadoutClassDatabase;
using LoadoutConvoyData = NowhereProphet.AssetPrototypes.LoadoutConvoyData;
using LoadoutConvoyDatabase = NowhereProphet.AssetPrototypes.LoadoutConvoyDatabase;
using Stats = Nortevik.Stats;

namespace NowhereProphet
{
    // :NOTE: When starting from a loaded convoy, the convoy controller first restores to the last 
    // state. Then the game controller loads the other controllers' data, meaning execution order is 
    // vital.

    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Used only for a new game when DataTransfer holds no "startGameMode"; OnValidate resets
        /// it to Campaign.
        /// </summary>
        [SerializeField] private GameMode m_defaultGameMode;

        //The GameController is responsible for switching between the states of travel, conflict and events.
        //It should be the only class to refer to the three states and is central to the game logic.
        private bool initialized = false;
        /// <summary>
        /// Stays Travel for a new game; LoadConvoyData overwrites it with the saved state, and both
        /// IsInCombat and SetStartingState read it after that.
        /// </summary>
        private GameStateName startState = GameStateName.Travel;
        /// <summary>
        /// Taken from a component on the same GameObject in InitStateMachine, not created here.
        /// </summary>
        private GameStateMachine stateMachine;

        private ConflictController conflictController;
        private GameEventController gameEventController;
        private TravelController travelController;

        /// <summary>
        /// Shared singleton holding the run's convoy data; it is also a source of onEndGame.
        /// </summary>
        private ConvoyHolder convoy;

        private FollowerFactory followerFactory;
        private GameEventFactory gameEventFactory;
        private EquipmentFactory equipmentFactory;
        private OperatorFactory operatorFactory;
        private RewardFactory rewardFactory;
        private EnemyFactory enemyFactory;

        /// <summary>
        /// Both flags are overwritten in Start, so their inspector values do not reach runtime;
        /// m_autoLoad then stays false, and loading depends only on the "loadGame" transfer value.
        /// </summary>
        [SerializeField] private bool m_autoLoad = true;
        [SerializeField] private bool m_autoSave = true;

        /// <summary>
        /// Fallback for a new game when no "startDifficulty" was passed; OnValidate resets it to
        /// Normal.
        /// </summary>
        [SerializeField] private Difficulty m_defaultDifficulty = Difficulty.Normal;

        private void Start()  
        {
            m_autoLoad = false;
            m_autoSave = true;
            ScreenManager.SetFadeToBlack();
            StartCoroutine(DoGameStart());
        }

        private IEnumerator DoGameStart()
        {
            // Waits frame by frame until the loading screen reports it is done, so setup never
            // runs while a scene is still loading.
            while (LoadingScreenController.IsLoading)
                yield return null;

            Init();

            // Short real-time pause, unaffected by Time.timeScale, between setup and entering the
            // first state.
            yield return new WaitForSecondsRealtime(0.05f);
            SetStartingState();
        }
            
        private void Init()
        {
            // A successful setup makes later calls no-ops.
            if (initialized)
                return;

            GameServiceHelper.InitServices();

            // Sub-controllers are fetched first because InitStateMachine builds the game states
            // from them and AttachToSubControllerEvents subscribes to them.
            InitSubControllers();
            InitStateMachine();

            AttachToSubControllerEvents();

            InitFactories();
            // If loading fails, including from the backup, setup stops here with initialized still
            // false, so views are not built and DoSaveGame refuses to write.
            if (!GetGameData())
                return;

            // Event factory data is built from the event controller's data, which only exists
            // after loading or new-game creation.
            InitFactoriesPostLoad();

            InitSubControllerViews();

            initialized = true;
        }

        //Dictates how the state machine can go from one state to another
        private void InitStateMachine()
        {
            //GameController starts in init state, this sets it up to know where to go from there
            Dictionary<GameStateTransition, GameStateName> allowedTransitions = new Dictionary<GameStateTransition, GameStateName>
            {
				//travel
				{ new GameStateTransition(GameStateName.Init, GameStateCommand.InitTravel), GameStateName.Travel },
                { new GameStateTransition(GameStateName.Init, GameStateCommand.StartEvent), GameStateName.TravelEvent },
                { new GameStateTransition(GameStateName.Init, GameStateCommand.StartConflict), GameStateName.Conflict },
                { new GameStateTransition(GameStateName.Init, GameStateCommand.InitConflictEvent), GameStateName.ConflictEvent },

                //normal gameplay
                { new GameStateTransition(GameStateName.Travel, GameStateCommand.StartEvent), GameStateName.TravelEvent },
                { new GameStateTransition(GameStateName.TravelEvent, GameStateCommand.EndEvent), GameStateName.Travel },
                { new GameStateTransition(GameStateName.TravelEvent, GameStateCommand.StartConflict), GameStateName.Conflict },

                { new GameStateTransition(GameStateName.Conflict, GameStateCommand.StartEvent), GameStateName.ConflictEvent },
                { new GameStateTransition(GameStateName.Conflict, GameStateCommand.EndConflict), GameStateName.TravelEvent }, //can only go back to travel event

                { new GameStateTransition(GameStateName.ConflictEvent, GameStateCommand.EndEvent), GameStateName.Conflict },
                { new GameStateTransition(GameStateName.ConflictEvent, GameStateCommand.EndConflict), GameStateName.TravelEvent }, //can only go back to travel event

                //transitions to end are specifically not added here, as transitioning 
                //from anywhere to the end state is always legal
            };

            // Maps each reachable state name to its state object; Init and the end state have no
            // entry.
            Dictionary<GameStateName, IGameState> allowedStates = new Dictionary<GameStateName, IGameState>
            {
                { GameStateName.Conflict, new ConflictGameState(conflictController) },
                { GameStateName.Travel, new TravelGameState(travelController) },
                { GameStateName.TravelEvent, new TravelEventGameState(gameEventController, travelController) },
                { GameStateName.ConflictEvent, new ConflictEventGameState(gameEventController, conflictController) },
                //no end state, cause it just ends
            };

            stateMachine = GetComponent<GameStateMachine>();
            // The table is keyed by (current state, command); for example, from Conflict the
            // EndConflict command leads to TravelEvent.
            stateMachine.Init(allowedTransitions, allowedStates, GameStateName.Init);
        }


        private void InitSubControllers()
        {
            conflictController = GetComponent<ConflictController>();
            conflictController.Init();

            travelController = GetComponent<TravelController>();
            travelController.Init();

            gameEventController = GetComponent<GameEventController>();
            gameEventController.Init();

            convoy = ConvoyHolder.Instance;
        }


        //All controllers will need the same methods attached to the same events, so add it here
        private void AttachToSubControllerEvents()
        {
            AttachToEvents(conflictController);
            AttachToEvents(travelController);
            AttachToEvents(gameEventController);
            // The convoy can end the game too, but only EndGame is attached to it.
            convoy.onEndGame += EndGame;
        }


        /// <summary>
        /// Each sub-controller can end the game, request a state change or request a save, and all
        /// three are routed through this object.
        /// </summary>
        private void AttachToEvents(IGameSubController subController)
        {
            subController.onEndGame += EndGame;
            subController.onSentStateCommand += HandleSentStateCommand;
            // DoSaveGame's optional flag lets a sub-controller ask for only conflict data to be
            // saved.
            subController.onSaveFullGame += DoSaveGame;
        }


        private void InitFactories()
        {
            // Name generation is set up before any factory is initialised.
            NameGenerator.Init();

            equipmentFactory = new EquipmentFactory();
            equipmentFactory.Init();
            rewardFactory = new RewardFactory();
            rewardFactory.Init();
            operatorFactory = new OperatorFactory();
            operatorFactory.Init();
            enemyFactory = new EnemyFactory();
            enemyFactory.Init();

            gameEventFactory = new GameEventFactory();
            gameEventFactory.Init();

            followerFactory = new FollowerFactory();
            followerFactory.Init();
        }


        //post Load because some builds need data distributed after load
        private void InitFactoriesPostLoad()
        {
            gameEventFactory.BuildData(gameEventController.GetData());
        }


        private void InitSubControllerViews()
        {
            conflictController.InitView();
            travelController.InitView();
            gameEventController.InitView();
        }


        private void SetStartingState()
        {
            // startState is Travel for a new game or the saved state after a load; each case sends
            // the matching Init-state command from InitStateMachine, and any other value leaves
            // the machine in Init.
            switch (startState)
            {
                case GameStateName.Travel: stateMachine.ChangeState(GameStateCommand.InitTravel); break;
                case GameStateName.TravelEvent: stateMachine.ChangeState(GameStateCommand.StartEvent); break;
                case GameStateName.Conflict: stateMachine.ChangeState(GameStateCommand.StartConflict); break;
                case GameStateName.ConflictEvent: stateMachine.ChangeState(GameStateCommand.InitConflictEvent); break;
            }
        }
        
        private void EndGame(GameOverReason reason)
        {
            Debug.Log("[GameController] Ending Game: " + reason);

            // Only the eight listed reasons count as a completed game. For example, FinalConquer
            // sets completedGame true, so "GamesCompleted" and "GamesEnded" are both incremented
            // and "GameOverWin" plays; any other reason only increments "GamesEnded".
            bool completedGame = false;
            switch(reason)
            {
                case GameOverReason.VictoryUnknown:
                case GameOverReason.FinalIsolated:
                case GameOverReason.FinalConquer:
                case GameOverReason.FinalCivilize:
                case GameOverReason.FinalSymbiosisOrder:
                case GameOverReason.FinalSymbiosisCivilization:
                case GameOverReason.FinalSurrender:
                case GameOverReason.FinalCorrupted:
                {
                    completedGame = true;
                } break;
            }

            GameScore endGameScore = new GameScore(ConvoyHolder.Instance, completedGame);
            int rawScore = endGameScore.GetTotal();

            // The score details, end reason and game mode are handed to the next scene through
            // DataTransfer.
            DataTransfer.Set("gameScoreDetails", endGameScore);
            GameAnalytics.SendEndGame(ConvoyHolder.Instance, completedGame, rawScore, reason);

            if (completedGame)
                Stats.GameStats.Increment(Stats.GameStatsScope.Total, "GamesCompleted");
                
            Stats.GameStats.Increment(Stats.GameStatsScope.Total, "GamesEnded");

            DataTransfer.Set("gameEndCode", (int)reason);
            DataTransfer.Set("startGameMode", (int)ConvoyHolder.Instance.GetGameMode());

            // Only daily challenge scores go to a leaderboard.
            if (ConvoyHolder.Instance.GetGameMode() == GameMode.DailyChallenge)
                UploadScore(rawScore);
            
            SoundManager.PlaySfx(completedGame ? "GameOverWin" : "GameOverLose");
            ScreenManager.TriggerFadeToBlack();
            // The delay lets the fade play before saves are deleted and the scene changes.
            Invoke("DoEndGameDelayed", 0.5f);
        }


        private void UploadScore(int score)
        {
            // A zero score is never uploaded.
            if (score == 0)
                return;

            // Without server time the age check cannot be made, so nothing is uploaded.
            if (!SbManagerProvider.Get<GameServiceManager>().Service.GetServerTimeUTC(out DateTime nowUTC))
                return;

            // TimeCheck turns the run's seed back into the challenge's start date; Config then
            // decides from that date and server time whether the score still counts, and which
            // leaderboard receives it.
            int seed = ConvoyHolder.Instance.GetRandomSeed();
            DateTime gameStart = TimeCheck.GetDateFromSeed(seed);

            if (Config.CanSaveDailyScore(gameStart, nowUTC))
            {
                string leaderboardName = Config.GetLeaderboardName(gameStart);
                SbManagerProvider.Get<GameServiceManager>().Service.UploadLeadeboardScore(leaderboardName, score);
            }
            else
            {
                Debug.LogWarning("Game started more than 2 weeks ago. Not saving score");
            }
        }



        private void DoEndGameDelayed()
        {
            // Autosave is turned off first, so OnDisable, which fires when the scene unloads, does
            // not write the finished run back to disk after it has been deleted.
            m_autoSave = false;
            DeleteSaveGame();
            // Progress is still saved, so meta-progress survives the deleted run.
            TriggerProgressSave();
            SceneManager.LoadScene(3);
        }


        private void HandleSentStateCommand(GameStateCommand command, GameStateParams parameters = null)
        {
            // The state machine checks the command against its transition table.
            stateMachine.ChangeState(command, parameters);
        }


        public void RestartGame()
        {
            // The restart reuses the current class and convoy loadouts; an empty ID falls back to
            // the database default.
            string convoyID = ConvoyHolder.Instance.GetConvoyLoadoutID();
            string classID = ConvoyHolder.Instance.GetClassLoadoutID();

            LoadoutClassData startingClassData;
            LoadoutConvoyData startingConvoyData;

            LoadoutClassDatabase classDatabase = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>(string.Empty);
            LoadoutConvoyDatabase convoyDatabase = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>(string.Empty);

            if (!string.IsNullOrEmpty(classID))
                startingClassData = classDatabase.GetByUnlockID(classID);
            else
                startingClassData = classDatabase.GetDefault();

            if (!string.IsNullOrEmpty(convoyID))
                startingConvoyData = convoyDatabase.GetByUnlockID(convoyID);
            else
                startingConvoyData = convoyDatabase.GetDefault();

            DataTransfer.Set("startLoadoutClass", startingClassData);
            DataTransfer.Set("startLoadoutConvoy", startingConvoyData);
            // Difficulty and prophet name carry over, and setting "loadGame" false makes the next
            // GetGameData create a new game instead of loading one.
            DataTransfer.Set("startDifficulty", (int)ConvoyHolder.Difficulty);
            DataTransfer.Set("startProphetName", convoy.prophet.name);
            DataTransfer.Set("loadGame", false);

            // Autosave is switched off and the saves are deleted before the scene loads, so the
            // old run cannot be resumed or re-saved by OnDisable.
            m_autoSave = false;
            DeleteSaveGame();
            LoadingScreenController.LoadScene(2);
        }


        //FocusLost isn't reliably called on mobile. Changing focus or quitting the game while in 
        //the main menu starts the game instead?!?! So use pause.
        private void OnApplicationPause(bool isPaused)
        {
            // Pausing, losing focus, disabling and quitting all funnel into DoAutoSave.
            if (isPaused)
                DoAutoSave();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
                DoAutoSave();
        }

        private void OnDisable()
        {
            DoAutoSave();
        }

        private void OnApplicationQuit()
        {
            DoAutoSave();
        }


        private void DoAutoSave()
        {
            // Nothing is saved while autosave is off or the debug console reports an error state.
            if (m_autoSave && !DebugConsoleLog.IsInErrorState())
                DoSaveGame();
        }


        #region Data
        private bool GetGameData()
        {
            // Because Start forces m_autoLoad false, this loads only when the previous scene set
            // "loadGame" true.
            if (DataTransfer.GetBool("loadGame") || m_autoLoad)
                return LoadGame();
            else
                return InitNewGame();
        }


        private bool InitNewGame()
        {
            // Each loadout is read from DataTransfer and falls back to the database default when
            // it is absent or of another type.
            LoadoutClassData loadoutClassData = GetLoadoutData<LoadoutClassData>("startLoadoutClass");
            if (loadoutClassData == null)
                loadoutClassData = GetDefaultClassLoadout();

            LoadoutConvoyData loadoutConvoyData = GetLoadoutData<LoadoutConvoyData>("startLoadoutConvoy");
            if (loadoutConvoyData == null)
                loadoutConvoyData = GetDefaultConvoyLoadout();

            GameMode gameMode;
            if (DataTransfer.ExistsInt("startGameMode"))
                gameMode = (GameMode)DataTransfer.GetInt("startGameMode");
            else
                gameMode = m_defaultGameMode;

            Difficulty difficulty;
            // The conference flag overrides any passed difficulty with Easy.
            if (Config.conferenceVersion)
                difficulty = Difficulty.Easy;
            else if (DataTransfer.ExistsInt("startDifficulty"))
            {
                difficulty = (Difficulty)DataTransfer.GetInt("startDifficulty");
            }
            else
            {
                difficulty = m_defaultDifficulty;
                Debug.LogWarning("No difficulty given. Starting with default difficulty: " + difficulty);
            }

            // Daily challenges take their seed from Config and their mutators from DataTransfer;
            // other modes clear mutators.
            if (gameMode == GameMode.DailyChallenge)
            {
                convoy.SetRandomSeed(Config.DailyRandomSeed());
            }

            if (gameMode == GameMode.DailyChallenge)
            {
                Mutator[] mutators = (Mutator[])DataTransfer.GetObject("startMutators");
                convoy.SetMutators(mutators);
            }
            else
            {
                convoy.SetMutators(null);
            }

            Debug.LogFormat("Initializing new {0} game:\nClass: {1}\nConvoy: {2}\nDifficulty: {3}", 
                gameMode, loadoutClassData.name, loadoutConvoyData.name, difficulty);

            // Convoy, travel and event data are created here, but conflict data is not, since a
            // new game starts in Travel.
            convoy.CreateNewGameData(loadoutClassData, loadoutConvoyData, gameMode, difficulty);
            travelController.CreateNewGameData(loadoutClassData, loadoutConvoyData, gameMode);
            gameEventController.CreateNewGameData(loadoutClassData);
            
            // Saving and backing up at once gives a new run a backup set that LoadGame can fall
            // back on.
            DoSaveGame();
            BackupSaveGame();
            return true;
        }

        
        private T GetLoadoutData<T>(string transferName) where T : AssetPrototypes.LoadoutBaseData
        {
            if (DataTransfer.ExistsObject(transferName))
            {
                // "as" yields null for an object of another type; the entry is unset after
                // reading, so each passed loadout is consumed once.
                T loadout = DataTransfer.GetObject(transferName) as T;
                DataTransfer.UnsetObject(transferName);
                return loadout;
            }

            return null;
        }


        private LoadoutClassData GetDefaultClassLoadout()
        {
            LoadoutClassDatabase classDatabase = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>(string.Empty);
            return classDatabase.GetDefault();
        }


        private LoadoutConvoyData GetDefaultConvoyLoadout()
        {
            LoadoutConvoyDatabase convoyDatabase = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>(string.Empty);
            return convoyDatabase.GetDefault();
        }


        /// <summary>
        /// Parts load in a fixed order and stop at the first failure. For example, if travel data
        /// fails from the primary files, the method calls itself with loadBackup true; if that
        /// succeeds, the backup is restored over the primary files, and if it also fails an error
        /// screen is shown and false is returned.
        /// </summary>
        private bool LoadGame(bool loadBackup = false)
        {
            if(!loadBackup)
                Debug.Log("Loading game...");
            else
                Debug.Log("Loading game from backup...");

            // Convoy must load first because it sets startState, which IsInCombat reads.
            bool success = LoadConvoyData(loadBackup);

            if(success) //load travel route
                success = LoadTravelData(loadBackup);

            if (success) //load event data
                success = LoadEventData(loadBackup);

            // Conflict data is loaded only when the saved state is Conflict or ConflictEvent.
            if (success && IsInCombat())
                success = LoadConflictData(loadBackup);

            if (!success)
            {
                if (!loadBackup)
                {
                    return LoadGame(true);
                }
                else
                {
                    ScreenManager.SetFadeToBlack();
                    ErrorScreenController.DisplayError("SAVEGAME_CANTLOAD");
                }
            }
            else if (!loadBackup)
            {
                // A successful load of the primary files refreshes the backup set.
                BackupSaveGame();
            }
            else
            {
                RestoreSaveGameBackup();
            }

            return success;
        }

        
        private bool LoadConvoyData(bool loadBackup = false)
        {
            bool success = convoy.TriggerLoad(loadBackup);
            // startState is set from the loaded convoy data before the later loads run.
            startState = convoy.GetData().currentState;

            return success;
        }


        private bool LoadTravelData(bool loadBackup = false)
        {
            return travelController.TriggerLoad(loadBackup);
        }


        private bool LoadEventData(bool loadBackup = false)
        {
            return gameEventController.TriggerLoad(loadBackup);
        }


        private bool LoadConflictData(bool loadBackup = false)
        {
            return conflictController.TriggerLoad(loadBackup);
        }


        private bool IsInCombat()
        {
            return startState == GameStateName.Conflict 
                || startState == GameStateName.ConflictEvent;
        }


        private void BackupSaveGame()
        {
            Debug.Log("[GameController] Backing up old save games.");

            // These five keys must match the ones in RestoreSaveGameBackup.
            SaveFileWriter.BackupSave("journeyData");
            SaveFileWriter.BackupSave("travelData");
            SaveFileWriter.BackupSave("convoyData");
            SaveFileWriter.BackupSave("conflict");
            SaveFileWriter.BackupSave("eventData");
        }


        private void RestoreSaveGameBackup()
        {
            Debug.Log("[GameController] Restore save game backup.");

            SaveFileWriter.RestoreBackup("journeyData");
            SaveFileWriter.RestoreBackup("travelData");
            SaveFileWriter.RestoreBackup("convoyData");
            SaveFileWriter.RestoreBackup("conflict");
            SaveFileWriter.RestoreBackup("eventData");
        }


        private void DoSaveGame(bool onlyConflict = false)
        {
            // No writes happen before setup completes or while the debug console is in an error
            // state.
            if (!initialized || DebugConsoleLog.IsInErrorState())
                return;

            // With onlyConflict set, only conflict data and progress are written.
            if (!onlyConflict)
            {
                convoy.TriggerSave();
                travelController.TriggerSave();
                gameEventController.TriggerSave();
            }

            conflictController.TriggerSave();
            TriggerProgressSave();
        }


        private void TriggerProgressSave()
        {
            GameProgress.Save();
        }


        private void DeleteSaveGame()
        {
            convoy.TriggerDeleteSave();
            travelController.TriggerDeleteSave();
            gameEventController.TriggerDeleteSave();
            conflictController.TriggerDeleteSave();
        }

        #endregion


        /// <summary>
        /// Editor callback: whenever this component's inspector values change, both defaults are
        /// forced back to Normal difficulty and Campaign mode.
        /// </summary>
        void OnValidate()
        {
            Debug.Log("Updating default game controller values!");

            m_defaultDifficulty = Difficulty.Normal;
            m_defaultGameMode = GameMode.Campaign;
        }
    }
}
