using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class ItemsInStoreData
{
  public const int STORE_TYPE_HOUSE = 1;
  public const int STORE_TYPE_AVATAR = 2;
  public const int STORE_TYPE_ITEM = 3;
  public const int STORE_TYPE_HOUSE_DEFAULT = 4;
  public const int STORE_TYPE_SEA_CREATURES = 5;
  public const int STORE_TYPE_AVATAR_DEFAULT = 6;
  
  private ItemsInStoreDataItemsAtStore itemsAtStoreField;
  private ItemsInStoreDataSale[] salesAtStoreField;
  
  public ItemsInStoreData()
  {
  }
  
  private static List<StoreData> mStores = new List<StoreData>();

  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public ItemsInStoreDataItemsAtStore ItemsAtStore 
  {
    get {
      return this.itemsAtStoreField;
    }
    set {
      this.itemsAtStoreField = value;
    }
  }
  
  [System.Xml.Serialization.XmlArrayAttribute(IsNullable = true)]
  [System.Xml.Serialization.XmlArrayItemAttribute("Sale", IsNullable = false)]
  public ItemsInStoreDataSale[] SalesAtStore 
  {
    get {
      return this.salesAtStoreField;
    }
    set {
      this.salesAtStoreField = value;
    }
  }
  
  public static StoreData FindStore(int storeID)
  {
    foreach(StoreData sd in mStores)
    {
      if(sd.mID == storeID) return sd;
    }
    
    return null;
  }
  
  public static void OnStoreLoaded(GameObject msgobj, StoreData sd)
  {
    if(msgobj != null)
    msgobj.SendMessage("OnStoreLoaded", sd);
  }
  
  // register the store by its ID
  // if the store is already loaded, call the 'OnStoreLoaded' function on the attached object
  public static void Load(int storeID, GameObject msgobj)
  {
  	StoreData sd = FindStore(storeID);
  	if(sd != null && sd.mIsLoading == false) // if we have data, call the event now
  	{
  		OnStoreLoaded(msgobj, sd);
  		return;
  	}
  	
  	if(sd == null)
  	{
  		sd = new StoreData();
  		sd.mID = storeID;
  		sd.mItems = null;
  		sd.mIsLoading = true;
  	}
  	
  	// make event data
  	ItemStoreEventData eventData = new ItemStoreEventData();
  	eventData.mStore         = sd;
  	eventData.mMsgObject     = msgobj;
  	
  	// add it to the list
  	if(!mStores.Contains(sd)) mStores.Add(sd);
  }
  
  // load from the passed in bytes
  // if there is an attached object, call the 'OnStoreLoaded' function on the object
  public static void Load(int storeID, System.Byte[] inBytes, GameObject msgobj)
  {
  	StoreData sd = FindStore(storeID);
  	if(sd != null && sd.mIsLoading == false) // if we have data, call the event now
  	{
  		OnStoreLoaded(msgobj, sd);
  		return;
  	}
  	
  	if(sd == null)
  	{
  		sd = new StoreData();
  		sd.mID = storeID;
  		sd.mItems = null;
  		sd.mIsLoading = true;
  	}
  	
  	// make event data
  	ItemStoreEventData eventData = new ItemStoreEventData();
  	eventData.mStore         = sd;
  	eventData.mMsgObject     = msgobj;
  	
  	// add it to the list and start the load
  	if(!mStores.Contains(sd)) mStores.Add(sd);
  	
  	ItemsInStoreData isDataFromBytes = ReadStoreData(inBytes);
  	eventData.mStore.SetStoreData(isDataFromBytes);
  	
    Debug.Log("Store data" + storeID + " loaded from byte stream");
    OnStoreLoaded(eventData.mMsgObject, eventData.mStore);
  }
  
  // remove some store data by its ID
  public static void RemoveStoreData(int storeID)
  {
  	foreach(StoreData sd in mStores)
    {
      if(sd.mID == storeID)
      {
      	mStores.Remove(sd);
      	return;
      }
    }
  }
  
  // delete all store data
  public static void RemoveAllStoreData()
  {
  	Debug.Log("STORE DATA COUNT: " + mStores.Count + ", REMOVING ALL STORE DATA!!");
  	mStores.Clear();
  }
  
  // read the data
  public static ItemsInStoreData ReadStoreData(byte[] inBytes)
  { 
    return(UtSerialization.DeserializeBinary<ItemsInStoreData>(inBytes));
  }
  
  // get the items of a store
  public static ItemsInStoreDataItemsAtStoreItem[] GetItems(int storeID)
  {
  	StoreData sd = FindStore(storeID);
  	if(sd != null) return sd.mItems;
  	return null;
  }
  
}
