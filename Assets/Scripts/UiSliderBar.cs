/*
 * Draws a slider whose value runs from 0 to 1 and reports user changes to the interface that owns
 * it. The constructors fill the item info, and Initialize sets the pixel size, the orientation and
 * the skin. OnGUI then draws the slider each frame under the item's matrix and colours, and draws
 * the children last.
 */
using UnityEngine;
using System.Xml.Serialization;

public class UiSliderBar : UiButton
{
	protected float		mCurPos;
	protected bool		mIsVertical = true;
	
	public UiSliderBar(GUISkin btnSkin, float px, float py, int priority) 
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
			
		Initialize(btnSkin, px, py, priority);
		mItemInfo._Type = UiItemType.SLIDERBAR;
	}
	
	public UiSliderBar(UiItemInfoC id) 
	{
		mItemInfo = id;
		
		Initialize(id._Skin, id._Pos.x, id._Pos.y, id._Priority);
		if(id.mHasChild == true)
			SetData(id);
		else
			SetData(id);
			
		mItemInfo._Type = UiItemType.SLIDERBAR;
	}
	
	public UiSliderBar()
	{
	}
	
	public override void Initialize(GUISkin iskin, float px, float py, int priority) 
	{
		mItemInfo._ScaleInPixels = true;		// Using pixel space.
		Initialize(px, py, priority);
		
		mWidth = mItemInfo._Scale.x;
		mHeight = mItemInfo._Scale.y;
		
		// A bar taller than it is wide is vertical; a square bar such as 20 by 20 takes the
		// horizontal branch.
		if(mWidth < mHeight)
			mIsVertical = true;
		else
			mIsVertical = false;

		mItemInfo._Skin = iskin;
		UpdateRect();
	}
	
	public float GetSliderPosition()
	{
		return mCurPos;
	}
	
	public void SetSliderPosition(float pos)
	{
		mCurPos = pos;
	}
	
	public override void OnGUI () 
	{
	
		if((mInterface == null) || mItemInfo._Invisible)
			return;
		
		UpdateMatrix();
		
		Matrix4x4 oldMatrix = GUI.matrix;
		
		GUI.matrix *= mMatrix;
		
		GUI.contentColor =  mBlendColor;
		GUI.backgroundColor = mBlendColor;
		GUI.skin = mItemInfo._Skin;
		
		if(mItemInfo._Name.Length > 0)
			GUI.SetNextControlName(mItemInfo._Name);
		
		bool Clickable = !mItemInfo._NotInteractive && !mInterface._NotInteractive;
		bool Enabled = !mItemInfo._Disabled && !mInterface._Disabled;
		
		GUI.enabled = Enabled;
		
		// The value from before the slider call lets a non-interactive bar be put back and lets a
		// real change be spotted.
		float savePos = mCurPos;
		
		if(mIsVertical)
		{
			mCurPos = GUI.VerticalSlider(mRect, mCurPos, 0.0f, 1.0f);
		}
		else
		{
			mCurPos = GUI.HorizontalSlider(mRect, mCurPos, 0.0f, 1.0f);
			
		}

		// Don't allow changes if un-clickable.
		if(!Clickable)
		{
			// The slider still draws and reads the drag, so the value is reset here to ignore it.
			mCurPos = savePos;
		}
		else if(mCurPos != savePos)
		{
			// Fire off a callback.
			mInterface.OnSliderChanged(this, mCurPos);
		}
		
		GUI.enabled = true;
		
		GUI.contentColor = Color.white;
		GUI.backgroundColor = Color.white;				
		
		RenderChildren();
		
		// Children are drawn before this restore so they inherit this item's matrix.
		GUI.matrix = oldMatrix;
	}
};
