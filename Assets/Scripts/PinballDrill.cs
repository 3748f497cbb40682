/*
 * Runs one pinball round: it picks a table layout for the chosen location and difficulty, builds
 * the target clones, drives a plunger launch, ball tilting and flippers, and scores hits by object
 * name. Init must run first, since it caches the layout, playfield objects, camera and key
 * bindings that every later method reads. Keys become ActionEvents through SendInputEvent, and
 * OnInputEvent turns them into torque, flipper or lever calls. mGameState goes from STARTING to
 * BALLINPLAY when the countdown ends and to ENDED when the timer ends. Input and scoring check
 * this state.
 */
using System;
using System.Collections;
using UnityEngine;

public class PinballDrill : GameInstance
{
	private const float ANGLE_TOLERANCE_FOR_INITIAL_POS	=	2.0f;
	
	/// <summary>
	/// Round length passed to StartTimer when the countdown ends.
	/// </summary>
	public int 			_GameTime 						= 	5;
	public float 		_BallTorqueImpulseMagnitude 	= 	60.0f;
	public float 		_FlipperLengthOffset 			= 	0.5f;
	public float 		_FlipperTorqueValue 			= 	40.0f;
	public float 		_MaxForceForPinballStart 		= 	1500.0f;
	public float 		_ForceIncrementPerUnitTime 		= 	2.0f;
	/// <summary>
	/// ProcessTorque adds tilt torque only while the ball's speed is below this value.
	/// </summary>
	public float 		_MaxVelocityAllowedForPinball 	= 	4.0f;

	public float 		_DistanceForTriggeringFlipper	=	7.0f;

	/// <summary>
	/// The plunger is pulled back until it is this far from its start position. It then springs
	/// forward.
	/// </summary>
	public float 		_MaxDistanceForPlunger 			= 	7.0f;
	
	/// <summary>
	/// SetDifficulty copies one of these three into mTiltValue, and each tilt event uses it as the
	/// torque scale.
	/// </summary>
	public float 		_TiltValueForEasy				= 	100.0f;
	public float 		_TiltValueForMedium				= 	400.0f;
	public float 		_TiltValueForHard				= 	600.0f;
	
	/// <summary>
	/// Update does nothing until Init sets this, so no frame runs before the layout objects are
	/// cached.
	/// </summary>
	private bool 		mIsLayoutInstantiated 			= 	false;
	
	[Serializable]
	public class GameSounds
	{
		public AudioClip	_PullBack;
		public AudioClip	_LaunchBall;
		public AudioClip 	_RoundBumper;
		public AudioClip 	_OvalBumper;
		public AudioClip 	_TriangleBumper;
		public AudioClip 	_HitTarget;
		public AudioClip 	_Flipper;
		public AudioClip 	_Light;
		public AudioClip 	_LooseBall;
		public AudioClip 	_Gate;
		public AudioClip 	_Ramp;
		public AudioClip 	_Countdown;
	}
	public GameSounds 	_GameSounds 					= 	null;

	public GameObject 	_HitParticle 					= 	null;
	public GameObject[] _NumberParticles 				= 	null;
	
	/// <summary>
	/// Each name's ToString is matched against GameManager.mLocation to choose a layout.
	/// </summary>
	public enum Locations
	{
		Beach					=	0,
		BugsView				=	1,
		Castle					=	2,
		Dinosaur				=	3,
		Eqypt					=	4,
		Farm					=	5,
		Jungle					=	6,
		LavaVolcano				=	7,
		Moon					=	8,
		Ruins					=	9,
		UnderWater				=	10
	}
	
	[Serializable]
	public class LayoutLocations
	{
		public Locations 		_Location;
		public int				_LayoutIndex;
	}
	public LayoutLocations[] 	_LayoutLocations				=	null;
	
	/// <summary>
	/// Carries one Action from OnProcessDeviceInput, through SendInputEvent, to OnInputEvent.
	/// </summary>
	public class ActionEvent : InputEvent
	{
		private Action mAction;
		
		internal ActionEvent(Action inAction)
		{
			mAction = inAction;
		}
		
		public Action pAction
		{
			get
			{
				return mAction;
			}
		}
	}
	
	private		GameObject		mGameLayout						= 	null;

	private 	GameObject 		mFlipperLeft 					= 	null;
	private 	GameObject 		mFlipperRight 					= 	null;
	private 	GameObject 		mPlayingField 					= 	null; 
	private 	GameObject 		mPinball 						= 	null;
	private 	GameObject		mSpringPlunger 					= 	null;
	private 	GameObject 		mOneWayBox 						= 	null;
	private 	GameObject 		mTargetObject 					= 	null;
	private 	GameObject		mStartMarker 					= 	null;
	private 	GameObject		mVerticalTargetObject 			= 	null;
	/// <summary>
	/// Given the pinball in Init, then reset on start and restart.
	/// </summary>
	private 	PinballCamera 	mCamera 						= 	null;
	
