// Stand-in for the Unity engine (UnityEngine): Transform, the parent/child hierarchy and its space maths. Real.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 _localPosition = Vector3.zero;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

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

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			// Scales are multiplied axis by axis, ignoring rotations. Unity derives lossyScale
			// from the world matrix, so the results differ when a parent is scaled non-uniformly
			// and a child is rotated: a parent scale of (2,1,1) and a child turned 90° about z
			// give (2,1,1) here, where Unity reports about (1,2,1).
			get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (IsNull(value)) value = null;
				if (ReferenceEquals(_parent, value)) return;
				if (value != null && value.IsChildOf(this))
				{
					Debug.LogError("Cannot make " + name + " a child of its own descendant " + value.name);
					return;
				}
				Vector3 wp = position;
				Quaternion wr = rotation;
				Vector3 ws = lossyScale;
				bool was = _go.activeInHierarchy;
				SetParentRaw(value);
				position = wp;
				rotation = wr;
				if (value == null) _localScale = ws;
				else
				{
					Vector3 ps = value.lossyScale;
					_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				}
				bool now = _go.activeInHierarchy;
				if (!was && now) EngineCore.Activate(_go);
				else if (was && !now) EngineCore.Deactivate(_go);
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void SetParentRaw(Transform p)
		{
			if ((object)_parent != null) _parent._children.Remove(this);
			_parent = p;
			if ((object)p != null) p._children.Add(this);
		}

		public Transform root
		{
			get { Transform t = this; while ((object)t._parent != null) t = t._parent; return t; }
		}

		public int childCount { get { return _children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws
		/// its own "Transform child out of bounds" exception.
		/// </summary>
		public Transform GetChild(int index) { return _children[index]; }

		public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t._parent)
				if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		// Each '/'-separated part of the path names a direct child (inactive ones included), as in Unity.
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur._children)
					if (!c.destroyed && c._go._name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public Transform FindChild(string name) { return Find(name); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return (object)_parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
