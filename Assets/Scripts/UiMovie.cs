/*
 * Plays a movie on a UI item's texture. Play resets the state and asks the resource manager for
 * the movie, and OnMovieLoadingEvent stores the MovieTexture when it arrives. On the first frame
 * the texture is ready, Update starts playback, puts the movie in place of the item's bitmap and
 * plays its audio clip through the interface's audio source. When the texture stops by itself (not
 * paused), Update unloads the movie and raises END, while Stop raises STOP; for both, OnMovieEvent
 * puts the saved bitmap back. An optional download item is shown while loading and hidden once
 * playback starts or loading fails.
 */
using UnityEngine;
using System.Xml.Serialization;

public class UiMovie : UiItem
{
	protected MovieTexture			mMovieTexture = null;		// Use actual object so I know when the video is ready.
	protected Texture				mOldTexture = null;			// Used to round trip the texture image.
	protected bool					mStartPlaying = false;		// Flag for event timing.
	protected bool					mIsPlaying = false;
	protected bool					mIsPaused = false;			// Movie paused by Pause(true).
	protected string				mMovieName = "";			// Name of the movie to load if necessary.
	protected UiItem				mDownLoading = null;		// downloading anim item.
	protected bool					mOffscreen = false;			// force update even when not visible.
	
	public UiMovie(UiItemInfoC uidata)
	{
		mItemInfo = uidata;
		
		Initialize(uidata._MovieName, uidata._Bitmap, uidata._Pos.x, uidata._Pos.y,  uidata._Priority);
		if(uidata.mHasChild == true)
			SetData(uidata);
		else
			SetData(uidata);

		mItemInfo._Type = UiItemType.MOVIE;		// Override this.
		
		// The starting bitmap is kept in mOldTexture so that STOP or END can put it back after the
		// movie replaced it.
		Texture t = uidata._Bitmap;
		mOldTexture = t;
		mItemInfo._Bitmap = t;		
		
		if(mDownLoading != null)
		{
			mDownLoading.SetVisibility(false);
		}
		
		// Autoplay needs both a _PlayAtStartIdx of zero or more and a movie name that is not
		// empty.
		if(uidata._PlayAtStartIdx >= 0)
		{
			if(uidata._MovieName.Length > 0)
			{
				Play();
			}
		}
	}
	
	public UiMovie(string movieName, Texture bitmap, float px, float py, int priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();

		Initialize(movieName, bitmap, px, py, priority);
		mItemInfo._Type = UiItemType.MOVIE;		// Override this.
	}
	
	// Initialize UiMovie.
	public void Initialize(string movieName, Texture bitmap, float px, float py,  int priority)
	{
		Initialize(bitmap, px, py, priority);
		SetMovie(movieName);
		mForceTexture = true;
	}
	
	public bool IsPlaying()
	{
		// True from Play until the movie ends or stops, including the wait while it loads.
		return mStartPlaying || mIsPlaying;
	}
	
	public Texture GetMovieTexture()
	{
		return mMovieTexture;
	}
	
	public void SetOffscreen(bool t)
	{
		mOffscreen = t;
	}
	
	public void SetMovie(string movieName)
	{
		mMovieName = movieName;
	}
	
	public void SetDownLoadAnimItem(UiItem item)
	{
		mDownLoading = item;
	}
	
