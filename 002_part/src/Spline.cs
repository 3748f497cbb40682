using UnityEngine;

// A path through control nodes: a Catmull-Rom curve through every node (straight segments when
// linear). A place on it is found by time (each node's mTime, 0 at the first node and 1 at the
// end) or by distance along the straight lines between the nodes, whose sum is mLinearLength.
public class Spline
{
	public class Node
	{
		public Vector3 mPoint;
		public Quaternion mQuat = Quaternion.identity;
		public float mTime;
		public float mDist;
	}

	public Node[] mNodes;
	public bool mLoop;
	public bool mAlignTangent;
	public bool mLinear;
	public float mLinearLength;

	// inLoop closes the path back to the first node; inAlignTangent turns the rotation along the
	// path instead of blending the nodes' rotations. Every caller asks for auto time (inAutoTime):
	// RecalculateSpline gives the nodes times in proportion to distance.
	public Spline(int inNodeCount, bool inLoop, bool inAutoTime, bool inAlignTangent, bool inLinear)
	{
		mNodes = new Node[inNodeCount];
		for (int i = 0; i < inNodeCount; i++)
		{
			mNodes[i] = new Node();
		}
		mLoop = inLoop;
		mAlignTangent = inAlignTangent;
		mLinear = inLinear;
	}

	private int pSegmentCount
	{
		get { return mLoop ? mNodes.Length : Mathf.Max(mNodes.Length - 1, 0); }
	}

	private Vector3 GetPoint(int inIndex)
	{
		int n = mNodes.Length;
		inIndex = mLoop ? ((inIndex % n) + n) % n : Mathf.Max(0, Mathf.Min(inIndex, n - 1));
		return mNodes[inIndex].mPoint;
	}

	public void SetControlPoint(int inIndex, Vector3 inPoint, Quaternion inQuat, float inTime)
	{
		mNodes[inIndex].mPoint = inPoint;
		mNodes[inIndex].mQuat = inQuat;
	}

	public void RecalculateSpline()
	{
		mLinearLength = 0.0f;
		for (int i = 0; i < mNodes.Length; i++)
		{
			mNodes[i].mDist = mLinearLength;
			if (i < pSegmentCount)
			{
				mLinearLength += Vector3.Distance(GetPoint(i), GetPoint(i + 1));
			}
		}
		foreach (Node node in mNodes)
		{
			node.mTime = (mLinearLength > 0.0f) ? node.mDist / mLinearLength : 0.0f;
		}
	}

	public void GetPosQuatByTime(float inTime, ref Vector3 outPos, ref Quaternion outQuat)
	{
		inTime = mLoop ? inTime - Mathf.Floor(inTime) : Mathf.Clamp01(inTime);
		GetPosQuat(inTime, false, ref outPos, ref outQuat);
	}

	// Returns the distance actually used: clamped to the ends, or wrapped round a loop.
	public float GetPosQuatByDist(float inDist, ref Vector3 outPos, ref Quaternion outQuat)
	{
		if (mLoop && mLinearLength > 0.0f)
		{
			inDist -= Mathf.Floor(inDist / mLinearLength) * mLinearLength;
		}
		else
		{
			inDist = Mathf.Clamp(inDist, 0.0f, mLinearLength);
		}
		GetPosQuat(inDist, true, ref outPos, ref outQuat);
		return inDist;
	}

	private void GetPosQuat(float inValue, bool inByDist, ref Vector3 outPos, ref Quaternion outQuat)
	{
		int seg = 0;
		float u = 0.0f;
		for (int i = 0; i < pSegmentCount; i++)
		{
			float start = inByDist ? mNodes[i].mDist : mNodes[i].mTime;
			float end = (i + 1 < mNodes.Length) ? (inByDist ? mNodes[i + 1].mDist : mNodes[i + 1].mTime) : (inByDist ? mLinearLength : 1.0f);
			if (inValue >= start)
			{
				seg = i;
				u = (end > start) ? Mathf.Clamp01((inValue - start) / (end - start)) : 0.0f;
			}
		}

		Vector3 p0 = GetPoint(seg - 1), p1 = GetPoint(seg), p2 = GetPoint(seg + 1), p3 = GetPoint(seg + 2);
		Vector3 tangent = p2 - p1;
		if (mLinear)
		{
			outPos = Vector3.Lerp(p1, p2, u);
		}
		else
		{
			Vector3 a = 2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3;
			Vector3 b = -p0 + 3.0f * p1 - 3.0f * p2 + p3;
			outPos = 0.5f * (2.0f * p1 + (p2 - p0) * u + a * (u * u) + b * (u * u * u));
			tangent = 0.5f * ((p2 - p0) + 2.0f * u * a + 3.0f * u * u * b);
		}

		if (mAlignTangent)
		{
			if (tangent.sqrMagnitude > 0.0f)
			{
				outQuat = Quaternion.LookRotation(tangent);
			}
		}
		else
		{
			Quaternion q2 = mNodes[(seg + 1 < mNodes.Length) ? seg + 1 : (mLoop ? 0 : seg)].mQuat;
			outQuat = Quaternion.Slerp(mNodes[seg].mQuat, q2, u);
		}
	}
}
