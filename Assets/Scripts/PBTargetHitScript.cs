/*
 * Runs a target's animations: looping idle clips by default, and a one-shot hit that blocks
 * further hits until it ends. A non-null mBullsEye is the shared flag for a running hit.
 * PlayTargetAnimation(false) sets it, and Update resets everything to idle two seconds after the
 * bullseye clip stops.
 */
using UnityEngine;

public class PBTargetHitScript : MonoBehaviour
{

    Transform mBullsEye = null;
    float mTimeOut = 0.0f;
    string mAnimName = "";
    float mTimeOutTime = 2.0f;

    public bool pIsAnimPlaying
    {
        get
        {
            if (mBullsEye == null)
            {
                return false;
            }
            return true;
        }
    }

    // Use this for initialization
    void Start()
    {
        PlayTargetAnimation(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (mBullsEye == null)
        {
            return;
        }

        // Zero means the hit clip is still playing; the first frame after it stops makes the timer
        // non-zero, and counting continues from there, e.g. with 0.5 s frames the reset comes four
        // frames after the stop.
        if (mTimeOut == 0.0f)
        {
            if (!mBullsEye.animation.IsPlaying(mAnimName))
            {
                mTimeOut += Time.deltaTime;
            }
        }
        else
        {
            mTimeOut += Time.deltaTime;

            if (mTimeOut >= mTimeOutTime)
            {
                mTimeOut = 0.0f;
                mBullsEye = null;

                PlayTargetAnimation(true);
            }
        }
    }

    public void PlayTargetAnimation(bool idle)
    {
        Transform target = null;

        // While a hit is in progress, any call does nothing, idle ones included.
        if (mBullsEye != null)
        {
            return;
        }

        mBullsEye = null;

        // An empty or null location falls back to TargetBeach.
        if (string.IsNullOrEmpty(GameManager.mLocation))
        {
            target = transform.FindChild("TargetBeach");
        }
        else
        {
            target = transform.FindChild("Target" + GameManager.mLocation);
        }

        mBullsEye = transform.FindChild("TargetBullseye");

        if (target != null)
        {
            if (!idle)
            {
                target.animation.Play("Hit");
                target.animation.wrapMode = WrapMode.Once;
            }
            else
            {
                target.animation.Play("Hold");
                target.animation.wrapMode = WrapMode.Loop;
            }
        }

        if (mBullsEye != null)
        {
            mBullsEye.gameObject.active = true;

            if (!idle)
            {
                // Integer Random.Range excludes the upper bound, so this picks Hit1, Hit2 or Hit3.
                mAnimName = "Hit" + Random.Range(1, 4);
                mBullsEye.animation.Play(mAnimName);
                mBullsEye.animation.wrapMode = WrapMode.Once;
            }
            else
            {
                mBullsEye.animation.Play("Idle");
                mBullsEye.animation.wrapMode = WrapMode.Loop;
            }
        }

        // Idle leaves no hit pending, so pIsAnimPlaying reads false.
        if (idle)
        {
            mBullsEye = null;
        }
    }
}
