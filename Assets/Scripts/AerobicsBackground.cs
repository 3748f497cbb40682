/*
 * Starts the looping background music for the current location and difficulty once per round and
 * stops it at the results screen. Update polls GameManager state: while a round runs and
 * mIsAudioPlayed is false, it picks and plays the clip and sets the flag. When results show, it
 * stops the channel and clears the flag so the next round plays again.
 */
using UnityEngine;

public class AerobicsBackground : MonoBehaviour
{
    public enum Locations
    {
        Beach,
        BugsView,
        Castle,
        Dinosaur,
        Egypt,
        Farm,
        Jungle,
        LavaVolcano,
        Moon,
        Ruins,
        UnderWater
    };

    [System.Serializable]
    public class BackgroundAudios
    {
        public Locations _Location;
        public AudioClip _BackgroundEasy;
        public AudioClip _BackgroundMedium;
        public AudioClip _BackgroundHard;
    }
    public BackgroundAudios[] _BackgroundAudios;
    private bool mIsAudioPlayed;
    private SnIChannel mMusicBackground;
    private void Update()
    {
        if (!mIsAudioPlayed)
        {
            if (GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning)
            {
                if (_BackgroundAudios != null)
                {
                    for (int count = 0; count < _BackgroundAudios.Length; count++)
                    {
                        // Matches the enum name against GameManager.mLocation as a string; the
                        // first match wins.
                        if (GameManager.mLocation == _BackgroundAudios[count]._Location.ToString())
                        {
                            AudioClip musicData = null;
                            // Any difficulty other than EASY or MEDIUM uses the hard clip.
                            if (GameManager.mDifficulty == GameManager.Difficulty.EASY)
                            {
                                musicData = _BackgroundAudios[count]._BackgroundEasy;
                            }
                            else if (GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
                            {
                                musicData = _BackgroundAudios[count]._BackgroundMedium;
                            }
                            else
                            {
                                musicData = _BackgroundAudios[count]._BackgroundHard;
                            }
                            mMusicBackground = SnChannel.Play(musicData, "DEFAULT_POOL", true);
                            mMusicBackground.pLoop = true;

                            break;
                        }
                    }
                }
                // Set even when no location matched, so the lookup runs only once per round.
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
    }
}
