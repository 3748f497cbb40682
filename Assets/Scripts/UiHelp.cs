/*
 * Shows a help screen with a looping instructional movie and matching text, both chosen from the
 * current input scheme. ShowHelp picks the movie URL and text, starts playback and hides the pause
 * menu it was opened from. Update keeps restarting the movie while no message or dialog is
 * showing, stops it otherwise, and ends help on an A button release. EndHelp stops the movie,
 * restores the pause menu and reports back to GameManager with the flag that ShowHelp stored.
 */
using UnityEngine;

public class UiHelp : UiInterface
{
	public string _NunchuckSchemeMovieURL;
	public string _BalanceboardSchemeMovieURL;
	private string mMovieURL;
	public string _NunchukSchemeText;
	public string _BalanceboardSchemeText;
	private UiItem mHelpText;
	private UiInterface mPauseInterface;
	private bool mRequirePreinitOnHelpEnd;
	private const int cMovieX = 95;
	private const int cMovieY = 94;
	private const int cMovieWidth = 240;
	private const int cMovieHeight = 314;
	/// <summary>
	/// When set, the next Update returns at once and clears the flag, so a button release seen in
	/// that frame does not end help.
	/// </summary>
	public static bool mSkipFrame = false;

	//-------------------------------------------------------------------------
	public void ShowHelp(UiInterface pauseInterface, bool requirePreinitOnHelpEnd)
	{
		mRequirePreinitOnHelpEnd = requirePreinitOnHelpEnd;

		string helpString = null;
		// In single-player the first player's input style chooses the scheme: nunchuk, remote and
		// none share the nunchuk movie and text, and every other style gets the balance board
		// ones. Multiplayer always uses the nunchuk scheme.
		if (GameManager.pIsSinglePlayer)
		{
			switch (GameManager.pInstance.mInputStylesSelected[0])
			{
			case InputStyle.NUNCHUK:
			case InputStyle.REMOTE:
			case InputStyle.NONE:
				mMovieURL = _NunchuckSchemeMovieURL;
				helpString = _NunchukSchemeText;
				break;
			default:
				mMovieURL = _BalanceboardSchemeMovieURL;
				helpString = _BalanceboardSchemeText;
				break;
			}
		}
		else
		{
			mMovieURL = _NunchuckSchemeMovieURL;
			helpString = _NunchukSchemeText;
		}

		PlayMovie();

		mHelpText = FindItem("HelpText");
		if(mHelpText != null && helpString != null)
		{
			mHelpText.SetText(helpString);
		}

		if (pauseInterface != null)
		{
			GameManager.pInstance.pDrawPlayerIcons = false;
			mPauseInterface = pauseInterface;
			((UiPauseMenu)mPauseInterface).mHelpActive = true;
			mPauseInterface.SetVisibility(false);
		}
	}

	//-------------------------------------------------------------------------
	private void PlayMovie()
	{
		if (mMovieURL != null)
		{
			if(mPauseInterface != null)
			{
				mPauseInterface.SetVisibility(false);
			}

			// Nothing plays in the editor, so help there shows only the text.
			if(!Application.isEditor && GameManager.pInstance != null)
			{
				WiiMoviePlayer.Prepare(mMovieURL, true, 0);

				// Only the standard aspect ratio uses the constant rectangle; the other ratio
				// keeps the same y and height but uses x 125 and width 202.
				if(GameManager.pInstance.mAspectRatio == GameManager.AspectRatio.STANDARD)
				{
					WiiMoviePlayer.Play(cMovieX, cMovieY, cMovieWidth, cMovieHeight);
				}
				else
				{
					int x = 125;
					int width = 202;
					WiiMoviePlayer.Play(x, cMovieY, width, cMovieHeight);
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	public void EndHelp()
	{
		WiiMoviePlayer.Stop();
		enabled = false;

		if(mPauseInterface != null)
		{
			// The pause menu is made exclusive again through the manager's interface mask, shown,
			// unflagged and forgotten, so a later ShowHelp called without a pause menu leaves it
			// alone.
			UiInterface.SetExclusive(mPauseInterface, WiiManager.pInstance.pInterfaceMask, 0.6f);
			mPauseInterface.SetVisibility(true);
			((UiPauseMenu)mPauseInterface).mHelpActive = false;
			mPauseInterface = null;

			GameManager.pInstance.pDrawPlayerIcons = true;
		}

		if(GameManager.pInstance != null)
		{
			GameManager.pInstance.OnEndHelp(mRequirePreinitOnHelpEnd);
		}
	}

	//-------------------------------------------------------------------------
	public override void Update()
	{
		// Help only reacts while there is no pending Wii message and the pause menu's generic
		// dialog is closed, or always in the editor. In any other state the movie is stopped, and
		// a later frame that meets the condition starts it again through PlayMovie.
		if(((WiiManager.pInstance != null)
		&& (WiiManager.pWiiMessage == WiiMessageType.None)
		&& (!UiPauseMenu.mGenericDB.enabled)
		  )
		|| (Application.isEditor))
		{
			if (mSkipFrame == true)
			{
				mSkipFrame = false;
				// Returning here also skips base.Update for that frame.
				return;
			}
			else if (Input.GetButtonUp("WiiMappedA_TestOnly"))
			{
				EndHelp();
			}
			else if (!Application.isEditor)
			{
				if (UiGameMenu.pQuitToMainMenu || UiGameMenu.pQuitFromGameOrPause)
				{
					// On a quit request the movie stops and the component disables itself without
					// going through EndHelp, so the pause menu is not restored here.
					if (WiiMoviePlayer.IsPlaying())
					{
						WiiMoviePlayer.Stop();
						enabled = false;
					}
				}
				else 
				{
					// Restarting whenever playback has finished makes the movie loop until help
					// ends or a quit is requested.
					if (!WiiMoviePlayer.IsPlaying())
					{
						PlayMovie();
					}
				}
			}
		}
		else
		{
			if(!Application.isEditor)
			{
				if(WiiMoviePlayer.IsPlaying())
				{
					WiiMoviePlayer.Stop();
				}
			}
		}
		base.Update();
	}
}
