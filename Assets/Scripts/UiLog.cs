/*
 * A scrollable, draggable and resizable IMGUI log window that keeps a rolling text buffer.
 * WriteLine appends lines and drops the oldest characters to stay near _MaxLogLength. OnGUI draws
 * the window while _Visible is set, and the "#" button starts a resize that Update follows until
 * the mouse is released.
 */
using System.Text;
using UnityEngine;

public class UiLog : MonoBehaviour
{
	public int _WindowID;
	public Rect _Rect;
	public bool _Visible;
	public int _MaxLogLength;
	public int _Depth;
	public GUISkin _Skin;

	private StringBuilder mLogStrings;
	private Vector2 mScrollPosition;
	private bool mSizing;

	//-------------------------------------------------------------------------
	public void WriteLine(string inMessage)
	{
		// Writes made before Awake creates the buffer are ignored.
		if(mLogStrings != null)
		{
			if(mLogStrings.Length > 0)
			{
				int newLength = mLogStrings.Length + inMessage.Length;
				if(newLength > _MaxLogLength)
				{
					// Characters are cut from the front to make room. For example, with a limit of
					// 100, 90 stored and a 20-character message, the first 10 are removed. The
					// newline that AppendLine adds is not counted, and an empty buffer is never
					// trimmed, so a single long message stays whole.
					mLogStrings.Remove(0, Mathf.Min(mLogStrings.Length, newLength - _MaxLogLength));
				}
			}

			mLogStrings.AppendLine(inMessage);
		}
	}

	//-------------------------------------------------------------------------
	public void Clear()
	{
		if(mLogStrings != null)
		{
			mLogStrings.Length = 0;
		}
	}

	//-------------------------------------------------------------------------
	public virtual void Awake()
	{
		mLogStrings = new StringBuilder(_MaxLogLength);
	}

	//-------------------------------------------------------------------------
	public virtual void Update()
	{
		if(mSizing)
		{
			int width;
			int height;
			Vector3 mousePos = Input.mousePosition;

			width = (int)mousePos.x;
			// Input.mousePosition measures y from the bottom and GUI rectangles from the top, so y
			// is flipped; the window's bottom-right corner then follows the mouse.
			height = Screen.height - (int)Input.mousePosition.y;

			_Rect.width = width - _Rect.x;
			_Rect.height = height - _Rect.y;

			if(Input.GetMouseButtonUp(0))
			{
				mSizing = false;
			}
		}
	}
	   
	//-------------------------------------------------------------------------
	public virtual void OnGUI()
	{
		if(_Visible)
		{
			GUI.skin = _Skin;
			GUI.depth = _Depth;
			_Rect = GUI.Window(_WindowID, _Rect, OnWindowGUI, "Log");
		}
	}

	//-------------------------------------------------------------------------
	private void OnWindowGUI(int inWindowID)
	{
		int width = 5;
		int height = 20;
		Rect buttonRect = new Rect(_Rect.width - 20.0f, 0.0f, 20.0f, 16.0f);
		if(GUI.Button(buttonRect, "X") == true)
		{
			_Visible = false;
		}

		// Sizing button
		Rect sizeRect = new Rect(_Rect.width - 20.0f, (int)_Rect.height - 20, 20.0f, 20.0f);    
		// RepeatButton reports true on every frame it is held, and the resize continues in Update
		// until the left button is released.
		if(GUI.RepeatButton(sizeRect, "#") == true)
		{
			mSizing = true;
		}

		Rect scrollRect = new Rect(width, height, _Rect.width - 20.0f, _Rect.height - 20.0f);
		GUILayout.BeginArea(scrollRect);	
		mScrollPosition = GUILayout.BeginScrollView(mScrollPosition);
		GUILayout.Label(mLogStrings.ToString());
		GUILayout.EndScrollView();
		GUILayout.EndArea();

		// Called last, so the buttons above take their clicks before the rest of the window
		// becomes a drag handle.
		GUI.DragWindow();
	}

	//-------------------------------------------------------------------------
	private void OnWriteLine(object inObject)
	{
		// Lets other objects log through SendMessage, turning any argument into text with
		// ToString.
		WriteLine(inObject.ToString());
	}
}
