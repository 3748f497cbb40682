/*
 * Each frame, places this object at the tracked object's position offset by _DisplaceY on Y and
 * _DisplaceZ on Z.
 */
using UnityEngine;

public class BlobToObject : MonoBehaviour
{
	public GameObject _ShadowObject;
	public float _DisplaceY;
	public float _DisplaceZ;
	
	public BlobToObject()
	{
	}

	void Update()
	{
		// Get the moving-transform of the 3D model.
		if ( _ShadowObject != null )
		{
			if (_ShadowObject.active)
			{
				Vector3 position = _ShadowObject.transform.position;
				position.y += _DisplaceY;
				position.z += _DisplaceZ;
				transform.position = position;
			}
			else
			{
				// While the tracked object is inactive, this object is parked 10000 units below
				// the origin.
				transform.position = Vector3.up * -10000f;
			}
		}
	}
}
