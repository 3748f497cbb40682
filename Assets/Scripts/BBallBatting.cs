/*
 * Runs a batting drill in which a pitcher avatar throws one ball from a small pool, and the
 * player's swing timing decides where the ball goes. Control flows from OnCountdownEnded to
 * InitPitch, which picks a target zone and starts the pitch animation. An animation event then
 * calls DoThrow, which releases the ball and sets mThrown so swing input is accepted; InitSwing
 * follows, Swinging classifies the swing each frame from the ball's distance to the pitch marker,
 * and DoHit launches the ball and scores. A ball collision or a wrong hit starts mTimeOutTimer,
 * after which CheckForReset resets the scene and pitches again about two seconds later. mState,
 * mSwing, mTargetSwing and mTimeOutTimer are the state these steps share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class BBallBatting: BBallParent
{
	private const float PITCH_SPEED_PARAMETER = 1;
	private const float HIT_SPEED_PARAMETER = 0.8f;
	/// <summary>
	/// Distance bands along the pitch marker's forward axis, used by Swinging: below 3.5 and above
	/// 3.2 is EARLY, down to 2.3 MEDIAN, down to 1.55 LATE, and anything nearer is too late.
	/// </summary>
	private const float EARLY_DIST = 3.5f;
	private const float MEDIAN_START_DIST = 3.2f;
	private const float MEDIAN_END_DIST = 2.3f;
	private const float LATE_END_DIST = 1.55f;
	private const float HIT_DELAY = 0.05f;
	
	/// <summary>
	/// Field positions indexed by ChooseTarget and DoHit; each index they pick needs a child named
	/// "Target" plus the entry.
	/// </summary>
	private string[] mPositions = {"LF","3B","SS","CF","2B","RF","1B"};
	
	private enum SwingType
	{
		NONE,
		EARLY,
		MEDIAN,
		LATE
	}
	
	[Serializable]
	public sealed class GameSounds
	{
		public AudioClip _SwingBaseBat;
		public AudioClip _MissTargetPlayer1;
		public AudioClip _MissTargetPlayer2;
		public AudioClip _HitBallEarly;
		public AudioClip _HitBallLate;
		public AudioClip _HitBallPerfect;
		public AudioClip _BaseStrike;
		public AudioClip _TooLateVO;
		public AudioClip _TooEarlyVO;
		public AudioClip _TryToHitVO;
	}
	
	[Serializable]
	public class Difficulty
	{
		public float _PitchSpeed;
	}
	
	[Serializable]
	public class Difficulties
	{
		public Difficulty _Easy;
		public Difficulty _Medium;
		public Difficulty _Hard;
	}
	
	public GameSounds _GameSounds;
	public Difficulties _Difficulties;
	public BlobToObject _BlobShadowForBall;
	public BlobToObject _BlobShadowForTarget;
	
	public float _LowMedianAngle = 60.0f;
	public float _HighMedianAngle = 120.0f;
	public int _GameTime = 5;
	public int _NumOfBaseBalls = 4;
	
	/// <summary>
	/// Set by GetDifficulty; DoThrow reads its pitch speed.
	/// </summary>
	private Difficulty mCurrentDifficulty;
	/// <summary>
	/// Zero means no pending reset; a positive value is an elapsed-time counter that CheckForReset
	/// advances, and it also marks the current pitch as already resolved.
	/// </summary>
	private float mTimeOutTimer;
	/// <summary>
	/// While true, Swinging does nothing; InitSwing clears it and the swing animation's end event
	/// sets it again.
	/// </summary>
	private bool mIsReverse = true;
	/// <summary>
	/// Set when the ball leaves the pitcher's hand; swing input is ignored until then.
	/// </summary>
	private bool mThrown;
	private SwingType mSwing;
	/// <summary>
	/// The swing timing that sends the ball to the chosen target, compared with mSwing to judge a
	/// correct hit.
	/// </summary>
	private SwingType mTargetSwing;
	private Transform mPitchTarget;
	private GameObject mHitParticle;
	/// <summary>
	/// Pool of balls reused in turn by SetNewBall; mCurrentBallIndex is the next slot.
	/// </summary>
	private Transform[] mBalls;
	private int mCurrentBallIndex;
	private uint mNumTargetsHit;
	
	/// <summary>
	/// Index into mPositions of the target chosen for the current pitch.
	/// </summary>
	private uint mChosenTargetIndex;
	
	private void Update()
	{
		CheckForReset();
		Swinging();
	}
	
	private void Awake()
	{
		mInputStylesSupported = (int)InputStyle.REMOTE;
		mHasTarget = true;
		mHasBlocker = false;	
	}
	
	/// <summary>
	/// Hides the location-specific and default targets, plus the blocker when enabled, and stops
	/// the impact particle.
	/// </summary>
	public override void PreInit()
	{
		Transform lpTarget = null;
		
		PreInitAvatar( true );
		//default target
		if( mHasTarget )
		{
			lpTarget = this.gameObject.transform.FindChild("PfTarget"+GameManager.mLocation);
			if( lpTarget != null )
				lpTarget.gameObject.SetActiveRecursively( false );
			
			lpTarget = this.gameObject.transform.FindChild("PfTarget");
			if( lpTarget != null )
				lpTarget.gameObject.SetActiveRecursively( false );
		}
		//default blocker
		if( mHasBlocker )
		{
			lpTarget = this.gameObject.transform.FindChild("PfBlocker"+GameManager.mLocation);
			if( lpTarget != null )
				lpTarget.gameObject.SetActiveRecursively( false );
		}
		
		//default particle
		lpTarget = this.gameObject.transform.FindChild("PfPrtTargetImpact");
		if( lpTarget != null )
			EmitParticles( lpTarget.gameObject, false );
	}
	
	public override void Init()
	{
		DisableCursorManager();
		InitAvatar( true );
		SearchAndReferenceCommon();
		SearchAndReference();
		ShowBallTrail(false);
		StartCountdown();
		GetDifficulty();
	}
	
	private void GetDifficulty()
    {
    	// Maps the global difficulty to one of the serialized settings.
    	if ( GameManager.mDifficulty == GameManager.Difficulty.EASY )
			mCurrentDifficulty = _Difficulties._Easy;
		else if ( GameManager.mDifficulty == GameManager.Difficulty.MEDIUM )
			mCurrentDifficulty = _Difficulties._Medium;
		if ( GameManager.mDifficulty == GameManager.Difficulty.HARD )
			mCurrentDifficulty = _Difficulties._Hard;

    }
	
	private void SearchAndReference()
	{
		Transform lChild = null;
		Transform lRoot = this.gameObject.transform;
		
		// A right-handed batter is placed at the left-hand marker, and a left-handed one at the
		// right.
		if(_IsRightHanded)
			lChild = lRoot.FindChild("AvatarMarkerLeft");
		else
			lChild = lRoot.FindChild("AvatarMarkerRight");
		mAvatarTransform.parent = lRoot;
		mAvatarTransform.position = lChild.position;
		mAvatarTransform.rotation = lChild.rotation;
		
		mPitchTarget = lRoot.FindChild("PfPitchTargetMarker");
		
		Transform target = lRoot.FindChild("PfTarget");
        target.gameObject.SetActiveRecursively(false);
		BoxCollider lTargetCollider;
		// Without an existing target the child "PfTarget" is used as is; an existing one instead
		// gets a 3×5×3 trigger box centred 2 up and 0.5 forward.
		if( mTarget == null )
   		{
			mTarget = target;
   		}
   		else
   		{
			lTargetCollider = mTarget.gameObject.AddComponent("BoxCollider") as BoxCollider;
			lTargetCollider.size = new Vector3(3.0f, 5.0f, 3.0f );
			lTargetCollider.center =  new Vector3(0,2,0.5f);
			lTargetCollider.isTrigger = true;
		}
		
		mTarget.gameObject.SetActiveRecursively(false);
		    	
    	if( _BlobShadowForTarget != null )
    		_BlobShadowForTarget._ShadowObject = mTarget.gameObject;
    	
    	// Captured before PlaceBallToWrist reparents the ball; SetNewBall and OnRestartGame return
    	// balls to this position.
    	mOrgBallPos = mBall.rigidbody.transform.position;
    	mOrgAvatarPos = mAvatarTransform.position;
    	
    	lChild = lRoot.FindChild("PfBravilixLormetorBaseballBat");
    	mBravilixBurke = lChild.GetComponent("AvAvatar") as AvAvatar;
    	
		
		
		mHitParticle = lRoot.FindChild("PfPrtTargetImpact").gameObject;
		EmitParticles( mHitParticle, false );
		
		PlayIdle();
    	PlaceBallToWrist(true);
		PlayTargetAnimation(true);
		
		mBalls = new Transform[_NumOfBaseBalls];
		
		// Slot 0 reuses the scene ball and the others are copies; the distinct names "BaseBall0",
		// "BaseBall1" and so on let OnBallCollided ignore every ball but the current one.
		for(int i = 0; i < _NumOfBaseBalls; i++)
		{
			if( i == 0 )
				mBalls[i] = mBall;
			else
				mBalls[i] = Instantiate(mBall) as Transform;
			
			mBalls[i].parent = this.gameObject.transform;
			mBalls[i].name = "BaseBall"+i;
			mBalls[i].gameObject.SetActiveRecursively( false );
		}
	
	}
	
	private void StartAnimationSequence(string animationName, WrapMode animWrapMode)
	{
		mAvatar.PlayAnim(animationName, animWrapMode);
	}

	/// <summary>
	/// Takes the next pooled ball round-robin and parks it at the start position; with 4 balls the
	/// slots go 0, 1, 2, 3, 0.
	/// </summary>
	private void SetNewBall()
	{
		mBall = mBalls[mCurrentBallIndex];
		mBall.transform.position = mOrgBallPos;
		StopBall();
		
		mCurrentBallIndex++;
		
		if(mCurrentBallIndex == _NumOfBaseBalls)
			mCurrentBallIndex = 0;
		
		if(_BlobShadowForBall != null)
    		_BlobShadowForBall._ShadowObject = mBall.gameObject;
		
	}
	
	/// <summary>
	/// Leaving PITCHING makes OnInputEvent ignore further swings until CheckForReset restores it,
	/// and clearing mIsReverse turns on classification in Swinging.
	/// </summary>
	private void InitSwing()
	{
		mState = GameState.SWINGING;
		mIsReverse = false;
		
		if (_IsRightHanded == false)
			StartAnimationSequence("BaseballSwingLeft", WrapMode.Once);
		else
			StartAnimationSequence("BaseballSwingRight", WrapMode.Once);
			
		SnChannel.Play(_GameSounds._SwingBaseBat,"Pool1",true);
	}
	/// <summary>
	/// The ball is attached to the pitcher's wrist and a target chosen before the pitch animation
	/// starts; the release itself happens later in DoThrow.
	/// </summary>
	private void InitPitch()
	{
		
		SetNewBall();
		mBall.gameObject.active = true;
		
        PlayTargetAnimation(true);
    	PlaceBallToWrist(true);
    	ChooseTarget();
		
		mBravilixBurke.PlayAnim("BaseballPitch", WrapMode.Once);
	}

	/// <summary>
	/// Clears per-pitch state so the next pitch starts unthrown, with no swing recorded and no
	/// pending timeout.
	/// </summary>
	private void ResetScene()
	{
		ShowBallTrail(false);
		
		mThrown = false;
		
		mSwing = SwingType.NONE;
		mTargetSwing = SwingType.NONE;
		
		mTimeOutTimer = 0;
	}
	
	/// <summary>
	/// Gravity off, zero velocity and frozen rotation hold the ball still until DoThrow or DoHit
	/// turn gravity back on.
	/// </summary>
	private void StopBall()
	{
		mBall.rigidbody.useGravity = false;
		mBall.rigidbody.isKinematic = false;
		mBall.rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
		mBall.rigidbody.freezeRotation = true;
	}
	
	public void ChooseTarget()
	{
		// The integer overload of Random.Range excludes its upper bound, so this yields 0 to 5.
		int lIndex = UnityEngine.Random.Range(0,6);
		mChosenTargetIndex = (uint)lIndex;
		

		
		Transform lChild = this.gameObject.transform.FindChild("Target"+mPositions[lIndex]);
		
		// Indexes 0–1 (LF, 3B) need EARLY from a right-handed batter and LATE from a left-handed
		// one, 2–4 (SS, CF, 2B) need MEDIAN, and 5 is the mirror of 0–1; for example, index 4
		// gives MEDIAN for either hand.
		if(lIndex >= 0 && lIndex <= 1)
		{
			if(_IsRightHanded)
				mTargetSwing = BBallBatting.SwingType.EARLY;
			else
				mTargetSwing = BBallBatting.SwingType.LATE;
		}
		else if(lIndex > 1 && lIndex < 5)
			mTargetSwing = BBallBatting.SwingType.MEDIAN;
		else
		{
			if(_IsRightHanded)
				mTargetSwing = BBallBatting.SwingType.LATE;
			else
				mTargetSwing = BBallBatting.SwingType.EARLY;
		}
		
		Vector3 tempPos = lChild.transform.position;
		// With no location set, the target height is fixed at 2.
		if(String.IsNullOrEmpty(GameManager.mLocation))
			tempPos.y = 2;
		
		mTarget.position = tempPos;
		
		
		if(!mTarget.gameObject.active)
			mTarget.gameObject.SetActiveRecursively(true);
		if(mTarget != null)
		{
			mTarget.transform.LookAt(mAvatarTransform);
		}
		
	}

	
	/// <summary>
	/// Starts the reset countdown unless one is already running, so repeat calls within one pitch
	/// add nothing.
	/// </summary>
	public void OnWrongHit()
	{
		if( mTimeOutTimer == 0)
			mTimeOutTimer += 0.1f;
	}


	
	/// <summary>
	/// Classifies the swing from the ball's offset to the pitch marker, projected on the marker's
	/// forward axis. Example: lDist 2.8 is below 3.5 and 3.2 but above 2.3, so the swing is MEDIAN.
	/// At 3.5 or more nothing is decided and the check repeats next frame; at 1.55 or less it is
	/// only logged and mSwing stays NONE. Once mSwing is set, DoHit starts and this branch stops
	/// running.
	/// </summary>
	private void Swinging()
	{
		if ( ( mIsReverse == false ) && ( mSwing == SwingType.NONE ) )
		{
			float lDist = Vector3.Dot( mPitchTarget.position - mBall.transform.position, mPitchTarget.forward);
			
			if( lDist < EARLY_DIST )
			{
				if( lDist > MEDIAN_START_DIST )
				{
					mSwing = SwingType.EARLY;
					UtDebug.Log( "Early Swing: "+lDist+( mSwing != mTargetSwing ? ", WRONG AREA" : ", CORRECT AREA" ) );
				}
				else if( lDist > MEDIAN_END_DIST )
				{
					mSwing = SwingType.MEDIAN;
					UtDebug.Log( "Median Swing: "+lDist+( mSwing != mTargetSwing ? ", WRONG AREA" : ", CORRECT AREA" ) );
				}
				else if( lDist > LATE_END_DIST )
				{
					mSwing = SwingType.LATE;
					UtDebug.Log( "Late Swing: "+lDist+( mSwing != mTargetSwing ? ", WRONG AREA" : ", CORRECT AREA" ) );
				}
				else
					UtDebug.Log( "Too Late Swing: "+lDist );
			}
			
			if(mSwing != SwingType.NONE)
				StartCoroutine("DoHit");
		}
	}
	
	private void PlayBravilixDuck()
	{
		mBravilixBurke.PlayAnim("BaseballDuck",WrapMode.Once);
	}
	
	/// <summary>
	/// After a 0.05 s delay, plays the hit sound, picks the ball's destination and launches it; a
	/// matching swing aims at the chosen target, otherwise the destination follows the swing
	/// actually made.
	/// </summary>
	IEnumerator DoHit()
	{
		yield return new WaitForSeconds(HIT_DELAY);
		
		if(mSwing == mTargetSwing)
		{
			SnChannel.Play(_GameSounds._HitBallPerfect,"SFX_Pool",true);
			
			// Index 3 is CF, straight back at the pitcher, so the pitcher ducks.
			if( mChosenTargetIndex == 3 )
				PlayBravilixDuck();
		}
		else
		{
			// Range(1, 10) returns 1–9, so 5 of the 9 values pick the early clip.
			AudioClip lAudio = UnityEngine.Random.Range(1, 10) <= 5 ? _GameSounds._HitBallEarly : _GameSounds._HitBallLate;
			
			SnChannel.Play(lAudio,"SFX_Pool",true);
			
		}
		
		Transform lChosenTarget = mTarget;
		
		int lChosenSwing = -1;
		
		// The integer Range excludes its upper bound, so Range(5, 6) gives 5 (RF), Range(0, 1)
		// gives 0 (LF) and Range(2, 4) gives 2 or 3. Example: a right-handed EARLY swing when
		// MEDIAN was needed sends the ball toward LF.
		if(mSwing != mTargetSwing)
		{
			if(mSwing == SwingType.EARLY)
			{
				if(!_IsRightHanded)
					lChosenSwing = UnityEngine.Random.Range(5, 6);
				else
					lChosenSwing = UnityEngine.Random.Range(0, 1);
			}
			else if(mSwing == SwingType.MEDIAN)
				lChosenSwing = UnityEngine.Random.Range(2, 4);
			else if(mSwing == SwingType.LATE)
			{
				if(!_IsRightHanded)
					lChosenSwing = UnityEngine.Random.Range(0, 1);
				else
					lChosenSwing = UnityEngine.Random.Range(5, 6);
			}
			
			
			lChosenTarget = this.gameObject.transform.FindChild("Target"+mPositions[lChosenSwing]);
			
			if(lChosenSwing == 3)
				PlayBravilixDuck();
		}
		
		// Any contact scores the primary action; the secondary action is scored in OnBallCollided.
		mScoringInstance.ScoringUpdate(((BBallScoring)mScoringInstance)._PrimaryAction, true);
		
		//put the ball in the right position
		
		Vector3 lStartPos = mBall.transform.position;
		Vector3 lEndPos = lChosenTarget.transform.position;
		lEndPos.y += 18.0f; //\\ hard code the end point a little bit higher than the target
		mBall.rigidbody.useGravity = true;
		mBall.rigidbody.isKinematic = false;
		mBall.rigidbody.freezeRotation = false;
		
		float lThrowSpeed = UnityEngine.Random.Range(HIT_SPEED_PARAMETER,1.3f);
		// The arguments are in reverse order from the pitch call in DoThrow and the result is
		// negated, with HIT_SPEED_PARAMETER as the speed argument.
		mBall.rigidbody.velocity = -GameUtilities.PredictVelocity(lStartPos,lEndPos,HIT_SPEED_PARAMETER);
		ShowBallTrail(mBall, true);
		
		// lThrowSpeed lies in 0.8–1.3 and only drives the trail colour: 1.0 gives 0.8 and red,
		// while 1.2 gives 0.6 and blue.
		float lParticleColor = 1.0f - (lThrowSpeed  - HIT_SPEED_PARAMETER);
		if(mParticleTrail != null)
		{
			if(lParticleColor > 0.75f)
				mParticleTrail.material.SetColor("_TintColor",Color.red);
			else if(lParticleColor >= 0.5f && lParticleColor <= 0.75f)
				mParticleTrail.material.SetColor("_TintColor",Color.blue);
			else
				mParticleTrail.material.SetColor("_TintColor",Color.green);
		}
		
		// Rumbles the current controller and sends it the hit clip.
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
		WiiManager.PlayWiiMote(_GameSounds._HitBallPerfect,(int)mControllerNum);
	}
	
	/// <summary>
	/// Emits the impact particle for 0.3 seconds.
	/// </summary>
	IEnumerator ShowParticle()
	{
		
		EmitParticles( mHitParticle, true );
		yield return new WaitForSeconds(0.3f);
		EmitParticles( mHitParticle, false );
		
	}
	
	/// <summary>
	/// Moves the impact effect to the ball, scores through OnBallCollided, then hides the ball and
	/// stops the target animation.
	/// </summary>
	private void TargetIsHit()
	{
		mHitParticle.transform.position = mBall.transform.position;
		StartCoroutine(ShowParticle());
		OnBallCollided(mBall.name);
		mBall.gameObject.active = false;
		
		PlayTargetAnimation(false);
	}
	
	
	
	
	
	/// <summary>
	/// Voice lines play only in single-player games.
	/// </summary>
	private void PlayVO(AudioClip audioClipFile)
	{
		if( GameManager.pInstance != null && GameManager.pInstance._IsSinglePlayer == true )
			SnChannel.Play(audioClipFile,"VO_Pool",true);
	}
	
	/// <summary>
	/// Only the current ball counts, and only its first collision per pitch, because mTimeOutTimer
	/// leaves zero here and stays positive until CheckForReset clears it. No swing is a strike: the
	/// hit streak resets, the primary action scores as failed, and a hint plays half the time. A
	/// correct swing extends the streak, and every second correct hit in a row shows feedback and
	/// restarts the count.
	/// </summary>
	public void OnBallCollided(string ballname)
	{
		if( ballname != mBall.name )
			return;
		
		if( mTimeOutTimer == 0 )
		{
			mTimeOutTimer += 0.1f;
			
			if(mSwing == SwingType.NONE)
			{
				mNumTargetsHit = 0;
				SnChannel.Play(_GameSounds._BaseStrike,"SFX_Pool",true);
				mScoringInstance.ScoringUpdate( ((BBallScoring)mScoringInstance)._PrimaryAction, false );
				// Range(0, 10) returns 0–9, so 5 of 10 values play the hint.
				if( UnityEngine.Random.Range(0,10) >= 5 )
					PlayVO(_GameSounds._TryToHitVO);
			}
			else if( mSwing == mTargetSwing )
			{
				mNumTargetsHit++;
				
				if ( GameManager.pInstance != null && mNumTargetsHit == 2 )
				{
					GameManager.pInstance.ShowFeedback(this);
					mNumTargetsHit = 0;
				}
				
				mScoringInstance.ScoringUpdate( ((BBallScoring)mScoringInstance)._SecondaryAction, true );
			}
			else if( mSwing == SwingType.EARLY )
			{
				PlayVO(_GameSounds._TooEarlyVO);
			}
			else if( mSwing == SwingType.LATE )
			{
				PlayVO(_GameSounds._TooLateVO);
			}
			
			PlayMissHitSound();
			
		}
		
	}
	
	/// <summary>
	/// Silent on a correct hit; otherwise the clip depends on whether mControllerNum is above zero.
	/// </summary>
	private void PlayMissHitSound()
	{
		if ( mSwing == mTargetSwing ) { }
		else if(mControllerNum > 0)
			SnChannel.Play(_GameSounds._MissTargetPlayer1,"SFX_Pool",true);
		else
			SnChannel.Play(_GameSounds._MissTargetPlayer2,"SFX_Pool",true);
	}
	
	/// <summary>
	/// Handles pitcher animation events. The event whose time equals 0.8 (HIT_SPEED_PARAMETER
	/// reused as the marker) releases the ball toward the pitch marker at a random speed from
	/// _PitchSpeed to _PitchSpeed + 0.25; a _PitchSpeed of 1 gives 1 to 1.25. Any other event
	/// returns the pitcher to idle unless the duck is playing.
	/// </summary>
	private void DoThrow(AvAvatarAnimEvent inEvent)
	{
		if ( inEvent.mData._Time == HIT_SPEED_PARAMETER )
		{
			Vector3 startPos = mBall.transform.position;
			PlaceBallToWrist(false);
			Vector3 endPos = mPitchTarget.position;
			mBall.rigidbody.useGravity = true;
			mBall.rigidbody.isKinematic = false;
			mBall.rigidbody.freezeRotation = false;
			
			float lPredictedSpeed = mCurrentDifficulty._PitchSpeed;
			float lSpeedPlusRange = lPredictedSpeed + 0.25f;
			float lThrowSpeed = UnityEngine.Random.Range(lPredictedSpeed,lSpeedPlusRange);
			mBall.rigidbody.velocity = GameUtilities.PredictVelocity(endPos,startPos,lThrowSpeed);
			mThrown = true;
			ShowBallTrail(false);
			SnChannel.Play(_CommonSounds._Pitch,"SFX_Pool",true);
		}
		else
		{
			if ( mBravilixBurke != null && mBravilixBurke.pAnimation.IsPlaying("BaseballDuck") == false )
				mBravilixBurke.PlayAnim("BaseballIdle",WrapMode.Loop);
		}
	}
	
	/// <summary>
	/// The counter starts at 0.1 and adds frame time, so the reset comes about 1.9 s after a pitch
	/// resolves; it never fires in ENDGAME.
	/// </summary>
	private void CheckForReset()
	{
		if ( mTimeOutTimer > 0 && mState != GameState.ENDGAME )
		{
			mTimeOutTimer += Time.deltaTime;

			if ( mTimeOutTimer > 2.0f )
			{
				mTimeOutTimer = 0;
				mState = GameState.PITCHING;
	            ResetScene();
	            InitPitch();
            }
		}
	}
	
	
	/// <summary>
	/// true parents the ball to the pitcher's wrist and snaps it there; false reparents it to this
	/// object.
	/// </summary>
	private void PlaceBallToWrist(bool placeToWrist)
	{
		if(placeToWrist)
		{
			Transform lChild = null;
			
			lChild = mBravilixBurke.pObject.transform.FindChild(BRAVILIX_RIGHT_WRIST);
			mBall.transform.parent = lChild;
			mBall.transform.position = lChild.transform.position;
		}
		else
			mBall.transform.parent = this.gameObject.transform;
	}
	
	public void PlayIdle()
	{
		
		if(_IsRightHanded == false)
			StartAnimationSequence("BaseballIdleLeft", WrapMode.Loop);
		else
			StartAnimationSequence("BaseballIdleRight", WrapMode.Loop);
		
		if(mBravilixBurke != null) 
			mBravilixBurke.PlayAnim("BaseballIdle",WrapMode.Loop);
		
	}
	
	/// <summary>
	/// The event at time 0.2 ends swing classification by setting mIsReverse; any other event
	/// returns both avatars to idle.
	/// </summary>
	public void EndOfAnimation(AvAvatarAnimEvent inEvent)
	{
		if(inEvent.mData._Time == 0.2f)
		{
			mIsReverse = true;
		}
		else
			PlayIdle();
	}
	
	/// <summary>
	/// Only SWING starts game logic, but every action goes to the calorie counter as its integer
	/// value.
	/// </summary>
	private void ProcessReceivedGesture( BBallParent.Action action )
	{
		mAction = action;
		
		switch(mAction)
		{
			case BBallParent.Action.SWING :
				{
					InitSwing();
				}
				break;
		}
		
		if( mGameCalories != null )
			mGameCalories.UpdateCalorieCounter((int)action);
	}
	
	public override void OnTimerEnded()
	{
		// Clearing the timer and entering ENDGAME stop CheckForReset from starting another pitch.
		mTimeOutTimer = 0;
		mState = GameState.ENDGAME;
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
	}
	
	/// <summary>
	/// Resets score, calories and pitch state, hides every pooled ball at the start position and
	/// restarts the countdown.
	/// </summary>
	public override void OnRestartGame()
	{
		StopBall();
		mAvatar.pObject.BroadcastMessage("StopAnimatingEventProcessing");
		mBravilixBurke.BroadcastMessage("StopAnimatingEventProcessing");
		
		PlayIdle();
		
		
		PlaceBallToWrist(false);
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		ResetScene();
		StartCountdown();
		mCurrentBallIndex = 0;
		mBall.parent = this.gameObject.transform;
		
		for(int i = 0; i < _NumOfBaseBalls; i++)
		{
			mBalls[i].transform.position = mOrgBallPos;
			mBalls[i].parent = this.gameObject.transform;
			mBalls[i].gameObject.active = false;
		}
		
		mTarget.gameObject.SetActiveRecursively(false);

	}
	
	public override void OnCountdownEnded()
	{
		mState = GameState.PITCHING;
		StartTimer(_GameTime);
        InitPitch();
	}
	
	public override void OnInputEvent( GameInstance.InputEvent inEvent )
	{
		ActionEvent lActionEvent = inEvent as ActionEvent;
		if ( lActionEvent != null )
		{
			// Swings count only after the ball is released and while still PITCHING, which limits
			// input to one swing per pitch.
			if ( mState == GameState.PITCHING && mThrown == true )
			{
				ProcessReceivedGesture( lActionEvent.pAction );
			}
		}
	}
	
	public override void OnProcessDeviceInput()
	{
		if ( mState != GameState.ENDGAME )
		{
			if ( mState == GameState.PITCHING && mThrown == true )
			{
				// D triggers a swing when mControllerNum is 0, J otherwise.
				if ( mControllerNum == 0 ) //for keyboard debugging (when no wii mote found) and PC port
				{
					if (Input.GetKeyDown(KeyCode.D))
						SendInputEvent( new ActionEvent( Action.SWING ) );
				}
				else //WII port
				{
					if ( Input.GetKeyDown(KeyCode.J) )
						SendInputEvent( new ActionEvent( Action.SWING ) );
				}
			}
		}
	}
}
