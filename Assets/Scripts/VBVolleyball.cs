/*
 * Base game instance for the volleyball drills. It sets up the right and left targets, the
 * player's avatar and the ball scripts, then runs a per-frame loop that releases queued balls on a
 * countdown and pauses while the high-score UI is open. PreInit places a location-specific target
 * preview and clones it to the left marker; Init destroys that clone, builds the real targets with
 * the left one cloned from the right, collects the VBall scripts, enters PRE_GAME, and calls the
 * virtual hooks ResetGame, RegisterAvAnimEvents and InitStateTimers around StartCountdown. Balls
 * returned through AddToAvailableBalls are released again by HandleFrequencyTimer. Feedback
 * coroutines count consecutive correct events and show feedback after every _MaxFeedbackEventCount
 * of them.
 */
using UnityEngine;
using System.Collections;
using System;

public class VBVolleyball : GameInstance
{
	/// <summary>
	/// Child transform paths inside the avatar and Bravilix rigs, resolved with FindChild the way
	/// GetChildGOPos does, so they must match the rig hierarchy exactly or the lookup returns null.
	/// </summary>
	public const string PLAYER_HANDBONE_L = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J/L_Ind01_J";
	public const string PLAYER_HANDBONE_R = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J/R_Ind01_J";
	public const string BRAVILIX_HEAD = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_J";
	public const string AVATAR_HEAD = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head";
	public const string BRAVILIX_PALM_L = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J/L_Mid01_J";
	
	/// <summary>
	/// Passed to ShowResults as the drill time when the results are shown.
	/// </summary>
	public int _GameTime;

	public GameObject _Jumpee;
	public GameObject _BravilixNPC;

	public GameObject _TargetObject;
	public GameObject[] _Ball;
	public Transform _TargetLeft;
	public Transform _TargetRight;
	public GameObject _BallCollisionParticle;
	public GameObject _WrongTargetCollisoinParticle;
	/// <summary>
	/// Per-difficulty delays, in seconds, that ResetFrequencyTimer(Difficulty) copies into
	/// mFrequencyTimer.
	/// </summary>
	public NextBallTime _NextBallTime;
	public GameObject _TargetShadow;
	
	/// <summary>
	/// Length of the correct-event streak that triggers feedback; it is used as a modulus in
	/// FeedbackEventUpdate, so it must be positive.
	/// </summary>
	public int _MaxFeedbackEventCount = 3;
	
	/// <summary>
	/// Serializable so the three delays can be edited on the component in the inspector.
	/// </summary>
	[Serializable]
	public class NextBallTime
	{
		public float _Easy = 5.0f;
		public float _Medium = 3.0f;
		public float _Hard = 2.0f;
	}
	
	public uint pControllerNum {
		get { return mControllerNum; }
	}
	
	/// <summary>
	/// False when no PlayerManager exists; otherwise reads the profile of the player whose index is
	/// this instance's controller number.
	/// </summary>
	public bool pIsLeftHanded {
		get { return PlayerManager.pInstance && 	
			PlayerManager.pInstance.pPlayers[(int)mControllerNum].pProfileData.pLeftHanded; }
	}
	
	/// <summary>
	/// VBall components taken from _Ball in Init, in array order, skipping null entries.
	/// </summary>
	private ArrayList mBallScripts;
	protected GestureDirectionDup mTargetDirection;
	
	protected AvAvatar mMyAvatar;
	protected Transform mAvatarStartMarker;
	
	private GameState mGameState;
	
	private bool mUseLocTarget;
	
	protected bool mResultShowed;
	
	protected GameObject TargetObjectR;
	protected GameObject TargetObjectL;

	public ArrayList pBallScripts {
		get { return mBallScripts; }
		set { mBallScripts = value; }
	}
	
	/// <summary>
	/// Balls waiting to be released. AddToAvailableBalls inserts at the front and
	/// HandleFrequencyTimer takes from index 0, so the most recently returned ball goes out first.
	/// </summary>
	protected ArrayList mAvailableBalls;
	protected bool mCanMultipleBalls = true;
	
