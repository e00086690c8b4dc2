// Stand-in for UnityEngine's Transform and RectTransform (Unity engine, not available here): a position/rotation/scale hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 localPos = Vector3.zero, localScl = Vector3.one;
        private Quaternion localRot = Quaternion.identity;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 lossyScale { get { return parentTransform == null ? localScl : Mul(parentTransform.lossyScale, localScl); } }
        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : Multiply(parentTransform.rotation, localRot); }
            set { localRot = parentTransform == null ? value : Multiply(Inverse(parentTransform.rotation), value); }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPos + Rotate(localRot, Mul(localScl, p));
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }
        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = (parentTransform == null ? world : parentTransform.InverseTransformPoint(world)) - localPos;
            p = Rotate(Inverse(localRot), p);
            return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scl = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public void Translate(Vector3 translation) { position = position + Rotate(rotation, translation); }
        public void Rotate(Vector3 eulers) { localRot = Multiply(localRot, Quaternion.Euler(eulers)); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        private static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Quaternion Inverse(Quaternion q) { Quaternion r = q; r.x = -q.x; r.y = -q.y; r.z = -q.z; return r; }
        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            Quaternion r = Quaternion.identity;
            r.w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z;
            r.x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y;
            r.y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x;
            r.z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w;
            return r;
        }
        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            Quaternion p = Quaternion.identity;
            p.w = 0; p.x = v.x; p.y = v.y; p.z = v.z;
            Quaternion r = Multiply(Multiply(q, p), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Only the width is filled in from sizeDelta, so rect.height is always 0 here, while
        /// Unity's rect also carries the height and the position.
        /// </summary>
        public Rect rect { get { return new Rect { width = sizeDelta.x }; } }
    }
}
