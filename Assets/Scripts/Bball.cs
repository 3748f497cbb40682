/*
 * Relays every collision and trigger entry to the game instance object as an OnObjectHit message,
 * sent with DontRequireReceiver so a missing handler is not an error. _CollInfo selects the
 * payload: a two-element array of this object and the other one, or just the other object.
 * pGameInstance must be assigned before any contact; only the collision path asserts this.
 * pProcessed is stored here but not read.
 */
using UnityEngine;

public class Bball : MonoBehaviour
{
    public bool _CollInfo = false;
    private GameObject mGameInstance = null;
    private bool mProcessed = false;

    public GameObject pGameInstance { set { mGameInstance = value; } }
    public bool pProcessed { get { return mProcessed; } set { mProcessed = value; } }

    void OnCollisionEnter( Collision inCollision )
    {
        UtDebug.Assert( mGameInstance != null, " GameInstance not set !" );

        if ( _CollInfo )
        {
            // Index 0 is always this object and index 1 the object it touched.
            GameObject[] v = new GameObject[2];
            v[0] = this.gameObject;
            v[1] = inCollision.gameObject;
            mGameInstance.SendMessage( "OnObjectHit", v, SendMessageOptions.DontRequireReceiver );
        }
        else
        {
            mGameInstance.SendMessage( "OnObjectHit", inCollision.gameObject, SendMessageOptions.DontRequireReceiver );
        }
    }
	
	void OnTriggerEnter( Collider inCollision )
	{
        if ( _CollInfo )
        {
            GameObject[] v = new GameObject[2];
            v[0] = this.gameObject;
            v[1] = inCollision.gameObject;
            mGameInstance.SendMessage( "OnObjectHit", v, SendMessageOptions.DontRequireReceiver );
        }
        else
        {
            mGameInstance.SendMessage( "OnObjectHit", inCollision.gameObject, SendMessageOptions.DontRequireReceiver );
        }
	}
}