	/// <summary>
	/// Seconds left until the next queued ball is released; it starts at 10 and is set again by
	/// either ResetFrequencyTimer overload.
	/// </summary>
	private float mFrequencyTimer = 10.0f;

	public override string[] pEventNames
	{
		get { 
			// The names come from casting 0 to 3 to GestureDirectionDup, so they follow the enum's
			// first four values; an integer with no named member would format as its number.
			int eventCount = 4;
			string[] names = new string[eventCount];
			for (int i = 0; i < eventCount; i++)
			{
				names[i] = ((GestureDirectionDup)i).ToString ();
			}
			return names; 
		}
	}
	
	public AvAvatar pMyAvatar {
		get { return mMyAvatar; }
	}
	
	public GameState pGameState {
		get { return mGameState; }
	}
	
	/// <summary>
	/// Carries one gesture direction from the controller manager to the game instance through
	/// SendInputEvent.
	/// </summary>
	public class VBEventDup : InputEvent
	{
		private GestureDirectionDup mGestureDirection = GestureDirectionDup.LEFT;
		internal VBEventDup (GestureDirectionDup inDirection)
		{
			mGestureDirection = inDirection;
		}

		public GestureDirectionDup pGestureDirection {
			get { return mGestureDirection; }
		}
	}
	
	protected void DisableAllBalls()
	{
		foreach(GameObject ball in _Ball)
		{
			EnableBall(ball, false);
		}
	}
	
	/// <summary>
	/// A null entry is ignored. When enabling, the ball is activated and then hidden, so whatever
	/// shows it must call MakeBallVisible afterwards.
	/// </summary>
	protected void EnableBall(GameObject iBall, bool iEnable)
	{
		if(!iBall) return;
		iBall.SetActiveRecursively (iEnable);
		
		// make ball invisible by default 
		// since in some animations where skin mesh is matched to duck, 
		// ball appears in the begining of the animation		
		if(iEnable)
			MakeBallVisible(iBall , false);
	}
	
	protected void MakeAllBallsVisible(bool iVisibility)
	{
		foreach(GameObject ball in _Ball)
		{
			MakeBallVisible (ball, iVisibility);
		}
	}
	
	/// <summary>
	/// The ball must carry a VBall component, because SetVisible is called on it directly.
	/// </summary>
	protected void MakeBallVisible(GameObject iBall, bool iVisibility)
	{
		VBall vBall = iBall.GetComponent (typeof (VBall)) as VBall ; 
		
		vBall.SetVisible(iVisibility);
	}
	
	/// <summary>
	/// Both overloads pass straight through to the GameInstance versions.
	/// </summary>
	public void PlayTargetAnimation(bool iPlay)
	{
		base.PlayTargetAnimation(iPlay);
	}
	
	public void PlayTargetAnimation(bool iPlay, bool iPlayHitSound)
	{
		base.PlayTargetAnimation(iPlay, iPlayHitSound);
	}

	
	protected virtual void SetGameState (GameState iGameState)
	{		
		// Returning early on an unchanged state makes the entry actions below run once per
		// transition.
		if(iGameState == pGameState)
			return;
		
		mGameState = iGameState;
		
		// PRE_GAME and POST_GAME deactivate every ball, GAME_PAUSE only hides them, and any other
		// state just records itself.
		switch (iGameState)
		{
		case GameState.PRE_GAME:
			DisableAllBalls ();
			break;
		case GameState.POST_GAME:
			DisableAllBalls ();
			break;
		case GameState.GAME_PAUSE:
			MakeAllBallsVisible (false);
			break;
		}
		
	}
	
	public void QuitGame()
	{
		RsResourceManager.LoadLevel ("GameMenu");
	}
	
	
	/// <summary>
	/// Returns the avatar's head transform, or null after logging an error when the object or bone
	/// is missing.
	/// </summary>
	public Transform GetAvatarApexPos(GameObject iGoAvatar)
	{
		if (!iGoAvatar) {
			UtDebug.LogError("Avatar object does not exit");
			return null;
		}
		
		
		// search for the Head bone
		Transform headBone = GetChildGOPos(iGoAvatar, AVATAR_HEAD);
		
		return headBone;	
		
	}
	
