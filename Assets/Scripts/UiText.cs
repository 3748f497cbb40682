/*
 * Draws a text item as a button or as a label, using the skin's Button style. The item changes its
 * text colour on hover and on flashing, and can show a bitmap as its background. Initialize takes
 * the size from a text rect and stores the style's normal colour. Update and UpdateFlashState
 * choose mTextColor. OnGUI applies that colour and the bitmap to the shared style only while
 * drawing, then restores both.
 */
using UnityEngine;
using System.Xml.Serialization;

public class UiText : UiButton
{
	private Color				mTextColor;
	private Color				mOldNormalColor;
	private GUIStyle			mButtonStyle;
	
	public UiText()
	{}
	
	// For constructor that uses data from file instead of hard coded values.
	
	// This should be the common path. Most lists or listboxes should be created from data files.
	public UiText(UiItemInfoC uidata)
	{
		mItemInfo = uidata;
		Initialize(uidata._Skin, uidata._Text, uidata._Pos.x, uidata._Pos.y, uidata._TextRect, uidata._Priority);
		if(uidata.mHasChild == true)
			SetData(uidata);
		else
			SetData(uidata);
		mItemInfo._Type = UiItemType.TEXT;		// Override this.
	}
	
	public UiText(GUISkin iskin, string itext, float px, float py, Rect irect, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();

		Initialize(iskin, itext, px, py, irect, priority);
		mItemInfo._Type = UiItemType.TEXT;		// Override this.

	}
	
	 // Initialize UiText.
	 public void Initialize(GUISkin iskin, string itext, float px, float py, Rect irect, int priority)
	 {
		// The base setup runs first, so the type, text and size set here replace what it wrote;
		// the skin must be non-null because its Button style is read below.
		Initialize(iskin, px, py, priority);
		mItemInfo._Type = UiItemType.TEXT;
		mItemInfo._Text = itext;
		mItemInfo._TextRect = irect;
		
		// The size comes only from the text rect, so a 200 by 40 rect gives mWidth 200 and mHeight
		// 40.
		float width = irect.width;
		mRect.width = width;
		mWidth = width;
		width = irect.height;
		mRect.height = width;
		mHeight = width;
		
		mButtonStyle = mItemInfo._Skin.GetStyle("Button");
		// The style's own normal colour is stored so that hover and flash colours, and OnGUI's
		// changes, can be undone.
		mOldNormalColor = mButtonStyle.normal.textColor;
		mTextColor = mOldNormalColor;
		
		
	}
	
	// Allow text to be scale like other objects or just be positioned w/ no scaling.
	public void SetScaleText(bool t)
	{
		mItemInfo._ScaleText = t;
	}
	
	public override void SetSkin(GUISkin iskin)
	{
	 	base.SetSkin(iskin);
	 	// The stored style and colour belong to the old skin, so both are read again from the new
	 	// one.
	 	mButtonStyle = mItemInfo._Skin.GetStyle("Button");
		mOldNormalColor = mButtonStyle.normal.textColor;
		mTextColor = mOldNormalColor;
	}
	
	public Rect GetTextRect()
	{
		return mItemInfo._TextRect;
	}
	
	public override void StopFlashing()
	{
		// This acts only while a flash loop runs; the colour is put back before the base class
		// ends the loop.
		if(mFlashLoopTimer > 0)
		{
			mButtonStyle.normal.textColor = mOldNormalColor;
			base.StopFlashing();
		}
	}
	
	public override void UpdateFlashState()
	{
		// A flash highlight uses the style's hover text colour; the colour reaches the style only
		// inside OnGUI.
		if(mFlashStateHL)
			mTextColor = mButtonStyle.hover.textColor;
		else
			mTextColor = mOldNormalColor;
		base.UpdateFlashState();
	}
	
	// Update state for this item
	public override void Update()
	{
		base.Update();
		
		// Unless an update is forced, hidden or disabled text keeps its last colour.
		if(mForceUpdate == false)
		{
			if(IsVisible() == false || IsDisabled() == true)
				return;
		}
		

		
		if(mInterface.GetMouseOverItem() == this)
			mTextColor = mButtonStyle.hover.textColor;
		else
			mTextColor = mOldNormalColor;
		
	}
	
