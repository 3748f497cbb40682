using UnityEngine;
using System.Collections;

public sealed class BBallCatching : BBallParent 
{
	#region Enums																// This region is for all the enums used 

	private enum HitSide
	{
		NONE = 0,
		LEFT = 1,
		RIGHT = 2,
	}

	#endregion

	#region Serializable Classes												// This region is for all the serializable classes

	/// <summary>
	/// Various events for Game Sound Effects
	/// </summary>

	[System.Serializable]
	public class GameSounds
	{
		public AudioClip		_CatchBall;										// This is the ball catch sound.
		public AudioClip		_MissCatch;										// This is the sound for missing a catch
		public AudioClip[]		_ThrowBall;										// This is the sound for throwing the ball back
		public AudioClip		_BravilixCatchBall;								// This is the sound for Bravilix receiving the catch
		public AudioClip		_GreatCatch;									// This is a VO commenting on a great catch
		public AudioClip		_WhatAThrow;									// This is a VO play when user encounters a hard throw 
		public AudioClip		_NiceThrow;										// This is a VO indicating user has make a good throw
	}

	/// <summary>
	/// The Difficulty Selection class
	/// </summary>
	
	[System.Serializable]
	public class Difficulty
	{
		public float			_HitFrequency;
		public float			_HitSpeed;
	}

	[System.Serializable]
	public class Difficulties
	{
		public Difficulty		_Easy;											// Easy
		public Difficulty		_Medium;										// Medium
		public Difficulty		_Hard;											// Hard
	}

	#endregion

	#region Constants															// This region is for all the constants used in this game

	private const float			DISPLACEMENT					= 0.2f;
	private const float			THROWING_SPEED					= 1.4f;			// The set speed for the object when it is thrown
	private const float			HIT_SPEED						= 0.78f;		// Hit balance speed

	#endregion

	#region Private Variables													// This region will contain the private variables

	private Transform			mPlateMarker;									// The plate marker
	private Transform			mRotationObject;								// The object that will be used to for the ball to rotate around
	private Transform			mTargetGlove;									// The position for where the ball should land to
	private Difficulty			mCurrentDifficulty;
	private HitSide				mHitSide;										// To indicate from which side the hit is taking
	private bool				mIsCaught;										// To determine whether a ball has been caught
	private bool				mIsDropping;									// This flag will indicate that the ball is in gravity dropping mode

	#endregion

	#region Public Variables													// This region will show in the inspector

	public Difficulties			_Difficulties;
	public GameSounds			_GameSounds;
	public int					_GameTime						= 90;			// The Game play interval
	public int					_SqDistFromAvatar				= 10;			// The squared distance minimum from the avatar to test the count
	public int					_NumOfBaseBalls					= 4;			// The number of available balls for catching
	#endregion

	#region Private Variables													// This region is for all the private variables used in this game

	private Transform[]			mBalls;											// The base ball objects
	private int					mCurrentBallIndex				= 0;			// The index for the current ball
	private int					mCaughtBallId					= -1;			// This will indicate which current ball has been caught

	public GameObject			_MittLeft;										// The Mitt on the left

	public BlobToObject			_BlobShadowForBall;								// Blog shadow for the ball

	public BoxCollider			_LeftTrigger;									// Trigger collider on left
	public BoxCollider			_RightTrigger;									// Trigger collider on right
	public float				_CatchTime						= 1f;			// The Time space to catch

	#endregion

	#region Private Variables													// This region is for the catch state variables

	float						mCatchTime						= 0.0f;			// Time variable needed to update the animation state.
	int							mNumCatches						= 0;			// Used to show feedback text when we get 
	Transform					mNPC;											// The NPC hitter

	#endregion

