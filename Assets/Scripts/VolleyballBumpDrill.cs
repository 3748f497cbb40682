using UnityEngine;
using System.Collections;

/// <summary>
/// Volleyball bump drill.
/// This is part of the new volleyball framework,
/// It inherits from the VBVolleyball class
/// </summary>
public class VolleyballBumpDrill : VBVolleyball
{
	/// <summary>
	/// Unity animation names.
	/// </summary>
	public const string ANIMLEFT = "VBallBumpLeft";
	public const string ANIMRIGHT = "VBallBumpRight";
	public const string ANIMMIDDLE = "VBallBumpLeft";
	public const string ANIMNOBALLIDLE = "BBallIdleNoBall";
	public const string ANIMTAKEHIT = "VBallTakeHit";

	/// <summary>
	/// The m vbevent.
	/// </summary>
	private VBEventDup mVBEvent;
	/// <summary>
	/// Gets or sets the p vbevent.
	/// </summary>
	/// <value>The p vbevent.</value>
	public VBEventDup pVBEvent
	{
		get
		{
			return mVBEvent;
		}
		set
		{
			mVBEvent = value;
		}
	}

	/// <summary>
	/// The m current animation.
	/// </summary>
	private string mCurrentAnim;
	/// <summary>
	/// Gets or sets the p current anim.
	/// </summary>
	/// <value>The p current anim.</value>
	public string pCurrentAnim
	{
		get
		{
			return mCurrentAnim;
		}
		set
		{
			mCurrentAnim = value;
		}
	}
	
	/// <summary>
	/// The m bump result.
	/// </summary>
	private BumpResult mBumpResult;
	/// <summary>
	/// Gets or sets the p bump result.
	/// </summary>
	/// <value>The p bump result.</value>
	public BumpResult pBumpResult
	{
		get
		{
			return mBumpResult;
		}
		set
		{
			mBumpResult = value;
		}
	}
	
	/// <summary>
	/// The audio clip sound when the ball is collided with Targets area.
	/// </summary>
	public AudioClip _BallCollidedOnTarget;
	
	/// <summary>
	/// The sound when playing swing.
	/// </summary>
	public AudioClip _NoSwing;

	/// <summary>
	/// The sound when hit the ball in good position.
	/// </summary>
	public AudioClip _SwingGood;
	
	/// <summary>
	/// The sound of bravilix serve.
	/// </summary>
	public AudioClip _BravilixServe;

	/// <summary>
	/// The sound when hitting the ball at wrong direction.
	/// </summary>
	public AudioClip _SwingBad;
	
	/// <summary>
	/// The sound for no target.
	/// </summary>
	public AudioClip _NoTarget;

	/// <summary>
	/// The speed when bump.
	/// </summary>
	public float _BumpSpeed = 0.42f;
	
	/// <summary>
	/// The bravilix script.
	/// </summary>
	private AvAvatar mBravilixScript;

	/// <summary>
	/// Container for difficulty options.
	/// </summary>
	public DifficultyOptions _DifficultyOptions;

	/// <summary>
	/// The m in bump range.
	/// </summary>
	private bool mInBumpRange;
	
	/// <summary>
	/// Gets or sets the p in bump range.
	/// </summary>
	/// <value>The p in bump range.</value>
	public bool pInBumpRange
	{
		get
		{
			return mInBumpRange;
		}
		set
		{
			mInBumpRange = value;
		}
	}

	/// <summary>
	/// The m is target selected.
	/// </summary>
	private bool mIsTargetSelected;

	/// <summary>
	/// Gets or sets the p is target selected.
	/// </summary>
	/// <value>The p is target selected.</value>
	public bool pIsTargetSelected
	{
		get
		{
			return mIsTargetSelected;
		}
		set
		{
			mIsTargetSelected = value;
		}
	}

	/// <summary>
	/// Processes the bumping on the device.
	/// </summary>
	public override void OnProcessDeviceInput()
	{
		string lHAxis = "Horizontal" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
		float lValueH = Input.GetAxis(lHAxis);
		
		string lVAxis = "Vertical" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
		float lValueV = Input.GetAxis(lVAxis);
		if (Input.GetButtonUp("WiiMappedA_TestOnly"))
		{
			ProcessButtonInput("A");
		}
		if (Input.GetButtonUp("WiiMappedB_TestOnly"))
		{
			ProcessButtonInput("B");
		}
		if (Application.isEditor)
		{
			if (lValueH > 0)
			{
				SendInputEvent(new VBEventDup(GestureDirectionDup.RIGHT));
			}
			else if (lValueH < 0)
			{
					SendInputEvent(new VBEventDup(GestureDirectionDup.LEFT));
			}
			else if (lValueV < 0)
			{
					SendInputEvent(new VBEventDup(GestureDirectionDup.MIDDLE));				
			}
		}
	}

