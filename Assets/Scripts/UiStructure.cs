/*
 * Defines serializable data holders for UI items: tooltip settings, animation frame tables,
 * per-click user data, and the item description UiItemInfoC with its child-carrying subclass
 * UiItemInfo. The CopyData methods and the UiItemInfo conversion constructor copy fields one by
 * one. Textures, skins and the _AnimInfo array are shared by reference, so frame tables that
 * UiAnim2D writes are seen by every copy. UiButton, UiEditBox and UiAnim2D read mHasChild to
 * choose the SetData overload.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UiToolTipInfo
{
	public string 		_Text = "";
	public GUISkin 		_Skin;
	public Vector2		_Offset = Vector2.zero;
	
	public AudioClip 	_Sound ;	
	public bool 		_SoundForce;

	public SnSound   _SnSound = new SnSound(null, new SnSettings());
	
	public UiToolTipInfo() {}
	
	/// <summary>
	/// The sound's clip, pool and priority are copied into this tooltip's own _SnSound rather than
	/// taking tt's sound object.
	/// </summary>
	public void CopyData(UiToolTipInfo tt)
	{
		_Text = tt._Text;
		_Skin = tt._Skin;
		_Offset = tt._Offset;
		_Sound = tt._Sound;
		_SoundForce = tt._SoundForce;
		
		_SnSound._AudioClip = tt._SnSound._AudioClip;
		_SnSound._Settings._Pool = tt._SnSound._Settings._Pool;
		_SnSound._Settings._Priority = tt._SnSound._Settings._Priority;
	}
}

// Animation data
[System.Serializable]
public class UiAnimInfo
{
	public string 		_Name;	
	public Texture[] 	_Bitmaps;
	/// <summary>
	/// Start time of each frame, in the units of _Length; a frame stays shown until the next
	/// frame's start time is passed, and UiAnim2D fills evenly spaced times when this is empty.
	/// </summary>
	public float[]		_Times;
	/// <summary>
	/// Once the play timer reaches this, UiAnim2D loops or stops.
	/// </summary>
	public float		_Length;
	
	public UiAnimInfo() {;}
}
//User data to take back to the creator when buttons are clicked.
public class UiItemUserData
{
	public UiItem		 _Item;		
	public int 			_Index;
	
	public UiItemUserData() 
	{
		// -1 stands for no index.
		_Index = -1;
	}
	
	public UiItemUserData(int i) 
	{
		_Index = i;
	}
	
	public UiItem GetItem()
	{
		return _Item;
	}
	
	
}

[System.Serializable]
public class UiItemInfoC
{
	public string 		_Name = "";
	public UiItemType	_Type = UiItemType.NORMAL;
	
	public Vector3 		_Pos = Vector3.zero;
	
	public bool			_CenterReg = false;
	public bool			_ScaleInPixels = false;
	public Vector3 		_Scale = Constant.Vector3One;  //Scale multiplied with object scale below
	
	/// <summary>
	/// Not serialized and not copied by CopyData.
	/// </summary>
	[System.NonSerialized]
	public Vector3 		_OrgScale = Constant.Vector3One;  //Read only 
		
	public GUISkin		_Skin;	
	public Texture		_Bitmap;
	public Texture2D	_ClickMask;
	
	public int			_Tab = -1;
	public bool 		_EnableScale = true;
	public string 		_MovieName = "";
	
	/// <summary>
	/// UiAnim2D plays this index at construction; a negative value plays nothing.
	/// </summary>
	public int			_PlayAtStartIdx = -1;
	public UiAnimInfo[] _AnimInfo;
	/// <summary>
	/// Passed to UiAnim2D as extra passes: 0 plays once.
	/// </summary>
	public int 			_LoopTimes = 0;			
	
	public string 		_Text = "";
	public Rect			_TextRect = Constant.RectZero;
	public bool			_ScaleText = false;
	
	public int 			_Priority = 16; //Lowest priority	
	
	public bool 		_Invisible = false;
	public bool 		_Disabled = false;
	public bool 		_NotInteractive = false;
	
	public AudioClip 	_ClickSound ;	

	public SnSound   	_ClickSnSound = new SnSound(null, new SnSettings());
	public UiToolTipInfo	_ToolTip = new UiToolTipInfo();			
	
	public Vector2		_AttachCursorOffset = Vector2.zero;
	public string 		_RollOverCursorName = "";
	
	public Vector2		_RotationPivot = Vector2.zero;
	public float 		_RotateAngle = 0.0f;
	public float 		_RotateSpeed = 0.0f;
	
	/// <summary>
	/// Not serialized or copied; only the parameterless UiItemInfo constructor sets it true.
	/// </summary>
	[System.NonSerialized]
	public bool 		mHasChild;
	
	public UiItemInfoC()
	{
		mHasChild = false;
	}
	
	public void CopyData(UiItemInfoC u)
	{
		_Type = u._Type;
		_Name = u._Name;
		_Pos = u._Pos;
		
		_CenterReg = u._CenterReg;
		_Scale = u._Scale;
		_ScaleInPixels = u._ScaleInPixels;
		
		_Skin = u._Skin;
		_Bitmap = u._Bitmap;
		_ClickMask = u._ClickMask;
		
		_Tab = u._Tab;
		_EnableScale = u._EnableScale;
		_MovieName = u._MovieName;
		_PlayAtStartIdx = u._PlayAtStartIdx;
		_LoopTimes = u._LoopTimes;
		
		_Text = u._Text;
		_TextRect = u._TextRect;
		_ScaleText = u._ScaleText;
		
		_Priority = u._Priority;
		
		_Invisible = u._Invisible;
		_Disabled = u._Disabled;
		_NotInteractive = u._NotInteractive;
		
		_ClickSound = u._ClickSound;
		_ClickSnSound = u._ClickSnSound;
		
		_AttachCursorOffset = u._AttachCursorOffset;
		_RollOverCursorName = u._RollOverCursorName;
		
		_RotationPivot =  u._RotationPivot;
		_RotateAngle =  u._RotateAngle;
		_RotateSpeed = u._RotateSpeed;
		
		// The tooltip is copied into this item's own object instead of sharing u's.
		_ToolTip.CopyData(u._ToolTip);		
		
		_AnimInfo = u._AnimInfo;
	}
	
}

[System.Serializable]
public class UiItemInfo: UiItemInfoC
{
	public UiItemInfoC[] _ChildItems;
	
	public UiItemInfo()
	{
		mHasChild = true;		
	}
	
	/// <summary>
	/// This conversion shares u's _ToolTip object instead of copying it.
	/// </summary>
	public UiItemInfo(UiItemInfoC u)
	{
		_Type = u._Type;
		_Name = u._Name;
		_Pos = u._Pos;
		
		_CenterReg = u._CenterReg;
		_ScaleInPixels = u._ScaleInPixels;
		_Scale = u._Scale;
		
		_Skin = u._Skin;
		_Bitmap = u._Bitmap;
		_ClickMask = u._ClickMask;
		
		_MovieName = u._MovieName;
		
		_AnimInfo = u._AnimInfo;
		_PlayAtStartIdx = u._PlayAtStartIdx;
		_LoopTimes = u._LoopTimes;
		
		_Text = u._Text;
		_TextRect = u._TextRect;
		_ScaleText = u._ScaleText;
		
		_Priority = u._Priority;
		
		_Invisible = u._Invisible;
		_Disabled = u._Disabled;
		_NotInteractive = u._NotInteractive;
		
		_ClickSound = u._ClickSound;
		_ClickSnSound = u._ClickSnSound;		
		_ToolTip = u._ToolTip;
		
		_AttachCursorOffset = u._AttachCursorOffset;
		_RollOverCursorName  = u._RollOverCursorName ;
		
		_RotationPivot =  u._RotationPivot;
		_RotateAngle =  u._RotateAngle;
		_RotateSpeed = u._RotateSpeed;
	}
	
	public void CopyData(UiItemInfo u)
	{
		_Type = u._Type;
		_Name = u._Name;
		_Pos = u._Pos;
		
		_CenterReg = u._CenterReg;
		_Scale = u._Scale;
		_ScaleInPixels = u._ScaleInPixels;
		
		_Skin = u._Skin;
		_Bitmap = u._Bitmap;
		_ClickMask = u._ClickMask;
		
		_Tab = u._Tab;
		_EnableScale = u._EnableScale;
		_MovieName = u._MovieName;
		_PlayAtStartIdx = u._PlayAtStartIdx;
		_LoopTimes = u._LoopTimes;
		
		_Text = u._Text;
		_TextRect = u._TextRect;
		_ScaleText = u._ScaleText;
		
		_Priority = u._Priority;
		
		_Invisible = u._Invisible;
		_Disabled = u._Disabled;
		_NotInteractive = u._NotInteractive;
		
		_ClickSound = u._ClickSound;
		_ClickSnSound = u._ClickSnSound;
		
		_AttachCursorOffset = u._AttachCursorOffset;
		_RollOverCursorName  = u._RollOverCursorName ;
		
		_RotationPivot =  u._RotationPivot;
		_RotateAngle =  u._RotateAngle;
		_RotateSpeed = u._RotateSpeed;
		_ToolTip.CopyData(u._ToolTip);
		_AnimInfo = u._AnimInfo;
		
		// Children are cleared first, so a source with no or empty children leaves null. Each
		// child becomes a new UiItemInfoC via its CopyData, dropping any subclass fields of the
		// source children.
		_ChildItems = null;
		if(u._ChildItems!= null && u._ChildItems.Length > 0)
		{
			_ChildItems = new UiItemInfoC[u._ChildItems.Length];
			for(int i = 0; i < u._ChildItems.Length; i++)
			{
				_ChildItems[i] = new UiItemInfoC();
				_ChildItems[i].CopyData(u._ChildItems[i]);
			}
		}		
	}
}
