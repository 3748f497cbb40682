/*
 * A routine plays its _Drills in order and, for each game instance name, stores the score,
 * calories and play time reported for it. Restart must run before each new play so that the drill
 * index and the totals start over.
 */
using System.Collections.Generic;

// A sequence of drills played in a row. pCurrentDrillIndex is the drill being played (-1 before
// the first); score, calories and play time are running totals per game instance name.
public class Routine
{
	public string _Name;
	public RoutineDrill[] _Drills;

	private DrillID mRoutineId;
	private int mCurrentDrillIndex = -1;
	private GameManager.Difficulty mDifficulty;
	private Dictionary<string, int> mScores = new Dictionary<string, int>();
	private Dictionary<string, int> mCalories = new Dictionary<string, int>();
	private Dictionary<string, int> mPlayTimes = new Dictionary<string, int>();

	public DrillID pRoutineId
	{
		get { return mRoutineId; }
		set { mRoutineId = value; }
	}

	public int pCurrentDrillIndex
	{
		get { return mCurrentDrillIndex; }
		set { mCurrentDrillIndex = value; }
	}

	public GameManager.Difficulty pDifficulty { get { return mDifficulty; } }

	/// <summary>
	/// Index -1 makes GetNextRoutineDrill return the first drill.
	/// </summary>
	public void Restart(GameManager.Difficulty inDifficulty)
	{
		mDifficulty = inDifficulty;
		mCurrentDrillIndex = -1;
		mScores.Clear();
		mCalories.Clear();
		mPlayTimes.Clear();
	}

	/// <summary>
	/// Returns the drill after inIndex, or null after the last one; -1 gives _Drills[0].
	/// </summary>
	public RoutineDrill GetNextRoutineDrill(int inIndex)
	{
		return (inIndex + 1 < _Drills.Length) ? _Drills[inIndex + 1] : null;
	}

	public int GetScore(string inName) { return GetTotal(mScores, inName); }
	/// <summary>
	/// Setting a value replaces the stored one rather than adding to it.
	/// </summary>
	public void SetScore(string inName, int inScore) { mScores[inName] = inScore; }
	public int GetCalorie(string inName) { return GetTotal(mCalories, inName); }
	public void SetCalorie(string inName, int inCalorie) { mCalories[inName] = inCalorie; }
	public int GetPlayTime(string inName) { return GetTotal(mPlayTimes, inName); }
	public void SetPlayTime(string inName, int inPlayTime) { mPlayTimes[inName] = inPlayTime; }

	/// <summary>
	/// A name that was never set yields 0, because TryGetValue leaves the default value.
	/// </summary>
	private static int GetTotal(Dictionary<string, int> inTotals, string inName)
	{
		int total;
		inTotals.TryGetValue(inName, out total);
		return total;
	}
}
