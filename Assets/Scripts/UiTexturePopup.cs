/*
 * A popup offers one button per texture in _Textures, each named by its index. Showing it rebuilds
 * the buttons and selects the first enabled one; hiding it only disables it. The background
 * component fetched in Start is shown and disabled together with the popup, so Start must run
 * before SetVisibility.
 */
using UnityEngine;

public class UiTexturePopup : UiMenu 
{

	public Texture2D[] _Textures;
	public Texture2D _DefaultSaveIcon;

	private UiPopBackGround mPopupHandler;
	
	public override void Start ()
	{
		mPopupHandler = (UiPopBackGround)gameObject.GetComponent(typeof(UiPopBackGround));
		base.Start ();
	}
	
	public override void SetVisibility(bool flag)
	{
		if(flag) 
		{
			ClearItems();
			SetupDisplayIcon();
		}
		SetDisabled(!flag);
		mPopupHandler.SetVisibility(flag);
		mPopupHandler.SetDisabled(!flag);
		base.SetVisibility (flag);
	}

	private void SetupDisplayIcon()
	{
		// A button whose index matches one of these is renamed NA_i and disabled; with all three
		// at -1 none matches, so button 0 is selected.
		int defaultIdx = -1;
		int defaultSnapIdx = -1;
		int customSnapIdx = -1;
		bool firstSelected = false;

		for (int i = 0; i < _Textures.Length; ++i) 
		{
			UiButton btn = AddButton(_Textures[i], 5, 5, 2);
			btn.SetName("BtnTexture_" + i);

			if(  i == defaultIdx 
			  || i == defaultSnapIdx
			  || i == customSnapIdx )
			{
				btn.SetName("NA_" + i);
				btn.SetDisabled(true);
			}
			else if(!firstSelected)
			{
				ProcessSelected(btn, i);
				firstSelected = true;
			}

		}

	}

	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected (item, idx);
	
	}

	public Texture2D GetDefaultSaveIcon()
	{
		return _DefaultSaveIcon;
	}

	public Texture2D GetProfileTexture(int inIdx)
	{
		// inIdx must be a valid index into _Textures.
		return _Textures[inIdx];
	}

}