	public Transform GetBravilixApexPos(GameObject iBravilix)
	{
		if (!iBravilix) {
			UtDebug.LogError("Object does not exit");
			return null;
		}
		
		// search for the Head bone
		Transform headBone = GetChildGOPos(iBravilix, BRAVILIX_HEAD);
		
		return headBone;	
		
	}
	
	/// <summary>
	/// FindChild takes a slash-separated path relative to iGO. A null object, an empty path or no
	/// match all log an error and return null.
	/// </summary>
	private Transform GetChildGOPos(GameObject iGO, string iPath)
	{
		// pre-requisite input params should be valid
		if (!iGO || string.IsNullOrEmpty(iPath)) {
			UtDebug.LogError("Avatar object does not exit");
			return null;
		}
		
		// get the child game object
		Transform childGO = iGO.transform.FindChild(iPath);
		
		if (childGO == null) {
			UtDebug.LogError("Avatar object does not exit");
			return null;
		}
		
		return childGO;
	}

	
	/// <summary>
	/// Freezes the ball's rotation and places it 0.28 units along the negative up axis of the palm
	/// found at iPath under _BravilixNPC. For a palm at (0,1,0) with up (0,1,0), the ball lands at
	/// (0,0.72,0). The ball is moved once and not parented, so it follows the hand only if this is
	/// called again; iPath must resolve.
	/// </summary>
	public void BravilixHoldBall(GameObject iBall, string iPath)
	{
		iBall.rigidbody.freezeRotation = true;
		Transform palmObject = GetChildGOPos(_BravilixNPC, iPath);
		iBall.transform.position	= palmObject.position +  palmObject.up * (0.280f * -1.0f);
	}
	
	/// <summary>
	/// Schedules an AnimEventID at a point in a clip. The time is the clip length times normTime,
	/// so a 2 s clip with normTime 0.5 fires at 1.0 s. If the AvAvatarAnim already has an entry for
	/// the clip, the time is appended to that entry. Otherwise a new entry calls OnAnimEvent on
	/// this gameObject. Registering the same event twice adds a second time, and a null initiator
	/// changes nothing.
	/// </summary>
	public virtual void RegisterAnimEvent(AvAvatar initiator, string bonePart, string anim, AnimEventID eventId, float normTime)
	{
		if (initiator == null)
		{
			return;
		}
		
		GameObject go;
		
		if(!string.IsNullOrEmpty(bonePart))
		{	
			// The path assumes the avatar object is a direct child of this game object, with
			// bonePart below it.
			string gohName = gameObject.name +"/"+ initiator.gameObject.name + "/" + bonePart;
			go = GameObject.Find(gohName);
		}
		else
		{
			go = initiator.pObject;
		}
			
		var avatarAnim = go.GetComponent("AvAvatarAnim") as AvAvatarAnim;

		string animString = anim;
		AnimData atimeData = new AnimData();
	
		atimeData._ID = (int)eventId;
		atimeData._Time = go.animation[animString].length*normTime;
		
		foreach(AvAvatarAnimEvent avEvent in avatarAnim._Events)
		{
			if(avEvent._Animation == animString)
			{
				// Array.Resize copies into a new array one slot longer, and the new time fills the
				// last slot.
				System.Array.Resize<AnimData>(ref avEvent._Times, avEvent._Times.Length + 1);
				avEvent._Times[avEvent._Times.Length-1] = atimeData;
				return;
			}
		}
		
		AvAvatarAnimEvent animEvent = new AvAvatarAnimEvent();
		animEvent._Parent = initiator.gameObject;
		animEvent._Animation = animString;
		animEvent._Function = "OnAnimEvent";
		animEvent._Target = gameObject;
		animEvent._Times = new AnimData[1];
		animEvent._Times[0] = atimeData;
		System.Array.Resize<AvAvatarAnimEvent>(ref avatarAnim._Events, avatarAnim._Events.Length + 1);
		avatarAnim._Events[avatarAnim._Events.Length-1] = animEvent;		
	}
	
