/*
 * Shows a clickable item whose texture follows its state. The normal, hover and active textures
 * come from the skin's "Button" style, or one bitmap is used for all three. SetState copies the
 * current state's texture into mItemInfo._Bitmap only when a skin is set. StartFlashing saves the
 * texture, force flags and interactivity. Update then toggles between the hover and normal
 * textures every half interval until the toggle count runs out, and StopFlashing restores the
 * saved values.
 */
using UnityEngine;

public class UiButton : UiItem 
{
	/// <summary>
	/// Time until the next toggle. A positive value also means flashing is active, as IsFlashing
	/// and StopFlashing test.
	/// </summary>
	protected float 		mFlashLoopTimer = 0.0f;
	protected float 		mFlashLoopInterval = 0.5f;
	/// <summary>
	/// Toggles left before flashing stops; a negative count is never decremented, so flashing
	/// continues until StopFlashing.
	/// </summary>
	protected int			mFlashLoopTimes = 0;

	protected bool			mOldNotInteractive = false;
	protected bool 			mFlashStateHL = false;
	
	protected Texture 		mNormalStyleTexture;
	protected Texture		mHLStyleTexture;
	protected Texture		mClickedStyleTexture;
	
	/// <summary>
	/// Snapshot taken by StartFlashing and restored by StopFlashing.
	/// </summary>
	protected Texture 		mOldTexture;
	protected bool 			mOldForceTexture;
	protected bool 			mOldForceUpdate;
	
	
	public UiButton(Texture itexture, float px, float py, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
		if(itexture != null)
			SetName(itexture.name);
		base.Initialize(itexture, px, py, priority);
		
		mItemInfo._Type = UiItemType.BUTTON;		
	}	
	
	/// <summary>
	/// A skin takes precedence over a bitmap, and a bitmap over the text rect.
	/// </summary>
	public UiButton(UiItemInfoC id)
	{
		mItemInfo = id;
		
		if(id._Skin != null)
		{
			Initialize(id._Skin, id._Pos.x, id._Pos.y, id._Priority);
		}
		else 
		if(id._Bitmap != null)
		{
			base.Initialize(id._Bitmap, id._Pos.x, id._Pos.y, id._Priority);
			Texture itexture = id._Bitmap;
			mClickedStyleTexture = mHLStyleTexture = mNormalStyleTexture = itexture;
		}
		else
			Initialize( id._TextRect,  id._Priority);
		
		// The cast selects the SetData overload for the child-carrying type.
		if(id.mHasChild)
			SetData((UiItemInfo) id);
		else
			SetData(id);
		
		mItemInfo._Type = UiItemType.BUTTON;		
		
	}
	
	public UiButton()
	{
	}
	
	
	public UiButton (Rect brect, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
		Initialize(brect,  priority);
		
		mItemInfo._Type = UiItemType.BUTTON;
	}	
	
	public UiButton(UnityEngine.GUISkin iskin, float px, float py, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
		Initialize(iskin, px, py, priority);
		
		mItemInfo._Type = UiItemType.BUTTON;		
	}	
	
	public virtual void Initialize(UnityEngine.GUISkin iskin, float px, float py, int priority)
	{
		Initialize(px, py, priority) ;
		
		mItemInfo._Skin = iskin;
		if(mItemInfo._Skin != null)
		{
			GUIStyle s = mItemInfo._Skin.GetStyle("Button");
			// Width and height change only when the normal background exists; UpdateRect runs
			// afterwards so the rect reflects them.
			if(s.normal.background != null)
			{
				mNormalStyleTexture = s.normal.background;
				mWidth = mNormalStyleTexture.width;
				mHeight = mNormalStyleTexture.height;
			}
			mHLStyleTexture = s.hover.background;
			mClickedStyleTexture = s.active.background;				
			
			SetState(UiItemState.NORMAL, true);			
		}
		
		UpdateRect();
	}
	
	//Sets the button state( highlighted, normal , clicked ) - changes the image too
	public override void SetState(UiItemState st, bool forceChange)
	{
		// An unchanged state is skipped unless forced.
		if (!forceChange && mState == st) 
			return;
		base.SetState(st, forceChange);
		// Without a skin the displayed bitmap is left untouched.
		if(mItemInfo._Skin != null)
		{
			switch(st)
			{
			case UiItemState.NORMAL: 	mItemInfo._Bitmap = mNormalStyleTexture;
				break;
			case UiItemState.HIGHLIGHT: mItemInfo._Bitmap = mHLStyleTexture;
				break;
			case UiItemState.CLICKED: 	mItemInfo._Bitmap = mClickedStyleTexture;
				break;
			}
		}
	}
	
