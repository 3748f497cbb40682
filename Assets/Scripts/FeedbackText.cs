/*
 * Shows a random feedback line for one of two game instances for two seconds, then hides and
 * clears it. Start finds the two text items and hides them; SetFeedbackText maps an instance to
 * slot 0 or 1 and restarts that slot's coroutine by name. The audio clips are stored but not
 * played here.
 */
using UnityEngine;
using System.Collections;

public class FeedbackText : UiInterface
{

    [System.Serializable]
    public class FeedbackData
    {
        public string _FeedbackText = null;
        public AudioClip _FeedbackAudio = null;
    };

    public bool _ShowText = false;
    public FeedbackData[] _FeedbackInfo = null;
    
    /// <summary>
    /// Static, so every FeedbackText shares these two slots, and the last Start to run decides
    /// which items they point to.
    /// </summary>
    private static UiItem[] mFeedbackItem = new UiItem[2];

    void Start()
    {
        if(_ShowText)
        {
            mFeedbackItem[0] = FindItem( "Feedback" );
            if( mFeedbackItem[0] != null )
            {
                mFeedbackItem[0].SetVisibility( false );
            }

            mFeedbackItem[1] = FindItem( "FeedbackDuplicated" );
            if (mFeedbackItem[1] != null)
            {
                mFeedbackItem[1].SetVisibility(false);
            }
        }
    }


    private void SetPos(int iGameIntanceId)
    {
        if (GameManager.pInstance != null && _ShowText)
        {
            GameInstance gameInstance = GameManager.pInstance.pGameInstances[iGameIntanceId];

            if( gameInstance == null )
                return;

            // The same index selects both the game instance and the text slot, so only 0 and 1 are
            // valid.
            mFeedbackItem[iGameIntanceId].SetPosition(gameInstance.mUi._FeedbackPos.x, gameInstance.mUi._FeedbackPos.y);
        }
    }
    private IEnumerator ShowFeedback(int iGameInstanceId) 
    {
        if (_FeedbackInfo != null && _FeedbackInfo.Length > 0)
        {
            // The integer Range excludes its maximum, so with three entries i is 0, 1 or 2.
            int i = UnityEngine.Random.Range(0, _FeedbackInfo.Length);
            if (_ShowText)
            {
                mFeedbackItem[iGameInstanceId].SetText(_FeedbackInfo[i]._FeedbackText);
                SetPos(iGameInstanceId);
                mFeedbackItem[iGameInstanceId].SetVisibility(true);
                // With _ShowText off the coroutine ends at once and shows nothing, though an entry
                // is still picked.
                yield return new WaitForSeconds(2.0f);
            }

            if (_ShowText)
            {
                mFeedbackItem[iGameInstanceId].SetVisibility(false);
                mFeedbackItem[iGameInstanceId].SetText("");
            }
        }
    }

    /// <summary>
    /// One parameterless wrapper per slot gives each slot its own coroutine name, so stopping one
    /// slot does not stop the other.
    /// </summary>
    private IEnumerator ShowFeedback0() { return ShowFeedback(0); }
    private IEnumerator ShowFeedback1() { return ShowFeedback(1); }

    public void SetFeedbackText( GameInstance iGameInstance)
    {
        if (GameManager.pInstance == null)
        {
            return;
        }
        int inst = 0;
        // Any instance other than pGameInstances[1], including one not in the list, uses slot 0.
        if (iGameInstance == GameManager.pInstance.pGameInstances[1])
        {
            inst = 1;
        }

        // Stopping first means a new call during a display replaces the text and restarts the
        // two-second timer.
        StopCoroutine("ShowFeedback" + inst);
        StartCoroutine("ShowFeedback" + inst);
    }
}