	public override void SetState(UiItemState st, bool forceChange)
	{
		if(forceChange == false && mState == st)
			return;
			
		base.SetState(st, forceChange);
		
		mState = st;
		// Without a skin the bitmap is left as it is; states other than NORMAL and HIGHLIGHT also
		// leave it unchanged.
		if((mItemInfo._Skin != null))
		{
			switch(st) {
			case UiItemState.NORMAL:
				mItemInfo._Bitmap = mNormalStyleTexture;
				break;
			case UiItemState.HIGHLIGHT:
				mItemInfo._Bitmap = mHLStyleTexture;
				break;
			
			
			}
		}
			

	}
	
	// Handle buttons clicked/released.
	public override void OnGUI () 
	{
		if((mInterface == null) || mItemInfo._Invisible)
			return;
		
		UpdateMatrix();

		Matrix4x4 oldMatrix = GUI.matrix;
		
		GUI.matrix *= mMatrix;
		// The matrix is saved before text scaling, so children drawn under it are not scaled with
		// the text.
		Matrix4x4 curMatrix = GUI.matrix;
		
		if(mItemInfo._ScaleText)
		{
			GUI.matrix *= Matrix4x4.Scale(mItemInfo._Scale);
		}
		
		GUI.contentColor = mBlendColor;
		GUI.backgroundColor = mBlendColor;
		GUI.skin = mItemInfo._Skin;
	
		if(mItemInfo._Name.Length > 0)
			GUI.SetNextControlName(mItemInfo._Name);
		
		// When another interface holds global exclusive input, this text still draws but cannot be
		// clicked.
		bool OtherInput = UiInterface._GlobalExclusiveInt != null &&
							mInterface != UiInterface._GlobalExclusiveInt;
		
		bool Clickable = !mItemInfo._NotInteractive && !mInterface._NotInteractive && !OtherInput;
		
				// The style object belongs to the skin, so the colour and backgrounds set here
				// affect anything drawn with that style until they are restored after drawing.
				mButtonStyle.normal.textColor = mTextColor;
		Texture2D oNormTexture = mButtonStyle.normal.background;
		Texture2D oActiveTexture = mButtonStyle.active.background;
		Texture2D oHoverTexture = mButtonStyle.hover.background;
		
		if(mItemInfo._Bitmap != null)
		{
			mButtonStyle.normal.background = (Texture2D)mItemInfo._Bitmap;
			mButtonStyle.active.background = (Texture2D)mItemInfo._Bitmap;
			mButtonStyle.hover.background = (Texture2D)mItemInfo._Bitmap;
		}
		
		bool Enabled = !mItemInfo._Disabled && !mInterface._Disabled;
		
		GUI.enabled = Enabled;
		
		Rect	r = mRect;
		
		if(mItemInfo._ScaleText == true)
		{
			r.width = mWidth;
			r.height = mHeight;
			if(mItemInfo._CenterReg == true)
			{
				// With centred registration the rect sits around the origin, so 200 by 40 gives x
				// -100 and y -20.
				r.x = -mWidth * 0.5f;
				r.y = -mHeight * 0.5f;
			}

		}
		
		// A label with the same style looks like the button but takes no click; text attached to
		// the cursor is always drawn as a label.
		if(!Clickable || mAttachToCursor)
		{
			GUI.Label(r, mItemInfo._Text, mButtonStyle);
		}
		else
		{
			GUI.Button(r, mItemInfo._Text);
		}
		
		GUI.enabled = true;
		
		mButtonStyle.normal.background = oNormTexture;
		mButtonStyle.active.background = oActiveTexture;
		mButtonStyle.hover.background = oHoverTexture;
		mButtonStyle.normal.textColor = mOldNormalColor;
		
		GUI.contentColor = Color.white;
		GUI.backgroundColor = Color.white;
		
		GUI.matrix = curMatrix;
		
		RenderChildren();
		
		GUI.matrix = oldMatrix;
	}
};
