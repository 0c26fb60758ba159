// Stand-in for Unity's Transform and RectTransform: a local pose (position, rotation, scale)
// under an optional parent, with the world pose and the point/direction conversions worked out
// through the parent chain. Setting the parent keeps the world pose unless asked otherwise.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>The world scale (parent scales multiplied through, ignoring skew).</summary>
        public Vector3 lossyScale
        {
            // Scales are multiplied per axis even under a rotated parent. Unity derives lossyScale
            // from the rotated world matrix, so the two can differ when a rotated parent's scale
            // is not uniform.
            get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 inverseScale = new Vector3(Inverse(_localScale.x), Inverse(_localScale.y), Inverse(_localScale.z));
                Matrix4x4 inverseLocal = Matrix4x4.Scale(inverseScale)
                    * Matrix4x4.Rotate(Quaternion.Inverse(_localRotation))
                    * Matrix4x4.Translate(-_localPosition);
                return (object)_parent == null ? inverseLocal : inverseLocal * _parent.worldToLocalMatrix;
            }
        }

        private static float Inverse(float f)
        {
            return f == 0f ? 0f : 1f / f;
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(v.x * Inverse(s.x), v.y * Inverse(s.y), v.z * Inverse(s.z));
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return (object)_parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        /// <summary>Moves along the transform's own axes.</summary>
        public void Translate(float x, float y, float z)
        {
            position = position + TransformDirection(new Vector3(x, y, z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        /// <summary>Points forward at worldPosition, with up toward worldUp.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-10f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        /// <summary>Moves under parent (null: to the root); keeps the world pose when worldPositionStays.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            AttachTo(parent);
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                _localScale = (object)_parent == null ? worldScale : Divide(worldScale, _parent.lossyScale);
            }
            Host.SyncTree(_gameObject);
        }

        /// <summary>Changes the parent link only (no pose change, no messages).</summary>
        internal void AttachTo(Transform parent)
        {
            if ((object)_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if ((object)parent != null)
            {
                parent._children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            // This enumerates a snapshot, so reparenting children inside a foreach still visits
            // every one of them. Unity walks the live list, where doing that skips children.
            return _children.ToArray().GetEnumerator();
        }
    }

    /// <summary>A UI element's transform (no layout is done).</summary>
    public sealed class RectTransform : Transform
    {
    }
}
