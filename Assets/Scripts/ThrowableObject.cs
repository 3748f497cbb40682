using UnityEngine;

/// <summary>
/// This game object has a semi static initial position, and can collide with player or other objects
/// </summary>
public class ThrowableObject : MonoBehaviour
{
    private byte mDir = 0;
    private GameObject mGameInstance = null;
    private float mResetTimer = 0;
    bool mDetectCollision = true;

    public GameObject pGameInstance
    {
        get { return mGameInstance; }
        set { mGameInstance = value; }
    }

    public float pResetTimer
    {
        get { return mResetTimer; }
        set { mResetTimer = value; }
    }

    public byte pDir
    {
        get { return mDir; }
        set { mDir = value; }
    }

    public bool pDetectCollision
    {
        get { return mDetectCollision; }
        set { mDetectCollision = value; }
    }
	
    /// <summary>
    /// Timer Implementation
    /// </summary>
    public void FixedUpdate()
    {
        if (mResetTimer > 0)
        {
            mResetTimer -= Time.fixedDeltaTime;
            if (mResetTimer < 0)
            {
                mGameInstance.SendMessage("OnThrowableReset", (object)this, SendMessageOptions.DontRequireReceiver);
                mResetTimer = 0;
            }
        }
    }

    /// <summary>
    ///  When collision happens, if enabled, notifies the receiver of this.
    /// </summary>
    /// <param name="inCollision">PhysX object: allows collision to be scrutinized</param>
    void OnCollisionEnter(Collision inCollision)
    {
        if ( mDetectCollision == false)
        {
            return;
        }

        UtDebug.Assert(mGameInstance != null, " GameInstance not set !");

        mGameInstance.SendMessage("OnThrowableHit", new UnityEngine.Object[] { this, inCollision.gameObject }, SendMessageOptions.DontRequireReceiver);
    }
}