	public override void PreInit ()											// Use this for initialization
	{
		Transform				lPrefab;

		PreInitAvatar(false);

		if (mHasTarget)
		{
			lPrefab = gameObject.transform.FindChild("PfTarget" + GameManager.mLocation);
			if (lPrefab != null)
				lPrefab.gameObject.SetActiveRecursively(false);

			lPrefab 			= gameObject.transform.FindChild("PfTarget");
			if (lPrefab != null)
				lPrefab.gameObject.SetActiveRecursively(false);
		}

		if(_MittLeft != null)
		{
			_MittLeft.active = false;
		}

		if (mHasBlocker) 
		{
			lPrefab = gameObject.transform.FindChild("PfBlocker" + GameManager.mLocation);
			if (lPrefab != null)
				lPrefab.gameObject.SetActiveRecursively(false);
		}

		lPrefab	= gameObject.transform.FindChild("PfPrtTargetImpact");
		if (lPrefab != null)
			EmitParticles(lPrefab.gameObject, false);
	}

	public override void Init()
	{	
		mNPC						= gameObject.transform.FindChild("PfAvatarNPCHit"); // Find the Utility Man for when we use shag catching.
		if(_MittLeft != null)
		{
			_MittLeft.active = true;
		}

		DisableCursorManager();
		InitAvatar(false);

		SearchAndReferenceCommon();
		SearchAndReference();

		StartCountdown();

		GetDifficulty();
		InstantiateBalls();

		mState 						= GameState.ENDGAME;

	}

	#region ResetAllBalls																	// This function will reset all the balls 
	private void ResetAllBalls()
	{
		for (int i = 0; i < _NumOfBaseBalls; i++)
			ResetBall(mBalls[i]);

		mCurrentBallIndex			= 0;
	}
	#endregion

	#region InstantiateBalls																// This function will create additional balls 

	private void InstantiateBalls ()														// This function will create four more balls
	{
		mBalls						= new Transform[_NumOfBaseBalls];

		for (int i = 0; i < _NumOfBaseBalls; i++)
		{	
			if (i == 0)
			{
				mBalls[i]			= mBall;											// Assign the first slot with the existing ball

			}
			else
			{
				mBalls[i]			= Instantiate(mBall) as Transform;					// Duplicate the original ball object
			}
		
			mBalls[i].parent		= gameObject.transform;
			mBalls[i].name			= "BaseBall" + i;

			mBalls[i].gameObject.SetActiveRecursively(true);
			mBalls[i].rigidbody.Sleep();
		}

		for (int j = 0; j < _NumOfBaseBalls; j++)
		{
			Physics.IgnoreCollision(mBalls[j].FindChild("BaseBall").collider, mAvatarTransform.transform.collider, true);
			for (int k = j + 1; k < _NumOfBaseBalls; k++)
			{
				Physics.IgnoreCollision(mBalls[j].FindChild("BaseBall").collider, mBalls[k].FindChild("BaseBall").collider, true);
			}
		}
	}

	#endregion

	#region SetNewBall																		// To set a new ball on the game environment

	private void SetNewBall()
	{
		if (mCurrentBallIndex == mCaughtBallId)
		{
			mCurrentBallIndex++;

			if (mCurrentBallIndex == _NumOfBaseBalls)
			{
				mCurrentBallIndex = 0;
			}
		}

		mBall					= mBalls[mCurrentBallIndex];
		ResetBall(mBall, true);
		mBall.rigidbody.WakeUp();

		if (_BlobShadowForBall != null)
		{
			_BlobShadowForBall._ShadowObject 	= mBall.gameObject;
		}

		mCurrentBallIndex++;

		if (mCurrentBallIndex == _NumOfBaseBalls)
		{
			mCurrentBallIndex = 0;
		}
	}

	#endregion

	#region KeepFiring																		// A Coroutine function to constantly throw pitches towards the player

