/*
 * String constants that name the animation clips for a runner: an idle pose, four run speeds,
 * jump, fall and land clips each with a fail variant, and a hit and a stumble clip.
 */
using UnityEngine;

class Anims
{
    public const string ANIM_IDLE = "SprintIdle";
    
    //run
    public const string ANIM_RACE_SLOWEST = "Walk";				//0.5m/s(nonactive)
    public const string ANIM_RACE_SLOW = "SprintJog";				// 1m/s
    public const string ANIM_RACE_NORMAL = "SprintRun";			//1.5m/s (active)
    public const string ANIM_RACE_FAST = "SprintSprint";			//2m/s

    public const string ANIM_JUMP = "SprintJump";
    public const string ANIM_JUMP_FAIL = "SprintJumpFail";
    public const string ANIM_FALL = "SprintFall";
    public const string ANIM_FALL_FAIL = "SprintFallFail";
    public const string ANIM_LAND = "SprintLand";
    public const string ANIM_LAND_FAIL = "SprintLandFail";
    public const string ANIM_HIT = "TakeHit";
    /// <summary>
    /// Stumble uses the clip named Idle, which is a different clip from ANIM_IDLE.
    /// </summary>
    public const string ANIM_STUMBLE = "Idle";
        
    public const string ANIM_COUNT = "NONE";
}
