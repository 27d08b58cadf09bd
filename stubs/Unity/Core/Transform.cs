// Stand-in for Unity's UnityEngine.Transform and RectTransform: local position, rotation and
// scale under a parent, world values composed through the parents, children kept in order,
// and lookup of children by path ("a/b/c"), inactive ones included.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component
    {
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        internal Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(_localRotation) * (v - _localPosition), _localScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        /// <summary>Rotates about an axis given in this transform's own space.</summary>
        public void Rotate(Vector3 axis, float angle) => _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);

        public Transform parent { get => _parent; set => SetParent(value, true); }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves this object to the end of the new parent's children; by default it keeps its world place.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var p = parent; p != null; p = p._parent) if (p == this) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                _localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            if (gameObject.activeInHierarchy != wasActive) PlayerLoop.HierarchyActiveChanged(gameObject, !wasActive);
        }

        /// <summary>Re-links without touching local values or sending messages.</summary>
        internal void SetParentRaw(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        internal Transform[] Children() => _children.ToArray();

        public void SetAsLastSibling()
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Add(this);
        }

        /// <summary>Finds a descendant by a path of names ("a/b/c"), inactive objects included; null if absent.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        /// <summary>Copies the local values of another transform (for Instantiate).</summary>
        internal virtual void CopyLocal(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; }

        /// <summary>Anchors are taken as centred, so this is the local position's x and y.</summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (from is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
