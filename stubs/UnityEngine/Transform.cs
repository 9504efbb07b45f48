// Stand-in for the engine's Transform and RectTransform (positions add up the parents; rotation kept, not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new();
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Transform parent { get => _parent; set => SetParent(value, true); }
        internal Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 position
        {
            // The parent's rotation is not applied to localPosition; Unity rotates the offset, so
            // positions under a rotated parent differ.
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Vector3.Unscale(value - _parent.position, _parent.lossyScale);
        }
        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            Vector3 pos = position, scale = lossyScale; var rot = rotation;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                localScale = parent is null ? scale : Vector3.Unscale(scale, parent.lossyScale);
            }
            Engine.RefreshTree(gameObject);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        // A RectTransform added to an object takes the place of its Transform.
        internal void ReplaceWith(Transform t)
        {
            t.localPosition = localPosition; t.localRotation = localRotation; t.localScale = localScale;
            t._parent = _parent; t.children = children;
            if (_parent is not null) _parent.children[_parent.children.IndexOf(this)] = t;
            foreach (var c in children) c._parent = t;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
