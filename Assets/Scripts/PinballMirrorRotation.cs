/*
 * Each LateUpdate, copies _MirrorObject's rotation with the X and Z angles negated.
 */
using UnityEngine;


public class PinballMirrorRotation : MonoBehaviour 
{
	public Transform _MirrorObject;

	void LateUpdate () 
	{
		if ( _MirrorObject != null )
		{
			transform.eulerAngles = Vector3.Scale (_MirrorObject.eulerAngles, new Vector3 (-1, 1, -1) );
		}
	}
}
