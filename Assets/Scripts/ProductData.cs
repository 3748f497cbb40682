/*
 * Keeps two levels of score data: ProductData holds one shared high-score table per game behind a
 * static pInstance, and ProfileData holds one profile's best score, play count, play time and
 * calories per game, along with input style, handedness, weight and avatar parts. Both
 * constructors size their arrays to MAX_GAME_COUNT (35), so every game ID below 35 has a non-null
 * slot after construction. Callers record results through the update methods and then request
 * persistence: ProductData.Save writes through WiiManager, while ProfileData.Save only raises
 * mToBeSaved.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]
public class ProductData
{
    public const uint MAX_HIGH_SCORE_COUNT = 10;
    public const uint MAX_GAME_COUNT = 35;
    public const uint MAX_PROFILE_COUNT = 6;

    /// <summary>
    /// Indexed by game ID; each ScoreList holds an entry array whose last slot is the one a new
    /// score must beat.
    /// </summary>
    public ScoreList[] mHighScores;   // Array that holds all the high scores indexed by game.

    public ProductData()
    {
        mHighScores = new ScoreList[MAX_GAME_COUNT];
        for (int i = 0; i < mHighScores.Length; i++)
        {
            mHighScores[i] = new ScoreList();
        }
    }

    /// <summary>
    /// Static holder with no lazy creation: it stays null until some caller assigns an instance.
    /// </summary>
    public static ProductData pInstance
    {
        get
        {
            return mProductDataInstance;
        }
        set
        {
            mProductDataInstance = value;
        }
    }

    //Get a game Score List which contains high scores for a particular game
    //Returns null if invalid game ID passed in
    public ScoreList GetHighScores(int inGameID)
    {
        // Only the upper bound is checked, so IDs of 35 and above return null.
        if (inGameID < mHighScores.Length)
        {
            return mHighScores[inGameID];
        }
        return null;
    }

    //Checks if a new high score is made and updates
    public bool CheckScoreAndUpdateHighScores(int inGameID, int inProfileID, int inScore)
    {
        //check for arguement exception
        if (inGameID < mHighScores.Length)
        {
            ScoreList lHighScores = GetHighScores(inGameID);
            if (lHighScores != null)
            {
                // The last slot holds the score to beat, and only a strictly higher score
                // qualifies; for example, with 120 there, 150 replaces it, while 120 changes
                // nothing.
                int StartIndex = lHighScores.mEntries.Length - 1;
                if (lHighScores.mEntries[StartIndex].mScore < inScore)
                {
                    // When slot 0 has a profile, the table is in use, so the new entry overwrites
                    // the last slot and the array is re-sorted with ScoreListEntry.Compare to move
                    // it into place. Otherwise slot 0 is still unused and takes the score
                    // directly, without sorting.
                    if (lHighScores.mEntries[0].mProfileID != -1)
                    {
                        lHighScores.mEntries[StartIndex].mScore = inScore;
                        lHighScores.mEntries[StartIndex].mProfileID = inProfileID;
                        Array.Sort(lHighScores.mEntries, new Comparison<ScoreListEntry>(ScoreListEntry.Compare));
                    }
                    else
                    {
                        lHighScores.mEntries[0].mProfileID = inProfileID;
                        lHighScores.mEntries[0].mScore = inScore;
                    }
                    return true;
                }
            }
        }
        return false; //Failed to update
    }

    public void Save()
    {
        WiiManager.SaveProductDataFile();
    }


    private static ProductData mProductDataInstance;

}

[Serializable]
public class ProfileData
{
    /*
    *  ProfileData holds all data for profiles stored in the flashRAM profiles files (ex. userid_file)
    *  
    *  To add new data member watch out for:  (which is an extra save/load)
    *  [NonSerialized] - does not store this memeber
    *  [XmlElement("cIDNDATA")] - gives a new alias for this member
    */

    //mGameStats stores the high score and stats for each particular game indexed by game ID 
    private GameData[] mGameStats;
    AvatarData mAvatarParts;

    //optionals
    private bool mLeftHanded;

    // new input
    private InputStyle mInputStyle;

    //fitness test related
    private int mWeight;

    // ------------------------------------------
    // NON XML DATA -- nonserialized data
    // ------------------------------------------
    [NonSerialized]
    public bool mToBeSaved;

    [NonSerialized]
    public bool mToBeLoaded;

    public ProfileData()
    {
        mAvatarParts = new AvatarData();
        // One GameData per game ID, the same size as the shared tables, so the same IDs index
        // both.
        mGameStats = new GameData[ProductData.MAX_GAME_COUNT];
        for (int i = 0; i < mGameStats.Length; i++)
        {
            mGameStats[i] = new GameData();
        }
    }

    public InputStyle pInputStyle
    {
        get
        {
            return mInputStyle;
        }
        set
        {
            mInputStyle = value;
        }
    }

    public GameData[] pGameStats
    {
        get
        {
            return mGameStats;
        }
    }

    public AvatarData pAvatarParts
    {
        get
        {
            return mAvatarParts;
        }
        set
        {
            mAvatarParts = value;
        }
    }

    public bool pLeftHanded
    {
        get
        {
            return mLeftHanded;
        }
        set
        {
            mLeftHanded = value;
        }
    }

    public int pWeight
    {
        get
        {
            return mWeight;
        }
        set
        {
            mWeight = value;
        }
    }

    //Returns true if high score is made and updates.
    public bool CheckScoreAndUpdateStats(int inGameID, int inScore)
    {
        // Only a strictly greater score counts: with mBestScore 200, a score of 200 returns false
        // and leaves the stored value unchanged.
        if ((inGameID < mGameStats.Length) && (mGameStats[inGameID] != null) && (mGameStats[inGameID].mBestScore < inScore))
        {
            mGameStats[inGameID].mBestScore = inScore;
            return true;
        }
        return false;
    }

    //Increments the number of times game was played
    public void IncrementGamePlayStats(int inGameID, int inPlayTime, int inCalories)
    {
        // Adds to running totals with no upper bound; an ID of 35 or more is silently ignored.
        if ((inGameID < mGameStats.Length) && (mGameStats[inGameID] != null))
        {
            mGameStats[inGameID].mPlayCount++;
            mGameStats[inGameID].mPlayTime += inPlayTime;
            mGameStats[inGameID].mTotalCalories += inCalories;
        }
    }

    public GameData GetGameStats(int inGameID)
    {
        if ((inGameID < mGameStats.Length) && (mGameStats[inGameID] != null))
        {
            return mGameStats[inGameID];
        }
        return null;
    }


    //Sets flag indicating that this file needs to be saved
    public void Save()
    {
        // Only marks the profile; nothing is written here, and nothing in this class clears the
        // flag.
        mToBeSaved = true;
    }

}