	/// <summary>
	/// The flippers' positions and forward vectors are captured once in InstantiateAll. The
	/// distance tests in UpdateFlipperMovementLeft and UpdateFlipperMovementRight measure against
	/// these.
	/// </summary>
	private 	Vector3			mFlipperLeftOrgPos 				= 	Vector3.zero;
	private 	Vector3 		mFlipperRightOrgPos 			= 	Vector3.zero;
	private 	Vector3			mFlipperLeftForward 			= 	Vector3.zero;
	private 	Vector3			mFlipperRightForward 			= 	Vector3.zero;
	
	private 	float 			mCurrentForceValue 				= 	0;
	
	private 	Vector3 		mFlipperLeftInitialRotation 	= 	Vector3.zero;
	private 	Vector3 		mFlipperRightInitialRotation 	= 	Vector3.zero;
		
	private	 	bool			mIsLeverPull					=	false;

	[NonSerialized]
	public 		GameState		mGameState						= 	GameState.STARTING;

	/// <summary>
	/// When true, TriggerPlunger animates the plunger. mIsBackwardMove picks the pull-back phase or
	/// the spring-forward phase.
	/// </summary>
	private 	bool 			mPlayPlungerAnim				= 	false;
	private 	bool			mIsBackwardMove					= 	false;
	/// <summary>
	/// The last tilt action taken. ProcessTorque counts calories only when a new action differs
	/// from this one, and restart clears it.
	/// </summary>
	private 	Action			mAction							=	Action.NONE;
	
	private 	float 			mTiltValue 						= 	0f;
	
	/// <summary>
	/// Key names bound in Init according to the controller number, and read with Input.GetKey
	/// calls.
	/// </summary>
	private 	string 			mInputUpButton					=	null;
	private 	string 			mInputDownButton				=	null;
	private 	string 			mInputLeftButton				=	null;
	private 	string 			mInputRightButton				=	null;
	private 	string 			mFireButton						=	null;
	
	private 	Vector3 		mOriginalLeverValue;
	
	private 	PBBallBehaviourScript mPBBallBehaviourScript 	= 	null;
	
	private 	Vector3 		mPlungerStartPos				=	Vector3.zero;
	private 	Vector3 		mMarkerStartPos					=	Vector3.zero;
	
	/// <summary>
	/// Makes the flipper sound play once per press. MoveFlippers(false) clears it, and so does
	/// resetting the ball.
	/// </summary>
	private 	bool 			mFlipperSoundPlayed				= 	false;

	public enum Action
	{
		/// <summary>
		/// The values must stay contiguous from 0 to END. pEventNames casts each int below END back
		/// to a name.
		/// </summary>
		NONE				= 	0,
		TILTLEFT			= 	1,
		TILTRIGHT			=	2,
		TILTBOTTOM			=	3,
		TILTUP				=	4,
		LEVER_PULLED,
		LEVER_RELEASED,
		MOVEFLIPPERSUP,
		MOVEFLIPPERSDOWN,
		RESTART,
		END
	}
		
	// Need to override this function to return supported events.
	public override string[] pEventNames
	{
		get
		{
			// END is 10 here, so the array holds the ten names NONE through RESTART, and END
			// itself is left out.
			int numEvents 			= 	(int)Action.END;
			string[] actionNames 	=	new string[numEvents];
			for (int i = 0; i < numEvents; i++)
			{
				actionNames[i] = ((Action) i).ToString();
			}
			
			return actionNames;
		}
	}
	
	public GameObject pGameLayout
	{
		get
		{
			return mGameLayout;
		}
	}

	public bool pIsTriggerExit
	{
		get 
		{
			// True once the one-way box's collider is no longer a trigger. Resetting the ball sets
			// it back to a trigger, which sends input back to the plunger branch.
			return (mOneWayBox.collider.isTrigger) ? false : true;
		}
	}
	
	public bool pPlungerReleased
	{
		get
		{
			// With no ball script, or with the ball still at its start position, the plunger
			// counts as not released.
			if(mPBBallBehaviourScript != null)
			{
				if(mPBBallBehaviourScript.pIsPinBallAtStartPosition)
					return false;
				else
					return true;
			}
			else
				return false;
		}
	}
	
	public enum GameState
	{
		STARTING,
		BALLINPLAY,
		ENDED
	}
	
