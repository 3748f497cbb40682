// Spins its object by _RotateSpeed degrees a second about its own axes.
using UnityEngine;

public class ObRotate : MonoBehaviour
{
	public Vector3 _RotateSpeed = new Vector3(0.0f, 0.0f, 90.0f);

	private void Update()
	{
		transform.Rotate(_RotateSpeed * Time.deltaTime);
	}
}
