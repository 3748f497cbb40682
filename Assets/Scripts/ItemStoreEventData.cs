/// <summary>
/// Bundles a StoreData with a GameObject so both travel as one value.
/// </summary>
public class ItemStoreEventData
{
    public StoreData mStore;
    public UnityEngine.GameObject mMsgObject;
}
