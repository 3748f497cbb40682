/*
 * Plays per-drill music and sound effects. Start finds the first LocationAudios entry whose
 * _DrillID matches GameManager.mDrillId. Update then starts looping music when the game instance
 * starts running and stops it at results. Other scripts request times-up, fly-through and
 * target-hit sounds through static setters that only raise static flags; the next Update of an
 * instance with a matching entry plays the sound and clears the flag. Setting pTimesUp or
 * pFlyThrough back to false stops the clip that request started.
 */
using UnityEngine;

public class BackgroundAudio : MonoBehaviour
{
    #region EXPOSED VARIABLES
    /************************************************************************************************************************/
    /*!
    @name EXPOSED VARIABLE
    */
    /**********************************************************************************************************************/
    [System.Serializable] public class LocationAudios
    {
        public DrillID _DrillID;
        public AudioClip _BackgroundAudio;
        public AudioClip _FlyThrough;
        public AudioClip _TimesUp;
    }
    
    public LocationAudios[] _LocationAudio;
    
    public AudioClip _Ambience;
    public AudioClip[] _TargetHit;

    #endregion

    #region PRIVATE VARIABLES
    /************************************************************************************************************************/
    /*!
    @name PRIVATE VARIABLES
    */
    /**********************************************************************************************************************/
    private int mLocationIndex = -1;
    /// <summary>
    /// True once music has been attempted for the current game instance; the results state clears
    /// it so that the next run starts music again.
    /// </summary>
    private bool mIsAudioPlayed = false;
    private SnIChannel mMusicBackground = null;
    private SnIChannel mAmbienceBackground = null;
    /// <summary>
    /// Static so the static setters can reach them; all instances share these channels and flags.
    /// </summary>
    private static SnIChannel mFlyThrough = null;
	private static SnIChannel mTimesUp = null;
    private static bool mPlayTimesUp = false;

    private static bool mPlayFlyThrough = false;
    private static bool mPlayTargetHit = false;

    #endregion

    #region PUBLIC METHODS 
    /************************************************************************************************************************/
    /*!
    @name PUBLIC METHODS 
    */
    /**********************************************************************************************************************/
    public static bool pTimesUp
    {
        set
        {
            mPlayTimesUp = value;
            if (!value && mTimesUp != null)
            {
                // Only the handle from the most recent times-up play is kept, so only that clip is
                // stopped.
                mTimesUp.Stop();
                mTimesUp = null;
            }
        }

    }

    public static bool pFlyThrough
    {
        set
        {
            mPlayFlyThrough = value;
            if (!value && mFlyThrough != null)
            {
                mFlyThrough.Stop();
                mFlyThrough = null;
            }
        }
    }

    public static bool pTargetHit
    {
        set
        {
            // Target-hit plays aren't tracked, so unlike the other two setters there is no stop
            // path.
            mPlayTargetHit = value;
        }
    }

    #endregion

    #region UNITY METHODS 
    /************************************************************************************************************************/
    /*!
    @name UNITY METHODS 
    */
    /**********************************************************************************************************************/
	void Start()
	{
        if (_LocationAudio != null)
        {
            for (int i = 0; i < _LocationAudio.Length; i++)
            {
                if (GameManager.mDrillId == _LocationAudio[i]._DrillID)
                {
                    mLocationIndex = i;
                    break;
                }
            }
        }		
	}
    void Update()
    {
        // With no matching entry nothing plays, and static requests stay raised because nothing
        // here clears them.
        if (mLocationIndex == -1)
            return;

        if (!mIsAudioPlayed)
        {
            // Checked every frame until the state is GameInstanceRunning, so music starts on that
            // first running frame.
            if (GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning)
            {
                if (_LocationAudio[mLocationIndex]._BackgroundAudio != null)
                {
                    mMusicBackground = SnChannel.Play(_LocationAudio[mLocationIndex]._BackgroundAudio, "DEFAULT_POOL", false);
                    if (mMusicBackground != null)
                    {
                        mMusicBackground.pLoop = true;
                        // Music follows the listener only in the flying-ring drill.
                        if (GameManager.mDrillId == DrillID.FlyingRingRace)
                        {
                            mMusicBackground.pFollowListener = true;
                        }
                        else
                        {
                            mMusicBackground.pFollowListener = false;
                        }
                    }
                }
                // Set even when no clip exists or Play returns null, so the start isn't retried
                // every frame.
                mIsAudioPlayed = true;
            }
        }
        else
        {
            if (GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceResults)
            {
                if (mMusicBackground != null)
                {
                    mMusicBackground.Stop();
                }
                mIsAudioPlayed = false;
            }
        }

		if(mPlayTimesUp)
		{
			if(mLocationIndex>=0)
			{
				if(_LocationAudio[mLocationIndex]._TimesUp!=null)
				{
					// mIsAudioPlayed stays true after the music stops here, so music isn't
					// restarted until the results state resets that flag.
					mTimesUp = SnChannel.Play(_LocationAudio[mLocationIndex]._TimesUp, "SFX_Pool", true);
				}
								
                // Stopping the background music here.
                if (mMusicBackground != null)
                {
                    mMusicBackground.Stop();
                }
				
			}
        	// Cleared after one play, so raising the flag several times within a frame yields a
        	// single clip.
        	mPlayTimesUp = false;
		}
		
        
        if (mPlayFlyThrough)
        {
            if(mLocationIndex>=0)
            {
                if (_LocationAudio[mLocationIndex]._FlyThrough != null)
                {
                    mFlyThrough = SnChannel.Play(_LocationAudio[mLocationIndex]._FlyThrough, "Pool2", false);
                }

                if (_Ambience != null)
                {
                    // Ambience loops and is started again with each fly-through request.
                    if (mAmbienceBackground != null)
                    {
                        mAmbienceBackground.Stop();
                    }
                    mAmbienceBackground = SnChannel.Play(_Ambience, "Music_Pool", false);

                    if (mAmbienceBackground != null)
                    {
                        mAmbienceBackground.pLoop = true;
                    }
                }
            }
            mPlayFlyThrough = false;
        }

        
        if (mPlayTargetHit)
        {
            if(mLocationIndex>=0)
            {
                if (_TargetHit!=null && _TargetHit.Length > 0)
                {
                    // Random.Range with integers excludes the upper bound, so three clips give an
                    // index of 0, 1 or 2.
                    int audioIndex = UnityEngine.Random.Range(0, _TargetHit.Length);
                    SnChannel.Play(_TargetHit[audioIndex], "Pool1", true);
                }
            }
            mPlayTargetHit = false;
        }
    }
    #endregion
}
