// Stand-in for the engine's Transform (not the real engine): the hierarchy and local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position and rotation are derived on each read by walking up the parent chain, and
	/// writes are converted back into the parent's local space. Space has only Self, so Translate's
	/// relativeTo has no effect.
	/// </summary>
	public enum Space { Self }

	public sealed class Transform : Component
	{
		[NonSerialized] internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mPos;
		Quaternion mRot = Quaternion.identity;
		Vector3 mScale = Vector3.one;

		public Vector3 localPosition { get { return mPos; } set { mPos = value; } }
		public Quaternion localRotation { get { return mRot; } set { mRot = value; } }
		/// <summary>
		/// Write-only here, while Unity's localScale can also be read.
		/// </summary>
		public Vector3 localScale { set { mScale = value; } }
		public Vector3 localEulerAngles { get { return mRot.eulerAngles; } set { mRot = Quaternion.Euler(value); } }
		public Vector3 position { get { return mParent is null ? mPos : mParent.TransformPoint(mPos); } set { mPos = mParent is null ? value : mParent.InverseTransformPoint(value); } }
		public Quaternion rotation { get { return mParent is null ? mRot : mParent.rotation * mRot; } set { mRot = mParent is null ? value : Quaternion.Inverse(mParent.rotation) * value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (mParent is not null)
					mParent.mChildren.Remove(this);
				mParent = value;
				if (value is not null)
					value.mChildren.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return mParent is null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform parent) { return (object)this == parent || mParent is not null && mParent.IsChildOf(parent); }
		public Transform FindChild(string name) { return Find(name); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.mChildren.Find(c => c.name == part)) is null)
					return null;
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = mPos + mRot * Vector3.Scale(mScale, p);
			return mParent is null ? p : mParent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			p = Quaternion.Inverse(mRot) * ((mParent is null ? p : mParent.InverseTransformPoint(p)) - mPos);
			return new Vector3(p.x / mScale.x, p.y / mScale.y, p.z / mScale.z);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Translate(Vector3 v) { position += TransformDirection(v); }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { mRot = mRot * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { mRot = mRot * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 axis, float angle) { mRot = mRot * Quaternion.AngleAxis(angle, axis); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(d);
		}
	}
}
