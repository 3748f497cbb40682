using UnityEngine;
using System.Collections;
using System;

public class GameInstance : MonoBehaviour
{
    [Serializable]
    public class CameraSettings
    {
      public Vector3 _CameraPosition;
      public Vector3 _CameraRotation;
      public float _CameraFov;
      public float _FarClipPlane;
    }

    [Serializable]
    public class MultiplayerCameraUpdates
    {
      public bool _IsUpdateCamera;
      public CameraSettings _StandardMode;
      public CameraSettings _WideMode;
    }

    // Multiplayer mode
    public enum MultiplayerMode
    {
      SingleScreen,             // independent of number of player
      SplitScreenHorizontal,    // 2 players only
      SplitScreenVertical       // 2 players only 
    };

    public class InputEvent
    {
      // define game event type
      public virtual int pEventID { get { return 0; } }
    };
        
    // Games use this property to determine how they want the camera to look.
    public MultiplayerCameraUpdates _MultiplayerCameraUpdates;
    public MultiplayerMode _MultiplayerMode = MultiplayerMode.SplitScreenVertical;
    public MultiplayerMode _MultiplayerModeWide = MultiplayerMode.SplitScreenVertical;

    //when game start, this will be flagged to true. currentWiimote object automatically check this status to know if controller has target or blocker in his hand.
    [NonSerialized]
    public bool mHasTarget;
    [NonSerialized]
    public bool mHasBlocker;

    //this is target and blocker object in game that assign to current active wiimote
    [NonSerialized]
    public Transform mTarget;
    [NonSerialized]
    public Transform mBlocker;

    [NonSerialized]
    public InputStyle mInputStyle;
    [NonSerialized]
    public InputStyle mInputStyle2;

    [NonSerialized]
    public byte mInputStylesSupported = (byte)InputStyle.NUNCHUK;
    public string _GameDescription = "Enjoy the drill.";

    [NonSerialized]
    public UiGameInstance mUi;
    [NonSerialized]
    public uint mControllerNum;
    [NonSerialized]
    public uint mController2Num;

    protected GameScoring mScoringInstance;
    protected GameCalorie mGameCalories;

    private int mGameTime;

    [NonSerialized]
    public GameManager mGameManager;

    // Use this for initialization
    public virtual void Start()
    {
        mGameCalories = gameObject.GetComponent(typeof(GameCalorie)) as GameCalorie;
        mScoringInstance = gameObject.GetComponent(typeof(GameScoring)) as GameScoring;
    }

    public int pScore { get { return mScoringInstance.pScore; } }
    public int pCalories { get { return mGameCalories.pDrillCalories; } }
    public int pPlayTime { get { return mGameTime; } }

    public virtual string[] pEventNames { get { return null; } }
        
    [NonSerialized]
    public Countdown mCountdown;

    public virtual void PreInit()
    {

    }

    public virtual void Init()
    {

    }

    public void StartCountdown()
    {
      if (GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceInitsCalled ||
          GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceResults ||
          GameManager.mGameManagerState == GameManager.GameManagerState.GameInstanceRunning)
      {
        mUi.enabled = true;
        WiiManager.pInsideDrill = false;
        
        if (mCountdown != null) {
          mCountdown.PlayCountdown(OnCountdownEnded);
        } else if (mUi != null) {
          mUi.StartCountdown();
        }
      }
    }

    protected void PlayTargetAnimation(bool idle)
    {
      PlayTargetAnimation(idle, !idle);
    }

    protected void PlayTargetAnimation( bool idle, bool playHitSound )
    {
        Transform targetAnimation = null;
        Transform bullsEye = null;

        if( String.IsNullOrEmpty( GameManager.mLocation ) )
        {
            return;
        }
        targetAnimation = mTarget.transform.FindChild( "Target" + GameManager.mLocation );
        bullsEye = mTarget.transform.FindChild( "TargetBullseye" );

        if( playHitSound )
        {
            BackgroundAudio.pTargetHit = true;
        }
        if( targetAnimation != null )
        {
            if( !idle )
            {
                targetAnimation.animation.wrapMode = WrapMode.Once;
                targetAnimation.animation.Play( "Hit" );
            }
            else
            {
                targetAnimation.animation.wrapMode = WrapMode.ClampForever;
                targetAnimation.animation.Play( "Hold" );
            }            
        }

        if( bullsEye != null )
        {
            bullsEye.gameObject.active = true;
            if( !idle )
            {
                bullsEye.animation.wrapMode = WrapMode.Once;
                bullsEye.animation.Play( "Hit" + UnityEngine.Random.Range( 1, 4 ) );
            }
            else
            {
                bullsEye.animation.wrapMode = WrapMode.Loop;
                bullsEye.animation.Play( "Idle" );
            }
        }
    }

    public void SetScoreAndMeter(int inScore, int inMeter, int maxMeter)
    {
      mUi.SetScore(inScore);
      mUi.SetMeter(inMeter, maxMeter);
    }

    public void SetMultiplier(float multiplier)
    {
      mUi.SetMultiplier((int)multiplier);
    }

