/*
 * Runs a text item that enters edit mode when clicked, drawing an editable GUI.TextField in that
 * mode and the inherited text otherwise. Update leaves edit mode on Return, or on a mouse release
 * elsewhere that did not start with a press on this item. In both cases OnChanged, which forwards
 * to mInterface.ProcessChanged, runs only if the text differs from the copy taken when editing
 * began. SetText updates that copy as well, so text set from code is not reported as a change.
 */
using UnityEngine;

public class UiEditBox : UiText 
{
	protected bool		mEditState = false;
	/// <summary>
	/// Static, so one count is shared by every edit box; each InitializeEBox call increments it.
	/// </summary>
	static int			mSNO = 0;
	/// <summary>
	/// Set on each mouse press while editing, so releasing a press that began on this item does not
	/// end editing.
	/// </summary>
	bool 				mClickedMe = false;
	/// <summary>
	/// Zero or less means no limit.
	/// </summary>
	int					mMaxNumCharacters = 0;
	string  			mOldText = "";
	
	//Constructors
	public UiEditBox(UiItemInfoC  uidata)
	{
		mItemInfo = uidata;
		
		InitializeEBox(uidata._Skin, uidata._Text, uidata._Pos.x, uidata._Pos.y, uidata._TextRect, uidata._Priority);
		if(uidata.mHasChild)
			SetData((UiItemInfo) uidata);
		else
			SetData(uidata);
		mItemInfo._Type = UiItemType.EDITBOX;
	}
	
	public UiEditBox(GUISkin iskin, string itext, float px, float py, Rect irect, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
		InitializeEBox(iskin, itext, px, py, irect, priority);
		
		mItemInfo._Type = UiItemType.EDITBOX;
	}
	
	
	public void InitializeEBox(GUISkin iskin, string itext, float px, float py, Rect irect, int priority)
	{
		
		Initialize(iskin, itext, px, py, irect, priority);
		
		mItemInfo._Type = UiItemType.EDITBOX;				
		
		mSNO++;
	}
	
	public override void SetText(string txt)
	{
		mItemInfo._Text = txt;
		mOldText = txt;
	}
	
	public void SetMaxNumCharacters(int nc)
	{
		mMaxNumCharacters = nc;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		//Update uses mouse input only if the item is visible & enabled
		if(!mForceUpdate)
		{
			// Unlike UiButton, visibility is checked before base.Update, so the base update is
			// also skipped.
			if(!IsVisible() || IsDisabled()) return;
		}
		
		base.Update();
		
		if(mEditState)
		{
			if(Input.GetKeyUp("return"))
			{
				mEditState = false;
				
				//Text changed, call OnChanged
				if(mItemInfo._Text != mOldText)
				{
					OnChanged();
					mOldText = mItemInfo._Text;
				}
			}	
			else if(Input.GetMouseButtonUp(0) && ! mClickedMe && UiInterface.mClickProcessedFrame != Time.frameCount)
			{
				// The object casts make this a reference comparison.
				if ((object)mInterface.GetClickedItem() != this)
				{
					mEditState = false;
					
					Debug.Log(GetName() + " Edit off ");
					
					//Text changed, call OnChanged
					if(mItemInfo._Text != mOldText)
					{
						OnChanged();
						mOldText = mItemInfo._Text;
					}				
				}
			}
			else if(Input.GetMouseButtonDown(0))
			{
				mClickedMe = (object)mInterface.GetMouseOverItem() == this;
			}
		}
	}
	
	
	public virtual void OnChanged()
	{
		mInterface.ProcessChanged(this);
	}
	
	public override void ProcessClicked()
	{
		base.ProcessClicked();
		if(mEditState == false)
		{
			Debug.Log(GetName() + " Edit on");
			mEditState = true;	
			mOldText = mItemInfo._Text;
		}	
	}
	
	public override void OnGUI()
	{
		// This fallback also covers a disabled item or interface.
		if( ! mEditState || mItemInfo._Disabled || mInterface._Disabled)
		{
			base.OnGUI();
			return;
		}
		
		if(mInterface == null || mItemInfo._Invisible == true) return;
		
		base.UpdateMatrix();
		
		Matrix4x4 matrix = GUI.matrix;
		
		// The item's own transform is applied on top of the current GUI matrix, which is restored
		// at the end.
		GUI.matrix = GUI.matrix*mMatrix;
		
		GUI.contentColor = mBlendColor;		
		GUI.backgroundColor = mBlendColor;		
		
		GUI.skin = mItemInfo._Skin;
		GUI.FocusControl(mItemInfo._Name);
		if(mItemInfo._Name.Length> 0)
		{
			// The next control, the TextField, gets the name that FocusControl asked to focus.
			GUI.SetNextControlName(mItemInfo._Name);
		}
		
		string text = GUI.TextField(mRect, mItemInfo._Text);
		
		bool exceeded = false;
		
		// Example: with a limit of 5, typing a sixth character gives length 6. The whole edit is
		// dropped and _Text keeps its five characters.
		if(mMaxNumCharacters > 0)
		{
			if(text.Length > mMaxNumCharacters)
			{
				exceeded = true;
			}
		}
		
		if ( ! exceeded)
		{
			mItemInfo._Text = text;
		}
		
		GUI.contentColor = Color.white;		
		GUI.backgroundColor = Color.white;
		
		GUI.matrix = matrix;
	} 	
}
