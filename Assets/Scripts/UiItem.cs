/*
 * Implements a hierarchical immediate-mode GUI element that draws a bitmap through Unity's GUI
 * calls. It keeps its own layout rectangle, clip rectangle and transform matrices, and owns a
 * priority-ordered list of child items that receive every update, render and visibility call in
 * turn. Each frame Update advances rotation and the timed scale, move and colour blends, refreshes
 * the matrices, follows the cursor if attached, hit-tests the mouse, then recurses into children;
 * OnGUI later pushes the local matrix onto GUI.matrix, draws, renders children and restores the
 * matrix. Most persistent settings live in the shared mItemInfo record, so SetData and the setters
 * write straight into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base item; the static CreateItem factory picks a subclass from the info record's type field.
/// </summary>
public class UiItem
{        
    public UiInterface mInterface;	
    public UiItemInfoC mItemInfo;
    public UiItemType mType;

    /// <summary>
    /// Last state passed to SetState; this class only stores it.
    /// </summary>
    protected UiItemState mState;
	/// <summary>
	/// True after SetSubRect and false after RemoveSubRect; chooses whether sizes come from
	/// mClipRect or the full bitmap.
	/// </summary>
	protected bool mClip;
    //------------
    //item dimension	
    protected float mWidth;
    /// <summary>
    /// Unscaled content size, normally the bitmap's pixel size; zero when no bitmap is set.
    /// </summary>
    protected float mHeight;
	
    /// <summary>
    /// mClipRect is the source sub-rectangle in bitmap pixels; mOuterRect is the full scaled bitmap
    /// drawn inside the clip group, offset so the clip region starts at the group origin.
    /// </summary>
    protected Rect mClipRect = Constant.RectZero;
    protected Rect mOuterRect = Constant.RectZero;
    /// <summary>
    /// Layout rectangle in local space: scaled size, with an origin of zero, centred or taken from
    /// the cursor offset (see UpdateRectPos); hit tests and drawing use it.
    /// </summary>
    protected Rect mRect = Constant.RectZero;
    //------------
    //rotate
    protected Matrix4x4 mMatrix = Matrix4x4.identity;            
    /// <summary>
    /// mMatrix is this item's translate and pivot rotation; mMatrixFull is the parent's full matrix
    /// times mMatrix and maps local points to root GUI space.
    /// </summary>
    protected Matrix4x4 mMatrixFull = Matrix4x4.identity;//cache for speed
    //------------
    //global tooltip location	
    public Vector2 mToolTipPos = Vector2.zero;
    /// <summary>
    /// Tooltip size, replaced by the skin's Label fixed size in SetToolTip; the width bounds the
    /// tooltip in UpdateToolTipPos.
    /// </summary>
    public float mToolTipWidth = 100f;
    public float mToolTipHeight = 50f;
    //------------
    //scaling variables
    protected float mScaleTimer = 0f; //if timer > 0 it is running	    
    /// <summary>
    /// The scale timer counts down from the duration; Update interpolates with timer / duration.
    /// </summary>
    protected float mScaleDuration = 0f;

    //------------
    //moveTo variables
    protected float mPosTimer = 0f; //if timer > 0 it is running
    /// <summary>
    /// Same countdown scheme as the scale timer, applied to position.
    /// </summary>
    protected float mPosDuration = 0f;
 
    //----------------
    //color blending variables
    protected float mColorTimer = 0f; //if timer > 0 it is running
    /// <summary>
    /// Same countdown scheme, applied to mBlendColor.
    /// </summary>
    protected float mColorDuration = 0f;
    //-------------

    protected int mNumItems;
    /// <summary>
    /// Set by the add, append and insert child methods and cleared by RemoveChildItem; UpdateMatrix
    /// reads the parent's full matrix through it.
    /// </summary>
    protected UiItem mParentItem;

    protected UiItemUserData mUserData;
    	 
    protected bool mShowHotSpot = false;
	public bool mAttachToCursor = false;	

	public bool mForceButton=false;// force texture to be drawn even for attached items
	public bool mForceTexture = false;// if bitmap no need to box it
    public bool mForceUpdate = false;

    public Color mBlendColor = Color.white;

    /// <summary>
    /// Start and end scale of a ScaleTo blend.
    /// </summary>
    protected Vector2 mSScale = Constant.Vector2One;
    protected Vector2 mEScale = Constant.Vector2One;

    /// <summary>
    /// Start and end position of a MoveTo blend; only x and y are used.
    /// </summary>
    protected Vector2 mSPos = Constant.Vector2One;
    protected Vector2 mEPos = Constant.Vector2One;

    /// <summary>
    /// Start and end colour of a ColorBlendTo blend.
    /// </summary>
    protected Color mSColor = Color.white;
    protected Color mEColor = Color.white;

    /// <summary>
    /// Child items in draw and update order; AddChildItem may re-sort them with mItemComparer by
    /// priority.
    /// </summary>
    protected List<UiItem> mItems = new List<UiItem>();
    private UiItemComparer mItemComparer = new UiItemComparer();

    /// <summary>
    /// Requested size in pixels from SetScaleInPixels; SetTexture re-applies it while x is above
    /// zero, and SetScale and SetUniformScale set it back to zero.
    /// </summary>
    protected Vector2 mScaleInPixel = Vector2.zero;

    public UiItem() { }

    // item as a bitmap
    public UiItem(Rect irect, int priority)
    {
        // Creates the info record when none exists, because Initialize writes priority and
        // position into it.
        if (mItemInfo == null)
            mItemInfo = new UiItemInfoC();

        Initialize(irect, priority);
        mItemInfo._Type = UiItemType.BITMAP;        
    }

    public UiItem(float px, float py, int priority)
    {
        // Gives a zero-size item at a point; Initialize(float, float, int) does not call
        // UpdateRect, so mRect keeps its default.
        if (mItemInfo == null)
            mItemInfo = new UiItemInfoC();

        Initialize(px, py, priority);
        mItemInfo._Type = UiItemType.BITMAP;
    }

    public UiItem(Texture itexture, float px, float py, int priority)
    {
        if (mItemInfo == null)
            mItemInfo = new UiItemInfoC();

        // The texture's name becomes the item name before sizing from the texture.
        if (itexture != null)
            SetName(itexture.name);
        Initialize(itexture, px, py, priority);
        mItemInfo._Type = UiItemType.BITMAP;		
    }

    public UiItem(UiItemInfoC uidata)
    {
        // Adopts the caller's record itself, then sizes from its bitmap before SetData so that
        // pixel scaling in SetData can divide by the real width and height.
        mItemInfo = uidata;
        Initialize(uidata._Bitmap, uidata._Pos.x, uidata._Pos.y, uidata._Priority);        
        if (uidata.mHasChild)
        {
            // The cast to UiItemInfo selects the overload that also builds the child items listed
            // in the record.
            SetData((UiItemInfo)uidata);
        }
        else
        {
            SetData(uidata);
        }
        mItemInfo._Type = UiItemType.BITMAP;
    }

    public UiItem(UiInterface iface, Texture itexture, float px, float py, int priority)
    {
        // Same as the texture constructor, but it also binds the owning interface and leaves the
        // name unset.
        if (mItemInfo == null) mItemInfo = new UiItemInfoC();
        mInterface = iface;

        Initialize(itexture, px, py, priority);
        mItemInfo._Type = UiItemType.BITMAP;
    }

    public void Initialize(Rect irect, int priority)
    {
        // Size comes from the rectangle, not a texture; the rect's x and y become the position.
        SetPriority(priority);
        mWidth = irect.width;
        mHeight = irect.height;
        SetPosition(irect.x, irect.y);
        UpdateRect();
    }

    public void Initialize(float px, float py, int priority)
    {
        // Clears the size, so a later texture or rect call must set it.
        SetPriority(priority);
        mWidth = 0;
        mHeight = 0;
        SetPosition(px, py);
    }

    public void Initialize(Texture itexture, float px, float py, int priority)
    {
        // The position call zeroes the size first; the bitmap's pixel size then replaces it when
        // present.
        Initialize(px, py, priority);
        mItemInfo._Bitmap = itexture;
        if (mItemInfo._Bitmap != null)
        {
            mWidth = mItemInfo._Bitmap.width;
            mHeight = mItemInfo._Bitmap.height;
        }
        else
        {
            mWidth = 0;
            mHeight = 0;
        }
        UpdateRect();
    }

    public virtual void ClearData() 
    {
        // Clears children depth-first; the base item holds no data of its own to clear.
        foreach (UiItem item in mItems)
        {
            item.ClearData();
        }
    }

    /// <summary>
    /// Shadows object.GetType, so a call through a UiItem reference returns the UI item type from
    /// the record, not the runtime class.
    /// </summary>
    public UiItemType GetType() { return mItemInfo._Type; }
//-------
//text
    public virtual void SetText(string txt) { mItemInfo._Text = txt; }
    public virtual string GetText() { return mItemInfo._Text; }
//-------
    public void Set3DItemVisibilityRecursive(bool t, bool save)
    {
        // With save set, true saves the current visibility and applies it, while false restores
        // the saved value; without save the visibility is set directly. Only ITEM3D items change,
        // but the walk still visits every child.
        if (GetType() == UiItemType.ITEM3D)
        {
            if (save)
            {
                if (t)
                    (this as UiItem3D).SaveAndSetVisibility(t);
                else
                    (this as UiItem3D).RestoreVisibility();
            }
            else
            {
                (this as UiItem3D).SetVisibility(t);
            }
        }
        foreach (UiItem item in mItems)
            item.Set3DItemVisibilityRecursive(t, save);
    }

    public UiInterface GetInterface() { return mInterface; }

    public void SetInterfaceRecursive(UiInterface iface)
    {
        // The interface is needed for coordinate conversion and hit tests, so adding a subtree
        // binds all descendants.
        mInterface = iface;
        foreach (UiItem item in mItems)
            item.SetInterfaceRecursive(iface);
    }

    public void SetHotSpotVisible(bool t) { mShowHotSpot = t; }

    public void AttachToCursor(float offX, float offY)
    {
        // The offset is added to the cursor position by UpdateWithCursorPosition every frame while
        // attached.
        mAttachToCursor = true;
        mItemInfo._AttachCursorOffset.x = offX;
        mItemInfo._AttachCursorOffset.y = offY;
    }

    public void SetAttachToCursorOffset(Vector2 offset)
    {
        mItemInfo._AttachCursorOffset = offset;
    }

    public void DetachFromCursor()
    {
        // Zeroing the offset matters because UpdateMatrix and UpdateRectPos also read it for
        // zero-width items that are not attached.
        mAttachToCursor = false;
        mItemInfo._AttachCursorOffset.y = 0;
        mItemInfo._AttachCursorOffset.x = 0;
    }

    /// <summary>
    /// Links the user data back to this item before storing it.
    /// </summary>
    public void SetUserData(UiItemUserData ud) { ud._Item = this;  mUserData = ud; }
    public UiItemUserData GetUserData() { return mUserData; }
    
    /// <summary>
    /// Replaces any existing user data with a fresh object holding only the index; its item
    /// back-link is not set here.
    /// </summary>
    public void SetUserDataInt(int i) { mUserData = new UiItemUserData(); mUserData._Index = i; }
    public int GetUserDataInt() { return mUserData._Index; }

    public void SetBlendColor(Color c) { mBlendColor = c; }
    public Color GetBlendColor() { return mBlendColor; }

    public string GetName() { return mItemInfo._Name; }

    //-----
    public static UiItem CreateItem(UiItemInfoC id)
    {
        UiItem item=null;

        // A zero x scale means no scale was set, so all three components default to 1; z counts
        // how many times scaling was applied.
        if (id._Scale.x == 0)
        {
            id._Scale.z = 1; //keep track how many times you scaled
            id._Scale.y=1;
            id._Scale.x=1;
        }

        // Each listed type maps to its own class; unlisted types leave item null.
        switch (id._Type)
        {
            case UiItemType.BITMAP:
                item = new UiItem(id);
                break;
            case UiItemType.BUTTON:
                item = new UiButton(id);
                break;
            case UiItemType.TOGGLE:
                item = new UiToggleButton(id);
                break;
            case UiItemType.TEXT:
                item = new UiText(id);
                break;
            case UiItemType.EDITBOX:
                item = new UiEditBox(id);
                break;
            case UiItemType.ANIM2D:
                item = new UiAnim2D(id);
                break;
            case UiItemType.MOVIE:
                item = new UiMovie(id);
                break;
            case UiItemType.SLIDERBAR:
                item = new UiSliderBar(id);
                break;
        }
        // NA quietly yields null; any other unmatched type is logged.
        if (item==null && (id._Type != UiItemType.NA))
        {
            Debug.LogError("UiItem [" + id._Name + "] type " + id._Type.ToString() + " creation failed.");
        }
        return item;
    }


    public void SetCenterReg(bool centerReg)
    {
        // Recomputes the rect so the origin moves between the top-left corner and the centre right
        // away.
        mItemInfo._CenterReg = centerReg;
        UpdateRect();
    }

    public bool GetCenterReg() { return mItemInfo._CenterReg; }

    public Vector2 GetCursorAttachOffset() { return mItemInfo._AttachCursorOffset; }
    public void SetCursorAttachOffset(Vector2 coffset) { mItemInfo._AttachCursorOffset = coffset; }
    public void SetCursorAttachOffset(float ox, float oy)
    {
        mItemInfo._AttachCursorOffset.x = ox;
        mItemInfo._AttachCursorOffset.y = oy;
    }

    public void SetData(UiItemInfo uidata)
    {
        // Applies the item's own fields first, then builds one item per child record and adds it
        // with AddChildItem, so priority ordering applies.
        SetData((UiItemInfoC)uidata);
        if (uidata._ChildItems != null)
        {
            foreach (UiItemInfoC cid in uidata._ChildItems)
            {
                // Clearing mHasChild makes the child's constructor take the flat overload, so
                // child lists inside a child record are not expanded by this path.
                cid.mHasChild = false;
                UiItem item = CreateItem(cid);
                AddChildItem(item);
            }
        }
    }

    public void SetData(UiItemInfoC uidata)
    {
        // The record is adopted rather than copied; later setters write into the caller's object.
        mItemInfo = uidata;
        SetPriority(uidata._Priority);
        SetPosition(uidata._Pos.x, uidata._Pos.y);
        // An empty name keeps the current one.
        if (uidata._Name.Length > 0)
            SetName(uidata._Name);
        if (uidata._Scale.x != 0)
        {
            // A scale flagged as pixels is turned into a factor from the bitmap size, and the flag
            // is cleared so the stored record is not read as pixels again.
            if(uidata._ScaleInPixels)
            {
                SetScaleInPixels(uidata._Scale.x, uidata._Scale.y);
                uidata._ScaleInPixels = false;
            }
            else
            {
                SetScale(uidata._Scale.x, uidata._Scale.y);
            }
        }
        // The record's negative flags (disabled, not interactive, invisible) go through the
        // setters, which store them back unchanged.
        SetDisabled(uidata._Disabled);
        SetInteractive(!uidata._NotInteractive);
        SetVisibility(!uidata._Invisible);
        SetText(uidata._Text);
        if (uidata._ClickSound != null)
            Debug.LogError("PLEASE USE CLICK SN SOUND INSTEAD item = "+uidata._Name);
        // Recomputes the rect so the centred origin uses the scaled size.
        if(uidata._CenterReg)
            UpdateRect();
        
        // Rotation and spin speed are applied last; Update uses the speed to advance the angle
        // each frame.
        SetRotation(uidata._RotateAngle, uidata._RotationPivot.x, uidata._RotationPivot.y);
        SetRotateSpeed(uidata._RotateSpeed);
    }


    static public UiItem GetItemAt(List<UiItem> items, int idx)
    {
        // Linear walk; an index at or beyond Count, or a negative one, returns null.
        int i = 0;
        foreach (UiItem item in items)
        {
            if (i == idx)
                return item;
            i++;
        }
        return null;
    }

    static public int FindNewPriority(List<UiItem> items, int idx)
    {
        // The head gets 10 above the current first item, e.g. 60 when the first is 50; an empty
        // list starts at 100.
        if (idx == 0)
        {
            if (items.Count > 0)
                return GetItemAt(items, 0).mItemInfo._Priority + 10;
            else
                return 100;
        }
        // Appending gives 10 below the last, e.g. 30 when the last is 40.
        if (idx >= items.Count)
            return GetItemAt(items, items.Count - 1).mItemInfo._Priority - 10;
        
        // Inserting between neighbours averages them with integer division: 50 and 40 give 45, 50
        // and 49 give 49, and equal values return that value.
        int p1 = GetItemAt(items, idx - 1).mItemInfo._Priority;
        int p2 = GetItemAt(items, idx).mItemInfo._Priority;
        if (p1 == p2)
            return p1;
        return (p1 + p2) / 2;
    }

//---------------------

    public List<UiItem> GetChildren() { return mItems; }
    public int GetNumChildren() { return mItems.Count; }
    public void ClearChildItems()
    {
        // Children get ClearData before the list is emptied; their mParentItem fields are left as
        // they were.
        foreach (UiItem item in mItems)
        {
            item.ClearData();
        }
        // Drops every child reference held by this item.
        mItems.Clear();
    }

    public int FindChildItemIndex(UiItem item) { return mItems.IndexOf(item); }

    public UiItem FindChildItemAt(int idx) { return mItems[idx]; }

    public UiItem GetParentItem() { return mParentItem; }

    public UiItem AddChildItem(UiItem item)
    {
        // -99999 acts as the last priority for an empty list, so the first child sorts unless its
        // priority is at or below that value.
        int last = -99999;
        if (mItems.Count > 0)
            last = mItems[mItems.Count - 1].GetPriority();
        mItems.Add(item);
        item.SetInterfaceRecursive(mInterface);
        item.mParentItem = this;
        // Sorts only when the new priority is above the previous tail's; an item at or below the
        // tail is already in place and keeps its append position.
        if (item.GetPriority() > last)
            mItems.Sort(mItemComparer); // if item added outside drawing time order must be maintained
        return item;
    }

    public UiItem AppendChildItem(UiItem item)
    {
        item.SetInterfaceRecursive(mInterface);
        // Overwrites the item's priority with one 10 below the tail, or 100 for an empty list, so
        // no sort is needed.
        item.mItemInfo._Priority = FindNewPriority(mItems, mItems.Count);
        item.mParentItem = this;
        mItems.Add(item);
        return item;
    }

    public UiItem InsertChildItemAt(UiItem item, int idx)
    {
        // Inserting at Count is an append, which needs the tail rule in FindNewPriority.
        if (idx == mItems.Count)
            return AppendChildItem(item);
        item.SetInterfaceRecursive(mInterface);
        // The priority is chosen from the neighbours at idx before the insert shifts them.
        item.mItemInfo._Priority = FindNewPriority(mItems, idx);
        item.mParentItem = this;
        mItems.Insert(idx, item);
        return item;
    }

    public UiItem FindChildItem(string iname)
    {
        foreach (UiItem item in mItems)
        {
            if (item.GetName() == iname)
                return item;
        }
        return null;
    }

    public virtual bool RemoveChildItem(UiItem item)
    {
        // Clears the interface's hover reference before removal so it doesn't keep pointing at a
        // detached item; mInterface must be set.
        if (item == mInterface.GetMouseOverItem())
            mInterface.SetMouseOverItem(null);
        //---
        if (mItems.Remove(item))
        {
            item.mParentItem = null;
            return true;
        }
        return false;
    }

//---------------------
 
    public virtual void SetTexture(Texture tex)
    {
        // Only a different texture triggers resizing.
        if (mItemInfo._Bitmap != tex)
        {
            mItemInfo._Bitmap = tex;
            if (tex)
            {
                mWidth = mItemInfo._Bitmap.width;
                mHeight = mItemInfo._Bitmap.height;
                // A stored pixel size is re-applied, so a texture of another resolution still
                // fills the same pixels; e.g. 128 px over a 64 px texture gives scale 2.
                if (mScaleInPixel.x > 0)
                {
                    SetScaleInPixels(mScaleInPixel.x, mScaleInPixel.y);
                }
                else 
                {
                    UpdateRect();
                }
            }
            else
            {
                // With no texture the size and rect collapse to zero.
                mHeight = mWidth = 0;
                mRect.height = 0;
                mRect.width = 0;
                UpdateRect();
            }
        }
    }

    public virtual void SetTextureNoResizing(Texture tex)
    {
        // Swaps the bitmap but leaves size, scale and rect alone, so the new texture is drawn into
        // the old rectangle.
        if (mItemInfo._Bitmap != tex)
        {
            mItemInfo._Bitmap = tex;
        }
    }
    
    public Texture GetTexture() { return mItemInfo._Bitmap; }

    public AudioClip GetClickSoundClip() { return mItemInfo._ClickSnSound._AudioClip; }
    public void SetClickSoundClip(AudioClip sc) { mItemInfo._ClickSnSound._AudioClip = sc; }
    
    public void SetClickSound(AudioClip sc, SnSettings ssettings)
    {
        mItemInfo._ClickSnSound._AudioClip = sc;
        mItemInfo._ClickSnSound._Settings = ssettings;
    }
    //_-------
    //tooltips
    public string GetToolTipText() 
    { 
       return mItemInfo._ToolTip._Text; 
    }

    public AudioClip GetToolTipSoundClip()
    {
        // Logs the name when the record is null; the next line still reads the record.
        if (mItemInfo == null)
            Debug.LogError(GetName());
        if (mItemInfo._ToolTip._SnSound == null) return null;
        return mItemInfo._ToolTip._SnSound._AudioClip;
    }

    public void SetToolTipSound(AudioClip snd)
    {
        if (mItemInfo == null)
            Debug.LogError(GetName());

        // The first clip creates a sound whose settings follow the listener; later calls replace
        // only the clip and keep existing settings.
        if (mItemInfo._ToolTip._SnSound == null)
        {
            mItemInfo._ToolTip._SnSound = new SnSound(snd, new SnSettings());
            mItemInfo._ToolTip._SnSound._Settings._FollowListener = true; //3d at listner location
        }
        else
        {
            // Pool, priority and other settings keep their values.
            mItemInfo._ToolTip._SnSound._AudioClip = snd;
        }
    }

    public void SetToolTipSound(AudioClip inClip, string inPool, int inPriority)
    {
        // Sets the clip first, which also creates the sound and settings when missing; each null
        // level is then logged, and the pool and priority are written regardless.
        SetToolTipSound(inClip);
        if (mItemInfo == null)
        {
            Debug.LogError("ItemInfo bad");
        }
        else if (mItemInfo._ToolTip == null)
        {
            Debug.LogError("ItemInfo ToolTip bad");
        }
        else if (mItemInfo._ToolTip._SnSound == null)
        {
            Debug.LogError("ItemInfo ToolTip snSOund bad");
        }
        else if (mItemInfo._ToolTip._SnSound._Settings == null)
        {
            Debug.LogError("ItemInfo ToolTip snSOund settings bad");
        }
        mItemInfo._ToolTip._SnSound._Settings._Pool = inPool; 
        mItemInfo._ToolTip._SnSound._Settings._Priority = inPriority; 
    }

    public void SetToolTipSound(SnSound snd)
    {// same as getting the pointer. you must be sure it doesn't change from under you
        // Stores the given object itself, so later changes to it affect this tooltip.
        mItemInfo._ToolTip._SnSound = snd;
        if (snd != null && snd._AudioClip != null)
        {
            if (snd._Settings._Pool == null || snd._Settings._Pool.Length == 0)
                Debug.LogError("Tooltip sound pool is not set. clip = "+snd._AudioClip.name);
        }
    }

    public SnSound GetToolTipSound()
    {
        return mItemInfo._ToolTip._SnSound;
    }

    public void SetToolTip(string toolTip, GUISkin ttskin, float offx, float offy, AudioClip snd)
    {
        mItemInfo._ToolTip._Text = toolTip;
        SetToolTipSound(snd);
        mItemInfo._ToolTip._Skin = ttskin;
        mItemInfo._ToolTip._Offset.x = offx;
        mItemInfo._ToolTip._Offset.y = offy;
        // A skin's Label fixed width and height become the tooltip size; without a skin the
        // previous size stays.
        if (ttskin)
        {
            GUIStyle lb = ttskin.GetStyle("Label");
            mToolTipWidth = lb.fixedWidth;
            mToolTipHeight = lb.fixedHeight;
        }
    }

    public void SetToolTip(string toolTip, GUISkin ttskin, float offx, float offy, SnSound snSnd)
    {
        mItemInfo._ToolTip._Text = toolTip;
        SetToolTipSound(snSnd);
        mItemInfo._ToolTip._Skin = ttskin;
        mItemInfo._ToolTip._Offset.x = offx;
        mItemInfo._ToolTip._Offset.y = offy;
        if (ttskin)
        {
            GUIStyle lb = ttskin.GetStyle("Label");
            mToolTipWidth = lb.fixedWidth;
            mToolTipHeight = lb.fixedHeight;
        }
    }
    //------------

    public Vector2 RootToLocalPoint(Vector2 pos)
    {
        // Points are lifted to Vector3 with z = 0 so the 4x4 matrix applies.
        Vector3 p = new Vector3(pos.x, pos.y);
        // Inverting the full matrix takes a root GUI point into this item's local space, undoing
        // all parent translations and rotations.
        p = mMatrixFull.inverse.MultiplyPoint3x4(p);
        return new Vector2(p.x, p.y);
    }

    public Vector2 LocalToRootPoint(Vector2 pos)
    {
        Vector3 p = new Vector3(pos.x, pos.y);
        p = mMatrixFull.MultiplyPoint3x4(p);
        Vector2 r = new Vector2(p.x, p.y);
        return r;
    }

    public virtual Vector2 ScreenToBitMapPos(Vector2 pos)
    {
        // Screen to GUI, GUI to local, then to the bitmap's own pixels.
        pos = mInterface.ScreenToGUIPoint(pos);            
        pos = RootToLocalPoint(pos);            
        // Subtracting the rect origin and the clip offset makes the result relative to the full
        // bitmap's top-left, not to the visible rect.
        pos.x = pos.x-(mRect.x + mOuterRect.x);
        pos.y = pos.y-(mRect.y + mOuterRect.y);
        pos.x = pos.x / mItemInfo._Scale.x;
        pos.y = pos.y / mItemInfo._Scale.y;
        //flip vertical            
        pos.y = mHeight - pos.y;
        return pos;
    }

//---------------

    public virtual void SetToScreenPosition(float px, float py)
    {
        // The screen point is turned into GUI space, then stored as the local position.
        Vector2 apos = new Vector2(px, py);
        apos = mInterface.ScreenToGUIPoint(apos);
        SetPosition(apos.x, apos.y);
    }

    public virtual Rect GetRenderRectOnScreen()
    {
        // Matrices are refreshed first so the result matches the current position and angle.
        UpdateMatrix();
        
        Vector2 apos = new Vector2(mRect.x, mRect.y);
        apos = LocalToRootPoint(apos);            
        Vector2 p1, p2, p3;
        // When rotated, all four corners are mapped and their min and max form the axis-aligned
        // bounding box in root GUI space.
        if (mItemInfo._RotateAngle != 0)
        {
            Vector2 apos2 = new Vector2(mRect.x + mRect.width, mRect.y);
            p1 = LocalToRootPoint(apos2);
            Vector2 apos3 = new Vector2(mRect.x, mRect.y + mRect.height);
            p2 = LocalToRootPoint(apos3);
            Vector2 apos4 = new Vector2(mRect.x + mRect.width, mRect.y + mRect.height);
            p3 = LocalToRootPoint(apos4);
            float minX = Mathf.Min(Mathf.Min(Mathf.Min(apos.x, p1.x), p2.x), p3.x);
            float maxX = Mathf.Max(Mathf.Max(Mathf.Max(apos.x, p1.x), p2.x), p3.x);

            float minY = Mathf.Min(Mathf.Min(Mathf.Min(apos.y, p1.y), p2.y), p3.y);
            float maxY = Mathf.Max(Mathf.Max(Mathf.Max(apos.y, p1.y), p2.y), p3.y);

            Rect r = new Rect(minX, minY, maxX - minX, maxY - minY);
            return r;
        }
        else
        {
            // Without rotation, the mapped top-left plus the unscaled rect size is enough.
            Rect r = new Rect(apos.x, apos.y, mRect.width, mRect.height);
            return r;
        }
    }

    public virtual Vector2 GetScreenPosition()
    {
        // The local origin, i.e. the item position, mapped to root space and then to screen space.
        Vector2 p = LocalToRootPoint(Vector2.zero);
        return mInterface.GUIToScreenPoint(p, true);
        
    }

    public virtual Vector2 GetPosition()
    {
        return mItemInfo._Pos;
    }

    public virtual void SetRotation(float rAngle, float pivotX, float pivotY)
    {
        mItemInfo._RotateAngle = rAngle;
        mItemInfo._RotationPivot.x = pivotX;
        mItemInfo._RotationPivot.y = pivotY;
    }

    public virtual void SetPosition(float px, float py, bool isGlobal)
    {
        // Global coordinates are treated as screen points and converted before storage.
        if (isGlobal)
        {
            SetToScreenPosition(px, py);
            return;
        }
        mItemInfo._Pos.x = px;
        mItemInfo._Pos.y = py;
        
        // Only centred or cursor-attached items need the rect origin recomputed; others are
        // anchored at their top-left corner.
        if (mItemInfo._CenterReg || mAttachToCursor) 
            UpdateRectPos();
        else
        {
            // A top-left origin means the rect sits at (0,0) in local space and position comes
            // only from the matrix.
            mRect.x=0;
            mRect.y=0;
        }
    }

    public virtual void SetPosition(float px, float py)
    {
        SetPosition(px, py, false);
    }


    public virtual void SetScaleInPixels(float sx, float sy)
    {
        //ASSUMES AN ITEM IS 1:1 with its texture
        mScaleInPixel.x = sx;
        // Example: a 64x32 texture with sx = 128, sy = 64 gives scale (2, 2); with a clip rect the
        // clip size is the divisor, and with a zero size only the pixel request is stored.
        mScaleInPixel.y = sy;
        if (mClip)
        {
            SetScale(sx / mClipRect.width, sy / mClipRect.height);
        }
        else if (mWidth > 0 && mHeight > 0)
        {
            SetScale(sx / mWidth, sy / mHeight);
        }
    }

    public void SetScale()
    {
        // A pixel scale is converted using the record's text rect size, e.g. 200 px over width 100
        // gives 2; a zero dimension falls back to 1.
        if (mItemInfo._ScaleInPixels)
        {
            if (mItemInfo._TextRect.width != 0f && mItemInfo._TextRect.height != 0f)
            {
                mItemInfo._Scale.x = mItemInfo._Scale.x / mItemInfo._TextRect.width;
                mItemInfo._Scale.y = mItemInfo._Scale.y / mItemInfo._TextRect.height;
                mItemInfo._ScaleInPixels = false;
            }
            else
            {
                mItemInfo._Scale.x = 1f;
                mItemInfo._Scale.y = 1f;
                mItemInfo._ScaleInPixels = false;
            }
        }
        // The resulting scale is kept as the base that SetUniformScale offsets.
        mItemInfo._OrgScale = mItemInfo._Scale;
        // Children convert and store their own base scale as well.
        for(int i=0,n=mItems.Count;i<n;i++)
        {
            mItems[i].SetScale();
        }
    }
    public virtual void SetUniformScale(float sx, float sy)
    {// to keep original and allow animated scaling
        // Items with scaling disabled keep their scale, but children are still visited.
        if (mItemInfo._EnableScale)
        {
            // The arguments are added to the base scale rather than replacing it, so 0 returns to
            // the base and 0.1 grows by a tenth of the unscaled size.
            mItemInfo._Scale.x = mItemInfo._OrgScale.x + sx;
            mItemInfo._Scale.y = mItemInfo._OrgScale.y + sy;

            mScaleInPixel.x = 0f;
            mScaleInPixel.y = 0f;

            // The rect is resized directly instead of through UpdateRect.
            float wScale = mItemInfo._Scale.x * mWidth;
            float hScale = mItemInfo._Scale.y * mHeight;
            float wDelta = wScale - mRect.width;
            float hDelta = hScale - mRect.height;

            // Shifting by half the growth keeps the centre fixed: 100 wide to 120 wide moves x
            // left by 10.
            mRect.x -= wDelta / 2f;
            mRect.y -= hDelta / 2f;

            mRect.width = wScale;
            mRect.height = hScale;
        }
        // The same offsets are passed on to every child.
        for (int i=0,n=mItems.Count;i<n;i++)
        {
            mItems[i].SetUniformScale(sx, sy);
        }
    }

    public virtual void SetScale(float sx, float sy)
    {
        // An absolute factor; it drops any stored pixel request.
        mItemInfo._Scale.x = sx;
        mItemInfo._Scale.y = sy;

        mScaleInPixel.x = 0f;
        mScaleInPixel.y = 0f;

        // A clipped item recomputes its outer rect through SetSubRect, which then updates the
        // rect.
        if (mClip)
        {
            SetSubRect(mClipRect);
        }
        else
        {
            UpdateRect();
        }
    }

    public Vector2 GetScale()
    {
        return mItemInfo._Scale;
    }

    //---------
    public void RemoveSubRect() { mClip = false; mOuterRect.x = 0; mOuterRect.y = 0; UpdateRect(); }

    public virtual void SetSubRect(Rect r)
    {
        // The visible rect becomes the clip size times scale, while the full bitmap is drawn
        // shifted left and up.
        mClip = true;
        mClipRect = r;
        // Example: clip at x = 16 with scale 2 gives an outer offset of -32, so bitmap pixel 16
        // lands at the group's left edge.
        mOuterRect.x = -r.x * mItemInfo._Scale.x;
        mOuterRect.y = -r.y * mItemInfo._Scale.y;

        // The outer rect spans the whole scaled bitmap, so the region outside the clip is drawn
        // but hidden by the group.
        mOuterRect.width = mWidth * mItemInfo._Scale.x;
        mOuterRect.height = mHeight * mItemInfo._Scale.y;
        UpdateRect();
    }

    public void SetPriority(int p) { mItemInfo._Priority = p; }
    /// <summary>
    /// Higher-priority children come earlier under the new-priority helper, which adds above the
    /// head and subtracts at the tail.
    /// </summary>
    public int GetPriority() { return mItemInfo._Priority; }

    //-----------------

    public void SetDisabled(bool t) { mItemInfo._Disabled = t; }
    public void Disable() { this.SetDisabled(true); }
    public void Enable() { this.SetDisabled(false); }
    /// <summary>
    /// The record stores negative flags, so these accessors invert them.
    /// </summary>
    public bool IsDisabled() { return mItemInfo._Disabled == true; }
    public bool IsInteractive(){return mItemInfo._NotInteractive == false;}
    
    public void SetInteractive(bool t) { mItemInfo._NotInteractive = !t; }
    public bool IsVisible() { return mItemInfo._Invisible == false; }
    
    public virtual void SetVisibility(bool t) { mItemInfo._Invisible = !t; }
    public void SetName(string iname) { mItemInfo._Name = iname; }

    //--------
    public void MoveToConstSpeed(Vector3 end, float speed)
    {

        // The z of end is dropped when it is stored as a Vector2.
        mEPos = end;
        mSPos = mItemInfo._Pos;
        // Duration is distance over speed, e.g. 300 units at 100 per second gives 3 s; a zero
        // speed gives an unbounded duration.
        float dist = Vector3.Distance(mEPos, mSPos);
        mPosDuration = dist / speed;
        mPosTimer = mPosDuration;
    }

    public void MoveTo(Vector3 end, float duration)
    {
        // Starts from the current position.
        mEPos = end;
        mSPos = mItemInfo._Pos;
        mPosDuration = duration;
        mPosTimer = mPosDuration;
    }

    public void MoveTo(Vector3 start, Vector3 end, float duration)
    {
        // The item blends from start even if it is elsewhere now.
        mEPos = end;
        mSPos = start;
        mPosDuration = duration;
        mPosTimer = duration;
    }

    public void StopMoveTo()
    {
        // Stops where it is; the end callback is not called.
        mPosTimer = 0;
    }

    public void SetRotateSpeed(float rSpeed)
    {
        mItemInfo._RotateSpeed = rSpeed;
    }

    public void ScaleTo(Vector3 start, Vector3 end, float duration)
    {
        // Only x and y of the scale vectors are used when blending.
        mEScale = end;
        mSScale = start;
        mScaleDuration = duration;
        mScaleTimer = duration;
    }

    public void StopScaleTo()
    {
        mScaleTimer = 0;
    }

    public void ColorBlendTo(Color start, Color end, float duration)
    {
        mEColor = end;
        mSColor = start;
        mColorDuration = duration;
        mColorTimer = duration;
    }

    public void StopColorBlendTo()
    {
        mColorTimer = 0f;
    }

    /// <summary>
    /// Each completed blend reports to the owning interface; subclasses may override.
    /// </summary>
    public virtual void EndScaleTo() { mInterface.EndScaleTo(this); }
    public virtual void EndMoveTo() { mInterface.EndMoveTo(this); }
    public virtual void EndColorBlendTo() { mInterface.EndColorBlendTo(this); }
    public virtual void ProcessClicked() { }

    //-------------
    public void PlayAnim2D()
    {
        // Plays this item's animation if it is one, then every descendant's.
        if (GetType() == UiItemType.ANIM2D)
            (this as UiAnim2D).Play(0, -1, 1f);   
        for(int i=0,n=mItems.Count;i<n;i++)
            mItems[i].PlayAnim2D();
    }

    public void StopAnim2D()
    {
        if (GetType() == UiItemType.ANIM2D)
            (this as UiAnim2D).Stop();
        for(int i=0,n=mItems.Count;i<n;i++)
            mItems[i].StopAnim2D();
    }

    /// <summary>
    /// Hovering starts the subtree's 2D animations and leaving stops them.
    /// </summary>
    public virtual void ProcessHoverEnter() { PlayAnim2D(); }
    public virtual void ProcessHoverExit() { StopAnim2D(); }

    //----------------
    public void UpdateMatrix()
    {
        //update rotation matrix
        Vector2 pos = mItemInfo._Pos;
        
        // Zero-width items not attached to the cursor are offset by the attach offset. The
        // parent's full matrix is read as it is, so a parent must refresh before its children;
        // Update and OnGUI refresh the parent first.
        if (mWidth == 0.0f && !mAttachToCursor)
            pos += mItemInfo._AttachCursorOffset;

        // Translation to the item position.
        mMatrix = Matrix4x4.TRS(new Vector3(pos.x, pos.y, 0), Quaternion.identity, Vector3.one);                                    
        // Translate to the pivot, rotate about z, translate back, so the item turns about the
        // pivot in local space.
        if (mItemInfo._RotateAngle != 0)
        {
            pos = mItemInfo._RotationPivot;
            Matrix4x4 m2 = Matrix4x4.TRS(new Vector3(pos.x, pos.y, 0), Quaternion.Euler(0, 0, mItemInfo._RotateAngle), Vector3.one);
            mMatrix *= m2;
            Matrix4x4 m3 = Matrix4x4.TRS(new Vector3(-pos.x, -pos.y, 0), Quaternion.identity, Vector3.one);
            mMatrix *= m3;
        }
        //update full matrix
        if (mParentItem != null)
            mMatrixFull = mParentItem.mMatrixFull * mMatrix;
        else
            mMatrixFull = mMatrix;
    }

    public void UpdateWithCursorPosition()
    {
        Vector2 pos;
        // Input.mousePosition has its origin bottom-left, while GUI space is top-left, so y is
        // flipped.
        Vector3 cpos = Input.mousePosition;
        // The cursor offset is applied in GUI space after conversion.
        pos = new Vector2(cpos.x, Screen.height - Input.mousePosition.y);
        pos = mInterface.ScreenToGUIPoint(pos);
        pos = pos + mItemInfo._AttachCursorOffset;
        SetPosition(pos.x, pos.y);
    }

    public virtual void Update()
    {
        // Hidden or disabled items skip all updates, including their children's, unless
        // mForceUpdate is set.
        if (!mForceUpdate)
        {
            if (!IsVisible())
                return;
            if (IsDisabled())
                return;
        }

        // Spin speed in degrees per second accumulates into the angle.
        if (mItemInfo._RotateSpeed != 0)
            mItemInfo._RotateAngle += mItemInfo._RotateSpeed * Time.deltaTime;
        // The matrix is built before this frame's move and cursor follow; OnGUI rebuilds it before
        // drawing.
        UpdateMatrix();

        //----
        //begin scaling timer update
        if (mScaleTimer > 0)
        {
            //scaling

            mScaleTimer -= Time.deltaTime;
            // Finishing snaps to the exact end scale and fires the callback once.
            if (mScaleTimer <= 0)
            {
                mScaleTimer = 0;
                SetScale(mEScale.x, mEScale.y);
                EndScaleTo();
            }
            else
            {
                // Lerp from end to start with timer / duration: the ratio falls from 1 to 0, so
                // the scale moves from start to end; e.g. at timer 0.25 of 1 s it is 75% of the
                // way.
                SetScale(Mathf.Lerp(mEScale.x, mSScale.x, mScaleTimer / mScaleDuration),
                    Mathf.Lerp(mEScale.y, mSScale.y, mScaleTimer / mScaleDuration));
            }
        }
        //end scaling timer update

        //begin pos update timer
        if (mPosTimer > 0)
        {
            // Counts down with the same end snap and callback as scaling.
            mPosTimer -= Time.deltaTime;
            if (mPosTimer <= 0)
            {
                mPosTimer = 0;
                SetPosition(mEPos.x, mEPos.y);
                EndMoveTo();
            }
            else
            {
                // Same reversed lerp as scaling, applied to x and y of the position.
                SetPosition(Mathf.Lerp(mEPos.x, mSPos.x, mPosTimer / mPosDuration), Mathf.Lerp(mEPos.y, mSPos.y, mPosTimer / mPosDuration));
            }
        }
        //end position timer update
        //---

        //begin color timer update
        if (mColorTimer > 0)
        {
            mColorTimer -= Time.deltaTime;
            if (mColorTimer <= 0)
            {
                mColorTimer = 0;
                mBlendColor = mEColor;
                EndColorBlendTo();
            }
            else
            {
                // Same reversed lerp for the colour used by OnGUI.
                mBlendColor = Color.Lerp(mEColor, mSColor, mColorTimer / mColorDuration);
            }
        }
        //end color timer update
        //---
        if (mAttachToCursor)
            UpdateWithCursorPosition();
        // Hit testing runs after movement so it uses this frame's position for the rect but the
        // earlier matrix.
        CheckMouseState();

        // Children update after the parent, so they read its fresh full matrix.
        UpdateChildren();
    }

	
	public void RenderChildren()
	{
		// Children draw in list order, so later items appear on top.
		foreach (UiItem item in mItems)
		{
		    item.OnGUI();
		}
	}

	public void UpdateChildren()
	{
		// Children apply their own visibility and disabled checks inside Update.
		foreach (UiItem item in mItems)
		{
		    item.Update();
		}
	}
	
    public virtual void OnGUI()
    {        
        // Invisible items skip drawing themselves and their children.
        if (mItemInfo._Invisible)
            return;
        // Refreshes the matrix here as well so drawing uses the position set during this frame's
        // Update.
        UpdateMatrix(); // to avoid glitch when moving    
        GUI.skin = null;
        // The incoming GUI matrix is saved so children rendered below stack onto it and it can be
        // restored.
        Matrix4x4 stack = GUI.matrix;
        // Only the local matrix is multiplied, because the parent's transform is already in
        // GUI.matrix while children render.
        GUI.matrix = GUI.matrix * mMatrix;

        if (mItemInfo._Bitmap != null)
        {
            GUI.contentColor = mBlendColor;                        
            GUI.backgroundColor = mBlendColor;
            // Disabled either here or on the interface greys the drawing.
            bool enable = !((mItemInfo._Disabled || mInterface._Disabled));

            GUI.enabled = enable;
            Rect dispRect;

            // Clipping uses a GUI group the size of mRect, within which the shifted outer rect is
            // drawn.
            if (mClip)
            {
                GUI.BeginGroup(mRect);
                dispRect = mOuterRect;
            }
            else
            {
                dispRect = mRect;
            }
			// && binds tighter: draw as a plain texture when mForceTexture is set, or when
			// attached to the cursor without mForceButton.
			if (mForceTexture || mAttachToCursor && !mForceButton)
			{
				if (mClip)
					Debug.LogError(GetName() + " Clipping failed");
				GUI.DrawTexture(dispRect, mItemInfo._Bitmap);
			}
			else
			{
				// A style using the bitmap as background lets GUI.Box draw the item text over it;
				// the cast requires a Texture2D.
				GUIStyle gs = new GUIStyle();
				gs.normal.background = (Texture2D)mItemInfo._Bitmap;
				gs.active.background = (Texture2D)mItemInfo._Bitmap;
				GUI.Box(dispRect, mItemInfo._Text, gs);
			}//enable button processing again
            // Ends the group and restores enabled and colours before children draw.
            if (mClip)
                GUI.EndGroup();
            GUI.enabled = true;
            //restore color            
            GUI.contentColor = Color.white;
            GUI.backgroundColor = Color.white;
        }
                
        //two rules: if false type will render whatver its child is, for an item
        //with children GUI.enabled reset is not guaranteed
        RenderChildren();

        // Restores the saved matrix so siblings don't inherit this item's transform.
        GUI.matrix = stack;
    }

    public void UpdateToolTipPos()
    {
        // The tooltip offset is a local point, mapped to root space and then to screen.
        mToolTipPos = LocalToRootPoint(mItemInfo._ToolTip._Offset);
        mToolTipPos = mInterface.GUIToScreenPoint(mToolTipPos, false);
        //keep it on the screen

        if (mToolTipPos.x < 0)
        {
            mToolTipPos.x = 0;
        }

        // Clamped horizontally to [0, screen width - tooltip width]; if the tooltip is wider than
        // the screen this clamp wins and x goes negative. Vertical position is not clamped.
        if (mToolTipPos.x > mInterface._ScreenHorRes - mToolTipWidth)
        {
            mToolTipPos.x = mInterface._ScreenHorRes - mToolTipWidth;
        }
    }

    public virtual bool CheckMouseState()
    {
        // Only logged; the interface is used below.
        if (mInterface == null)
        {
            Debug.LogError("!!! item belongs to no interface " + GetName());
        }

        // Hit testing stops while the interface snap flag is set, or when another interface holds
        // global exclusivity.
        if (UiInterface.mSnap)
            return false;

        if (UiInterface._GlobalExclusiveInt != null &&
                mInterface != UiInterface._GlobalExclusiveInt)
            return false;
        
        // Disabled, not interactive or hidden items, or a disabled or non-interactive interface,
        // never receive hover or clicks.
        if (mItemInfo._Disabled || mItemInfo._NotInteractive || mItemInfo._Invisible
                || mInterface._Disabled || mInterface._NotInteractive)
            return false;
        Vector2 pos;
        Vector3 cpos = Input.mousePosition;
        // The cursor is flipped to top-left space and moved to GUI space like the cursor follow.
        pos = new Vector2(cpos.x, Screen.height - Input.mousePosition.y);
        pos = mInterface.ScreenToGUIPoint(pos);
        Vector3 spos = new Vector3(pos.x, pos.y);
        // The inverse full matrix brings the cursor into local space, so the test works under
        // rotation and nesting.
        spos = mMatrixFull.inverse.MultiplyPoint3x4(spos);
        pos.x = spos.x; pos.y = spos.y;

        // Local rect test; hover is set every frame the cursor is inside.
        if (mRect.Contains(pos))
        {
            if (mItemInfo._ToolTip._Text.Length > 0)
            {
                UpdateToolTipPos();
            }
            mInterface.SetMouseOverItem(this);
            // A click counts on release of the left button and is recorded only if no click was
            // processed in this frame number.
            if (Input.GetMouseButtonUp(0))
            {
                // because of the way i process messages there are two intefaces being checked and it changes the actual processed attribute
                //this way it is first in the list, but knows if hit
                if (UiInterface.mClickProcessedFrame != Time.frameCount)
                    mInterface.SetClickedItem(this);
            }
            // True means the cursor is over the item, whether or not it clicked.
            return true;
        }
        return false;
    }

    public void UpdateRectPos()
    {
        // Zero-width items not attached to the cursor take the attach offset as the rect origin.
        if (mRect.width == 0f && !mAttachToCursor)
        {
            mRect.x = mItemInfo._AttachCursorOffset.x;
            mRect.y = mItemInfo._AttachCursorOffset.y;
        }
        else if (mItemInfo._CenterReg)
        {
            // Centred: a 100x40 rect sits at (-50, -20), so the position is its middle.
            mRect.x = -mRect.width * 0.5f;
            mRect.y = -mRect.height * 0.5f;
        }
        else
        {
            // Default top-left anchor.
            mRect.y = 0f;
            mRect.x = 0f;
        }
    }

    public virtual void UpdateRect()
    {
        // Clipped items take their size from the clip rect, others from the whole content; both
        // times scale, e.g. 64 wide at scale 1.5 gives 96.
        if (mClip)
        {
            mRect.width = mItemInfo._Scale.x * mClipRect.width;
            mRect.height = mItemInfo._Scale.y * mClipRect.height;
        }
        else
        {
            mRect.width = mItemInfo._Scale.x * mWidth;
            mRect.height = mItemInfo._Scale.y * mHeight;
        }
        // The origin depends on the new size, so it is computed after.
        UpdateRectPos();
    }

    public virtual void SetState(UiItemState st, bool forceChange)
    {
        // Stores the state only; subclasses override this to react.
        mState = st;
    }
}