	//Set texture preserving the current state. ( ie. If state is normal ignore the texture for highlight and clicked)
	//To be used for setting text for button based on its state
	public virtual void SetTexture(Texture tex, UiItemState st)
	{
		switch(st)
		{
		case UiItemState.NORMAL: 	mNormalStyleTexture = tex;
			break;
		case UiItemState.HIGHLIGHT: mHLStyleTexture = tex;
			break;
		case UiItemState.CLICKED: 	mClickedStyleTexture = tex;
			break;
		}
		
		// The stored texture is shown at once only if its state is the current one.
		if(st == mState) base.SetTexture(tex);
	}
	
	public UnityEngine.GUISkin GetSkin()
	{
		return mItemInfo._Skin;
	}
	
	public virtual void  SetSkin(UnityEngine.GUISkin iskin)
	{
		mItemInfo._Skin = iskin;
		
		//Sets textures from GUI Skin
		if(mItemInfo._Skin != null)
		{
			GUIStyle s = mItemInfo._Skin.GetStyle("Button");
			if(s.normal.background != null)
			{
				mNormalStyleTexture = s.normal.background;
				mWidth = mNormalStyleTexture.width;
				mHeight = mNormalStyleTexture.height;
			}
			
			mHLStyleTexture = s.hover.background;
			mClickedStyleTexture = s.active.background;				
			
			// Forced so the current state's texture is reapplied from the new skin even though the
			// state has not changed.
			SetState(mState, true);			
		}
		
		UpdateRect();
	}
	
	//		Flashes the button for a given time, number of times
	public virtual void StartFlashing(float interval,int looptimes, bool interactive)
	{
		if(mItemInfo._Skin == null)
		{
			Debug.LogError("Flashing button ["+mItemInfo._Name+"]need to have a skin");
			return;
		}	
		
		// A running flash is restored first, so the snapshot below holds the real originals rather
		// than flash textures.
		StopFlashing();
		
		// Example: interval 1.0 and looptimes 1 give 0.5 s toggles and a count of 3. Hover shows
		// at the start, normal at 0.5, hover at 1.0 and normal at 1.5, and at 2.0 the count is
		// zero and flashing stops.
		mFlashLoopInterval = interval*0.5f;
		mFlashLoopTimer = mFlashLoopInterval;
		mFlashLoopTimes = looptimes*2+1; //Each time it switches to HL and to Normal State
		mOldTexture = mItemInfo._Bitmap;
		mOldForceTexture = mForceTexture;
		mOldForceUpdate = mForceUpdate;
		mOldNotInteractive = mItemInfo._NotInteractive;
		
		SetInteractive(interactive);		
		mFlashStateHL = true;
		mForceTexture = true;
		// Forcing updates keeps the countdown running while the button is hidden or disabled.
		mForceUpdate = true;
		UpdateFlashState();
	}
	//Stops Flashing of the button immediately.
	public virtual void StopFlashing()
	{
		if(mFlashLoopTimer > 0)
		{
			mFlashLoopTimer = 0.0f;		
			mForceTexture = mOldForceTexture;
			mForceUpdate = mOldForceUpdate;
			SetInteractive(!mOldNotInteractive);
			mItemInfo._Bitmap = mOldTexture;
		}
	}
	//Checks to see if it is currently flashing
	public bool IsFlashing()
	{
		return mFlashLoopTimer > 0;
	}
	
	public virtual void UpdateFlashState()
	{
		if(mItemInfo._Skin == null)
			return;
		
		if(mFlashStateHL)
			mItemInfo._Bitmap = mHLStyleTexture;
		else
			mItemInfo._Bitmap = mNormalStyleTexture;		
	}
	
	// Update is called once per frame
	public  override void Update () 
	{
		// The base update runs even when hidden; the countdown after it is skipped unless updates
		// are forced.
		base.Update();
		if(!mForceUpdate)
		{
			if(!IsVisible() || IsDisabled()) return;
		}
		
		if(mFlashLoopTimer > 0)
		{
			mFlashLoopTimer -= Time.deltaTime;
			if(mFlashLoopTimer <= 0.0f)
			{
				if(mFlashLoopTimes >= 0)
				{
					if(mFlashLoopTimes == 0)
					{
						// The timer is made positive so StopFlashing's check passes and the saved
						// state is restored.
						mFlashLoopTimer = 1.0f;
						StopFlashing();
						return;
					}
					else
						mFlashLoopTimes --;
				}
				mFlashLoopTimer = mFlashLoopInterval;					
				mFlashStateHL = !mFlashStateHL;
				UpdateFlashState();				
			}
		}		
		
	}
}
