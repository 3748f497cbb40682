/*
 * Drives a calibration screen with one text line and two optional button prompts: Initialize finds
 * the text item, Start finds the A and B button items and hides both, and callers then change the
 * text and toggle the prompts.
 */
using UnityEngine;

public class UiBalanceBoardCalibration : UiInterface
{
	UiText mTextDisplay;
	UiItem mAButtonAnim;
	UiItem mBButtonAnim;

	//-------------------------------------------------------------------------
	public void Start()
	{
		mAButtonAnim = FindItem("AButton");
		mBButtonAnim = FindItem("BButton");

		ShowButton(false, false);	
	}

	//-------------------------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		mTextDisplay = (UiText)FindItem("TextDisplay");
	}

	//-------------------------------------------------------------------------
	public void SetText(string txt)
	{
		mTextDisplay.SetText(txt);
	}

	//-------------------------------------------------------------------------
	public void ShowButton(bool isAVisible, bool isBVisible)
	{
		// The null checks let ShowButton run harmlessly before Start has looked the buttons up, or
		// when a button item is absent.
		if (mAButtonAnim != null)
		{
			mAButtonAnim.SetVisibility(isAVisible);
		}

		if (mBButtonAnim != null)
		{
			mBButtonAnim.SetVisibility(isBVisible);
		}
	}

	//-------------------------------------------------------------------------
	public override void Update()
	{
		base.Update();
	}
}
