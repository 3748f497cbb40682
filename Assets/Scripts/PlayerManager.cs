/*
 * Keeps one scene-surviving component that owns four local player records and stores the
 * single-player flag in a static PersistBool shared by every instance. Awake must run first. It
 * fills empty slots, loads the default avatar parts and publishes the instance that the static
 * accessors use. Before then, those accessors log an error and return null. Lookups come in two
 * kinds: by array position (0 to 3), or by profile slot, which is matched against each record's
 * mProfileID.
 */
using UnityEngine;

public sealed class PlayerManager : MonoBehaviour
{
    public	TextAsset			_DefaultPartsData;

	private static PlayerManager mInstance			= null;

	private static	PersistBool		mIsSinglePlayer	= new PersistBool("Fu_mIsSinglePlayer", true); 
	
	/* 
	 * Properties
	*/
	public static PlayerManager pInstance		{ get { return mInstance; } }

	public bool pIsSinglePlayer
	{
		get { return mIsSinglePlayer.pValue; }
		set { mIsSinglePlayer.pValue = value; }
	}
	
	public int pPlayerCount
	{
		get
		{
			// A record counts only when its mProfileID is not -1, so profile IDs {0, -1, 2, -1}
			// give a count of 2.
			int cnt = 0;
			for ( int i = 0; i < mPlayers.Length; i++ )
				if ( mPlayers[i].mProfileID != -1 ) { cnt++; }
			return cnt;
		}
	}
	
	public PlayerData[] pPlayers
	{
		set { mPlayers = value; } 
		get { return mPlayers;	}
	}

	private PlayerData[] mPlayers	= new PlayerData[4];			// always has 4 slots
	
	void Awake()
	{
		for ( int i = 0; i < mPlayers.Length; i++ )
		{
			// Filling only null entries keeps any records already placed in the array through the
			// pPlayers setter.
			if ( mPlayers[i] == null )
				mPlayers[i] = new PlayerData();
		}
		
		if ( _DefaultPartsData != null )
			AvatarData.SetDefault(_DefaultPartsData.bytes);
		else
			Debug.LogError("ERROR: DEFAULT PARTS DATA IS NOT SET IN PLAYER MANAGER!!");
		
		mInstance = this;
		
		DontDestroyOnLoad(gameObject);	
	}

	/// <summary>
	/// Matches on the profile slot stored in mProfileID, not the array position, and returns the
	/// first match or null; if mPlayers[2].mProfileID is 1, slot 1 yields mPlayers[2].
	/// </summary>
	public PlayerData GetPlayerDataFromSlot(int slotIdx)
	{
		for(int i=0; i < 4; ++i)
		{
			if(mPlayers[i] != null && mPlayers[i].mProfileID == slotIdx)
				return mPlayers[i];
		}
		return null;
	}

	public bool ResetPlayerData(int slotIdx)
	{
		bool isReset = false;
		for(int i=0; i < 4; ++i)
		{
			// Only the first record bound to the slot is reset, and the method returns false when
			// no record holds that slot.
			if(mPlayers[i] != null && mPlayers[i].mProfileID == slotIdx)
			{
				mPlayers[i].ResetData();
				mPlayers[i].pProfileData.Save();
				
				WiiManager.ForcedSaveRecord();
				isReset = true;
				break;
			}
		}
		
		return isReset;
	}
	
	/* 
	 * static functions
	*/
	public static AvAvatar GetAvatar(int index)
	{
		if ( pInstance == null )
		{
			UtDebug.LogError("ERROR: GetAvatar failed, PlayerManager instance is null!!");
			return null;
		}
		// The index is an array position and is not range-checked, so it must be 0 to 3.
		return pInstance.mPlayers[index].pAvatar;
	}
	
	public static AvatarData GetAvatarData(int index)
	{
		if ( pInstance == null )
		{
			UtDebug.LogError("ERROR: GetAvatarData failed, PlayerManager instance is null!!");
			return null;
		}
		return pInstance.mPlayers[index].pProfileData.pAvatarParts;
	}
	
	public static AvatarData GetAvatarDataFromSlot(int slotIndex)
	{
		if ( pInstance == null )
		{
			UtDebug.LogError("ERROR: GetAvatarDataFromSlot failed, PlayerManager instance is null!!");
			return null;
		}
		// The slot must already be bound to a player, because the lookup result is dereferenced
		// without a null check.
		return pInstance.GetPlayerDataFromSlot(slotIndex).pProfileData.pAvatarParts;
	}
	
	public static void SaveProfileData(int slotIndex, bool leftHanded, int playerIndex)
	{
		if ( pInstance == null )
		{
			UtDebug.LogError("ERROR: SaveProfileData failed, PlayerManager instance is null!!");
			return;
		}
		
		// Setting the ID before saving also makes pPlayerCount and the slot lookups treat this
		// player as bound to slotIndex.
		pInstance.pPlayers[playerIndex].mProfileID = slotIndex;
		pInstance.pPlayers[playerIndex].pProfileData.pLeftHanded = leftHanded;
		pInstance.pPlayers[playerIndex].pProfileData.Save();
		WiiManager.ForcedSaveRecord3();
	}
}
