/*
 * Drives a two-wheeled bike on Unity WheelColliders. Init creates a collider for each wheel joint,
 * tunes its suspension and friction, and sets the centre of mass. FixedUpdate picks a gear from
 * the externally set pAcceleration and the smoothed motor RPM, then looks up a torque efficiency
 * and feeds motor, brake and steering values to the colliders. LateUpdate then turns the visual
 * wheel joints. Init must be called first; until then both updates return at once.
 */
using UnityEngine;

public class PhysBike : MonoBehaviour
{
	/// <summary>
	/// Pairs a visual wheel joint with its generated collider. mRotation holds the wheel's
	/// accumulated spin in degrees, and mMotor marks a torque-driven wheel.
	/// </summary>
	private class WheelData
	{
		public Transform		mTransform;
		public GameObject	mGo;
		public WheelCollider	mCol;
		
		public float		mRotation;
		public float		mMaxSteer;
		public bool		mMotor;
	}

	
	public float _Springs = 1000;
	public float _Dampers = 2;
    public float _SuspensionDistance;
	public float _WheelRadius = 0.05f;
	public float _WheelWeight = 3;
	public float _FwdStiffness = 0.1f;
		
	public float _SwyStiffness = 10;

	public float _ShiftDownRPM = 1500;
	public float _ShiftUpRPM = 2500;
	public float _IdleRPM = 500;
	
	/// <summary>
	/// Index 0 is the negative (reverse) ratio, and the current gear starts at 1. The ratio scales
	/// both torque and the measured wheel RPM.
	/// </summary>
	public float [] _Gears = { -10, 3, 6 };
	public float _Torque = 100;
	public float _BrakeTorque = 2000;

	WheelData []	mWheels;
	int 		mCurrentGear = 1;
	float 		mShiftDelay;
    /// <summary>
    /// This efficiency table has 22 entries, indexed by motor RPM in steps of mEfficiencyTableStep.
    /// </summary>
    float[] mEfficiencyTable =  { 0.6f, 0.65f, 0.7f, 0.75f, 0.8f, 0.85f, 0.9f, 1, 1, 0.95f, 0.8f, 0.7f, 0.6f, 0.5f, 0.45f, 0.4f, 0.36f, 0.33f, 0.3f, 0.2f, 0.1f, 0.05f };
    float mEfficiencyTableStep = 25; // rpm per step
    float mMaxRPM = 5000;

	public float pAcceleration
	{
		get {return mAcceleration;}
		set {mAcceleration = value;}
	}	
	
	Transform 	mFrontWheel;
	Transform 	mRearWheel;
	bool 		mIsInitialized = false;
	float 		mAcceleration;
	float 		mWantedRPM;
	float 		mMotorRPM;
	
	public void Init ()
	{
		mFrontWheel = transform.Find("MainRoot/Bike_J/Handle_J/F_Wheel_J");
		mRearWheel = transform.Find("MainRoot/Bike_J/B_Wheel_J");
		
		// Only the front wheel steers (up to 17 degrees) and receives motor torque.
		mWheels = new WheelData[2] { SetWheelParams(mFrontWheel.transform, 17, true), 	// front
									 SetWheelParams(mRearWheel.transform, 0, false)		// rear
									};
	
		foreach(WheelData wheel in mWheels)
		{		
		    WheelCollider col = wheel.mCol;
			
			//set suspension params
            col.suspensionDistance = _SuspensionDistance;
			// JointSpring and WheelFrictionCurve are structs, so each is copied, edited and
			// assigned back.
			JointSpring spring = col.suspensionSpring;
			spring.spring = _Springs;
			spring.damper = _Dampers;
			col.suspensionSpring = spring;
			
			//set wheel params
			col.radius = _WheelRadius;
			col.mass = _WheelWeight;
			WheelFrictionCurve forward = col.forwardFriction;
			forward.asymptoteValue = 5000;
			forward.extremumSlip = 2f;
			forward.asymptoteSlip = 20f;
			forward.stiffness = _FwdStiffness;
			col.forwardFriction = forward;
			WheelFrictionCurve sideways = col.sidewaysFriction;
			sideways.extremumSlip	 = 0.0f;
			sideways.extremumValue   = 100000;
			sideways.asymptoteValue  = 100000;
			sideways.asymptoteSlip   = 0f;
			sideways.stiffness = _SwyStiffness;
			col.sidewaysFriction = sideways;
			
			
			//set center of  mass
			rigidbody.centerOfMass += wheel.mTransform.localPosition;

			//setup collision between player and wheels
			Physics.IgnoreCollision(collider, col);
		}
		
		// The starting centre of mass stays in the sum, so with start c the result is (c + front +
		// rear) / 2.
		rigidbody.centerOfMass /= mWheels.Length;
		// This gives 5000 / 21, about 238 RPM per table entry.
		mEfficiencyTableStep = mMaxRPM / (mEfficiencyTable.Length - 1);
		
		mIsInitialized = true;
	}

