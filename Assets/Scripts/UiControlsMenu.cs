/*
 * Difficulty screen for the routine chosen in UiRoutines. Clicking Easy, Medium or Hard starts
 * that routine at that difficulty through RoutineData. The Wii MINUS and PLUS buttons, or A and D
 * in the editor, step a displayed difficulty label between index 0 and 2. Back, or the B button,
 * returns to the locations menu.
 */
using UnityEngine;

public class UiControlsMenu : UiInterface 
{
	// Start is called just before any of the
	// Update methods is called the first time.	
	GameManager.Difficulty mSelectedDifficulty;
	/// <summary>
	/// Drives only the label; the difficulty buttons pass their own value rather than reading this
	/// one.
	/// </summary>
	int mDifficultyIndex;
	UiItem mDifficulty;
	
	void OnEnable()
	{
		UpdateFocusItems ();
	}
	
	public override void ProcessClicked (UiItem inItem)
    {
		string lName = inItem.GetName();
		switch(lName)
		{
			case "Easy": OnDifficultyClicked(GameManager.Difficulty.EASY); break;
			case "Medium": OnDifficultyClicked(GameManager.Difficulty.MEDIUM); break;
			case "Hard": OnDifficultyClicked(GameManager.Difficulty.HARD); break;
			case "Back": GoBack(); break;
		}
	}	
	
	private void UpdateScroll(bool isLeft)
	{
		if(isLeft)
		{
			mDifficultyIndex--;
			// Clamped to 0 to 2, so repeated presses past either end leave the label unchanged.
			if (mDifficultyIndex < 0 )mDifficultyIndex = 0;
		}
		else
		{
			mDifficultyIndex++;
			if (mDifficultyIndex >= 2 )mDifficultyIndex = 2;
		}
		// The index is cast directly to the enum, so index 1 shows whichever Difficulty has the
		// value 1.
		mSelectedDifficulty = (GameManager.Difficulty)mDifficultyIndex;
		mDifficulty.SetText(mSelectedDifficulty.ToString());
	}
	
	public void Reset()
	{
		mDifficultyIndex = 0;
		mSelectedDifficulty = (GameManager.Difficulty)mDifficultyIndex;		
		mDifficulty.SetText(mSelectedDifficulty.ToString());
	}
	
	private void OnDifficultyClicked(GameManager.Difficulty iDifficulty)
	{
		// Disable the UI manager.  Not really needed, but doing to avoid unintended problems.
		enabled = false;
		
		// The routine id comes from UiRoutines, so a routine must be selected there before this
		// screen is used.
		Routine routine = RoutineData.pInstance.GetRoutine(UiRoutines.pSelectedRoutineId);
		RoutineData.pInstance.StartGame(routine, iDifficulty);
	}
	
	public override void Awake()
	{
		base.Awake();
		mDifficulty = FindItem("DiffLabel");
		
		// The index is still 0 here, so the label starts at difficulty value 0.
		mSelectedDifficulty = (GameManager.Difficulty)mDifficultyIndex;
		mDifficulty.SetText(mSelectedDifficulty.ToString());
	}
	
	private void GoBack()
	{
		UiGameMenu.pInstance.GoToMenuState( MenuState.LOCATIONS );
	}
	
	public override void Update()
	{
		base.Update();
		
		// Respond to inputs.
		if (Input.GetButtonUp("WiiMappedB_TestOnly"))
		{
			// Here the B button acts on release with no click-delay or same-frame check.
			ProcessClicked(FindItem("Back"));
		}
		
		//Left
		WiiRemote wiiRemote = WiiInput.GetControllerState((uint)WiiInput.mouseController);
        // Editor keys are checked only when running in the editor, so on device only the remote
        // buttons scroll.
        if (wiiRemote.GetButtonUp(WiiButton.MINUS) || (Application.isEditor && Input.GetKeyUp(KeyCode.A)))
        {
            UpdateScroll(true);
        }
        //Right
        else if (wiiRemote.GetButtonUp(WiiButton.PLUS) || (Application.isEditor && Input.GetKeyUp(KeyCode.D)))
        {
            UpdateScroll(false);
        }
	}
}