	/// <summary>
	/// Disables the UiCursorManager on PfCursorManager, and does nothing if either one is missing.
	/// </summary>
	public void DisableCursorManager()
	{
		GameObject goCursorManager = GameObject.Find("PfCursorManager") ;
		
		if (goCursorManager == null)
			return ;
		
		UiCursorManager cursorManager = goCursorManager.GetComponent("UiCursorManager")
				as UiCursorManager;
		
		if (cursorManager == null)
			return ;
		
		cursorManager.enabled = false ;
	}
	
	/// <summary>
	/// Adds one unit along the transform's up axis, so a transform at (2,0,5) with up (0,1,0) gives
	/// (2,1,5).
	/// </summary>
	public Vector3 GetTargetCenter(Transform iTransform)
	{
		Vector3 center = iTransform.position;
		center += iTransform.up;
		
		return center;
	}
	
	
	public virtual void ResetGame()
	{
	}
	
	public virtual void RegisterAvAnimEvents()
	{
	}
	
	public virtual void InitStateTimers()
	{
	}
	
	public void StopParticlePlay(GameObject iParticle)
	{
		if(iParticle == null)
			return;
		GameUtilities.SetParticleEmit(iParticle, false);
	}
	
	/// <summary>
	/// A null particle does nothing. Otherwise the particle is moved first, and EmitParticle then
	/// emits for iTimeInterval seconds before turning emission off.
	/// </summary>
	public void PlayParticle(GameObject iParticle, float iTimeInterval, Vector3 iPosition)
	{
		if(iParticle == null) return;
			iParticle.transform.position = iPosition;
			StartCoroutine("EmitParticle", new ParticleInfo(iParticle, iTimeInterval));

	}
	
	
	private IEnumerator EmitParticle(ParticleInfo iParticleInfo)
	{
		
		GameUtilities.SetParticleEmit(iParticleInfo.pParticle, true);
		yield return new WaitForSeconds(iParticleInfo.pTimeInterval);
		GameUtilities.SetParticleEmit(iParticleInfo.pParticle, false);		
	}
	
	/// <summary>
	/// Bundles the particle and its duration, because StartCoroutine started by name takes a single
	/// argument.
	/// </summary>
	private class ParticleInfo {
		
		
		public GameObject pParticle {
			get { return mParticle; }
		}

		public float pTimeInterval {
			get { return mTimeInterval; }
		}

		private GameObject mParticle;
		
		private float mTimeInterval;
		
		public ParticleInfo(GameObject iParticle, float iTimeInterval)
		{
			mParticle = iParticle;
			mTimeInterval = iTimeInterval;
		}
		
		
	}
	
	/// <summary>
	/// Nothing runs while the Wii game is paused. In GAME, balls are released when several balls
	/// are allowed, and an open high-score UI switches to GAME_PAUSE; in GAME_PAUSE, the state
	/// switches back once that UI closes.
	/// </summary>
	public virtual void Update() 
    {
        if (WiiManager.pIsGamePaused)
        {
            return;
        }

		if(pGameState == GameState.GAME)
		{
            if (mCanMultipleBalls)
            {
                HandleFrequencyTimer();
            }

            if (UiDrillHighScore.pInstance.IsHighScoreUIEnabled())
            {
                SetGameState(GameState.GAME_PAUSE);
            }
		}
		
		if(pGameState == GameState.GAME_PAUSE)
		{
            if (!UiDrillHighScore.pInstance.IsHighScoreUIEnabled())
            {
                SetGameState(GameState.GAME);
            }
		}
		
	}
	
	protected void ResetFrequencyTimer(int iTime)
	{
		mFrequencyTimer = iTime;
	}
	
