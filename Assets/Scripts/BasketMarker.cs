/*
 * Passes every collider that enters this trigger to the assigned shooting game as a scored basket.
 */
using UnityEngine;

public class BasketMarker : MonoBehaviour
{
	private BballShootingGame mShootingInstance;
	
	public BballShootingGame pReceiverObj { 
        set { mShootingInstance = value; }
    }
	
	public void OnTriggerEnter(Collider inCollider)
	{
		mShootingInstance.UpdateScore(true);
	}
}
