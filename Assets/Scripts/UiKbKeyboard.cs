/*
 * On-screen name keyboard for the avatar creator, built from UI items. Key items under "Keys" take
 * their captions from one of two 36-entry tables, and clicks append, delete or toggle case in a
 * text buffer mirrored to the TxtName item. OK checks the trimmed name against other profiles'
 * display names. It then either writes the name into the creator's Name item and closes the
 * keyboard, or shows a message in the shared generic dialog, whose OK click comes back through
 * SendMessage to OnOkClicked.
 */
using System;
using System.Text;
using UnityEngine;

public class UiKbKeyboard : UiInterface
{
	/// <summary>
	/// The limit applies to the raw buffer length, counted before trimming, so leading or trailing
	/// spaces use up characters too.
	/// </summary>
	public int _MaxCharacters = 12;
	private const int MAX_CHARACTERS = 6;
	public AudioClip _TypeSound;
	public AudioClip _BackspaceSound;
	public Texture2D _BackgroundImage;

	private string[] mKeys = new string[] {  "1",
									          "2",
									          "3",
									          "4",
									          "5",
									          "6",
									          "7",
									          "8",
									          "9",
									          "0",
									          "q",
									          "w",
									          "e",
									          "r",
									          "t",
									          "y",
									          "u",
									          "i",
									          "o",
									          "p",	
									          "a",
									          "s",
									          "d",
									          "f",
									          "g",
									          "h",
									          "j",
									          "k",
									          "l",
									          "z",
									          "x",
									          "c",
									          "v",
									          "b",
									          "n",
									          "m"
									          };

	private string[] mKeysCaps = new string[] {    "1",
									              "2",
									              "3",
									              "4",
									              "5",
									              "6",
									              "7",
									              "8",
									              "9",
									              "0",
									              "Q",
									              "W",
									              "E",
									              "R",
									              "T",
									              "Y",
									              "U",
									              "I",
									              "O",
									              "P",	
									              "A",
									              "S",
									              "D",
									              "F",
									              "G",
									              "H",
									              "J",
									              "K",
									              "L",
									              "Z",
									              "X",
									              "C",
									              "V",
									              "B",
									              "N",
									              "M"
									              };
	private bool mShift;
	private bool mCaps;
	/// <summary>
	/// MAX_CHARACTERS is only the builder's starting capacity; the builder grows past it, and the
	/// limit actually enforced on typing is _MaxCharacters.
	/// </summary>
	private StringBuilder mInputText= new StringBuilder(MAX_CHARACTERS);
	private UiItem mUiInputText;
	private UiGenericDB mGenericDB;
	private UiAVCreator mUiAvCreator;

	/// <summary>
	/// Shift inverts Caps: the capital table is returned when exactly one of them is on, and
	/// lowercase when both or neither are.
	/// </summary>
	private string[] pKeys
	{
		get 
		{
			if (mShift && mCaps)
			return mKeys;	

			if (!mShift && !mCaps)
			return mKeys;	


			return mKeysCaps;	
		} 
	}

	public string pText
	{
		get
		{
			// Trimming here means every reader, including validation and the name written to the
			// creator, sees the text without outer spaces.
			return mInputText.ToString().Trim();
		}
		set
		{
			mInputText.Length = 0;
			mInputText.Append(value);

			// Needs Initialize to have found TxtName first.
			mUiInputText.SetText(pText);
		}
	}

	//-------------------------------------------------------------------------
	private void PlayTypeSound()
	{
		if(_TypeSound != null)
		{
			SnChannel.Play(_TypeSound, "SFX_Pool", true);
		}
	}

	//-------------------------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		GameObject go = GameObject.Find("PfUiGenericDB");
		if(go != null)
		{
			mGenericDB = go.GetComponent(typeof(UiGenericDB)) as UiGenericDB;
		}

		go = GameObject.Find("PfUiAVCreator");
		if(go != null)
		{
			mUiAvCreator = go.GetComponent(typeof(UiAVCreator)) as UiAVCreator;
		}

