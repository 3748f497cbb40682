/*
 * A reusable dialog box that turns clicks on its named buttons and text, and movie events, into
 * Unity SendMessage calls on a configurable target object. Callers fill _MessageObject and the
 * matching message-name fields, set the text and button visibility, then enable the component.
 * Enabling plays the popup sound and raises the shared pIsEnabled flag, and disabling lowers it.
 * Each click is routed by item name to one message string, and an empty string or a missing target
 * means that click sends nothing.
 */
using UnityEngine;

// Create a generic dialog box
public class UiGenericDB : UiInterface
{
	public GameObject _MessageObject;
	public string _YesMessage = "";
	public string _NoMessage = "";
	public string _OKMessage = "";
	public string _CloseMessage = "";
	public string _TextMessage = "";
	public string _MovieMessage = "";

	/// <summary>
	/// Static, so the flag is shared by every UiGenericDB instance and reflects whichever one was
	/// most recently enabled or disabled.
	/// </summary>
	private static bool mIsEnabled = false;
	public static bool pIsEnabled
	{
		get
		{
			return mIsEnabled;
		}
	}

	public AudioClip _SndPopupDB;

	//-------------------------------------------------------------------------
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);

		if(item.GetName() == "YesBtn")
		{
			if(_YesMessage.Length > 0)
			{
				if(_MessageObject != null)
				{
					// DontRequireReceiver means a message name with no matching method on the
					// target is ignored rather than reported as an error.
					_MessageObject.SendMessage(_YesMessage, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if(item.GetName() == "NoBtn")
		{
			if(_NoMessage.Length > 0)
			{
				if(_MessageObject != null)
				{
					_MessageObject.SendMessage(_NoMessage, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if(item.GetName() == "OKBtn")
		{
			if(_OKMessage.Length > 0)
			{
				if(_MessageObject != null)
				{
					_MessageObject.SendMessage(_OKMessage, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if(item.GetName() == "CloseBtn")
		{
			if(_CloseMessage.Length > 0)
			{
				if(_MessageObject != null)
				{
					_MessageObject.SendMessage(_CloseMessage, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if(item.GetName() == "TxtDialog")
		{
			if(_TextMessage.Length > 0)
			{
				if(_MessageObject != null)
				{
					_MessageObject.SendMessage(_TextMessage, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	//---------------------------------------------------------------
	private void OnEnable()
	{
		mIsEnabled = true;
		SnChannel.Play(_SndPopupDB, "SFX_Pool", true);
	}

	private void OnDisable()
	{
		mIsEnabled = false;
	}

	public override void OnMovieEvent(UiItem item, UiMovieEventType eventType)
	{
		if(_MessageObject != null)
		{
			if(_MovieMessage.Length > 0)
			{
				// Unlike the button messages, this one passes the movie event type as the argument
				// to the receiving method.
				_MessageObject.SendMessage(_MovieMessage, eventType, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	//------------------------------------------
	public void SetButtonVisibility(bool inYesBtn, bool inNoBtn, bool inOKBtn, bool inCloseBtn, bool isAButton)
	{
		// The four-flag overload always hides the A button, so it has to run first and the A
		// button is shown or hidden afterwards.
		SetButtonVisibility(inYesBtn, inNoBtn, inOKBtn, inCloseBtn);
		UiItem aButton = FindItem("AButton");
		aButton.SetVisibility(isAButton);
	}

	public void SetButtonVisibility(bool inYesBtn, bool inNoBtn, bool inOKBtn, bool inCloseBtn)
	{
		// Button tooltip sounds are routed to the pause pool while the game is paused and to the
		// voice pool otherwise, so they play through the pool that matches the current pause
		// state.
		string gameSoundPool = string.Empty;
		if (WiiManager.pIsGamePaused)
		{
			gameSoundPool = "PAUSE_MODE_POOL";
		}
		else
		{
			gameSoundPool = "VO_Pool";
		}

		UiItem item;
		// Each FindItem result is used without a null check, so all four buttons and the A button
		// have to exist in this dialog.
		item = FindItem("YesBtn");
		item.GetToolTipSound()._Settings._Pool = gameSoundPool;
		item.SetVisibility(inYesBtn);

		item = FindItem("NoBtn");
		item.GetToolTipSound()._Settings._Pool = gameSoundPool;
		item.SetVisibility(inNoBtn);

		item = FindItem("OKBtn");
		item.GetToolTipSound()._Settings._Pool = gameSoundPool;
		item.SetVisibility(inOKBtn);

		item = FindItem("CloseBtn");
		item.GetToolTipSound()._Settings._Pool = gameSoundPool;
		item.SetVisibility(inCloseBtn);

		UiItem aButton = FindItem("AButton");
		aButton.SetVisibility(false);
	}

	public void SetText(string inText, bool interactive)
	{
		UiText text = (UiText)FindItem("TxtDialog");
		text.SetText(inText);
		text.SetInteractive(interactive);
	}
}
