/*
 * Moves a pass target back and forth between two end markers, or forward and back, and plays its
 * hit sequence. InitNPC sets the speed from difficulty and picks the first leg. While the shared
 * static mUpdate is true, Update steps the target each frame and flips it at each end, or resets
 * it when looping is off. PlayDestroyAnim starts a timed hit state, with an explosion when a
 * QBPassGame parent exists, during which Update only counts down.
 */
using UnityEngine;

public class TargetController : MonoBehaviour 
{
	/// <summary>
	/// Seconds left on the hit timer below which the explosion stops emitting. With _DestroyIdle of
	/// 2, that is about 0.45 seconds after the hit.
	/// </summary>
	public static float mParticleTime = 1.55f;
	public enum MovementDir
	{
		LEFT,
		RIGHT,
		FORWARD,
		BACKWARD,
		NONE
	};
	
	public enum YardDist
	{
		FIVE,
		TEN,
		FIFTEEN,
	}
	
	public float _ChangeDist = 1.0f;
	public bool _LoopMovement = true;
	
	public float _MoveSpeed = 2.0f;
	public float _MoveSpeed_DM = 4.0f;
	public float _MoveSpeed_DH = 6.0f;
	public GameObject _LeftEnd;
	public GameObject _RightEnd;
	public MovementDir _StartMove;
	public YardDist _YardLine;
	public float _DestroyIdle = 2.0f;
	

	Vector3 mTargetPos;
	Vector3 mStartPos;
	Vector3 mDir;
	float mHitTime = 0.0f;
	bool mCheckHitAnim = false;
	
	QBPassGame mParent = null;
	
	/// <summary>
	/// Shared by every target; FootballCommon.InitCommon clears it.
	/// </summary>
	public static bool mUpdate;

	public bool pIsHit
	{
		get 
		{
			return mCheckHitAnim;
		}
	}
	
	MovementDir mCurDir = MovementDir.NONE;
	