	/// <summary>
	/// Counts down by frame time; for example, 0.01 minus a delta of 0.016 gives -0.006, which
	/// releases the front ball, activates it if needed and sets it to WAITING. The timer is not
	/// reset here, so while it stays at or below zero one ball goes out per frame until the queue
	/// is empty or a reset is called.
	/// </summary>
	private void HandleFrequencyTimer()
	{
		mFrequencyTimer -= Time.deltaTime;
		
		if(mFrequencyTimer <= 0.00f && mAvailableBalls.Count > 0)
		{
			VBall vBall = mAvailableBalls[0] as VBall;
			mAvailableBalls.Remove (vBall);
			
			if(!vBall.gameObject.active)
				vBall.gameObject.SetActiveRecursively(true);
			
			vBall.SetVBState(VBState.WAITING);
		}
	}
	
	/// <summary>
	/// The Contains check keeps a ball from being queued twice.
	/// </summary>
	public void AddToAvailableBalls(VBall iBallScript)
	{
			if(!mAvailableBalls.Contains(iBallScript))
				mAvailableBalls.Insert(0,iBallScript);
	}
	
	public void ResetFrequencyTimer(GameManager.Difficulty iDifficulty)
	{
		// Any difficulty not listed keeps this 10 second default.
		float time = 10.0f;
		switch (iDifficulty)
		{
		case GameManager.Difficulty.EASY:
			time = _NextBallTime._Easy;
			break;
		case GameManager.Difficulty.MEDIUM:
			time = _NextBallTime._Medium;
			break;
		case GameManager.Difficulty.HARD:
			time = _NextBallTime._Hard;
			break;
		}
		mFrequencyTimer = time;
	}

	
	public virtual void Awake() 
	{
		// Lets Init use a location target in mTarget when one is set.
		mHasTarget = true;
	}
	
	public GameObject pTargetObjectR {
		get { return TargetObjectR; }
	}
	
	public GameObject pTargetObjectL {
		get { return TargetObjectL; }
	}

	/// <summary>
	/// Needs a child named PfTarget plus the current location; without it PreInit does nothing, and
	/// Init still sets up the avatar later.
	/// </summary>
	public override void PreInit() 
	{
		Transform preTargetObject = gameObject.transform.FindChild ("PfTarget" + GameManager.mLocation) ;
		if (preTargetObject == null)
			return;
		
		// The default target is hidden while the preview sits at the right marker and a clone
		// named TempLeftTarget sits at the left marker, both idling.
		_TargetObject.SetActiveRecursively (false) ;
			
		preTargetObject.position = _TargetRight.position;
		PlayHold(preTargetObject, false);
	   	TargetObjectL = Instantiate(preTargetObject.gameObject) as GameObject ;
		TargetObjectL.transform.position = _TargetLeft.position;
		TargetObjectL.name = "TempLeftTarget";
		PlayHold(TargetObjectL.transform, false);
		
		StopParticlePlay(_BallCollisionParticle);
		StopParticlePlay(_WrongTargetCollisoinParticle);
		
		mMyAvatar = _Jumpee.GetComponent(typeof(AvAvatar)) as AvAvatar;
		
		if (mMyAvatar == null)
		{
			UtDebug.LogError ("AvAvatar component does not exist!!!");
			return;
		}
		
		// When a PlayerManager exists the avatar is initialized here, and mAvatarInited stops Init
		// from doing it again.
		if ( PlayerManager.pInstance )
		{
			PlayerManager.pInstance.pPlayers[(int)mControllerNum].InitAvatar(mMyAvatar.pObject) ;
			mAvatarInited = true;
		}
		else
		{
			SetPlayerName ("Random " + mControllerNum) ;
		}
	}
	
	/// <summary>
	/// Set once PlayerManager has initialized the avatar in PreInit or Init, so InitAvatar runs
	/// only once.
	/// </summary>
	private bool mAvatarInited = false ;
	
