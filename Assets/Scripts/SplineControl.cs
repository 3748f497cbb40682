using System.Collections.Generic;
using UnityEngine;

// Carries its object along mSpline at Speed units a second. CurrentPos is the distance travelled
// along the spline; at the end mEndReached is set and the object stops. ResetSpline builds the
// spline from the children of SplineObject, in order; enabling the component runs it and puts the
// object at the path's start.
public class SplineControl : MonoBehaviour
{
	public Transform SplineObject;
	public float Speed = 0.0f;
	// Offset of the object from the path, in the path's frame (x right, y up, z forward).
	public Vector3 _Offset = Vector3.zero;
	// Turns the object gradually (over about a fifth of a second) instead of snapping to the path.
	public bool SmoothMovement = false;
	// Moves on Update calls made by other scripts even while this component is disabled.
	public bool _AlwaysUpdate = false;
	public bool _Draw = false;

	public Spline mSpline;
	public float CurrentPos;
	public bool mEndReached;

	protected void OnEnable()
	{
		if (SplineObject != null)
		{
			ResetSpline();
			PlaceOnSpline(0.0f);
		}
	}

	protected void Update()
	{
		if (mSpline != null && !mEndReached && (enabled || _AlwaysUpdate))
		{
			MoveOnSpline(Time.deltaTime);
		}
	}

	public void ResetSpline()
	{
		List<Transform> points = new List<Transform>();
		foreach (Transform t in SplineObject)
		{
			points.Add(t);
		}
		Spline sp = new Spline(points.Count, false, true, false, false);
		for (int i = 0; i < points.Count; i++)
		{
			sp.SetControlPoint(i, points[i].position, points[i].rotation, 0.0f);
		}
		sp.RecalculateSpline();
		SetSpline(sp);
	}

	public virtual void SetSpline(Spline inSpline)
	{
		mSpline = inSpline;
		CurrentPos = 0.0f;
		mEndReached = false;
	}

	public virtual void SetPosOnSpline(float inPos)
	{
		PlaceOnSpline(inPos);
	}

	void PlaceOnSpline(float inPos)
	{
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		CurrentPos = mSpline.GetPosQuatByDist(inPos, ref pos, ref rot);
		if (SmoothMovement)
		{
			rot = Quaternion.Slerp(transform.rotation, rot, Mathf.Clamp01(Time.deltaTime * 5.0f));
		}
		transform.rotation = rot;
		transform.position = pos + rot * _Offset;
	}

	public void MoveOnSpline(float inDeltaTime)
	{
		// a disabled control, moved by another script's calls, carries its object along the path itself
		if (enabled)
			SetPosOnSpline(CurrentPos + Speed * inDeltaTime);
		else
			PlaceOnSpline(CurrentPos + Speed * inDeltaTime);
		if (CurrentPos >= mSpline.mLinearLength)
		{
			mEndReached = true;
		}
	}
}
