/*
 * One score-table row, where -1 in both fields means empty; Compare puts higher scores first, so
 * 50 sorts before 20.
 */
using System;

[Serializable]
public class ScoreListEntry
{
    public ScoreListEntry()
    {
    }

    public int mProfileID = -1;

    public int mScore = -1;

    static public int Compare(ScoreListEntry inObjA, ScoreListEntry inObjB)
    {
        if (inObjA.mScore > inObjB.mScore)
        {
            return -1;
        }

        if (inObjA.mScore == inObjB.mScore)
        {
            return 0;
        }

        return 1;
    }
}
