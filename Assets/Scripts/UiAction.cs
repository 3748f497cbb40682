/*
 * Shows text in its "ActionTxt" item, which is found in Initialize. Initialize must run before
 * SetText, and drawing stops while the Wii game is paused.
 */
using UnityEngine;
using VeldaLin.Iphone;

public class UiAction : UiInterface
{
	UiText mUiText;
	
	// Use this for initialization
	public override void Initialize()
	{
		base.Initialize();

		mUiText			= (UiText)FindItem("ActionTxt");
	}

	public void SetText(string inTxt)
	{
		mUiText.SetText(inTxt);
	}

	public override void OnGUI()
	{
		if (WiiManager.pIsGamePaused == true)
			return;
		base.OnGUI();
	}
}
