/*
 * Classifies a swing from the motion direction held by the base analysis module into a named
 * gesture string, which AnalyzeData both stores in mRecognizedGesture and returns. WGMMBasicSwings
 * tests the horizontal axis first and falls back to up or down. WGMMDiagonalSwings does the same
 * against two 45-degree diagonals in the plane of right and up.
 */
using UnityEngine;


public class WGMMBasicSwings : WiiGesturManagerAnalysisModule
{
    /// <summary>
    /// Cosine threshold for left and right: 0.7 is about 45.6 degrees, so a swing must fall within
    /// that cone around the horizontal axis.
    /// </summary>
    public static float mCosAngleVal = 0.7f;
    public const string SWING_UP    = "SWING_UP";
    public const string SWING_DOWN  = "SWING_DOWN";
    public const string SWING_LEFT  = "SWING_LEFT";
    public const string SWING_RIGHT = "SWING_RIGHT";
    
    public override string AnalyzeData(WiiGestureManager inWiiGestureManager)
    {
        base.AnalyzeData(inWiiGestureManager);
       
        // The three dot products are written into the manager's shared mAxisDotMotionDir, so other
        // code reading it sees this analysis; base.AnalyzeData runs before mMotionDir is read.
        inWiiGestureManager.mAxisDotMotionDir.x = Vector3.Dot(mMotionDir, -Vector3.right);
        inWiiGestureManager.mAxisDotMotionDir.y = Vector3.Dot(mMotionDir, Vector3.up);
        inWiiGestureManager.mAxisDotMotionDir.z = Vector3.Dot(mMotionDir, Vector3.forward);

       // Example: a direction of (-1,0,0) gives x = 1 and SWING_RIGHT, while (0,1,0) gives x = 0,
       // y = 1 and SWING_UP. Anything not horizontal enough becomes up or down by the sign of y.
       if (inWiiGestureManager.mAxisDotMotionDir.x > mCosAngleVal)
       {                             
            mRecognizedGesture = SWING_RIGHT;
        }
        else if (inWiiGestureManager.mAxisDotMotionDir.x < -mCosAngleVal)
        {
            mRecognizedGesture = SWING_LEFT;
        }
        else if (inWiiGestureManager.mAxisDotMotionDir.y > 0)
        {
            mRecognizedGesture = SWING_UP;
        }
        else if (inWiiGestureManager.mAxisDotMotionDir.y <= 0)
        {
            mRecognizedGesture = SWING_DOWN;
        }

        return mRecognizedGesture;
    }
}

public class WGMMDiagonalSwings : WiiGesturManagerAnalysisModule
{
    
    public const string SWING_UP_LEFT    = "SWING_UP_LEFT";
    public const string SWING_UP_RIGHT   = "SWING_UP_RIGHT";
    public const string SWING_DOWN_LEFT  = "SWING_DOWN_LEFT";
    public const string SWING_DOWN_RIGHT = "SWING_DOWN_RIGHT";
    

    public override string AnalyzeData(WiiGestureManager inWiiGestureManager)
    {
        base.AnalyzeData(inWiiGestureManager);
       
        // Both axes are normalised, so each dot product is the cosine of the angle to that
        // diagonal whenever mMotionDir has unit length.
        Vector3 lAxisDir1 = (-Vector3.right + Vector3.up);
        lAxisDir1.Normalize();
        
        Vector3 lAxisDir2 = (Vector3.right + Vector3.up);
        lAxisDir2.Normalize();
        
        Vector3 lAxisDotMotionDir;
        
        lAxisDotMotionDir.x = Vector3.Dot(mMotionDir, lAxisDir1);
        lAxisDotMotionDir.y = Vector3.Dot(mMotionDir, lAxisDir2);

        const float COS_30DEG = 0.866f;
       // Example: straight up (0,1,0) gives x ≈ 0.707, which is below 0.866, and y ≈ 0.707 > 0, so
       // it is labelled SWING_UP_LEFT; (-0.707,0.707,0) gives x = 1 and SWING_UP_RIGHT.
       if (lAxisDotMotionDir.x > COS_30DEG)
       {                             
            mRecognizedGesture = SWING_UP_RIGHT;
        }
        else if (lAxisDotMotionDir.x < -COS_30DEG)
        {
            mRecognizedGesture = SWING_DOWN_LEFT;
        }
        else if (lAxisDotMotionDir.y > 0)
        {
            mRecognizedGesture = SWING_UP_LEFT;
        }
        else if (lAxisDotMotionDir.y <= 0)
        {
            mRecognizedGesture = SWING_DOWN_RIGHT;
        }

        return mRecognizedGesture;
    }
}