	public MovementDir pMoveDir
	{
		get 
		{
			return mCurDir;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		mStartPos = transform.position;
		
		mParent = transform.root.GetComponent(typeof(QBPassGame)) as QBPassGame;
	}

	
	void InitNPC()
	{
		UtDebug.Assert(_LeftEnd != null, " Left end marker not setup!");
		UtDebug.Assert(_RightEnd != null, " Right end marker not setup!");
		
		if(GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
		{
			_MoveSpeed = _MoveSpeed_DM;
		}
		else if(GameManager.mDifficulty == GameManager.Difficulty.HARD)
		{
			_MoveSpeed = _MoveSpeed_DH;
		}
		
		if(mParent != null && mParent.mHasTarget && mParent.mTarget != null)
		{
			// Each child Animation gets an AvAvatarAnim with no events before the Hold pose is
			// set.
			foreach(Animation anim in GetComponentsInChildren(typeof(Animation)))
			{
				AvAvatarAnim avAnim = anim.gameObject.AddComponent(typeof(AvAvatarAnim)) as AvAvatarAnim;
				avAnim._Events = new AvAvatarAnimEvent[0];
			}
			
			PlayAnimation("Hold", WrapMode.Loop);
		}
		

		// Without both end markers mCurDir stays NONE, so Update never moves the target.
		if(_LeftEnd == null || _RightEnd == null)
		{
			return;	
		}
		
		mCurDir = _StartMove;
		mDir = transform.right;
		
		mTargetPos = transform.position;
		// Only z comes from the end marker, while x and y stay at the current position. Heading
		// for the left end moves along transform.right, and heading for the right end moves along
		// -transform.right.
		mTargetPos.z = _LeftEnd.transform.position.z;
		
		
		if(_StartMove == MovementDir.RIGHT)
		{
			mTargetPos.z = _RightEnd.transform.position.z;
			mDir = -transform.right;
		}		
		
		mCurDir = _StartMove;
		
		transform.position = mStartPos;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(mUpdate == false || mCurDir == MovementDir.NONE)
		{
			return;	
		}
		
		if(mCheckHitAnim == true)
		{
			mHitTime -= Time.deltaTime;
			
			if(mParent != null)
			{
				// Emission stops once the timer drops under mParticleTime, before the hit state
				// ends.
				if(mHitTime < mParticleTime)
				{
					GameUtilities.SetParticleEmit(mParent._ExplosionParticle, false);
				}
				
				if(mHitTime < 0.0f)
				{				
					// At the end the collider stops being a trigger and the target returns to its
					// Hold loop.
					collider.isTrigger = false;			
					PlayAnimation("Idle", WrapMode.Loop);	
					
					PlayAnimation("Hold", WrapMode.Loop);
					
					mCheckHitAnim = false;
				}
			}
			else
			{
				if(mHitTime < 0.0f)
				{
					PlayAnimation("Idle", WrapMode.Loop);
					mCheckHitAnim = false;
				}
			}
			
			return;
		}	
		
		
		
		Vector3 pos = transform.position + mDir*_MoveSpeed*Time.deltaTime;
		
		transform.position = pos;
		
		Vector3 vec = pos - mTargetPos;
		
		// _ChangeDist is compared with a squared distance, so 1 means within 1 unit of the end.
		if(vec.sqrMagnitude <= _ChangeDist)
		{
			if(_LoopMovement == true)
			{
				
				if(mCurDir == MovementDir.LEFT)
				{
					mTargetPos.z = _RightEnd.transform.position.z;
					mDir = -transform.right;
					mCurDir = MovementDir.RIGHT;
				}
				else if(mCurDir == MovementDir.RIGHT)
				{
					mTargetPos.z = _LeftEnd.transform.position.z;
					mDir = transform.right;
					mCurDir = MovementDir.LEFT;
				}
				else if(mCurDir == MovementDir.FORWARD)
				{
					// Forward and backward legs only flip direction, and mTargetPos stays
					// unchanged.
					mDir = -transform.forward;
					mCurDir = MovementDir.BACKWARD;
				}
				else if(mCurDir == MovementDir.BACKWARD)
				{
					mDir = transform.forward;
					mCurDir = MovementDir.FORWARD;	
				}
			}
			else
			{
				// Without looping the target goes back to its start and stops.
				SelfReset();
			}
			
			
		}
	}
		
	void PlayAnimation(string inAnimName, WrapMode inMode)
	{
		AvAvatarAnimation avAnim = new AvAvatarAnimation(inAnimName);
		
		avAnim.mWrapMode = inMode;
		
		// Sent to this object and all its children. DontRequireReceiver avoids an error when
		// nothing handles Animate.
		BroadcastMessage("Animate", avAnim,SendMessageOptions.DontRequireReceiver
			);
	}
	
	void PlayDestroyAnim()
	{
		BackgroundAudio.pTargetHit = true;
		
		PlayAnimation("Hit", WrapMode.ClampForever);		

		mHitTime = _DestroyIdle;
		mCheckHitAnim = true;	
		
		
		if(mParent != null)
		{
			// Integer Range excludes the upper bound, so this picks Hit1 through Hit4.
			int explosionNo = Random.Range (1,5);
			
			PlayAnimation("Hit" + explosionNo, WrapMode.ClampForever);		
			
			collider.isTrigger = true;
			
			mParent._ExplosionParticle.transform.position = transform.position;
			GameUtilities.SetParticleEmit(mParent._ExplosionParticle, true);
		}
	}
		
	public void SetMovement(Vector3 inDir, Vector3 inTarget, MovementDir inMove)
	{
		// Lets a caller set the leg directly, overriding what InitNPC chose.
		mDir = inDir;
		mTargetPos = inTarget;
		mCurDir = inMove;
	}
	
	
	public void SelfReset()
	{
		transform.position = mStartPos;
		mCurDir = MovementDir.NONE;	
		PlayAnimation("Hold", WrapMode.Loop);
	}
}