	void Awake()
	{
		mHasTarget	=	true;
		mInputStylesSupported = (int)InputStyle.REMOTE | (int)InputStyle.REMOTE_WITH_BALANCE_BOARD;
	}
	
	public void DeactivateLayouts(int index)
	{
		int i;
		// Layouts are assumed to be children named PfGamelayout01 to PfGamelayout03. Every layout
		// except the kept index is switched off.
		for(i=1;i<4;i++)
		{
			if(i!=index)
				transform.Find("PfGamelayout0"+i).gameObject.SetActiveRecursively(false);
		}
		
		Transform gameLayout	= mGameLayout.transform;
		
		// Only one bumper group stays active. HARD, and any value other than EASY or MEDIUM, keep
		// the Hard group.
		if(GameManager.mDifficulty == GameManager.Difficulty.EASY)
		{
			gameLayout.FindChild("Bumpers/Hard").gameObject.SetActiveRecursively(false);
			gameLayout.FindChild("Bumpers/Medium").gameObject.SetActiveRecursively(false);
		}
		else if(GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
		{
			gameLayout.FindChild("Bumpers/Easy").gameObject.SetActiveRecursively(false);
			gameLayout.FindChild("Bumpers/Hard").gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameLayout.FindChild("Bumpers/Easy").gameObject.SetActiveRecursively(false);
			gameLayout.FindChild("Bumpers/Medium").gameObject.SetActiveRecursively(false);
		}
	}
	
	private void PlaySound(AudioClip sound, string pool)
	{
		if(sound != null)
		{
			SnChannel.Play(sound, pool, true);
		}
	}

	public void InstantiateAll()
	{
		// Reads mGameLayout, so InstantiateGameLayoutAsPerLocation must already have chosen it.
		GameObject gameFlippers	=	mGameLayout.transform.Find("Flippers").gameObject;
			
		mFlipperLeft 			= 	gameFlippers.transform.Find("PfFlipperLeft").gameObject;
		mFlipperRight 			= 	gameFlippers.transform.Find("PfFlipperRight").gameObject;
		mFlipperLeftOrgPos 		= 	mFlipperLeft.transform.position;
		mFlipperRightOrgPos		= 	mFlipperRight.transform.position;
		mFlipperLeftForward 	= 	mFlipperLeft.transform.forward;
		mFlipperRightForward	= 	mFlipperRight.transform.forward;
		
		mPlayingField 			= 	mGameLayout.transform.Find("PfPinballDraw01/PlayingField").gameObject;
		// The pinball is a direct child of this object and not of the layout. Its collider is
		// therefore outside the pair loop below.
		mPinball 				= 	gameObject.transform.Find("Pinball").gameObject;
		mSpringPlunger 			= 	mGameLayout.transform.Find("PrSpringPlunger").gameObject;
		mTargetObject 			= 	mGameLayout.transform.Find("TargetObjects").gameObject;
		mVerticalTargetObject 	= 	mGameLayout.transform.Find("Vertical_TargetGroup_Left").gameObject;
		mStartMarker 			= 	mGameLayout.transform.Find("StartMarker").gameObject;
		
		GameObject gameTrigger 	= 	mGameLayout.transform.Find("Triggers").gameObject;
		mOneWayBox 				= 	gameTrigger.transform.Find("OneWayBox").gameObject;
	
		// Start positions are stored so OnRestartGame and TriggerPlunger can return the plunger
		// and marker to them.
		mPlungerStartPos		=	mSpringPlunger.transform.position;
		mMarkerStartPos			=	mStartMarker.transform.position;

		InstantiateLocationTargets();
		
		Component[] 	collidersComponentList	=	mGameLayout.GetComponentsInChildren(typeof(Collider));
		
		// Makes every pair of layout colliders ignore each other, so only the ball collides with
		// the table parts. n colliders need n(n-1)/2 calls, for example 4 colliders need 6.
		for(int i=0; i < collidersComponentList.Length-1; i++)
		{
			for (int j = i+1; j < collidersComponentList.Length; j++)
			{
				Physics.IgnoreCollision((Collider)collidersComponentList[i],(Collider)collidersComponentList[j]);
			}
		}
	}

	void ReflectObject(GameObject tempGameObject)
	{
		// Builds a mirrored twin of a target. The copy is turned 180 degrees about z and moved 0.3
		// down its own y axis. It is named with a "Clone" suffix so that TargetCollided can find
		// it and UpdateScore can skip it.
		GameObject	underwaterTarget	=	(GameObject) UnityEngine.Object.Instantiate(tempGameObject, tempGameObject.transform.position, tempGameObject.transform.rotation);
		
		underwaterTarget.transform.Rotate(0, 0,180);
		underwaterTarget.transform.Translate(0,-0.3f,0);
		underwaterTarget.name			=	tempGameObject.name + "Clone";
		underwaterTarget.transform.parent	=	mVerticalTargetObject.transform;
	}
	
	void InstantiateLocationTargets()
	{
		GameObject 	target	=	null;
		
		// With a location set, the generic PfTarget is hidden and the location-specific template
		// is used instead.
		if(GameManager.mLocation != null)
		{
			target	=	gameObject.transform.FindChild("PfTarget").gameObject;
			target.SetActiveRecursively(false);
			target	=	gameObject.transform.FindChild("PfTarget" + GameManager.mLocation).gameObject;
		}
		else
		{
			target	=	gameObject.transform.FindChild("PfTarget").gameObject;
		}
			
		Transform	target_Transform	=	target.transform;
		// The template is shrunk and given a hit script and a 5x5x3 trigger box. Each copy made
		// below inherits these.
		target_Transform.localScale		=	new Vector3(0.2f,0.2f,0.2f);
		target.AddComponent(typeof(PBTargetHitScript));
			
		BoxCollider boxCollider			= 	(target.gameObject.AddComponent(typeof(BoxCollider))) as BoxCollider;
		boxCollider.size				=	new Vector3(5f,5f,3f);
		boxCollider.center				=	new Vector3(0f,1,0f);
		boxCollider.isTrigger			=	true;
			
		// The list is taken before any copies are parented under the group, so the loop visits
		// only the original markers. The group's own transform is in the list and is skipped.
		Component[] 	targetChildList	=	mVerticalTargetObject.GetComponentsInChildren(typeof(Transform));
		
		for(int i=0;i<targetChildList.Length;i++)
		{
			Transform	tempTransform	=	(Transform)targetChildList[i];
			if(tempTransform == mVerticalTargetObject.transform)
				continue;
			// Each marker moves 0.3 down before the copy is placed on it. The copy is named
			// "PfTarget" plus the marker's list index, for example PfTarget2, and its mirror
			// becomes PfTarget2Clone.
			tempTransform.Translate(new Vector3(0,-0.3f,0));
			
			GameObject	tempGameObject	=	(GameObject) UnityEngine.Object.Instantiate(target, tempTransform.position, ((Transform)targetChildList[i]).rotation);
			tempGameObject.name			=	"PfTarget" + i;	
				
			ReflectObject(tempGameObject);
			
			tempGameObject.transform.parent	=	mVerticalTargetObject.transform;
		}
		 
		// The template is switched off, which leaves only the placed copies in play.
		target.SetActiveRecursively(false);	
	}

	public void InstantiateGameLayoutAsPerLocation()
	{
		// Falls back to layout 1 when there is no location, no table, or no matching entry. The
		// first matching entry wins. For example, Moon mapped to 3 selects PfGamelayout03.
		int     selectedLayoutIndex=	1;
		if(GameManager.mLocation != null)
		{
			string 	location		=	GameManager.mLocation;
			if(_LayoutLocations != null)
			{
				foreach(LayoutLocations layout in _LayoutLocations)
				{
					if(layout._Location.ToString().Equals(location))
					{
						mGameLayout			=	gameObject.transform.FindChild("PfGamelayout0" + layout._LayoutIndex).gameObject;
						selectedLayoutIndex	=	layout._LayoutIndex;
						break;
					}
				}
			}
		}
		
		if(mGameLayout == null)
		{
			mGameLayout = 	 gameObject.transform.FindChild("PfGamelayout01").gameObject;
			selectedLayoutIndex	=	1;
		}
		
		// The chosen layout is activated first, and the others are then switched off, so the kept
		// one stays on.
		mGameLayout.SetActiveRecursively(true);
		DeactivateLayouts(selectedLayoutIndex);
		mGameLayout.transform.localPosition 	= 	new Vector3(0,0,0);
		mGameLayout.transform.localScale		=	new Vector3(1f,1f,1f);
	}
	
	public 	override void PreInit()
	{
		// All score-number particles start with emission off. ShowNumberParticle turns them on as
		// points are scored.
		for(int i=0; i<_NumberParticles.Length; i++)
		{
			GameUtilities.SetParticleEmit(_NumberParticles[i],false);
		}
		
		GameManager.mDrillId 	=	DrillID.BalPinball;
		Transform obj			=	null;
		if(mHasTarget)
		{
			obj = gameObject.transform.FindChild("PfTarget" + GameManager.mLocation);
			if(obj	!= null)
				obj.gameObject.SetActiveRecursively(false);
		}

		if(mHasBlocker)
		{
			obj = gameObject.transform.FindChild("PfBlocker" + GameManager.mLocation);
			if(obj	!= null)
				obj.gameObject.SetActiveRecursively(false);
		}
	}

	public override void Init()
	{
		// The order matters: the layout must exist before InstantiateAll caches its children, and
		// the tilt strength must be set before any input arrives.
		InstantiateGameLayoutAsPerLocation();	
		InstantiateAll();
		SetDifficulty();
		if(PlayerManager.pInstance != null)
		{
			PlayerData player = (PlayerData)PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			SetPlayerName(player.GetPlayerName());
		}
		
		mIsLayoutInstantiated 		= 	true;
		
		StartCountdown();
		
		mOriginalLeverValue 		=  	mSpringPlunger.transform.position;
		
		GameObject 	cameraGameObject = transform.Find("Camera").gameObject;
		mCamera						=	cameraGameObject.GetComponent(typeof(PinballCamera)) as PinballCamera;
		mCamera.pSetPinball			=	mPinball;
		mCamera.ResetCamera();
		
		mPBBallBehaviourScript = mPinball.GetComponent(typeof(PBBallBehaviourScript)) as PBBallBehaviourScript;	
		
		mScoringInstance.ResetScore();
		UtDebug.Assert(mScoringInstance != null," Game score instance not found!!");
		
		// Controller one uses the arrow keys and f. Every other controller uses WASD and e.
		if(mControllerNum == (int)ControllerNumber.ONE)
		{
			mFireButton			=	"f";
			
			mInputUpButton		=	"up";
			mInputDownButton	=	"down";
			mInputLeftButton	=	"left";
			mInputRightButton	=	"right";
		}
		else
		{
			mFireButton			=	"e";
			
			mInputUpButton		=	"w";
			mInputDownButton	=	"s";
			mInputLeftButton	=	"a";
			mInputRightButton	=	"d";
		}
	}
	
	void SetDifficulty()
	{
		switch(GameManager.mDifficulty)
		{
			case GameManager.Difficulty.EASY:
			mTiltValue					=	_TiltValueForEasy;
			break;
			
			case GameManager.Difficulty.MEDIUM:
			mTiltValue					=	_TiltValueForMedium;
			break;
			
			case GameManager.Difficulty.HARD:
			mTiltValue					=	_TiltValueForHard;
			break;
			
			default:
			mTiltValue					=	_TiltValueForMedium;
			break;
		}
	}
	
	public override void OnCountdownEnded()
	{
		// Releasing the ball also makes its rigidbody dynamic and caps its spin at 20 rad/s.
		mPBBallBehaviourScript.pIsPinBallAtStartPosition	=	true;
		mGameState				=	GameState.BALLINPLAY;
		mPinball.rigidbody.isKinematic	=	false;
		mPinball.rigidbody.maxAngularVelocity = 20.0f;
		StartTimer(_GameTime);
	}

	public override void OnTimerEnded()
	{
		// The ball is parked at the start marker before results are shown, so it stops moving once
		// play ends.
		ResetPinBallPosition();
		mGameState				=	GameState.ENDED;
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, 30);
	}
	