	/// <summary>
	/// Processes the input event.
	/// </summary>
	/// <param name="inEvent">The game input event.</param>
	public override void OnInputEvent(GameInstance.InputEvent inEvent)
	{
		if (pGameState == GameState.GAME)
		{
			mVBEvent = inEvent as VBEventDup;
		}
	}



	/// <summary>
	/// Processes the button input.
	/// </summary>
	/// <param name="iKeyInput">I key input.</param>
	private void ProcessButtonInput(string iKeyInput)
	{
		switch (iKeyInput)
		{
		        case "A":
			        if (pGameState == GameState.POST_GAME)
			        {
				        RestartGame();
			        }
			        break;
		        case "B":
			        if (pGameState == GameState.POST_GAME)
			        {
				        QuitGame();
			        }
			        break;
		}
	}

	/// <summary>
	/// Processes the gesture input.
	/// </summary>
	/// <param name="iBumpDirection">I bump direction.</param>
	public void ProcessGestureInput(GestureDirectionDup iBumpDirection)
	{
		if (pGameState != GameState.GAME)
		{
			return;
		}
		foreach (VBallBump lBallScript in pBallScripts)
		{
			if (lBallScript.pVBState != VBState.SERVE || lBallScript.pBumped)
			{
				continue;
			}
			Transform lTarget;
			if (iBumpDirection == GestureDirectionDup.MIDDLE)
			{
				mBumpResult = BumpResult.OVERNET_WRONG_DIR;
				SnChannel.Play(_SwingBad, "SFX_Pool", true);
				WiiManager.PlayWiiMote(_SwingBad, (int)mControllerNum);
				UtDebug.Log("Correct Timing but wrong direction!!!");

				lTarget = GetBravilixApexPos(_BravilixNPC);

				mGameCalories.UpdateCalorieCounter((int)mVBEvent.pGestureDirection);
				BumpBall(lBallScript, lTarget.transform.position + _BravilixNPC.transform.up * 2f);
			}
			else if (mTargetDirection == iBumpDirection)
			{
				UtDebug.Log("Correct Timing and correct direction!!!");
				SnChannel.Play(_SwingGood, "SFX_Pool", true);
				WiiManager.PlayWiiMote(_SwingGood, (int)mControllerNum);
				mBumpResult = BumpResult.OVERNET_CORRECT_DIR;

				if (mTargetDirection == GestureDirectionDup.LEFT)
				{
					lTarget = _TargetLeft;
					mTarget = TargetObjectL.transform;
					_TargetObject = TargetObjectL;
				}
				else
				{
					lTarget = _TargetRight;
					_TargetObject = TargetObjectR;
					mTarget = TargetObjectR.transform;
				}
				mGameCalories.UpdateCalorieCounter((int)mVBEvent.pGestureDirection);
				Vector3 lTargetCenter = GetTargetCenter(lTarget);
				BumpBall(lBallScript, lTargetCenter);
			}
			else
			{
				mBumpResult = BumpResult.OVERNET_WRONG_DIR;
				SnChannel.Play(_SwingBad, "SFX_Pool", true);
				WiiManager.PlayWiiMote(_SwingBad, (int)mControllerNum);
				UtDebug.Log("Correct Timing but wrong direction!!!");

				if (mTargetDirection == GestureDirectionDup.LEFT)
				{
					lTarget = _TargetRight;
					_TargetObject = TargetObjectR;
					mTarget = TargetObjectR.transform;
				}
				else
				{
					lTarget = _TargetLeft;
					_TargetObject = TargetObjectL;
					mTarget = TargetObjectL.transform;
				}
				mGameCalories.UpdateCalorieCounter((int)mVBEvent.pGestureDirection);
				Vector3 lTargetCenter = GetTargetCenter(lTarget);
				BumpBall(lBallScript, lTargetCenter);
			}

		}
	}

