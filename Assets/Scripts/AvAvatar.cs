/*
 * Wraps the GameObject it sits on as the avatar, and reports state, substate, position and
 * activation changes to that object's components through SendMessage. Every teleport path ends in
 * SetPosition, which moves the transform and then sends OnSetPosition. SetActive switches the
 * avatar, toolbar, camera and ObClickable.pGlobalActive together. SetOnlyAvatarActive and
 * SetUIActive each switch only part of that set. Each PlayAnim overload builds an
 * AvAvatarAnimation and broadcasts it as "Animate" to the object and all its children.
 */
using UnityEngine;

public class AvAvatar : MonoBehaviour
{
	private AvAvatarState mState;
	private AvAvatarSubState mSubState;

	/// <summary>
	/// Written only by the pState setter, so assigning the same state twice leaves it equal to
	/// mState.
	/// </summary>
	private AvAvatarState mPrevState;

	private GameObject mAvatarCam = null;
	private GameObject mToolbar = null;

	private bool mInputEnabled = true;

	/// <summary>
	/// pStartLocation reads this through an implicit conversion to string and writes it through
	/// pValue; the starting value is null.
	/// </summary>
	private PersistString mStartLocation = new PersistString("Av_mStartLocation", null);

	public GameObject pObject
	{
		get { return gameObject; }
	}

