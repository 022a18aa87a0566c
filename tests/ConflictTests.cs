using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace NowhereProphet.Tests
{
    public class ConflictTests : EngineTestBase
    {
        readonly ITestOutputHelper output;
        public ConflictTests(ITestOutputHelper o) { output = o; Application.logMessageReceived += (m, st, t) => { if (t != LogType.Log) output.WriteLine(t + ": " + m + " " + st); }; }

        ConflictController cc;

        ConflictData StartConflict()
        {
            PlayerPrefs.SetInt(Config.playerPrefsHelpDisabled, 1); // no help popups (they pause the game)
            PlayerPrefs.SetInt("combatWeatherDisabled", 1); // the options screen's blank toggles are one object: keep both options equal
            Program.Main(new[] { "2", "0" });
            var view = Object.FindObjectOfType<NowhereProphet.Conflict.Views.ConflictView>();
            view.playerSideView = Distinct<NowhereProphet.Conflict.Views.SideViewManager>(2);
            view.enemySideView = Distinct<NowhereProphet.Conflict.Views.SideViewManager>(2);
            FillAbstractFields();
            foreach (var p in Object.FindObjectsOfType<NowhereProphet.Views.PauseMenu>()) p.gameObject.SetActive(false); // a scene keeps its pause menu hidden
            new GameObject("PrefabPoolManager").AddComponent<PrefabPoolManager>();
            EngineHost.RunFrames(30);
            cc = Object.FindObjectOfType<ConflictController>();
            Time.timeScale = 1; // something in the blank travel screen pauses the game (timeScale 0): not yet traced
            var ev = Resources.Load<GameEvent>("Databases/GameEvent/SCRIPTED_FIRSTCOMBAT");
            var node = ev.conflictNodes[0];
            var data = node.BuildConflictData(new RouteTriggerData());
            cc.StartCoroutine(new ConflictGameState(cc).OnEnter(GameStateCommand.StartConflict, new GameStateParamsConflict(data)));
            RunUntilIdle();
            return cc.GetData();
        }

        void RunUntilIdle(int max = 2000)
        {
            EngineHost.RunFrames(2);
            for (int i = 0; i < max && cc.IsCommandHandlerBusy(); i++) EngineHost.RunFrames(1);
        }

        // A scene holds one side view per side, each with its own hands and grid; the host shares one blank per type.
        static T Distinct<T>(int depth) where T : Component => (T)Distinct(typeof(T), depth);

        static Component Distinct(System.Type type, int depth)
        {
            var comp = new GameObject(type.Name, typeof(RectTransform)).AddComponent(type);
            if (depth > 0)
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (f.FieldType.Assembly == type.Assembly && typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                        && !f.Name.Contains("refab") && !f.IsNotSerialized)
                        f.SetValue(comp, Distinct(f.FieldType, depth - 1));
            EngineHost.FillUnsetFields(comp.gameObject);
            return comp;
        }

        // A scene sets fields of an abstract type (AbstractTransition...) to a concrete one; the host leaves them null.
        static void FillAbstractFields()
        {
            var game = typeof(ConflictController).Assembly;
            var added = new List<Component>();
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>().Cast<Component>().ToList())
                foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    var ft = f.FieldType;
                    if (ft == typeof(Sprite[]) && ((Sprite[])f.GetValue(c))?.Length == 0)
                        f.SetValue(c, Enumerable.Range(0, 5).Select(i => new Sprite()).ToArray());
                    if (!ft.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(ft) || f.GetValue(c) != null) continue;
                    var concrete = game.GetTypes().FirstOrDefault(t => !t.IsAbstract && ft.IsAssignableFrom(t));
                    if (concrete == null) continue;
                    var comp = new GameObject(concrete.Name, typeof(RectTransform)).AddComponent(concrete);
                    f.SetValue(c, comp);
                    added.Add(comp);
                }
            EngineHost.FillUnsetFields(added);
        }

        // Job: a conflict is set up from the data ConflictNodeData.BuildConflictData makes for Beast_Pack (first conflict: no mulligan).
        [Fact]
        public void ConflictIsSetUpFromTheFirstCombatEvent()
        {
            var d = StartConflict();
            Assert.Equal(ConflictState.ActionPhase, d.CurrentState);
            Assert.NotNull(d.GetGrid(0));
            Assert.NotNull(d.GetGrid(1));
            var enemyConvoy = d.GetConvoyDeck(1);
            var names = enemyConvoy.drawPile.Concat(enemyConvoy.handCards).Select(c => c.GetCard().name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Hound", "Hound", "Wolf", "Wolf" }, names);
            Assert.True(d.GetLeader(1).Health > 0);
            Assert.True(d.GetLeader(0).Health > 0);
        }
    }
}