	void ResetOneWayTrigger()
	{
		if(mOneWayBox 	!=	null)
		{
			mOneWayBox.collider.isTrigger 	= 	true;
		}
	}
	
	void ResetPinBallPosition()
	{
		if(mStartMarker == null)
			return;
		
		mFlipperSoundPlayed				=	false;
		
		PlaySound(_GameSounds._LooseBall, "SFX_Pool");
		
		Transform startMarkerTransform	=	mStartMarker.transform;
		// Only the linear velocity is cleared. Setting the one-way box back to a trigger sends
		// input back to the plunger branch.
		mPinball.rigidbody.velocity		=	Vector3.zero;
		mPinball.transform.position		=	startMarkerTransform.position;
		mPinball.transform.rotation		=	startMarkerTransform.rotation;
		
		mOneWayBox.collider.isTrigger 	= 	true;
	}

	public override void OnRestartGame()
	{
		// The marker and plunger return to the positions captured in InstantiateAll. The action,
		// force and state are cleared before the countdown starts again.
		mStartMarker.transform.position	=	mMarkerStartPos;
		mSpringPlunger.transform.position	=	mPlungerStartPos;
		
		mFlipperSoundPlayed				=	false;
		
		mAction							=	Action.NONE;
		
		mCurrentForceValue				=	0;
		mGameState						=	GameState.STARTING;
		mScoringInstance.ResetScore();
		mGameCalories.ResetCalories();
		ResetPinBallPosition();
		mCamera.ResetCamera();
		StartCountdown();
		mTargetObject.SetActiveRecursively(true);
		mOneWayBox.collider.isTrigger 	= 	true;
	}

