using UnityEngine;

/// <summary>
/// Extends the functionality of CaAvatarCam to give it a little more stability when rotating back and forth.
/// Anchor point migth need re-calibration when focusing on the upper body. Will tilt too much on spine or
/// hip anchor points.
/// </summary>
public class BicycleRaceCam : CaAvatarCam {
	
	public float _RotationSpeed = 10F;
	
	public void Update() 
	{
		//If there's an avatar
		if(_Avatar!= null || mAvatarObject != null)
		{
			// Update Avatar Transform
			Transform avatarTransform = _Avatar.transform;
			float speed;
			
			//Stationary target
			Vector3 target = avatarTransform.position + avatarTransform.TransformDirection(_Offset);
			
			//Update position
			Vector3 currentDirection = target - this.transform.position;
			float magnitude = currentDirection.magnitude;
			if( magnitude > _Buffer )
			{
				float z = Mathf.Lerp( this.transform.position.y, target.y, UnityEngine.Time.deltaTime*mSpeed);
				target.y = z;
				this.transform.position = target;   
			}
			
			// Get focus.
			Vector3 focus = avatarTransform.position +	new Vector3(0, _FocusHeight, 0);
			
			// Set the speed.
			speed = _RotationSpeed;
			
			//Buffer the mFocus mTarget movement
		    if(Mathf.Abs(focus.y - avatarTransform.position.y) > _FocusHeight*2)
		    {
		        if(focus.y > avatarTransform.position.y)
		        {
		            focus.y = avatarTransform.position.y + _FocusHeight*2;
		        }
		        else
		        {
		            focus.y = avatarTransform.position.y - _FocusHeight*2;
		        }
		    }
		    focus.y = Mathf.Lerp( mTarget.y, focus.y, Time.deltaTime * speed);
			
	        mTarget = focus;      

			// Update rotation.
		    transform.LookAt(mTarget);
		}
	}
	
	public override void LateUpdate(){return;}
}
