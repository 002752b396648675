// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): hierarchy and local/world pose, written from the game's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => _parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation;
            set => m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>Product of the local scales up the chain (rotation skew ignored).</summary>
        public Vector3 lossyScale => _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>Direct children; a snapshot, so destroying children while looping is safe.</summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == (object)parent)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                p = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p);
            }
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null)
            {
                p = _parent.InverseTransformPoint(p);
            }
            return Vector3.Scale(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), Inverse(m_LocalScale));
        }

        private static Vector3 Inverse(Vector3 s) =>
            new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>With worldPositionStays the world pose is kept, else the local values are.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == (object)_parent)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError($"Cannot parent {name} under its own child {parent.name}.");
                return;
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = _parent == null ? worldScale : Vector3.Scale(worldScale, Inverse(_parent.lossyScale));
            }
            _gameObject.SyncActivation();
        }

        /// <summary>Re-links the hierarchy only: a new root stays in its old root's scene (or asset state).</summary>
        internal void SetParentRaw(Transform parent)
        {
            GameObject go = _gameObject;
            GameObject oldRoot = go.Root;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                go._scene?.roots.Remove(go);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
                go._scene = null;
                go._isAsset = false;
            }
            else
            {
                go._scene = oldRoot._scene;
                go._isAsset = oldRoot._isAsset;
                go._scene?.roots.Add(go);
            }
        }

        private List<GameObject> SiblingList(out List<Transform> transforms)
        {
            transforms = _parent?._children;
            return _parent == null ? _gameObject._scene?.roots : null;
        }

        public void SetSiblingIndex(int index)
        {
            List<GameObject> roots = SiblingList(out List<Transform> siblings);
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
            else if (roots != null)
            {
                roots.Remove(_gameObject);
                roots.Insert(Mathf.Clamp(index, 0, roots.Count), _gameObject);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        internal void CopyPoseFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }
    }

    /// <summary>UI transform: anchoredPosition is the local x/y (anchors taken to meet at the parent's pivot).</summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>Local rectangle around the pivot: size = parent size * anchor span + sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                Vector2 size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Left || edge == Edge.Right ? 0 : 1;
            bool fromMax = edge == Edge.Right || edge == Edge.Top;
            float anchor = fromMax ? 1f : 0f;
            m_AnchorMin[axis] = anchor;
            m_AnchorMax[axis] = anchor;
            m_SizeDelta[axis] = size;
            Vector2 p = anchoredPosition;
            // The result is stored as localPosition, so it is measured from the parent's pivot.
            // For example, the Left edge with inset 10, size 50 and pivot 0.5 gives x = 35 from
            // the parent's pivot. In Unity the same anchoredPosition is measured from the anchor
            // on the chosen edge, which puts the object 35 to the right of the parent's left edge.
            p[axis] = fromMax ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            anchoredPosition = p;
        }
    }
}