	public override void Init() 
	{
		// Removes the left preview clone from PreInit before the real left target is built.
		Destroy(TargetObjectL);
		
		_TargetObject.SetActiveRecursively (true) ;
		
		mBallScripts = new ArrayList();
		
		for(int i=0; i < _Ball.Length; i++)
		{
			if(_Ball[i] == null)
			{
				UtDebug.LogError("Ball gameobject link is broken");
			}
			else
			{
				VBall ball = _Ball[i].GetComponent(typeof(VBall)) as VBall;
				mBallScripts.Add(ball);
			}
		}
		
		// Entering PRE_GAME deactivates all balls before play starts.
		SetGameState (GameState.PRE_GAME);
		
		if(_Jumpee == null)
		{
			UtDebug.LogError("The game object PfAvatarVBBallBump does not exist!!!");
			return;
		}
		
		mMyAvatar = _Jumpee.GetComponent(typeof(AvAvatar)) as AvAvatar;
		
		if ( mMyAvatar == null )
		{
			UtDebug.LogError("AvAvatar component does not exist!!!");
			return;
		}
		
		// When a location target is supplied, it replaces the default target, which is destroyed.
		mUseLocTarget = ( mTarget && mHasTarget );
		
		if (mUseLocTarget)
		{
			Destroy( _TargetObject );
			_TargetObject = mTarget.gameObject ;
		}

		_TargetObject.transform.position = _TargetRight.position ;
		
		_TargetObject.transform.rotation = _TargetRight.rotation ;
		
		// From here on mTarget points at the right target.
		mTarget = _TargetObject.transform ;
		
		_TargetObject.transform.LookAt(mMyAvatar.pObject.transform);
		
		TargetObjectR = _TargetObject;
		TargetObjectR.name = "RightTarget";
		PlayHold(TargetObjectR.transform, false);
		
		// The left target is a clone of the right one made after it is placed. It is then parented
		// here and moved to the left marker, facing the avatar.
		TargetObjectL = Instantiate(_TargetObject) as GameObject;
		TargetObjectL.name = "LeftTarget";
		TargetObjectL.transform.parent =  gameObject.transform ;
		TargetObjectL.transform.position = _TargetLeft.position;
		TargetObjectL.transform.rotation = _TargetLeft.rotation;
		TargetObjectL.transform.LookAt(mMyAvatar.pObject.transform);
		PlayHold(TargetObjectL.transform, false);
		
		// The existing shadow follows the right target and a new clone follows the left one.
		if (_TargetShadow != null)
		{
			BlobToObject shadow = _TargetShadow.GetComponent(typeof (BlobToObject)) as BlobToObject;
			shadow._ShadowObject = TargetObjectR;
			
			GameObject shadowClone = Instantiate(_TargetShadow) as GameObject;
			shadow = shadowClone.GetComponent(typeof(BlobToObject)) as BlobToObject;
			shadow._ShadowObject = TargetObjectL;
			shadowClone.transform.parent = gameObject.transform;
		}
		
		if ( PlayerManager.pInstance )
		{
			if (!mAvatarInited)
			{
				PlayerManager.pInstance.pPlayers[(int)mControllerNum].InitAvatar(mMyAvatar.pObject) ;
				mAvatarInited = true;
			}
			SetPlayerName(PlayerManager.pInstance.pPlayers[(int)mControllerNum].GetPlayerName()) ;
		}
		else
		{
			SetPlayerName ("Random " + mControllerNum) ;
		}
		
		// Requires a child named AvatarStartMarker; the avatar is reparented under that marker's
		// parent.
		mAvatarStartMarker = gameObject.transform.FindChild ("AvatarStartMarker");
		mMyAvatar.pObject.transform.parent = mAvatarStartMarker.parent;
		
		DisableCursorManager();
		
		// ResetGame runs before the anim events are registered, the countdown starts and the state
		// timers are set up.
		ResetGame ();
		
		RegisterAvAnimEvents();
		
		StartCountdown();
		
		InitStateTimers();
		
		StopParticlePlay(_BallCollisionParticle);
		StopParticlePlay(_WrongTargetCollisoinParticle);
		
		// Clears the correct-event streak after a zero-second wait.
		CheckForFeedbackEvent(false, 0);

	}
	