	// Update movie state.
	public override void Update()
	{
		base.Update();

	
		// Hidden or disabled movies are not advanced unless forced or marked offscreen, so they
		// neither start nor detect their end until shown again.
		if(mForceUpdate == false && mOffscreen == false)
		{
			if(IsVisible() == false || IsDisabled() == true)
				return;
				

		}
	
		// Nothing happens until the loader has handed over the texture and it reports ready.
		if(mMovieTexture && mMovieTexture.isReadyToPlay)
		{
			if(!mIsPlaying)
			{
				// mStartPlaying gates the start so it runs once per Play call, and it is cleared
				// right here.
				if(mStartPlaying)	// Might get called twice.
				{
					if(mDownLoading != null)
					{
						if(mDownLoading.GetType() == UiItemType.ANIM2D)
							((UiAnim2D)mDownLoading).Stop();
						mDownLoading.SetVisibility(false);
					}
					mStartPlaying = false;
					mIsPlaying = true;
					
					mMovieTexture.Play();
					mInterface.audio.clip = mMovieTexture.audioClip;
					mInterface.audio.Play();
					// The bitmap is saved just before the swap, so OnMovieEvent restores whatever
					// was showing when playback began.
					mOldTexture = mItemInfo._Bitmap;
					SetTexture(mMovieTexture);
					OnMovieEvent(UiMovieEventType.START);
				}
			}
			else
			{
				// A paused texture also reports not playing, so mIsPaused keeps a pause from being
				// taken for the end.
				if(mMovieTexture.isPlaying == false && !mIsPaused)
				{
					mMovieTexture.Stop();
					mInterface.audio.Stop();
					mIsPlaying = false;
					RsResourceManager.Unload(mMovieName);
					OnMovieEvent(UiMovieEventType.END);
				}
			}
		}
	}
	
	public void OnMovieLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
	{
		switch(inEvent) {
		case RsResourceLoadEvent.COMPLETE:
		case RsResourceLoadEvent.PROGRESS:
			
			// Either event can hand over the object. Only the first one is kept, and only while
			// its URL matches the current movie name.
			if(mMovieTexture == null)
			{
				if(inURL == mMovieName)
				{
					mMovieTexture = (MovieTexture) inObject;
				}

			}
			break;
		case RsResourceLoadEvent.ERROR:
			// We could not load the Resource, so stop waiting for it.
			if(inURL == mMovieName)
			{
				if(mDownLoading != null)
				{
					if(mDownLoading.GetType() == UiItemType.ANIM2D)
						((UiAnim2D)mDownLoading).Stop();
					mDownLoading.SetVisibility(false);
				}
				// STOP clears mStartPlaying, so IsPlaying turns false and the bitmap is restored.
				OnMovieEvent(UiMovieEventType.STOP);
			}
			break;
		}
	}
	


	// Load the movie and start playing.
	public void Play()
	{
		mIsPlaying = false;
		mIsPaused = false;
		mStartPlaying = true;
		// The previous texture is dropped so that Update waits for the loader's new object before
		// starting.
		mMovieTexture = null;
		if(mMovieName.Length > 0)
		{
			if(mDownLoading != null)
			{
				mDownLoading.SetVisibility( true);
				if(mDownLoading.GetType() == UiItemType.ANIM2D)
					((UiAnim2D)mDownLoading).Play(0, -1, 1.0f);
			}
			RsResourceManager.Load(mMovieName, new RsResourceEventHandler(this.OnMovieLoadingEvent), RsResourceType.MOVIE);
		}


	}
	
	// Pause playing movie.
	public void Pause(bool t)
	{
		// With no texture loaded, this returns and mIsPaused stays unchanged.
		if(mMovieTexture == null)
			return;
		mIsPaused = t;
		if(t)
			mMovieTexture.Pause();
		else
			mMovieTexture.Play();
	}

	public void Stop()
	{
		RsResourceManager.Unload(mMovieName);
		if(mMovieTexture != null)
		{
			mMovieTexture.Stop();
			mInterface.audio.Stop();
		}
		mIsPlaying = false;
		mIsPaused = false;
		OnMovieEvent(UiMovieEventType.STOP);
	}
	
	public virtual void OnMovieEvent(UiMovieEventType eventType)
	{
		// The interface is told first; after that, STOP and END clear the pending start and
		// restore the saved bitmap.
		mInterface.OnMovieEvent(this, eventType);
		switch(eventType) {
			case UiMovieEventType.STOP:
			case UiMovieEventType.END:
				mStartPlaying = false;
				SetTexture(mOldTexture);
				break;
		}
	}
	
};
