using UnityEngine;

public class PinballSpinnerScore : MonoBehaviour 
{
	//
	// Member Data
	//

    bool mInScoreRange;

	//
	// Member Functions
	//

    void Start()
    {
        // NOTE: We will sleep the body when the game starts to stop spinning
        if (transform.rigidbody != null)
        {
            transform.rigidbody.Sleep();
        }
    }

    void LateUpdate()
    {
        float lCosAngle;
        
        Vector3 iNormal = new Vector3( 0, 1, 0);
        Vector3 iUp = transform.forward;
        lCosAngle = Vector3.Dot(iNormal, iUp);

        if (lCosAngle > 0.9)
        {
            if (!mInScoreRange)
            {
                SendMessageUpwards("UpdateScore", gameObject);
            }

            mInScoreRange = true;
        }
        else if( lCosAngle < 0.0)
        {
            mInScoreRange = false;
        }
    }
}