	WheelData SetWheelParams(Transform wheel, float maxSteer, bool motor)
	{
		if(wheel == null)
			throw new System.Exception("wheel not connected to script!");
		
		WheelData data = new WheelData();
		
		//make wheel collider
		GameObject go= new GameObject("WheelCollider");
		// Parenting before positioning makes the collider follow the bike.
		go.transform.parent = transform;	//used localpos so need to set this for positioning
		go.transform.position = wheel.position;
		WheelCollider col = (WheelCollider)go.AddComponent(typeof(WheelCollider));
		col.motorTorque = 0;
		
		//store
		data.mTransform = wheel;
		data.mGo = go;
		data.mCol = col;
		data.mMaxSteer = maxSteer;
		data.mMotor = motor;
    		
		return data;
	}

	/*
	 * All physics behaviour is called from this fixedupdate as all updates relies on the same global
	 * vars, speed, steer, avgmotorrpm
	 */
	void FixedUpdate ()
	{		
		if(!mIsInitialized)
			return;
		
		float fixedDelta = Time.fixedDeltaTime;
		float steer = Input.GetAxis("Horizontal");
		bool brake = Input.GetButton("Jump");

		// A local copy is used so the reverse sign flip never changes the stored mAcceleration.
		float acceleration = mAcceleration;

		// shift up or down?
		if(mCurrentGear == 1 && (acceleration < 0))
			ShiftDown();
		else if(mCurrentGear == 0 && (acceleration > 0))
			ShiftUp();
		else if(mMotorRPM > _ShiftUpRPM && acceleration > 0)
			ShiftUp();
		else if(mMotorRPM < _ShiftDownRPM && mCurrentGear > 1)
			ShiftDown();

		// reversing?
		if(mCurrentGear == 0)
			acceleration = -acceleration;

		// car stopping and then reversing
		if(acceleration < 0)
		{
			// Negative drive after the flip becomes braking with a zero RPM target.
			brake = true;
			acceleration = 0;
			mWantedRPM = 0;
		}		
			

		// calculate RPM
		// RPM = number of rows added* the change each update + number of rows previously there * a dampening factor 
		mWantedRPM = mMaxRPM * acceleration * 0.1f + mWantedRPM * 0.9f;

		// update wheels
		float sum = 0;
		// mWantedRPM moves 10% of the way toward mMaxRPM times acceleration on each step; at
		// acceleration 1 from 0, it goes 500, then 950.
		bool grounded = false;
		float factor = 1;
		// Spin is rpm * 360 / 60 degrees per second, wrapped into the range 0 to 360.
		foreach(WheelData wheel in mWheels)
		{
			//get loc
			WheelCollider col = wheel.mCol;
			// Only motor wheels feed the RPM sum.
			if(wheel.mMotor)
				sum += col.rpm;

			//accumulate rotation angle of each wheels
			wheel.mRotation = Mathf.Repeat(wheel.mRotation + fixedDelta * col.rpm * 360 / 60, 360);

			//calculate loc of visual wheel depending wether the wheel is grounded or not
			Vector3 newLoc = wheel.mTransform.localPosition;
			WheelHit hit;
			if(col.GetGroundHit(out hit))
			{
				// Lowers the visual wheel so it rests on the contact point, using the distance
				// from joint to hit along the bike's up axis, minus the radius.
				newLoc.y -= Vector3.Dot(wheel.mTransform.position - hit.point, transform.up) - col.radius;
				grounded = grounded || wheel.mMotor;
                // A grounded wheel on any object whose name contains "Ramp" adds a forward impulse
                // of 0.3 on every physics step.
                if (IsRampObject(hit.collider.gameObject))
                {
                    factor = 0.3f;
                    rigidbody.AddForce(rigidbody.transform.forward * factor, ForceMode.Impulse);
                }
                // Since the loop visits the rear wheel last, the rear wheel's contact decides the
                // final centre of mass: the midpoint when grounded, the front joint when airborne.
                rigidbody.centerOfMass = (mFrontWheel.transform.localPosition + mRearWheel.transform.localPosition) / 2f;
			}
            else
            {
                rigidbody.centerOfMass = mFrontWheel.transform.localPosition;
            }

			//set visual wheel loc
			wheel.mTransform.localPosition = newLoc;
		}
		
		// calculate average motor RPM
		mMotorRPM = 0.95f * mMotorRPM + 0.05f * Mathf.Abs(sum * _Gears[mCurrentGear]);
		// Motor RPM moves 5% toward |sum * gear ratio| on each step; for example, a sum of 100 in
		// gear 1 targets 300 and rises from 0 to 15.
		if(mMotorRPM > mMaxRPM) mMotorRPM = mMaxRPM;

		//calculate wanted torque
		int EfficiencyTableStep = (int)(mMotorRPM / mEfficiencyTableStep);
		if(EfficiencyTableStep >= mEfficiencyTable.Length) {
            EfficiencyTableStep = mEfficiencyTable.Length - 1;
		}
		if(EfficiencyTableStep < 0) {
            EfficiencyTableStep = 0;
		}
		// The torque's sign follows the gear ratio, so reverse drives backwards.
		float torque = _Torque * _Gears[mCurrentGear] * mEfficiencyTable[EfficiencyTableStep];

		//apply the traction and direction of racecar
		foreach(WheelData wheel in mWheels)
		{
			WheelCollider col = wheel.mCol;
			
			if(wheel.mMotor)
			{
				// Torque is cut once the wheel spins faster than wanted; otherwise it eases 10%
				// toward the target.
				if(Mathf.Abs(col.rpm) > Mathf.Abs(mWantedRPM))
				{
					col.motorTorque = 0;
				}
				else
				{
					float curTorque = col.motorTorque;
					col.motorTorque = curTorque * 0.9f + torque * 0.1f;
				}
			}
			
			// Braking applies to both wheels. Steering is scaled by each wheel's mMaxSteer, so the
			// rear wheel stays straight.
			col.brakeTorque = brake? _BrakeTorque: 0;
			col.steerAngle = steer * wheel.mMaxSteer;
		}
		
		Vector3 eulerAngles = rigidbody.transform.eulerAngles;
		// Zeroing the roll keeps the bike upright.
		eulerAngles.z = 0;
		rigidbody.transform.eulerAngles = eulerAngles;
	}
	