	private IEnumerator KeepFiring()
	{
		while (true)
		{
			SetNewBall();

			float lDisplacedZPos	= mBall.rigidbody.transform.position.z + 8;
			bool lSwingIsSet		= false;
			bool lIsDone			= false;

			while (!lIsDone)
			{
				yield return new WaitForSeconds(0.01f);
				mBall.rigidbody.transform.Translate(0, 0, 0.6f, Space.Self);

				if (!lSwingIsSet)
				{
					if (mBall.rigidbody.transform.position.z > (lDisplacedZPos - 2))
					{
						StartAnimationSequence("BaseballSwingRight", false, WrapMode.Once);
						SnChannel.Play(_CommonSounds._SwingBat, "SFX_Pool", true);
						lSwingIsSet		= true;
					}
				}

				if (mBall.rigidbody.transform.position.z > lDisplacedZPos)
				{
					lIsDone				= true;
					InitCatching();	
					yield return new WaitForSeconds(mCurrentDifficulty._HitFrequency);
				}				
			}			
		}
	}

	#endregion

	#region Difficulty																			// Before the game starts, it gets the difficulty

	private void PlayVO(AudioClip audioClipFile)
	{
		if (GameManager.pInstance != null)
		{
			if (GameManager.pInstance._IsSinglePlayer)
				SnChannel.Play(audioClipFile, "VO_Pool", true);
		}
	}

	private void GetDifficulty()
	{
		if (GameManager.mDifficulty == GameManager.Difficulty.EASY)
		{
			mCurrentDifficulty 						= _Difficulties._Easy;
		}
		else if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
		{
			mCurrentDifficulty 						= _Difficulties._Medium;
		}
		else if (GameManager.mDifficulty == GameManager.Difficulty.HARD)
		{
			mCurrentDifficulty 						= _Difficulties._Hard;
		}

		if (mCurrentDifficulty._HitFrequency < 1.5f)
			mCurrentDifficulty._HitFrequency		= 1.5f;
	}
	#endregion

	void Awake()
	{
		mInputStylesSupported 						= (int)InputStyle.NUNCHUK;
	}

	void SearchAndReference()
	{
		Transform		lCachedTransform 			= gameObject.transform;
		Transform		lMarkerForAvatar			= lCachedTransform.FindChild("AvatarMarker");

		//Sets up the avatar in the right position
		mAvatarTransform.parent 					= lCachedTransform;
		mAvatarTransform.position 					= lMarkerForAvatar.position;
		mAvatarTransform.rotation					= lMarkerForAvatar.rotation;

		mTarget										= lCachedTransform.FindChild("PfBravilixBurkeBaseballCatch");
		mBravilixBurke								= mTarget.GetComponent("AvAvatar") as AvAvatar;

		mPlateMarker								= lCachedTransform.FindChild("PlateMarker");
		mRotationObject								= lCachedTransform.FindChild("RotateObject");

		if(_IsRightHanded)
		{
			// Find the right mitt
		lMarkerForAvatar							= mAvatarTransform.FindChild("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J/PfBaseBallMittRt");
		}else{

		// Find the left mit
		lMarkerForAvatar							= mAvatarTransform.FindChild("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J/PfBaseBallMittLft");
	}
		
		mTargetGlove								= lCachedTransform.FindChild("Target1B");
		lMarkerForAvatar.gameObject.SetActiveRecursively(false);
			
		
		mOrgBallPos									= mBall.rigidbody.transform.position;	
		mOrgBallRotation							= mBall.rigidbody.transform.rotation;
		mOrgAvatarPos 								= mAvatarTransform.position; 
		mOrgAvatarRotation 							= mAvatarTransform.rotation;

		Physics.IgnoreCollision(mBall.transform.FindChild("BaseBall").collider, mAvatarTransform.transform.collider, true);

		PlayIdle();
	}

	private void ResetBall(Transform ball, bool ignoreSleep = false)
	{
		if (!ignoreSleep)
		{
			ball.rigidbody.Sleep();
		}

		ball.rigidbody.useGravity				= false;
		ball.gameObject.SetActiveRecursively(true);
		ball.rigidbody.transform.position		= mOrgBallPos;
		ball.rigidbody.transform.rotation		= mOrgBallRotation;
		ShowBallTrail(ball, false);
	}

