// Stand-in for the Unity engine: the frame loop (the stand-in's own entry for the host and tests, not a Unity API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Virtual seconds per frame (Time.deltaTime).</summary>
        public const float FrameTime = 1f / 30f;

        static readonly LoopScheduler scheduler = new LoopScheduler();

        /// <summary>Frames run under it; tasks queued to it run at the start of the next frame, in order.</summary>
        public static TaskScheduler Scheduler => scheduler;

        /// <summary>Set by the host: creates the named scene's root objects (called by Application.LoadLevel*).</summary>
        public static Action<string> SceneHook;

        /// <summary>Build order of scene names, for Application.loadedLevel and LoadLevel(int).</summary>
        public static string[] Scenes;

        /// <summary>The scene last loaded by Application.LoadLevel*.</summary>
        public static string SceneName { get; internal set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by game code inside frames, messages and coroutines (logged as Unity does, and kept here).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Every Debug.LogError / LogException text.</summary>
        public static readonly List<string> LoggedErrors = new List<string>();

        /// <summary>False: Debug.Log* writes nothing to the console (errors are still kept).</summary>
        public static bool ShowLogs = true;

        internal enum Phase { None, Start, Update, LateUpdate, EndOfFrame }
        internal static Phase phase;
        internal static bool inFrame;
        static string pendingScene;
        static AsyncOperation pendingSceneOp;
        static readonly List<AsyncOperation> completeNextFrame = new List<AsyncOperation>();

        /// <summary>One frame: queued tasks, scene load, mouse messages, Start, Update, coroutines and Invokes, LateUpdate,
        /// end-of-frame coroutines, pending Destroys, then the clock advances by FrameTime.</summary>
        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("EngineLoop.Frame called inside a frame");
            scheduler.RunInline(FrameBody);
        }

        static void FrameBody()
        {
            inFrame = true;
            phase = Phase.Start;
            try
            {
                scheduler.Drain();
                AsyncOperation[] ops = completeNextFrame.ToArray();
                completeNextFrame.Clear();
                foreach (AsyncOperation op in ops) op.done = true;
                Input.BeginFrame();
                LoadPendingScene();
                Life.MouseEvents();
                Life.RunStarts();
                phase = Phase.Update;
                Life.RunUpdates("Update");
                Coroutines.Tick(false);
                Invokes.Tick();
                phase = Phase.LateUpdate;
                Life.RunUpdates("LateUpdate");
                phase = Phase.EndOfFrame;
                Coroutines.Tick(true);
                Life.ProcessDestroys();
                LoadPendingScene();
                Input.EndFrame();
            }
            finally
            {
                inFrame = false;
                phase = Phase.None;
                Time.frame++;
            }
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of virtual time have passed (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-3));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs <paramref name="action"/> now, on this thread, with TaskScheduler.Current == Scheduler. Its exceptions propagate.</summary>
        public static void Invoke(Action action) => scheduler.RunInline(action);

        /// <summary>Builds a scene from its text: objects and components, then inspector references, then Awake/OnEnable.</summary>
        public static List<GameObject> CreateScene(string text)
        {
            List<GameObject> roots = null;
            scheduler.RunInline(() => roots = SceneText.Build(text, null, false, "scene"));
            return roots;
        }

        public static List<GameObject> LoadSceneFile(string path)
        {
            List<GameObject> roots = null;
            string text = File.ReadAllText(path);
            scheduler.RunInline(() => roots = SceneText.Build(text, null, false, path));
            return roots;
        }

        /// <summary>A touch on a world object: OnMouseDown then OnMouseUp on its behaviours (IEnumerator forms run as coroutines).</summary>
        public static void Tap(GameObject target)
        {
            scheduler.RunInline(() =>
            {
                Life.SendMouse(target, "OnMouseDown");
                Life.SendMouse(target, "OnMouseUp");
            });
        }

        /// <summary>Where a world point shows on the screen through <paramref name="camera"/> (pixels, origin bottom-left).</summary>
        public static Vector3 WorldToScreenPoint(Camera camera, Vector3 world) => camera.WorldToScreen(world);

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SendApplicationPause(bool paused) => scheduler.RunInline(() => Life.SendToAll("OnApplicationPause", paused));

        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (pendingSceneOp != null) pendingSceneOp.done = true;
            pendingScene = name;
            pendingSceneOp = op;
        }

        internal static void CompleteNextFrame(AsyncOperation op) => completeNextFrame.Add(op);

        /// <summary>Destroys the root objects DontDestroyOnLoad does not keep, then lets the host build the scene.</summary>
        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            AsyncOperation op = pendingSceneOp;
            pendingScene = null;
            pendingSceneOp = null;
            Life.ProcessDestroys();
            foreach (GameObject go in Life.LiveObjects())
                if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad) Life.DestroyNow(go);
            SceneName = name;
            Time.levelLoadFrame = Time.frame;
            if (SceneHook != null) SceneHook(name);
            else Debug.LogWarning("EngineLoop.SceneHook is not set; scene '" + name + "' is empty");
            if (op != null) op.done = true;
        }

        /// <summary>Runs queued tasks at frame starts; runs the frame body itself as a task so TaskScheduler.Current is this.</summary>
        sealed class LoopScheduler : TaskScheduler
        {
            readonly List<Task> queue = new List<Task>();
            [ThreadStatic] static bool onLoop;

            protected override void QueueTask(Task task) { lock (queue) queue.Add(task); }
            protected override bool TryDequeue(Task task) { lock (queue) return queue.Remove(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                if (!onLoop) return false;
                if (taskWasPreviouslyQueued) TryDequeue(task);
                return TryExecuteTask(task);
            }

            internal void Drain()
            {
                Task[] batch;
                lock (queue) { batch = queue.ToArray(); queue.Clear(); }
                foreach (Task t in batch) TryExecuteTask(t);
            }

            internal void RunInline(Action body)
            {
                if (onLoop && Current == this) { body(); return; }
                var task = new Task(body);
                bool was = onLoop;
                onLoop = true;
                try { task.RunSynchronously(this); }
                finally { onLoop = was; }
                if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
            }
        }
    }
}
