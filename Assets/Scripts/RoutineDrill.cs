using UnityEngine;

// One drill of a routine: its difficulty sits _DifficultyShift steps from the routine's, and it
// lasts _Times[routine difficulty] seconds.
public class RoutineDrill
{
	public DrillID _DrillID;
	public int _DifficultyShift;
	public float[] _Times;

	public GameManager.Difficulty GetDifficulty(GameManager.Difficulty inRoutineDifficulty)
	{
		return (GameManager.Difficulty)Mathf.Clamp((int)inRoutineDifficulty + _DifficultyShift,
			(int)GameManager.Difficulty.EASY, (int)GameManager.Difficulty.HARD);
	}

	public float GetTime(GameManager.Difficulty inRoutineDifficulty)
	{
		return _Times[(int)inRoutineDifficulty];
	}
}
