// Stand-in for Unity's player loop and scene loader (Unity engine): the host registers scenes and runs frames; lifecycle calls, coroutines, Invoke and Destroy are driven here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; }
        class DestroyEntry { public Object obj; public float due; }
        class SceneEntry { public string name; public Action build; }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<WeakReference<Object>> otherObjects = new List<WeakReference<Object>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> destroys = new List<DestroyEntry>();
        static readonly Dictionary<int, SceneEntry> scenes = new Dictionary<int, SceneEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<Type> startClasses = new HashSet<Type>();
        static readonly Dictionary<(Type, string), object> sceneValues = new Dictionary<(Type, string), object>();
        static readonly Dictionary<Type, Type[]> blankWith = new Dictionary<Type, Type[]>();
        static readonly List<Component> held = new List<Component>();
        static readonly HashSet<Object> destroying = new HashSet<Object>();
        static int holdDepth;
        static bool inFrame, loading;
        static (int index, AsyncOperation op)? pendingLoad;
        static int pruneAt = 1024;

        internal static Scene activeScene = new Scene(-1, "");

        public static bool QuitRequested { get; private set; }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = new SceneEntry { name = name, build = build };

        // Classes that only the scene holding them has (a scene's controllers): a field of such a type in another scene stays unset.
        public static void RegisterStartClasses(params Type[] types) => startClasses.UnionWith(types);

        // A serialized value that the scenes give each object of a type (a class: the field's element is of that class);
        // null: the scenes leave it empty (an optional element the views check for null).
        public static void RegisterSceneValue(Type type, string field, object value) => sceneValues[(type, field)] = value;

        // The components that a scene element of a type has beside it on its object.
        public static void RegisterBlankWith(Type type, params Type[] with) => blankWith[type] = with;

        public static bool Frame()
        {
            inFrame = true;
            try
            {
                // FixedUpdate runs exactly once per frame here, right before Update, whereas Unity
                // runs it zero or more times per frame according to its fixed timestep.
                Time.Advance();
                var snapshot = behaviours.ToArray();
                foreach (var mb in snapshot)
                {
                    if (mb.destroyed || !mb.enableDelivered || mb.startCalled) continue;
                    mb.startCalled = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
                foreach (var mb in snapshot) if (Running(mb)) Call(mb, "FixedUpdate");
                foreach (var mb in snapshot) if (Running(mb)) Call(mb, "Update");
                RunInvokes();
                RunCoroutines();
                foreach (var mb in snapshot) if (Running(mb)) Call(mb, "LateUpdate");
                RunDestroys();
                RunPendingLoads();
            }
            finally { inFrame = false; }
            return !QuitRequested;
        }

        public static int RunFrames(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !QuitRequested) { Frame(); n++; }
            return n;
        }

        public static void Reset()
        {
            // The engine stops as on quit: each live object is disabled and destroyed first.
            foreach (var go in gameObjects.Where(g => !g.destroyed && g.m_Transform.m_Parent == null).ToList()) DestroyNow(go, true);
            foreach (var go in gameObjects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            foreach (var w in otherObjects) if (w.TryGetTarget(out var o)) o.destroyed = true;
            gameObjects.Clear(); behaviours.Clear(); otherObjects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            held.Clear(); destroying.Clear();
            holdDepth = 0; inFrame = loading = false; pendingLoad = null; QuitRequested = false;
            activeScene = new Scene(-1, "");
            Time.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
        }

        internal static void Quit()
        {
            // Unlike Unity, nothing is disabled or destroyed here: the host's loop stops on
            // QuitRequested, and Reset does the teardown.
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.awakeCalled) Call(mb, "OnApplicationQuit");
            QuitRequested = true;
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static void RegisterObject(Object o)
        {
            otherObjects.Add(new WeakReference<Object>(o));
            if (otherObjects.Count >= pruneAt)
            {
                otherObjects.RemoveAll(w => !w.TryGetTarget(out var t) || t.destroyed);
                pruneAt = Math.Max(1024, otherObjects.Count * 2);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects() => gameObjects.Where(g => !g.destroyed);

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
                return LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>().ToList();
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                var comps = LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy)
                    .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
                if (!type.IsInterface) return comps;
                return comps.Concat(FindOther(type)).ToList();
            }
            return FindOther(type).ToList();
        }

        static IEnumerable<Object> FindOther(Type type)
        {
            foreach (var w in otherObjects.ToArray())
                if (w.TryGetTarget(out var o) && !o.destroyed && type.IsInstanceOfType(o)) yield return o;
        }

        // ---- lifecycle ----

        internal static void BeginHold() => holdDepth++;

        internal static void EndHold()
        {
            if (--holdDepth > 0) return;
            var list = held.ToList();
            held.Clear();
            foreach (var c in list) if (c is MonoBehaviour mb) mb.held = false;
            foreach (var c in list) if (c is MonoBehaviour mb) Refresh(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) { if (holdDepth > 0) held.Add(c); return; }
            behaviours.Add(mb);
            if (holdDepth > 0) { mb.held = true; held.Add(c); }
            else Refresh(mb);
        }

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.enableDelivered && mb.startCalled;

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.held || mb.m_GameObject == null || mb.m_GameObject.m_IsPrefabAsset || destroying.Contains(mb) || destroying.Contains(mb.m_GameObject)) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && !mb.awakeCalled)
            {
                mb.awakeCalled = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.m_GameObject.activeInHierarchy;
            }
            bool want = active && mb.m_Enabled && mb.awakeCalled;
            if (want && !mb.enableDelivered) { mb.enableDelivered = true; Call(mb, "OnEnable"); }
            else if (!want && mb.enableDelivered) { mb.enableDelivered = false; Call(mb, "OnDisable"); }
            if (!mb.m_GameObject.activeInHierarchy) StopCoroutines(mb, c => true);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var child in go.m_Transform.children.ToArray()) RefreshHierarchy(child.m_GameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return methods[key] = m;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(target, args != null && args.Length > 0 ? args : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroys.Add(new DestroyEntry { obj = obj, due = Time.time + delay });
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.due > Time.time + 1e-5f) continue;
                destroys.Remove(d);
                DestroyNow(d.obj, true);
            }
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || destroying.Contains(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                var mbs = all.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => !m.destroyed).ToList();
                foreach (var g in all) destroying.Add(g);
                if (callbacks)
                {
                    foreach (var mb in mbs) if (mb.enableDelivered) { mb.enableDelivered = false; Call(mb, "OnDisable"); }
                    foreach (var mb in mbs) if (mb.awakeCalled) Call(mb, "OnDestroy");
                }
                go.m_Transform.m_Parent?.children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    destroying.Remove(g);
                }
                foreach (var mb in mbs) Forget(mb);
                gameObjects.RemoveAll(g => g.destroyed);
                return;
            }
            if (obj is Component comp)
            {
                destroying.Add(comp);
                if (comp is MonoBehaviour mb && callbacks)
                {
                    if (mb.enableDelivered) { mb.enableDelivered = false; Call(mb, "OnDisable"); }
                    if (mb.awakeCalled) Call(mb, "OnDestroy");
                }
                comp.destroyed = true;
                destroying.Remove(comp);
                comp.m_GameObject?.components.Remove(comp);
                if (comp is MonoBehaviour m2) Forget(m2);
                return;
            }
            if (callbacks && obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
            obj.destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.m_Transform.children) Subtree(c.m_GameObject, into);
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopCoroutines(mb, c => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, rate = rate });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.due > Time.time + 1e-5f) continue;
                if (inv.rate > 0f) inv.due += inv.rate; else invokes.Remove(inv);
                if (FindMethod(inv.owner.GetType(), inv.method, 0) == null)
                    Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called.");
                else Call(inv.owner, inv.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && !co.done && match(co)) co.done = true;
            if (!inFrame) coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            co.lastStep = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = current;
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= co.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // Any other yield value resumes at the next frame's coroutine step, after Update;
                // Unity resumes WaitForEndOfFrame at the end of the same frame and
                // WaitForFixedUpdate after the fixed step.
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.m_GameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.lastStep != Time.frameCount && Ready(co)) Step(co);
            }
            for (bool progress = true; progress;)
            {
                progress = false;
                foreach (var co in coroutines.ToArray())
                    if (!co.done && co.waitFor is Coroutine other && other.done && co.lastStep != Time.frameCount) { Step(co); progress = true; }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- scenes ----

        internal static AsyncOperation LoadScene(int index)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pendingLoad = (index, op);
            // Outside a frame the scene loads before this returns, whereas Unity's
            // SceneManager.LoadScene loads in the next frame; inside a frame the load waits until
            // after LateUpdate and the scheduled destroys.
            if (!inFrame && !loading) RunPendingLoads();
            return op;
        }

        static void RunPendingLoads()
        {
            for (int guard = 0; pendingLoad != null && guard < 16; guard++)
            {
                var (index, op) = pendingLoad.Value;
                pendingLoad = null;
                loading = true;
                try { DoLoad(index); }
                finally { loading = false; }
                op.Complete();
            }
        }

        static void DoLoad(int index)
        {
            var scene = scenes[index];
            foreach (var go in gameObjects.Where(g => !g.destroyed && g.m_Transform.m_Parent == null && !g.dontDestroyOnLoad).ToList())
                DestroyNow(go, true);
            destroys.RemoveAll(d => d.obj.destroyed);
            activeScene = new Scene(index, scene.name);
            BeginHold();
            try
            {
                try { scene.build?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                // Unlike Unity, whose scenes carry every serialized reference, fields the build
                // left unset are filled here; the hold keeps Awake and OnEnable back until
                // EndHold, so they see the filled fields.
                FillUnsetFields(held.ToList());
            }
            finally { EndHold(); }
        }

        // A blank UI object, under a parent of its own on a canvas, as scene elements are (under the object that holds it, if any).
        static GameObject Blank(string name, Transform holder = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var parent = new GameObject(name + " (parent)", typeof(Canvas)).transform;
            parent.SetParent(holder, false);
            go.transform.SetParent(parent, false);
            return go;
        }

        // The project's concrete class that an abstract field holds in a scene.
        static Type Concrete(Type abstractType) => abstractType.Assembly.GetTypes()
            .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && abstractType.IsAssignableFrom(t)).OrderBy(t => t.Name).FirstOrDefault();

        /// <summary>
        /// Unity leaves a missing reference null; here each null serialized field gets a value, and
        /// every component made for one is queued, so its own fields are filled in turn at any
        /// depth.
        /// </summary>
        static void FillUnsetFields(List<Component> components)
        {
            BeginHold();
            try
            {
                // the one-of-a-kind objects the scene holds on their own (its screens, controllers, managers) are shared by the fields that name their type;
                // any other element (button, text, slider, image, view...) is the field's own, on an object under the one that holds the field
                var assigned = new HashSet<object>(components.SelectMany(c => Serializer.SerializedFields(c.GetType()).Select(f => f.GetValue(c)))
                    .SelectMany(v => v is IList list && !(v is string) ? list.Cast<object>() : new[] { v }).Where(v => v is Component));
                // Project components in the scene that no serialized field names yet; they are the
                // shared ones, handed to every field of their type.
                var placed = components.Where(c => c.GetType().Assembly != Serializer.StubAssembly && !assigned.Contains(c)).ToList();
                var holders = new Dictionary<Component, Component>();
                var queue = new Queue<Component>(components);
                var seen = new HashSet<Component>();
                while (queue.Count > 0)
                {
                    var comp = queue.Dequeue();
                    if (comp is Transform || !seen.Add(comp) || comp.destroyed || (comp.m_GameObject?.m_IsPrefabAsset ?? false)) continue;
                    foreach (var f in Serializer.SerializedFields(comp.GetType()))
                    {
                        var current = f.GetValue(comp);
                        // A registered value wins over everything else: a non-null one fills only
                        // a null field or an empty array, a registered null keeps the field as it
                        // is, and a registered Type instead picks the class created further down.
                        if ((sceneValues.TryGetValue((comp.GetType(), f.Name), out var given) || sceneValues.TryGetValue((f.DeclaringType, f.Name), out given)) && !(given is Type))
                        {
                            if (given != null && (current == null || current is Array empty && empty.Length == 0)) f.SetValue(comp, given);
                            continue;
                        }
                        if (current != null) continue;
                        var ft = f.FieldType;
                        object value = null;
                        if (ft == typeof(GameObject)) value = Blank(f.Name);
                        else if (ft == typeof(Transform) || ft == typeof(RectTransform)) value = Blank(f.Name).transform;
                        else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                        else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && !ft.IsAbstract
                                 && (ft.IsSerializable || ft == typeof(AnimationCurve) || ft == typeof(Gradient)) && ft.GetConstructor(Type.EmptyTypes) != null)
                            value = Activator.CreateInstance(ft); // a serializable class field is never null in a loaded scene
                        else if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
                        {
                            // A concrete field takes only a placed component of its exact type, so
                            // a subclass instance is not shared; an abstract field takes any
                            // subclass.
                            value = placed.FirstOrDefault(c => !c.destroyed && (c.GetType() == ft || ft.IsAbstract && ft.IsInstanceOfType(c)));
                            for (var holder = comp; value == null && holder != null; holder = holders.TryGetValue(holder, out var up) ? up : null)
                                if (ft.IsInstanceOfType(holder)) value = holder; // an element naming the type of what holds it points there
                            var type = given as Type ?? (ft.IsAbstract ? Concrete(ft) : ft);
                            if (value == null && type != null && !startClasses.Contains(type))
                            {
                                // a prefab is an object of its own, copied whole with its elements when instantiated
                                var go = Blank(f.Name, f.Name.Contains("refab") ? null : comp.transform);
                                foreach (var with in blankWith.TryGetValue(type, out var companions) ? companions : Type.EmptyTypes) go.AddComponent(with);
                                var own = go.AddComponent(type);
                                holders[own] = comp;
                                foreach (var added in go.GetComponents<Component>()) queue.Enqueue(added);
                                value = own;
                            }
                        }
                        if (value != null) f.SetValue(comp, value);
                    }
                }
            }
            finally { EndHold(); }
        }
    }
}
