/*
 * One store's catalogue, kept by ItemsInStoreData: its ID, whether it is still loading, and its
 * items. FindCategoryData gathers the items that list a given category.
 */
public class StoreData
{
	public int mID;
	public bool mIsLoading;
	public ItemsInStoreDataItemsAtStoreItem[] mItems;

	public void SetStoreData(ItemsInStoreData inData)
	{
		mItems = inData.ItemsAtStore.Item;
		mIsLoading = false;
	}

	// Null when no item of the store lists the category.
	public StoreCategoryData FindCategoryData(int inCategoryID)
	{
		StoreCategoryData cdata = null;
		if (mItems != null)
		{
			foreach (ItemsInStoreDataItemsAtStoreItem item in mItems)
			{
				if (item.Category == null)
				{
					continue;
				}
				foreach (ItemsInStoreDataItemsAtStoreItemCategory cat in item.Category)
				{
					if (cat.CategoryId == inCategoryID)
					{
						if (cdata == null)
						{
							cdata = new StoreCategoryData();
							cdata.mCategoryName = cat.CategoryName;
						}
						cdata.mItems.Add(item);
						break;
					}
				}
			}
		}
		return cdata;
	}
}
