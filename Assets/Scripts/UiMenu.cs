/*
 * Lays out a list of UiItems as a scrolling grid inside _MenuRect and draws hover and selection
 * textures over them. Start finds the parent interface by component name and calls Initialize,
 * which registers the menu with that parent, fills it from _BitmapList or _ItemInfo, and wires the
 * optional scroll buttons and slider. The Unity Update and OnGUI hooks are empty, so MenuUpdate
 * and MenuOnGUI must be called from outside. The main shared state is mScrollPos: the scroll
 * buttons, the slider, the top-index methods and GetItemRect all read or write it. In each pass,
 * every visible item is moved to its cell centre, updated or drawn, and then moved back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Encapsulates menu functionality
public class UiMenu : UiInterface
{
	public string 				_ParentInterfaceName;			// The parent interface this interface is a child to
	public string 				_ParentBtnName;					// The button that this menu shows under
	public string 				_ScrollPrevBtnName;				// The up/left scroll button (optional)
	public string 				_ScrollNextBtnName;				// The down/right scroll button (optional)
	public string				_SliderName;					// The slider item (optional)
	public Texture[] 			_BitmapList;					// List of bitmaps
	public bool 				_ScaleInPixels;					// If _Scale is in pixels or percentage (1.0f) for 100%
	public Vector3	 			_Scale = new Vector3(0,0,0);	// Scale of items
	public bool 				_PageFlip;						// Whether to flip page or just scroll by one item
	public Rect 				_MenuRect;						// Rect of menu
	public Rect					_ItemRect;						// Rect of each item
	public Texture 				_HighlightTexture;				// The highlight texture when hovering over the item
	public Texture 				_SelectedTexture;				// The highlight texture when selected
	public Rect 				_HighlightSelectedRect;			// The rect of the above textures
	public bool					_ClickSkinAsBkg = false;
	public GUISkin 				_ClickSkin;
	public Rect					_ClickSkinRect;
	public bool 				_IsRow;							// Whether the menu lays out items in rows or columns
	public int 					_NumRowOrCol;					// The number of rows or columns
	public bool					_UsePriority = false;			// Whether to use priority or not

	[NonSerialized] public bool			mRendered;
	
	[NonSerialized] public UiItem		mTabBtn;				// The tab button
	[NonSerialized] protected UiItem	mUpBtn = null;
	[NonSerialized] protected UiItem	mDnBtn = null;
	[NonSerialized] public UiSliderBar	mSliderItem = null;
	[NonSerialized] protected Vector2	mScrollPos = new Vector2(0, 0);	// The scroll position
	[NonSerialized] protected UiItem 	mSelectedItem = null;
	
	// Standard Unity message instance methods
	public override void Awake()
	{
	}
	
	// Standard Unity message instance methods
	public override void Start()
	{
		// GetComponent with a string looks up a component by its type name on this same
		// GameObject.
		UiInterface parentInt = (UiInterface) gameObject.GetComponent(_ParentInterfaceName);
		if (parentInt == null)
		{
			Debug.LogError("Menu parent "+_ParentInterfaceName+" not found");
		}
		Initialize(parentInt);
		mHasGameObject = true;
	}
	
	// This is called by the parent during init since it controls both
	public override void UpdateMatrix()
	{
	}
	
	// This can be used to set up and show the menu at runtime as well
	public virtual void Initialize(UiInterface parentInt)
	{
		// Runs the full overload with the inspector values, using the parent's item named
		// _ParentBtnName as the tab button.
		Initialize(parentInt,parentInt.FindItem(_ParentBtnName),_MenuRect,_ItemRect,_ClickSkin,_Background,_Priority,_HighlightTexture,_SelectedTexture);
	
		// A non-empty bitmap list takes precedence, and _ItemInfo is read only when no bitmaps are
		// assigned.
		if ( _BitmapList.Length > 0 )
		{
			UiItem item = null;
			
			// Populate with items from bitmap list
			foreach (Texture bitmap in _BitmapList)
			{
				// With a click skin, each cell is a plain UiItem because RenderClickSkin draws a
				// GUI.Button over it; without one, each item is its own UiButton.
				if ( _ClickSkin )
				{
					item = new UiItem(bitmap,_ItemRect.x,_ItemRect.y,_Priority);
				}
				else
				{
					item = new UiButton(bitmap,_ItemRect.x,_ItemRect.y,_Priority);
				}
				
				if ( _Scale.x > 0 )
				{
					if ( _ScaleInPixels )
					{
						item.SetScaleInPixels(_Scale.x,_Scale.y);
					}
					else
					{
						item.SetScale(_Scale.x,_Scale.y);
					}
				}
				
				item.SetName(bitmap.name);
				// This call goes to the AddItem override in this class, which applies centre
				// registration, scale and the default click sound a second time.
				AddItem(item);
				item.SetCenterReg(true);
			}
		}
		else
		{
			// Use items spec from sub-class
			UiItem item = null;
			foreach (UiItemInfo itemInfo in _ItemInfo )
			{
				item = AddItem(itemInfo);
				item.SetCenterReg(true);
			}	
		}
		
		// Only the prev name is checked, and the next button is looked up in the same step, so
		// both names need to be set together.
		if ( _ScrollPrevBtnName.Length > 0 )
		{
			SetScrollButtons(parentInt.FindItem(_ScrollPrevBtnName),parentInt.FindItem(_ScrollNextBtnName),_PageFlip);
		}
		
		if ( _SliderName.Length > 0 )
		{
			SetSlider((UiSliderBar)parentInt.FindItem(_SliderName));
		}
		
		SetVisibility(_Visible);
		if ( _Disabled )
		{
			Disable();
		}
		else
		{
			Enable();
		}
		
		//  If highlight is zero, set to item size
		if ( _HighlightSelectedRect.width == 0 )
		{
			_HighlightSelectedRect.width = _ItemRect.width;
			_HighlightSelectedRect.height = _ItemRect.height;
		}
	}

	public void Initialize(UiInterface parentInt,
							UiItem tabItem,
							Rect menuRect, 
							Rect itemRect, 
							GUISkin clickSkin,
							Texture bkTexture,
							int priority,
							Texture hlTexture,
							Texture slTexture)
	{		
		// Parent initialize
		Initialize(bkTexture,priority);
		
		//  Save off tabItem
		mTabBtn = tabItem;
		
		// Set rectangle
		mRect = menuRect;
		// The menu rect and background rect are shifted by _Pos so both are in the parent
		// interface's coordinates, and GetMenuItemRect and the draw code add mRect on top of cell
		// positions.
		mRect.x += _Pos.x;
		mRect.y += _Pos.y;
		mBkRect.x += _Pos.x;
		mBkRect.y += _Pos.y;
		
		// Save params
		_ItemRect = itemRect;
		_ClickSkin = clickSkin;
		_HighlightTexture = hlTexture;
		_SelectedTexture = slTexture;
		
		// Add menu to parent interface
		parentInt.AddMenu(this);
		// MenuOnGUI returns early until this is set, so nothing is drawn before Initialize has
		// run.
		mParentInterface = parentInt;
		
		// Show or hide interface
		SetVisibility(_Visible);
		if ( _Disabled )
		{
			Disable();
		}
		else
		{
			Enable();
		}
	}	
	
	public override void ClearItems()
	{
		// After the base clears the items, the scroll and selection are reset so the next
		// population starts at the first item with nothing selected.
		base.ClearItems();
		// Reset scroll position
		mScrollPos.y = 0.0f;
		mScrollPos.x = 0.0f;
		// Clear selected item
		mSelectedItem = null;
		// Update slider
		if ( mSliderItem != null )
		{
			mSliderItem.SetSliderPosition(0);
		}
	}

	// Add item
	public override UiItem AddItem(UiItem item)
	{
		UiItem res = base.AddItem(item);
		// MenuUpdate and MenuOnGUI place each item at the centre of its cell, so every added item
		// is registered by its centre.
		item.SetCenterReg(true);
		
		if ( _Scale.x > 0.001f )
		{
			if ( _ScaleInPixels )
			{
				item.SetScaleInPixels(_Scale.x,_Scale.y);
			}
			else
			{
				item.SetScale(_Scale.x, _Scale.y);
			}
		}

		// The menu's default click sound is given only to items that have none, so a sound set on
		// the item itself is kept.
		if ( _ClickSnSound._AudioClip != null && item.GetClickSoundClip() == null )
		{
			item.SetClickSound(_ClickSnSound._AudioClip, _ClickSnSound._Settings);
		}
		
		return res;
	}
	
	public override UiItem3D AddItem(Transform obj, int px, int py, int priority)
	{
		// The menu hides itself each time a 3D item is added, so a caller must make it visible
		// again afterwards.
		UiItem3D res = base.AddItem(obj,px,py,priority);

		//  Hide self initially
		SetVisibility(false);

		// Turn off self lights
		UtUtilities.SetObjectSelfLite(obj,true);

		return res;
	}

	// Insert at idx
	public override UiItem InsertItemAt(UiItem item, int idx)
	{
		// The base result is ignored and the item passed in is returned.
		base.InsertItemAt (item, idx);
		
		item.SetCenterReg(true);
		
		if ( _Scale.x > 0.001f )
		{
			if ( _ScaleInPixels )
			{
				item.SetScaleInPixels(_Scale.x,_Scale.y);
			}
			else
			{
				item.SetScale(_Scale.x, _Scale.y);
			}
		}
		
		if ( _ClickSnSound._AudioClip != null && item.GetClickSoundClip() == null )
		{
			item.SetClickSound(_ClickSnSound._AudioClip, _ClickSnSound._Settings);
		}
		
		// Return the item created
		return item;
	}
	
	// Sets the menu's slider object.  The slider is expected to derive from UiSliderBar. 
	public void			SetSlider(UiSliderBar slider)
	{
		mSliderItem = slider;
	}
	
	// Updates menu based on outside slider value
	public void UpdateSliderVal(float val)
	{
		// Maps a slider value in 0..1 to a top index. nRows is the number of lines along the
		// scroll axis, rounded up, and the lines that fit on one page are subtracted to leave the
		// scrollable lines. Example: 10 items, _NumRowOrCol 2, menu height 200, item height 100,
		// value 0.5 gives 5 lines minus 2, so 3, then (int)(3*0.5*2) = 3. The slider itself is not
		// written back.
		int nRows = GetNumItems()/_NumRowOrCol;
		int extra = GetNumItems() % _NumRowOrCol;
        if(extra != 0)
			nRows++;
		
		// Subtract out the items shown on page
		int nPerPage = 0;
		if (_IsRow) 
		{
			nPerPage = (int)( _MenuRect.width / _ItemRect.width );
		} 
		else 
		{
			nPerPage = (int)( _MenuRect.height / _ItemRect.height );
		}
		
		nRows -= nPerPage;
		
		SetTopItemIdxNoSliderUpdate((int)(nRows * val * _NumRowOrCol));
	}
	
	// Set whether the menu is it's a row (not a column) and number per row or col
	public void SetRowCol(bool isCol, int num)
	{
		// The parameter means "is column", so it is inverted to fill _IsRow.
		_IsRow = !isCol;
		_NumRowOrCol = num;
	}
	
	// Sets scroll up and down buttons needed for scrolling menu
	public void 		SetScrollButtons(UiItem upbtn, UiItem dnbtn, bool pageflip)
	{
		mUpBtn = upbtn;
		mDnBtn = dnbtn;
		_PageFlip = pageflip;
	}
	
	//  Sets and gets the selected item
	public void	SetSelectedItem(UiItem item)
	{
		mSelectedItem = item;
	}
	
	public UiItem 	GetSelectedItem()
	{
		return(mSelectedItem);	
	}
	
	// Callback for when selected
	public virtual void ProcessSelected(UiItem item, int idx)
	{
		// Select this item
		mSelectedItem = item;
	}
	
	// Returns true if we collides with r2
	private bool RectCollides(float w, float h, Rect r2)
	{
		// Tests overlap between r2 and the rect (0,0,w,h) using inclusive pixel edges, so a partly
		// visible cell counts as visible. Example: w 200 and a cell at x -50 with width 100
		// overlap, because 49 >= 0 and 199 >= -50.
		bool res = (0 <= (r2.x + r2.width - 1) && (w - 1) >= r2.x && 0 <= (r2.y + r2.height - 1) && (h - 1) >= r2.y);
		return res;
	}
	
	// Sets the top item
	private void SetTopItemIdxNoSliderUpdate(int idx)
	{
		// Divide index by number in row or col
		int rowOrColNum = idx/_NumRowOrCol;
		if ( _IsRow ) 
		{
			 mScrollPos.x = _ItemRect.width * rowOrColNum;
		}
		else
		{
			mScrollPos.y = _ItemRect.height * rowOrColNum;
		}
	} 
	
	/// <summary>
	/// The inverse of UpdateSliderVal: the scroll offset divided by the scrollable extent. Example:
	/// with 3 scrollable lines of height 100 and a scroll of 100, the slider is set to 0.333.
	/// </summary>
	private void SyncSlider()
	{
		if (mSliderItem == null)
			return;
		
		float val = 0;
		
		int nRows = GetNumItems() / _NumRowOrCol;
		int extra = GetNumItems() % _NumRowOrCol;
        if(extra != 0)
			nRows++;
		
		// Subtract out the items shown on page
		int nPerPage = 0;
		if (_IsRow) 
		{
			nPerPage = (int)( _MenuRect.width / _ItemRect.width );
			
			val = (nRows > nPerPage) ? mScrollPos.x / ((nRows - nPerPage) * _ItemRect.width) : 0;
		} 
		else 
		{
			nPerPage = (int)( _MenuRect.height / _ItemRect.height );
			
			val = (nRows > nPerPage) ? mScrollPos.y / ((nRows - nPerPage) * _ItemRect.height) : 0;
		}
		
		mSliderItem.SetSliderPosition(val);
	}
	
	// Sets the index of the item at the top of the list box.
	public void SetTopItemIdx(int idx)
	{
		SetTopItemIdxNoSliderUpdate(idx);
		SyncSlider();
	}
	
	// Gets the index of the item at the top of the list box.
	public int GetTopItemIdx()
	{
		int rowOrColNum = 0;
		int idx = 0;
		
		// Truncates the scroll offset to whole lines, so the result is always a multiple of
		// _NumRowOrCol. Example: scroll 150, height 100 and _NumRowOrCol 2 give index 2.
		if ( _IsRow ) 
		{
			rowOrColNum = (int)( mScrollPos.x / _ItemRect.width );
		}
		else
		{
			rowOrColNum = (int)( mScrollPos.y / _ItemRect.height );
		}
		
		idx = rowOrColNum * _NumRowOrCol;
		return idx;
	}
	
	// Gets the item at the top of the list box.
	public UiItem GetTopItem()
	{
		int idx = GetTopItemIdx();
		
		// Returns null when the list is empty or the top index lies past the last item.
		if ( idx >= 0 && idx < mItems.Count )
		{
			return mItems[idx];
		}
		
		return null;
	}
	
	// Callback on scrolled
	public virtual void OnScrolled(float dir)
	{
	}
	
	// Scroll menu one up or down (or left and right if row)
	public virtual void Scroll(float dir)
	{
		// A positive dir moves the offset back toward the first item and a negative dir moves it
		// forward. The snapshot ensures the slider sync and OnScrolled run only when the position
		// actually changed, not when a scroll is refused at either end.
		Vector2 tmp = mScrollPos;
		
		if ( _IsRow )
		{
			ScrollLR(dir);
		}
		else
		{
			ScrollUD(dir);
		}
		
		//  Call back if needed
		if (tmp != mScrollPos)
		{
			SyncSlider();
			OnScrolled(dir);
		}
	}
	
	// Gets the current page that the menu is showing (starting with zero)
	public int GetCurPageNo()
	{
		int num = GetNumItemsPerPage();
		
		if ( num > 0 )
		{
			// Example: a top index of 8 with 4 items per page gives page 2.
			return GetTopItemIdx()/num;
		}
		
		return 0;
	}
	
	// Gets the number of pages
	public int GetNumPages()
	{
		int num = GetNumItems();
		int per = GetNumItemsPerPage();
	
		// Rounds up: 7 items at 4 per page gives 6/4+1 = 2 pages. With no items, C# truncation
		// gives -1/4 = 0, so the result is 1 page.
		int pages = (num - 1)/per + 1;
		return pages;
	}
	
	// Gets the number of items per page
	public int GetNumItemsPerPage()
	{
	    int nPerPage = 0;
		if (_IsRow) 
		{
			nPerPage = (int)( _MenuRect.width / _ItemRect.width );
		} 
		else 
		{
			nPerPage = (int)( _MenuRect.height / _ItemRect.height );
		}
		
		// The number of whole lines that fit, times the items per line. Example: 200/100 = 2 lines
		// times 2 gives 4.
		return nPerPage * _NumRowOrCol;
	}

	// Scroll up or down
	private void ScrollUD(float dir)
	{	
		// The number of rows, rounded up, so a part-filled last row still counts.
		int rows = mItems.Count/_NumRowOrCol;
		if ( mItems.Count%_NumRowOrCol > 0)
			rows++;
		
		// Get total height
		float totalHeight = rows * _ItemRect.height;
		
		// Return if our rect is taller than all of the items
		if ( mRect.height >= totalHeight && dir < 0 ) 
			return;
		
		// Flip page of items if needed
		if ( _PageFlip ) 
		{
			// Determine rows visible
			int nRowsVisible = (int)(mRect.height / _ItemRect.height);
			// A partly visible row counts as visible. Example: menu height 250 and item height 100
			// give 2, then 3, so one flip moves 300.
			if ( mRect.height > _ItemRect.height * nRowsVisible)
				nRowsVisible += 1;
			
			float scrollAmt = mScrollPos.y - dir * nRowsVisible * _ItemRect.height;

			// Now check if scroll pos would cross the borders
			if ( dir < 0 ) 
			{
				// A forward flip is accepted while the new offset is below the total height, so
				// the last page may show empty space. A backward flip is accepted only if it stays
				// at 0 or more, and it is refused rather than clamped.
				if ( scrollAmt  <  totalHeight )
				{
					// Set to this scroll amt
					mScrollPos.y = scrollAmt;
				}
			} 
			else 
			{
				if ( scrollAmt >= 0) 
				{
					// Set to this scroll amt
					mScrollPos.y = scrollAmt;
				}
			}
		}
		// Otherwise scroll just one
		else
		{
			float scrollAmt = mScrollPos.y - dir * _ItemRect.height;
			
			// Now check if scroll pos would cross the borders
			if ( dir < 0 ) 
			{
				// A single forward step is accepted only while the content from the new offset
				// still fills the whole menu height.
				if ( totalHeight - scrollAmt >= mRect.height )
				{
					// Set to this scroll amt
					mScrollPos.y = scrollAmt;
				}
			} 
			else 
			{
				if ( scrollAmt >= 0) 
				{
					// Set to this scroll amt
					mScrollPos.y = scrollAmt;
				}
			}
		}
	}
	
	// Scroll left or right
	private void ScrollLR(float dir)
	{
		int cols = mItems.Count/_NumRowOrCol;
		if ( mItems.Count%_NumRowOrCol > 0)
			cols++;
		
		// Get total width
		float totalWidth = cols * _ItemRect.width;
		
		// Return if our rect is wider than all of the items
		if ( mRect.width >= totalWidth && dir < 0 ) 
			return;
	
		// Flip page of items if needed
		if ( _PageFlip ) 
		{	
			// Determine cols visible
			int nColsVisible = (int)(mRect.width / _ItemRect.width);
			if ( mRect.width > _ItemRect.width * nColsVisible)
				nColsVisible += 1;

			float scrollAmt = mScrollPos.x - dir * nColsVisible * _ItemRect.width;
			
			// Now check if scroll pos would cross the borders
			if ( dir < 0 ) 
			{
				if ( scrollAmt <  totalWidth)
				{
					// Set to this scroll amt
					mScrollPos.x = scrollAmt;
				}
			} 
			else 
			{
				if ( scrollAmt >= 0) 
				{
					// Set to this scroll amt
					mScrollPos.x = scrollAmt;
				}
			}
		}
		// Otherwise scroll just one
		else
		{
			float scrollAmt = mScrollPos.x - dir * _ItemRect.width;
			
			// Now check if scroll pos would cross the borders
			if ( dir < 0 ) 
			{
				if ( totalWidth - scrollAmt >= mRect.width )
				{
					// Set to this scroll amt
					mScrollPos.x = scrollAmt;
				}
			} 
			else 
			{
				if ( scrollAmt >= 0) 
				{
					// Set to this scroll amt
					mScrollPos.x = scrollAmt;
				}
			}
		}
	}
	
	// Process click item
	public override void ProcessClicked(UiItem item)
	{
		// The up or prev button scrolls toward the first item and the down or next button scrolls
		// away from it.
		if (item == mUpBtn)
		{
			Scroll(1);
		}
		else if (item == mDnBtn)
		{
			Scroll(-1);
		}
	}
	
	// Gets the menu item within the menu rect
	private Rect GetItemRect(int idx)
	{
		float nx, ny;
		int col, row;
		Rect rt;
		// In row mode, _NumRowOrCol counts rows and indices fill down a column first; otherwise
		// they fill across a row. Example: idx 5 with _NumRowOrCol 2 is col 2, row 1 in row mode
		// and col 1, row 2 otherwise. The returned rect is relative to the menu origin and shifted
		// by the scroll.
		if ( _IsRow )
		{
			col = idx/_NumRowOrCol;
			row = idx%_NumRowOrCol; 	
		} 
		else 
		{
			col = idx%_NumRowOrCol;
			row = idx/_NumRowOrCol;
		}
		
		nx =  col * _ItemRect.width - mScrollPos.x;
		ny =  row * _ItemRect.height - mScrollPos.y;
		rt = new Rect(nx, ny, _ItemRect.width, _ItemRect.height);
		return rt;
	}
	
	// Gets the menu item rect in screen space (used for tracking down or coming up) 
	public Rect GetMenuItemRect(int idx)
	{
		// Get item rectangle 
		Rect rt = GetItemRect(idx);
		
		// Offset by rectangle of menu.
		rt.x += mRect.x;
		rt.y += mRect.y;
		
		// Return the result 
		return rt;
	}
	
	// Updates the visible items, scroll buttons and slider
	public virtual void MenuUpdate()
	{
		if ( !_Visible )
		{
			return;
		}
	
		// Reset click and mouse over items
		mClickedItem = null;
		mMouseOverItem = null;
		
		// Loop through all items updating
		Rect rt = new Rect(0,0,0,0);
		float oldx, oldy;
		Vector2 p = new Vector2(0,0);
		int clickedItemIdx = -1;
		int idx = -1;
		bool hasHiddenBefore = false;
		bool hasHiddenAfter = false;
		bool isCollidingWithItem = false;
		
		foreach(UiItem item in mItems)
		{
			idx++;
			// Get screen rect item
			rt = GetItemRect(idx);
			
			// Only process if visible
			if ( RectCollides(mRect.width,mRect.height,rt) )
			{
				// Make 3D item visible
				mItems[idx].Set3DItemVisibilityRecursive(true,false);
				
				// Center it
				p = item.GetPosition();
				oldx = p.x;
				oldy = p.y;
				// The item's own position acts as an offset from its cell centre in interface
				// coordinates and is truncated to whole pixels. The original value is restored
				// after Update, so the stored position stays an offset.
				float px = rt.x + rt.width*0.5f + p.x + mRect.x;
				float py = rt.y + rt.height*0.5f + p.y + mRect.y;
	
				// Set to these coords
				item.SetPosition((float)((int)px),(float)((int)py));
				
				// Update it
				item.Update();
				
				// Reset it
				item.SetPosition(oldx,oldy);
				
				// Records the index only when the clicked item is the one just updated, which lets
				// ProcessSelected receive its position in the list.
				if (mClickedItem != null && mClickedItem == item)
				{
					mClickedItem = item;
					clickedItemIdx = idx;
				}
				
				isCollidingWithItem = true;
			}
			else
			{
				// Hide 3D item
				mItems[idx].Set3DItemVisibilityRecursive(false,false);
				
				// A hidden item that comes after a visible one means there is content further on;
				// a hidden item before any visible one means there is content back toward the
				// start.
				if (isCollidingWithItem)
				{
					hasHiddenAfter = true;
				}
				else
				{
					hasHiddenBefore = true;
				}
			}
		}
		
		// See if all items are showing
		if ( !hasHiddenBefore && !hasHiddenAfter ) 
		{
			// Hide slider, arrows
			if ( mUpBtn != null )
			{
				mUpBtn.SetVisibility(false);
			}
			
			if ( mDnBtn != null )
			{
				mDnBtn.SetVisibility(false);
			}
			
			if ( mSliderItem != null )
			{
				mSliderItem.SetVisibility(false);
			}
		}
		else
		{
			//  Show the slider
			if ( mSliderItem != null )
			{
				mSliderItem.SetVisibility(true);
			}	
			
			// Enable/disable up
			if ( mUpBtn != null )
			{
				mUpBtn.SetVisibility(true);
				// The up button is enabled only when items before the view are hidden, and the
				// down button only when items after it are hidden.
				if ( hasHiddenBefore )
					mUpBtn.Enable();
				else
					mUpBtn.Disable();
			}
			
			// Enable/disable down
			if ( mDnBtn != null )
			{
				mDnBtn.SetVisibility(true);
				if ( hasHiddenAfter )
					mDnBtn.Enable();
				else
					mDnBtn.Disable();
			}
		}
		
		// Record mouse over and click events
		if ( mMouseOverItem != null )
		{
			mParentInterface.SetMouseOverItem(mMouseOverItem);
		}
		
		if ( mClickedItem != null )
		{
			mParentInterface.SetClickedItem(mClickedItem);
			// Selection changes only for a click on an item that was visible in this pass.
			if (clickedItemIdx >= 0)
				ProcessSelected(mClickedItem,clickedItemIdx);
		}
	}
	
	// Removes specific item
	public override bool	RemoveItem(UiItem item)
	{
		// Clears the selection when the selected item is removed.
		if ( item == mSelectedItem ) 
		{
			mSelectedItem = null;
		}
		
		// Call parent
		bool res = base.RemoveItem(item);
		
		// Scroll back if no items to show on page
		if ( res ) 
		{
			int topitem = GetTopItemIdx();
			int numitems = GetNumItems();
			
			if ( topitem >= numitems ) 
			{
				Scroll(1);
			}
		}
		return res;
	}
	
	//  Renders the menu skin if needed
	private void RenderClickSkin(UiItem item, Rect itemrect)
	{
		if ( _ClickSkin ) 
		{
			// Render button
			GUI.skin = _ClickSkin;
			Rect rr;
			
			// A non-zero _ClickSkinRect is an offset and size relative to the cell; otherwise the
			// button covers the cell exactly.
			if ( _ClickSkinRect.width > 0 )
			{
				rr = new Rect(_ClickSkinRect.x + itemrect.x,
					_ClickSkinRect.y + itemrect.y, 
					_ClickSkinRect.width, 
					_ClickSkinRect.height);
			}
			else
			{
				rr = itemrect;
			}
			rr.x += mRect.x;
			rr.y += mRect.y;
			
			// The button is greyed out for a disabled interactive item, or when the whole menu is
			// disabled and interactive. GUI.enabled is reset afterwards so later IMGUI calls are
			// not affected.
			if ( ( item.IsInteractive() && item.IsDisabled() ) ||
				( _Disabled && !_NotInteractive ) ) 
			{
				GUI.enabled = false;
			}
				
			// Draws a textless button that carries the item's tooltip; its return value is not
			// used.
			if ( GUI.Button(rr, new GUIContent("", item.GetToolTipText()))) 
			{
			}
			GUI.enabled = true;
		}
	}
	
	// Standard Unity message instance methods
	public override void OnGUI()
	{
	}
	
	// Standard Unity message instance methods
	public override void Update()
	{
	}
	
	// Can be called inside interface OnGUI
	public virtual void MenuOnGUI()
	{
		// Set even when the method returns early because the menu is not ready or hidden.
		mRendered = true;
		
		// Ignore if we aren't setup yet
		if ( mParentInterface == null || !_Visible ) 
		{
			return;
		}
		
		// Set colors
		GUI.contentColor = Color.white;
		GUI.backgroundColor = Color.white;
		
		// Draw background if there is one
		if ( _Background != null ) 
		{
			GUI.skin = null;
			// The background uses mBkRect directly and never scrolls.
			GUI.DrawTexture(mBkRect,_Background);	// Always set background based on explicit coords
		}
		
		// Now loop through all items rendering them...
		Rect rt = new Rect(0,0,0,0);
		float oldx, oldy;
		Vector2 p = new Vector2(0,0);
		Rect rrt = new Rect(0,0,0,0);
		int idx = -1;
		
		foreach(UiItem item in mItems)
		{
			idx++;
			rt = GetItemRect(idx);

			// Only process if visible
			if ( RectCollides(mRect.width,mRect.height,rt) )
			{
				// Render skin if in between
				if (_ClickSkinAsBkg)
					RenderClickSkin(item,rt);
					
				// Center it
				p = item.GetPosition();
				oldx = p.x;
				oldy = p.y;
				
				//  Add mRect.x and y to be in terms of this interface...
				float px = rt.x + rt.width*0.5f + p.x + mRect.x;
				float py = rt.y + rt.height*0.5f + p.y + mRect.y;
				
				// Set to these coords
				item.SetPosition((float)((int)px),(float)((int)py));
				item.OnGUI();
				
				// Reset it
				item.SetPosition(oldx,oldy);
				if (!_ClickSkinAsBkg)
					RenderClickSkin(item,rt);
					
				// if this is a mouse over item render the highlight
				if ( _HighlightTexture != null && mMouseOverItem == item && !item.IsDisabled() && !_NotInteractive ) 
				{
					// Create highlight selected rectangle
					if (_HighlightSelectedRect.width > 0)
						rrt = new Rect(_HighlightSelectedRect.x + rt.x,
								_HighlightSelectedRect.y + rt.y, 
								_HighlightSelectedRect.width, 
								_HighlightSelectedRect.height);
					else
						rrt = rt;
					
					//  Add in offset for menu
					rrt.x += mRect.x;
					rrt.y += mRect.y;
					
					GUI.DrawTexture(rrt, _HighlightTexture);
				}				
				else if ( _SelectedTexture != null && mSelectedItem == item )
				{
					if (_HighlightSelectedRect.width > 0)
						rrt = new Rect(_HighlightSelectedRect.x + rt.x,
								_HighlightSelectedRect.y + rt.y, 
								_HighlightSelectedRect.width, 
								_HighlightSelectedRect.height);
					else
						rrt = rt;
					
					//  Add in offset for menu
					rrt.x += mRect.x;
					rrt.y += mRect.y;
										
					GUI.DrawTexture(rrt, _SelectedTexture);
				}
			}
		}
	}
}
