/*
 * A named store category with its item list, empty and unnamed by default.
 */
using System.Collections.Generic;

public class StoreCategoryData
{
    public string mCategoryName = "";
    public List<ItemsInStoreDataItemsAtStoreItem> mItems = new List<ItemsInStoreDataItemsAtStoreItem>();
}