	private void ResetGame()
	{
		PlaceBallToWrist(false, false, false);

		if (mCaughtBallId != -1)
		{
			ResetBall(mBalls[mCaughtBallId]);
			mCaughtBallId						= -1;				// Reset the index id
		}
		mIsCaught								= false;			// Set this to not caught
		mHitSide								= HitSide.NONE;		// Remove the side mark
		mAvatarTransform.position				= mOrgAvatarPos;	// Put back the avatar at its original position
		mAvatarTransform.rotation				= mOrgAvatarRotation;
		PlayIdle();
		ResetBravilixCatchTrigger();
	}

	private void StopBall(Transform ball)
	{
		ball.rigidbody.useGravity				= false;			// Turn off gravity
		ball.rigidbody.Sleep();
		ShowBallTrail(ball, false);
	}

	private void StartAnimationSequence(string animationName, bool isMainAvatar, WrapMode animWrapMode)		// This function will start one animation
	{
		if (isMainAvatar)
		{
			animationName		+= _IsRightHanded ? "R" : "L";

			if (!mAvatar.pAnimation.IsPlaying(animationName))
			{
				mAvatar.PlayAnim(animationName, animWrapMode);
			}
		}
		else
		{
			AvAvatar lNpc				= mNPC.GetComponent("AvAvatar") as AvAvatar;
			lNpc.PlayAnim(animationName, animWrapMode);
		}
	}
	
	private void CatchHalfWay(AvAvatarAnimEvent inEvent)
	{
	}

	public void Update()
	{
		if (mCatchTime != 0.0f)
		{
			if (Time.time > mCatchTime)
			{
				mCatchTime = 0.0f;

				// Is the ball caught now?

				if (mIsCaught == false)
				{
					// Let's replay the catch idle
					StartAnimationSequence("BaseballCatchIdle", true, WrapMode.Loop);
				}
			}
		}
	}

	private void IdleInDone()
	{
		StartAnimationSequence("BassballThrowIdle", true, WrapMode.Loop);
	}

	private void MissedBall(GameObject inBall)
	{
		ResetBall(inBall.transform);
		mNumCatches				= 0;							// Resets the numbers of catch
		mScoringInstance.ScoringUpdate(((BBallScoring)mScoringInstance)._PrimaryAction, false);
	}

	private void CaughtBall(GameObject inBall)
	{
		if (!mIsCaught)
		{
			bool lIsCaught = false;
			if (mAction == Action.CATCHLEFT && mHitSide == HitSide.LEFT)
			{
				lIsCaught = true;
				Debug.Log("Caught Left " + inBall.name);
			}
			if (mAction == Action.CATCHRIGHT && mHitSide == HitSide.RIGHT)
			{
				lIsCaught = true;
				Debug.Log("Caught Right " + inBall.name);
			}

			if (lIsCaught)
			{
				for (int i = 0; i < mBalls.Length; i++)
				{
					if (mBalls[i] == inBall.transform)
					{	// We got our caught ball, get it's index, break and store it
						mCaughtBallId		= i;
						break;
					}
				}
				
				if (mCaughtBallId != -1)
				{
					mIsCaught				= true;				// Set this to true
					mCatchTime				= 0.0f;
					mScoringInstance.ScoringUpdate(((BBallScoring)mScoringInstance)._PrimaryAction, true);

					PlaceBallToWrist(true, false, true);
					StartAnimationSequence("BassballThrowIdleIn", true, WrapMode.ClampForever);
					WiiManager.RumbleWiiMote((int)mControllerNum, DISPLACEMENT);
					
					if (_GameSounds._CatchBall != null)
					{
						WiiManager.PlayWiiMote(_GameSounds._CatchBall, (int)mControllerNum);
						SnChannel.Play(_GameSounds._CatchBall, "SFX_Pool", true);
					}
					
					mNumCatches++;
					
					if (GameManager.pInstance != null)
					{
						if (mNumCatches == 2)
						{
							GameManager.pInstance.ShowFeedback(this);
							mNumCatches = 0;
						}
					}
					
					if (Random.Range(0,10) >= 5)
					{
						PlayVO(_GameSounds._GreatCatch);
					}
				}
			}
		}
	}

