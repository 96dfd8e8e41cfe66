// Stand-in for the Unity engine: Transform and RectTransform (no renderer, the values are kept and computed).
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parent_;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 pos;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		internal Transform() {}

		public Transform parent { get { return parent_; } }
		// Local values are kept whichever way the parent is set.
		public void SetParent(Transform p) {
			// Unity's one-argument SetParent instead adjusts the local values so the world
			// position, rotation and scale stay the same.
			if (parent_ == p) return;
			if (parent_ != null) parent_.children.Remove(this);
			else Engine.roots.Remove(go);
			parent_ = p;
			if (p != null) p.children.Add(this);
			else Engine.roots.Add(go);
			Engine.Sync(go);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public virtual Vector3 localPosition {
			get { return pos; }
			set { pos = value; }
		}
		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			var q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parent_ != null ? parent_.TransformPoint(q) : q;
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			var q = Quaternion.Inverse(localRotation) * ((parent_ != null ? parent_.InverseTransformPoint(p) : p) - localPosition);
			var s = localScale;
			return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
		}

		internal virtual void CopyLocal(Transform t) {
			pos = t.pos;
			localScale = t.localScale;
			localRotation = t.localRotation;
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		public Vector2 offsetMin {
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set {
				var d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
			}
		}
		public Vector2 offsetMax {
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set {
				var d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += Vector2.Scale(d, pivot);
			}
		}

		// Without a RectTransform parent the rect is the screen, as for a canvas.
		public Rect rect {
			get {
				var p = parent_ as RectTransform;
				var s = p == null ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(p.rect.size, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}

		Vector2 anchorPoint {
			get {
				var p = parent_ as RectTransform;
				if (p == null) return Vector2.zero;
				var r = p.rect;
				return r.min + Vector2.Scale(r.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
			}
		}
		public override Vector3 localPosition {
			get { var a = anchorPoint + anchoredPosition; return new Vector3(a.x, a.y, pos.z); }
			set { anchoredPosition = (Vector2)value - anchorPoint; pos.z = value.z; }
		}

		internal override void CopyLocal(Transform t) {
			base.CopyLocal(t);
			var r = (RectTransform)t;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
			anchoredPosition = r.anchoredPosition;
			sizeDelta = r.sizeDelta;
		}
	}
}
