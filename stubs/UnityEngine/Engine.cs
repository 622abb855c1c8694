// Stand-in for the Unity engine's player loop, coroutines, scene loading and input. Not the
// engine: a plain replacement that runs the game's scripts. Engine holds the few hooks that the
// host uses: register a scene builder, boot, step a frame, tap an object, press back, switch the
// network.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly List<MonoBehaviour> waitingForAwake = new List<MonoBehaviour>();
        static bool building;
        static string sceneToLoad;
        internal static string activeScene = "";
        internal static bool backPressed;
        internal static int frame;
        internal static NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        public static bool networkOn
        {
            get => network != NetworkReachability.NotReachable;
            set => network = value ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        /// <summary>Starts the game afresh from its first scene, as launching the app does.</summary>
        public static void Boot(string firstScene)
        {
            kept.Clear();
            Unload();
            coroutines.Clear();
            while (mainThread.TryDequeue(out _)) { }
            Time.time = 0;
            Time.deltaTime = 0;
            quitRequested = false;
            backPressed = false;
            LoadNow(firstScene);
        }

        /// <summary>Runs one frame that lasts deltaTime seconds of game time.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            AwakePending();
            foreach (MonoBehaviour behaviour in Running().Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            while (mainThread.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (MonoBehaviour behaviour in Running().Where(b => b.started).ToList())
                Call(behaviour, "Update");
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            backPressed = false;
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                Unload();
                LoadNow(scene);
            }
        }

        /// <summary>A touch on the object: OnMouseDown on each of its scripts.</summary>
        public static void Tap(GameObject target)
        {
            // Any object takes the tap here; Unity sends OnMouseDown only to an object with a
            // collider under the touch.
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
                Call(behaviour, "OnMouseDown");
        }

        /// <summary>The Android back key, seen by Input.GetKeyDown(KeyCode.Escape) in the next frame.</summary>
        public static void PressBack() => backPressed = true;

        /// <summary>Runs the action on the main thread in the next frame, after its Starts.</summary>
        internal static void Post(Action action) => mainThread.Enqueue(action);

        internal static void Keep(Object target)
        {
            GameObject owner = target as GameObject ?? ((Component)target).gameObject;
            // A child's whole root is kept here; Unity's DontDestroyOnLoad works only on root
            // objects and warns for others.
            while (owner.transform.parent != null)
                owner = owner.transform.parent.gameObject;
            kept.Add(owner);
        }

        internal static void RequestLoad(string scene) => sceneToLoad = scene;

        internal static IEnumerable<GameObject> SceneRoots() =>
            objects.Where(o => o.transform.parent == null && !kept.Contains(o));

        static void LoadNow(string scene)
        {
            activeScene = scene;
            building = true;
            builders[scene]();
            building = false;
            AwakePending();
        }

        static void Unload()
        {
            HashSet<GameObject> keep = new HashSet<GameObject>(objects.Where(IsKept));
            foreach (GameObject gone in objects.Where(o => !keep.Contains(o)))
            {
                // No OnDisable or OnDestroy is called here, unlike Unity, which calls them on the
                // active scripts that a scene load destroys.
                gone.destroyed = true;
                foreach (Component component in gone.components)
                    component.destroyed = true;
            }
            objects.RemoveAll(o => o.destroyed);
            waitingForAwake.RemoveAll(b => b.destroyed);
            coroutines.ForEach(c => c.done |= c.owner.destroyed);
        }

        static bool IsKept(GameObject o) => kept.Contains(o) || (o.transform.parent != null && IsKept(o.transform.parent.gameObject));

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                waitingForAwake.Add(behaviour);
                if (!building)
                    AwakePending();
            }
        }

        // Awake comes when a script's object is first active, OnEnable at each activation.
        static void AwakePending()
        {
            foreach (MonoBehaviour behaviour in waitingForAwake.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                waitingForAwake.Remove(behaviour);
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                // OnEnable comes even for a disabled script here; Unity calls it only on enabled
                // ones.
                Call(behaviour, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject target, bool active)
        {
            if (building)
                return;
            List<MonoBehaviour> affected = Subtree(target).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            if (!active)
            {
                // Scripts get no OnDisable here, unlike Unity, which calls it on the enabled
                // scripts of an object that goes inactive.
                coroutines.ForEach(c => c.done |= affected.Contains(c.owner));
                return;
            }
            foreach (MonoBehaviour behaviour in affected.Where(b => b.gameObject.activeInHierarchy))
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    waitingForAwake.Remove(behaviour);
                    Call(behaviour, "Awake");
                }
                // As at Awake above, disabled scripts get OnEnable too, unlike Unity.
                Call(behaviour, "OnEnable");
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject root) =>
            new[] { root }.Concat(root.transform.Cast<Transform>().SelectMany(t => Subtree(t.gameObject)));

        static IEnumerable<MonoBehaviour> Running() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.awoken && b.enabled && !b.destroyed);

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info == null)
                return;
            try
            {
                if (info.Invoke(behaviour, null) is IEnumerator routine)
                    StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Advance(Coroutine coroutine)
        {
            coroutine.frame = frame;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutine.done = true;
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            if (coroutine.wait is WaitForSeconds delay)
                coroutine.resumeAt = Time.time + delay.seconds;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.done || (coroutine.wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                bool ready = coroutine.wait switch
                {
                    WaitForSeconds _ => Time.time >= coroutine.resumeAt,
                    WaitUntil until => until.predicate(),
                    Coroutine inner => inner.done,
                    _ => endOfFrame || coroutine.frame < frame,
                };
                if (ready)
                    Advance(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && Engine.backPressed;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() => Engine.SceneRoots().ToArray();
    }

    public static class SceneManager
    {
        /// <summary>As in Unity, the switch happens at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
