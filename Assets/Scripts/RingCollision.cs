/*
 * Swings a ring back and forth five units either side of its start along its own right axis,
 * reversing the target every _ResetTime seconds.
 */
using UnityEngine;

public class RingCollision : MonoBehaviour
{
	public float _ResetTime = 1.0f;
	
	public float pResetTime{ set {_ResetTime = value;}}
	
	Vector3 mRightVec = Vector3.zero;
	Vector3 mLeftVec = Vector3.zero;
	
	Vector3 mTargetVec = Vector3.zero;
	
	float mTime = 0.0f;
	
	bool mMovingRight = true;
	
	// Use this for initialization
	void Start () 
	{
		Vector3 temp = transform.right*5.0f;
		
		mRightVec = transform.position + temp;
		mLeftVec = transform.position - temp;
		
		mTargetVec = mRightVec;
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// Moves a fraction of the remaining gap each frame, so the ring eases and seldom reaches
		// an end before the target flips. At 60 frames per second the fraction is about 0.8
		// percent.
		transform.position = Vector3.Lerp(transform.position, mTargetVec, Time.deltaTime*0.5f);
	
		mTime += Time.deltaTime;
		
		if(mTime > _ResetTime)
		{
			mTime = 0.0f;
			
			mTargetVec = mMovingRight?mLeftVec:mRightVec;
			
			mMovingRight = !mMovingRight;
		}
	}
}
