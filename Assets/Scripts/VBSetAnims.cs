/*
 * Holds the animation clip names, as string constants. The set drill plays them on the player
 * avatar and the serving NPC, and the ball compares them with the drill's current animation to
 * judge the timing of a set.
 */
using UnityEngine;

public class VBSetAnims
{
    public const string ANIM_SetIdle			= "VBallSetIdle";
    public const string ANIM_SetLeft			= "VBallSetLeft";
    public const string ANIM_SetMiddle			= "VBallSetLeft";
    public const string ANIM_SetRight			= "VBallSetRight";
    public const string ANIM_SetTakeHit			= "VBallTakeHit";
    public const string JNPC_HoldNoBall         = "VBallIdleHoldNoBallR";
    public const string JNPC_Serve              = "VBallServeR";
    public const string JNPC_HoldBall           = "VBallIdleHoldBallR";
    public const string JNPC_TossUpJump         = "VBallTossUpJumpR";

}
