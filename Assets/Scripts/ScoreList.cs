/*
 * Holds a fixed ten-entry score table whose empty rows have profile -1 and score -1. RemoveProfile
 * blanks every row of one profile, then re-sorts so the highest scores come first and blanked rows
 * sink below any real score.
 */
using System;

[Serializable]
public class ScoreList
{
    public ScoreListEntry[] mEntries;

    public ScoreList()
    {
        mEntries = new ScoreListEntry[ProductData.MAX_HIGH_SCORE_COUNT];

        for (int i = 0; i < mEntries.Length; ++i)
        {
            mEntries[i] = new ScoreListEntry();
        }
    }

    public void RemoveProfile(int inProfileID)
    {
        for (int i = 0; i < mEntries.Length; ++i)
        {
            if (mEntries[i].mProfileID == inProfileID)
            {
                mEntries[i].mProfileID = -1;
                mEntries[i].mScore = -1;
            }
        }

        Array.Sort(mEntries, ScoreListEntry.Compare);
    }
}
