/*
 * Draws a small white wire sphere at this object's position as an editor gizmo, marking the
 * location in the scene view.
 */
using UnityEngine;

public class LocationMarker : MonoBehaviour {

	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
    }
}
