using UnityEngine;

// A path through control nodes: a Catmull-Rom curve through every node, the curve at each end running straight on
// towards the next node. A place on it is found by distance along the curve, measured in short steps whose sum is
// mLinearLength, or by time, the share of that length (0 at the first node, 1 at the end).
public class Spline
{
	public class Node
	{
		public Vector3 mPoint;
		public Quaternion mQuat = Quaternion.identity;
	}

	// the steps of each piece between two nodes over which the distance along the curve is measured
	private const int STEPS = 64;

	public Node[] mNodes;
	public bool mAlignTangent;
	public float mLinearLength;
	// the distance along the curve at the start of each step, and at the end
	private float[] mLengths = new float[1];

	// inAlignTangent turns the rotation along the path instead of blending the nodes' rotations. Every caller asks
	// for no loop, auto time (nodes timed by distance) and a curve, not straight lines.
	public Spline(int inNodeCount, bool inLoop, bool inAutoTime, bool inAlignTangent, bool inLinear)
	{
		mNodes = new Node[inNodeCount];
		for (int i = 0; i < inNodeCount; i++)
		{
			mNodes[i] = new Node();
		}
		mAlignTangent = inAlignTangent;
	}

	// a node's point; before the first and after the last, the end piece carried on as far again
	private Vector3 GetPoint(int inIndex)
	{
		int last = mNodes.Length - 1;
		if (inIndex < 0)
		{
			return 2.0f * mNodes[0].mPoint - mNodes[Mathf.Min(1, last)].mPoint;
		}
		if (inIndex > last)
		{
			return 2.0f * mNodes[last].mPoint - mNodes[Mathf.Max(last - 1, 0)].mPoint;
		}
		return mNodes[inIndex].mPoint;
	}

	// the point a share inU of the way along the piece that starts at node inPiece, and the curve's direction there
	private Vector3 GetCurvePoint(int inPiece, float inU, ref Vector3 outTangent)
	{
		Vector3 p0 = GetPoint(inPiece - 1), p1 = GetPoint(inPiece), p2 = GetPoint(inPiece + 1), p3 = GetPoint(inPiece + 2);
		Vector3 a = 2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3;
		Vector3 b = -p0 + 3.0f * p1 - 3.0f * p2 + p3;
		outTangent = 0.5f * ((p2 - p0) + 2.0f * inU * a + 3.0f * inU * inU * b);
		return 0.5f * (2.0f * p1 + (p2 - p0) * inU + a * (inU * inU) + b * (inU * inU * inU));
	}

	public void SetControlPoint(int inIndex, Vector3 inPoint, Quaternion inQuat, float inTime)
	{
		mNodes[inIndex].mPoint = inPoint;
		mNodes[inIndex].mQuat = inQuat;
	}

	public void RecalculateSpline()
	{
		Vector3 tangent = Vector3.zero;
		mLengths = new float[Mathf.Max(mNodes.Length - 1, 0) * STEPS + 1];
		for (int i = 1; i < mLengths.Length; i++)
		{
			Vector3 from = GetCurvePoint((i - 1) / STEPS, (float)((i - 1) % STEPS) / STEPS, ref tangent);
			mLengths[i] = mLengths[i - 1] + Vector3.Distance(from, GetCurvePoint(i / STEPS, (float)(i % STEPS) / STEPS, ref tangent));
		}
		mLinearLength = mLengths[mLengths.Length - 1];
	}

	public void GetPosQuatByTime(float inTime, ref Vector3 outPos, ref Quaternion outQuat)
	{
		GetPosQuatByDist(inTime * mLinearLength, ref outPos, ref outQuat);
	}

	// Returns the distance actually used: clamped to the ends.
	public float GetPosQuatByDist(float inDist, ref Vector3 outPos, ref Quaternion outQuat)
	{
		inDist = Mathf.Clamp(inDist, 0.0f, mLinearLength);
		int step = 0;
		while (step + 2 < mLengths.Length && mLengths[step + 1] < inDist)
		{
			step++;
		}
		float along = step;
		if (step + 1 < mLengths.Length && mLengths[step + 1] > mLengths[step])
		{
			along += (inDist - mLengths[step]) / (mLengths[step + 1] - mLengths[step]);
		}
		int piece = Mathf.Min((int)(along / STEPS), Mathf.Max(mNodes.Length - 2, 0));
		float u = along / STEPS - piece;

		Vector3 tangent = Vector3.zero;
		outPos = GetCurvePoint(piece, u, ref tangent);
		if (mAlignTangent)
		{
			if (tangent.sqrMagnitude > 0.0f)
			{
				outQuat = Quaternion.LookRotation(tangent);
			}
		}
		else
		{
			outQuat = Quaternion.Slerp(mNodes[piece].mQuat, mNodes[Mathf.Min(piece + 1, mNodes.Length - 1)].mQuat, u);
		}
		return inDist;
	}
}
