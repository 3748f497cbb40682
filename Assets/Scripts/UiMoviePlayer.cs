/*
 * Fills a movie screen with the videos unlocked at _Level and lets the player browse them one at a
 * time. LoadMovies filters _MovieList into mInMovieList, and Initialize finds the named buttons,
 * creates or finds the movie item, and selects the first entry. Next and prev change mSelectedIdx
 * and refresh the icon, title and arrow states. Play sends the selected _Name to the movie item,
 * and its START, PAUSE, END and STOP events switch the buttons through SetButtonState.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable so the list can be edited in the inspector; _Name is passed to the movie item and
/// _Level is compared with the player's level.
/// </summary>
[Serializable]
public class UiMovieData 
{
	public string 	_MovieDisplayName = "";
	public string 	_Name = "";
	public Texture2D 	_Icon = null;
	public int				_Level = 0;
	
}


// Movie Player - controls starting and ending a movie screen
public class UiMoviePlayer : UiInterface {

	public UiMovieData[] 	_MovieList;
	public UiMovieData[] 	mInMovieList; // movies that are available to this user
	public int 				mNumMovies; // number of valid movies
	
	public string			_NextBtnName;
	public string			_PrevBtnName;
	public string			_PlayBtnName;
	public string			_StopBtnName;
	public string			_PauseBtnName;
	public string			_MovieItemName;
	public string			_DownLoadingAnimName;
	public string			_IconItemName;
	public string			_MovieNameItemName;
	
	public int				_MovieItemPriority;
	
	public int				_Level = 0; // How movies the player should have achieved to see this movie

	public Rect				_MoveiRect;
	public Texture	 		_MovieBKTexture;

	// Items
	protected UiButton		mPlayBtn;
	protected UiItem		mStopBtn;
	protected UiItem		mNextBtn;
	protected UiItem		mPrevBtn;
	protected UiItem		mPauseBtn;
	protected UiItem		mDownLoading;
	public	 UiItem			mIcon;
	protected UiText		mNameTextItem;
	protected UiMovie		mMovieItem;
	
	// Index of selected movie
	public int 				mSelectedIdx = 0;

	// Loads _MovieList into more organized mInMovieList
	public void LoadMovies()
	{
		// Sized for the whole source list, but only the first mNumMovies slots are filled and the
		// rest stay null.
		mInMovieList = new UiMovieData[_MovieList.Length];		// movies that are available to this user
		mNumMovies = 0; // number of valid movies
		
		// Now fill up the array with the movies at or below _Level, highest level first
		for(int i = _Level; i >= 0; --i)
		{
			foreach (UiMovieData data in _MovieList)
			{
				if(data._Level == i)
				{
					mInMovieList[mNumMovies] = data;
					mNumMovies++;
				}
			}	
		}
	}
	
	public override void Initialize()
	{		
		// Call parent interface create (must do this first!)
		base.Initialize();
		
		// Setup buttons
		mPlayBtn = (UiButton)FindItem(_PlayBtnName);
		if ( _StopBtnName.Length > 0 )
		{
			mStopBtn = FindItem(_StopBtnName);
		}
		if ( _PauseBtnName.Length > 0 )
		{
			mPauseBtn = FindItem(_PauseBtnName);
		}
		mNextBtn = FindItem(_NextBtnName);
		mPrevBtn = FindItem(_PrevBtnName);
		mIcon = FindItem(_IconItemName);
		mNameTextItem = (UiText)FindItem(_MovieNameItemName);
		mDownLoading = FindItem(_DownLoadingAnimName);
		
		// Create movie item
		if (_MovieItemName.Length == 0)
		{
			mMovieItem = AddMovie("",null,_MoveiRect.x,_MoveiRect.y,_MovieItemPriority);
			mMovieItem.SetName("MovieScreenItem");
		}
		else
		{
			mMovieItem = (UiMovie)FindItem(_MovieItemName);
		}
		mMovieItem.SetTexture(_MovieBKTexture);
		mMovieItem.SetScaleInPixels(_MoveiRect.width,_MoveiRect.height);
		mMovieItem.SetDownLoadAnimItem(mDownLoading);
		
		// At this point mSelectedIdx is 0 and mNumMovies is 0, so both arrows start disabled.
		SetButtonState(true);

		// Move on to Movie Level Stuff
		if(_MovieList.Length > 0)
		{
			// Load movies into live list
			LoadMovies();
			// Setting -1 keeps SetCurMovie(0) from being skipped by its equality check. If no
			// movie qualifies, the index stays at -1.
			mSelectedIdx = -1;
			SetCurMovie(0);
		}
	}
	
	public virtual void UpdateArrowBtnState()
	{
		if(mNextBtn != null)
		{
			// Next is disabled on the last valid entry, and prev on the first or when no entry is
			// selected.
			if(mSelectedIdx >= (mNumMovies -1))
			{
				// Don't show next button
				mNextBtn.Disable();
			}
			else
			{
				// Show next button, and Update it
				mNextBtn.Enable();
			}
			
		}
		if(mPrevBtn != null)
		{
			if(mSelectedIdx <= 0)
			{
				// Don't show previous button
				mPrevBtn.Disable();
			}
			else
			{
				// Show previous button, and Update it
				mPrevBtn.Enable();
			}
		}
	}
	
	public virtual void UpdateMovieIcon()
	{
		if(mIcon != null)
		{
			// Don't Adjust texture size
			
			mIcon.SetTexture(mInMovieList[mSelectedIdx]._Icon);
			if(mNameTextItem != null)
			{
				mNameTextItem.SetText(mInMovieList[mSelectedIdx]._MovieDisplayName);
			}
		}
	}
	
	// Sets the selected movie to idx
	public virtual void SetCurMovie(int idx)
	{
		// Repeating the same index is a no-op, and out-of-range indices are ignored, so next and
		// prev do nothing at either end.
		if(mSelectedIdx == idx)
			return;
		
		if(idx < 0 || idx >= mNumMovies)
			return;
		
		mSelectedIdx = idx;
		
		UpdateMovieIcon();
		UpdateArrowBtnState();
	}
	
	// Play Movie
	public virtual void Play(string mname)
	{
		mMovieItem.SetMovie(mname);
		mMovieItem.Play();
		// Play is disabled right away; the START event then disables the arrows as well.
		mPlayBtn.Disable();
	}
	
	//  Read when the movie item notifies us of a play stop or end event
	public override void OnMovieEvent(UiItem item, UiMovieEventType eventType)
	{
		// Parent class
		base.OnMovieEvent(item,eventType);
		
		switch (eventType)
		{
		case UiMovieEventType.START:
			// Reapplies the pixel size from _MoveiRect on every start.
			mMovieItem.SetScaleInPixels(_MoveiRect.width,_MoveiRect.height);
			SetButtonState(false);
			break;
		case UiMovieEventType.PAUSE:
            SetButtonState(true);
			break;
		case UiMovieEventType.END:
        case UiMovieEventType.STOP:
            SetButtonState(true);
			break;			
		}
	}
	
	public virtual void SetButtonState(bool canPlay)
	{
		// Stop is enabled only while playing, and play only while stopped.
		if(mStopBtn != null)
			mStopBtn.SetDisabled(canPlay);
		mPlayBtn.SetDisabled(!canPlay);
		if(canPlay)
		{
			UpdateArrowBtnState();
		}
		else
		{
			// While a movie plays, both arrows stay disabled so the selection cannot change.
			if(mPrevBtn != null)
				mPrevBtn.Disable();
			if(mNextBtn != null)
				mNextBtn.Disable();
			
		}
	}
	
	// Process click item - which is really mouse up on
	public override void ProcessClicked(UiItem item)
	{
		// Standard interface
		base.ProcessClicked(item);
		
		if(item == mNextBtn)
		{
			SetCurMovie(mSelectedIdx + 1);
		}
		else if(item == mPrevBtn)
		{
			SetCurMovie(mSelectedIdx - 1);
		}
		else if(item == mPlayBtn)
		{				
			if(mSelectedIdx >= 0 && mSelectedIdx < mNumMovies)
				Play(mInMovieList[mSelectedIdx]._Name);
		}
		else if(item == mStopBtn)
		{
			mMovieItem.Stop();
		}
		else if(item == mPauseBtn)
		{
			mMovieItem.Pause(true);
		}
	}
}
