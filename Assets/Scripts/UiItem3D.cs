using UnityEngine;
using System;

public class UiItem3D : UiItem
{
	public Transform			mObject;			// 3D Object to move and rotate.
	private bool				mSavedVisibility;	// Used to handle save/restore state.

	private bool				mFaceCamera = true;	// Force the object to appear upright.
	private bool				mOn2D = true;		// This is attached to 3d object in 2d udi.
	private bool				mDestroyObject = true;	// Destroy object requested upon clear.

	// General constructor (used with projecttxt for object anywhere with in 2d UIinterface).
	public UiItem3D(Transform obj, float px, float py, int priority) : base(px, py, priority)
	{
		mItemInfo._Type = UiItemType.ITEM3D;
		mObject = obj;
		UtUtilities.SetObjectCastShadow( obj, false );
		UtUtilities.SetObjectReceiveShadow ( obj, false );
		mItemInfo._Invisible = false;
		
		if(mObject == null)
		{
			Debug.LogError("3D UiItem missing 3D object resource.");
			return;
		}
		
		mOn2D = true;
	}

	// 3d constructor (used with 3d uidata, 2d items aren't supported).
	public UiItem3D(Transform obj, int priority) : base(0, 0, priority)
	{
		mItemInfo._Type = UiItemType.ITEM3D;
		mObject = obj;
		mItemInfo._Invisible = false;
		
		if(mObject == null)
		{
			Debug.LogError("3D UiItem missing 3D object resource.");
			return;
		}
		
		mOn2D = false;
	}
	
	// Control whether or not to destory the 3D object on clear.  Used to
	// maintain the same object in the editor for rapid rebuilding.
	public void SetDestroyObject(bool t)
	{
		mDestroyObject = t;
	}

	// Virtual function overides to implement custom behavior.
	public override void ClearData()
	{
		base.ClearData();
		
		if(mDestroyObject == true && mObject != null)  {
			UnityEngine.Object.Destroy(mObject.gameObject);
		}
	}



	public void SaveAndSetVisibility(bool v)
	{
		mSavedVisibility = !mItemInfo._Invisible;
		SetVisibility(v);
	}
	
	public void RestoreVisibility()
	{
		SetVisibility(mSavedVisibility);
	}
	
	
	public override void SetTexture(Texture tex)
	{
		// Use first texture.
		UtUtilities.SetObjectTexture(mObject.gameObject, 0, tex);
	}	
		
	public GameObject GetGameObject()
	{
		
		return mObject.gameObject;
	}
	
	public override void SetVisibility(bool t)

	{

		if(mItemInfo._Invisible == !t)
			return;

		mItemInfo._Invisible = !t;

		if(mObject == null)
			return;
	
		mObject.gameObject.SetActiveRecursively(t);
	}

	// Update the forward vector on the object (used to face the characters forward).
	public void SetForward(Vector3 forward)
	{
		mObject.forward = forward;
	}
	
	public void SetFaceCamera(bool FaceCamera)
	{
		mFaceCamera = FaceCamera;
	}
	
	// For 3d readout, handle movement/scaling in 3d onto the object.
	public override void Update()
	{
		if(mForceUpdate == false && IsVisible() == false)
			return;
		
		if(mObject == null)
			return;
		
		base.Update();

		if(mOn2D)
		{
			// Update object location based on the UI interfaces camera size.
			mObject.localScale = new Vector3(mItemInfo._Scale.x, mItemInfo._Scale.y, mItemInfo._Scale.x);
			
			// Position based on screen position, but with z set to 0 or 2 to bring it forward slightly for shadows.
			Vector3 p = new Vector3(0, 0, 2);
			Vector2 scrPos = GetScreenPosition();
			p.x = scrPos.x;
			p.y = Screen.height - scrPos.y; 
			mObject.position = mInterface.GetCamera().ScreenToWorldPoint(p);
			
			if(mFaceCamera == true)
			{
				// Make object always face the damn camera.
				mObject.forward = mInterface.GetCamera().transform.forward * -1;
			}
		}
	}
	
	public override bool CheckMouseState()
	{
		if(mItemInfo._Disabled || mItemInfo._NotInteractive || mItemInfo._Invisible ||
			mInterface._Disabled || mInterface._NotInteractive)
		{
			return false;
		}
		
		Ray	r = mInterface.GetCamera().ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		int layerMask = 1 << mObject.gameObject.layer;
		if(Physics.Raycast(r, out hit, 1000f, layerMask))
		{
			if(hit.transform.IsChildOf(mObject.transform))
			{
				UpdateToolTipPos();
				mInterface.SetMouseOverItem(this);
				if(Input.GetMouseButtonUp(0) && UiInterface.mClickProcessedFrame != Time.frameCount )
				{
					mInterface.SetClickedItem(this);
				}
				return true;
			}
		}

		return false;
	}	
};
