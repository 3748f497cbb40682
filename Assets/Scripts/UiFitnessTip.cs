using UnityEngine;

public class UiFitnessTip : UiInterface
{
	public float _TimeOut = 15; // in seconds
	private float mTimer;
	private bool mIsActive;

	public Texture2D[] _BackgroundTextures;
	public string[] _FitnessTips;

	private UiItem mBackground;
	private UiItem mFitnessText;
		
	void OnEnable()
	{
		mBackground = FindItem("Background");
		mFitnessText = FindItem("FitnessText");

		int randIdx = 0;

		// set background texture
		if (_BackgroundTextures != null && 
				_BackgroundTextures.Length > 0)
		{
			randIdx = Random.Range(0, _BackgroundTextures.Length);

			// just to make sure, hide all main game interfaces
			SetExclusive(this, WiiManager.pInstance.pInterfaceMask, 0.6f);

			if (_BackgroundTextures[randIdx] != null && mBackground != null)
				mBackground.SetTexture(_BackgroundTextures[randIdx]);
		}

		// set fitness text
		if (_FitnessTips != null &&
				_FitnessTips.Length > 0)
		{
			randIdx = Random.Range(0, _FitnessTips.Length);

			if (_FitnessTips[randIdx] != null)
			{
				mFitnessText.SetText(_FitnessTips[randIdx]);
			}
		}

		// set one inner other texture randomly as the fitness tip
		randIdx = Random.Range(1, mItems.Count - 2);

		if (mItems[randIdx] != null)
		{
			mItems[randIdx].SetVisibility(true);
			mIsActive = true;
		}
	}

	void EndFitnessTip()
	{
		mIsActive = false;
		mTimer = 0;

		enabled = false;
		
		GameManager.OnGameQuit();

		// go to menu
		RsResourceManager.LoadLevel("GameMenu");
	}

	public override void Update()
	{
		if (mIsActive && ! WiiManager.pIsGamePaused)
		{
			if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				EndFitnessTip();
			}
		}

        base.Update();
	}
}