	/// <summary>
	/// Inits before Awake(), Start() and Update().
	/// </summary>
	public override void PreInit()
	{
		base.PreInit();
		if (mMyAvatar == null)
		{
			return;
		}
		mBravilixScript = _BravilixNPC.GetComponent(typeof(AvAvatar)) as AvAvatar;
		PlayBravilixAnim("VBallIdle", WrapMode.Loop);
		PlayAvatarAnim(ANIMNOBALLIDLE, WrapMode.Loop, false);
	}

	/// <summary>
	/// Inits after Awake() is finished. and before Start() and Update().
	/// </summary>
	public override void Init()
	{
		base.Init();
		PlayAvatarAnim(ANIMNOBALLIDLE, WrapMode.Loop, false);
		mMyAvatar.pState = AvAvatarState.ACT_ACTION;
		mMyAvatar.pSubState = AvAvatarSubState.NORMAL;
		mMyAvatar.SetPosition(mAvatarStartMarker);

		mBravilixScript = _BravilixNPC.GetComponent(typeof(AvAvatar)) as AvAvatar;
		RegisterBravilixAnimEvents();
		
		PlayBravilixAnim("VBallIdle", WrapMode.Loop);
		InitStateTimers();
	}

	/// <summary>
	/// Registers the av animation events.
	/// </summary>
	public override void RegisterAvAnimEvents()
	{
		RegisterAnimEvent(mMyAvatar, "Legs", "VBallBumpLeft", AnimEventID.THROW, 0.3f);
		RegisterAnimEvent(mMyAvatar, "Legs", ANIMRIGHT, AnimEventID.THROW, 0.3f);
		
		RegisterAnimEvent(mMyAvatar, "Legs", "VBallBumpLeft", AnimEventID.ENDED, 0.6f);
		RegisterAnimEvent(mMyAvatar, "Legs", ANIMRIGHT, AnimEventID.ENDED, 0.6f);
		RegisterAnimEvent(mMyAvatar, "Legs", ANIMTAKEHIT, AnimEventID.ENDED, 0.7f);
	}
	
	/// <summary>
	/// Registers the bravilix animation events.
	/// </summary>
	void RegisterBravilixAnimEvents()
	{
		RegisterAnimEvent(mBravilixScript, "", "VBallServe", AnimEventID.THROW, 0.35f);
		RegisterAnimEvent(mBravilixScript, "", "VBallServe", AnimEventID.ENDED, 0.95f);
		RegisterAnimEvent(mBravilixScript, "", "BaseballDuck", AnimEventID.ENDED, 0.95f);
	}
	
	/// <summary>
	/// Raises the av anim event event.
	/// </summary>
	/// <param name="inEvent">In event.</param>
	private void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{		
		if (pGameState != GameState.GAME)
		{
			return;
		}
		AnimEventID lID = (AnimEventID)inEvent.mData._ID;
		string lAnim = inEvent._Animation;
		VBallBump lVBallBump;
		Vector3 lPos;

		switch (lID)
		{
			case AnimEventID.THROW:
				switch (lAnim)
				{
					case "VBallServe":
						lVBallBump = (VBallBump)BallInState(VBState.TOSS);
						//S: first make sure we got one available ball to show:
						if (lVBallBump != null)
						{
							lPos = mAvatarStartMarker.position + Vector3.up;
							lPos.y += Random.Range(0.5f, 1.4f);
							ServeBall(lVBallBump, lVBallBump.gameObject.transform.position, lPos);
						}
						break;
					case ANIMLEFT:
					case ANIMRIGHT:
						if (mInBumpRange && mVBEvent != null)
						{
							ProcessGestureInput(mVBEvent.pGestureDirection);
						}
						break;
				}
				break;
			case AnimEventID.ENDED:
				switch (lAnim)
				{
					case "BaseballDuck":
					case "VBallServe":
						PlayBravilixAnim("VBallIdle", WrapMode.Loop);
						break;
					case ANIMLEFT:
					case ANIMRIGHT:
					case ANIMTAKEHIT:
						PlayAvatarAnim(ANIMNOBALLIDLE, WrapMode.Loop, false);
						break;
				}
				break;
		}
	}


	/// <summary>
	/// Checks the ball that is available
	/// </summary>
	public VBallBump BallInState(VBState iVBState)
	{
		foreach (VBallBump lBallScript in pBallScripts)
		{
			if (lBallScript.pVBState == iVBState)
			{
				return lBallScript;
			}
		}
		return null;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		mInputStylesSupported = (int)InputStyle.NUNCHUK;	// This game only supports Gestures for the input of this mini
	}

