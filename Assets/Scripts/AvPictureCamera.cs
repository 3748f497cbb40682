/*
 * A camera that photographs the avatar: OnTakePicture places it _CamZOffset in front of the
 * avatar and _CamYOffset up, looking at it, and renders one frame into pPictTexture.
 */
using UnityEngine;

public class AvPictureCamera : MonoBehaviour
{
	public int _Width = 128;
	public int _Height = 128;
	public float _CamZOffset = 1.0f;
	public float _CamYOffset = 1.3f;

	private RenderTexture mPictTexture = null;

	public Texture pPictTexture
	{
		get { return mPictTexture; }
	}

	public void OnTakePicture(GameObject inAvatar)
	{
		if (mPictTexture == null)
		{
			mPictTexture = new RenderTexture(_Width, _Height, 16);
		}
		transform.position = inAvatar.transform.position + inAvatar.transform.forward * _CamZOffset;
		transform.LookAt(inAvatar.transform);
		transform.position += Vector3.up * _CamYOffset;
		camera.targetTexture = mPictTexture;
		camera.Render();
		camera.targetTexture = null;
	}
}
