/*
 * Moves the attached camera after the avatar. Init caches the avatar's AvAvatar component and
 * calls ResetCamera to snap into place. After that, each LateUpdate eases the camera toward a
 * point set by _Offset and turns it toward a look point above the avatar. mTarget carries that
 * look point between frames so its height can be eased. While the avatar is in certain states,
 * _SecondaryFocusHeight and _SecondarySpeed replace the normal height and speed.
 */
using UnityEngine;

///<summary>
/// Avatar Camera that follows the player automatically based on avatar state. For more Camera mechanics, override this class.
///</summary>
public partial class CaAvatarCam : MonoBehaviour
{
	public GameObject _Avatar;
	public Vector3 _Offset;
	public float _Buffer;
	public float _FocusHeight;
	public float _Speed;
	public float _SecondaryFocusHeight;
	public float _SecondarySpeed = 1.0f;
	public bool _IgnoreCollision;
	protected float 	mSpeed;
	protected Vector3 	mTarget;
	protected AvAvatar 	mAvatarObject;
	
	// Use this for initialization
	protected void Start ()
	{

	}
	
	/// <summary>
	/// Initialize the camera.
	/// </summary>
	public void Init()
	{
		// Set initial camera properties.
		if (_Avatar != null)
		{
			mSpeed = _Speed;
			// The component is looked up by its type name; if the avatar lacks it, mAvatarObject
			// stays null and LateUpdate never moves the camera.
			mAvatarObject = _Avatar.GetComponent("AvAvatar") as AvAvatar;
			ResetCamera();		
		}
	}

	/// <summary>
	/// Controls the transform lookat and position of the camera.
	/// </summary>
	public virtual void LateUpdate()
	{
		if ((_Avatar != null) || (mAvatarObject != null))
		{			
			if (mAvatarObject == null)
				return;
			
			Transform avTrans = _Avatar.transform;
			CharacterController avController = (CharacterController)_Avatar.GetComponent(typeof(CharacterController));
			
			// The look point is half the CharacterController height when one exists, otherwise
			// _FocusHeight; for example, a controller 2 units tall gives a point 1 unit above the
			// avatar's pivot.
			Vector3 targetLook = avTrans.position + new Vector3(0, _FocusHeight, 0);
			if (avController != null)
				targetLook = avTrans.position + new Vector3(0, avController.height / 2, 0);
			// TransformDirection rotates _Offset with the avatar, so an offset of (0, 2, -5) stays
			// 2 above and 5 behind whichever way the avatar faces.
			Vector3 targetPosition = avTrans.position + avTrans.TransformDirection(_Offset);
			CollisionCheck(targetLook, ref targetPosition);
			
			// Move the camera smoothly around the avatar.
			Vector3 disParam = targetPosition - transform.position;
			// A target within _Buffer of the current position leaves the camera still, so small
			// avatar movements don't shift it.
			if (disParam.magnitude > _Buffer)
			{
				// Slerp clamps deltaTime * mSpeed to 0..1; at 0.02 s and speed 5 the camera covers
				// a tenth of the gap each frame, on an arc around the world origin.
				Vector3 currentPos = Vector3.Slerp(transform.position, targetPosition, Time.deltaTime * mSpeed);
				CollisionCheck(targetLook, ref currentPos);
				transform.position = currentPos;
			}

			// Set secondary focus height and speed while the avatar is in an action state.
			float currentSpeed;
			Vector3 adjustedFocusHeight;
			if (mAvatarObject.pState == AvAvatarState.SKI 		||
				mAvatarObject.pState == AvAvatarState.ACTION	||
				mAvatarObject.pState == AvAvatarState.BOARDING	||
				mAvatarObject.pState == AvAvatarState.CLIMBING	||
				mAvatarObject.pState == AvAvatarState.OBSTACLE_SKILL)
			{
				adjustedFocusHeight = avTrans.position + new Vector3(0, _SecondaryFocusHeight, 0);
				currentSpeed = _SecondarySpeed;
				
				if (Mathf.Abs(adjustedFocusHeight.y - avTrans.position.y) > (_SecondaryFocusHeight * 2.0f))
				{
					if (adjustedFocusHeight.y > avTrans.position.y)
					{
						adjustedFocusHeight.y = avTrans.position.y + (_SecondaryFocusHeight * 2.0f);
					}
					else 
					{
						adjustedFocusHeight.y = avTrans.position.y - (_SecondaryFocusHeight * 2.0f);
						
					}					
				}
			}
			else
			{
				adjustedFocusHeight = avTrans.position + new Vector3(0, _FocusHeight, 0);
				currentSpeed = mSpeed;
				
				if (Mathf.Abs(adjustedFocusHeight.y - avTrans.position.y) > (_FocusHeight * 2.0f))
				{
					if (adjustedFocusHeight.y > avTrans.position.y)
					{
						adjustedFocusHeight.y = avTrans.position.y + (_FocusHeight * 2.0f);
					}
					else 
					{
						adjustedFocusHeight.y = avTrans.position.y - (_FocusHeight * 2.0f);
					}
				}
			}
			
			// Smooth out transition into gravity wells during obstacle events
			adjustedFocusHeight.y = Mathf.Lerp(mTarget.y, adjustedFocusHeight.y, Time.deltaTime * currentSpeed);
			
			
			
			// Rotate the camera to look at the focus height.
			mTarget = adjustedFocusHeight;
			// Only the height was eased from mTarget, by the fraction deltaTime * currentSpeed; a
			// previous height of 1, a goal of 3 and a fraction of 0.1 give 1.2, while X and Z
			// follow the avatar at once.
			transform.LookAt(mTarget);
		}
	}
	
	
	/// <summary>
	/// Sets speed of the camera.
	/// </summary>
	/// <param name="speed">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void SetSpeed( int speed)
	{
		mSpeed = speed;
	}
	
	
	/// <summary>
	/// Resets the speed of the camera to its original.
	/// </summary>
	public void ResetSpeed()
	{
		mSpeed = _Speed;
	}
	
	
	/// <summary>
	/// Moves the camera position in front of anything between the look point and it, unless _IgnoreCollision is set.
	/// </summary>
	protected void CollisionCheck(Vector3 inLook, ref Vector3 ioPosition)
	{
		Vector3 lDir = ioPosition - inLook;
		RaycastHit lHit;
		if (!_IgnoreCollision && Physics.Raycast(inLook, lDir.normalized, out lHit, lDir.magnitude))
			ioPosition = lHit.point;
	}
	
	
	/// <summary>
	/// Resets camera to avatar's current position.
	/// </summary>
	public void ResetCamera()
	{
		if (_Avatar != null)
		{
			Transform avTrans = _Avatar.transform;
			CharacterController avController = (CharacterController)_Avatar.GetComponent(typeof(CharacterController));
			
			Vector3 targetLook = avTrans.position + new Vector3(0, _FocusHeight, 0);
			if (avController != null)
				targetLook = avTrans.position + new Vector3(0, avController.height / 2, 0);
			Vector3 targetPosition = avTrans.position + avTrans.TransformDirection(_Offset);
			CollisionCheck(targetLook, ref targetPosition);
			transform.position = targetPosition;

			// mTarget uses _FocusHeight even when a CharacterController exists, and it seeds the
			// eased height that LateUpdate starts from.
			mTarget = avTrans.position + new Vector3(0, _FocusHeight, 0);
			transform.LookAt(mTarget);
		}
	}
}