	public AvAvatarState pState
	{
		get { return mState; }
		set 
		{ 
			// The old state is saved before it is overwritten, so OnSetState receivers can read
			// pPrevState; the message carries null, so receivers must read pState themselves.
			mPrevState = mState;
			mState = value;
			pObject.SendMessage("OnSetState", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public AvAvatarSubState pSubState
	{
		get { return mSubState; }
		set
		{
			// Unlike pState, the old substate is not stored in a field; it reaches receivers only
			// as the OnSetSubState argument.
			AvAvatarSubState prevSubState = mSubState;
			mSubState = value; 
			pObject.SendMessage("OnSetSubState", prevSubState, SendMessageOptions.DontRequireReceiver);
		}
	}

	public AvAvatarState pPrevState
	{
		get { return mPrevState; }
	}

	public GameObject pAvatarCam
	{
		get { return mAvatarCam; }
		set { mAvatarCam = value; }
	}

	public GameObject pToolbar
	{
		get { return mToolbar; }
		set { mToolbar = value; }
	}

	public bool pInputEnabled
	{
		get { return mInputEnabled; }
		set { mInputEnabled = value; }
	}

	public Animation pAnimation
	{
		get 
		{ 
			// The component is searched again on every read, and the first Animation found on the
			// object or its children is returned.
			if ( pObject != null ) 
				return (Animation)pObject.GetComponentInChildren(typeof(Animation));
			else
				return null;
		}
	}

	public string pStartLocation
	{
		get { return mStartLocation; }
		set { mStartLocation.pValue = value; }
	}

	public void SetPosition( Transform t ) 
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		// Position and rotation are copied, but scale is not, and OnSetPosition fires only after
		// both are set.
		pObject.transform.position = t.position;
		pObject.transform.rotation = t.rotation;
		pObject.SendMessage("OnSetPosition", null, SendMessageOptions.DontRequireReceiver);
	}

	public void SetPosition( Vector3 position ) 
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		// The rotation is left as it was.
		pObject.transform.position = position;
		pObject.SendMessage("OnSetPosition", null, SendMessageOptions.DontRequireReceiver);
	}

	public Vector3 GetPosition()
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return Vector3.zero;
		}
		return pObject.transform.position;
	}

	public bool TeleportToNPC( GameObject inNPC, bool useEffect )
	{
		return false;
	}

	public bool TeleportToObject( string inObjectName )
	{
		GameObject target = GameObject.Find(inObjectName);
		// Unity's bool conversion of the found object makes a missing name return false with no
		// move.
		return target && TeleportToObject(target);
	}

	public bool TeleportToObject( GameObject inObject )
	{
		// The avatar ends up facing the same way as the target's forward axis.
		TeleportTo( inObject.transform.position, inObject.transform.forward );
		return true;
	}

	public void TeleportTo( Vector3 inPosition )
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		
		SetPosition( inPosition );
	}

	public void TeleportTo( Vector3 inPosition, Vector3 inDirection )
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		// The position is set first, so OnSetPosition receivers still see the old facing before
		// the direction below is applied.
		TeleportTo( inPosition );
		pObject.transform.forward = inDirection;	
	}

	/**
	 * Enables or disables the avatar object, if the avatar object is not null
	 */
	public void SetActive( bool inActive )
	{
		if ( pObject != null ) 
		{
			// When activating, the object is switched on before OnActivate(true) is sent; when
			// deactivating, OnActivate(false) goes out while the object is still active.
			if (inActive)
			{
				pObject.SetActiveRecursively(true);
				pObject.SendMessage("OnActivate", true, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				pObject.SendMessage("OnActivate", false, SendMessageOptions.DontRequireReceiver);
				pObject.SetActiveRecursively(false);
			}
		}

		// Outside the "AdvWii_Intro" level the toolbar follows inActive; in that level the next
		// block always switches it off, even when inActive is true.
		if (pToolbar != null  && RsResourceManager.pLastLevel != "AdvWii_Intro")
		{
			pToolbar.SetActiveRecursively(inActive);
			
		}
		
		if( pToolbar != null && RsResourceManager.pLastLevel == "AdvWii_Intro" )
		{
			pToolbar.SetActiveRecursively(false);
			
		}
		
		// Only the camera object's own active flag is set, not its children's.
		if (pAvatarCam != null)
			pAvatarCam.active = inActive;
		
		
		// This runs even when the avatar object is null.
		ObClickable.pGlobalActive = inActive;
	}

	/// <summary>
	/// Uses the same activation order as SetActive, but leaves the toolbar, camera and clickables
	/// as they are.
	/// </summary>
	public void SetOnlyAvatarActive (bool inActive)
	{
		if (pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		if (inActive)
		{
			pObject.SetActiveRecursively(true);
			pObject.SendMessage("OnActivate", true, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			pObject.SendMessage("OnActivate", false, SendMessageOptions.DontRequireReceiver);
			pObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Switches the toolbar and clickables without the "AdvWii_Intro" check, and leaves the avatar
	/// and camera untouched.
	/// </summary>
	public void SetUIActive(bool inActive)
	{
			Debug.Log("pToolbar is "+pToolbar);
		if (pToolbar != null)
		{
			pToolbar.SetActiveRecursively(inActive);
			Debug.Log("pToolbar issss "+pToolbar);
		}
		
		Debug.Log ("SetUIActive IS TRUE " + inActive);
		
		ObClickable.pGlobalActive = inActive;
	}

	public void PlayAnim( string inAnimName )
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName);
		// The broadcast reaches every component on the object and its children that has an Animate
		// method; the other settings come from the one-argument constructor.
		pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);
	}

	public void PlayAnim( string inAnimName, WrapMode inWrapMode )
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName);
		// Only the wrap mode is overridden after construction.
		anim.mWrapMode = inWrapMode;
		pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);
	}
	
	public void PlayAnim( string inAnimName, float offset, float fadelength, WrapMode wrapmode, float speed)
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName, offset, fadelength, wrapmode, speed);
		pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);	
	}
	
	public void PlayAnim( string inAnimName, float offset, float fadelength, WrapMode wrapmode, float speed, int layer)
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName, offset, fadelength, wrapmode, speed, layer);
		pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);	
	}
	
	/// <summary>
	/// The same as the overload above, with a parts array also passed to the constructor.
	/// </summary>
	public void PlayAnim( string inAnimName, float offset, float fadelength, WrapMode wrapmode, float speed, int layer, string[] parts)
	{
		if ( pObject == null )
		{
			Debug.Log("ERROR: Avatar object is null!!");
			return;
		}
		AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName, offset, fadelength, wrapmode, speed, layer, parts);
		pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);	
	}
}