	void LateUpdate()
	{
		if(!mIsInitialized)
			return;
		
		//visual wheel update is called from lateupdate
		foreach(WheelData wheel in mWheels)
		{
			WheelCollider col = wheel.mCol;
			// The visual joints get the spin and steer values that the physics step produced.
			wheel.mTransform.localRotation = Quaternion.Euler(wheel.mRotation, col.steerAngle, 0);
		}
	}

	void ShiftUp()
	{
		float t = Time.timeSinceLevelLoad;
		// ShiftUp and ShiftDown share mShiftDelay. After an upshift neither can run for 1 s, and
		// after a downshift for 0.1 s.
		if(t < mShiftDelay)
			return;

		if(mCurrentGear < _Gears.Length - 1)
		{
			mCurrentGear++;
			mShiftDelay = t + 1f;
		}
	}

	void ShiftDown()
	{
		float t = Time.timeSinceLevelLoad;
		if(t < mShiftDelay)
			return;
		
		if(mCurrentGear > 0)
		{
			mCurrentGear--;
			mShiftDelay = t + 0.1f;
		}

	}
	
	public void IgnoreCollision(Collider col)
	{
		//setup collision between player and wheels
		Physics.IgnoreCollision(col, collider);
		
		// also wheels
		foreach(WheelData wheel in mWheels)
		{
			Physics.IgnoreCollision(col, wheel.mCol);
		}
	}

    public bool IsRampObject(GameObject obj)
    {
        // A ramp is recognised by the name alone.
        return obj.name.Contains("Ramp");
    }
}
