// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local and world placement, UI rectangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentRef != null) t = t.parentRef;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef) return;
			for (var t = p; t != null; t = t.parentRef)
			{
				if (t == this) return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			var before = EngineLoop.ActiveStates(gameObject);
			var oldScene = root.gameObject.sceneData;
			if (parentRef != null) parentRef.children.Remove(this);
			else gameObject.MoveToScene(null);
			parentRef = p;
			if (p != null) p.children.Add(this);
			else gameObject.MoveToScene(oldScene);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineLoop.ApplyActivation(before);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Swaps this transform for a RectTransform on the same GameObject, keeping its place.
		internal void ReplaceWith(Transform other)
		{
			other.Attach(gameObject);
			other.localPos = localPos;
			other.localRot = localRot;
			other.localScl = localScl;
			other.parentRef = parentRef;
			if (parentRef != null) parentRef.children[parentRef.children.IndexOf(this)] = other;
			foreach (var c in children)
			{
				c.parentRef = other;
				other.children.Add(c);
			}
			children.Clear();
			parentRef = null;
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
			set { localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
			set { localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get
			{
				if (parentRef == null) return localScl;
				return Vector3.Scale(parentRef.lossyScale, localScl);
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>
		/// Scale is combined axis by axis before rotating, so a rotated parent with uneven scale
		/// gives other points than Unity, whose matrix keeps the skew.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			// The up is the world's up, as every caller passes.
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children)
				{
					if (c.gameObject.name == part) { found = c; break; }
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		List<Transform> Siblings()
		{
			if (parentRef != null) return parentRef.children;
			var scene = gameObject.sceneData;
			if (scene == null) return null;
			var list = new List<Transform>();
			foreach (var go in scene.roots) list.Add(go.transform);
			return list;
		}

		public int GetSiblingIndex()
		{
			var s = Siblings();
			return s == null ? 0 : s.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (parentRef != null)
			{
				parentRef.children.Remove(this);
				parentRef.children.Insert(Mathf.Clamp(index, 0, parentRef.children.Count), this);
			}
			else if (gameObject.sceneData != null)
			{
				var roots = gameObject.sceneData.roots;
				roots.Remove(gameObject);
				roots.Insert(Mathf.Clamp(index, 0, roots.Count), gameObject);
			}
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentRef)
			{
				if (t == p) return true;
			}
			return false;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);
		Vector2 size = new Vector2(100f, 100f);

		internal RectTransform() { }

		/// <summary>
		/// A RectTransform whose parent is not one measures against an empty rectangle, so
		/// stretched anchors add nothing, whereas in Unity a screen-space canvas sizes its own
		/// rectangle to the screen.
		/// </summary>
		Rect ParentRect()
		{
			return parentRef is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
		}

		// Where anchoredPosition (0,0) lies in the parent's space.
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			Vector2 a = anchorMinValue + Vector2.Scale(anchorMaxValue - anchorMinValue, pivotValue);
			return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
		}

		public Vector2 anchorMin
		{
			get { return anchorMinValue; }
			set { anchorMinValue = value; }
		}

		public Vector2 anchorMax
		{
			get { return anchorMaxValue; }
			set { anchorMaxValue = value; }
		}

		public Vector2 pivot
		{
			get { return pivotValue; }
			set { pivotValue = value; }
		}

		public Vector2 sizeDelta
		{
			get { return size; }
			set { size = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPos - AnchorReference(); }
			set
			{
				Vector2 p = value + AnchorReference();
				localPos = new Vector3(p.x, p.y, localPos.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector3(a.x, a.y, localPos.z);
			}
			set
			{
				anchoredPosition = new Vector2(value.x, value.y);
				localPos.z = value.z;
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(size, pivotValue); }
			set
			{
				Vector2 offset = value - offsetMin;
				size = size - offset;
				anchoredPosition = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(size, Vector2.one - pivotValue); }
			set
			{
				Vector2 offset = value - offsetMax;
				size = size + offset;
				anchoredPosition = anchoredPosition + Vector2.Scale(offset, pivotValue);
			}
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect();
				Vector2 s = size + Vector2.Scale(anchorMaxValue - anchorMinValue, pr.size);
				return new Rect(-pivotValue.x * s.x, -pivotValue.y * s.y, s.x, s.y);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float value)
		{
			Rect pr = ParentRect();
			if (axis == Axis.Horizontal) size.x = value - pr.width * (anchorMaxValue.x - anchorMinValue.x);
			else size.y = value - pr.height * (anchorMaxValue.y - anchorMinValue.y);
		}
	}
}