	// play hold animation
	public void PlayHold(Transform tar, bool hold)
	{
		if(string.IsNullOrEmpty(GameManager.mLocation) || tar == null) {
			return;
		}
		
		Transform TargetHoldObject = tar.transform.FindChild("Target" + GameManager.mLocation) ;
		Transform TargetHoldBullsEye = tar.transform.FindChild("TargetBullseye") ;
		
		// play animation on Target
		if(TargetHoldObject != null)
		{
			if(hold)
			{
			
				TargetHoldObject.animation.Play("Hold");
				TargetHoldObject.animation.wrapMode = WrapMode.ClampForever;
			
			} else {
		
				TargetHoldObject.animation.Play("Idle");
				TargetHoldObject.animation.wrapMode = WrapMode.Loop;
			}

		}
		
		// Play animation on TargetBullsEye 
		if(TargetHoldBullsEye != null)
		{
			if(hold)
			{
				TargetHoldBullsEye.gameObject.SetActiveRecursively(true);
				TargetHoldBullsEye.gameObject.active = true;
				TargetHoldBullsEye.animation.Play("Idle");
				TargetHoldBullsEye.animation.wrapMode = WrapMode.Loop;
				
			} else {
				
				TargetHoldBullsEye.gameObject.SetActiveRecursively(false);
			}
		}
		
	}
	
	protected void ShowResult()
	{
		// Every ball script is hidden before the score, drill calories and _GameTime go to
		// ShowResults.
		foreach (VBall ball in pBallScripts)
		{
			ball.SetVisible(false);
		}
		ShowResults(mScoringInstance.pScore, mGameCalories.pDrillCalories, _GameTime);
	}
		
	public override void OnTimerEnded() 
	{
		// Skipped when mResultShowed is already set, so the results are not shown twice.
		if (!mResultShowed)
		{
			SetGameState( GameState.POST_GAME ) ;
			ShowResult() ;
		}
	}
	
	/// <summary>
	/// Restarts without running Init again, and clears the feedback streak.
	/// </summary>
	public override void OnRestartGame() 
	{
		ResetGame () ;
		
		StartCountdown();
		
		CheckForFeedbackEvent(false, 0);
	}
	
	/// <summary>
	/// Does nothing without a GameManager. After the wait, a wrong event clears the count, and a
	/// correct event increments it. With _MaxFeedbackEventCount 3, three correct events in a row
	/// reach 3, which shows feedback and resets the count to 0. Each call runs as its own
	/// coroutine, so counts apply in the order their waits end.
	/// </summary>
	private IEnumerator FeedbackEventUpdate(bool iIsCorrectEvent, float iWaitForSeconds)
	{
		if(GameManager.pInstance != null)
		{
			yield return new WaitForSeconds(iWaitForSeconds);
			
			if(!iIsCorrectEvent)
			{
				mFeedbackEventCount = 0;

			} else {
				
				mFeedbackEventCount++;
				
				if(mFeedbackEventCount%_MaxFeedbackEventCount == 0)
				{
					if(GameManager.pInstance != null)
						GameManager.pInstance.ShowFeedback(this);
	
					mFeedbackEventCount = 0 ; 
				}
			}
			
		}
		
	}
	
	protected void CheckForFeedbackEvent(bool iIsCorrectEvent)
	{
		// Uses a 1.5 second delay before the event counts.
		CheckForFeedbackEvent(iIsCorrectEvent, 1.5f);
	}
	
	protected void CheckForFeedbackEvent(bool iIsCorrectEvent, float iWaitForSeconds)
	{
		StartCoroutine(FeedbackEventUpdate(iIsCorrectEvent, iWaitForSeconds));
	}
	
	private int mFeedbackEventCount = 0;
	
	//Anim Event
	public enum AnimEventID
	{
		/// <summary>
		/// RegisterAnimEvent casts these values to int for AnimData._ID, so reordering them changes
		/// the stored ids.
		/// </summary>
		THROW,
		ENDED,
		JUMP,
	}
	
}
