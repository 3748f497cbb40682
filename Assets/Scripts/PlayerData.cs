/*
 * Wraps one player slot: a legacy profile ID, a controller index, a guest flag, the avatar
 * component and the ProfileData holding stats and settings. Names come from ProfileDisplayData for
 * saved profiles or from fixed guest labels that depend on player 0.
 */
using UnityEngine;

public class PlayerData
{
    public int mProfileID = -1;     //Legacy Profile ID
    public uint mControllerIndex;
    public bool mIsGuest;
    private ProfileData mProfileData = new ProfileData(); //Profile Data
    public AvAvatar mAvatar;

    public AvAvatar pAvatar
    {
        get { return mAvatar; }
        set { mAvatar = value; }
    }

    public void InitAvatar(GameObject avatarObject)
    {
        // Runs only once per avatar: after mAvatar is set, later calls are ignored until ResetData
        // clears it, so avatar parts are not read again.
        if (avatarObject != null && mAvatar == null)
        {
            mAvatar = avatarObject.GetComponent(typeof(AvAvatar)) as AvAvatar;
            mProfileData.pAvatarParts.Init(avatarObject);
        }
    }

    public InputStyle pInputStyle
    {
        get
        {
            return mProfileData.pInputStyle;
        }
        set
        {
            mProfileData.pInputStyle = value;
        }
    }

    public ProfileData pProfileData
    {
        get
        {
            return mProfileData;
        }
        set
        {
            mProfileData = value;
        }

    }

    public void ResetData()
    {
        mControllerIndex = 1;
        // Swaps in a fresh ProfileData, so anyone still holding the old reference keeps the old
        // stats. Because mControllerIndex becomes 1, the parameterless GetPlayerName then takes
        // the second-player guest path.
        mProfileData = null;
        mProfileData = new ProfileData();
        mAvatar = null;
        mIsGuest = false;
    }

    private string ValidGuestName(int playerIndex)
    {
        // Index 1 gets "Guest B" when player 0 is also a guest, so the two names differ; any other
        // index gets "Guest A". An empty string comes back only when PlayerManager has no
        // instance.
        if (playerIndex == 1)
        {
            if (PlayerManager.pInstance != null)
            {
                if (PlayerManager.pInstance.pPlayers[0].mIsGuest)   //the other profile is a guest profile. use Guest B for this
                    return "Guest B";
                else                                       //the other profile is not a guest. use Guest A for old profile
                    return "Guest A";
            }
        }
        else
        {
            return "Guest A";
        }
        return "";
    }
    public string GetPlayerName(int playerIndex)
    {
        if (mProfileID != -1)
        {
            // mProfileID counts from 1 while display names are indexed from 0; for example,
            // profile 3 reads display entry 2.
            int actual = mProfileID - 1; //SavedProfiles Profile Id
            if (!mIsGuest)
                return ProfileDisplayData.pInstance.GetDisplayName(actual);
            else
            {
                return ValidGuestName(playerIndex);
            }
        }
        return "";
    }

    public string GetPlayerName()
    {
        if (mProfileID != -1)
        {
            int actual = mProfileID - 1; //SavedProfiles Profile Id
            if (!mIsGuest)
                return ProfileDisplayData.pInstance.GetDisplayName(actual);
            else
            {
                return ValidGuestName((int)mControllerIndex);
            }
        }
        return "";
    }

    // Nothing Stored on player class besides Profile data, Profile Index and Controller Index

}
