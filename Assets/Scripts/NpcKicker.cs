using UnityEngine;

/// <summary>
/// npc kicker game logic. Move to target and perform a kick animation.
/// </summary>
public class NpcKicker : AvAvatar
{
    private const float MIN_TARGET_DIST = 0.2f;

    public float _WalkSpeed = 1f;
    public float _RunSpeed = 2f;

    private DodgeBallGame mGameInstance = null;

    private bool mUpdateMove = false;
    private bool mIsInitialized = false;
    private bool mIsKickInitiated = false;
    private string mCurrentAnim = null;

    private Vector3 mTargetPosition = new Vector3();
    private Transform mTargetObject = null;

    public Vector3 pTargetPostion
    {
        get
        {
            return this.mTargetPosition;
        }
        set
        {
            this.mTargetPosition = value;
        }
    }

    /// <summary>
    /// Init the NPC kicker with the parent game instance
    /// </summary>
    /// <param name="parentScript"></param>
    public void Init(DodgeBallGame parentScript)
    {
        mGameInstance = parentScript;

        PlayAnimation("Idle", WrapMode.Loop);

        mIsInitialized = true;
        mTargetObject = null;
        mIsKickInitiated = false;
    }

    /// <summary>
    /// Updates the position of the NPC.
    /// </summary>
    public void Update()
    {
         if (!mIsInitialized) { return; }

        if (mUpdateMove)
        {
            float dist = Vector3.Distance(mTargetPosition, transform.position);
            if (dist > MIN_TARGET_DIST)
            {
                Vector3 dir = mTargetPosition - transform.position;
                dir.Normalize();

                bool isWalk = dist < 0.5;

                float speedDist = Time.deltaTime * (isWalk ? _WalkSpeed : _RunSpeed);
                bool inReach = speedDist > dist - MIN_TARGET_DIST;

                if (inReach)
                {
                    speedDist = dist - MIN_TARGET_DIST;
                }

				if ( dir.magnitude == 0f)
					Debug.LogError("culprit : " + transform.name + " dist : " + dist + " target : " + mTargetObject.name);

                transform.forward = dir;
                transform.position = transform.position + dir * speedDist;

                if (inReach)
                {
                    if (mIsKickInitiated)
                    {
                        mIsKickInitiated = false;
                        mGameInstance.OnNpcReady(this);
                    }
                    else if (mTargetObject != null)
                    {
                        mGameInstance.OnTargetReached(this, mTargetObject); 
                    }
                    mUpdateMove = false;
                }
                else
                {
                    PlayAnimation(isWalk ? "Walk" : "Run", WrapMode.Loop);
                }
            }
        }
    }

    /// <summary>
    /// Initiates a kick with a kick position
    /// </summary>
    /// <param name="kickPosition">Transform of the kick position</param>
    public void InitiateKick(Transform kickPosition)
    {
        SetTarget(kickPosition, 0.0f);
        mIsKickInitiated = true;
    }

    /// <summary>
    /// Play the animation.
    /// </summary>
    /// <param name="anim">anim clip name.</param>
    /// <param name="mode">Wrap Mode.</param>
    public void PlayAnimation(string anim, WrapMode mode)
    {
        if (anim != mCurrentAnim)
        {
            PlayAnim(anim, mode);
            mCurrentAnim = anim;
        }
    }

    /// <summary>
    /// Sets the target for the NpcKicker to move towards.
    /// </summary>
    /// <param name="target">the target transform</param>
    /// <param name="minDist">the minimum distance to the target</param>
    public void SetTarget(Transform target, float minDist)
    {
        mTargetObject = target;
        if (mTargetObject != null)
        {
            Vector3 dir = mTargetObject.position - transform.position;
            mTargetPosition = mTargetObject.position - dir.normalized * minDist;
            mUpdateMove = true;
        }
        else
        {
            mTargetPosition = transform.position;
            mUpdateMove = false;
        }
    }
    /// <summary>
    /// Get the target of the npc kicker.
    /// </summary>
    /// <returns>the target transform</returns>
    public Transform GetTarget()
    {
        return mTargetObject;
    }
}
