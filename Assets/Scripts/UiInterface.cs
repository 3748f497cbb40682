/*
 * Hosts GUI items, menus and popups drawn through Unity's immediate-mode GUI at a fixed reference
 * resolution, scaled to the real screen by a matrix that child interfaces compose with their
 * parent's. Each frame Update advances an optional slide, clears the clicked and hovered items,
 * lets items, menus and popups update, then turns the result into hover enter and exit, tool-tip
 * timers, a cross-interface global hovered item and d-pad focus navigation. OnGUI draws letterbox
 * borders, an exclusive mask, the background, items interleaved with priority menus, popups and
 * the tool tip. Focus navigation works on a tab-sorted list built by InitFocusItems and indexed by
 * mIndex, with mPreviousIndex used to undo a move and to unhighlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Schema;

public class UiInterface : MonoBehaviour
{
    public enum DPadDirection
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Stored position; SetPosition keeps mRect at the origin, and UpdateMatrix turns this into the
    /// translation of mMatrix.
    /// </summary>
    public Vector2      _Pos                    = Vector2.zero;
    /// <summary>
    /// Reference resolution the layout is authored in; UpdateMatrix scales it to fit Screen.height
    /// and centres it horizontally, and it is the fallback size of mRect.
    /// </summary>
    public float        _ScreenHorRes           = 800;
    public float        _ScreenVerRes           = 600;
    /// <summary>
    /// Used as GUI.depth in OnGUI and to rank interfaces that hover an item in the same frame; the
    /// lower value wins there.
    /// </summary>
    public int          _Priority               = 10;

    /// <summary>
    /// Item descriptions turned into items by Initialize; DuplicateItem(string) also looks here for
    /// templates before searching live items.
    /// </summary>
    public UiItemInfo[] _ItemInfo               = null;

    public int          _Width                  = 0;
    public int          _Height                 = 0;
    public Texture      _Background             = null;
    public bool         _StretchBg              = false;
    public bool         _Visible                = true;
    public bool         _Disabled               = false;
    public bool         _NotInteractive         = false;

    public SnSound      _ClickSnSound           = new SnSound(null, new SnSettings());
    public AudioClip    _ClickSound             = null;
    public bool         _ClickSoundForce        = false;

    public Texture2D    _BorderTex              = null;

    /// <summary>
    /// Seconds of unbroken hover before the tool-tip text shows and before its sound plays.
    /// </summary>
    public float        _ToolTipTextDelay       = 1;
    public float        _ToolTipSndDelay        = 1;

    /// <summary>
    /// A positive duration makes Show animate between _SlideOutPos and _SlideInPos instead of
    /// toggling visibility at once.
    /// </summary>
    public float        _SlideDuration          = 0.0f;
    public Vector2      _SlideOutPos            = Vector2.zero;
    public Vector2      _SlideInPos             = Vector2.zero;

    protected Camera    mCamera                 = null;
    protected List<UiItem> mItems               = new List<UiItem>();
    /// <summary>
    /// Used by AddItem(UiItem) to reorder mItems when a newly added item's priority exceeds the
    /// previous last item's.
    /// </summary>
    private UiItemComparer mItemComparer        = new UiItemComparer();

    protected List<UiMenu> mMenus               = new List<UiMenu>();
    protected UiMenu    mSelectedMenu           = null;

    protected List<UiPopup> mPopups             = new List<UiPopup>();

    /// <summary>
    /// SetPosition keeps x and y at zero; only width and height vary. mBkRect is the rectangle the
    /// background is drawn in.
    /// </summary>
    protected Rect      mRect                   = Constant.RectZero;
    protected Rect      mBkRect                 = Constant.RectZero;

    protected UiItem    mClickedItem            = null;
    protected UiItem    mMouseOverItem          = null;
    protected UiItem    mMousePrevOverItem      = null;

    /// <summary>
    /// Winner from the previous frame, exposed by GetGlobalMouseOverItem; mNewGlobalMouseOverItem
    /// collects this frame's candidate and mGlobalMouseOverFrame marks which frame it belongs to.
    /// </summary>
    private static UiItem mGlobalMouseOverItem;
    private static UiItem mNewGlobalMouseOverItem;
    private static int mGlobalMouseOverFrame = 0;

    /// <summary>
    /// Seconds left of the current slide; zero means no slide is running. mSlideDir is 1 for
    /// sliding in and -1 for sliding out.
    /// </summary>
    private float       mSlideTimer             = 0.0f;
    private float       mSlideDir               = 0.0f;

    /// <summary>
    /// When set, the matrix is a plain translation composed with this parent's matrix, and sliding
    /// disables and re-enables the parent.
    /// </summary>
    protected UiInterface mParentInterface      = null;
    /// <summary>
    /// Set by Awake; while false, this interface updates and draws its popups itself.
    /// </summary>
    protected bool      mHasGameObject          = false;

    /// <summary>
    /// Only the interface stored here draws the full-screen mask set by SetExclusive.
    /// </summary>
    public static UiInterface _GlobalExclusiveInt = null;
    public static Texture2D _GlobalExclusiveMaskTexture = null;
    public static float _MaskTextureAlpha = 0.6f;

    protected bool      mToolTipTimerDisabled   = false;
    /// <summary>
    /// Tool-tip countdowns: -1 means idle and above zero means counting down; the text timer parks
    /// at 0 while the text is to be shown, which DrawToolTip checks.
    /// </summary>
    private float       mToolTipTextTimer       = -1;
    private float       mToolTipSndTimer        = -1;
    protected AudioClip mToolTipSnd             = null;
    protected SnIChannel mToolTipChannel        = null;

    protected Matrix4x4 mMatrix                 = Matrix4x4.identity;

    /// <summary>
    /// Frame of the last MarkInputProcessed call, shared by all interfaces; UpdateChildren skips a
    /// pending click in that same frame. -999 matches no real frame.
    /// </summary>
    public static int   mClickProcessedFrame    = -999;

    /// <summary>
    /// While true, every interface ignores hover enter and exit.
    /// </summary>
    public static bool  mSnap                   = false;

    /// <summary>
    /// Navigation order for d-pad focus, built by InitFocusItems.
    /// </summary>
    protected List<UiItem> mFocusItems          = new List<UiItem>();

    /// <summary>
    /// Returns the previous frame's winner, since Update publishes the candidate only when a new
    /// frame begins.
    /// </summary>
    public static UiItem GetGlobalMouseOverItem()
    {
        return mGlobalMouseOverItem;
    }

    public UiInterface()
    {
    }

    /// <summary>
    /// Alternative to the component path through Awake; mHasGameObject stays false, so popups are
    /// driven from this interface.
    /// </summary>
    public UiInterface(Texture bkTexture, int priority)
    {
        Initialize(bkTexture, priority);
    }

    public virtual void Start()
    {
    }

    ///
    /// Sorts item array that have the 'Tab' property filled in the data.
    ///
    private void SortTabbedItems(ref UiItem[] validItems)
    {
        // Exchange sort into ascending _Tab order, in place; items with equal tabs may change
        // relative order. Example tabs 3,1,2: at i=0 the first two swap giving 1,3,2, then at i=1
        // the last two swap giving 1,2,3.
        for (int i = 0; i < (validItems.Length - 1); i++)
        {
            for (int j = (i + 1); j < validItems.Length; j++)
            {
                if (validItems[i].mItemInfo._Tab > validItems[j].mItemInfo._Tab)
                {
                    UiItem temp = validItems[i];
                    validItems[i] = validItems[j];
                    validItems[j] = temp;
                }
            }
        }
    }

    ///
    /// Returns a collection of valid parent-level active items so that they can
    /// be sorted based on their Tab number.
    ///
    private UiItem[] GetValidItems()
    {
        // Two passes over mItems: count visible items, then fill an array of exactly that size, so
        // the array has no null slots.
        int counter = 0;
        int visibleCount = 0;
        UiItem[] validItems = null;

        // Filtering out the items that are not visible...
        foreach (UiItem item in mItems)
        {
            if (item.IsVisible())
            {
                visibleCount += 1;
            }
        }
        
        validItems = new UiItem[visibleCount];
        foreach (UiItem item in mItems)
        {
            if (item.IsVisible())
            {
                validItems[counter] = item;
                counter += 1;
            }
        }

        // Sorting the container based on the 'Tab' number.
        SortTabbedItems(ref validItems);
        return validItems;
    }

    ///
    /// Returns a collection of valid childrent items of the parent.  It's a
    /// reduced list of children items which will be sorted based on their Tab number.
    ///
    private UiItem[] GetValidChildItems(UiItem parentItem)
    {
        // Only direct children at indexes 0 to numChildren-1 are examined; both passes apply the
        // same text-or-button, interactive and visible test so the count matches the fill.
        int numChildren = parentItem.GetNumChildren();
        UiItem[] validItems = null;
        int valCounter = 0;
        int itemCounter = 0;

        // Keeping only interactive, visible text and button items
        for (int j = 0; j < numChildren; j++)
        {
            UiItem childItem = parentItem.FindChildItemAt(j);
            if (childItem.GetType() == UiItemType.TEXT || childItem.GetType() == UiItemType.BUTTON)
            {
                if (childItem.IsInteractive() && childItem.IsVisible())
                {                
                    valCounter += 1;
                }
            }
        }

        validItems = new UiItem[valCounter];
        for (int j = 0; j < numChildren; j++)
        {
            UiItem childItem = parentItem.FindChildItemAt(j);
            
            if (childItem.GetType() == UiItemType.TEXT || childItem.GetType() == UiItemType.BUTTON)
            {
                if (childItem.IsInteractive() && childItem.IsVisible())
                {
                    validItems[itemCounter] = childItem;
                    itemCounter += 1;
                }
            }
        }

        // Sorting the container based on the 'Tab' number.
        SortTabbedItems(ref validItems);
        return validItems;
    }

    ///
    /// Gets a reduced list with items that have 'Tab' property filled in data,
    /// so focus effects will be applied to them.  These items will reside in 
    /// a list called mFocusItems.
    ///
    private void InitFocusItems(bool ignoreDefault)
    {
        // Nothing is rebuilt while the focus effect is off, so mFocusItems keeps its previous
        // contents.
        if (!_IsFocusEffectEnabled)
        {
            return;
        }

        // The old list is unhighlighted before it is cleared, otherwise items dropped from it
        // would keep their focus scale and state.
        ResetFocusInfo();
        mFocusItems.Clear();

        if (mItems.Count > 0)
        {
            // Resulting order is each visible top-level item in tab order, followed by its
            // qualifying children, also tab-sorted; a top-level item that is not text or button,
            // or not interactive, is left out but still contributes its children.
            UiItem[] validItems = GetValidItems();
            foreach (UiItem item in validItems)
            {
                // Include text, button type items
                if (item.GetType() == UiItemType.TEXT  ||
                    item.GetType() == UiItemType.BUTTON)
                {
                    // Exclude disabled items.  Disabled items will be
                    // dynamically handled in the FocusOnItem function.
                    if (item.IsInteractive())
                    {
                        mFocusItems.Add(item);
                        item.SetScale();
                    }
                }
                
                UiItem[] validChildItems = GetValidChildItems(item);
                foreach (UiItem item1 in validChildItems)
                {
                    mFocusItems.Add(item1);
                }
            }
        }

        // -1 means nothing focused. From there TOP or LEFT goes negative and FocusOnItem undoes
        // it, a step of 1 reaches index 0, and a step of N reaches N-1.
        mIndex = -1;
        mPreviousIndex = -1;
        mValidItem = false;
        if (!ignoreDefault)
        {
            HighlightFocusedItem();
        }
    }

    ///
    /// for removing and re-adding buttons 
    ///
    public void UpdateFocusItems()
    {
        // Rebuilds with ignoreDefault true, so no highlight call follows the rebuild.
        InitFocusItems(true);
    }

    private void ResetFocusInfo()
    {
        // Sets every listed item back to zero focus scale and NORMAL state, without touching
        // animations.
        if (mFocusItems.Count > 0)
        {
            foreach (UiItem item in mFocusItems)
            {
                item.SetUniformScale(0.0f, 0.0f);
                item.SetState(UiItemState.NORMAL, false);
            }
        }
    }

    ///
    /// The flag is set to false whenever the menu is initialized in which
    /// a button that has the 'DefaultFocus' property is highlighted.  This
    /// method forces the check between valid adjacent items when the DPad
    /// direction button is clicked.
    ///
    public void ResetValidItem()
    {
        // Clearing the flag blocks the remote A click in Update and the animation changes in
        // HighlightFocusedItem until the next d-pad move sets it again.
        mValidItem = false;
    }

    private void OnDisable()
    {
        // Each focus item's scale is restored from its stored original, then focus state is
        // cleared so re-enabling starts with nothing focused.
        foreach (UiItem item in mFocusItems)
        {
            item.mItemInfo._Scale = item.mItemInfo._OrgScale;
        }
        ResetFocusInfo();
        mIndex = -1;
        mPreviousIndex = -1;
    }

    ///
    /// Gets the previous/next valid item (essentially non-disabled) the highlight icon will navigate from and to.
    ///
    private int GetValidItemIndex()
    {
        // Returns mIndex when that item is enabled. Otherwise it searches forward if the move went
        // forward (mIndex >= mPreviousIndex), else backward, wrapping around once; -1 means every
        // other item is disabled too.
        int valIndex = -1;

        // Do not register a disabled element
        if (mFocusItems[mIndex].IsDisabled())
        {
            // Example: 5 items, a move from 3 to 4 which is disabled; the forward search from 5
            // finds nothing, so the wrap scans 0 to 3 and takes the first enabled one.
            if (mIndex >= mPreviousIndex)  // next element or new menu item
            {
                for (int i = (mIndex + 1); i < mFocusItems.Count; i++)
                {
                    if (!mFocusItems[i].IsDisabled())
                    {
                        valIndex = i;
                        break;
                    }
                }

                // If nothing was found, wrap around
                if (valIndex == -1)
                {
                    for (int i = 0; i < mIndex; i++)
                    {
                        if (!mFocusItems[i].IsDisabled())
                        {
                            valIndex = i;
                            break;
                        }
                    }
                }
            }
            else  // previous element
            {
                for (int i = (mIndex - 1); i >= 0; i--)
                {
                    if (!mFocusItems[i].IsDisabled())
                    {
                        valIndex = i;
                        break;
                    }
                }

                // If nothing was found, wrap around
                if (valIndex == -1)
                {
                    // The backward wrap starts at the last item and stops just above mIndex.
                    for (int i = (mFocusItems.Count - 1); i > mIndex; i--)
                    {
                        if (!mFocusItems[i].IsDisabled())
                        {
                            valIndex = i;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            valIndex = mIndex;
        }

        return valIndex;
    }

    private void FocusOnItem(DPadDirection dir)
    {
        if (!_IsFocusEffectEnabled)
        {
            return;
        }

        if (mFocusItems.Count > 0)
        {
            // Saved so an out-of-range move can be undone and so HighlightFocusedItem can
            // unhighlight the old item.
            mPreviousIndex = mIndex;

            // Items form a grid: with _IsArrangedRight they fill row by row, so up and down step
            // by _NumCols and left and right by 1; otherwise column by column, so up and down step
            // by 1 and left and right by _NumRows. Example: row order, 3 columns, index 4, TOP
            // gives 1.
            if (dir == DPadDirection.TOP)
            {
                if (_IsArrangedRight)
                {
                    mIndex -= _NumCols;
                }
                else
                {
                    mIndex -= 1;
                }
            }
            else if (dir == DPadDirection.BOTTOM)
            {
                if (_IsArrangedRight)
                {
                    mIndex += _NumCols;
                }
                else
                {
                    mIndex += 1;
                }
            }
            else if (dir == DPadDirection.RIGHT)
            {
                if (_IsArrangedRight)
                {
                    mIndex += 1;
                }
                else
                {
                    mIndex += _NumRows;
                }
            }
            else if (dir == DPadDirection.LEFT)
            {
                if (_IsArrangedRight)
                {
                    mIndex -= 1;
                }
                else
                {
                    mIndex -= _NumRows;
                }
            }

            // A move past either end is cancelled rather than wrapped; mIndex returns to its
            // previous value and nothing is highlighted or played.
            if (mIndex > (mFocusItems.Count - 1))
            {
                mIndex = mPreviousIndex;
                return;
            }

            if (mIndex < 0)
            {
                mIndex = mPreviousIndex;
                return;
            }

            // Landing on a disabled item moves on to the nearest enabled item in the direction of
            // travel.
            int valIndex = GetValidItemIndex();
            if (valIndex != -1)
            {
                mIndex = valIndex;
            }
            else
            {
                // Return if there are no other valid items in the menu
                return;
            }

            HighlightFocusedItem();

            // Set after the highlight so the remote A click in Update is accepted for this item.
            mValidItem = true;
            PlayHighlightSound();
            ProcessDPadFocus(mFocusItems[mIndex]);
        }
    }

    ///
    /// Stops and start the rotate animation of child cog items depending on
    /// if the drill levels have the same icon name.
    ///
    private void ExceptionForDrillSubMenu(UiItem item, bool isStart)
    {
        // When the item's name is one of DrillData.mDrillLevels, the animation of the separate
        // item named "Anim" plus that name is played or stopped instead; the item itself is not
        // animated here. Only the first matching name is handled.
        string itemName = item.GetName();
        foreach (string name in DrillData.mDrillLevels)
        { 
            if (name == itemName)
            {
                item = FindItem("Anim" + name);

                if (isStart)
                {
                    item.PlayAnim2D();
                }
                else
                {
                    item.StopAnim2D();
                }
                break;
            }
        }
    }

    private void HighlightFocusedItem()
    {
        // Runs only when the focus index actually changed. The old item goes back to zero scale
        // and NORMAL, the new one gets _FocusScale and HIGHLIGHT and becomes the shared static
        // mFocusItem.
        if ((mIndex != mPreviousIndex) && _IsFocusEffectEnabled && (mFocusItems.Count > 0))
        {
            // Resetting the previous element
            if (mPreviousIndex != -1)
            {
                mFocusItems[mPreviousIndex].SetUniformScale(0.0f, 0.0f);
                mFocusItems[mPreviousIndex].SetState(UiItemState.NORMAL, false);
                // Animations change only while mValidItem is true; FocusOnItem sets it after
                // calling this method, so the first d-pad move after a reset changes scale and
                // state but no animation.
                if (mValidItem)
                {
                    // Possible exception for rotating icons that use anim2d !
                    if (GetName() == "UiDrillSubMenu")
                    {
                        ExceptionForDrillSubMenu(mFocusItems[mPreviousIndex], false);
                    }
                    else
                    {
                        mFocusItems[mPreviousIndex].StopAnim2D();
                    }
                }
            }

            // Highlighting the new element
            if (mIndex != -1)
            {
                mFocusItems[mIndex].SetUniformScale(_FocusScale, _FocusScale);
                mFocusItems[mIndex].SetState(UiItemState.HIGHLIGHT, false);
                mFocusItem = mFocusItems[mIndex];
                if (mValidItem)
                {
                    // Possible exception for rotating icons that use anim2d !
                    if (GetName() == "UiDrillSubMenu")
                    {
                        ExceptionForDrillSubMenu(mFocusItems[mIndex], true);
                    }
                    else
                    {
                        mFocusItems[mIndex].PlayAnim2D();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Component entry point: builds the interface from inspector data, then marks it as owning a
    /// GameObject.
    /// </summary>
    public virtual void Awake()
    {
        Initialize();
        mHasGameObject = true;
    }

    public virtual void Initialize()
    {
        // Width and height override the background size only when _Width is positive; a zero
        // _Height is then replaced with _ScreenVerRes by SetWidthHeight.
        Initialize(_Background, _Priority);
        if (_Width > 0)
        {
            SetWidthHeight(_Width, _Height, _StretchBg);
        }

        if (_ItemInfo != null)
        {
            foreach (UiItemInfo itemInfo in _ItemInfo)
            {
                // Items are added in array order; AddItem re-sorts mItems by priority when needed.
                itemInfo.mHasChild = true;
                AddItem(itemInfo);
            }
        }

        if (_SlideDuration > 0.0f)
        {
            SetSliding(_SlideDuration, _SlideOutPos, _SlideInPos);
        }
    }

    public void Initialize(Texture bkTexture, int priority)
    {
        // Capacity is only preset while the list is empty, leaving existing items untouched.
        if (mItems.Count == 0)
        {
            if (_ItemInfo != null)
            {
                mItems.Capacity = _ItemInfo.Length + 5;
            }
            else
            {
                mItems.Capacity = 10;
            }
        }

        if (mMenus.Count == 0)
        {
            mMenus.Capacity = 10;
        }
        mSelectedMenu = null;

        _Background = bkTexture;
        // With a background, mRect and mBkRect take its pixel size; without one, mRect covers the
        // reference resolution and mBkRect keeps its prior value.
        if (_Background)
        {
            mRect.width = _Background.width;
            mRect.height = _Background.height;
            mBkRect = mRect;
        }
        else
        {
            mRect.width = _ScreenHorRes;
            mRect.height = _ScreenVerRes;
        }

        _Priority = priority;
        // Rebuilds the matrix for the current _Pos and screen size.
        SetPosition(_Pos.x, _Pos.y);

        // The SnSound's clip is replaced only when an inspector clip is set.
        if (_ClickSound != null)
        {
            _ClickSnSound._AudioClip = _ClickSound;
        }
    }

    public void SetPriority(int p)
    {
        _Priority = p;
    }

    public int GetPriority()
    {
        return _Priority;
    }

    /// <summary>
    /// Static, so one exclusive interface applies to the whole program. The mask texture is flagged
    /// with DontDestroyOnLoad so it survives scene loads.
    /// </summary>
    public static void SetExclusive(UiInterface iface, Texture2D maskTexture, float alpha)
    {
        _GlobalExclusiveMaskTexture = maskTexture;
        DontDestroyOnLoad(_GlobalExclusiveMaskTexture);
        _GlobalExclusiveInt = iface;
        _MaskTextureAlpha = alpha;
    }

    public void SetCamera(Camera cam)
    {
        mCamera = cam;
    }

    public Camera GetCamera()
    {
        return mCamera;
    }

    public UiMenu GetSelectedMenu()
    {
        return mSelectedMenu;
    }

    public void SetWidthHeight(int w, int h, bool stretchbkg)
    {
        // Non-positive sizes fall back to the reference resolution; the background rectangle
        // follows only when stretchbkg is true.
        if (w > 0)
        {
            mRect.width = w;
        }
        else
        {
            mRect.width = _ScreenHorRes;
        }

        if (h > 0)
        {
            mRect.height = h;
        }
        else
        {
            mRect.height = _ScreenVerRes;
        }

        if (stretchbkg)
        {
            mBkRect = mRect;
        }
    }

    /// <summary>
    /// Position is carried by the matrix rather than by the rectangles, which stay at the origin.
    /// </summary>
    public void SetPosition(float px, float py)
    {
        _Pos.x = px;
        _Pos.y = py;
        mRect.x = 0.0f;
        mBkRect.x = 0.0f;
        mRect.y = 0.0f;
        mBkRect.y = 0.0f;

        UpdateMatrix();
    }

    /// <summary>
    /// Forwards to every menu; items are not changed here.
    /// </summary>
    public virtual void SetInteractive(bool t)
    {
        _NotInteractive = !t;
        foreach (UiMenu menu in mMenus)
        {
            menu.SetInteractive(t);
        }
    }

    public virtual void SetVisibility(bool t)
    {
        // Only the selected menu is told, and 3D items get the change recursively; 2D items are
        // not visited, as OnGUI skips drawing while _Visible is false.
        _Visible = t;

        // Also set menu and 3D item visibility
        if (mSelectedMenu != null)
        {
            mSelectedMenu.SetVisibility(t);
        }
        foreach (UiItem item in mItems)
        {
            item.Set3DItemVisibilityRecursive(t, true);
        }
    }

    public string GetName()
    {
        return this.GetType().ToString();
    }

    /// <summary>
    /// Clearing mValidItem keeps the remote A click from firing on a stale focus after enabling
    /// again.
    /// </summary>
    public void SetDisabled(bool t)
    {
        _Disabled = t;
        foreach (UiMenu menu in mMenus)
        {
            menu.SetDisabled(t);
        }
        ResetValidItem();
    }

    public void Disable()
    {
        SetDisabled(true);
    }

    public void Enable()
    {
        SetDisabled(false);
    }

    public UiItem GetClickedItem()
    {
        return mClickedItem;
    }

    public void SetClickedItem(UiItem item)
    {
        mClickedItem = item;
    }

    public UiItem GetMouseOverItem()
    {
        return mMouseOverItem;
    }

    public void SetMouseOverItem(UiItem item)
    {
        mMouseOverItem = item;
    }

    public UiItem AddItem(UiItemInfo id)
    {
        // Returns null without adding anything when UiItem.CreateItem yields no item.
        UiItem item = UiItem.CreateItem(id);
        if (item != null)
        {
            AddItem(item);
        }
        return item;
    }

    public int GetNumItems()
    {
        return mItems.Count;
    }

    /// <summary>
    /// Each item's data is cleared before the list is emptied; menus and popups are kept.
    /// </summary>
    public virtual void ClearItems()
    {
        foreach (UiItem item in mItems)
        {
            item.ClearData();
        }
        mItems.Clear();
    }

    /// <summary>
    /// The copy is created and enabled but not added to this interface. Its tool-tip SnSound
    /// reference is detached and rebuilt through SetToolTipSound with the same clip, pool and
    /// priority.
    /// </summary>
    public UiItem DuplicateItem(int i)
    {
        UiItemInfo id = new UiItemInfo();
        id.CopyData(mItems[i].mItemInfo);
        UiItem item = UiItem.CreateItem(id);
        item.Enable();
        SnSound snd = item.mItemInfo._ToolTip._SnSound;
        item.mItemInfo._ToolTip._SnSound = null;
        item.SetToolTipSound(snd._AudioClip, snd._Settings._Pool, snd._Settings._Priority);
        return item;
    }

    public UiItem DuplicateItem(string iname)
    {
        int i;
        // Inspector templates in _ItemInfo are searched first, then live items by name; null if
        // neither holds the name.
        for (i = 0; _ItemInfo != null && i < _ItemInfo.Length; i++)
        {
            if (_ItemInfo[i]._Name == iname)
            {
                UiItemInfo id = new UiItemInfo();
                id.CopyData(_ItemInfo[i]);
                UiItem item = UiItem.CreateItem(id);
                item.Enable();
                SnSound snd = item.mItemInfo._ToolTip._SnSound;
                item.mItemInfo._ToolTip._SnSound = null;
                item.SetToolTipSound(snd._AudioClip, snd._Settings._Pool, snd._Settings._Priority);
                return item;
            }
        }

        for (i = 0; i < mItems.Count; i++)
        {
            if (mItems[i].mItemInfo._Name == iname)
            {
                break;
            }
        }
        // The loop leaves i equal to mItems.Count only when no item matched.
        if (i == mItems.Count)
        {
            return null;
        }

        return DuplicateItem(i);
    }

    /// <summary>
    /// The index must be in range; List indexing throws otherwise.
    /// </summary>
    public UiItem FindItemAt(int idx)
    {
        return mItems[idx];
    }

    public UiItem FindFirstItem()
    {
        return (mItems.Count > 0) ? mItems[0] : null;
    }

    public UiItem FindLastItem()
    {
        return (mItems.Count > 0) ? mItems[mItems.Count - 1] : null;
    }

    public int FindItemIndex(UiItem item)
    {
        return mItems.IndexOf(item);
    }

    /// <summary>
    /// Adds at the end with a priority computed by UiItem.FindNewPriority for that position,
    /// without sorting; the item and its children are pointed at this interface first.
    /// </summary>
    public UiItem AppendItem(UiItem item)
    {
        item.SetInterfaceRecursive(this);
        item.mItemInfo._Priority = UiItem.FindNewPriority(mItems, mItems.Count);
        mItems.Add(item);
        return item;
    }

    /// <summary>
    /// Appending at idx == Count goes through AppendItem; other positions are inserted with a
    /// priority found for idx.
    /// </summary>
    public virtual UiItem InsertItemAt(UiItem item, int idx)
    {
        if (idx == mItems.Count)
        {
            return AppendItem(item);
        }

        item.SetInterfaceRecursive(this);
        item.mItemInfo._Priority = UiItem.FindNewPriority(mItems, idx);
        mItems.Insert(idx, item);
        return item;
    }

    public UiItem FindItem(string iname)
    {
        // Null or empty names return null at once.
        if (iname == null || iname.Length == 0)
        {
            return null;
        }

        // Depth-first: each top-level item is checked, then its children, before the next
        // top-level item; the first match wins.
        foreach (UiItem item in mItems)
        {
            if (item.GetName() == iname)
            {
                return item;
            }

            UiItem itemInMenu = item.FindChildItem(iname);
            if (itemInMenu != null)
            {
                return itemInMenu;
            }
        }

        return null;
    }

    public virtual bool RemoveItem(UiItem item)
    {
        // Clears the hover reference if it points at the removed item; ClearData is not called,
        // unlike in ClearItems.
        if (item == mMouseOverItem)
        {
            mMouseOverItem = null;
        }

        if (mItems.Remove(item))
        {
            return true;
        }
        return false;
    }

    public void ReplaceItem(UiItem itemOld, UiItem itemNew)
    {
        // itemOld must be in mItems; the new item takes its slot and user data but keeps its own
        // priority.
        itemNew.SetUserData(itemOld.GetUserData());
        mItems[mItems.IndexOf(itemOld)] = itemNew;
    }

    public virtual UiItem AddItem(UiItem item)
    {
        item.SetInterfaceRecursive(this);

        // With an empty list the new item compares against this sentinel. The list is sorted only
        // when the new item's priority exceeds the previous last item's; otherwise the item simply
        // stays at the end.
        int priorLastPriority = -99999;
        if (mItems.Count > 0)
        {
            priorLastPriority = mItems[mItems.Count - 1].GetPriority();
        }

        mItems.Add(item);
        if (item.GetPriority() > priorLastPriority)
        {
            mItems.Sort(mItemComparer);
        }

        item.SetInterfaceRecursive(this);
        return item;
    }

    public UiMovie AddMovie(string movieName, Texture bitmap, float px, float py, int priority)
    {
        return (UiMovie)AddItem(new UiMovie(movieName, bitmap, px, py, priority));
    }

    public UiButton AddButton(Rect brect, int priority)
    {
        return (UiButton)AddItem(new UiButton(brect, priority));
    }

    public UiButton AddButton(Texture itexture, int px, int py, int priority)
    {
        return (UiButton)AddItem(new UiButton(itexture, px, py, priority));
    }

    public UiItem AddButton(GUISkin iskin, int px, int py, int priority)
    {
        return AddItem(new UiButton(iskin, px, py, priority));
    }

    public UiToggleButton AddToggleButton(GUISkin iskin, int px, int py, int priority)
    {
        return (UiToggleButton)AddItem(new UiToggleButton(iskin, px, py, priority));
    }
    public UiItem AddItem(Texture itexture, int px, int py, int priority)
    {
        return AddItem(new UiItem(itexture, px, py, priority));
    }

    public UiItem AddItem(Rect irect, int priority)
    {
        return AddItem(new UiItem(irect, priority));
    }

    public virtual UiItem3D AddItem(Transform obj, int px, int py, int priority)
    {
        return (UiItem3D)AddItem(new UiItem3D(obj, px, py, priority));
    }

    public UiText AddText(GUISkin iskin, string text, int px, int py, Rect irect, int priority)
    {
        return (UiText)AddItem(new UiText(iskin, text, px, py, irect, priority));
    }

    public UiEditBox AddEditBox(GUISkin iskin, string text, int px, int py, Rect irect, int priority)
    {
    	return (UiEditBox)AddItem(new UiEditBox(iskin, text, px, py, irect, priority));
    }

    public UiAnim2D AddAnim2D(UiAnimInfo[] anims, float px, float py, int priority)
    {
        return (UiAnim2D)AddItem(new UiAnim2D(anims, px, py, priority));
    }

    public UiItem3D AddItem3D(Transform obj, int priority)
    {
        return (UiItem3D)AddItem(new UiItem3D(obj, priority));
    }

    public UiItem3D AddItem3D(Transform template, int px, int py, float sx, float sy, string iname, int priority)
    {
        UiItem item = null;
        Transform objClone = null;
        // The template is cloned, and both the clone's name and the item's name take iname.
        objClone = (Transform)Instantiate(template);
        objClone.name = iname;
        item = AddItem(objClone, px, py, priority);
        item.SetScale(sx, sy);
        item.SetName(iname);
        return (UiItem3D)item;
    }

    public UiMenu AddMenu(UiMenu menu)
    {
        // A menu whose mParentInterface already is this interface is only warned about and not
        // added again.
        if (menu.mParentInterface == this)
        {
            Debug.LogWarning("Menu " + menu._ParentBtnName + " already added to this interfcae.");
        }
        else
        {
            mMenus.Add(menu);
        }
        return menu;
    }

    public UiPopup AddPopup(UiPopup popup)
    {
        mPopups.Add(popup);
        // Popups start hidden; ProcessClicked shows one when its mOpenItem is clicked.
        popup.SetVisibility(false);
        return popup;
    }

    /// <summary>
    /// Stores the slide settings but starts nothing: the timer stays zero until Show.
    /// </summary>
    public void SetSliding(float duration, Vector2 outPos, Vector2 inPos)
    {
        _SlideOutPos = outPos;
        _SlideInPos = inPos;
        _SlideDuration = duration;
        mSlideTimer = 0.0f;
        mSlideDir = 1.0f;
    }

    public virtual void Show(bool t)
    {
        // Sliding in makes the interface visible first, since Update stops at once while hidden,
        // and disables it and its parent until the slide ends. Sliding out disables it and hides
        // it only in SlideOutEnd.
        if (_SlideDuration > 0.0f)
        {
            if (t)
            {
                SetVisibility(true);
                mSlideTimer = _SlideDuration;
                mSlideDir = 1.0f;
                Disable();
                if (mParentInterface != null)
                {
                    mParentInterface.Disable();
                }
            }
            else
            {
                mSlideTimer = _SlideDuration;
                mSlideDir = -1.0f;
                Disable();
            }
        }
        else
        {
            SetVisibility(t);
        }
    }

    /// <summary>
    /// Called by Update when a slide out finishes; re-enables the parent disabled by Show(true).
    /// </summary>
    public virtual void SlideOutEnd()
    {
        if (mParentInterface != null)
        {
            mParentInterface.Enable();
        }
        SetVisibility(false);
    }

    /// <summary>
    /// Called by Update when a slide in finishes.
    /// </summary>
    public virtual void SlideInEnd()
    {
        Enable();
    }

    /// <summary>
    /// Zero while the rectangle stays at the origin set by SetPosition.
    /// </summary>
    public virtual Vector2 Get2DOffset()
    {
        Vector2 offset = new Vector2(mRect.x, mRect.y);
        return offset;
    }

    public virtual Vector2 ScreenToGUIPoint(Vector2 screenpos)
    {
        Vector3 p = new Vector3(screenpos.x, screenpos.y, 0.0f);

        // Applies the inverse of the composed GUI matrix, so a screen point becomes a point in
        // this interface's reference units.
        p = GetScreenToGUIMatrix().MultiplyPoint3x4(p);

        Vector2 v = new Vector2(p.x, p.y);
        return v;
    }

    public virtual Vector2 GUIToScreenPoint(Vector2 uipos, bool finalscale)
    {
        Vector3 p = new Vector3(uipos.x, uipos.y, 0.0f);

        p = GetGUIToScreenMatrix().MultiplyPoint3x4(p);

        // Without final scale the result is divided by the real screen size and multiplied by the
        // reference one, e.g. x 960 on a 1280-wide screen with _ScreenHorRes 800 gives 600.
        if (!finalscale)
        {
            p.x = p.x * (_ScreenHorRes / Screen.width);
            p.y = p.y * (_ScreenVerRes / Screen.height);
        }

        Vector2 v = new Vector2(p.x, p.y);
        return v;
    }

    public virtual void EndScaleTo(UiItem item)
    {
    }

    public virtual void EndMoveTo(UiItem item)
    {
    }

    public virtual void EndColorBlendTo(UiItem item)
    {
    }

    /// <summary>
    /// Makes every interface skip its pending click for the rest of this frame.
    /// </summary>
    public static void MarkInputProcessed()
    {
        mClickProcessedFrame = Time.frameCount;
    }

    /// <summary>
    /// Items update first, then enabled menus, then popups for interfaces without a GameObject.
    /// Update clears mClickedItem and mMouseOverItem just before calling this, so the checks at the
    /// end see only values set during these updates.
    /// </summary>
    public virtual void UpdateChildren()
    {
        UpdateMatrix();

        foreach (UiItem item in mItems)
        {
            item.Update();
        }

        foreach (UiMenu menu in mMenus)
        {
            if (!menu._Disabled)
            {
                menu.MenuUpdate();
            }
        }

        if (!mHasGameObject)
        {
            foreach (UiPopup popup in mPopups)
            {
                if (!popup._Disabled)
                {
                    popup.Update();
                }
            }
        }

        // A clicked item takes precedence over mouse-down and is processed only if no interface
        // called MarkInputProcessed this frame; otherwise holding the left button over the hovered
        // item puts it in CLICKED state.
        if (mClickedItem != null)
        {
            if (mClickProcessedFrame != Time.frameCount)
            {
                ProcessClicked(mClickedItem);
            }
        }
        else if (Input.GetMouseButton(0) && mMouseOverItem != null)
        {
            ProcessMouseDown(mMouseOverItem);
        }
    }
    
    /// <summary>
    /// -1 means nothing focused; FocusOnItem and ProcessHoverEnter move it, and mPreviousIndex
    /// holds the value before the last move.
    /// </summary>
    private int mIndex = 0;
    private int mPreviousIndex = 0;
    private bool mValidItem = false;
    /// <summary>
    /// _FocusScale is the uniform scale given to the focused item; _NumRows and _NumCols are the
    /// grid steps FocusOnItem uses.
    /// </summary>
    public bool _IsFocusEffectEnabled = false;
    public float _FocusScale = 0.1f;
    public int _NumRows = 0;
    public int _NumCols = 0;
    public bool _IsArrangedRight = false;
    public AudioClip _HighlightSound = null;
    /// <summary>
    /// Static: the item most recently highlighted by any interface's focus effect.
    /// </summary>
    public static UiItem mFocusItem;

    public virtual void Update()
    {
        // While hidden nothing runs, not even a slide in progress.
        if (!_Visible)
        {
            return;
        }

        if (mSlideTimer > 0.0f)
        {
            float posx = 0.0f, posy = 0.0f;
            mSlideTimer -= Time.deltaTime;
            if (mSlideTimer <= 0.0f)
            {
                mSlideTimer = 0.0f;
            }

            // f grows from 0 to 1 as the timer runs down. Example: duration 0.5 and timer 0.25
            // give f 0.5, so sliding in places the interface halfway from _SlideOutPos to
            // _SlideInPos. Positions are truncated to whole units.
            float f = 1.0f - (mSlideTimer / _SlideDuration);
            if (mSlideDir == 1.0f)
            {
                posx = (_SlideInPos.x - _SlideOutPos.x) * f + _SlideOutPos.x;
                posy = (_SlideInPos.y - _SlideOutPos.y) * f + _SlideOutPos.y;
            }
            else
            {
                posx = (_SlideOutPos.x - _SlideInPos.x) * f + _SlideInPos.x;
                posy = (_SlideOutPos.y - _SlideInPos.y) * f + _SlideInPos.y;
            }
            SetPosition((int)posx, (int)posy);

            // The timer was clamped to exactly 0 above, so this fires once at the end of the
            // slide.
            if (mSlideTimer == 0.0f)
            {
                if (mSlideDir == 1.0f)
                {
                    SlideInEnd();
                }
                else
                {
                    SlideOutEnd();
                }
            }
        }

        // The slide runs even while disabled, which Show relies on since it disables the interface
        // for the duration of the slide.
        if (_Disabled)
        {
            return;
        }

        // Reset each frame so only hover and click set during UpdateChildren count.
        mClickedItem = null;
        mMouseOverItem = null;
        UpdateChildren();
        // Called before mMousePrevOverItem is updated below, so it sees this frame's hover change
        // and restarts the tool-tip timers.
        ProcessToolTip();

        // Exit is sent before enter when the hovered item changes, then the new item is
        // remembered.
        if (mMouseOverItem != mMousePrevOverItem)
        {
            if (mMousePrevOverItem != null)
            {
                ProcessHoverExit(mMousePrevOverItem);
            }

            if (mMouseOverItem != null)
            {
                ProcessHoverEnter(mMouseOverItem);
            }
            mMousePrevOverItem = mMouseOverItem;
        }

        // The first interface to update in a new frame publishes last frame's candidate and seeds
        // this frame's with its own hover, possibly null. Later interfaces in the same frame
        // replace the candidate if it is null, if they own it and hover an item of lower item
        // priority, or if their own _Priority is lower than the owner's.
        if (Time.frameCount != mGlobalMouseOverFrame)
        {
            mGlobalMouseOverFrame = Time.frameCount;
            mGlobalMouseOverItem = mNewGlobalMouseOverItem;
            mNewGlobalMouseOverItem = mMouseOverItem;
        }
        else if (mMouseOverItem != null)
        {
            if (mNewGlobalMouseOverItem == null)
            {
                mNewGlobalMouseOverItem = mMouseOverItem;
            }
            else if (this == mNewGlobalMouseOverItem.mInterface)
            {
                if (mMouseOverItem.mItemInfo._Priority < mNewGlobalMouseOverItem.mItemInfo._Priority)
                {
                    mNewGlobalMouseOverItem = mMouseOverItem;
                }
            }
            else if (_Priority < mNewGlobalMouseOverItem.mInterface._Priority)
            {
                mNewGlobalMouseOverItem = mMouseOverItem;
            }
        }

        if (_IsFocusEffectEnabled && !_Disabled)
        {
            // Directions come from the remote's d-pad or the arrow keys, on release; only one
            // direction is handled per frame.
            WiiRemote remote = WiiInput.GetControllerState((uint)WiiInput.mouseController);
            if (remote.GetButtonUp(WiiButton.TOP) || Input.GetKeyUp(KeyCode.UpArrow))
            {
                FocusOnItem(DPadDirection.TOP);
            }
            else if (remote.GetButtonUp(WiiButton.BOTTOM) || Input.GetKeyUp(KeyCode.DownArrow))
            {
                FocusOnItem(DPadDirection.BOTTOM);
            }
            else if (remote.GetButtonUp(WiiButton.RIGHT) || Input.GetKeyUp(KeyCode.RightArrow))
            {
                FocusOnItem(DPadDirection.RIGHT);
            }
            else if (remote.GetButtonUp(WiiButton.LEFT) || Input.GetKeyUp(KeyCode.LeftArrow))
            {
                FocusOnItem(DPadDirection.LEFT);
            }

            // Remote button A = click
            if (Input.GetButtonUp("WiiMappedA_TestOnly") && (mFocusItems.Count > 0) && mValidItem && (mIndex != -1))
            {
                // The A click is accepted only after d-pad navigation set mValidItem, and only for
                // an enabled, visible focused item.
                if (!mFocusItems[mIndex].IsDisabled() && mFocusItems[mIndex].IsVisible())
                {
                    ProcessClicked(mFocusItems[mIndex]);
                }
            }
        }
    }

    public virtual void UpdateMatrix()
    {
        if (mParentInterface == null)
        {
            // Fit to height: scale is Screen.height over _ScreenVerRes and the leftover width
            // becomes a horizontal margin. Example 1280x720 with 800x600: scale 1.2, margin (1280
            // - 960) / 2 = 160, so _Pos.x 10 maps to 172.
            float scale = Screen.height / _ScreenVerRes;
            Vector3 v = new Vector3(scale, scale, 1.0f);
            scale = (Screen.width - (_ScreenHorRes * scale)) * 0.5f;
            mMatrix = Matrix4x4.TRS(new Vector3(_Pos.x * v.x + scale, _Pos.y * v.y, 0), Quaternion.identity, v);
        }
        else
        {
            // Child interfaces use a translation in the parent's units; GetGUIToScreenMatrix
            // composes it with the parent chain.
            mMatrix = Matrix4x4.TRS(new Vector3(_Pos.x, _Pos.y, 0), Quaternion.identity, new Vector3(1.0f, 1.0f, 1.0f));
        }
    }

    public Matrix4x4 GetGUIToScreenMatrix()
    {
        if (mParentInterface != null)
        {
            // The parent's matrix comes first, so the child's offset is scaled by the root's
            // scale.
            return mParentInterface.GetGUIToScreenMatrix() * mMatrix;
        }

        return mMatrix;
    }

    public Matrix4x4 GetScreenToGUIMatrix()
    {
        if (mParentInterface != null)
        {
            // Inverse of the full composed matrix.
            return GetGUIToScreenMatrix().inverse;
        }

        return mMatrix.inverse;
    }

    public virtual void OnGUI()
    {
        if (_BorderTex != null)
        {
            // Letterbox bars are drawn only when the aspect ratio differs from the reference one,
            // in raw screen coordinates; each bar is the margin UpdateMatrix leaves, e.g. 160 wide
            // at 1280x720 with 800x600.
            float screenAspectRatio = (float)Screen.width / (float)Screen.height;
            if (screenAspectRatio != (_ScreenHorRes / _ScreenVerRes))
            {
                GUI.matrix = Matrix4x4.identity;
                float boxWidth = (Screen.width - ((_ScreenHorRes * Screen.height) / _ScreenVerRes)) * 0.5f;

                Rect rect = new Rect(0, 0, boxWidth, (float)Screen.height);
                GUI.DrawTexture(rect, _BorderTex, ScaleMode.StretchToFill, false);
                rect.x = Screen.width - boxWidth;
                GUI.DrawTexture(rect, _BorderTex, ScaleMode.StretchToFill, false);
            }
        }

        // The mask is the texture tinted black at _MaskTextureAlpha over the whole screen, drawn
        // before this interface's own content.
        if (_GlobalExclusiveInt != null && this == _GlobalExclusiveInt && _GlobalExclusiveMaskTexture != null)
        {
            Color oldColor = GUI.color;
            Color newColor = new Color(0.0f, 0.0f, 0.0f, _MaskTextureAlpha);
            GUI.color = newColor;
            GUI.matrix = Matrix4x4.identity;
            Rect r = new Rect(0, 0, Screen.width, Screen.height);
            GUI.DrawTexture(r, _GlobalExclusiveMaskTexture);
            GUI.color = oldColor;
        }

        GUI.contentColor = Color.white;
        GUI.backgroundColor = Color.white;

        if (_Visible)
        {
            // Everything below is drawn in reference units through the composed matrix.
            GUI.matrix = GetGUIToScreenMatrix();
            GUI.depth = _Priority;

            if (_Background != null)
            {
                GUIStyle bkStyle = new GUIStyle();
                bkStyle.normal.background = (Texture2D)_Background;
                bkStyle.active.background = (Texture2D)_Background;
                GUI.Box(mBkRect, "", bkStyle);
            }

            // Menus that use priority are drawn just before the first item whose priority does not
            // exceed the menu's; menus not drawn that way are drawn after all items. A menu with
            // mRendered set is skipped.
            foreach(UiMenu menu in mMenus)
            {
                menu.mRendered = false;
            }

            foreach (UiItem item in mItems)
            {
                foreach(UiMenu menu in mMenus)
                {
                    if (menu.mRendered)
                    {
                        continue;
                    }
                    if (menu._UsePriority && ((menu.GetPriority()) >= item.GetPriority()))
                    {
                        menu.MenuOnGUI();
                    }
                }
                item.OnGUI();
            }

            foreach(UiMenu menu in mMenus)
            {
                if (menu.mRendered)
                {
                    continue;
                }
                menu.MenuOnGUI();
            }

            if (!mHasGameObject)
            {
                foreach (UiPopup popup in mPopups)
                {
                    popup.OnGUI();
                }
            }

            DrawToolTip();
        }
    }

    /// <summary>
    /// Selecting the current menu does nothing. The previous menu is hidden and its tab button
    /// enabled again; the new menu is shown and its tab button disabled.
    /// </summary>
    public virtual void SelectMenu(UiMenu menu)
    {
        if (mSelectedMenu == menu)
        {
            return;
        }

        if (mSelectedMenu != null)
        {
            mSelectedMenu.SetVisibility(false);
            if (mSelectedMenu.mTabBtn != null)
            {
                mSelectedMenu.mTabBtn.Enable();
            }
        }

        mSelectedMenu = menu;
        menu.SetVisibility(true);
        if (menu.mTabBtn != null)
        {
            menu.mTabBtn.Disable();
        }
    }

    ///
    /// Do not remove in here; Children classes overriden the 
    /// function and is called in the Wii controller keypress.
    ///
    public virtual void ProcessChanged(UiItem item)
    {
    }

    public virtual void ProcessMouseDown(UiItem item)
    {
        // Any playing tool-tip voice stops as soon as the item is pressed.
        StopToolTipVO();
        item.SetState(UiItemState.CLICKED, false);
    }

    private void PlayHighlightSound()
    {
        if (_HighlightSound != null)
        {
            SnChannel.Play(_HighlightSound, "SFX_Pool", true);
        }
    }

    public virtual void ProcessHoverExit(UiItem item)
    {
        // Snap mode suppresses hover exit for every interface.
        if (mSnap)
        {
            return;
        }

        item.SetState(UiItemState.NORMAL, false);
        UiCursorManager.SetDefaultCursor();
        UiCursorManager.SetHoverAutoHide(true);
        StopToolTipVO();
        
        // Possible exception for rotating icons that use anim2d !
        if (GetName() == "UiDrillSubMenu")
        {
            ExceptionForDrillSubMenu(item, false);
        }

        item.ProcessHoverExit();

        // Hovering away drops the focus scale of a focus item and clears mValidItem, so the A
        // click needs a new d-pad move.
        if (_IsFocusEffectEnabled)
        {
            for (int i = 0; i < mFocusItems.Count; i++)
            {
                if (item == mFocusItems[i])
                {
                    item.SetUniformScale(0.0f, 0.0f);
                    break;
                }
            }
            mValidItem = false;
        }
    }

    public virtual void ProcessHoverEnter(UiItem item)
    {
        if (mSnap)
        {
            return;
        }

        // Possible exception for icons that use anim2d !
        if (GetName() == "UiDrillSubMenu")
        {
            ExceptionForDrillSubMenu(item, true);
        }

        item.ProcessHoverEnter();

        // Hover moves the focus index to the hovered item when it is in mFocusItems; otherwise
        // mIndex stays equal to mPreviousIndex and nothing is re-highlighted. mValidItem is
        // cleared first, so HighlightFocusedItem changes no animation here.
        if (_IsFocusEffectEnabled)
        {
            mValidItem = false;
            mPreviousIndex = mIndex;
            for (int i = 0; i < mFocusItems.Count; i++)
            {
                if (item == mFocusItems[i])
                {
                    mIndex = i;
                    item.SetUniformScale(_FocusScale, _FocusScale);
                    break;
                }
            }
            
            if (mIndex != mPreviousIndex)
            {
                HighlightFocusedItem();
            }

            // A short rumble on the mouse controller unless the game is paused or the loading
            // screen is active.
            if (!WiiManager.pIsGamePaused && !WiiLoadingScreen.pActive)  // rumble only if we're not in the menu
            {
                WiiManager.RumbleWiiMote(WiiInput.mouseController, 0.04f);
            }
        }

        if (item != null)
        {
            PlayHighlightSound();
        }
        UiCursorManager.SetHoverAutoHide(false);
        item.SetState(UiItemState.HIGHLIGHT, false);
        // The roll-over cursor is set only when the item names one.
        if (item.mItemInfo._RollOverCursorName.Length > 0)
        {
            UiCursorManager.SetCursor(item.mItemInfo._RollOverCursorName, true);
        }
    }

    public virtual void ProcessDPadFocus(UiItem inItem)
    {
        // each menu subclass should create their own processexitevent
    }

    public virtual void ProcessClicked(UiItem item)
    {
        // The item's own click sound is preferred; the interface's click sound plays only for
        // items that belong to this interface.
        item.ProcessClicked();
        item.SetState(UiItemState.HIGHLIGHT, false);

        if (item.GetClickSoundClip() != null)
        {
            item.mItemInfo._ClickSnSound.Play();
        }
        else if (_ClickSnSound._AudioClip && item.mInterface == this)
        {
            _ClickSnSound.Play();
        }

        // A popup opened by this item is shown and ends the handling; so does a menu whose tab
        // button is this item. Otherwise each visible, enabled menu gets the click, and menus
        // listed before a matching tab menu have already received it.
        foreach (UiPopup popup in mPopups)
        {
            if (popup.mOpenItem == item)
            {
                popup.Show(true);
                return;
            }
        }

        foreach (UiMenu menu in mMenus)
        {
            if (menu.mTabBtn == item)
            {
                SelectMenu(menu);
                return;
            }

            if (menu._Visible && !menu._Disabled)
            {
                menu.ProcessClicked(item);
            }
        }
    }

    public void StopToolTipVO()
    {
        // The channel is stopped only if it still plays the tool-tip clip; both references are
        // cleared either way.
        if (mToolTipSnd != null && mToolTipChannel != null)
        {
            // Only stop current playing VO if it's not stopped yet and is the same sound.
            if (mToolTipChannel.pAudioSource.clip == mToolTipSnd)
            {
                mToolTipChannel.Stop();
            }
            mToolTipSnd = null;
            mToolTipChannel = null;
        }
    }

    public virtual void OnSliderChanged(UiSliderBar item, float newVal)
    {
        // Forwards the new value to each menu bound to this slider.
        foreach (UiMenu menu in mMenus)
        {
            if (menu.mSliderItem == item)
                menu.UpdateSliderVal(newVal);
        }
    }

    public virtual void OnMovieEvent(UiItem item, UiMovieEventType eventType)
    {
    }

    public virtual void OnAnimEnd(UiAnim2D item, int aidx)
    {
    }

    public virtual void OnToolTipSoundPlay(UiItem item)
    {
        // Plays the hovered item's tool-tip sound, following the listener. If Play returns no
        // channel, mToolTipSnd is cleared so StopToolTipVO has nothing to stop.
        mToolTipSnd = item.GetToolTipSoundClip();
        mToolTipChannel = null;
        if (mToolTipSnd != null)
        {
            item.mItemInfo._ToolTip._SnSound._Settings._FollowListener = true;
            mToolTipChannel = item.mItemInfo._ToolTip._SnSound.Play();
            if (mToolTipChannel == null)
            {
                mToolTipSnd = null;
            }
        }
    }

    public virtual void OnToolTipTextShow(UiItem item)
    {
    }

    /// <summary>
    /// While paused, both tool-tip timers hold their values.
    /// </summary>
    public void PauseToolTipTimer(bool t)
    {
        mToolTipTimerDisabled = t;
    }

    public virtual void ProcessToolTip()
    {
        // When the text timer drops below zero it is parked at 0, which makes DrawToolTip show the
        // text until the hover changes. Example: _ToolTipTextDelay 1 at 60 frames per second shows
        // it after about 60 frames.
        if (mToolTipTextTimer > 0.0f && !mToolTipTimerDisabled)
        {
            mToolTipTextTimer -= Time.deltaTime;
            if (mToolTipTextTimer < 0.0f)
            {
                OnToolTipTextShow(mMouseOverItem);
                mToolTipTextTimer = 0.0f;
            }
        }

        // The sound timer fires once and returns to -1, so the sound does not repeat for the same
        // hover.
        if (mToolTipSndTimer > 0.0f && !mToolTipTimerDisabled)
        {
            mToolTipSndTimer -= Time.deltaTime;
            if (mToolTipSndTimer < 0.0f && mMouseOverItem != null)
            {
                OnToolTipSoundPlay(mMouseOverItem);
                mToolTipSndTimer = -1.0f;
            }
        }

        // On a hover change both timers restart from their delays, but only for an item with
        // tool-tip text or a tool-tip clip; otherwise they stay idle at -1.
        if (mMouseOverItem != mMousePrevOverItem)
        {
            mToolTipTextTimer = -1.0f;
            mToolTipSndTimer = -1.0f;
            if (mMouseOverItem != null)
            {
                if (mMouseOverItem.mItemInfo._ToolTip._Text.Length > 0)
                {
                    mToolTipTextTimer = _ToolTipTextDelay;
                }
                if (mMouseOverItem.mItemInfo._ToolTip._SnSound != null && mMouseOverItem.mItemInfo._ToolTip._SnSound._AudioClip != null)
                {
                    mToolTipSndTimer = _ToolTipSndDelay;
                }
            }
        }
    }

    public virtual void DrawToolTip()
    {
        // Drawn in this interface's GUI matrix with the item's tool-tip skin and position, only
        // while the text timer is parked at 0.
        if (mMouseOverItem != null && mToolTipTextTimer == 0.0f)
        {
            GUI.skin = mMouseOverItem.mItemInfo._ToolTip._Skin;
            Rect r = new Rect(mMouseOverItem.mToolTipPos.x, mMouseOverItem.mToolTipPos.y,
                mMouseOverItem.mToolTipWidth, mMouseOverItem.mToolTipWidth);
            GUI.Label(r, mMouseOverItem.mItemInfo._ToolTip._Text);
        }
    }
}
