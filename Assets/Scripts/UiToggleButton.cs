using UnityEngine;
using System.Xml.Serialization;

public class UiToggleButton : UiButton
{
	public bool		mIsUp = true;		// Button pressed state.
	
	// Texture states.  When isUp state changes, swap textures.
	protected Texture	mDnNormalStyleTexture;					// Texture for button down mode.
	protected Texture	mDnHLStyleTexture;						// Set for up/down state.
	protected Texture	mDnClickedStyleTexture;
	
	// For constructor that uses data from file instead of hard coded values.
	
	// This should be the common path. Most lists or buttons should be created from data files.
	public UiToggleButton(UiItemInfoC uidata)
	{
		mItemInfo = uidata;
		
		InitializeTG(uidata._Skin, uidata._Pos.x, uidata._Pos.y, uidata._Priority);
		if(uidata.mHasChild == true)
			SetData(uidata);
		else
			SetData(uidata);
		mItemInfo._Type = UiItemType.TOGGLE;		// Override this.
	}
	
	public UiToggleButton(GUISkin iskin, float px, float py,int priority) 
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
			
		InitializeTG(iskin, px, py, priority);
		mItemInfo._Type = UiItemType.TOGGLE;		// Override this.
	}
	 
	 // Initialize UiToggleButton.
	 public void InitializeTG(GUISkin iskin, float px, float py, int priority)
	 {
		Initialize(iskin, px, py, priority);

		// Save alternate states if skin supplied.
		if(mItemInfo._Skin != null)
		{
			GUIStyle style = mItemInfo._Skin.GetStyle("Toggle");
			mDnNormalStyleTexture = style.normal.background;
			mDnHLStyleTexture = style.hover.background;
			mDnClickedStyleTexture = style.active.background;
		}
	}
	 
		
	public bool IsUp()
	{
		return mIsUp;
	}
	
	// Force state to isup.
	public void SetStateUp(bool isup)
	{
		if(isup != mIsUp)
		{
			mIsUp = isup;
			Texture t = mNormalStyleTexture;
			mNormalStyleTexture = mDnNormalStyleTexture;
			mDnNormalStyleTexture = t;
			
			
			t = mDnHLStyleTexture;
			mDnHLStyleTexture = mHLStyleTexture;
			mHLStyleTexture = t;
			
			t = mDnClickedStyleTexture;
			mDnClickedStyleTexture = mClickedStyleTexture;
			mClickedStyleTexture = t;
			
			SetState(mState, true);
		
		}
	}
	
	// Toggle state here.
	public override void ProcessClicked()
	{
		SetStateUp(!mIsUp);
		
		base.ProcessClicked();
	}
	
};
