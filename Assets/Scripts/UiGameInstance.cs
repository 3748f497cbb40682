/*
 * Runs one player's in-game HUD. Initialize looks up the named UI items, and the setters then
 * write meter, multiplier, score, name and timer values into them. Update counts the timer down
 * each frame and reports timer end and low time to the linked GameInstance; OnAnimEnd passes on
 * the end of the countdown the same way. mGameInstance must be set before either happens.
 */
using UnityEngine;

public class UiGameInstance : UiInterface
{
	UiItem mMeterItem;
	UiItem mMultiplierItem;
	UiItem mScoreItem;
	UiItem mTimerItem;
	UiItem mResultsItem;
	UiItem mPlayerNameItem;
	UiItem mMeterPointer;
	public Texture[] _Multipliers;

	UiItem mAcknowledgePlayer; // shows that the controller's button for A has been acknowledged

	UiAnim2D mCountdownAnim2D;

	[System.NonSerialized]
	public GameInstance mGameInstance;
	
	[System.NonSerialized]
	public float mTimer;
	[System.NonSerialized]
	public int mLowTimeWarn;

	//Used in 2p mode. . Divider line in screen center
	//Debug variables for positioning.
    public Vector2 _FeedbackPos;
	public GUITexture _Divider;
	

	public override void Initialize()
	{
		base.Initialize();

		mMultiplierItem = FindItem("Multiplier");
		mMeterItem = FindItem("Meter");
		if(mMeterItem == null)
			mMeterItem = FindItem("Meter1");
		mScoreItem = FindItem("Score");
		mTimerItem = FindItem("Timer");
		mResultsItem = FindItem("Results");
		mPlayerNameItem = FindItem("PlayerName");
		mMeterPointer = FindItem("MeterPointer");
		if(mMeterPointer == null)
			mMeterPointer = FindItem("Meter1Pointer");

		mCountdownAnim2D = (UiAnim2D)FindItem("Countdown");

		mMeterItem.SetText("");
	}

	public void AcknowledgeAPress(int index, bool inShow)
	{
		// The item is looked up only while nothing is cached, so a later call with a different
		// index still toggles the item found first.
		if (mAcknowledgePlayer == null)
			mAcknowledgePlayer = FindItem("PressAPlayer" + index);

		if (mAcknowledgePlayer != null)
			mAcknowledgePlayer.SetVisibility(inShow);
	}

	public bool IsAcknowledgePending()
	{
		if (mAcknowledgePlayer != null &&
			 mAcknowledgePlayer.IsVisible() )
			return true;

		return false;
	}

	public void StartCountdown()
	{
		if (mCountdownAnim2D != null)
		{
			mCountdownAnim2D.SetVisibility(true);
			mCountdownAnim2D.Play(0, 0, 1.0f);

			mTimer = 0;
			mTimerItem.SetText("0");
		} 
		else
			UtDebug.LogError("No Countdown anim in " + gameObject.name + " UiGameInstance");	
		
	}
 
	public void ResetTime()
	{
		mTimer = 0; // in seconds

		mTimerItem.SetText(mTimer.ToString());
	}

	public void StartTimer(int inGameTime)
	{
		mTimer = inGameTime ;

		if (mTimerItem != null)
		{
			// Rounded up, so a start time of 9.2 shows as 10.
			mTimerItem.SetText("" + Mathf.CeilToInt(mTimer));
		} 
		else
			UtDebug.LogError("No Timer item in " + gameObject.name + " UiGameInstance");	
		
	}

	public void SetPlayerName(string playerName)
	{
		mPlayerNameItem.SetText(playerName);
	}

	public void SetMeter(int meterLevel, int maxMeter)
	{
		Vector2 pos = mMeterPointer.GetPosition();
		// Maps meterLevel onto a 108-unit track that ends at y 128. For example, maxMeter 10 and
		// meterLevel 5 give 54, so the pointer sits at y 74; level 0 leaves it at 128.
		float maxDiv = 108f / maxMeter;
		maxDiv *= meterLevel;
		mMeterPointer.SetPosition(pos.x, 128f - maxDiv);
		mMeterItem.SetText("");
		
	}

	public void SetMultiplier(int multiplier)
	{
		// Incoming multipliers count from 1 but the array counts from 0, so multiplier 2 selects
		// _Multipliers[1]; out-of-range values keep the current texture.
		--multiplier;
		
		if (mMultiplierItem == null ||
			 _Multipliers == null)
			return;

		if (multiplier < 0 ||
			 multiplier >= _Multipliers.Length)
			return;

		if (_Multipliers[multiplier] == null)
			return;

		mMultiplierItem.SetTexture(_Multipliers[multiplier]);
	}

	public void SetScore(int score)
	{
		mScoreItem.SetText("" + score);
	}

	public void ShowResults(bool inShow)
	{
		mResultsItem.SetVisibility(inShow);
	}

	public override void OnAnimEnd(UiAnim2D item, int aidx)
	{
		
		// Only clip 0 of the "Countdown" animation ends the countdown.
		if (item.GetName() == "Countdown" && aidx == 0)
		{
			mCountdownAnim2D.SetVisibility(false);

			mGameInstance.OnCountdownEnded();
		}
	}

	public override void Update()
	{
		base.Update();

		if (mResultsItem.IsVisible())
		{
			// restart game
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				GameManager.pInstance.RestartGame();
			}
			// exit game
			else if (Input.GetButtonUp("WiiMappedB_TestOnly"))
			{
				RsResourceManager.LoadLevel("GameMenu");
			}
		}

		// update timer
		if (mTimer > 0)
		{
			// Clamped at 0 so the end check matches exactly, and once mTimer is 0 the block stops
			// running, so OnTimerEnded fires once.
			mTimer = Mathf.Max(mTimer - Time.deltaTime, 0);

			if (mTimerItem != null)
				mTimerItem.SetText("" + (mTimer != 0 ? Mathf.CeilToInt(mTimer) : 0));

			if (mTimer == 0)
			{
				mGameInstance.OnTimerEnded();
			}

			// Fires when the rounded-up time equals mLowTimeWarn, e.g. 5 while mTimer is in (4,5];
			// int.MaxValue then stops it from repeating.
			if (Mathf.CeilToInt(mTimer) == mLowTimeWarn)
			{
				mGameInstance.OnTimeLow();
				mLowTimeWarn = int.MaxValue;
			}
		}
	}
}
