// Stand-in for Unity's player loop, and the host's handle on it: runs the frames (Start, fixed
// steps, Update, coroutines, LateUpdate, end-of-frame destroys), sends the life-cycle messages,
// and ends the world between tests. Namespace UnityEngine.StandIn holds what Unity itself lacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static class PlayerLoop
    {
        public const float FixedStep = 0.02f;

        static readonly HashSet<GameObject> s_sceneObjects = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
        static double s_fixedTime;
        static bool s_quitSent;

        /// <summary>Runs one frame that advances the clock by deltaTime seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            FlushDestroys();
            foreach (var mb in s_behaviours.ToArray())
                if (mb && mb.Awoken && !mb.Started && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.Started = true;
                    Messages.Send(mb, "Start");
                }
            float frameDelta = Time.deltaTime;
            s_fixedTime += frameDelta;
            // This stub runs every owed fixed step, however long the frame. Unity caps a frame's
            // fixed steps by Time.maximumDeltaTime.
            while (s_fixedTime >= FixedStep)
            {
                s_fixedTime -= FixedStep;
                Time.deltaTime = FixedStep;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            FlushDestroys();
            s_behaviours.RemoveAll(mb => !mb);
        }

        /// <summary>
        /// Runs frames on the wall clock at fps frames a second, calling betweenFrames before each
        /// frame; stops when it returns false or Application.Quit was called, then sends OnApplicationQuit.
        /// </summary>
        public static void Run(int fps, Func<bool> betweenFrames)
        {
            double period = 1.0 / Math.Max(1, fps), last = -period;
            var clock = Stopwatch.StartNew();
            while (!Application.QuitRequested)
            {
                if (betweenFrames != null && !betweenFrames()) break;
                if (Application.QuitRequested) break;
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
                double wait = now + period - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            SendQuit();
        }

        /// <summary>
        /// Ends the world: OnApplicationQuit, then every scene object is destroyed (OnDestroy) and
        /// all coroutines dropped; the clock and quit flag start afresh. Assets loaded from
        /// bundles survive. A given persistentDataPath is used from now on; PlayerPrefs are reloaded.
        /// </summary>
        public static void Reset(string persistentDataPath = null)
        {
            SendQuit();
            for (int round = 0; round < 5 && s_sceneObjects.Count > 0; round++)
                foreach (var go in s_sceneObjects.ToArray())
                    if (go && go.transform.parent == null) DestroyGameObject(go);
            s_sceneObjects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            s_fixedTime = 0;
            s_quitSent = false;
            Time.Reset();
            UICommands.Reset();
            AndroidDevice.Reset();
            Application.Reset(persistentDataPath);
            PlayerPrefs.Load();
        }

        static void SendQuit()
        {
            if (s_quitSent) return;
            s_quitSent = true;
            foreach (var mb in s_behaviours.ToArray())
                if (mb && mb.Awoken) Messages.Send(mb, "OnApplicationQuit");
        }

        static void Broadcast(string message)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb && mb.Started && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Send(mb, message);
        }

        // ---- objects and life cycle (called by the engine types) ----

        internal static void AddSceneObject(GameObject go) => s_sceneObjects.Add(go);

        /// <summary>An active scene object of that name, as Unity's GameObject.Find(name) finds it; null if none.</summary>
        internal static GameObject Find(string name) => s_sceneObjects.FirstOrDefault(go => go && go.name == name && go.activeInHierarchy);

        /// <summary>Registers a new scene behaviour; Awake and OnEnable follow at once if its object is active.</summary>
        internal static void BehaviourAdded(MonoBehaviour mb, bool wake = true)
        {
            s_behaviours.Add(mb);
            if (wake && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb && mb.enabled && !mb.EnableSent && mb.gameObject.activeInHierarchy)
            {
                mb.EnableSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (!mb.EnableSent) return;
            mb.EnableSent = false;
            Messages.Send(mb, "OnDisable");
        }

        /// <summary>The object (and so its active children) just turned active or inactive in the hierarchy.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.IsAsset || go.Building) return;
            foreach (var c in go.Components.ToArray())
                if (c is MonoBehaviour mb && mb && (!nowActive || go.activeInHierarchy))
                {
                    if (nowActive) Wake(mb);
                    else Sleep(mb);
                }
            foreach (var child in go.transform.Children())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject.IsAsset || mb.gameObject.Building || !mb.gameObject.activeInHierarchy || !mb) return;
            if (mb.enabled) Wake(mb);
            else if (mb.EnableSent)
            {
                mb.EnableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_destroys.Add((obj, Time.time + delay));

        static void FlushDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = s_destroys.Where(d => d.time <= Time.time).ToList();
                if (due.Count == 0) return;
                s_destroys.RemoveAll(d => d.time <= Time.time);
                foreach (var d in due) if (d.obj) d.obj.DestroyNow();
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.IsDestroyed) return;
            if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
            DestroyTree(go);
            go.transform.SetParentRaw(null);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.IsDestroyed) return;
            foreach (var child in go.transform.Children()) DestroyTree(child.gameObject);
            foreach (var c in go.Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.Awoken && !mb.IsDestroyed && !go.IsAsset)
                {
                    StopCoroutines(mb);
                    Messages.Send(mb, "OnDestroy");
                }
                c.IsDestroyed = true;
            }
            go.IsDestroyed = true;
            s_sceneObjects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed) return;
            if (c is MonoBehaviour mb && !c.gameObject.IsAsset)
            {
                Sleep(mb);
                if (mb.Awoken) Messages.Send(mb, "OnDestroy");
            }
            c.gameObject.Components.Remove(c);
            c.IsDestroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Routine = routine };
            Step(co);
            if (!co.Done) s_coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines) if (co.Owner == (object)owner) co.Done = true;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.Routine.MoveNext())
                {
                    co.Done = true;
                    return;
                }
                co.Waiting = co.Routine.Current;
                co.YieldFrame = Time.frameCount;
                if (co.Waiting is WaitForSeconds w) co.ResumeTime = Time.time + w.Seconds;
            }
            catch (Exception e)
            {
                co.Done = true;
                Debug.LogException(e);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.YieldFrame) return false;
            switch (co.Waiting)
            {
                case WaitForSeconds _: return Time.time >= co.ResumeTime;
                case WWW www: return www.isDone;
                case Coroutine other: return other.Done;
                // Here any other yielded value, such as WaitForEndOfFrame, WaitForFixedUpdate or
                // an AsyncOperation, resumes on the next frame. Unity waits for what that
                // instruction names.
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) co.Done = true;
                else if (Ready(co)) Step(co);
            }
            s_coroutines.RemoveAll(co => co.Done);
        }
    }
}
