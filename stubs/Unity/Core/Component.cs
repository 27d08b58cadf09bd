// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: components hang on a
// GameObject and forward lookups to it; MonoBehaviours get their messages (Awake, Start, Update...)
// from the player loop and run coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject _gameObject;

        internal void Attach(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);

        internal override void DestroyNow() => PlayerLoop.DestroyComponent(this);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
            }
        }

        /// <summary>Sets the flag without messages, for copies under construction.</summary>
        internal void SetEnabledRaw(bool value) => _enabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableSent;

        /// <summary>Runs the routine's first step now; later steps run each frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (gameObject.IsAsset || !gameObject.activeInHierarchy || IsDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Waiting;
        internal int YieldFrame;
        internal float ResumeTime;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    /// <summary>Every operation here completes at once; yielding one waits a frame.</summary>
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.StandIn
{
    /// <summary>Finds message methods (any access, declared anywhere up the class chain) and calls them.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_cache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The most derived method of that name that takes nothing (arg null) or one arg, or null; cached per type.</summary>
        static MethodInfo Find(Type type, string name, Type arg)
        {
            if (s_cache.TryGetValue((type, name, arg), out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, arg == null ? Type.EmptyTypes : new[] { arg }, null);
            return s_cache[(type, name, arg)] = found;
        }

        /// <summary>Calls the method if the behaviour has one; an exception is logged and goes no further, as in Unity.</summary>
        public static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name, arg?.GetType());
            if (m == null) return false;
            try { m.Invoke(mb, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