	private void ResetBravilixCatchTrigger()
	{
		Transform		lHitCollTrigger				= gameObject.transform.FindChild("TriggerBravilixCatch");
		lHitCollTrigger.gameObject.active			= true;		// For now, have it as active
	}

	private void PlayNPCIdle()
	{
		StartAnimationSequence("BaseballIdleRight", false, WrapMode.Loop);
	}

	// Gets called each time a baseball is pitched
	private void InitCatching()
	{
		ShowBallTrail(true);

		int			lSide							= Random.Range(0,10); 		// To determine which side the pitch is to be sent, use a generic 10 to nake things easier
		int			lLocationmod					= Random.Range(0,10); 		// To determine whether to alter the pitch
		Vector3		lPosBallThrow					= mBall.rigidbody.transform.position;
		Vector3		lDefaultAvatarPos				= mOrgAvatarPos;

		float		lZDist							= 3.1f;
		float		lXDist							= Mathf.Abs(lPosBallThrow.x - mOrgAvatarPos.x);
		float		lZDistFromAvatar				= Mathf.Abs(lPosBallThrow.z - mOrgAvatarPos.z);

		mBall.rigidbody.useGravity					= true;
		lXDist										*= lLocationmod >= 5 ? 0.0f : 0.35f;
		lZDistFromAvatar							*= lLocationmod >= 5 ? 0.0f : 0.35f;
		lDefaultAvatarPos.x							-= lXDist;
		lDefaultAvatarPos.z							+= lZDistFromAvatar;

		// To determine throw location
		if (lLocationmod >= 5)			// If Low
		{
			lDefaultAvatarPos.y						+= 1;
			lZDist									-= DISPLACEMENT;
		}
		else
		{
			if (lSide >= 5)			// High
			{
				lZDist								-= 2.2f;
			}
			else					// Regular	
			{
				lZDist								+= 1.5f;
			}
		}

		// To determine throw side
		if (lSide < 5)
		{
			lZDist									= -lZDist;	// Invert it
			mHitSide								= HitSide.RIGHT;
		}
		else
		{
			mHitSide								= HitSide.LEFT;
		}

		mRotationObject.transform.position			= lDefaultAvatarPos;
		mRotationObject.transform.RotateAround(mPlateMarker.position, mAvatarTransform.up, lZDist);

		Vector3		lTargetPos						= mRotationObject.transform.position;
		mBall.rigidbody.velocity					= GameUtilities.PredictVelocity(lTargetPos, lPosBallThrow, mCurrentDifficulty._HitSpeed);
	}
	#region InitThrowing																// After a ball is caught, this code would let the player throw back the ball
	
	private void InitThrowing(AvAvatarAnimEvent inEvent)
	{
		if (inEvent.mData._Time == 0.6f)
		{
			PlaceBallToWrist(false, false, true);
			ShowBallTrail(true);
			Vector3		lPosBallThrow					= mBalls[mCaughtBallId].transform.position;
			Vector3		lThrowTarget					= mTargetGlove.transform.position;
			mBalls[mCaughtBallId].rigidbody.useGravity	= true;

			lThrowTarget.y								+= 5;		// To make it easier, add some height to the the resulting throwing target to imitate that the Avatar threw it up

			mScoringInstance.ScoringUpdate(((BBallScoring)mScoringInstance)._SecondaryAction, true);

			mBalls[mCaughtBallId].rigidbody.velocity	= - GameUtilities.PredictVelocity(lPosBallThrow, lThrowTarget, THROWING_SPEED);

			int				lMoan						= Random.Range(0, 3);
			WiiManager.PlayWiiMote(_GameSounds._ThrowBall[lMoan], (int)mControllerNum);
			SnChannel.Play(_GameSounds._ThrowBall[lMoan], "SFX_Pool", true);
		}
		else if (inEvent.mData._Time == 2.0f)
		{
			StartAnimationSequence("BaseballCatchIdle", true, WrapMode.Loop);
		}
	}
	
