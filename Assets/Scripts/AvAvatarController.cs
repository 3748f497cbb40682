/*
 * Drives a player avatar through a CharacterController while inheriting spline following from
 * SplineControl. Each Update ticks invincibility flashing, then takes one of three paths:
 * animation only, moving along a spline (skate, zip, cannon), or normal movement. Normal movement
 * applies gravity and reads mouse (click-to-walk paths) or keyboard/Wii input into mVelocity,
 * calls Move, resolves collisions, picks a WALK/IDLE/FALL-style state, and finally calls
 * UpdateAnimation. Substate changes select the matching state data and attach or remove equipment
 * prefabs on named bones. The controller shares mVelocity, collisionFlags and the collision
 * normals with OnControllerColliderHit, which fills those normals during each Move.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CharacterController))]
public class AvAvatarController : SplineControl
{
	public Transform _MainRoot;
	public AvAvatarControlMode _ControlMode;

	/// <summary>
	/// OnSetSubState takes the first entry whose _State equals the avatar's substate, so any later
	/// duplicates are ignored.
	/// </summary>
	public AvAvatarStateData[] _StateData;

	/// <summary>
	/// CheckSwim switches to SWIMMING when the water trigger's origin is more than _Height above
	/// the avatar. For example, with _Height 1.2, water at y 5 and the avatar at y 3.5 give a gap
	/// of 1.5, which starts swimming. Update switches back to NORMAL once the avatar is grounded
	/// with the gap at or below _Height.
	/// </summary>
	public float _Height;			// Height avatar will walk when in water

	/// <summary>
	/// Length of invincibility in seconds after a hit. Flashing speeds up during the last third of
	/// it.
	/// </summary>
	public float _InvincibleTime = 5.0f;
	public AvAvatarHealth _Health;
	public string _TakeHitAnim;
	
	CharacterController mController;
	AvAvatarProperties mProperties;
	AvAvatarStateData mCurrentStateData;
	/// <summary>
	/// World-space velocity. Input sets its horizontal part; gravity, jumps and knockback set its
	/// vertical part; Update turns it into a Move each frame.
	/// </summary>
	Vector3 mVelocity;
	float mRotation;
	/// <summary>
	/// Result of the latest Move. OnGround reads it.
	/// </summary>
	CollisionFlags collisionFlags;
	string mCurrentAnim = "none";
	/// <summary>
	/// Time the jump button went down; the held-jump boost lasts only _MaxJumpTime seconds from
	/// here. Setting it to 0 ends the boost window once the game clock is past _MaxJumpTime.
	/// </summary>
	float mJumpButtonTime;
	float mLastTimeOnGround;
	float mFidgetTime;
	bool mIsSleeping;
	/// <summary>
	/// Upward launch velocity the current jump has already received. The held-jump boost adds only
	/// the difference to a higher value.
	/// </summary>
	float mVi;
	/// <summary>
	/// Filled by OnControllerColliderHit during a Move and zeroed right before each Move in Update.
	/// The forward normal collects surfaces steeper than the slope limit; the ground normal
	/// collects walkable ones.
	/// </summary>
	Vector3 mForwardCollisionNormal;
	Vector3 mGroundCollisionNormal;
	bool mCanJump;
	/// <summary>
	/// Object that receives OnActivate when a click-to-walk path reaches its end.
	/// </summary>
	GameObject mActivateObject;
	GameObject mWaterObject;
	/// <summary>
	/// The controller's original slope limit and step offset. SetSpline loosens them while a path
	/// is active and restores them afterward.
	/// </summary>
	float mSlopeLimit;
	float mStepOffset;
	
	public AvAvatarAttackAnims[] _AttackAnims;
	/// <summary>
	/// Random index into _AttackAnims, chosen on entering SPIN. It selects the spin, attack and
	/// jump-back clips.
	/// </summary>
	int mAttackAnimIndex;
	
	bool mInvincible;
	float mInvincibleTime;
	float mPlatformHitTime;

	public bool _ActivateOnAwake;
	
	AvAvatar mAvatar;
    /// <summary>
    /// Seconds until the next renderer visibility toggle; 0 means not flashing. mFlashingInterval
    /// is the value the countdown reloads with.
    /// </summary>
    float mFlashingTimer = 0.0f;
    float mFlashingInterval = 0.0f;
	
	/// <summary>
	/// Looks up the AvAvatar component on first use and caches it.
	/// </summary>
	public AvAvatar pAvatar
	{
		get
		{
			if(mAvatar == null)
			{
				mAvatar = (AvAvatar)GetComponent(typeof(AvAvatar));
			}
			return mAvatar;
		}
	}
	
	public string pCurrentAnimation
	{
		get { return mCurrentAnim; }
		set { mCurrentAnim = value; }
	}
	
	public bool pIsSleeping
	{
		get { return mIsSleeping; }
	}
	
	public Transform pMainRoot
	{
		get { return _MainRoot; }
	}
	
	public Vector3 pVelocity
	{
		get { return mVelocity; }
		set { mVelocity = value; }
	}
	
	public bool pInvincible
	{
		get { return mInvincible; }
		// Setting true restarts the countdown from _InvincibleTime and starts flashing every 0.1
		// s. Setting false stops flashing and turns all renderers back on. UpdateInvincibility
		// sets it false when the countdown drops below zero.
		set 
		{ 
			mInvincible = value;
			if(mInvincible)
			{
				mInvincibleTime = _InvincibleTime;
				StartFlashing(0.1f);
			}
			else
			{
				StopFlashing();
			}
		}
	}
	
	public CharacterController pController
	{
		get { return mController; }
	}
	
	public AvAvatarStateData pCurrentStateData
	{
		get { return mCurrentStateData; }
	}
	
	// Use this for initialization
	void Awake()
	{
		mController = (CharacterController)GetComponent(typeof(CharacterController));
		mProperties = (AvAvatarProperties)GetComponent("AvAvatarProperties");
		// Saved so SetSpline(null) can restore them after a path raises them.
		mSlopeLimit = mController.slopeLimit;
		mStepOffset = mController.stepOffset;
	}
	
	/// <summary>
	/// Both activation and deactivation reset the animation record and the main root's rotation.
	/// Activating re-enables this component, resets fidget timing, zeroes velocity and restores
	/// input. Deactivating only abandons a spline path in progress.
	/// </summary>
	void OnActivate(bool inActive)
	{
		mCurrentAnim = "none";
		if(_MainRoot)
		{
			_MainRoot.localEulerAngles = Vector3.zero;			
		}
		
		if(inActive)
		{
			enabled = true;
			if(mCurrentStateData != null)
			{
				mFidgetTime = mCurrentStateData._FidgetTimeMax;
				mIsSleeping = false;
			}
			mVelocity = Vector3.zero;
			// If the substate changed while inactive, the last state data's _State is passed as
			// the old substate. This makes OnSetSubState remove the old gear and attach the new
			// gear.
			if(mCurrentStateData != null && mCurrentStateData._State != pAvatar.pSubState)
			{
				OnSetSubState(mCurrentStateData._State);
			}
			pAvatar.pInputEnabled = true;
		}
		else if(mSpline != null)
		{
			mVelocity = Vector3.zero;
			SetSpline(null);
			mActivateObject = null;
		}
	}
	
	/// <summary>
	/// After an external reposition, any path and its activation target are dropped, the
	/// turned-around idle pose is reset, and the camera is asked to reset.
	/// </summary>
	void OnSetPosition()
	{
		if(mSpline != null)
		{
			mVelocity = Vector3.zero;
			SetSpline(null);
			mActivateObject = null;
		}
		
		if(_MainRoot)
		{
			_MainRoot.localEulerAngles = Vector3.zero;			
		}
		
		if(mCurrentStateData != null)
		{
			mFidgetTime = mCurrentStateData._FidgetTimeMax;
			mIsSleeping = false;
		}
		
		if(pAvatar.pAvatarCam)
		{
			pAvatar.pAvatarCam.SendMessage("ResetCamera", null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnSetState()
	{
		// Leaving INACTIVE clears the recorded clip name so the next UpdateAnimation does not
		// treat an older clip as still playing.
		if(pAvatar.pPrevState == AvAvatarState.INACTIVE && pAvatar.pState != AvAvatarState.INACTIVE)
		{
			mCurrentAnim = "";
		}
		
		// Idle-like states reset the root turn and fidget timer, and INACTIVE also forces the
		// NORMAL substate. CANNON asks the camera for speed 100. SPIN halts movement and picks the
		// attack set; Random.Range with ints excludes the upper bound, so the index is 0 to
		// Length-1.
		switch(pAvatar.pState)
		{
		case AvAvatarState.INACTIVE:
		case AvAvatarState.IDLE:
		case AvAvatarState.ON_CANNON:
			if(_MainRoot)
			{
				_MainRoot.localEulerAngles = Vector3.zero;
			}
			mIsSleeping = false;
			if(mCurrentStateData != null)
			{
				mFidgetTime = mCurrentStateData._FidgetTimeMax;
			}
			if(pAvatar.pState == AvAvatarState.INACTIVE)
			{
				pAvatar.pSubState = AvAvatarSubState.NORMAL;
			}
			break;
		
		case AvAvatarState.CANNON:
			if(pAvatar.pAvatarCam)
			{
				pAvatar.pAvatarCam.SendMessage("SetSpeed", 100, SendMessageOptions.DontRequireReceiver);
			}
			break;
			
		case AvAvatarState.SPIN:
			mVelocity = Vector3.zero;
			mAttackAnimIndex = UnityEngine.Random.Range(0, _AttackAnims.Length);
			break;
		}
	}
	
	void OnSetSubState(AvAvatarSubState oldSubState)
	{
		// The lookup runs against the new pAvatar.pSubState; the argument is only the substate
		// being left, used below to decide which gear to remove or attach.
		mCurrentStateData = null;
		foreach(AvAvatarStateData sd in _StateData)
		{
			if(sd._State == pAvatar.pSubState)
			{
				mCurrentStateData = sd;
				break;
			}
		}
		Debug.Log ("CURRENT STATE IS " + mCurrentStateData + " state " + pAvatar.pSubState);
		// With no matching entry, mCurrentStateData stays null; the null checks elsewhere then
		// skip tuning-dependent logic.
		if(mCurrentStateData == null)
		{
			Debug.LogError ("!!! No State Data for " + pAvatar.pSubState + " !!!");
		}
		else if(mCurrentStateData._Gravity == 0.0f)
		{
			mVelocity.y = 0.0f;
		}
		
		// Each gear block removes the instance when its substate is left and attaches it when its
		// substate is entered. Instances are found under fixed bone paths using the prefab's name.
		if(oldSubState == AvAvatarSubState.SWIMMING && pAvatar.pSubState != AvAvatarSubState.SWIMMING)
		{
			if(mProperties._WaterWingL == null || mProperties._WaterWingR == null)
			{
				// Returning here also skips all the flying, scuba, deep sea and manta handling
				// below.
				return;
			}
			Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/" + mProperties._WaterWingL.name);
			Destroy(t.gameObject);
			t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/" + mProperties._WaterWingR.name);
			Destroy(t.gameObject);
		}
		if(pAvatar.pSubState == AvAvatarSubState.SWIMMING && oldSubState != AvAvatarSubState.SWIMMING)
		{
			if(mProperties._WaterWingL == null || mProperties._WaterWingR == null)
			{
				return;
			}
			Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J");
			GameObject go = (GameObject)Instantiate(mProperties._WaterWingL);
			// The instance takes the prefab's name so the removal branch can find it again by
			// path.
			go.name = mProperties._WaterWingL.name;
			go.transform.parent = t;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J");
			go = (GameObject)Instantiate(mProperties._WaterWingR);
			go.name = mProperties._WaterWingR.name;
			go.transform.parent = t;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}		
		
		if(oldSubState == AvAvatarSubState.FLYING && pAvatar.pSubState != AvAvatarSubState.FLYING)
		{
			if(mProperties._JetPack == null)
			{
				return;
			}
			Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/" + mProperties._JetPack.name);
			Destroy(t.gameObject);
			
		}
		else if(pAvatar.pSubState == AvAvatarSubState.FLYING && oldSubState != AvAvatarSubState.FLYING)
		{
			if(mProperties._JetPack == null)
			{
				return;
			}
			Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J");
			GameObject go = (GameObject)Instantiate(mProperties._JetPack);
			go.name = mProperties._JetPack.name;
			go.transform.parent = t;
			go.transform.localPosition = Vector3.zero;	
			go.transform.localRotation = Quaternion.identity;	
		}		
		
		if(oldSubState == AvAvatarSubState.SCUBA && pAvatar.pSubState != AvAvatarSubState.SCUBA)
		{
			// Scuba removal checks that the tank instance exists and logs an error instead of
			// destroying when it is missing.
			if(mProperties._Scuba._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/" + mProperties._Scuba._Tank.name);
				if(t != null)
				{
					Destroy(t.gameObject);
				}
				else
				{
					Debug.LogError ("Scuba not exist");
				}
			}
			if(mProperties._Scuba._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head/" + mProperties._Scuba._Mask.name);
				Destroy(t.gameObject);
			}
		}
		if(pAvatar.pSubState == AvAvatarSubState.SCUBA && oldSubState != AvAvatarSubState.SCUBA)
		{
			Debug.Log("Entered the sub state of " + pAvatar.pSubState + " - " + mProperties._Scuba._Tank);
			if(mProperties._Scuba._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J");
				GameObject go = (GameObject)Instantiate(mProperties._Scuba._Tank);
				go.name = mProperties._Scuba._Tank.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
			if(mProperties._Scuba._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head");
				GameObject go = (GameObject)Instantiate(mProperties._Scuba._Mask);
				go.name = mProperties._Scuba._Mask.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
		}		
		
		if(oldSubState == AvAvatarSubState.DEEP_SEA && pAvatar.pSubState != AvAvatarSubState.DEEP_SEA)
		{
			if(mProperties._DiveSuit._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/" + mProperties._DiveSuit._Tank.name);
				Destroy(t.gameObject);
			}
			if(mProperties._DiveSuit._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head/" + mProperties._DiveSuit._Mask.name);
				Destroy(t.gameObject);
			}
		}
		if(pAvatar.pSubState == AvAvatarSubState.DEEP_SEA && oldSubState != AvAvatarSubState.DEEP_SEA)
		{
			Debug.Log("PROPERTIES " + mProperties + " suit ");
			if(mProperties._DiveSuit._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top");
				GameObject go = (GameObject)Instantiate(mProperties._DiveSuit._Tank);
				go.name = mProperties._DiveSuit._Tank.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
			if(mProperties._DiveSuit._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head");
				GameObject go = (GameObject)Instantiate(mProperties._DiveSuit._Mask);
				go.name = mProperties._DiveSuit._Mask.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
		}
		
		if(oldSubState == AvAvatarSubState.MANTA_RAY && pAvatar.pSubState != AvAvatarSubState.MANTA_RAY)
		{
			if(mProperties._Manta != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/" + mProperties._Manta.name);
				Destroy(t.gameObject);
			}
			if(mProperties._MantaRay._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/" + mProperties._MantaRay._Tank.name);
				Destroy(t.gameObject);
			}
			if(mProperties._MantaRay._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head/" + mProperties._MantaRay._Mask.name);
				Destroy(t.gameObject);
			}
		}
		if(pAvatar.pSubState == AvAvatarSubState.MANTA_RAY && oldSubState != AvAvatarSubState.MANTA_RAY)
		{
			Debug.Log("Entered the sub state of " + pAvatar.pSubState + " - " + mProperties._MantaRay._Tank);
			if(mProperties._Manta != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J");
				GameObject go = (GameObject)Instantiate(mProperties._Manta);
				go.name = mProperties._Manta.name;
				go.transform.parent = t;
				// The manta is placed 0.59 units below Root_J rather than at the bone origin.
				go.transform.localPosition = new Vector3(0.0f, -0.59f, 0.0f);
				go.transform.localRotation = Quaternion.identity;	
			}
			if(mProperties._MantaRay._Tank != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J");
				GameObject go = (GameObject)Instantiate(mProperties._MantaRay._Tank);
				go.name = mProperties._MantaRay._Tank.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
			if(mProperties._MantaRay._Mask != null)
			{
				Transform t = pAvatar.pObject.transform.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head");
				GameObject go = (GameObject)Instantiate(mProperties._MantaRay._Mask);
				go.name = mProperties._MantaRay._Mask.name;
				go.transform.parent = t;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
		}
	}
	
	/// <summary>
	/// Turns keyboard or Wii input into a yaw rotation and horizontal velocity, limited by the
	/// current state data, and handles jump start, held-jump boost and the mid-air spin.
	/// </summary>
	void KeyboardUpdate()
	{
		float speed = 0.0f;

		WiiRemote controller = WiiInput.GetControllerState(0);

		// Because && binds tighter than ||, this reads as (not FLYING and not MANTA_RAY) or
		// (editor and Wii error). Keyboard axes are used outside those two substates, and inside
		// them only in the editor when the controller reports an error.
		if(pAvatar.pSubState != AvAvatarSubState.FLYING && pAvatar.pSubState != AvAvatarSubState.MANTA_RAY ||
			(Application.isEditor && controller.error != WiiErrorStatus.NO_ERROR))
		{
			speed = Input.GetAxis("Vertical");
			mRotation = Input.GetAxis("Horizontal");
		}
		else
		{	
			// Find x value for forward and backward motion
			// from side of wiimote
			float tilt = Mathf.Abs(controller.acceleration.x);
			// Tilt below the dead zone gives 0, tilt up to the max is scaled linearly, and beyond
			// the max gives -x/|x|, which is ±1. For example, with max tilt 0.5, x of -0.25 gives
			// speed 0.5 and x of -0.8 gives 1.
			if(tilt < mCurrentStateData._WiiMoteDeadZone.x)
			{
				speed = 0.0f;
			}
			else if(tilt <= mCurrentStateData._WiiMoteMaxTilt.x)
			{
				speed = -controller.acceleration.x / mCurrentStateData._WiiMoteMaxTilt.x;
			}
			else
			{
				speed = -controller.acceleration.x / tilt;
			}	
			
			// Find the rotation from the wiimote with a pitch
			// of 0 being going straight and anything else will
			// cause a left, right rotation
			tilt = Mathf.Abs(controller.verticalOrientation.y);
			// Same mapping as speed, but without negation: a y of 0.3 with max 0.6 turns at half
			// rate.
			if(tilt < mCurrentStateData._WiiMoteDeadZone.y)
			{
				mRotation = 0.0f;
			}
			else if(tilt <= mCurrentStateData._WiiMoteMaxTilt.y)
			{
				mRotation = controller.verticalOrientation.y / mCurrentStateData._WiiMoteMaxTilt.y;
			}
			else
			{
				mRotation = controller.verticalOrientation.y / tilt;
			}
		}
		
		if(_MainRoot)
		{
			// Any movement input cancels the face-in turn by resetting the root.
			if(mRotation != 0.0f || speed != 0.0f)
			{
				_MainRoot.localEulerAngles = Vector3.zero;
			}
		}
		
		// adjust rotation with speed variable
		if(mCurrentStateData != null)
		{
			// Converts the -1..1 input into degrees for this frame. For example, input 1,
			// _RotSpeed 90 and deltaTime 0.02 give 1.8°.
			mRotation *= mCurrentStateData._RotSpeed * Time.deltaTime;
		}
		
		transform.Rotate(0.0f, mRotation, 0.0f);
		
		switch(pAvatar.pSubState)
		{
		case AvAvatarSubState.NORMAL:
		case AvAvatarSubState.DEEP_SEA:
			if(OnGround())
			{
				if(speed > 0.0f)
				{
					speed *= mCurrentStateData._MaxForwardSpeed;
				}
				else if(speed < 0.0f)
				{
					speed *= mCurrentStateData._MaxBackwardSpeed;
				}
			}
			else
			{
				// In the air, speed is capped by the lower of the ground and air limits. Forward 1
				// with max forward 6 and air 4 gives 4. For backward, Max picks the smaller
				// magnitude: -1 with backward 3 and air 4 gives -3.
				if(speed > 0.0f)
				{
					speed = Mathf.Min(speed * mCurrentStateData._MaxForwardSpeed, speed * mCurrentStateData._MaxAirSpeed);
				}
				else if(speed < 0.0f)
				{
					speed = Mathf.Max(speed * mCurrentStateData._MaxBackwardSpeed, speed * mCurrentStateData._MaxAirSpeed);
				}				
			}

			break;
		case AvAvatarSubState.SWIMMING:
		case AvAvatarSubState.FLYING:
		default:
			if(speed > 0.0f)
			{
				speed *= mCurrentStateData._MaxForwardSpeed;
			}
			else if(speed < 0.0f)
			{
				speed *= mCurrentStateData._MaxBackwardSpeed;
			}
			break;
		}
		
		Vector3 localVel = transform.InverseTransformDirection(mVelocity);
		float forward = speed;
		if(mCurrentStateData != null)
		{
			// Eases the current local forward speed toward the target by a fraction of
			// Acceleration×deltaTime, which Lerp clamps to 1. Current 0, target 6, acceleration 5
			// and dt 0.02 give 0.6.
			forward = Mathf.Lerp(localVel.z, speed, mCurrentStateData._Acceleration * Time.deltaTime);
		}

		Vector3 forwardDir = transform.rotation * Vector3.forward;
		// Flattening keeps a pitched transform from shrinking horizontal speed. Only x and z are
		// written, so gravity's y is kept.
		forwardDir.y = 0.0f;
		forwardDir.Normalize();
		
		forwardDir *= forward;
		mVelocity.x = forwardDir.x;
		mVelocity.z = forwardDir.z;
		
		if(pAvatar.pSubState == AvAvatarSubState.NORMAL || pAvatar.pSubState == AvAvatarSubState.DEEP_SEA)
		{
			// A grounded press with mCanJump starts a minimum-height jump. A press while falling,
			// with attack sets available, starts SPIN. Any other press zeroes the jump time so
			// holding gives no boost.
			if(Input.GetButtonDown("Jump"))
			{
				if(OnGround() && mCanJump)
				{
					mCanJump = false;
					
					mJumpButtonTime = Time.time;
					// With _MinJumpHeight 1 and gravity -20, the launch velocity is sqrt(40),
					// about 6.32.
					mVi = GetJumpVelocity(mCurrentStateData._JumpValues._MinJumpHeight);
					mVelocity.y = mVi;
					mCurrentAnim = mCurrentStateData._JumpValues._JumpAnim;
					pAvatar.PlayAnim(mCurrentStateData._JumpValues._JumpAnim, WrapMode.ClampForever);
					if(_MainRoot)
					{
						_MainRoot.localEulerAngles = Vector3.zero;
					}
				}
				else if(pAvatar.pState == AvAvatarState.FALL && _AttackAnims.Length > 0)
				{
					mIsSleeping = false;
					pAvatar.pState = AvAvatarState.SPIN;
					mJumpButtonTime = 0.0f;
				}
				else
				{
					mJumpButtonTime = 0.0f;
				}
			}
			else if(Input.GetButton("Jump"))
			{
				// While held within _MaxJumpTime, the target height moves linearly from min to
				// max. Min 1, max 3, max time 0.5 and 0.25 s held give fraction 0.5 and height 2.
				// Only the increase over mVi is added to vertical velocity.
				float jumpSpeed = Time.time - mJumpButtonTime;
				if(jumpSpeed <= mCurrentStateData._JumpValues._MaxJumpTime)
				{
					float maxTimePercentage = jumpSpeed / mCurrentStateData._JumpValues._MaxJumpTime;
					float jumpHeight = (mCurrentStateData._JumpValues._MaxJumpHeight - mCurrentStateData._JumpValues._MinJumpHeight) * maxTimePercentage + mCurrentStateData._JumpValues._MinJumpHeight; 
					float vf = GetJumpVelocity(jumpHeight);				
					float ai = vf - mVi;					
					mVelocity.y += ai;
					float d = ai * jumpSpeed;
					// Also lifts the controller straight away by the velocity gain times the time
					// held.
					mController.Move(new Vector3(0.0f, d, 0.0f));					
					mVi = vf;
				}
			}
		}
		else if(pAvatar.pState != AvAvatarState.ATTACK)
		{
			if(Input.GetButtonDown("Jump"))
			{
				if(_MainRoot)
				{
					_MainRoot.localEulerAngles = Vector3.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// On left-button release above the avatar on screen, and not over a toolbar item, casts a ray
	/// and walks a path to the hit point. It then advances any active path and activates
	/// mActivateObject when the path ends.
	/// </summary>
	void MouseUpdate()
	{
		if(Input.GetButtonUp("MouseLeft"))
		{
			bool mouse = false;
			if(pAvatar.pToolbar && UiInterface.GetGlobalMouseOverItem() != null)
			{
				mouse = true;
			}
			
			Vector3 pscr = pAvatar.pAvatarCam.camera.WorldToScreenPoint(pAvatar.GetPosition());
			if(Input.mousePosition.y > pscr.y && !mouse)
			{									
				// Do a raycast
				int iLayerMask = pAvatar.pAvatarCam.camera.cullingMask & ~((1 << LayerMask.NameToLayer("Avatar")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));		
				Ray ray = pAvatar.pAvatarCam.camera.ScreenPointToRay(Input.mousePosition);
	
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, iLayerMask))
				{
					// Hits on ObClickable objects are left to OnClick.
					if(hit.collider.gameObject.GetComponent("ObClickable") == null)
					{
						if(FindPath (transform.position, hit.point))
						{
							Vector3 endPos = Vector3.zero;
							Quaternion endRot = Quaternion.identity;
							// Takes the path's last point, lifts it 100 units, then searches down
							// for ground and sets it 0.01 above, so the marker sits on the
							// surface.
							mSpline.GetPosQuatByDist(mSpline.mLinearLength, ref endPos, ref endRot);
							endPos.y += 100.0f;
							endPos.y = UtUtilities.GetGroundHeight(endPos, 200.0f) + 0.01f;
							
							// Check for nav target prefab that should be shown if it exists
							if(mProperties._NavTarget != null)
							{
								GameObject go = (GameObject)Instantiate(mProperties._NavTarget);
								go.name = mProperties._NavTarget.name;
								go.transform.position = endPos;
							}
							
							// Check for nav arrow prefab that should be shown when above a certain distance from target
							// The prefab should have a fade out animation to fade away nicely when reached the target
							Vector3 diff = endPos - transform.position;
							diff.y = 0.0f;
							// The arrow appears only when the destination is more than 10 units
							// away horizontally.
							if(mProperties._NavArrow != null && diff.magnitude > 10.0f)
							{
								GameObject go = (GameObject)Instantiate(mProperties._NavArrow);
								go.name = mProperties._NavArrow.name;
								go.transform.position += endPos;
							}
						}
						// Runs whether or not a path was found, and drops any pending activation
						// target.
						pAvatar.pState = AvAvatarState.IDLE;
						mActivateObject = null;
					}
				}
			}
		}
		
		if(mSpline != null)
		{
			base.Update();
			
			if(mEndReached)
			{
				// OnActivate is sent before ClearSpline, because SetSpline(null) sets
				// mActivateObject to null.
				if(mActivateObject != null)
				{
					mActivateObject.SendMessage("OnActivate", null, SendMessageOptions.DontRequireReceiver);
				}
				
				ClearSpline();
			}
		}
	}
	
	void OnClick(GameObject go)
	{
		// Acts only when the object's _Range is non-zero and the avatar is farther than _Range. It
		// activates at once if the avatar is already within 0.2 units horizontally of the approach
		// point, or if no path can be found. Otherwise it walks there and activates on arrival.
		if(_ControlMode == AvAvatarControlMode.MOUSE || _ControlMode == AvAvatarControlMode.BOTH)
		{
			ObClickable cl = (ObClickable)go.GetComponent("ObClickable");
			
			// Approach point: the object's position plus cl._Offset rotated into the object's
			// orientation.
			Vector3 endpos = go.transform.position + go.transform.TransformDirection(cl._Offset);
			
			Vector3 diff = pAvatar.GetPosition() - go.transform.position;
			if(diff.magnitude > cl._Range && cl._Range != 0.0f)
			{
				diff = pAvatar.GetPosition() - endpos;
				diff.y = 0.0f;
				if(diff.magnitude < 0.2f)
				{
					go.SendMessage("OnActivate", null, SendMessageOptions.DontRequireReceiver);
				}
				else if(FindPath (transform.position, endpos))
				{
					pAvatar.pState = AvAvatarState.IDLE;
					mActivateObject = go;
				}
				else
				{
					go.SendMessage("OnActivate", null, SendMessageOptions.DontRequireReceiver);
				}
			}

		}
	}
	
	/// <summary>
	/// An external turn request drops any path and turns at the same rate as keyboard input.
	/// </summary>
	void OnRotate(float dir)
	{	
		ClearSpline();
		if(_MainRoot)
		{
			_MainRoot.localEulerAngles = Vector3.zero;
		}
		mRotation = dir * mCurrentStateData._RotSpeed * Time.deltaTime;
		transform.Rotate(0.0f, mRotation, 0.0f);
	}
	
	bool FindPath(Vector3 start, Vector3 end)
	{
		// mpPath.FindPath returns the path's points, or null when there is none.
		List<Vector3> path = mpPath.FindPath(start, end);
		
		if(path != null)
		{
			// One control point per path point, each with identity rotation.
			Spline spline = new Spline(path.Count,false,true, true, false);
			for(int i = 0; i < path.Count; i++)
			{
				spline.SetControlPoint(i, (Vector3)path[i], Quaternion.identity, 0.0f);
			}
			
			spline.RecalculateSpline();
			_Draw = true;
			SetSpline(spline);
			// The path is followed at the state's maximum forward speed.
			Speed = mCurrentStateData._MaxForwardSpeed;
			UiInterface.MarkInputProcessed();
			// Input.ResetInputAxes zeroes all input axes for this frame, so the click does not
			// also count as movement.
			Input.ResetInputAxes();
			return true;
		}
		return false;
	}
	
    public void StopFlashing()
    {
        // Zeroing the timer stops UpdateInvincibility's toggling, and the loop makes sure no
        // renderer is left hidden mid-flash.
        mFlashingTimer = 0.0f;

        Component[] rs = GetComponentsInChildren(typeof(Renderer));
		foreach(Component c in rs)
		{
			Renderer r = (Renderer) c;
			r.enabled = true;
		}
    }
	
    public void SetFlashInterval(float interval)
    {
        // Only changes the reload value; the countdown in progress finishes first.
        mFlashingInterval = interval;
    }
	
	public void StartFlashing(float interval)
	{
		mFlashingTimer = interval;
		mFlashingInterval = interval;
	}
	
	
	// Update is called once per frame
	void Update()
	{
			UpdateInvincibility();
				
		// States declared at or after ON_CANNON, and INACTIVE, get no physics or input, only
		// animation. This relies on the AvAvatarState declaration order.
		if((int)pAvatar.pState >= (int)AvAvatarState.ON_CANNON ||
		   pAvatar.pState == AvAvatarState.INACTIVE)
		{
			ClearSpline();
			UpdateAnimation();
			return;
		}
		
		// Spline-carried states advance along the spline through base.Update; in CANNON,
		// horizontal input can steer. At the end, the state returns to IDLE, UI and input come
		// back, pitch and roll are cleared while yaw is kept, and camera collision is re-enabled.
		if(pAvatar.pState == AvAvatarState.SKATE ||
		   pAvatar.pState == AvAvatarState.ON_ZIP ||
		   pAvatar.pState == AvAvatarState.CANNON ||
		   pAvatar.pState == AvAvatarState.START_ZIP)
		{
			if(pAvatar.pState == AvAvatarState.CANNON)
			{
				if(_ControlMode == AvAvatarControlMode.KEYBOARD || _ControlMode == AvAvatarControlMode.BOTH)
				{
					mRotation = Input.GetAxis("Horizontal");
					mRotation *= mCurrentStateData._RotSpeed * Time.deltaTime;
					transform.Rotate(0.0f, mRotation, 0.0f);
				}
			}
			
			base.Update();
			
			if(mEndReached)
			{
				ClearSpline();
				if(pAvatar.pState == AvAvatarState.ON_ZIP)
				{
					// The zip line's carrier object is the avatar's parent; it is detached first
					// so destroying it does not take the avatar with it.
					if(pAvatar.pObject.transform.parent != null)
					{
						Transform t = pAvatar.pObject.transform.parent;
						pAvatar.pObject.transform.parent = null;
						Destroy(t.gameObject);
					}
				}
				if(pAvatar.pState == AvAvatarState.CANNON)
				{
					if(pAvatar.pAvatarCam)
					{
						pAvatar.pAvatarCam.SendMessage("ResetSpeed", null, SendMessageOptions.DontRequireReceiver);
					}
					SnChannel.StopPool("SFX_Pool");
				}
				pAvatar.pState = AvAvatarState.IDLE;
				pAvatar.SetUIActive(true);
				pAvatar.pInputEnabled = true;
				pAvatar.pObject.transform.localEulerAngles = new Vector3(0.0f, pAvatar.pObject.transform.localEulerAngles.y, 0.0f);
				if(pAvatar.pAvatarCam)
				{
					CaAvatarCam cam = (CaAvatarCam)pAvatar.pAvatarCam.GetComponent("CaAvatarCam");
					cam._IgnoreCollision = false;
				}
			}
			UpdateAnimation();
			return;
		}
		
		// Skate down hill
		if((OnGround() && mGroundCollisionNormal.magnitude != 0.0f && mCurrentStateData._Gravity < 0.0f &&
		   mGroundCollisionNormal.y < 0.99f))
		{
			Vector3 cross = mVelocity;
			cross.y = 0.0f;
			cross.Normalize();
			
			Vector3 dir = Vector3.Cross(mGroundCollisionNormal, cross);
			dir = Vector3.Cross(dir, mGroundCollisionNormal);
			
			if(dir.y < 0.0f)
			{
				cross = mVelocity;
				dir.y += 0.1f;
				dir *= cross.magnitude;
				
				if(mGroundCollisionNormal.y < 0.9)
				{
					dir *= 1.35f;
				}
				
				mVelocity = dir;
			}
		}
		
		if(mCurrentStateData != null)
		{
			// Gravity is applied twice as strongly during ATTACK, so the drop comes faster.
			if (pAvatar.pState == AvAvatarState.ATTACK)
				{ 
					mVelocity.y += mCurrentStateData._Gravity * Time.deltaTime * 2.0f;
				} 
				
				else
				{
					mVelocity.y += mCurrentStateData._Gravity * Time.deltaTime;
				}
		}
		
		// With input disabled, only a scripted spline moves the avatar. In BOTH mode, any keyboard
		// movement or jump cancels a click path before the keyboard update runs.
		if(!pAvatar.pInputEnabled)
		{
			UpdateSpline();
		}
		else if(_ControlMode == AvAvatarControlMode.MOUSE)
		{
			MouseUpdate();
		}
		else if(_ControlMode == AvAvatarControlMode.KEYBOARD)
		{
			KeyboardUpdate();
		}
		else if(_ControlMode == AvAvatarControlMode.BOTH)
		{
			MouseUpdate();
			
			if(Input.GetAxis("Horizontal") != 0.0f || Input.GetAxis("Vertical") != 0.0f || Input.GetButton("Jump"))
			{
				if(mSpline != null)
				{
					ClearSpline();
				}
			}
			KeyboardUpdate();
		}

		// Input handling can change the state, so the check repeats before moving.
		if((int)pAvatar.pState >= (int)AvAvatarState.ON_CANNON ||
		   pAvatar.pState == AvAvatarState.INACTIVE)
		{
			UpdateAnimation();
			return;
		}
		Vector3 deltaDisplacement = mVelocity * Time.deltaTime;
		
		mForwardCollisionNormal = Vector3.zero;
		// Cleared right before Move so they hold only the hits reported during this Move.
		mGroundCollisionNormal = Vector3.zero;
		
		collisionFlags = mController.Move(deltaDisplacement);
		
		// Hitting a wall stops upward motion and ends the held-jump boost.
		if((collisionFlags & CollisionFlags.Sides) != 0)
		{
			if(mVelocity.y > 0.0f)
			{
				mVelocity.y = 0.0f;
			}
			mJumpButtonTime = 0.0f;
		}
		
		if((collisionFlags & CollisionFlags.Below) != 0)
		{
			// Recorded for OnGround's grace period.
			mLastTimeOnGround = Time.time;
			if(mForwardCollisionNormal.magnitude != 0.0f)
			{
				// Side collision normal
				Vector3 fwd = Vector3.Cross(Vector3.Cross(mForwardCollisionNormal, Vector3.up), mForwardCollisionNormal);
				fwd.Normalize();
				fwd *= (mCurrentStateData._Gravity * Time.deltaTime + mVelocity.y);
				
				mVelocity.y = 0.0f;
				mVelocity += fwd;
				
				collisionFlags = mController.Move(mVelocity * Time.deltaTime);
				mCanJump = false;
			}
			else
			{				
				mCanJump = true;
			}
			
			if(pAvatar.pSubState == AvAvatarSubState.SWIMMING)
			{
				// This reads mWaterObject, which CheckSwim set on entering the water.
				Vector3 wp = mWaterObject.transform.position;
				
				if(wp.y - transform.position.y <= _Height)
				{
					pAvatar.pSubState = AvAvatarSubState.NORMAL;
				}
			}
		}
		
		if(pAvatar.pState == AvAvatarState.ATTACK)
		{
			// During ATTACK, touching ground triggers the JumpBack bounce.
			if(OnGround())
			{
				JumpBack();
			}
			UpdateAnimation();
			return;
		}
		
		switch(pAvatar.pSubState)
		{
		case AvAvatarSubState.NORMAL:
		case AvAvatarSubState.DEEP_SEA:
			// On landing from a fall or jump, the land clip plays. Knockback states wait for their
			// clip to finish, then land and restore input. Otherwise, downward velocity on flat
			// ground is zeroed, and WALK or IDLE is chosen by _RestThreshold or turning. In the
			// air, the state becomes FALL unless a knockback is in progress.
			if(OnGround() && mCurrentStateData != null)
			{
				if(mVelocity.y < 0)
				{
					if( ((pAvatar.pState == AvAvatarState.FALL || mCurrentAnim == mCurrentStateData._JumpValues._JumpAnim)))
					{
						if(!pAvatar.pAnimation.IsPlaying("Land"))
						{
							mCurrentAnim = mCurrentStateData._JumpValues._LandAnim;
							pAvatar.PlayAnim(mCurrentStateData._JumpValues._LandAnim, WrapMode.ClampForever);
						}
					}
				}
				
				if(pAvatar.pState == AvAvatarState.JUMP_BACK || pAvatar.pState == AvAvatarState.STUNNED)
				{
					if(mVelocity.y < 0)
					{
						if(!pAvatar.pAnimation[mCurrentAnim] || pAvatar.pAnimation[mCurrentAnim].normalizedTime > 1.0f)
						{
							mCurrentAnim = mCurrentStateData._JumpValues._LandAnim;
							pAvatar.PlayAnim(mCurrentStateData._JumpValues._LandAnim, WrapMode.ClampForever);
						
							pAvatar.pInputEnabled = true;
							mVelocity = Vector3.zero;
	
						}
						else
						{
							// Leaves the switch early, skipping WALK/IDLE selection while the
							// knockback is still playing.
							break;
						}
					}
					else
					{
						break;
					}
				}
				else if(mVelocity.y < 0.0f && (collisionFlags & CollisionFlags.Below) != 0 && mForwardCollisionNormal.magnitude == 0.0f)
				{
					mVelocity.y = 0.0f;						
				}
				
				if(mVelocity.magnitude > mCurrentStateData._RestThreshold || mRotation != 0.0f)
				{
					pAvatar.pState = AvAvatarState.WALK;
					mIsSleeping = false;
				}					
				else if(pAvatar.pState != AvAvatarState.IDLE)
				{
					pAvatar.pState = AvAvatarState.IDLE;
				}
			}
			else if(pAvatar.pState != AvAvatarState.JUMP_BACK && pAvatar.pState != AvAvatarState.STUNNED)
			{
				pAvatar.pState = AvAvatarState.FALL;
			}
			break;
		case AvAvatarSubState.SWIMMING:
		case AvAvatarSubState.FLYING:
		default:
			// Swimming, flying and the remaining substates have no ground test; only speed or
			// turning chooses WALK over IDLE.
			if(mCurrentStateData != null)
			{
				if(mVelocity.magnitude > mCurrentStateData._RestThreshold || mRotation != 0.0f)
				{
					pAvatar.pState = AvAvatarState.WALK;
					mIsSleeping = false;
				}
				else if(pAvatar.pState != AvAvatarState.IDLE)
				{
					pAvatar.pState = AvAvatarState.IDLE;
				}
			}
			else if(pAvatar.pState != AvAvatarState.IDLE)
			{
				pAvatar.pState = AvAvatarState.IDLE;
			}
			break;
		}
		
		UpdateAnimation();
	}
	
	/// <summary>
	/// Follows a scripted path while input is disabled. At its end, it brings back the toolbar,
	/// clickable objects, input and camera collision.
	/// </summary>
	public void UpdateSpline()
	{
		if(mSpline != null)
		{
			base.Update();
			
			if(mEndReached)
			{
				ClearSpline();
				if(pAvatar.pToolbar)
				{
					pAvatar.pToolbar.gameObject.active = true;
				}
				ObClickable.pGlobalActive = true;
				pAvatar.pInputEnabled = true;
				if(pAvatar.pAvatarCam)
				{
					CaAvatarCam cam = (CaAvatarCam)pAvatar.pAvatarCam.GetComponent("CaAvatarCam");
					cam._IgnoreCollision = false;
				}
			}			
		}
	}

    public void UpdateInvincibility()
    {
		if(pInvincible)
		{
			mInvincibleTime -= UnityEngine.Time.deltaTime;
			// The countdown crosses into the fast-flash phase at a third of the duration: with 5
			// s, flashing speeds to 0.05 s once less than 1.65 s remains.
			if(mInvincibleTime < 0.0f)
			{
				pInvincible = false;
			}			
			else if(mInvincibleTime < _InvincibleTime * 0.33f)
			{
				SetFlashInterval(0.05f);
			}
		}

		// Each time the timer runs out, every child renderer's visibility is inverted and the
		// timer reloads from mFlashingInterval.
		if(mFlashingTimer > 0.0f)
        {
            mFlashingTimer -= Time.deltaTime; 

            // Turn visibility off/on if flashing timer is active
            if (mFlashingTimer <= 0.0f)
            {            
                Component[] rs = GetComponentsInChildren(typeof(Renderer));
                foreach(Component c in rs)
                {
                Renderer r = (Renderer) c;

                    r.enabled = !r.enabled;

                }
                mFlashingTimer = mFlashingInterval;
            }
        }
    }
	
	/// <summary>
	/// Called by the CharacterController during Move. It notifies the hit object, parents the
	/// avatar to objects tagged Platform so it rides them, sorts upward-facing normals into steep
	/// or walkable, and pushes non-kinematic rigidbodies.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		hit.gameObject.SendMessage("OnAvatarCollide", gameObject, SendMessageOptions.DontRequireReceiver);
		
		if(hit.gameObject.tag == "Platform")
		{
			pAvatar.pObject.transform.parent = hit.gameObject.transform;
			mPlatformHitTime = Time.time;
		}
		
		// Side collisions
		if(hit.normal.y > 0.0f)
		{
			float a = Vector3.Angle(hit.normal, Vector3.up);
			// A normal 60° from up with a 45° slope limit counts as forward; one 30° from up
			// counts as ground. While a path is active, SetSpline sets the limit to 90, so every
			// upward normal counts as ground.
			if(a - mController.slopeLimit > 0.01)
			{
				mForwardCollisionNormal += hit.normal;
				mForwardCollisionNormal.Normalize();
			}
			else
			{
				mGroundCollisionNormal += hit.normal;
				mGroundCollisionNormal.Normalize();
			}
		}
		
		// Added push power
		Rigidbody body = hit.rigidbody;
		if (body && !body.isKinematic)
        {
			// Only pushes when the avatar is not moving steeply down onto the body. The push sets
			// the body's horizontal velocity outright rather than adding to it.
			if(hit.moveDirection.y >= -0.3f)
			{
				Vector3 forceV = new Vector3(hit.moveDirection.x, 0.0f, hit.moveDirection.z);
	            body.velocity = forceV * mCurrentStateData._PushPower;
				hit.gameObject.SendMessage("OnPushed", gameObject, SendMessageOptions.DontRequireReceiver);
			}
        }
	}

	void OnCollisionEnter( Collision iCollision )
	{
	}

	void OnTriggerEnter(Collider c)
	{
		CheckSwim(c);
	}

	void OnTriggerStay(Collider c)
	{
		CheckSwim(c);
	}

	void CheckSwim(Collider c)
	{
		// Runs on both trigger enter and stay, so wading deeper into water already entered still
		// starts swimming.
		int l = LayerMask.NameToLayer("Water");
		if(c.gameObject.layer == l && pAvatar.pSubState != AvAvatarSubState.SWIMMING)
		{
			Vector3 wp = c.transform.position;
			if(wp.y - transform.position.y > _Height)
			{
				if(pAvatar.pState == AvAvatarState.JUMP_BACK || pAvatar.pState == AvAvatarState.STUNNED || pAvatar.pState == AvAvatarState.ATTACK)
				{
					// Forcing IDLE ends knockback or attack, so input that those states disabled
					// is restored.
					pAvatar.pInputEnabled = true;
				}
				pAvatar.pState = AvAvatarState.IDLE;
				pAvatar.pSubState = AvAvatarSubState.SWIMMING;
				// Clears the recorded clip so UpdateAnimation picks a fresh one for swimming.
				mCurrentAnim = "none";
				mWaterObject = c.gameObject;
			}
		}
	}

	void OnTriggerExit(Collider c)
	{
		// Only the water volume that started swimming can end it.
		if(pAvatar.pSubState == AvAvatarSubState.SWIMMING && c.gameObject == mWaterObject)
		{
			pAvatar.pSubState = AvAvatarSubState.NORMAL;
		}
	}

	public void OnEnemyCollide(GameObject enemy)
	{
	}


	
	public void JumpBack()
	{
		mIsSleeping = false;
		pAvatar.pState = AvAvatarState.JUMP_BACK;
		// The upward speed reaches a height of _JumpBack.y, plus _JumpBack.z along the avatar's
		// forward; a negative z moves it backward.
		mVelocity = 
			Vector3.up * GetJumpVelocity(mCurrentStateData._JumpBack.y) + 
			pAvatar.pObject.transform.forward * mCurrentStateData._JumpBack.z;
	}

	public void Collect(GameObject coolectObject)
	{
	}
	
	public void TakeHit(int damage, Vector3 force, Transform t)
	{
		// A hit is ignored while invincible, while inactive, and during the first 10% of the
		// jump-back clip. Otherwise, the toolbar gets -damage, health drops but not below 0, and
		// invincibility starts. Swimming avatars take no knockback.
		if(!pInvincible)
		{
			if(pAvatar.pState == AvAvatarState.INACTIVE)
			{
				return;
			}
			
			if(pAvatar.pState == AvAvatarState.JUMP_BACK &&
				pAvatar.pAnimation[mCurrentAnim].normalizedTime < 0.1)
			{
				return;
			}

		    if(pAvatar.pToolbar != null)
			{
				pAvatar.pToolbar.SendMessage("UpdateHealth", -damage, SendMessageOptions.DontRequireReceiver);
			}

            
			if(_Health._CurrentHealth > 0)
			{
			    _Health._CurrentHealth = Mathf.Max(0, _Health._CurrentHealth - damage);
			}
			
			pInvincible = true;
			
			GenerateCoins();

			if(pAvatar.pSubState == AvAvatarSubState.SWIMMING)
			{
				return;
			}
			
			// Goto hit state
			mIsSleeping = false;
			pAvatar.pState = AvAvatarState.STUNNED;
			pAvatar.pInputEnabled = false;
			
			// Check if behind
			if(transform.InverseTransformDirection(mVelocity).z < 0.0f)
			{
				force.x *= -1.0f;
				force.z *= -1.0f;
			}

			if(t != null)
			{
				// With a hitter transform, a near-still avatar is pushed along the force in the
				// hitter's space. A moving avatar facing at least 135° away from the hitter's
				// forward, roughly head-on, is pushed back along its own reversed axes.
				if(mVelocity.magnitude < mCurrentStateData._RestThreshold)
				{
					mVelocity = t.TransformDirection(force);					
				}
				else
				{
					float dif = Vector3.Angle(transform.forward, t.forward);
					if(dif >= 135.0f)
					{
						mVelocity = transform.TransformDirection(force) * -1.0f;
						// Negation also flips y, so it is restored: local force (0,5,-8) becomes
						// (0,-5,8) and then (0,5,8), keeping the knockback upward.
						mVelocity.y = -mVelocity.y;
					}
					else
					{
						mVelocity = t.TransformDirection(force);															
					}
				}
			}
			else
			{
				mVelocity = transform.TransformDirection(force) * -1.0f;
				mVelocity.y = -mVelocity.y;
			}
		}
	}
	
	void GenerateCoins()
	{
	}
	
	/// <summary>
	/// Picks the clip for the current state, starting a clip only when it differs from
	/// mCurrentAnim. It also runs IDLE fidget and face-in timing, then makes per-substate height
	/// and pitch adjustments.
	/// </summary>
	void UpdateAnimation()
	{
		if(mCurrentStateData == null)
		{
			return;
		}
		
		Animation avAnimation = pAvatar.pAnimation;
		
		switch(pAvatar.pState)
		{
		case AvAvatarState.INACTIVE:
			return;
		case AvAvatarState.IDLE:
			// When the fidget timer expires, an unrotated avatar plays the face-in clip and is
			// marked sleeping, while an already turned one plays a random fidget. The next wait is
			// a random value in the min–max range plus the clip length.
			mFidgetTime -= Time.deltaTime;
			if(mFidgetTime < 0.0f)
			{
				// Face In
				if(mCurrentStateData._StateAnims._FaceIn != "")
				{
					if(_MainRoot && _MainRoot.localEulerAngles.y == 0.0f)
					{
						mCurrentAnim = mCurrentStateData._StateAnims._FaceIn;
						pAvatar.PlayAnim(mCurrentAnim);
						mFidgetTime = UnityEngine.Random.Range(mCurrentStateData._FidgetTimeMin, mCurrentStateData._FidgetTimeMax) 
							+ avAnimation[mCurrentAnim].length;
						
						mIsSleeping = true;
					}
					else
					{
						// Select random fidget if any exist
						if(mCurrentStateData._StateAnims._Fidgets.Length > 0)
						{
							mCurrentAnim = mCurrentStateData._StateAnims._Fidgets[UnityEngine.Random.Range(0, mCurrentStateData._StateAnims._Fidgets.Length)];
							pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
							mFidgetTime = UnityEngine.Random.Range(mCurrentStateData._FidgetTimeMin, mCurrentStateData._FidgetTimeMax) 
								+ avAnimation[mCurrentAnim].length;
						}
						else
						{
							mFidgetTime = UnityEngine.Random.Range(mCurrentStateData._FidgetTimeMin, mCurrentStateData._FidgetTimeMax);
						}
					}
				}
				else
				{
					mFidgetTime = UnityEngine.Random.Range(mCurrentStateData._FidgetTimeMin, mCurrentStateData._FidgetTimeMax);
				}				
			}
			else if(mCurrentAnim == mCurrentStateData._StateAnims._FaceIn)
			{
				// While face-in plays, the root's yaw eases toward 180° at a rate of 5 per second.
				// Once it ends, yaw snaps to 180 and the face idle loops.
				if(avAnimation.IsPlaying(mCurrentAnim))
				{
					if(_MainRoot)
					{
						_MainRoot.localEulerAngles = Vector3.Lerp(_MainRoot.localEulerAngles, 
							Vector3.up * 180.0f, Time.deltaTime * 5.0f);
					}
				}
				else
				{
					if(_MainRoot)
					{
						_MainRoot.localEulerAngles = new Vector3(_MainRoot.localEulerAngles.x, 180.0f, _MainRoot.localEulerAngles.z);
					}
					mCurrentAnim = mCurrentStateData._StateAnims._FaceIdle;
					pAvatar.PlayAnim(mCurrentAnim, 0.0f, 0.0f, WrapMode.Loop, 1.0f);
				}
			}
			else if(Array.IndexOf<string>(mCurrentStateData._StateAnims._Fidgets, mCurrentAnim) != -1)
			{
				// normalizedTime above 1 means a ClampForever clip has finished. A missing clip
				// counts as finished too.
				if(!avAnimation[mCurrentAnim] || avAnimation[mCurrentAnim].normalizedTime > 1.0f)
				{
					mCurrentAnim = mCurrentStateData._StateAnims._FaceIdle;
					pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
				}
			}
			else if(mCurrentAnim == mCurrentStateData._JumpValues._LandAnim)
			{
				if(!avAnimation[mCurrentAnim] || avAnimation[mCurrentAnim].normalizedTime > 1.0f)
				{
					mCurrentAnim = mCurrentStateData._StateAnims._Idle;
					pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
				}
			}
			else if(mCurrentAnim != mCurrentStateData._StateAnims._Idle && mCurrentAnim != mCurrentStateData._StateAnims._FaceIdle &&
				mCurrentAnim != mCurrentStateData._JumpValues._JumpAnim)
			{
				mCurrentAnim = mCurrentStateData._StateAnims._Idle;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
			}
			break;
		case AvAvatarState.WALK:
			// Local forward speed chooses idle, walk or run, and the walk or run speed scales the
			// clip. Forward 2 with _WalkAnimScale 0.5 gives speed 1, and backward movement gives a
			// negative speed. A new clip is sent with Animate; for the same clip, only the Speed
			// bit (8) is sent to update its rate.
			if(mCurrentAnim != mCurrentStateData._JumpValues._JumpAnim)
			{
				Vector3 localVel = transform.InverseTransformDirection(mVelocity);
				float forward = localVel.z;
				float abs_forward = Mathf.Abs(forward);
				if(abs_forward <= mCurrentStateData._RestThreshold)
				{
					if(mCurrentAnim != mCurrentStateData._StateAnims._Idle)
					{
						mCurrentAnim = mCurrentStateData._StateAnims._Idle;
						pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
					}
				}
				else if(abs_forward < mCurrentStateData._WalkThreshold)
				{
					AvAvatarAnimation aa = new AvAvatarAnimation(mCurrentStateData._StateAnims._Walk);
					aa.mSpeed = forward * mCurrentStateData._WalkAnimScale;
						
					if(mCurrentAnim != mCurrentStateData._StateAnims._Walk)
					{	
						mCurrentAnim = mCurrentStateData._StateAnims._Walk;
						aa.mWrapMode = WrapMode.Loop;
						BroadcastMessage("Animate", aa, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						aa.mEnabledSettings = 8;
						BroadcastMessage("UpdateAnimationSettings", aa, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					AvAvatarAnimation aa = new AvAvatarAnimation(mCurrentStateData._StateAnims._Run);
					aa.mSpeed = forward * mCurrentStateData._RunAnimScale;
					// Run-left or run-right variants are used, if configured, according to the
					// sign of this frame's turn.
					if(mRotation < 0.0f && mCurrentStateData._StateAnims._RunLeft != "")
					{
						if(mCurrentAnim != mCurrentStateData._StateAnims._RunLeft)
						{	
							string name = mCurrentStateData._StateAnims._RunLeft;
							mCurrentAnim = name;
							aa.mName = name;
							aa.mWrapMode = WrapMode.Loop;
							BroadcastMessage("Animate", aa, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							aa.mEnabledSettings = 8;
							BroadcastMessage("UpdateAnimationSettings", aa, SendMessageOptions.DontRequireReceiver);
						}						
					}
					else if(mRotation > 0.0f && mCurrentStateData._StateAnims._RunRight != "")
					{
						if(mCurrentAnim != mCurrentStateData._StateAnims._RunRight)
						{	
							string name = mCurrentStateData._StateAnims._RunRight;
							mCurrentAnim = name;
							aa.mName = name;
							aa.mWrapMode = WrapMode.Loop;
							BroadcastMessage("Animate", aa, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							aa.mEnabledSettings = 8;
							BroadcastMessage("UpdateAnimationSettings", aa, SendMessageOptions.DontRequireReceiver);
						}						
					}
					else if(mCurrentAnim != mCurrentStateData._StateAnims._Run)
					{	
						mCurrentAnim = mCurrentStateData._StateAnims._Run;
						aa.mWrapMode = WrapMode.Loop;
						BroadcastMessage("Animate", aa, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						aa.mEnabledSettings = 8;
						BroadcastMessage("UpdateAnimationSettings", aa, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			break;
		case AvAvatarState.FALL:
			if(mVelocity.y < 0.0f && mCurrentAnim != mCurrentStateData._JumpValues._FallAnim)
			{
				mCurrentAnim = mCurrentStateData._JumpValues._FallAnim;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
			}
			break;
		case AvAvatarState.ATTACK:
			if(mCurrentAnim != _AttackAnims[mAttackAnimIndex]._Attack)
			{
				mCurrentAnim = _AttackAnims[mAttackAnimIndex]._Attack;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
			}
			break;
		case AvAvatarState.SKATE:
			if(mCurrentAnim != "SkateNormal")
			{
				mCurrentAnim = "SkateNormal";
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
			}
			break;
		case AvAvatarState.ON_ZIP:
			if(mCurrentAnim != "ZipIdle")
			{
				mCurrentAnim = "ZipIdle";
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
			}
			break;
		case AvAvatarState.CANNON:
			// Compares the spline point 0.001 units earlier with the current height. If that point
			// is higher, the avatar is descending, so the fall clip starts once.
			if(CurrentPos > 0.0f && mCurrentAnim != mCurrentStateData._JumpValues._FallAnim)
			{
				Vector3 prevPos = Vector3.zero;
				Quaternion prevQuat = Quaternion.identity;
				mSpline.GetPosQuatByDist(CurrentPos - 0.001f, ref prevPos, ref prevQuat);
				if (prevPos.y > pAvatar.pObject.transform.position.y)
				{
					mCurrentAnim = mCurrentStateData._JumpValues._FallAnim;
					pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
				}
			}
			break;
		case AvAvatarState.JUMP_BACK:
			if(mCurrentAnim != _AttackAnims[mAttackAnimIndex]._JumpBack)
			{
				mCurrentAnim = _AttackAnims[mAttackAnimIndex]._JumpBack;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
			}
			break;
		case AvAvatarState.STUNNED:
			if(mCurrentAnim != _TakeHitAnim)
			{
				mCurrentAnim = _TakeHitAnim;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
			}
			break;
		case AvAvatarState.ON_CANNON:
			if(mCurrentAnim != mCurrentStateData._StateAnims._Idle && OnGround())
			{
				mCurrentAnim = mCurrentStateData._StateAnims._Idle;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.Loop);
			}
			break;
		case AvAvatarState.SPIN:
			if(mCurrentAnim != _AttackAnims[mAttackAnimIndex]._Spin)
			{
				mCurrentAnim = _AttackAnims[mAttackAnimIndex]._Spin;
				pAvatar.PlayAnim(mCurrentAnim, WrapMode.ClampForever);
			}
			else
			{
				// Once the spin clip finishes, the avatar moves to ATTACK with input disabled, and
				// gravity there is doubled.
				if(!avAnimation[mCurrentAnim] || avAnimation[mCurrentAnim].normalizedTime > 1.0f)
				{
					mIsSleeping = false;
					pAvatar.pState = AvAvatarState.ATTACK;
					pAvatar.pInputEnabled = false;
				}
			}
			break;
		case AvAvatarState.END_CANNON:
			if(mCurrentAnim != "ReactPos01")
			{
				mCurrentAnim = "ReactPos01";
				pAvatar.PlayAnim(mCurrentAnim);
			}
			else
			{
				// The END_CANNON reaction clip plays once, then the avatar goes INACTIVE.
				if(!avAnimation.IsPlaying(mCurrentAnim))
				{
					pAvatar.pState = AvAvatarState.INACTIVE;
				}
			}
			break;
		}
		
		// While swimming, the avatar rises toward the water level minus the state's _Height, by at
		// most deltaTime units per frame. A 0.5 gap at dt 0.02 closes 0.02 per frame.
		if(pAvatar.pSubState == AvAvatarSubState.SWIMMING)
		{
			Vector3 wp = mWaterObject.transform.position;
			if(wp.y > pAvatar.GetPosition().y + mCurrentStateData._Height)
			{
				float h = mWaterObject.transform.position.y - (pAvatar.GetPosition().y + mCurrentStateData._Height);
				if(h > Time.deltaTime)
				{
					h = Time.deltaTime;
				}
				mController.Move(new Vector3(0.0f, h, 0.0f));
			}
		}
		else if(pAvatar.pSubState == AvAvatarSubState.FLYING)
		{
			Vector3 localVel = transform.InverseTransformDirection(mVelocity);
			float forward = localVel.z;
			// When flying forward, the root pitches 5° per unit of forward speed, so 6 gives 30°.
			if(forward > 0.0f)
			{
				Vector3 cRot = _MainRoot.localEulerAngles;
				cRot.x = forward * 5.0f;
				_MainRoot.localEulerAngles = cRot;
			}

		}
		else if(pAvatar.pSubState == AvAvatarSubState.SCUBA)
		{
			// In SCUBA, the avatar is held _Height above the ground below. This is skipped when
			// the ground query returns negative infinity.
			float h = UtUtilities.GetGroundHeight(transform.position, float.PositiveInfinity);
			if(h != float.NegativeInfinity)
			{
				float my = h + mCurrentStateData._Height - transform.position.y;
				mController.Move(new Vector3(0.0f, my, 0.0f));
			}
		}
	}
	
	/// <summary>
	/// Grounded means the last Move touched below, or the avatar did so within the
	/// _TimeSinceOnGround grace period, for example 0.2 s, so jumps still work just after stepping
	/// off an edge. It is always true without state data.
	/// </summary>
	public bool OnGround()
	{
		if(mCurrentStateData != null)
		{
			return ((collisionFlags & CollisionFlags.Below) != 0 || 
					Time.time - mLastTimeOnGround < mCurrentStateData._JumpValues._TimeSinceOnGround);
		}
		return true;
	}
	
	float GetJumpVelocity(float height)
	{
		// Launch speed for a height h under |g|: v = sqrt(2|g|h).
		return Mathf.Sqrt(height * Mathf.Abs (mCurrentStateData._Gravity) * 2.0f);
	}
	
	public void ClearSpline()
	{
		if(mSpline != null)
		{
			SetSpline(null);
		}
	}
	
	/// <summary>
	/// Any path change removes leftover nav markers, found by prefab name. Setting a path raises
	/// the slope limit to 90 and step offset to 0.65 so the path can be followed. Clearing restores
	/// the saved limits and drops velocity and the activation target.
	/// </summary>
	public override void SetSpline(Spline sp)
	{
		base.SetSpline(sp);
		
		// Delete any nav target prefabs that remain
		if(mProperties._NavTarget != null)
		{
			GameObject go = GameObject.Find(mProperties._NavTarget.name);
			if(go)
			{
				Destroy (go);
			}
		}
		
		// Delete any nav arrow prefabs that remain
		if(mProperties._NavArrow != null)
		{
			GameObject go = GameObject.Find(mProperties._NavArrow.name);
			if(go)
			{
				Destroy (go);
			}
		}
		
		if(sp != null)
		{
			mController.slopeLimit = 90.0f;
			mController.stepOffset = 0.65f;
		}
		else
		{
			mController.slopeLimit = mSlopeLimit;
			mController.stepOffset = mStepOffset;
			mVelocity = Vector3.zero;
			mActivateObject = null;
		}
	}
	
	public override void SetPosOnSpline(float p)
	{
		// For skate, cannon and zip start, the base placement is measured and then undone, and the
		// offset is applied through Move so collisions still happen.
		if(pAvatar.pState == AvAvatarState.SKATE ||
		    pAvatar.pState == AvAvatarState.CANNON ||
			pAvatar.pState == AvAvatarState.START_ZIP)		    
		{
			Vector3 prevPos = transform.position;
			base.SetPosOnSpline(p);
			Vector3 offset = transform.position - prevPos;
			transform.position = prevPos;
			mController.Move(offset);
		}
		else if(pAvatar.pState == AvAvatarState.ON_ZIP)
		{
			// On a zip line, the carrier parent is placed and oriented on the spline, and the
			// avatar rides along with it.
			if(pAvatar.pObject.transform.parent != null)
			{
				CurrentPos = p;
				Vector3 pos = Vector3.zero;
				Quaternion quat = Quaternion.identity;
				CurrentPos = mSpline.GetPosQuatByDist(CurrentPos, ref pos, ref quat);
				pAvatar.pObject.transform.parent.position = pos;
				pAvatar.pObject.transform.parent.rotation = quat;
			}
			else
			{
				base.SetPosOnSpline(p);
			}
		}
		else
		{
			// Click-path walking only turns toward the next spline point and sets horizontal
			// velocity to that distance per frame; Update's Move does the actual movement. 0.1
			// units at dt 0.02 gives 5 units per second.
			CurrentPos = p;
			Vector3 pos = Vector3.zero;
			Quaternion quat = Quaternion.identity;
			CurrentPos  = mSpline.GetPosQuatByDist(CurrentPos, ref pos, ref quat);
			Vector3 diffPos = pos - transform.position;
			diffPos.y = 0.0f;
			quat = Quaternion.LookRotation(diffPos);
			transform.rotation = quat;
			mVelocity.x = diffPos.x / Time.deltaTime;
			mVelocity.z = diffPos.z / Time.deltaTime;
		}
	}
}
