/*
 * Drives one defender through a small state machine. It sidesteps along its z axis while the
 * target is off to the side. It switches to running along -x once the target lines up with its x
 * axis or is reported tackled, tackles when the target enters an arc in front of it, and goes home
 * on reaching its run point. Ball hits push it into Stun, and the earlier state comes back when
 * the stun clip finishes.
 */
using UnityEngine;

public class DefensiveController : MonoBehaviour
{
	/// <summary>
	/// Band, in degrees, for the absolute heading to the target measured from world +z. Only a
	/// target almost exactly along the x axis, between 89 and 91, starts the run.
	/// </summary>
	public static float mMinAngle = 89.0f;
	public static float mMaxAngle = 91.0f;
	public static float mAttackRadius = 1.0f;
	public static float mArcAngle = 25.0f;
	
	public static string _Run = "RunBackPursuit";
	static string _SideStepL = "QBSideStepNoBallL";
	
	static string _SideStepR = "QBSideStepNoBallR";
	public static string _Tackle = "QBSack";
	public static string _Stun = "BBallTakeHitHighFront";
	
	public float _MoveSpeed = 1.0f;
	public float _MoveSpeed_DM = 3.0f;
	public float _MoveSpeed_DH = 5.0f;
	public float _SideWaySpeed = 5.0f;
	public float _SideWaySpeed_DM = 7.0f;
	public float _SideWaySpeed_DH = 9.0f;
	
	[System.NonSerialized]
	public Transform mTarget;
	
	[System.NonSerialized]
	public FootballCommon mEventReceiver;
	
	public bool _CheckBallHit = false;
	
	public enum State
	{
		SideStep,
		Attack,
		Tackle,
		Stun,
		Rest			
	};
	
	/// <summary>
	/// Compared against a squared distance, so 4 means the run ends within 2 units of mTargetPos.
	/// </summary>
	public static float mReachDistance = 4.0f;
	
	State mState;
	State mLastState;
	
	AvAvatar mAvatar;	
	
	Vector3 mTargetPos;
	Vector3 mStartPos;
	Vector3 mEulerAngle = Vector3.zero;
	
	Vector3 mDir;
	
	string mCurAnim = "";
	
	/// <summary>
	/// True faces yaw 0 and steps along +z with the right sidestep loop. False faces yaw 180 and
	/// steps along -z with the left loop. The sidestep motion itself happens in Update.
	/// </summary>
	public bool pSide
	{
		set
		{
			if(value == true)
			{
				mEulerAngle = Vector3.zero;
				
				transform.eulerAngles = mEulerAngle;
				
				mDir = Vector3.forward;
				
				PlayAnimation(_SideStepR, WrapMode.Loop);
			}
			else
			{
				mDir = -Vector3.forward;
				
				mEulerAngle.x = 0.0f;
				mEulerAngle.y = 180.0f;
				mEulerAngle.z = 0.0f;
				
				transform.eulerAngles = mEulerAngle;
				
				PlayAnimation(_SideStepL, WrapMode.Loop);
			}
		}
	}
	