	public override void OnInputEvent(InputEvent inEvent)
	{
		ActionEvent action	=	inEvent as ActionEvent;	
			
		// A tilt's sign picks the direction. Left and right feed ProcessTorque's first argument,
		// and up and bottom feed its second.
		switch(action.pAction)
		{
			case Action.MOVEFLIPPERSUP:
			MoveFlippers(true);
			break;
			
			case Action.MOVEFLIPPERSDOWN:
			MoveFlippers(false);
			break;
			
			case Action.TILTLEFT:
			ProcessTorque(-mTiltValue,0,Action.TILTLEFT);
			break;

			case Action.TILTRIGHT:
			ProcessTorque(mTiltValue, 0, Action.TILTRIGHT);
			break;
			
			case Action.TILTBOTTOM:
			ProcessTorque(0,-mTiltValue, Action.TILTBOTTOM);
			break;
			
			case Action.TILTUP:
			  ProcessTorque(0, mTiltValue, Action.TILTUP);
			break;
			
			case Action.RESTART:
			RestartGame();
			break;
			
			case Action.LEVER_PULLED:
			case Action.LEVER_RELEASED:
			HandleLeverEvent(inEvent);
			break;
		}
	}

	public override void OnProcessDeviceInput()
	{
		if(mGameState	==	GameState.BALLINPLAY)
		{
			// Tilts and flippers work only after launch. Before that, only the fire key acts, and
			// it drives the plunger.
			if(pPlungerReleased && pIsTriggerExit)
			{
				// Down, left and right fire when the key is released, while up fires when it is
				// pressed. Each produces one event per keystroke.
				if(Input.GetKeyUp(mInputDownButton))
					SendInputEvent(new ActionEvent(Action.TILTBOTTOM));
				
				if(Input.GetKeyDown(mInputUpButton))
					SendInputEvent(new ActionEvent(Action.TILTUP));
				
				if(Input.GetKeyUp(mInputLeftButton))
					SendInputEvent(new ActionEvent(Action.TILTLEFT));
				
				if(Input.GetKeyUp(mInputRightButton))
					SendInputEvent(new ActionEvent(Action.TILTRIGHT));
				
				// Holding Z applies flipper torque every frame. Releasing it only clears the sound
				// flag.
				if (Input.GetKey(KeyCode.Z))	
				{
					MoveFlippers(true);
				}
				else
					if (Input.GetKeyUp(KeyCode.Z))
				{
					MoveFlippers(false);
				}		
			}
			else
			{
				// This sends LEVER_PULLED every frame the key is held. HandleLeverEvent ignores
				// the repeats while the animation runs.
				if(Input.GetKey(mFireButton) && !pPlungerReleased)
				{ 
					SendInputEvent(new ActionEvent(Action.LEVER_PULLED));
				}
			}
			
		}
		
		if(mGameState == GameState.ENDED)
		{
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				SendInputEvent(new ActionEvent(Action.RESTART));
			}
			else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
			{
				RsResourceManager.LoadLevel("GameMenu");
			}
		}
	}
	
	public void Update()
	{
		if(mIsLayoutInstantiated)
			TriggerPlunger();
	}
	
	void TriggerPlunger()
	{
		if(mPlayPlungerAnim)
		{
			// The distance is taken before this frame's move, so the stop checks use the position
			// from the start of the frame.
			float distance		=	Vector3.Distance(mSpringPlunger.transform.position,mPlungerStartPos);
						
			if(mIsBackwardMove)
			{
				if(distance			<	_MaxDistanceForPlunger)
				{
					// With the default limit of 7, pulling back at 3.25 units per second takes
					// about 2.15 seconds.
					mSpringPlunger.transform.Translate(new Vector3(0,0,3.25f) * Time.deltaTime);
				}
				else
				{
					mIsBackwardMove	=	false;
					mGameCalories.UpdateCalorieCounter((int)Action.LEVER_RELEASED);
					PlaySound(_GameSounds._LaunchBall, "SFX_Pool");
				}
			}
			else
			{
				// Springing forward at 4.25 units per second from about 7 to 0.5 units takes
				// roughly 1.5 seconds. The plunger then snaps to its start and the ball is
				// launched.
				mSpringPlunger.transform.Translate(new Vector3(0,0,-4.25f) * Time.deltaTime);
				if(distance		<	0.5f)
				{
					mSpringPlunger.transform.position				=	mPlungerStartPos;
					mPBBallBehaviourScript.pIsPinBallAtStartPosition	=	false;
					mPlayPlungerAnim								=	false;
					// The launch pushes along the playfield's negative forward axis. Acceleration
					// mode makes the push independent of the ball's mass.
					mPinball.rigidbody.AddForce(-_MaxForceForPinballStart * mPlayingField.transform.forward,ForceMode.Acceleration);
				}
			}
		}	
	}
	
	void ProcessTorque(float verticalVal, float horizontalVal, Action action)
	{
		Vector3		torqueImpulseVector	=	Vector3.zero;
		
		torqueImpulseVector				=	Vector3.zero;
		// The torque is vertical times forward minus horizontal times right. For example,
		// TILTRIGHT on EASY with magnitude 60 gives 6000 along forward, and 600000 in the editor.
		torqueImpulseVector				-=	horizontalVal * mPlayingField.transform.right;
		torqueImpulseVector				+=	verticalVal * mPlayingField.transform.forward;

		if(mPinball.rigidbody.velocity.magnitude < _MaxVelocityAllowedForPinball)
		{
			if(Application.isEditor)
			{
				mPinball.rigidbody.AddTorque(_BallTorqueImpulseMagnitude * torqueImpulseVector*100,ForceMode.Force);
			}
			else
			{
				mPinball.rigidbody.AddTorque(_BallTorqueImpulseMagnitude * torqueImpulseVector,ForceMode.Force);
			}
		}
		// Repeating the same tilt counts calories only once, until a different action is recorded.
		if(mAction !=  action)
        {
         mGameCalories.UpdateCalorieCounter((int)action);
        }
        mAction		=	action; 
	}
	
	void HandleLeverEvent(InputEvent inEvent)
	{
		ActionEvent action	=	inEvent as ActionEvent;
		
		if(action.pAction == Action.LEVER_PULLED)
		{
			// A pull starts only when no animation is running and the ball is still waiting at the
			// start position. It starts the looping pull-back sound and the backward phase.
			if(!mPlayPlungerAnim && !pPlungerReleased)
			{
				mGameCalories.UpdateCalorieCounter((int)action.pAction);

				SnIChannel channel   =  	SnChannel.Play(_GameSounds._PullBack, "SFX_Pool", true);
				channel.pLoop	  = true;
				mPlayPlungerAnim =	true;
				mIsBackwardMove	 =	true;
			}
		}
	}
	
	void DoFlipperHit(bool isLeft)
	{
		GameObject 	ball			=	mPinball.gameObject;
		Vector3 	vVelocity1		=	Vector3.zero;
		Vector3 	vVelocity2		=	Vector3.zero;
		Vector3 	normalForVel	=	Vector3.zero;
		Vector3 	ballVel			=	ball.rigidbody.velocity;
		Vector3 	ballPos			=	ball.transform.position;
		Vector3 	flipperPos		= 	isLeft ? mFlipperLeft.transform.position : mFlipperRight.transform.position;
		
		// The normal points from the ball toward the flipper and is scaled by 1.5. It is passed
		// with masses 3 and 1 to compute the ball's velocity after the collision.
		normalForVel				=	-(Vector3.Normalize(ballPos - flipperPos)) * 1.5f;
		
		GameUtilities.CollisionVelocities(flipperPos,ballPos,normalForVel, ballVel, 3f, 1f, out vVelocity1, out vVelocity2);
		
		// The world z part of the result is made non-positive, and the speed is then boosted by
		// 1.5.
		if (vVelocity2.z > 0)
			vVelocity2.z = -vVelocity2.z;
		ball.rigidbody.velocity = vVelocity2 * 1.5f;
	}
	
	void MoveFlippers(bool isUp)
	{
		if(isUp == false)
		{
			mFlipperSoundPlayed		=		false;
			return;
		}
		
		if(isUp == true && mFlipperSoundPlayed == false)
		{
			PlaySound(_GameSounds._Flipper, "SFX_Pool");
			mFlipperSoundPlayed		=		true;
		}
		
		// The torques have opposite signs about each flipper's local y axis, so the two swing in
		// mirror. The default strength is 4 × 40 = 160.
		mFlipperRight.rigidbody.AddRelativeTorque(new Vector3(0, _FlipperTorqueValue * 4, 0),ForceMode.Force);
		
		mFlipperLeft.rigidbody.AddRelativeTorque(new Vector3(0, -_FlipperTorqueValue * 4, 0),ForceMode.Force);
	}
	
	void UpdateFlipperMovementRight()
	{
		// A positive dot means the ball lies behind the flipper's original position, measured
		// along its original forward direction.
		float	distance		=	Vector3.Dot(mFlipperRightOrgPos - mPinball.transform.position,mFlipperRightForward);
		if(distance	>	 0		)
		{
			DoFlipperHit(false);
		}
	}
	
	void UpdateFlipperMovementLeft()
	{
		float	distance		=	Vector3.Dot(mFlipperLeftOrgPos - mPinball.transform.position,mFlipperLeftForward);
		if(distance > 0			)
		{
			DoFlipperHit(true);
		}
	}
	
	IEnumerator ShowParticle()
	{
		if(_HitParticle	!= null)
		{
			// The single hit particle moves to the ball and emits for 0.3 seconds.
			_HitParticle.transform.position = mPinball.transform.position;
			GameUtilities.SetParticleEmit(_HitParticle,true);
			yield return new WaitForSeconds(0.3f);
			GameUtilities.SetParticleEmit(_HitParticle,false);
		}
	}
	
	IEnumerator ShowNumberParticle(int score, GameObject obj )
	{
		// The score value chooses the particle: a score of 3 uses element 2. Scores larger than
		// the array are shown with no particle.
		if(score <= _NumberParticles.Length && _NumberParticles[score-1] != null)
		{
			if(_NumberParticles[score-1].active == false)
			{
				_NumberParticles[score-1].SetActiveRecursively(true);
			}
			
			_NumberParticles[score-1].transform.position = obj.transform.position;
			GameUtilities.SetParticleEmit(_NumberParticles[score-1],true,true);
			yield return new WaitForSeconds(1.2f);
			GameUtilities.SetParticleEmit(_NumberParticles[score-1],false,true);
		}
	}
	
	void UpdateScore(GameObject obj)
	{
		// Hits score only while the ball is in play, so hits during the countdown or after the end
		// add nothing.
		if(mGameState  !=  GameState.BALLINPLAY)
		{
			return;
		}
		
		if(obj.name	==	"Spinner")
		{
			PlaySound(_GameSounds._Gate, "SFX_Pool");
			StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._SpinnerHit._ScoreValue , obj));
			mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._SpinnerHit, true);
		}
		else if(obj.name	==	"BigBumper")
		{
			StartCoroutine(ShowParticle());
			PlaySound(_GameSounds._RoundBumper, "SFX_Pool");
			StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._OvalBumperHit._ScoreValue , obj));
			mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._OvalBumperHit , true);
		}
		else if(obj.name	==	"DoubleStickBumper")
		{
			PlaySound(_GameSounds._OvalBumper, "SFX_Pool");
			StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._DoubleStickBumperHit._ScoreValue , obj));
			mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._DoubleStickBumperHit , true);
		}
		else if(obj.name	==	"TriangleBumperLeft" || obj.name == "BumperLeftTrigger")
		{
			PlaySound(_GameSounds._TriangleBumper, "SFX_Pool");
			StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._TriangleBumperHit._ScoreValue , obj));
			mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._TriangleBumperHit , true);
		}
		else if(obj.name	==	"TriangleBumperRight" || obj.name == "BumperRight")
		{
			PlaySound(_GameSounds._TriangleBumper, "SFX_Pool");
			StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._TriangleBumperHit._ScoreValue , obj));
			mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._TriangleBumperHit , true);
		}
		else if(obj.name	==	"Target" || obj.name.Contains("PfTarget"))
			{
				// Mirrored clones never score. Only the original target counts.
				if(!obj.name.Contains("Clone"))
				{
					PlaySound(_GameSounds._HitTarget, "SFX_Pool");
					StartCoroutine(ShowNumberParticle((mScoringInstance as PinballScoring)._TargetHit._ScoreValue , obj));
					mScoringInstance.ScoringUpdate((mScoringInstance as PinballScoring)._TargetHit , true);
				}
			}
	}

	void TargetCollided(Transform target)
	{
		if(target != null)
		{

			if(target.name.Contains("PfTarget"))
			{
				PBTargetHitScript script		=	(target.gameObject.GetComponent(typeof(PBTargetHitScript)) as PBTargetHitScript);
				// A target scores only when its animation is idle, so one hit scores once per
				// animation. Its mirrored clone, found by name, plays the same animation.
				if(script.pIsAnimPlaying==false)
				{
					UpdateScore(target.gameObject);
					script.PlayTargetAnimation(false);
						
					Transform	cloneTarget		=	mVerticalTargetObject.transform.Find("" + target.name + "Clone");
					
					if(cloneTarget != null)
					{
						script						=	cloneTarget.gameObject.GetComponent(typeof(PBTargetHitScript)) as PBTargetHitScript;
						script.PlayTargetAnimation(false);	
					}
				}
			}
			else
			{
				// Any other object that reaches here is switched off.
				target.gameObject.active	=	false;
			}
		}
	}
}