	#endregion

	private void RemoveBallFromHand()
	{
		ResetGame();
		mState						= GameState.CATCHING;

		//See if the commentator mentioned the play
		if (Random.Range (0,10) >= 5)
		{
			//Randomly choose 1 of 2 thoughts on the play
			if(Random.Range(0,10) >= 5)
			{
				PlayVO(_GameSounds._WhatAThrow);
			}else{
				PlayVO(_GameSounds._NiceThrow);
			}

		}
	}

	private void PlayBravilixCatch()
	{
		PlaceBallToWrist(true, true, false);
		mBravilixBurke.PlayAnim("BaseballCatch", WrapMode.Once);
		SnChannel.Play(_GameSounds._BravilixCatchBall, "SFX_Pool", true);
	}

	private void PlayIdle()
	{
		StartAnimationSequence("BaseballIdleRight", false, WrapMode.Loop);
		StartAnimationSequence("BaseballCatchIdle", true, WrapMode.Loop);

		if (mTarget != null)
		{
			mBravilixBurke.PlayAnim("BaseballCatchIdle", WrapMode.Loop);
		}
	}

	private void BurnCalories(Action action)
	{
		if (mGameCalories != null)
		{
			mGameCalories.UpdateCalorieCounter((int)action);		
		}
	}

	private void ProcessReceivedGesture(Action action)
	{
		if (mState == GameState.ENDGAME)
			return;

		string NameAnim="";

		switch (action)
		{
			case Action.CATCHLEFT :
				if (!mIsCaught)
				{
					mAction =	action;

					NameAnim		= "BaseballCatchLeft";
					NameAnim		+= _IsRightHanded ? "R" : "L";
					if (!mAvatar.pAnimation.IsPlaying(NameAnim))
					{
						BurnCalories(action);
					}
					StartAnimationSequence("BaseballCatchLeft", true, WrapMode.Loop);
					mCatchTime 			= Time.time + _CatchTime; 	// get the time to start animation.
				}
				break;
				
			case Action.CATCHRIGHT :
				if (!mIsCaught)
				{
					mAction =	action;

					NameAnim		= "BaseballCatchRight";
					NameAnim		+= _IsRightHanded ? "R" : "L";
					if (!mAvatar.pAnimation.IsPlaying(NameAnim))
					{
						BurnCalories(action);
					}
					StartAnimationSequence("BaseballCatchRight", true, WrapMode.Loop);
					mCatchTime 			= Time.time + _CatchTime; 	// get the time to start animation.
				}
				break;

			case Action.THROW :
				if (mIsCaught && mState != GameState.THROWING)
				{
					mAction						= action;
					StartAnimationSequence("BaseballThrow", true, WrapMode.Once);
					mState						= GameState.THROWING;
					BurnCalories(action);
				}
				break;
		}
	}