	public State pState
	{
		get
		{
			return mState;
		}
		set
		{
			mState = value;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		mState = State.Rest;
		mAvatar = this.GetComponent(typeof(AvAvatar)) as AvAvatar;
		
		mStartPos = transform.position;	
		
		mHeadBone = GetHeadBone();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A missing target or Rest pins the defender to its start position every frame, so
		// anything that moves it while resting is undone on the next Update.
		if( mTarget == null || mState == State.Rest)
		{
			mState = State.Rest;
			transform.position = mStartPos;
			
			return;
		}
		
		if(mState == State.SideStep)
		{
			Vector3 stepVec = mTarget.position - transform.position;
			
			float dist = stepVec.sqrMagnitude;
			
			// Atan2(x, z) gives the target's heading from world +z. For example, an offset of (10,
			// 0, 0.1) gives about 89.4 degrees, which is inside the band, so the run starts.
			float angle = (Mathf.Atan2(stepVec.x, stepVec.z)*Mathf.Rad2Deg);
			
			if((Mathf.Abs(angle) > mMinAngle && Mathf.Abs(angle) < mMaxAngle) || mEventReceiver.IsTackled() == true)
			{
				// The run point lies 15 units along -x from where the switch happens.
				mTargetPos = transform.position + Vector3.right*-15.0f;
				PlayAnimation(_Run, WrapMode.Loop);
				mState = State.Attack;
			}
			else
			{
				// 1500 is a squared distance, about 38.7 units. The defender goes to Rest but
				// still takes this frame's sidestep.
				if(dist > 1500.0f)
				{
					mState = State.Rest;
				}

				transform.position += mDir*_SideWaySpeed*Time.deltaTime;				
			}			
		}
		else if(mState == State.Attack)
		{
			Vector3 forward = transform.forward;
			
			Vector3 towards = (mTargetPos - transform.position).normalized;
			 
			forward.y = 0;
			towards.y = 0;
			
			Vector3 tempVec = towards - forward;
			
			// Forward plus tempVec equals towards, so this looks along the flattened direction to
			// the run point. The Slerp by 0.2 then turns a fifth of the remaining way each frame.
			Quaternion rotation = Quaternion.LookRotation(forward + tempVec.normalized*tempVec.magnitude);
			 
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 0.2f);
			
			// Lerp covers a fraction of the remaining distance each frame, so the approach slows
			// near the point. At speed 1 and 60 frames per second that is about 1.7 percent per
			// frame.
			transform.position = Vector3.Lerp(transform.position, mTargetPos, _MoveSpeed*Time.deltaTime);
			
			float refAngle = -90.0f*Mathf.Deg2Rad;
			
			Vector3 tempVec2 = transform.position - mTargetPos;			
			
			bool checkReach = tempVec2.sqrMagnitude < mReachDistance;
			
			// The mCurAnim check keeps OnTackle from firing twice, because PlayAnimation records
			// the tackle clip as current.
			if(mCurAnim != _Tackle && mEventReceiver.IsTackled() == false && GameUtilities.IsPointWithinArc( transform.position,
					mAttackRadius,			
					2.0f,												
					refAngle, mArcAngle*Mathf.Deg2Rad, 											
					mTarget.transform.position))
			{
				if(mCurAnim != _Tackle)
				{
					UtDebug.Assert(mEventReceiver != null," No event recevier set!");
					PlayAnimation(_Tackle, WrapMode.Loop);
					mEventReceiver.OnTackle(this.gameObject);
				}
			}
			else if(checkReach == true)
			{
				transform.position = mStartPos;
				mState = State.Rest;
			}
		}
		else if(mState == State.Tackle)
		{
			// Waits for more than one full play of the current clip before running again.
			if(IsCurrentAnimationEnded() == true)
			{			
				PlayAnimation(_Run, WrapMode.Loop);
				mState = State.Attack;					
			}		
		}
		else if(mState == State.Stun)
		{
			if(IsCurrentAnimationEnded() == true)
			{
				mState = mLastState;
				PlayAnimation(_Run, WrapMode.Loop);						
			}
		}
	}
	
	Transform mHeadBone;
		
	protected void LateUpdate()
	{
		if(mTarget == null || mState != State.SideStep)
		{
			return;
		}
		
		// LateUpdate runs after animation is applied, so this head turn overrides the animated
		// pose for the frame.
		mHeadBone.LookAt(mTarget);
	}
	
	void OnCollisionEnter(Collision inCollision)
	{	
		if(_CheckBallHit == false)
		{
			return;
		}	
		
		Bball ballComp = inCollision.gameObject.GetComponent(typeof(Bball)) as Bball;
		
		if(ballComp == null || ballComp.pProcessed == true || mState == State.Stun)
		{
			return;	
		}	
		
		// Saving the earlier state lets Update restore it once the stun clip has played through.
		// The Stun check above keeps a second hit from saving Stun as that state.
		mLastState = mState;
		mState = State.Stun;
		PlayAnimation(_Stun, WrapMode.ClampForever);											
	}
	

	
	protected bool IsCurrentAnimationEnded()
	{
		UtDebug.Assert( mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + "is in different part try setting the AnimEvent!");	
		// A normalizedTime above 1 means more than one full length has played.
		return (mAvatar.pAnimation[mCurAnim].normalizedTime > 1.0f);
	}
	
	protected void PlayAnimation(string inAnimName, WrapMode inWrapMode)
	{
		// Asking for the clip already playing does nothing, so a new wrap mode for the same clip
		// is ignored.
		if(mCurAnim == inAnimName)
		{
			return;	
		}		
		
		mCurAnim = inAnimName;
		mAvatar.PlayAnim(inAnimName, inWrapMode);	
	}
	
	protected Transform GetHeadBone()
	{
		return this.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J");
	}
	
	void InitNPC()
	{
		// Easy difficulty keeps the inspector speeds, while medium and hard swap in the _DM and
		// _DH values.
		if(GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
		{
			_MoveSpeed = _MoveSpeed_DM;
			_SideWaySpeed = _SideWaySpeed_DM;
		}
		else if(GameManager.mDifficulty == GameManager.Difficulty.HARD)
		{
			_MoveSpeed = _MoveSpeed_DH;
			_SideWaySpeed = _SideWaySpeed_DH;
		}
	}
	
	public void SetDirAndState(Vector3 inDir, State inState)
	{
		mDir = inDir;
		mState = inState;
		
		// Places the run point 60 units along -x. The run clip starts only when the new state is
		// Attack.
		mTargetPos = transform.position + Vector3.right*(-60.0f);
		
		if(inState == State.Attack)
		{
			PlayAnimation(_Run, WrapMode.Loop);
		}
	}
	
	public void SelfReset()
	{
		transform.position = Vector3.up*-1000.0f;
		mState = State.Rest;
	}
}
