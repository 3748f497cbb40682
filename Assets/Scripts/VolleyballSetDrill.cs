/*
 * Runs a volleyball setting drill. One NPC tosses and serves a ball to the player's avatar, the
 * player gestures left or right to set it, and Bravilix runs to a spike point and spikes it at the
 * highlighted target. OnInputEvent only stores the latest gesture event. The avatar's set
 * animation consumes it at its THROW event, through ProcessGestureInput, which scores the
 * direction against mTargetDirection and launches the ball with SetBall. Animation events
 * registered in Init drive the rest of the rally: serve, spike and return to the default marker.
 * Bravilix moves in a straight line, stepped each frame from Update until he passes his
 * destination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VolleyballSetDrill : VBVolleyball
{
	#region Private Fields
	/// <summary>
	/// Set from outside through pInSetRange. OnAnimEvent applies a stored gesture only while this
	/// is true.
	/// </summary>
	bool mInSetRange = false;
	bool mIsTargetSelected = false;
	string mCurrentAnim;
	/// <summary>
	/// The last animation name played on each character. PlayAnimation skips a request that repeats
	/// it, and clearing it to empty lets the next Bravilix request play.
	/// </summary>
	string mCurrentBravilixAnim;
	string mCurrentJumpeeNPCAnim;
	GameObject mJumpeeNPCLeftHand;
	GameObject mJumpeeNPCRightHand;
	bool mIsBravilixMoving = false;
	CharacterController mBravilixController;
	AvAvatar mBravilixAnimScript;
	AvAvatar mJumpeeNPCAnimScript;
	Vector3 mNewBravilixDestPos;
	Transform mDefaultBravilixPos;
	float mBravilixSpeed;
	/// <summary>
	/// A velocity vector, not a scalar: the direction to the destination times the speed, computed
	/// in InitBravilixMovement and added every frame.
	/// </summary>
	Vector3 mCurBravilixSpeed;
	/// <summary>
	/// The spike marker on the side chosen by a correct set. SetBall also uses it as Bravilix's run
	/// destination.
	/// </summary>
	Vector3 mCurSpikePoint;
	Vector3 mBravilixLookAtObj;
	/// <summary>
	/// True from the moment a correct set starts a spike until the spike animation ends. While
	/// true, SetBall cannot start a second spike, and it gates the spike's THROW event.
	/// </summary>
	bool mBravilixGoneForSpike = false;
	float mBravilixTimeToReachSpikePos = 0f;
	/// <summary>
	/// The ball Bravilix will hit at the spike THROW event. SpikeBall clears it after launching.
	/// </summary>
	VBallSet mSpikeBallScript;
	/// <summary>
	/// A ball that ResetGame has to activate is parked here, 300 units above the origin.
	/// </summary>
	readonly Vector3 INVALID_POS = new Vector3(0.0f, 300.0f, 0.0f);
	/// <summary>
	/// SetBall starts a spike only while this is true, so Bravilix must have arrived at, or already
	/// be near, his default marker.
	/// </summary>
	bool mBravilixAtDefaultPos = false;
	/// <summary>
	/// Set by ResetBravilixPos so that the next StopBravilixMovement records arrival at the default
	/// marker.
	/// </summary>
	bool mBravilixStartedToDefaultPos = false;
	#endregion

	public bool pInSetRange
	{
		get { return mInSetRange; }
		set { mInSetRange = value; }
	}

	public bool pIsTargetSelected
	{
		get { return mIsTargetSelected; }
		set { mIsTargetSelected = value; }
	}

	public string pCurrentAnim
	{
		get { return mCurrentAnim; }
	}

	public GameObject _JumpeeNPC;
	public Transform[] _WrongTargets;
	public Transform _BravilixLeft;
	public Transform _BravilixRight;
	public float _UpBravilixVelocity;

	#region nested class(es)
	[System.Serializable]
	public class VBSetSounds
	{
		public AudioClip _Serve;
		public AudioClip _SetGood;
		public AudioClip _SetBad;
		public AudioClip _Spike;
		public AudioClip _SoundBallCollidedOnTarget;
		public AudioClip _NoSwing;
	}

	#endregion //nested class(es)
	public VBSetSounds _Sounds;
	public Transform _MiddleNet;

	VBEventDup mVBEvent;
	public VBEventDup pVBEvent
	{
		get { return mVBEvent; }
		set { mVBEvent = value; }
	}
	#region difficulty settings

	#region nested class(es)
	[System.Serializable]
	public class ValidDistance
	{
		public float _Easy;
		public float _Medium;
		public float _Hard;
	}

	[System.Serializable]
	public class DifficultyOptions
	{
		public ValidDistance _ValidSetDistance;
	}
	#endregion
	public DifficultyOptions _SetDifficultyOptions;

	public float _SetSpeed;
	public float _ServeSpeed;
	public float _SpikeSpeed;

	public Transform _SpikePosL;
	public Transform _SpikePosR;

	public float _BravilixRepositionSpeed;
	public float _BravilixSpikeSpeed;

	SetResult mSetResult;
	public SetResult pSetResult
	{
		get { return mSetResult; }
		set { mSetResult = value; }
	}

	public bool pIsBravilixMoving
	{
		get { return mIsBravilixMoving; }
		set { mIsBravilixMoving = value; }
	}

	/// <summary>
	/// Fetched from _BravilixNPC on first use and cached afterwards.
	/// </summary>
	AvAvatar pBravilixAnimScript
	{
		get
		{
			if (mBravilixAnimScript == null)
				mBravilixAnimScript = _BravilixNPC.GetComponent(typeof(AvAvatar)) as AvAvatar;
			return mBravilixAnimScript;
		}
	}

	public bool pBravilixGoneForSpike
	{
		get { return mBravilixGoneForSpike; }
		set { mBravilixGoneForSpike = value; }
	}

	public Transform pDefaultBravilixPos
	{
		get { return mDefaultBravilixPos; }
		set { mDefaultBravilixPos = value; }
	}
	#endregion
	#region Process Input Functions
	/// <summary>
	/// For controller index 0 or below the unsuffixed axis names are used; for index 1 the axis is
	/// "Horizontal2". The A and B buttons only restart or quit in POST_GAME. In the editor, arrow
	/// keys send gestures; up and down both send MIDDLE, and horizontal input wins because of the
	/// else-if chain.
	/// </summary>
	public override void OnProcessDeviceInput()
	{
		//Checks to see if Horizontal input command was triggered
		string horizontalInputString = "Horizontal" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
		float horizontalInput = Input.GetAxis(horizontalInputString);

		//Checks to see if Vertical input command was triggered
		string verticalInputString = "Vertical" + (mControllerNum <= 0 ? "" : (mControllerNum + 1).ToString());
		float verticalInput = Input.GetAxis(verticalInputString);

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
			//if left is pressed
			if (horizontalInput < 0)
			{
				SendInputEvent(new VBEventDup(GestureDirectionDup.LEFT));
			}
			//if right is pressed
			else if (horizontalInput > 0)
			{
				SendInputEvent(new VBEventDup(GestureDirectionDup.RIGHT));
			}
			//if up is pressed
			else if (verticalInput > 0)
			{
				SendInputEvent(new VBEventDup(GestureDirectionDup.MIDDLE));
			}
			//if down is pressed
			else if (verticalInput < 0)
			{
				SendInputEvent(new VBEventDup(GestureDirectionDup.MIDDLE));
			}
		}
	}

	/// <summary>
	/// Keeps only the most recent event. It is not acted on until the avatar's set animation
	/// reaches its THROW event.
	/// </summary>
	public override void OnInputEvent(InputEvent inEvent)
	{
		if (pGameState != GameState.GAME)
			return;
		mVBEvent = inEvent as VBEventDup;
	}

	void ProcessButtonInput(string iKeyInput)
	{
		switch (iKeyInput)
		{
			case "A":
				if (pGameState == GameState.POST_GAME)
					RestartGame();
				break;
			case "B":
				if (pGameState == GameState.POST_GAME)
					QuitGame();
				break;
		}
	}

	/// <summary>
	/// Does nothing unless the ball is in set range, in SERVE state and not already set. MIDDLE is
	/// always wrong and sends the ball to the net centre. A matching side picks that side's target
	/// and spike marker. A wrong side sends the ball to the opposite Bravilix marker.
	/// </summary>
	public void ProcessGestureInput(VBallSet iBallScript, GestureDirectionDup iGestureDirection)
	{
		if (!iBallScript.pInSetRange || iBallScript.pVBState != VBState.SERVE || iBallScript.pSetDone)
			return;

		switch (iGestureDirection)
		{
			case GestureDirectionDup.MIDDLE: // invalid gesture for this game
				mSetResult = SetResult.WRONG_DIR;

				SnChannel.Play(_Sounds._SetBad, "SFX_Pool", true);
				WiiManager.PlayWiiMote(_Sounds._SetBad, (int)mControllerNum);


				SetBall(iBallScript, _MiddleNet.position);
				break;
			default:
				if (mTargetDirection == iGestureDirection)
				{
					UtDebug.Log("Correct Timing and correct direction!!!", 3);
					mSetResult = SetResult.CORRECT_DIR;

					if (mTargetDirection == GestureDirectionDup.LEFT)
					{
						mCurSpikePoint = _SpikePosL.position;
						mTarget = TargetObjectL.transform;
						_TargetObject = TargetObjectL;
					}
					else
					{
						mCurSpikePoint = _SpikePosR.position;
						mTarget = TargetObjectR.transform;
						_TargetObject = TargetObjectR;
					}

					SnChannel.Play(_Sounds._SetGood, "SFX_Pool", true);
					WiiManager.PlayWiiMote(_Sounds._SetGood, (int)mControllerNum);



					SetBall(iBallScript, mCurSpikePoint);
				}
				else
				{
					mSetResult = SetResult.WRONG_DIR;
					UtDebug.Log("Correct Timing but wrong direction!!!", 3);



					SnChannel.Play(_Sounds._SetBad, "SFX_Pool", true);
					WiiManager.PlayWiiMote(_Sounds._SetBad, (int)mControllerNum);
					// Example: if the target is LEFT and the gesture is RIGHT, the ball flies to
					// _BravilixRight.
					SetBall(iBallScript, (mTargetDirection == GestureDirectionDup.LEFT) ? _BravilixRight.position : _BravilixLeft.position);
				}
				break;
		}

		// Update Calorie Counter
		mGameCalories.UpdateCalorieCounter((int)iGestureDirection);
	}

	/// <summary>
	/// Applies the gesture to the first ball in pBallScripts that is eligible, then stops, so one
	/// gesture sets at most one ball.
	/// </summary>
	public void ProcessGestureInput(GestureDirectionDup iGestureDirection)
	{
		if (pGameState != GameState.GAME)
			return;

		foreach (VBallSet ballScript in pBallScripts)
		{

			if (ballScript == null)
			{
				continue;
			}

			if (ballScript.gameObject == null)
			{
				continue;
			}

			if (!ballScript.pInSetRange)
				continue;

			if (ballScript.pVBState != VBState.SERVE || ballScript.pSetDone)
				continue;

			ProcessGestureInput(ballScript, iGestureDirection);
			break;
		}
	}
	#endregion Process Input Functions
	public override void PreInit()
	{
		base.PreInit();
		// Without the player avatar, none of the NPC setup runs.
		if (mMyAvatar == null)
		{
			return;
		}
		mCurrentBravilixAnim = string.Empty;



		mJumpeeNPCAnimScript = _JumpeeNPC.GetComponent(typeof(AvAvatar)) as AvAvatar;
		PlayAnimation(AnimObject.JUMPEE_NPC, "VBallIdleHoldNoBallR", WrapMode.Loop);
		PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);

		PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
	}

	public override void OnTimerEnded()
	{
		base.OnTimerEnded();
		PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
	}
	public override void Init()
	{
		// The left marker stays the default until FindRandomTargePos picks a side.
		mDefaultBravilixPos = _BravilixLeft;

		base.Init();
		if (PlayerManager.pInstance)
			PlayerManager.pInstance.pPlayers[(int)mControllerNum].InitAvatar(mMyAvatar.pObject);

		mMyAvatar.pState = AvAvatarState.NONE;
		mMyAvatar.pSubState = AvAvatarSubState.NONE;
		mMyAvatar.SetPosition(mAvatarStartMarker);


		mJumpeeNPCAnimScript = _JumpeeNPC.GetComponent(typeof(AvAvatar)) as AvAvatar;
		PlayAnimation(AnimObject.JUMPEE_NPC, "VBallIdleHoldNoBallR", WrapMode.Loop);
		PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);


		PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
		// Hand bones used by UpdateJumpeeNPCBallSync to hold the ball between the NPC's hands.
		mJumpeeNPCLeftHand = GetHandBone(mJumpeeNPCAnimScript.pObject.transform, PLAYER_HANDBONE_L);
		mJumpeeNPCRightHand = GetHandBone(mJumpeeNPCAnimScript.pObject.transform, PLAYER_HANDBONE_R);

		mBravilixController = _BravilixNPC.GetComponent(typeof(CharacterController)) as CharacterController;

		// Registration needs the animation scripts fetched above, so it comes after them.
		RegisterBravilixAnimEvents();
		RegisterJumpeeNPCAnimEvents();
		mCurrentBravilixAnim = string.Empty;
	}

	#region Anim Events
	void RegisterBravilixAnimEvents()
	{
		// On the spike clip, THROW launches the ball, JUMP halts the run and ENDED sends Bravilix
		// back to his marker, as handled in OnAnimEvent.
		RegisterAnimEvent(pBravilixAnimScript, "", "VBallSpike", AnimEventID.THROW, 0.5f);
		RegisterAnimEvent(pBravilixAnimScript, "", "VBallSpike", AnimEventID.JUMP, 0.7f);
		RegisterAnimEvent(pBravilixAnimScript, "", "VBallSpike", AnimEventID.ENDED, 0.95f);
	}

	void RegisterJumpeeNPCAnimEvents()
	{
		RegisterAnimEvent(mJumpeeNPCAnimScript, "Legs/Root_J/Top", "VBallServeR", AnimEventID.THROW, 0.6f);
		RegisterAnimEvent(mJumpeeNPCAnimScript, "Legs/Root_J/Top", "VBallServeR", AnimEventID.ENDED, 0.95f);

		// When the toss-jump ends, OnAnimEvent chains into the serve clip, whose THROW event
		// launches the ball.
		RegisterAnimEvent(mJumpeeNPCAnimScript, "Legs", "VBallTossUpJumpR", AnimEventID.ENDED, 0.95f);
	}

	public override void RegisterAvAnimEvents()
	{
		// THROW fires early in the set clips so the stored gesture is applied near the start of
		// the swing.
		RegisterAnimEvent(mMyAvatar, "Legs", "VBallSetLeft", AnimEventID.THROW, 0.1f);
		RegisterAnimEvent(mMyAvatar, "Legs", "VBallSetRight", AnimEventID.THROW, 0.1f);

		RegisterAnimEvent(mMyAvatar, "Legs", "VBallSetLeft", AnimEventID.ENDED, 0.9f);
		RegisterAnimEvent(mMyAvatar, "Legs", "VBallSetRight", AnimEventID.ENDED, 0.9f);

		RegisterAnimEvent(mMyAvatar, "Legs", "VBallTakeHit", AnimEventID.ENDED, 0.7f);
	}

	void OnAnimEvent(AvAvatarAnimEvent inEvent)
	{
		// Events outside the GAME state are ignored, so a clip that finishes after time runs out
		// triggers nothing.
		if (pGameState != GameState.GAME)
			return;

		AnimEventID animEventID = (AnimEventID)inEvent.mData._ID;
		string animName = inEvent._Animation;

		switch (animEventID)
		{
			case AnimEventID.THROW:
				switch (animName)
				{
					case "VBallSpike":
						if (mBravilixGoneForSpike)
							SpikeBall(mSpikeBallScript);
						break;

					case "VBallServeR":
						foreach (VBallSet ballScript in pBallScripts)
						{
							if (ballScript.pVBState != VBState.TOSS)
								continue;

							// Every ball in TOSS state is served at a point 1.25 units above the
							// avatar's start marker.
							Vector3 serveTarget = mAvatarStartMarker.position + Vector3.up * 1.25f;
							ServeBall(ballScript, serveTarget);
						}
						break;

					case "VBallSetLeft":
					case "VBallSetRight":
						// The gesture is evaluated here rather than when it arrives, so a set
						// counts only if the ball is in range at this point in the swing.
						if (mInSetRange && mVBEvent != null)
							ProcessGestureInput(mVBEvent.pGestureDirection);
						break;
				}
				break;

			case AnimEventID.ENDED:
				switch (animName)
				{
					case "VBallSetLeft":
					case "VBallSetRight":
						PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
						break;
					case "VBallTakeHit":
						PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
						break;
					case "VBallSpike":
						StopBravilixMovement();
						PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);
						mBravilixGoneForSpike = false;
						// Runs after MenuIdle is requested, so a long return trip replaces it with
						// the run animation.
						ResetBravilixPos();
						break;
					case "VBallServeR":
						PlayAnimation(AnimObject.JUMPEE_NPC, "VBallIdleHoldNoBallR", WrapMode.Loop);
						break;
					case "VBallTossUpJumpR":
						PlayAnimation(AnimObject.JUMPEE_NPC, "VBallIdleHoldBallR", WrapMode.Once);
						PlayAnimation(AnimObject.JUMPEE_NPC, "VBallServeR", WrapMode.Once);
						break;
				}
				break;

			case AnimEventID.JUMP:
				switch (animName)
				{
					case "VBallSpike":
						// Stops the run at the jump so the spike happens in place.
						StopBravilixMovement();
						break;
				}
				break;
		}
	}
	#endregion
	/// <summary>
	/// The arrival test checks whether Bravilix is at or past the destination along his direction
	/// of travel. Example: moving +x at speed 2 toward x=5, at x=4.9 the dot is -0.2 and he keeps
	/// moving; at x=5.02 it is positive and he stops. The test uses the position before the step,
	/// so he can overshoot by up to one frame's step. A zero velocity gives a dot of 0 and stops
	/// him at once.
	/// </summary>
	void HandleBravilixMovement()
	{
		//since we don't want bravilix to move in the Y direction
		mNewBravilixDestPos.y = _BravilixNPC.transform.position.y;
		Vector3 newPos = _BravilixNPC.transform.position + Time.deltaTime * (mCurBravilixSpeed);
		bool destReached = Vector3.Dot((_BravilixNPC.transform.position - mNewBravilixDestPos), mCurBravilixSpeed) >= 0;

		if (destReached)
		{
			PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);
			StopBravilixMovement();
		}
		else
		{
			_BravilixNPC.transform.position = newPos;
		}

	}

	public void StopBravilixMovement()
	{
		// Acts only during GAME and only while a move is in progress.
		if (pGameState != GameState.GAME)
			return;
		if (!mIsBravilixMoving)
			return;

		// If this move was a return trip, reaching its end marks Bravilix as at the default
		// marker.
		if (mBravilixStartedToDefaultPos)
		{
			mBravilixStartedToDefaultPos = false;
			mBravilixAtDefaultPos = true;
		}

		mIsBravilixMoving = false;
		_BravilixNPC.transform.LookAt(_TargetObject.transform);
	}
	/// <summary>
	/// Turns Bravilix to face the destination around the vertical axis only, keeping his current x
	/// and z rotation. It then builds a velocity on the horizontal plane.
	/// </summary>
	void InitBravilixMovement(Vector3 iDestPos, float iSpeed)
	{
		if (pGameState != GameState.GAME)
			return;

		mBravilixAtDefaultPos = false;
		SetBravilixLookUpObj(iDestPos);

		mBravilixSpeed = iSpeed;

		mNewBravilixDestPos = iDestPos;
		mIsBravilixMoving = true;

		if (mBravilixController == null)
			mBravilixController = _BravilixNPC.GetComponent(typeof(CharacterController)) as CharacterController;

		//determine current brook is facing right direction, not moving
		Vector3 dirToLookAt = mBravilixLookAtObj - _BravilixNPC.transform.position;
		Quaternion lookAtOrientation = Quaternion.LookRotation(dirToLookAt);

		Vector3 newEulerRotationAngle;
		newEulerRotationAngle.x = _BravilixNPC.transform.rotation.eulerAngles.x;
		newEulerRotationAngle.y = lookAtOrientation.eulerAngles.y;
		newEulerRotationAngle.z = _BravilixNPC.transform.rotation.eulerAngles.z;

		lookAtOrientation.eulerAngles = newEulerRotationAngle;

		_BravilixNPC.transform.rotation = lookAtOrientation;

		//determine projection of current bravilix pos to the new dest pos.
		mNewBravilixDestPos.y = _BravilixNPC.transform.position.y;
		Vector3 dirToDest = mNewBravilixDestPos - _BravilixNPC.transform.position;

		// If the destination equals the current position, normalized gives zero, and
		// HandleBravilixMovement stops on the next frame.
		mCurBravilixSpeed = dirToDest.normalized * (mBravilixSpeed);
	}

	void SetBravilixLookUpObj(Vector3 iLookAtObj)
	{
		mBravilixLookAtObj = iLookAtObj;
	}

	#region shared
	public override void Update()
	{
		base.Update();
		if (WiiManager.pIsGamePaused)
			return;

		if (pGameState == GameState.GAME)
		{
			// Movement only advances during GAME; a pause returns before this point, freezing
			// Bravilix.
			if (mIsBravilixMoving)
				HandleBravilixMovement();
		}
		else
		{
			// Requested every frame outside GAME; PlayAnimation's repeat check keeps this from
			// restarting the clip.
			PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);
		}
	}

	public override void Awake()
	{
		base.Awake();
		mInputStylesSupported = (int)InputStyle.NUNCHUK;
	}
	//---------------------------------------------------------------------------
	public override void ResetGame()
	{
		// Every ball is set to NONE and added to the available list, then the first one is taken
		// back out and set WAITING. Bravilix is placed on the right marker with all flags cleared,
		// so no spike can start until he has been sent to, or found near, his default marker.
		PlayAnimation(AnimObject.PLAYER_AVATAR, "VBallSetIdle", WrapMode.Loop);
		pInSetRange = false;

		SetGameState(GameState.PRE_GAME);
		mScoringInstance.ResetScore();
		mSetResult = SetResult.WRONG_TIMING;
		UpdateScore();
		mResultShowed = false;
		mAvailableBalls = new ArrayList();
		mAvailableBalls.Clear();

		PlayHold(TargetObjectL.transform, false);
		PlayHold(TargetObjectR.transform, false);

		for (int k = 0; k < pBallScripts.Count; k++)
		{
			VBallSet ballScript = (pBallScripts[k] as VBallSet);
			if (ballScript != null)
			{
				ballScript.SetVBState(VBState.NONE);
			}
			AddToAvailableBalls(ballScript);
		}

		VBall availableBall = mAvailableBalls[0] as VBall;
		mAvailableBalls.Remove(availableBall);
		availableBall.SetVBState(VBState.WAITING);
		if (!availableBall.gameObject.active)
		{
			availableBall.gameObject.SetActiveRecursively(true);
			availableBall.gameObject.transform.position = INVALID_POS;
		}

		_BravilixNPC.transform.position = _BravilixRight.position;
		_BravilixNPC.transform.LookAt(_TargetRight);

		mBravilixAtDefaultPos = false;
		mBravilixGoneForSpike = false;
		mBravilixStartedToDefaultPos = false;
		mIsBravilixMoving = false;
	}

	public override void OnCountdownEnded()
	{
		// The countdown hands over to active play and starts the round timer.
		SetGameState(GameState.GAME);
		StartTimer(_GameTime);
	}

	/// <summary>
	/// Any difficulty other than the three listed gives 0.
	/// </summary>
	public float GetValidDistance(GameManager.Difficulty iDifficulty)
	{
		switch (iDifficulty)
		{
			case GameManager.Difficulty.EASY:
				return _SetDifficultyOptions._ValidSetDistance._Easy;
			case GameManager.Difficulty.MEDIUM:
				return _SetDifficultyOptions._ValidSetDistance._Medium;
			case GameManager.Difficulty.HARD:
				return _SetDifficultyOptions._ValidSetDistance._Hard;
			default:
				return 0.0f;
		}
	}
	#endregion

	#region Volleyball Behaviors
	#region ball behavior
	public void TossBall(VBallSet iBallScript)
	{
		// Acts only on a PRE_TOSS ball during GAME.
		if (iBallScript && iBallScript.pVBState == VBState.PRE_TOSS && pGameState == GameState.GAME)
		{
			iBallScript.SetVisible(true);

			Transform apex = GetAvatarApexPos(_JumpeeNPC);

			iBallScript.gameObject.transform.position = apex.position + _JumpeeNPC.transform.forward;
			iBallScript.gameObject.rigidbody.useGravity = true;
			// 4.5 units/s upward and 0.5 to the side, along the NPC's own axes, launching the ball
			// from one unit in front of its apex.
			iBallScript.gameObject.rigidbody.velocity = (_JumpeeNPC.transform.up * 4.5f + _JumpeeNPC.transform.right * 0.5f);
			iBallScript.SetVBState(VBState.TOSS);
		}
	}

	void SpikeBall(VBallSet iBallScript)
	{
		// SPIKE state is set before launch, and the velocity is aimed at the centre of the
		// currently selected target.
		iBallScript.SetVBState(VBState.SPIKE);

		SnChannel.Play(_Sounds._Serve, "SFX_Pool", true);

		Vector3 _TargetCenter = GetTargetCenter(_TargetObject.transform);

		iBallScript.gameObject.rigidbody.velocity =
		GameUtilities.PredictVelocity(_TargetCenter, iBallScript.gameObject.transform.position, _SpikeSpeed);

		mSpikeBallScript = null;
	}

	public void SetBall(VBallSet iBallScript, Vector3 iPosition)
	{
		if (iBallScript == null)
		{
			return;
		}

		if (iBallScript.gameObject == null)
		{
			return;
		}

		// pSetDone is set whatever the result, so the guards in ProcessGestureInput stop a second
		// set of the same ball.
		iBallScript.SetVBState(VBState.SET);
		iBallScript.SetVisible(true);
		WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);

		Vector3 velocity =
			GameUtilities.PredictVelocity(iPosition, iBallScript.gameObject.transform.position, _SetSpeed);
		iBallScript.gameObject.rigidbody.velocity = velocity;

		Vector3 bravilixSetPos = mCurSpikePoint;
		bravilixSetPos.y = _BravilixNPC.transform.position.y;

		// A spike starts only on a correct direction, when no spike is already under way and
		// Bravilix is at his default marker.
		if (mSetResult == SetResult.CORRECT_DIR && mBravilixGoneForSpike == false && mBravilixAtDefaultPos)
		{
			mSpikeBallScript = iBallScript;
			mBravilixGoneForSpike = true;

			PlayAnimation(AnimObject.BRAVILIX, "VBallSpike", WrapMode.Once);
			InitBravilixMovement(mCurSpikePoint, _BravilixSpikeSpeed);
			WiiManager.RumbleWiiMote((int)mControllerNum, 0.1f);
			WiiManager.PlayWiiMote(_Sounds._SetGood, (int)mControllerNum);
		}

		iBallScript.pSetDone = true;
	}

	void ServeBall(VBallSet iBallScript, Vector3 iDestPos)
	{
		// Physics is switched back on (gravity, non-kinematic) before the velocity is given, so
		// the ball follows the predicted arc.
		if (!iBallScript)
		{
			UtDebug.LogError("Ball game object is null", 3);
			return;
		}

		iBallScript.SetVBState(VBState.SERVE);
		iBallScript.SetVisible(true);

		iBallScript.gameObject.rigidbody.useGravity = true;
		iBallScript.gameObject.rigidbody.isKinematic = false;

		SnChannel.Play(_Sounds._Serve, "SFX_Pool", true);

		iBallScript.gameObject.rigidbody.velocity
			= GameUtilities.PredictVelocity(iDestPos, iBallScript.gameObject.transform.position, _ServeSpeed);


	}

	public void UpdateJumpeeNPCBallSync(GameObject iBall)
	{
		//cache mJumpeeNPC hands and map it accrodingly
		Vector3 ballPos = (mJumpeeNPCLeftHand.transform.position + mJumpeeNPCRightHand.transform.position) / 2;
		iBall.rigidbody.transform.position = ballPos;
	}
	#endregion

	GameObject GetHandBone(Transform obj, string iBonePath)
	{
		// Null is returned only for a null transform or an empty path.
		if (obj == null || string.IsNullOrEmpty(iBonePath))
		{
			return null;
		}

		GameObject leftHandBone = obj.Find(iBonePath).gameObject;
		return leftHandBone;
	}

	public void UpdateScore()
	{
		// WRONG_TIMING is scored as a failed primary action. Both direction results use the
		// secondary action and count as success only for CORRECT_DIR.
		switch (mSetResult)
		{
			case SetResult.WRONG_TIMING:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._PrimaryAction, false);
				CheckForFeedbackEvent(false);
				break;
			case SetResult.WRONG_DIR:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._SecondaryAction, false);
				CheckForFeedbackEvent(false);
				break;
			case SetResult.CORRECT_DIR:
				mScoringInstance.ScoringUpdate(((VolleyBallScoring)mScoringInstance)._SecondaryAction, true);
				CheckForFeedbackEvent(true);
				break;
		}
	}



	#region Timing
	public void FindRandomTargePos()
	{
		// The integer overload returns 1 to 99, so Floor changes nothing; 49 even values give LEFT
		// and 50 odd values give RIGHT. The default Bravilix marker follows the chosen side.
		if (Mathf.Floor(UnityEngine.Random.Range(1, 100)) % 2 == 0)
		{
			mTargetDirection = GestureDirectionDup.LEFT;
			mDefaultBravilixPos = _BravilixLeft;
		}
		else
		{
			mTargetDirection = GestureDirectionDup.RIGHT;
			mDefaultBravilixPos = _BravilixRight;
		}
	}

	public void HighlightTarget()
	{
		// If the direction is neither LEFT nor RIGHT, the previous _TargetObject stays
		// highlighted.
		if (mTargetDirection == GestureDirectionDup.LEFT)
		{
			_TargetObject = TargetObjectL;
		}
		else if (mTargetDirection == GestureDirectionDup.RIGHT)
		{
			_TargetObject = TargetObjectR;
		}
		mTarget = _TargetObject.transform;

		PlayHold(mTarget, true);
	}
	#endregion

	#endregion
	//---------------------------------------------------------------------------
	public void ResetBravilixPos()
	{
		// Within 0.3 units Bravilix counts as already home and no run starts. Otherwise he runs
		// back at the reposition speed, and StopBravilixMovement marks his arrival.
		float distToDefPos = Vector3.Distance(_BravilixNPC.transform.position, mDefaultBravilixPos.transform.position);

		if (distToDefPos > 0.3f)
		{
			PlayAnimation(AnimObject.BRAVILIX, "VBallRun", WrapMode.Loop);
			InitBravilixMovement(mDefaultBravilixPos.transform.position, _BravilixRepositionSpeed);
		}
		else
			mBravilixAtDefaultPos = true;

		mBravilixStartedToDefaultPos = true;
	}

	public void PlayAnimation(AnimObject iAnimObject, string iAnimName, WrapMode iWrapMode)
	{
		// An empty name is ignored. A request that repeats the current name for that character is
		// also skipped, even with a different wrap mode.
		if (string.IsNullOrEmpty(iAnimName))
		{
			return;
		}

		switch (iAnimObject)
		{
			case AnimObject.PLAYER_AVATAR:
				if (mCurrentAnim != iAnimName)
				{
					mCurrentAnim = iAnimName;
					mMyAvatar.PlayAnim(mCurrentAnim, iWrapMode);
				}
				break;
			case AnimObject.JUMPEE_NPC:
				if (mCurrentJumpeeNPCAnim != iAnimName)
				{
					mCurrentJumpeeNPCAnim = iAnimName;
					mJumpeeNPCAnimScript.PlayAnim(mCurrentJumpeeNPCAnim, iWrapMode);
				}
				break;

			case AnimObject.BRAVILIX:
				if (mCurrentBravilixAnim != iAnimName)
				{
					mCurrentBravilixAnim = iAnimName;
					pBravilixAnimScript.PlayAnim(mCurrentBravilixAnim, iWrapMode);
				}
				break;
		}
	}
}
