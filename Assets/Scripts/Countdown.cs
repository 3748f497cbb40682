/*
 * Plays one of two on-screen sequences, countdown or times-up, through the ProcessAnimation
 * coroutine. Each element prefab is spawned as a child of this object, grown from _StartScale to
 * _EndScale, held, then destroyed, and the attached camera is enabled only while the sequence
 * runs. Callers' delegates collect in one shared list; when the running sequence ends they all
 * fire and the list is emptied. Asking for the sequence already playing just adds another
 * callback, while asking for the other one logs an error and is dropped. PlayTimesUp also sets
 * BackgroundAudio.pTimesUp.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Countdown : MonoBehaviour
{
    #region EXPOSED VARIABLES
    /************************************************************************************************************************/
    /*!
    @name Exposed Variables
    */
    /**********************************************************************************************************************/
    [Serializable] public class Animation
    {
        /// <summary>
        /// Set by PlayCountdown or PlayTimesUp before the coroutine starts and cleared when it
        /// ends; each Play method checks the other sequence's flag to refuse overlap.
        /// </summary>
        internal bool mIsPlaying = false;
        public float _AnimTimePerElement;
        public float _IdleTimePerElement;
        public float _StartScale;
        public float _EndScale = 1f;
        /// <summary>
        /// Elements are shown in array order, one at a time; null entries are skipped with no
        /// delay.
        /// </summary>
        public GameObject[] _Elements;
    }

    public Animation _CountdownAnim;
    public Animation _TimesUpAnim;
    public Transform _CameraTransform;
    public Vector3 _TranslationOffset;
    public float _RotationOffset;
    public AudioClip _CountdownClip;

    #endregion // EXPOSED VARIABLES
    #region DELEGATES
    /************************************************************************************************************************/
    /*!
    @name Delegates
    */
    /**********************************************************************************************************************/
    public delegate void EventDelegate();

    #endregion

    #region PRIVATE VARIABLES
    /************************************************************************************************************************/
    /*!
    @name PRIVATE VARIABLES
    */
    /**********************************************************************************************************************/
    private List<EventDelegate> mCallbacks = new List<EventDelegate>();
    #endregion

    #region INTERNAL METHODS
    /************************************************************************************************************************/
    /*!
    @name INTERNAL METHODS
    */
    /**********************************************************************************************************************/
    private IEnumerator ProcessAnimation(Animation inAnim)
    {
        // With no elements the coroutine reaches no yield, so the callbacks fire synchronously
        // inside StartCoroutine.
        if (inAnim != null && inAnim._Elements != null)
        {
            // Turn the Camera on
            camera.enabled = true;
            foreach(GameObject element in inAnim._Elements)
            {
                // Proceed only if the object exists
                if (element != null)
                {
                    float startTime = Time.time;
                    GameObject numberObj = GameObject.Instantiate(element) as GameObject;
                    // Parenting to this object makes _TranslationOffset and _RotationOffset
                    // relative to it.
                    numberObj.transform.parent = transform;
                    numberObj.transform.localPosition = _TranslationOffset;
                    numberObj.transform.localEulerAngles = new Vector3(0, _RotationOffset, 0);

                    while (Time.time < (startTime + inAnim._AnimTimePerElement))
                    {
                        // InverseLerp turns elapsed time into a 0..1 fraction; with
                        // _AnimTimePerElement 0.5, _StartScale 0 and _EndScale 1, the element has
                        // scale 0.5 after 0.25 s.
                        float scale = Mathf.Lerp(inAnim._StartScale, inAnim._EndScale, Mathf.InverseLerp(startTime, startTime + inAnim._AnimTimePerElement, Time.time));
                        numberObj.transform.localScale = new Vector3(scale, scale, scale);
                        yield return 0;
                    }
                    // The last loop frame can stop short, so the final scale is set exactly; each
                    // element lasts about the anim time plus the idle time.
                    numberObj.transform.localScale = new Vector3(inAnim._EndScale, inAnim._EndScale, inAnim._EndScale);
                    yield return new WaitForSeconds(inAnim._IdleTimePerElement);
                    Destroy(numberObj);
                }
            }

            // Turn off the Camera
            camera.enabled = false;
        }
        
        EventDelegate[] callbacks = mCallbacks.ToArray();
        // Clearing the list means each callback fires only once, for the run that was in progress
        // when it was added.
        mCallbacks.Clear();
        inAnim.mIsPlaying = false;
        foreach (EventDelegate i in callbacks)
        {
            if (i != null)
            {
                i();
            }
        }
    }
    #endregion // INTERNAL METHODS

    #region PUBLIC METHODS
    /************************************************************************************************************************/
    /*!
    @name PUBLIC METHODS
    */
    /**********************************************************************************************************************/
    /*!
    @brief Play Countdown
    
    @param inEventHandler Callback method
    */
    public void PlayCountdown(EventDelegate inEventHandler)
    {
        if (_TimesUpAnim.mIsPlaying)
        {
            Debug.LogError("ERROR: ANOTHER ANIMATION IS ALREADY PLAYING!!");
            return;
        }
        
        if (_CountdownClip != null)
        {
            // The clip plays on every call, even when the countdown is already running and only a
            // callback is added.
            SnChannel.Play(_CountdownClip, "SFX_Pool", true);
        }
        
        mCallbacks.Add(inEventHandler);
        if (!_CountdownAnim.mIsPlaying)
        {
            _CountdownAnim.mIsPlaying = true;
            StartCoroutine(ProcessAnimation(_CountdownAnim));
        }
    }

    /*!
    @brief Play "Times Up"
    
    @param inEventHandler Callback method
    */
    public void PlayTimesUp(EventDelegate inEventHandler)
    {
        if (_CountdownAnim.mIsPlaying)
        {
            Debug.LogError("ERROR: ANOTHER ANIMATION IS ALREADY PLAYING!!");
            return;
        }
        
        mCallbacks.Add(inEventHandler);

        if (!_TimesUpAnim.mIsPlaying)
        {
            _TimesUpAnim.mIsPlaying = true;
            StartCoroutine(ProcessAnimation(_TimesUpAnim));
        }

        // Set on every accepted call, including calls that only add a callback, so
        // BackgroundAudio's next Update plays the times-up clip.
        BackgroundAudio.pTimesUp = true;
    }
    #endregion


    #region UNITY METHODS 
    /************************************************************************************************************************/
    /*!
    @name UNITY METHODS 
    */
    /**********************************************************************************************************************/
    void Awake()
    {
        // The camera stays off until a sequence starts.
        camera.enabled = false;
    }

    void OnGUI()
    {
        if (WiiManager.pIsGamePaused)
            return;
    }
    #endregion
}
