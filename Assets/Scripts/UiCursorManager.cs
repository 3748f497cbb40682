// Draws the pointer cursor: one of its items (named by cursor name) follows the pointer; with hover auto-hide on, the cursor hides after _AutoHideTime seconds without pointer movement.
using UnityEngine;

public class UiCursorManager : UiInterface
{
	public string _DefaultCursorName = "";
	public float _AutoHideTime = 3.0f;

	/// <summary>
	/// Whichever manager ran Awake last is the one the static calls use.
	/// </summary>
	private static UiCursorManager mInstance = null;

	private UiItem mCursor = null;
	private bool mHoverAutoHide = false;
	private float mIdleTime = 0.0f;
	/// <summary>
	/// Starts at zero, so the first auto-hide frame counts as movement unless the pointer sits at
	/// the origin.
	/// </summary>
	private Vector3 mLastPointer;

	public static UiCursorManager pCursorManager
	{
		get { return mInstance; }
	}

	public override void Awake()
	{
		base.Awake();
		mInstance = this;
		_NotInteractive = true;
		// Every item follows the pointer but starts hidden, so only the selected cursor shows.
		foreach (UiItem item in mItems)
		{
			item.AttachToCursor(0.0f, 0.0f);
			item.SetVisibility(false);
		}
		SetDefaultCursor();
	}

	public static void SetCursor(string inName, bool inShow)
	{
		if (mInstance == null)
			return;
		UiItem cursor = mInstance.FindItem(inName);
		// An unknown name leaves the current cursor as it was.
		if (cursor == null)
			return;
		if (mInstance.mCursor != null)
			mInstance.mCursor.SetVisibility(false);
		mInstance.mCursor = cursor;
		mInstance.mIdleTime = 0.0f;
		cursor.SetVisibility(inShow);
	}

	public static void SetDefaultCursor()
	{
		if (mInstance != null)
			SetCursor(mInstance._DefaultCursorName, true);
	}

	public static void SetHoverAutoHide(bool inAutoHide)
	{
		if (mInstance == null)
			return;
		mInstance.mHoverAutoHide = inAutoHide;
		mInstance.mIdleTime = 0.0f;
		// Switching auto-hide either way shows the cursor again and restarts the idle timer.
		if (mInstance.mCursor != null)
			mInstance.mCursor.SetVisibility(true);
	}

	public override void Update()
	{
		if (mHoverAutoHide && mCursor != null)
		{
			// Movement resets the timer; otherwise idle time adds up, and with the default 3.0 the
			// cursor hides once more than three still seconds pass.
			if (Input.mousePosition != mLastPointer)
			{
				mLastPointer = Input.mousePosition;
				mIdleTime = 0.0f;
				mCursor.SetVisibility(true);
			}
			else if ((mIdleTime += Time.deltaTime) > _AutoHideTime)
				mCursor.SetVisibility(false);
		}
		base.Update();
	}
}
