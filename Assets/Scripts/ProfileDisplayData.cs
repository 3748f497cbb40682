/*
 * Keeps display names and avatar head data for six profile slots in one shared instance, reached
 * through pInstance, which stays null until something assigns it. Names and heads use the same
 * slot index, so an index outside 0 to 5 throws. pDisplayNames and pHeadDataAt return the stored
 * arrays themselves, so writes through them change the stored data.
 */
using System;

[Serializable]
public class ProfileDisplayData
{
    public ProfileDisplayData()
    {
    }
	
	private static ProfileDisplayData mProfileDisplayInstance = null;
    public static ProfileDisplayData pInstance
    {
        set
        {
            mProfileDisplayInstance = value;
        }
        get
        {
            return mProfileDisplayInstance;
        }
    }
    
    static public void Save()
    {
        WiiManager.SaveUserIconFile();
    }
    
    private string[] mDisplayNames = new string[ProductData.MAX_PROFILE_COUNT];
    
    public void SetDisplayName(int index, string displayName)
    {
        mDisplayNames[index] = displayName;
    }
    
    
    public string GetDisplayName(int index)
    {
        return mDisplayNames[index];
    }
    
    public string[] pDisplayNames
    {
        get
        {
            return mDisplayNames;
        }
    }
	
	private AvatarData[] mHeadPart = new AvatarData[ProductData.MAX_PROFILE_COUNT];
	
	public AvatarData[] pHeadDataAt
	{
		get
		{
			return mHeadPart;
		}
	}
	
	/// <summary>
	/// A null argument clears the slot; otherwise the slot ends up holding the caller's object
	/// itself, so later changes to that object show here.
	/// </summary>
	public void SetAvatarDataAtIdx(int inIdx, AvatarData inData)
	{
		if(inData == null)
		{
			mHeadPart[inIdx] = null;
			return;
		}
		mHeadPart[inIdx] = new AvatarData();
		mHeadPart[inIdx] = inData;
	}
}
