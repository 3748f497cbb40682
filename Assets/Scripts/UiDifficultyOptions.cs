/*
 * Scrolls a clamped difficulty label left or right and tells sibling components, through
 * OnDifficultySelected, the GameManager.Difficulty cast from the label index.
 */
using UnityEngine;

public class UiDifficultyOptions : UiInterface
{
    public string[] _DifficultyTexts;

    [System.NonSerialized]  public GameManager mGameManager;

    private int mIdx = 0;
    private UiItem mText;
    
	public override void Initialize()
	{
        base.Initialize();
        UiItem lDiffItem = FindItem("DifficultyOptions");
        UtDebug.Assert(lDiffItem != null, "Ui DifficultyText not defined!!");
        mText = lDiffItem.FindChildItem("DiffTxt");
        mText.SetText(_DifficultyTexts[mIdx]);
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        string lName = inItem.GetName();
		if (lName == "LScroll")
        {
            mIdx--;
            if (mIdx < 0)
            {
                mIdx = 0;
            }
        }
        else if (lName == "RScroll")
        {
            mIdx++;
			if (mIdx >= _DifficultyTexts.Length) 
            {
                mIdx = _DifficultyTexts.Length-1;
            }           
        }

		// Runs for every click, not only the scroll buttons, so any click sends the current
		// difficulty again.
		mText.SetText(_DifficultyTexts[mIdx]);
        SendMessage("OnDifficultySelected", (GameManager.Difficulty) mIdx);
	}
}
