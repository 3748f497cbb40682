/*
 * Draws one on-screen system message window for the current WiiMessageType, with button icons
 * drawn over placeholder spaces in the text. SetSystemMessage stores the state and message type.
 * On every GUI pass, OnGUI draws the window and OnGUIinfo builds the text. OnGUIinfo fetches the
 * English message, fills in placeholders, adds lines that mark button tokens such as {A}, and
 * calls InsertButton. InsertButton draws each icon and swaps its token for blanks.
 * ErrorRoutineCheck maps test keys to messages.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions; 

public class WiiErrorTest : MonoBehaviour
{
    public GUISkin              _WiiErrorSkin;
	
    public int                  _WindowID;
    public Rect                 _WindowRect;
	
	public Texture2D			_ContiuneBtn;

    public ButtonImage[]        _ButtonImages;
	
	public float				_WiiBtnImgWidth;
	public float				_WiiBtnImgHeight;
	public float				_WiiBtnXOffset;
	
    // Singleton:
    static WiiManager           mWiiFrameInstance;	

	/// <summary>
	/// Together with the controller number, this picks the second-controller "Press A to continue"
	/// variant.
	/// </summary>
	bool						mInsideDrill;		//if inside the drill this value is set

    /// <summary>
    /// The window height is forced back to this value after every GUI.Window call.
    /// </summary>
    float                       mWindowHeight = 20;

    int                         mControllerNum;

    private WiiState            mWiiState;
    private WiiMessageType      mWiiMessage;
	
    public static WiiManager pInstance	{
        get { return mWiiFrameInstance; }
    }

    public WiiMessageType pWiiMessage{
        get{ return mWiiMessage;}
    }
	
	void OnGUI()
	{
		GUI.depth = 0;
		
		GUI.skin = _WiiErrorSkin;
		
        // An alpha of 0.85 makes the window background slightly see-through.
        Color lColor        		= new Color(1.0f, 1.0f, 1.0f, 0.85f);
        GUI.backgroundColor         = lColor;
		
        //add space to bottom edge
        _WindowRect 				= GUI.Window(_WindowID, _WindowRect, OnGUIinfo, "");
		
        // GUI.Window may return a moved or resized rect, so the height is reset and the window is
        // recentred each frame. For example, with a 640-pixel screen and a 400-pixel window, x
        // becomes 120.
        _WindowRect.height 			= mWindowHeight;
        _WindowRect.x 				= Screen.width / 2 - _WindowRect.width / 2;
        // Resetting the colour keeps the translucent tint off anything drawn after this.
        GUI.backgroundColor 		= Color.white;
	}

    //=========
    private Texture2D GetButtonTexture(string inCode)
    {
        Texture2D       lBtnImage  = null;
        for (int i = 0; i < _ButtonImages.Length; i++)
        {
            // Takes the first entry whose name equals the code, such as "A" or "1".
            if (_ButtonImages[i]._ButtonName == inCode)
            {
                lBtnImage   = _ButtonImages[i]._ButtonTexture;
                break;
            }
        }
        if (lBtnImage == null)
        {
            Debug.LogError("xXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxX for code " + inCode + " texture Not Found xXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxX");
        }

        return lBtnImage;
    }

    private void OnGUIinfo(int inWindowID)
	{		
        float   i_Xoffset    = 20;
        // The message is positioned upward from the window height by lNumLines line heights, so
        // messages with extra button lines raise lNumLines from 7 to 8 or 9.
        float   lLabelY      = _WindowRect.height;

        int      lNumLines   = 7;

        string lSystemMessage = "";

        if (pWiiMessage >= WiiMessageType.WIIMOTE_UNMATCHED_0 && pWiiMessage <= WiiMessageType.WIIMOTE_UNMATCHED_10)
        {
            // The controller number is zero-based, so 0 shows "Player 1".
            lSystemMessage = "Player " + (mControllerNum + 1) + "\n";
            if ( (mControllerNum == 1) && ( pWiiMessage == WiiMessageType.WIIMOTE_UNMATCHED_9) && (mInsideDrill == true))
            {
			    //For second controller display press "A" to continue msg with a button image instead of text
			    Rect    lImgRect      = new Rect(i_Xoffset, _WindowRect.y + 35, 324, 124);
			    // The run of spaces leaves room for the half-size continue-button image drawn 58
			    // pixels to the right.
			    GUI.Label(lImgRect, "Press        to continue.");

			    Rect lButtonRect    = new Rect(i_Xoffset + 58, _WindowRect.y + 30, _ContiuneBtn.width*0.5f, _ContiuneBtn.height * 0.5f);
			    GUI.Label(lButtonRect, _ContiuneBtn);
            }
        }
        
		lSystemMessage += WiiMessages.GetMessageWithLanguage(pWiiMessage, WiiConsoleSettings.Language.English) + "\n";
		
		int   lIndex	     = lSystemMessage.IndexOf("%");
        if (-1 != lIndex)
        {
            //replace %1% with the right message
            if (pWiiMessage == WiiMessageType.WIIMOTE_UNMATCHED_0)
            {
                // For any other input style, the %1% placeholder is left in the text.
                if (WiiInputControl.GetInputStyle(mControllerNum) == InputStyle.NUNCHUK ||
                   WiiInputControl.GetInputStyle(mControllerNum) == InputStyle.NUNCHUK_WITH_BALANCE_BOARD)
                {
                    lSystemMessage   = lSystemMessage.Replace("%1%", "Nunchuk");
                }
            }
            
            if (pWiiMessage == WiiMessageType.WIIMOTE_UNMATCHED_1)
            {
                lSystemMessage   = lSystemMessage.Replace("%1%", "Wii Balance Board");
            }

            
			
			//First insert button removes %1% text and adds A button
			if (pWiiMessage == WiiMessageType.NO_SAVE_DATA_2)
			{
				lNumLines			= 8;
				
				// Joins the message into one line, changes "(s)" to "s" and fills in the count as
				// 2.
				lSystemMessage 		= lSystemMessage.Replace("\n", " ");
				lSystemMessage 		= lSystemMessage.Replace("(s)", "s");
				lSystemMessage 		= lSystemMessage.Replace("%1%", "2");
				
				string lBtnMessage			= "\nPress {A} to go to the Wii Menu Data Management Screen\n";
				
				// Button offsets set the icon row: 83 + 53 puts the A icon at y 136.
				InsertButton(ref lBtnMessage, 53);
				
				lSystemMessage		       += "\n" + lBtnMessage;
			}
        }
        else
        {
            if (pWiiMessage == WiiMessageType.NO_SAVE_DATA_7)
			{
				lNumLines				= 9;
				
				//do it for A
				string lBBtnMessage		= "Press {A} to Delete File or\n";
				int lXOffset			= -32;
				// The A row sits at y 83 - 32 = 51, and the B row uses -32 + 43 = 11, which gives
				// y 94.
				InsertButton(ref lBBtnMessage, lXOffset);
				lSystemMessage		   += "\n" + lBBtnMessage;
			
				 //do it for B
				lBBtnMessage 			= "Press {B} to return to Wii Menu\n";
				lXOffset 			   += 43;
				InsertButton(ref lBBtnMessage, lXOffset);
				lSystemMessage		   += "\n" + lBBtnMessage;
			}
            else
            {
			    if (pWiiMessage == WiiMessageType.NO_SAVE_DATA_3)
			    {
                    lNumLines				= 8;
				    string lBtnMessage		= "\nPress {A} to go to the Wii Menu Data Management Screen";
                    
                    // The x position is measured only against this button line, not the whole
                    // message, so the icon lines up within its own line.
                    InsertButton(ref lBtnMessage, 33);

                    lSystemMessage	       += lBtnMessage;
                }
                else
                {
                    if (pWiiMessage == WiiMessageType.WIIMOTE_UNMATCHED_10)
                    {
                        //insert the 1 and 2 buttons
                        int lButtonNum1         = lSystemMessage.LastIndexOf("1");
                        // Inserting "{" shifts the digit one place right, so the "}" goes at index
                        // + 2, turning "1" into "{1}". The last "2" is found after this insert.
                        lSystemMessage          = lSystemMessage.Insert(lButtonNum1, "{");
                        lSystemMessage          = lSystemMessage.Insert(lButtonNum1 + 2, "}");

                        int lButtonNum2         = lSystemMessage.LastIndexOf("2");
                        lSystemMessage          = lSystemMessage.Insert(lButtonNum2, "{");
                        lSystemMessage          = lSystemMessage.Insert(lButtonNum2 + 2, "}");

                        InsertButton(ref lSystemMessage, -10);

                    }
                    
                }
			}
        }
		
		GUIContent lLabelMsg   = new GUIContent(lSystemMessage);
		GUIStyle lMsgStyle     = new GUIStyle();
		lMsgStyle.wordWrap     = true;
		
		//Count number of lines
		Regex lRegex           = new Regex("\n", RegexOptions.Multiline);
		MatchCollection lLines = lRegex.Matches(lSystemMessage);
		
        lLabelY               -= lMsgStyle.lineHeight * (float)lNumLines;
		
        // GUILayoutUtility.GetRect reserves layout space sized for the wrapped text, and its x and
        // y are then overridden.
        Rect lMsgRect          = GUILayoutUtility.GetRect(lLabelMsg, lMsgStyle);
        lMsgRect.x             = i_Xoffset;
        lMsgRect.y             = lLabelY;

        GUI.Label(lMsgRect, lSystemMessage);
	}
	
	void InsertButton(ref string inMsg, int inOffset)
	{
		// Every icon in one call shares this y, so a message whose tokens sit on different lines
		// gets all its icons in one row.
		float lButtonY			= 83 + inOffset;
		while (true)
		{
			//find the button string
			int lBtnCharIdx		= inMsg.LastIndexOf("{");
			if (lBtnCharIdx < 0)
				break;
			
            // The icon's x is the label-style width of all text before the token, plus
            // _WiiBtnXOffset.
            Vector2 lMsgSize       = GUI.skin.GetStyle("Label").CalcSize(new GUIContent(inMsg.Substring(0, lBtnCharIdx)));
			
			//get the button ID
			string lButtonID	= inMsg.Substring(lBtnCharIdx + 1, 1);
			
			Rect lImgRect       = new Rect(lMsgSize.x + _WiiBtnXOffset, lButtonY, _WiiBtnImgWidth, _WiiBtnImgHeight);
			
            //get image for button ID and use as label image
			GUI.Label(lImgRect, GetButtonTexture(lButtonID));
			
            //remove the button identifier from the text
            string lReplaceMsg  = inMsg.Substring(lBtnCharIdx, 3);
			
            //store the answer
            inMsg               = inMsg.Replace(lReplaceMsg, "     ");
		}		
	}
	
    public void SetSystemMessage(WiiState inWiiState, WiiMessageType inWiiMessage)
    {
        mControllerNum  = WiiManager.pControllerNum;
        mInsideDrill    = WiiManager.pInsideDrill;
        if (inWiiState == WiiState.READY)
        {                
            mWiiMessage		= inWiiMessage;
            mWiiState		= inWiiState;        
        }else{
            mWiiState		= inWiiState;
            mWiiMessage		= inWiiMessage;
        }
    }
	
    private void ErrorRoutineCheck()
    {
        if(Input.GetKeyDown(KeyCode.D))
        {
            // D and C are tested outside the else-if chain, so they can fire together with another
            // key. C is checked last and wins in that frame.
            this.SetSystemMessage(WiiState.DVDERROR, WiiMessageType.PLEASE_INSERT_DISC_2);
        }
        if(Input.GetKeyDown(KeyCode.Keypad2))
        {
            this.SetSystemMessage(WiiState.NANDERROR, WiiMessageType.NO_SAVE_DATA_2);
        }
        else if(Input.GetKeyDown(KeyCode.Keypad3))
        {
            this.SetSystemMessage(WiiState.NANDERROR, WiiMessageType.NO_SAVE_DATA_3);
        }
        else if(Input.GetKeyDown(KeyCode.Keypad7))
        {
            this.SetSystemMessage(WiiState.NANDERROR, WiiMessageType.NO_SAVE_DATA_7);
        }
        else if(Input.GetKeyDown(KeyCode.E))
        {
            this.SetSystemMessage(WiiState.WIIMOTEERROR, WiiMessageType.WIIMOTE_UNMATCHED_0);
        }
        else if(Input.GetKeyDown(KeyCode.I))
        {
            this.SetSystemMessage(WiiState.WIIMOTEERROR, WiiMessageType.WIIMOTE_UNMATCHED_9);
        }
        else if(Input.GetKeyDown(KeyCode.L))
        {
            this.SetSystemMessage(WiiState.WIIMOTEERROR, WiiMessageType.WIIMOTE_UNMATCHED_8);
        }
        else if(Input.GetKeyDown(KeyCode.J))
        {
            this.SetSystemMessage(WiiState.NANDERROR, WiiMessageType.NO_SAVE_DATA_14);
        }
        else if(Input.GetKeyDown(KeyCode.R))
        {
            this.SetSystemMessage(WiiState.NANDERROR, WiiMessageType.WIIMOTE_UNMATCHED_10);
        }

        if(Input.GetKeyDown(KeyCode.C))
        {
            this.SetSystemMessage(WiiState.READY, WiiMessageType.CONSOLE_MODE_0);
        }
    }
}