	/// <summary>
	/// Resets the volleyball game
	/// </summary>
	public override void ResetGame()
	{
		PlayAvatarAnim(ANIMNOBALLIDLE, WrapMode.Loop, false);
		PlayBravilixAnim("VBallIdle", WrapMode.Loop);
		SetGameState(GameState.PRE_GAME);
		
		//S: Reset volleyball back to default:
		foreach (VBallBump lBallScript in pBallScripts)
		{
			lBallScript.pPreviousVBState = VBState.FINISH;
			lBallScript.SetVisible(false);
		}
	
		mScoringInstance.ResetScore();
		mBumpResult = BumpResult.MISSED;
		UpdateScore();
		mResultShowed = false;

		//S: Reset available balls back to scratch:
		mAvailableBalls = new ArrayList();
		mAvailableBalls.Clear();
		
		//S: put available balls in available queue for usage as a collection:
		for(int lBallScore = 0; lBallScore < pBallScripts.Count; lBallScore++)
		{
			VBallBump lVBall = pBallScripts[lBallScore] as VBallBump;
			AddToAvailableBalls(lVBall);
		}
		
		//S: if we have balls available, show one.
		if (mAvailableBalls.Count > 0)
		{
			VBall lVBBall = mAvailableBalls[0] as VBall;
			mAvailableBalls.Remove(lVBBall);
			if (!lVBBall.gameObject.active)
			{
				lVBBall.gameObject.SetActiveRecursively(true);
			}
			lVBBall.SetVBState(VBState.WAITING);
		}
	}

	/// <summary>
	/// Eventfrom the timer when the countdown is over.
	/// </summary>
	public override void OnCountdownEnded()
	{
		SetGameState(GameState.GAME);
		//S: start timer of entire game play.
		StartTimer(_GameTime);
	}

	/// <summary>
	/// Bumps the ball.
	/// </summary>
	/// <param name="iBallScript">I ball script.</param>
	/// <param name="iPosition">I position.</param>
	public void BumpBall(VBallBump iBallScript, Vector3 iPosition)
	{
		if (pGameState != GameState.GAME)
		{
			return;
		}
		iBallScript.SetVisible(true);
		iBallScript.gameObject.rigidbody.velocity = GameUtilities.PredictVelocity(iPosition, iBallScript.gameObject.transform.position, _BumpSpeed);
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
		iBallScript.SetStateTimer(0.1f);
		iBallScript.SetVBState(VBState.BUMP);
	}

