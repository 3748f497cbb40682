/*
 * Holds serve animation clip names and adds or strips a one-letter handedness suffix, so
 * VBallServe becomes VBallServeL or VBallServeR and back again.
 */
using UnityEngine;

public class VBServeAnims {
    public const string ANIM_HoldNoBallIdle = "VBallIdleHoldNoBall";
    public const string ANIM_GetBall        = "VBallGetBall";
    public const string ANIM_HoldBallIdle   = "VBallIdleHoldBall";
    public const string ANIM_TossUpJump     = "VBallTossUpJump";
    public const string ANIM_TossUpFall     = "VBallTossUpFall";
    public const string ANIM_TossUpLand     = "VBallTossUpLand";
    public const string ANIM_Serve          = "VBallServe";
    public const string ANIM_ServeFall      = "VBallServeFall";
    public const string ANIM_ServeLand      = "VBallServeLand";

    /// <summary>
    /// Appends L when left-handed and R otherwise; for example VBallGetBall with false gives
    /// VBallGetBallR.
    /// </summary>
    public string BuildAnimString(string iAnim, bool iIsLeftHanded) {
        if (iIsLeftHanded)
            iAnim += "L";
        else
            iAnim += "R";

        return iAnim;
    }

    /// <summary>
    /// Drops the final character to undo BuildAnimString; an empty string makes Substring throw.
    /// </summary>
    public string UnbuildAnimString(string iAnim) {
        iAnim = iAnim.Substring(0, iAnim.Length - 1);
        return iAnim;
    }
}