	private void PlaceBallToWrist(bool placeToWrist, bool isBravilixBurke, bool reverseHand)
	{
		if (placeToWrist && mCaughtBallId != -1)
		{
			Transform		lPrefab				= null;
			GameObject		lFindObject			= !isBravilixBurke ? mAvatar.pObject : mTarget.gameObject;

			StopBall(mBalls[mCaughtBallId]);

			if (_IsRightHanded || isBravilixBurke)
			{
				if (isBravilixBurke)
				{
					lPrefab					= lFindObject.transform.FindChild(BRAVILIX_LEFT_WRIST);
				}
				else
				{
					lPrefab					= !reverseHand ? lFindObject.transform.FindChild(AVATAR_LEFT_WRIST) : lFindObject.transform.FindChild(AVATAR_RIGHT_WRIST);
				}
			}
			else
			{
				lPrefab						= !reverseHand ? lFindObject.transform.FindChild(AVATAR_RIGHT_WRIST) : lFindObject.transform.FindChild(AVATAR_LEFT_WRIST);
			}

			mBalls[mCaughtBallId].transform.parent								= lPrefab;
			mBalls[mCaughtBallId].transform.position							= lPrefab.transform.position;

//			Find the blob for the ball so we can deactivate it for this catch animation.
			mBallBlobShadow.gameObject.active									= false;
		}
		else
		{
			if (mCaughtBallId != -1)
				mBalls[mCaughtBallId].transform.parent							= gameObject.transform;

			mBallBlobShadow.gameObject.active									= true;
		}
	}

	public override void OnTimerEnded()
	{
		StopCoroutine("KeepFiring");		// Stop the current game loop

		ResetAllBalls();

		ResetGame();
		mAvatar.pObject.BroadcastMessage("StopAnimatingEventProcessing");
		mBravilixBurke.BroadcastMessage("StopAnimatingEventProcessing");

		ShowResults (mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);

		mState						= GameState.ENDGAME;
	}

	public override void OnRestartGame()
	{
		mAvatar.pObject.BroadcastMessage("StopAnimatingEventProcessing");
		mBravilixBurke.BroadcastMessage("StopAnimatingEventProcessing");
		StopCoroutine("KeepFiring");		// Stop the current game loop
		ResetAllBalls();
		ResetGame();
		mState						= GameState.ENDGAME;
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		StartCountdown();
	}

	private void OnBallCollided(bool isCollided)
	{
	}

	public override void OnCountdownEnded()
	{
		if (mState == GameState.ENDGAME)
		{
			StartCoroutine("KeepFiring");			// The coroutine begins here
		}
		
		mState						= GameState.CATCHING;
		StartTimer(_GameTime);					// Start the Timer
	}

	public override void OnInputEvent(GameInstance.InputEvent inEvent)
	{
		ActionEvent			lEvent				= inEvent as ActionEvent;

		if (lEvent != null)
		{
			ProcessReceivedGesture(lEvent.pAction);
		}
	}

	public override void OnProcessDeviceInput()
	{
		if (mState == GameState.ENDGAME)		// If status is end game
		{
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				RestartGame();		// Demo Restart
			}
			else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
			{
				CleanUp();
				RsResourceManager.LoadLevel("GameMenu");
			}
		}

		if (mState == GameState.CATCHING || mState == GameState.THROWING)
		{
			if (mControllerNum == 0)
			{
				if(Input.GetKeyDown(KeyCode.A))
					SendInputEvent(new ActionEvent(Action.CATCHLEFT));			// Mimic button a in keyboard with gesture a on wiimote
				else if (Input.GetKeyDown(KeyCode.D))
					SendInputEvent(new ActionEvent(Action.CATCHRIGHT));			// Mimic button d in keyboard with gesture d on wiimote
				else if (Input.GetKeyDown(KeyCode.Q))
					SendInputEvent(new ActionEvent(Action.THROW));				// Mimic button Q in keyboard with gesture Q on wiimote
			}
			else
			{
				if(Input.GetKeyDown(KeyCode.G))
					SendInputEvent(new ActionEvent(Action.CATCHLEFT));			// Mimic button a in keyboard with gesture a on wiimote
				else if (Input.GetKeyDown(KeyCode.J))
					SendInputEvent(new ActionEvent(Action.CATCHRIGHT));			// Mimic button d in keyboard with gesture d on wiimote
				else if (Input.GetKeyDown(KeyCode.T))
					SendInputEvent(new ActionEvent(Action.THROW));				// Mimic button Q in keyboard with gesture Q on wiimote
			}
		}
	}
}
