// Stand-in for the Unity engine: the host API (EngineLoop), the frame loop, coroutines, invokes, deferred
// destroys and Time. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Unity.Netcode;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const double Step = 0.02;
        internal const float Epsilon = 1e-4f;

        // Live scene objects and their components, in creation order.
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invocations = new List<Invocation>();
        internal static readonly List<(Object target, float time)> Destroys = new List<(Object target, float time)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly FrameContext Context = new FrameContext();
        internal static int AssetDepth;
        internal static bool SceneLoading;
        internal static int FrameCount;

        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            // Forgotten objects count as destroyed, so stale references compare equal to null.
            Objects.ForEach(o => o.Destroyed = true);
            Components.ForEach(c => c.Destroyed = true);
            Objects.Clear();
            Components.Clear();
            Assets.Clear();
            Scenes.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            Destroys.Clear();
            Context.Clear();
            AssetDepth = 0;
            SceneLoading = false;
            FrameCount = 0;
            QuitRequested = false;
            Input.Reset();
            Physics2D.Touching.Clear();
            Resources.Files.Clear();
            SceneManager.ActiveName = "";
            NetworkManager.Instance = null;
            NetworkObject.LastId = 0;
            GUIUtility.systemCopyBuffer = "";
        }

        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        public static void RegisterAsset(string path, Object asset) => Assets[path] = asset;

        // The names of the animator's parameters set true, as its window would show them.
        public static string[] ParametersOn(Animator animator) => animator.NamesOn.ToArray();

        // Everything made inside build is an asset: not live, never awoken nor updated.
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            AssetDepth++;
            try
            {
                var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(root);
                Assets[path] = root;
                return root;
            }
            finally
            {
                AssetDepth--;
            }
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                FrameCount++;
                Input.NextFrame();
                StartAll();
                // FixedUpdate runs exactly once per frame in this stub, unlike Unity, which runs
                // it zero or more times so that it keeps pace with fixedDeltaTime.
                SendAll("FixedUpdate");
                Physics2D.Step();
                StartAll();
                SendAll("Update");
                RunInvocations();
                RunCoroutines();
                Context.Pump();
                SendAll("LateUpdate");
                RunDestroys();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours() => Components.OfType<MonoBehaviour>().ToArray();

        private static void StartAll()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.Started && behaviour.Awoken && behaviour.IsActiveAndEnabled)
                {
                    behaviour.Started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.Started && behaviour.IsActiveAndEnabled)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void RunInvocations()
        {
            foreach (Invocation invocation in Invocations.ToArray())
            {
                if (!invocation.Owner.IsLive)
                {
                    invocation.Done = true;
                }

                if (invocation.Done || Time.time < invocation.Due - Epsilon)
                {
                    continue;
                }

                invocation.Done = invocation.Repeat < 0;
                invocation.Due += invocation.Repeat;
                Call(invocation.Owner, invocation.Method);
            }

            Invocations.RemoveAll(i => i.Done);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.Owner.IsLive || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Done = true;
                }
                else if (!coroutine.Done && coroutine.Frame < FrameCount && Time.time >= coroutine.Until - Epsilon)
                {
                    coroutine.Step();
                }
            }

            Coroutines.RemoveAll(c => c.Done);
        }

        private static void RunDestroys()
        {
            float now = Time.time + Epsilon;
            var due = Destroys.FindAll(d => d.time <= now);
            Destroys.RemoveAll(d => d.time <= now);
            due.ForEach(d => DestroyNow(d.target));
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }

            if (target is GameObject gameObject)
            {
                gameObject.transform.Parent?.Children.Remove(gameObject.transform);
                Kill(gameObject);
            }
            else if (target is Component component)
            {
                component.gameObject.Attached.Remove(component);
                Components.Remove(component);
                component.Destroyed = true;
            }
            else
            {
                target.Destroyed = true;
            }
        }

        private static void Kill(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.Children)
            {
                Kill(child.gameObject);
            }

            // Neither OnDisable nor OnDestroy is sent to the dying behaviours, unlike Unity, which
            // calls OnDestroy on each destroyed behaviour that was awoken.
            foreach (Component component in gameObject.Attached)
            {
                component.Destroyed = true;
                Components.Remove(component);
            }

            gameObject.Destroyed = true;
            Objects.Remove(gameObject);
        }

        // A scene is built first, then awoken, like a scene file.
        internal static void BuildScene(Action build)
        {
            SceneLoading = true;
            try
            {
                build();
            }
            finally
            {
                SceneLoading = false;
            }

            foreach (Component component in Components.ToArray())
            {
                TryAwake(component);
            }
        }

        internal static void TryAwake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.Awoken && !SceneLoading && behaviour.IsLive &&
                behaviour.gameObject.activeInHierarchy)
            {
                behaviour.Awoken = true;
                Send(behaviour, "Awake");
            }
        }

        internal static void AwakeTree(GameObject gameObject)
        {
            foreach (Component component in gameObject.Attached.ToArray())
            {
                TryAwake(component);
            }

            foreach (Transform child in gameObject.transform)
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            // An unknown method name throws here, while Unity only logs an error and the invoke
            // does nothing.
            MethodInfo method = Method(owner.GetType(), methodName) ??
                                throw new MissingMethodException(owner.GetType().Name, methodName);
            Invocations.Add(new Invocation
            {
                Owner = owner, Method = method, Due = Time.time + time, Repeat = repeatRate
            });
        }

        // The most derived declaration of any access level; abstract ones are skipped.
        internal static MethodInfo Method(Type type, string name, params Type[] parameters)
        {
            if (Methods.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, flags, null, parameters, null);
                if (found != null && found.IsAbstract)
                {
                    found = null;
                }
            }

            return Methods[(type, name)] = found;
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            MethodInfo method = Method(target.GetType(), message);
            if (method != null)
            {
                // A Start or other message declared as an IEnumerator is only invoked, and its
                // enumerator is dropped, so its body never runs, unlike Unity, which runs such a
                // Start as a coroutine.
                Call(target, method);
            }
        }

        internal static void Call(object target, MethodInfo method, params object[] args) =>
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public static class Time
    {
        /// <summary>
        /// Time advances a fixed 0.02 s on each Frame call, so the first frame reads 0.02 and time
        /// never follows the wall clock, unlike Unity, where it tracks real elapsed time.
        /// </summary>
        public static float time => (float)(EngineLoop.FrameCount * EngineLoop.Step);
        /// <summary>
        /// deltaTime always equals fixedDeltaTime here, while in Unity it is the measured length of
        /// the last frame and changes from frame to frame.
        /// </summary>
        public static float deltaTime => (float)EngineLoop.Step;
        public static float fixedDeltaTime => (float)EngineLoop.Step;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal int Frame;
        internal float Until;
        internal bool Done;

        internal Coroutine()
        {
        }

        // Runs to the next yield: null waits for the next frame, WaitForSeconds for its time.
        internal void Step()
        {
            if (!Routine.MoveNext())
            {
                Done = true;
                return;
            }

            Frame = EngineLoop.FrameCount;
            // Any yielded value other than WaitForSeconds, including a nested IEnumerator or a
            // Coroutine, just resumes on the next frame, while Unity waits for a yielded coroutine
            // to finish.
            Until = Routine.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0;
        }
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour Owner;
        internal MethodInfo Method;
        internal float Due;
        internal float Repeat;
        internal bool Done;
    }

    // Runs awaited continuations inside frames: each pump runs those queued before it started.
    internal sealed class FrameContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback callback, object state)> _queue =
            new Queue<(SendOrPostCallback callback, object state)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
            }
        }

        internal void Pump()
        {
            int count;
            lock (_queue)
            {
                count = _queue.Count;
            }

            for (var i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (_queue)
                {
                    item = _queue.Dequeue();
                }

                item.callback(item.state);
            }
        }

        internal void Clear()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }
    }
}
