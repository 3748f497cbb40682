/*
 * Passes trigger hits on to the object in _GameInstance by SendMessage, choosing the message by
 * the name of the collider's parent. A parent named with "Ring" sends OnRingCollected with that
 * parent object, and one named with "Blocker" sends OnBlockerCollision with the collider's own
 * object.
 */
using UnityEngine;

/// <summary>
/// Detect collision with ring / blocker
/// </summary>
public class AvatarCollision : MonoBehaviour
{
    public GameObject _GameInstance;

    /// <summary>
    /// Trigger event callback
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // A collider with no parent is ignored, because the name test needs a parent.
        if (other != null && other.transform.parent != null)
        {
            string name = other.transform.parent.name;
            if ( _GameInstance != null )
            {
                if ( name.Contains("Ring") )
                {
                    _GameInstance.SendMessage("OnRingCollected", other.gameObject.transform.parent.gameObject );
                }
                else if ( name.Contains("Blocker") )
                {
                    _GameInstance.SendMessage("OnBlockerCollision", other.gameObject );
                }
            }
        }
    }
}
