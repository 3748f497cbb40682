/*
 * Drives the boot sequence. Outside the editor it plays a logo movie, then an intro movie, then
 * shows the title screen; ContinueTransition skips each movie and finally loads GameMenu.
 * mMovieIsPlaying, mBravilixMovieIsPlaying and mIsSplash record the active stage, and Update
 * advances when WiiMoviePlayer reports that playback has stopped. In the editor the movies are
 * skipped and the button loads GameMenu directly.
 */
using UnityEngine;

public class UiStartup : UiInterface
{
    private bool mMovieIsPlaying, mBravilixMovieIsPlaying, mIsSplash;
    public GameObject _TitleScreen;

    public override void Awake()
    {
        WiiManager.mIsIntroMoviePlaying = true;
        WiiDebugStats.pEnabled = false;
        // When reset is enabled, this component and the main camera are disabled and no intro
        // runs.
        if (RsResourceManager.IsResetEnabled())
        {
            enabled = false;
            WiiManager.mIsIntroMoviePlaying = false;
            Camera.mainCamera.enabled = false;
        }
    }
    public override void Start()
    {
        mMovieIsPlaying = false;
        if (_TitleScreen == null)
        {
            _TitleScreen = GameObject.Find("PfTitleScreen");
        }
        // Outside the editor the title screen stays hidden until ShowSplash.
        if (!Application.isEditor)
        {
            _TitleScreen.SetActiveRecursively(false);
        }
    }
    public override void Update()
    {
        if (!Application.isEditor)
        {
            // In the MOVIE state the splash is shown once and the movie chain is not started.
            if (WiiManager.pWiiState == WiiState.MOVIE)
            {
                if (!mIsSplash)
                {
                    ShowSplash();
                }
                return;
            }
            if (!mIsSplash)
            {
                if (WiiManager.pStartComplete && !mMovieIsPlaying && !mBravilixMovieIsPlaying)
                {
                    WiiManager.mIsIntroMoviePlaying = true;
                    mMovieIsPlaying = true;
                    PlayIntroMovie();
                }
                if ((mMovieIsPlaying && !WiiMoviePlayer.IsPlaying()))
                {
                    mMovieIsPlaying = false;
                    PlayBravilixMovie();
                }
                if(mBravilixMovieIsPlaying && !WiiMoviePlayer.IsPlaying())
                {
                    mBravilixMovieIsPlaying = false;
                    ShowSplash();
                }
            }
            // Presses before frame 40 are ignored, and mClickProcessedFrame keeps a click already
            // handled this frame from also loading the menu.
            if (Input.GetButtonUp("ContinueTransition") && Time.frameCount > 40)
            {
                if (!mIsSplash)
                {
                    StopMovie();
                    // If the second movie is not running, whatever was playing is stopped and that
                    // movie starts; if it is running, the splash follows.
                    if(!mBravilixMovieIsPlaying)
                    {
                        mMovieIsPlaying = false;   
                        PlayBravilixMovie();
                    }
                    else
                    {
                        ShowSplash();
                    }
                }
                else
                {
                    if (mClickProcessedFrame != Time.frameCount)
                    {
                        LoadFirstScene();
                    }
                }
            }
        }
        else
        {
            if (Input.GetButtonUp("ContinueTransition") && mClickProcessedFrame != Time.frameCount && Time.frameCount > 40)
            {
                LoadFirstScene();
            }
        }
    }
    
    public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);
    }
    private void PlayBravilixMovie()
    {
        mBravilixMovieIsPlaying = true;
        string name = "movies/BravilixIntro.thp";
        WiiMoviePlayer.Prepare(name, false, 0);
        WiiMoviePlayer.Play(0, 0, 640, 456);
    }

    private void ShowSplash()
    {
        WiiManager.mIsIntroMoviePlaying = false;
        mIsSplash = true;
        _TitleScreen.SetActiveRecursively(true);
    }

    private void LoadFirstScene()
    {
        enabled = false;
        RsResourceManager.LoadLevel("GameMenu");
    }
    private void PlayIntroMovie()
    {
        string name = "movies/JSLogo.thp";
        WiiMoviePlayer.Prepare(name, false, 0);
        WiiMoviePlayer.Play(0, 0, 640, 456);
    }
    private void StopMovie()
    {
        WiiMoviePlayer.Stop();
    }
}