    public void SetPlayerName(string playerName)
    {
      mUi.SetPlayerName(playerName);
    }

    public virtual void OnCountdownEnded()
    {
    }

    //To call this function to start your game timer
    public void StartTimer(int inGameTime)
    {
      WiiManager.pInsideDrill = true;

      if (mUi != null)
      {
        //for quick play mode
        if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY ||
            GameManager.mGamePlayMode == GamePlayMode.NONE)
        {
          mUi.StartTimer(inGameTime);
        }
        //for routine mode, fetch drill time count from routine's drill.
        else if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
          RoutineData rm = RoutineData.pInstance;

          Routine currentRoutine = rm.pCurrentRoutine;
          RoutineDrill[] drills = currentRoutine._Drills;

          //get value from routine drill's difficulty
          RoutineDrill routineDrill = drills[currentRoutine.pCurrentDrillIndex];
          int routineGameTime = (int)routineDrill.GetTime(currentRoutine.pDifficulty);

          mUi.StartTimer(routineGameTime);
        }//routine

        GameManager.mGameManagerState = GameManager.GameManagerState.GameInstanceRunning;
      }
    }

    public void SetLowTime(int inTime)
    {
      mUi.mLowTimeWarn = inTime;
    }

    public virtual void OnTimerEnded()
    {

    }

    public virtual void OnTimeLow()
    {
    }

	  public IEnumerator ShowEndGameMessage()
    {
      GameManager.mGameManagerState = GameManager.GameManagerState.GameInstanceResults;
      
      while(WiiManager.pIsGamePaused) yield return 0; // should not be the case anyway
      
      WiiManager.pInsideDrill = false;

      if (mCountdown != null)
      {
        mCountdown.PlayTimesUp(OnPlayTimesUpDone);
      }
      else
      {
        OnEndGameMessageShown();
      }
      
      StopCoroutine("ShowEndGameMessage");
      yield return 1;
    }
    
    private void OnPlayTimesUpDone()
    {
      if (GameManager.pIsSinglePlayer)
      {
        OnEndGameMessageShown();
      }
      else
      {
        int thisScore = 0, mpScore = 0;
        if (GameManager.mGamePlayMode == GamePlayMode.ROUTINE)
        {
          Routine thisRoutine = RoutineData.pInstance.pCurrentRoutine;
          if (thisRoutine == null)
          {
            OnEndGameMessageShown();
            return;
          }

          RoutineDrill drill = thisRoutine.GetNextRoutineDrill(thisRoutine.pCurrentDrillIndex);

          if (drill != null)
          {
            OnEndGameMessageShown();
            return;
          }
          else
          {
            thisScore = thisRoutine.GetScore(GameManager.pInstance.pGameInstances[0].name);
            mpScore = thisRoutine.GetScore(GameManager.pInstance.pGameInstances[1].name);
          }
        }
        else
        {
          thisScore = GameManager.pInstance.pGameInstances[0].pScore;
          mpScore = GameManager.pInstance.pGameInstances[1].pScore;
        }
        
        // no winner in quickplay
        if (thisScore == mpScore || PlayerManager.pInstance == null)
        {
          OnEndGameMessageShown();
        }
        else
        {
          int winner = thisScore > mpScore ? 0 : 1;
          StartCoroutine(ShowYouwin(winner));
        }
      }//non-single player
    }
    
    private IEnumerator ShowYouwin(int iGameInstance)
    {
      // Play the winner's youwin, wait 3 secs, then show the endgame message.
      GameManager.pInstance.pGameInstances[iGameInstance].StartPlayYouwin();
      yield return new WaitForSeconds(3.0f);
      GameManager.pInstance.pGameInstances[iGameInstance].StopPlayYouwin();

      OnEndGameMessageShown();
    }


    public void StartPlayYouwin()
    {
	    if ( mUi == null )
        {
            return;
        }

    UiItem youwinItem = mUi.FindItem("YouWinPlayer" + ( mControllerNum + 1 ));

	    if( youwinItem == null )
	    {
		    return;
        }
        youwinItem.SetVisibility( true);
    }

    public void StopPlayYouwin()
    {
	    if ( mUi == null )
        {
            return;
        }

        UiItem youwinItem = mUi.FindItem("YouWinPlayer" + ( mControllerNum + 1 ));

	    if( youwinItem == null )
	    {
		    return;
        }
        youwinItem.SetVisibility( false );
    }

	//After the OnShowEndGameMessage have shown all the messages,
	//this is where you can stat displaying fireworks and all that good stuff.
    public virtual void OnEndGameMessageShown()
    {
      GameManager.mGameManagerState = GameManager.GameManagerState.GameInstanceResults;

      if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY || 
          GameManager.mGamePlayMode == GamePlayMode.NONE)
      {
        SaveResultData((int)GameManager.mDrillId, mScoringInstance.pScore,
        mGameCalories.pDrillCalories, mGameTime);        
      }
      else
      {
        Routine thisRoutine = RoutineData.pInstance.pCurrentRoutine;
        int dataId = RoutineData.pInstance.GetRoutineSaveId( thisRoutine );
        
        if (dataId >= 0)
        {
          SaveResultData(dataId,
            thisRoutine.GetScore(name), thisRoutine.GetCalorie(name), thisRoutine.GetPlayTime(name));
        }
      }

      mGameManager.TogglePlayerIcons(false);
    }

	//we are done with pressing the Performance Report.
	//is also a good time to start loading all the other stuff for the next Drill.
    public virtual void OnRoutinedrillTimeupShown()
    {
      RoutineData rm = RoutineData.pInstance;

      RoutineDrill drill = rm.pCurrentRoutine.GetNextRoutineDrill(rm.pCurrentRoutine.pCurrentDrillIndex);
      GameManager.mDrillId = drill._DrillID;            

      string level = DrillData.mDrillLevels[(int)GameManager.mDrillId];

      Routine routine = RoutineData.pInstance.GetRoutine(UiRoutines.pSelectedRoutineId);
      if (routine != null)
      {
        GameManager.mIsSkybox = DrillData.ValidateSkyBoxLocations(drill._DrillID);
      }

      RsResourceManager.LoadLevel(level);
    }

    public void ShowResults(int inScore, int inCalories, int inPlayTime)
    {
      mGameTime = inPlayTime;
      mScoringInstance.AddBonus();

      if (GameManager.mGamePlayMode == GamePlayMode.QUICK_PLAY || 
          GameManager.mGamePlayMode == GamePlayMode.NONE)
      {
        StartCoroutine(ShowEndGameMessage());
      }
      else
      {
        ContinueRoutine(inScore, inCalories, inPlayTime);
      }
    }

    public void SaveResultData(int inDrillId, int inScore, int inCalories, int inPlayTime)
    {
      if (ProductData.pInstance != null)
      {
        PlayerData player = PlayerManager.pInstance.pPlayers[mControllerNum];
        int profileId = player.mProfileID;

        if (!player.mIsGuest)
        {
          // ProfileData.CheckScoreAndUpdateStats saves a profile object with all user previous data!
          player.pProfileData.IncrementGamePlayStats(inDrillId, inPlayTime, inCalories);
          player.pProfileData.CheckScoreAndUpdateStats(inDrillId, inScore);

          /* save to disk, saves existing profile with updated data from others */
          player.pProfileData.Save();

          ProductData.pInstance.CheckScoreAndUpdateHighScores(inDrillId, profileId, inScore);
        }

        mGameManager.SaveScore(player.mIsGuest);

        mUi.enabled = false;
        mGameTime = inPlayTime;// save the drill time (will be zero if not debug mode), for the performance report
      }
      else if (mUi != null)
      {
        mUi.ShowResults(true);// performance report. may be more convenient to have all results in respective game scripts
      }
    }

    private void ContinueRoutine(int inScore, int inCalories, int inPlayTime)
    {
      RoutineData rm = RoutineData.pInstance;
      int totalScore = rm.pCurrentRoutine.GetScore(name) + inScore;
      
      rm.pCurrentRoutine.SetScore(name, totalScore);
      
      int calorie = rm.pCurrentRoutine.GetCalorie(name) + inCalories;
      
      rm.pCurrentRoutine.SetCalorie(name, calorie);

      int totalPlayTime = rm.pCurrentRoutine.GetPlayTime(name) + inPlayTime;

      rm.pCurrentRoutine.SetPlayTime(name, totalPlayTime);

      RoutineDrill drill = rm.pCurrentRoutine.GetNextRoutineDrill(rm.pCurrentRoutine.pCurrentDrillIndex);

      if (drill == null)// no remaining drill? all done, we should show the totals
      {
        StartCoroutine(ShowEndGameMessage());
      }
      else if( mCountdown != null )
      {
        WiiManager.pInsideDrill = false;
        mCountdown.PlayTimesUp(OnRoutinedrillTimeupShown);
      }
    }//ContinueRoutine()

    public void RestartGame()
    {
      //reset mUi game time
      if (mUi != null)
      {
        mUi.ShowResults(false);
        mUi.ResetTime();
      }

      mGameManager.pDrawPlayerIcons = true;

      OnRestartGame();
    }
    
    public virtual void OnRestartGame()
    {

    }

    public void SendInputEvent(InputEvent inEvent)
    {
      if (WiiManager.pIsGamePaused)
        return;
      
      OnInputEvent(inEvent);
    }//SendInputEvent()

    //WiiController sends out newly registered Wii input event NOT the same as pevliousInputEvents. OnWiiInputEvents contain similar data as WiiMotes.WiiInputEvent class.
    public virtual void OnInputEvent(InputEvent inEvent)
    {
      //write you conversion code here
	  //refer to GameAquaChuk/GameWackyDuck to see how we parse WiiControllerEvent class.
      //you need to recast the WiiControllerEvent class into its respective derived wiimote class.
      //WiiController classes have a field to identify which Wiimote class it belongs to.
    }

    public virtual void OnProcessDeviceInput()
    {


    }//OnProcessDeviceInput()

}//GameInstance
