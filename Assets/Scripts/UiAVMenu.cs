/*
 * Base for avatar-maker item menus that fill in icons lazily. Scrolling sets mAssetsPending, and
 * each MenuOnGUI pass lets OnUpdateItemsInView walk only the visible items. It asks unloaded items
 * to load and gives loaded ones their icon, ID tooltip and lock badge. The flag stays set while
 * any visible item is unloaded or pending, so later passes keep polling.
 */
using UnityEngine;

// Generic Animal Maker Menu.  Has a selected item.
public class UiAVMenu : UiMenu
{
	public string _LoadingItemName;
	public Vector2 _IconSize = new Vector2(75.0f, 75.0f);
	protected bool mAssetsPending = false;
	
	protected UiAVCreator mMainUI = null;
	
	public static bool _UnlockAll = false;
	
	public override void Initialize(UiInterface parentInt)
	{
		mMainUI = (UiAVCreator)parentInt;
		
		base.Initialize(parentInt);
	}
	
	public bool IsLocked(UiIAVItem itemData)
    {
        if(_UnlockAll)
            return false;
		
		// Locks apply only when parts come from the database; _UnlockAll overrides both.
		return AvPartAssets.mUseDB && itemData.pIsLocked;
	}
	
	public void OnUpdateItemsInView()
	{
		if (!mAssetsPending) return;
		
		mAssetsPending = false;
		int topIdx = GetTopItemIdx();
		int iPerPage = GetNumItemsPerPage();
		// The visible range runs from the top index for one page, clipped to the item count: top
		// 8, 6 per page and 10 items checks items 8 and 9.
		for(int iItem = topIdx, iNumItems = Mathf.Min(GetNumItems(), topIdx + iPerPage); iItem < iNumItems; iItem++)
		{
			UiItem item = FindItemAt(iItem);
			UiIAVItem itemData = (UiIAVItem)item.GetUserData();
			if (itemData != null && itemData.pAssetsPending)
			{
				switch(itemData.pState)
				{
				case AvPart.State.NOT_LOADED:
					mAssetsPending = true;
					itemData.Load();
					break;
					
				case AvPart.State.LOADING_PREP: case AvPart.State.LOADING:
					mAssetsPending = true;
					break;
				
				case AvPart.State.READY:
					item.SetTexture(itemData.pIcon);
					item.SetInteractive(true);
					// Earlier child items are cleared before a lock icon may be added, so badges
					// never pile up.
					item.ClearChildItems();
					
					itemData.pAssetsPending = false;
					
					if(UiAVCreator._IDSkinStatic != null)
						item.SetToolTip(itemData.pItemId.ToString(), UiAVCreator._IDSkinStatic, 30.0f, -50.0f, (AudioClip)null);
					
					if (IsLocked(itemData))
					{
						UiItem lockIcon = new UiItem(mMainUI._LockTexture, 20, 20, 0);
                        lockIcon.SetCenterReg(true);
                        lockIcon.SetInteractive(false);
                        item.AddChildItem(lockIcon);
                        item.SetInteractive(true);
					}
					break;
				}
			}
		}
	}
	
	public override void OnScrolled(float dir)
	{
		mAssetsPending = true;
	}
	
	public override void MenuOnGUI()
	{
		OnUpdateItemsInView();
		
		base.MenuOnGUI();
	}
	
	public override void  ProcessSelected(UiItem item, int idx)
	{
	    base.ProcessSelected(item, idx);

	    if (mParentInterface != null) 
		{
	        UiIAVItem itemData = (UiIAVItem)item.GetUserData();
	        if (itemData != null) 
			{
	            UiAVCreator creator = (UiAVCreator)mParentInterface;

	            if (IsLocked(itemData))
	            {
	                creator.ProcessLockedFeedback();
	            }
	            else
	            {
	                creator.ProcessPositiveFeedback();
	            }
	        }
	    }
	}
}
