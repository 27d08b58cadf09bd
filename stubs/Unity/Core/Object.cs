// Stand-in for Unity's UnityEngine.Object: name, instance id, Destroy (deferred to the end of the
// frame), Instantiate (a deep copy, see Cloner), and Unity's null rules: a destroyed object is
// false as a bool and compares equal to null.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        int _id = ++s_nextId;
        string _name = "";

        /// <summary>Set once the object has really been destroyed (at the end of the frame).</summary>
        internal bool IsDestroyed;

        public virtual string name { get => _name; set => _name = value; }

        public int GetInstanceID() => _id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'; destroy the GameObject instead.");
                return;
            }
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.IsAsset == true)
            {
                Debug.LogError("Destroying assets is not permitted: " + obj.name);
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) => Destroy(obj, 0f);

        /// <summary>There are no scenes to load here, so every object already lives until it is destroyed.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, position, rotation);

        /// <summary>Destroys at once; overridden by GameObject and Component to run OnDestroy and unhook.</summary>
        internal virtual void DestroyNow() => IsDestroyed = true;

        /// <summary>A copy of an object that is no GameObject or Component (a sprite, texture, settings).</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++s_nextId;
            return copy;
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type Type;

        public RequireComponent(Type requiredComponent) { Type = requiredComponent; }
    }
}
