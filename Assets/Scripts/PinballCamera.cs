using UnityEngine;

public partial class PinballCamera : MonoBehaviour
{

    private const float BASE_CAM_SPEED = 4.0f;
    private const float CAM_PINBALL_SPEED_PERCENTAGE = 0.9f;    // Percentage of pinball's speed

    GameObject mPinball;
    Vector3 mCameraOffset;
    Vector3 mBottomBoundary, mTopBoundary;
    Vector3 mStartPosition;     // where the scene placed the camera, from its parent
    bool mStartKnown;

    public GameObject pSetPinball { set { mPinball = value; } }

    void Start()
    {
        ResetCamera();
    }

    // Puts the camera back where the scene placed it, over the pinball at the bottom of the table.
    // That place gives the offset kept from the pinball, the bottom limit and, mirrored, the top one.
    public void ResetCamera()
    {
        if (!mStartKnown)
        {
            mStartPosition = this.transform.position - this.transform.parent.position;
            mStartKnown = true;
        }
        this.transform.position = this.transform.parent.position + mStartPosition;
        mBottomBoundary = mStartPosition;
        mTopBoundary = new Vector3(mStartPosition.x, mStartPosition.y, -mStartPosition.z);
        if (mPinball != null)
        {
            Vector3 pinballPos = mPinball.transform.position;
            pinballPos.x = 0;
            mCameraOffset = this.transform.position - pinballPos;
            this.transform.LookAt(this.transform.position - mCameraOffset);
        }
    }


    void Update()
    {
        if (mPinball != null)
        {
            Vector3 pos = this.transform.position;

            Vector3 pinballVelocity = mPinball.rigidbody.velocity;
            pinballVelocity.x = 0.0f;
            float pinballSpeed = pinballVelocity.magnitude;

            float cameraSpeed = BASE_CAM_SPEED + CAM_PINBALL_SPEED_PERCENTAGE * pinballSpeed;

            Vector3 pinballPos = mPinball.transform.position;
            pinballPos.x = 0;
            Vector3 finalPos = pinballPos + mCameraOffset;
            float frameSpeed = cameraSpeed * Time.deltaTime;
            Vector3 d = finalPos - transform.position;
            if (frameSpeed * frameSpeed < d.sqrMagnitude)
            {
                pos += d.normalized * frameSpeed;
            }
            else
            {
                pos = finalPos;
            }

            // Top and Bottom boundaries; can't view outside the table
            if (pos.z > this.transform.parent.position.z + mBottomBoundary.z)
            {
                pos = this.transform.parent.position + mBottomBoundary;
            }
            else if (pos.z < this.transform.parent.position.z + mTopBoundary.z)
            {
                pos = this.transform.parent.position + mTopBoundary;
            }

            this.transform.position = pos;
            this.transform.LookAt(this.transform.position - mCameraOffset);
        }
    }
}
