// Stand-in for Unity's Transform and RectTransform: the hierarchy and local/world placement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        internal Transform() { }

        public virtual Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value; }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
        public Vector3 localEulerAngles { get => mLocalRotation.eulerAngles; set => mLocalRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => mParent == null ? localPosition : mParent.TransformPoint(localPosition);
            set => localPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            p = mLocalRotation * Vector3.Scale(mLocalScale, p) + localPosition;
            return mParent == null ? p : mParent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null) p = mParent.InverseTransformPoint(p);
            p = Quaternion.Inverse(mLocalRotation) * (p - localPosition);
            return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformVector(Vector3 v)
        {
            v = mLocalRotation * Vector3.Scale(mLocalScale, v);
            return mParent == null ? v : mParent.TransformVector(v);
        }

        /// <summary>
        /// Get only in this stub; Unity's parent also has a setter, which reparents as SetParent
        /// does with worldPositionStays true.
        /// </summary>
        public Transform parent { get => mParent; }
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];
        public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (p != mParent || (p == null && !Siblings.Contains(this)))
            {
                Siblings.Remove(this);
                mParent = p;
                Siblings.Add(this);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            mGameObject.RefreshState();
        }

        /// <summary>The list this transform sits in: its parent's children, or the scene roots (as transforms).</summary>
        IList<Transform> Siblings => mParent != null ? mParent.mChildren : new RootList(mGameObject);

        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.mChildren.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal virtual void CopyFrom(Transform t)
        {
            mLocalPosition = t.mLocalPosition;
            mLocalRotation = t.mLocalRotation;
            mLocalScale = t.mLocalScale;
        }

        /// <summary>Puts the new transform in this one's place (AddComponent&lt;RectTransform&gt;), keeping parent and children.</summary>
        internal Transform ReplaceWith(Transform t)
        {
            t.mGameObject = mGameObject;
            t.CopyFrom(this);
            t.mParent = mParent;
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = t;
            t.mChildren.AddRange(mChildren);
            foreach (var c in mChildren) c.mParent = t;
            mChildren.Clear();
            mGameObject.mComponents[mGameObject.mComponents.IndexOf(this)] = t;
            mDestroyed = true;
            return t;
        }

        /// <summary>The scene roots seen as a list of transforms (prefab assets have no root list).</summary>
        sealed class RootList : System.Collections.ObjectModel.Collection<Transform>
        {
            readonly bool mLive;
            public RootList(GameObject go) : base(new List<Transform>())
            {
                mLive = !go.mAsset;
                if (mLive) foreach (var r in EngineLoop.sRoots) Items.Add(r.mTransform);
            }
            protected override void InsertItem(int index, Transform item)
            {
                if (mLive) EngineLoop.sRoots.Insert(index, item.mGameObject);
                base.InsertItem(index, item);
            }
            protected override void RemoveItem(int index)
            {
                if (mLive) EngineLoop.sRoots.RemoveAt(index);
                base.RemoveItem(index);
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;

        RectTransform() { }

        Vector2 ParentSize => mParent is RectTransform p ? p.rect.size : Vector2.zero;
        /// <summary>The point in the parent (its pivot at 0,0) the anchors put this pivot at before anchoredPosition.</summary>
        Vector2 AnchorReference
        {
            get
            {
                if (!(mParent is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = anchorMin + (anchorMax - anchorMin) * pivot;
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }
        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorReference + anchoredPosition; return new Vector3(a.x, a.y, mLocalPosition.z); }
            set { anchoredPosition = (Vector2)value - AnchorReference; mLocalPosition.z = value.z; }
        }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, mLocalPosition.z);
            set { anchoredPosition = value; mLocalPosition.z = value.z; }
        }
        public Rect rect
        {
            get
            {
                Vector2 s = ParentSize * (anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * pivot;
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += d * (Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * (Vector2.one - pivot);
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += d * pivot; }
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
                sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition;
            }
            else
            {
                anchoredPosition = t.mLocalPosition;
            }
        }
    }
}
