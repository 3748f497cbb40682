using UnityEngine;

public class PinballScoring : GameScoring
{
    /* ActionEntry classes contain the following:
     * - what PowerupType the action will give to the player if player is using a powerup
     * - base score for each particular action
     * - what KindScore the player will get for this action
     */

    public GameScoring.ActionEntry _TargetHit;         // Target hit
    public GameScoring.ActionEntry _SpinnerHit;        // Spinner score activation
    public GameScoring.ActionEntry _OvalBumperHit;     // Oval bumper hit
    public GameScoring.ActionEntry _TriangleBumperHit; // Triangle bumper hit
    public GameScoring.ActionEntry _DoubleStickBumperHit; // Double bumper on sticks hit
}