		mUiInputText = FindItem("TxtName");
		AssignKeyTexts();
	}

	//-------------------------------------------------------------------------
	public override void SlideInEnd()
	{		
		base.SlideInEnd();

		UiItem name = mUiAvCreator.FindItem("Name");
		string nameStr = name.GetText();

		UiItem cancelBtn = null;
		cancelBtn = FindItem("CancelBtn");

		// When the creator's current name contains "Profile", the buffer starts empty and Cancel
		// is disabled, so Cancel cannot be used to keep that name.
		if (nameStr.Contains("Profile"))
		{
			pText = "";
			cancelBtn.SetDisabled(true);
		}
		else
		{
			cancelBtn.SetDisabled(false);
		}

	}

	//-------------------------------------------------------------------------
	public override void SlideOutEnd()
	{
		base.SlideOutEnd();

		// Sliding out hands control back to the creator menu by re-enabling it.
		mUiAvCreator.Enable();
	}

	//-------------------------------------------------------------------------
	public override void OnGUI()
	{
		// Draw a backdrop image, then calls our base class ondraw
		if(_Visible && _BackgroundImage != null)
		{
			Color c = GUI.color;
			// The tint is black with _MaskTextureAlpha as alpha, so the background is drawn as a
			// darkening mask at that opacity rather than in its own colours.
			Color tint = new Color(0.0f, 0.0f, 0.0f, _MaskTextureAlpha);
			GUI.color = tint;
			// Resetting the matrix draws the full-screen rectangle in raw screen pixels,
			// regardless of any scaling left by earlier GUI code.
			GUI.matrix = Matrix4x4.identity;

			Rect rect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
			GUI.DrawTexture(rect, _BackgroundImage);

			GUI.color = c;
		}
		base.OnGUI();
	}

	//-------------------------------------------------------------------------
	private bool IsValidEntry()
	{
		bool valid = true;
		if (ProfileDisplayData.pInstance != null)
		{
			string[] displayNames = ProfileDisplayData.pInstance.pDisplayNames;
			string inText = pText.Trim().ToLower();
			
			if(displayNames != null
			&& displayNames.Length > 0)
			{
				int num = displayNames.Length;
				for (int i = 0; i < num; i++)
				{
					// Display name i belongs to slot i+1, so the loop skips the slot being edited.
					// For example, with pSlotIdx 2 entry 1 is skipped, and an input of "bob"
					// matching "Bob" in any other slot rejects the entry.
					if(displayNames[i] != null
					&& (i+1) != UiProfiles.pSlotIdx && displayNames[i].ToLower() == inText)
					{
						valid = false;
						break;
					}
				}
			}
		}

		return valid;
	}

	//-------------------------------------------------------------------------
	public bool IsNullOrEmpty()
	{
		// StringBuilder.ToString never returns null, so in practice this reports whether the
		// trimmed text is empty.
		if (pText != null)
		{
			string temp = pText.Trim();
			
			if (temp.Length == 0)
				return true;
			else
				return false;
		}
		return true;
	}

	//-------------------------------------------------------------------------
	private void ShowDialogBox(string displayText)
	{
		if (mGenericDB == null)
		{
			GameObject go = GameObject.Find("PfUiGenericDB");
			if(go != null)
			{
				mGenericDB = go.GetComponent(typeof(UiGenericDB)) as UiGenericDB;
			}
		}

		if(mGenericDB != null)
		{
			// While the dialog shows, the keyboard disables itself and the dialog is raised to
			// priority 1; OnOkClicked restores priority 5 and re-enables the keyboard.
			SetDisabled(true);
			mGenericDB._Priority = 1;
			mGenericDB.SetText(displayText, true);
			mGenericDB.SetButtonVisibility(false, false, true, false);
			mGenericDB._MessageObject = gameObject;
			mGenericDB._OKMessage = "OnOkClicked";
			mGenericDB.enabled = true;
		}
	}

	//-------------------------------------------------------------------------
	private void OnOkClicked()
	{
		if(mGenericDB != null)
		{
			mGenericDB.enabled = false;
			mGenericDB._Priority = 5;

			SetDisabled(false);

			// After the message is dismissed the typed text is cleared, whichever message was
			// shown.
			mInputText.Remove(0, mInputText.Length);
			mUiInputText.SetText(pText);
		}
	}

	//-------------------------------------------------------------------------
	public override void ProcessClicked(UiItem item)
	{
		string itemName = item.GetName();

		if(itemName == "OKBtn")
		{
			if (IsValidEntry() == true)
			{
				// If the creator menu was not found, OK on a valid name does nothing.
				if (mUiAvCreator != null)
				{
					if (IsNullOrEmpty() == false)
					{
						UiItem name = mUiAvCreator.FindItem("Name");
						name.SetText(pText);
						EnableKeyboard(false);
					}
					else
					{
						ShowDialogBox("Please enter a name");
					}
				}
			}
			else
			{
				ShowDialogBox("Profile Exists");
			}

		}
		else if(itemName == "CancelBtn")
		{
			// Cancel restores the buffer from the creator's current name, discarding what was
			// typed.
			UiItem name = mUiAvCreator.FindItem("Name");
			pText = name.GetText();
			EnableKeyboard(false);
		}
		else if(itemName == "CapsBtn")
		{
			mCaps = !mCaps;
			AssignKeyTexts();
		}
		else if(itemName == "ShiftBtn")
		{
			mShift = !mShift;
			AssignKeyTexts();
		}
		else if(itemName == "BackSpaceBtn")
		{
			if(mInputText.Length > 0)
			{
				// Backspace removes the last raw character, which may be a space that the trimmed
				// display does not show.
				mInputText.Remove(mInputText.Length-1, 1);

				if(_BackspaceSound != null)
				{
					SnChannel.Play(_BackspaceSound, "SFX_Pool", true);
				}
			}

			mUiInputText.SetText(pText);
		}
		else if(itemName == "SpacebarBtn")
		{
			// Spaces count toward the limit even though trailing ones vanish from the displayed
			// text.
			if(mInputText.Length < _MaxCharacters)
			{
				mInputText.Append(" ");
				mUiInputText.SetText(pText);
				PlayTypeSound();
			}
			else
			{
				return;
			}
		}
		else
		{
			// Max of 12 characters on screen
			if(mInputText.Length < _MaxCharacters)
			{
				mInputText.Append(item.GetText());
				mUiInputText.SetText(pText);
				PlayTypeSound();
			}
			else
			{
				// Exit early, don't play click sound when input is capped  
				return;
			}
		}

		// Change keyboard capitalization back to lowercase if shift is on
		if(itemName != "ShiftBtn")
		{
			// Shift is one-shot: any click other than Shift itself, including OK, Cancel, Caps and
			// Backspace, turns it back off and refreshes the captions. Capped input returns
			// earlier and leaves it on.
			if (mShift == true)
			{
				mShift = !mShift;
				AssignKeyTexts();
			}
		}

		// base.ProcessClicked runs last and is skipped by the early returns above.
		base.ProcessClicked(item);
	}

	//-------------------------------------------------------------------------
	private void AssignKeyTexts()
	{
		// Update our key texts
		UiItem keys = FindItem("Keys");
		// Child i takes caption pKeys[i], so "Keys" has to list its children in the tables' order,
		// digits first then the three letter rows, with no more than 36 of them. A missing "Keys"
		// item leaves the captions untouched.
		if(keys != null)
		{
			int num = keys.GetNumChildren();
			for(int i = 0; i < num; i++)
			{
				UiItem item = keys.FindChildItemAt(i);
				item.SetText(pKeys[i]);
			}
		}
	}	

	private void EnableKeyboard(bool isEnable)
	{
		// Showing or hiding is delegated to the creator menu; without it this does nothing.
		if (mUiAvCreator != null)
		{
			mUiAvCreator.EnableKeyboard(isEnable);
		}
	}
}
