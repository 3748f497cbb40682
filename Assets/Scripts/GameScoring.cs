using System;
using UnityEngine;

// Score keeper of a drill, on the same object as its GameInstance. A successful action adds its
// score and fills the meter, a failed one drains the meter; what the meter holds at the end is
// added as the bonus. Score and meter are shown on the game instance's HUD.
public class GameScoring : MonoBehaviour
{
	[Serializable]
	public class ActionEntry
	{
		public int _ScoreValue;
		public int _MeterValue;
		public int _NegativeMeterValue;
	}

	public int _MaxMeter = 10;

	protected int mScore;
	protected int mMeter;
	private GameInstance mGameInstance;

	public int pScore { get { return mScore; } }

	public void ScoringUpdate(ActionEntry inAction, bool inSuccess)
	{
		if (inSuccess)
		{
			SetScore(mScore + inAction._ScoreValue, Mathf.Min(mMeter + inAction._MeterValue, _MaxMeter), _MaxMeter);
		}
		else
		{
			SetScore(mScore, Mathf.Max(mMeter - inAction._NegativeMeterValue, 0), _MaxMeter);
		}
	}

	public void ResetScore()
	{
		SetScore(0, 0, _MaxMeter);
	}

	public void AddBonus()
	{
		SetScore(mScore + mMeter, 0, _MaxMeter);
	}

	public virtual void SetScore(int inScore, int inMeter, int inMaxMeter)
	{
		mScore = inScore;
		mMeter = inMeter;

		if (mGameInstance == null)
		{
			mGameInstance = GetComponent(typeof(GameInstance)) as GameInstance;
		}
		if (mGameInstance != null && mGameInstance.mUi != null)
		{
			mGameInstance.SetScoreAndMeter(inScore, inMeter, inMaxMeter);
		}
	}
}
