// Stand-in for Unity's UnityEngine.GameObject: a named node holding components, with its own
// active flag. Every GameObject gets a RectTransform, so GetComponent<RectTransform>() works on
// UI objects without knowing which are UI.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        bool _activeSelf = true;

        /// <summary>Built by the bundle reader: outside the scene, no messages, survives a world reset.</summary>
        internal readonly bool IsAsset;

        /// <summary>Set while Instantiate fills a copy: AddComponent then runs no Awake.</summary>
        internal bool Building;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            transform = new RectTransform();
            transform.Attach(this);
            Components.Add(transform);
            if (!asset) PlayerLoop.AddSceneObject(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (activeInHierarchy != was) PlayerLoop.HierarchyActiveChanged(this, !was);
        }

        /// <summary>Sets the flag without messages, for copies and prefabs under construction.</summary>
        internal void SetActiveRaw(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.Type) == null) AddComponent(req.Type);
            var c = AddComponentRaw(type);
            if (c is MonoBehaviour mb && !IsAsset && !Building) PlayerLoop.BehaviourAdded(mb);
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: cannot add " + type.FullName);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            Components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => Collect<T>(true, true).ToArray();

        public T GetComponentInChildren<T>()
        {
            var all = Collect<T>(false, false);
            return all.Count > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(includeInactive, false).ToArray();

        /// <summary>Depth first, this object first; inactive objects only when asked for.</summary>
        List<T> Collect<T>(bool includeInactive, bool selfOnly)
        {
            var found = new List<T>();
            void Walk(GameObject go)
            {
                if (!includeInactive && !go.activeInHierarchy) return;
                foreach (var c in go.Components) if (c is T t) found.Add(t);
                if (selfOnly) return;
                for (int i = 0; i < go.transform.childCount; i++) Walk(go.transform.GetChild(i).gameObject);
            }
            Walk(this);
            return found;
        }

        /// <summary>Calls the named method (any access), parameterless or taking value, on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour mb && mb) received |= Messages.Send(mb, methodName, value);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on '" + name + "'");
        }

        internal override void DestroyNow() => PlayerLoop.DestroyGameObject(this);
    }
}
