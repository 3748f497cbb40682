// A world object the avatar can be sent to by clicking it: while clickables are active, a click sends "OnClick" with this object to the avatar, which walks to _Offset (local) and activates it within _Range (0 = any distance).
using UnityEngine;

public class ObClickable : MonoBehaviour
{
	public Vector3 _Offset = Vector3.zero;
	public float _Range = 0.0f;

	private static bool mGlobalActive = true;

	public static bool pGlobalActive
	{
		get { return mGlobalActive; }
		set { mGlobalActive = value; }
	}

	private void OnMouseUp()
	{
		if (!mGlobalActive)
			return;
		AvAvatar avatar = FindObjectOfType(typeof(AvAvatar)) as AvAvatar;
		if (avatar != null)
			avatar.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