	/// <summary>
	/// Updates the score.
	/// </summary>
	public void UpdateScore()
	{
		switch (mBumpResult)
		{
			case BumpResult.OVERNET_WRONG_DIR:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._PrimaryAction, true);
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._SecondaryAction, false);
				CheckForFeedbackEvent(false);
				break;
			case BumpResult.OVERNET_CORRECT_DIR:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._PrimaryAction, true);
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._SecondaryAction, true);
				CheckForFeedbackEvent(true);
				break;
			case BumpResult.MISSED:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._PrimaryAction, false);
				CheckForFeedbackEvent(false);
				break;
		}
		mBumpResult = BumpResult.MISSED;
	}

	/// <summary>
	/// Tosses the ball to player
	/// </summary>
	/// <param name="iBallScript">Script of the ball to toss</param>
	public void TossBall(VBallBump iBallScript)
	{
		if (!iBallScript || iBallScript.pVBState != VBState.WAITING ||
			pGameState != GameState.GAME)
		{
			return;
		}
		iBallScript.SetVisible(true);
		iBallScript.gameObject.rigidbody.useGravity = true;

		//Calculate throw here
		Vector3 lVelocity = _BravilixNPC.transform.forward * 2.5f + _BravilixNPC.transform.up * 0.8f + _BravilixNPC.transform.right * 1.0f;
		iBallScript.gameObject.rigidbody.velocity = lVelocity;
		iBallScript.SetVBState(VBState.TOSS);
		PlayBravilixAnim("VBallServe", WrapMode.Once);
	}

	/// <summary>
	/// Serves the ball to player
	/// </summary>
	/// <param name="iBallScript">Script of the ball to toss</param>
	/// <param name="iDestPos">Destination target/relative to the avatar to serve the ball to</param>
	private void ServeBall(VBallBump iBallScript, Vector3 iStartPos, Vector3 iDestPos)
	{
		if (pGameState != GameState.GAME || !iBallScript)
		{
			return;
		}
		iBallScript.SetVBState(VBState.SERVE);
		iBallScript.SetVisible(true);
		iBallScript.gameObject.rigidbody.useGravity = true;
		iBallScript.gameObject.rigidbody.isKinematic = false;
		iBallScript.gameObject.transform.position = iStartPos;
		SnChannel.Play(_BravilixServe, "SFX_Pool", true);
		// The speed will be from a calculation of a speed from left to right in 2 seconds
		float lSpeed = GetServeSpeed(GameManager.mDifficulty);
		iBallScript.gameObject.rigidbody.velocity = GameUtilities.PredictVelocity(iDestPos, iStartPos, lSpeed);
	}

	/// <summary>
	/// Finds a random position for the new target.
	/// </summary>
	public void FindNewTargePos()
	{
		if (Mathf.Floor(Random.Range(1, 100)) % 2 == 0)
		{
			mTarget = TargetObjectL.transform;
			mTargetDirection = GestureDirectionDup.LEFT;
		}
		else
		{
			mTarget = TargetObjectR.transform;
			mTargetDirection = GestureDirectionDup.RIGHT;
		}
		PlayHold(mTarget, true);
	}

	/// <summary>
	/// Plays the avatar animation.
	/// </summary>
	/// <param name="inAnimName">In animation name.</param>
	/// <param name="inWrapMode">In wrap mode.</param>
	/// <param name="inForce">If set to <c>true</c> in force.</param>
	public void PlayAvatarAnim(string inAnimName, WrapMode inWrapMode, bool inForce)
	{
		if (inAnimName == pCurrentAnim)
		{
			return;
		}
		mMyAvatar.PlayAnim(inAnimName, inWrapMode);
		pCurrentAnim = inAnimName;
	}

	/// <summary>
	/// Plays the bravilix animation.
	/// </summary>
	/// <param name="iAnim">I animation.</param>
	/// <param name="iWrapMode">I wrap mode.</param>
	public void PlayBravilixAnim(string iAnim, WrapMode iWrapMode)
	{
		if (mBravilixScript != null)
		{
			mBravilixScript.PlayAnim(iAnim, iWrapMode);			
		}
	}

	/// <summary>
	/// Gets the speed of the current difficulty's serving volleyball.
	/// </summary>
	/// <returns>The serve speed.</returns>
	/// <param name="iDifficulty">I difficulty.</param>
	public float GetServeSpeed(GameManager.Difficulty iDifficulty)
	{
		switch (iDifficulty)
		{
			case GameManager.Difficulty.EASY:
				return _DifficultyOptions._SpeedServe._Easy;
			case GameManager.Difficulty.MEDIUM:
				return _DifficultyOptions._SpeedServe._Medium;
			case GameManager.Difficulty.HARD:
				return _DifficultyOptions._SpeedServe._Hard;
		}
		return 0.5f;
	}

	/// <summary>
	/// Gets the valid distance of the currently difficulty.
	/// </summary>
	/// <returns>The valid distance.</returns>
	/// <param name="iDifficulty">I difficulty.</param>
	public float GetValidDistance(GameManager.Difficulty iDifficulty)
	{
		switch (iDifficulty)
		{
			case GameManager.Difficulty.EASY:
				return _DifficultyOptions._ValidDistance._Easy;
			case GameManager.Difficulty.MEDIUM:
				return _DifficultyOptions._ValidDistance._Medium;
			case GameManager.Difficulty.HARD:
				return _DifficultyOptions._ValidDistance._Hard;
			default:
				return _DifficultyOptions._ValidDistance._Easy;
		}
	}

	/// <summary>
	/// Serve Speed for different difficulties.
	/// </summary>
	[System.Serializable]
	public class SpeedServe
	{
		public float _Easy = 0.65f;
		
		public float _Medium = 0.9f;
		
		public float _Hard = 1.1f;
	}
	
	/// <summary>
	/// Valid distance for different difficulties.
	/// </summary>
	[System.Serializable]
	public class ValidDistance
	{
		public float _Easy;
		
		public float _Medium;
		
		public float _Hard;
	}
	
	/// <summary>
	/// Container for all the difficulty options.
	/// </summary>
	[System.Serializable]
	public class DifficultyOptions
	{
		public SpeedServe _SpeedServe;

		public ValidDistance _ValidDistance;
	}
}
