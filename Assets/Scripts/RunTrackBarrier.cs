/*
 * An obstacle that, between StartRayCast and StopRayCast, casts rays across itself every frame and
 * reports a collision through OnObstacleCollided when one of them hits. It can also hold a linked
 * partner barrier.
 */
using UnityEngine;

public class RunTrackBarrier : Obstacle
{
    Vector3 mSize;
    RunTrackBarrier mPair;
    Vector3 mRayStartPosition1;
    Vector3 mRayStartPosition2;
    Vector3 mRayStartPosition3;
    bool mRaycast;

    public RunTrackBarrier pPair
    {
        get
        {
            return mPair;
        }
        set
        {
            mPair = value;
        }
    }

    public void StartRayCast()
    {
        mRaycast = true;
        // The start points are fixed here, on the barrier's left edge at half depth forward, full
        // depth forward and half depth back; moving the barrier afterwards does not move them.
        mRayStartPosition1 = transform.position - mSize.x / 2f * transform.right + mSize.z / 2f * transform.forward;
        mRayStartPosition2 = transform.position - mSize.x / 2f * transform.right + mSize.z * transform.forward;
        mRayStartPosition3 = transform.position - mSize.x / 2f * transform.right - mSize.z / 2f * transform.forward;
    }

    public void StopRayCast()
    {
        mRaycast = false;
    }


    void Start()
    {
        mRaycast = false;
    }

    void UpdateRayCast()
    {
        if (!mRaycast) return;

        RaycastHit iHit;

        // Each ray starts 1.5 heights above its stored point and runs rightward for the barrier's
        // width. Only the first hit is reported in a frame, and the hit data is not used.
        if (Physics.Raycast(mRayStartPosition1 + transform.up*mSize.y*1.5f, transform.right, out iHit, mSize.x))
        {
            OnObstacleCollided(null);

        }
        else if (Physics.Raycast(mRayStartPosition2 + transform.up * mSize.y * 1.5f, transform.right, out iHit, mSize.x))
        {
            OnObstacleCollided(null);
        }
        else if (Physics.Raycast(mRayStartPosition3 + transform.up * mSize.y * 1.5f, transform.right, out iHit, mSize.x))
        {
            OnObstacleCollided(null);
        }
    }
    void Update()
    {
        UpdateRayCast();
    }

    /// <summary>
    /// Returns null when the object has no RunTrackBarrier or no pair set.
    /// </summary>
    public static GameObject GetPair(GameObject iObstacle)
    {
        RunTrackBarrier iScript = iObstacle.GetComponent(typeof(RunTrackBarrier)) as RunTrackBarrier;
        if (iScript == null)
        {
            return null;
        }

        if (iScript.pPair == null)
        {
            return null;
        }

        return iScript.pPair.gameObject;
    }
}
