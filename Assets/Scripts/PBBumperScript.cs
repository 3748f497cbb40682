/*
 * Bounces the object named Pinball off this bumper. A bumper velocity aimed from the ball toward
 * this centre, along with both centres and masses, goes to GameUtilities.CollisionVelocities, and
 * its second result becomes the ball's velocity. A score message and a TakeHit animation follow.
 */
using UnityEngine;

public class PBBumperScript : MonoBehaviour
{
    public bool _ShouldUseCylindricalBumper = false;
    public bool _UseTwoWayBumper = false;

    public int _BumperVelocityMagnitude = 20;
    public int _PinballMass = 1;
    public int _BumperMass = 5;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name.Equals("Pinball"))
        {
            GameObject pinball = collision.gameObject;

            Vector3 vel1final, vel2final, bumperVelocity = Vector3.zero, bumperCenter;

            Vector3 pinballVelocity = pinball.rigidbody.velocity;
            Vector3 pinballCenter = pinball.transform.position;

            // The speed is fixed and the direction runs from the ball to the bumper; e.g. a ball
            // at (0,0,1) and a bumper at the origin give (0,0,-20) at the default magnitude.
            bumperVelocity = -Vector3.Normalize(pinballCenter - this.transform.position) * _BumperVelocityMagnitude;
            bumperCenter = this.transform.position;

            GameUtilities.CollisionVelocities(bumperCenter,
                pinballCenter,
                bumperVelocity,
                pinballVelocity,
                this._BumperMass,
                this._PinballMass,
                out vel1final,
                out vel2final);

            pinball.transform.root.SendMessage("UpdateScore", this.gameObject);
            pinball.rigidbody.velocity = vel2final;

            // These two bumpers play TakeHit on their parent, and the rest play it on themselves;
            // a missing animation is skipped.
            if (this.gameObject.name == "BumperRight" || this.gameObject.name == "BumperLeftTrigger")
            {
                if (this.transform.parent != null && this.transform.parent.animation != null)
                {
                    this.transform.parent.animation.Play("TakeHit");
                }
            }
            else
            {
                if (this.animation != null)
                {
                    this.animation.Play("TakeHit");
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the bumper lies toward the ball's local right; e.g. with the ball's right
    /// along +x and the bumper 3 units along x, the dot is 3, and a zero dot returns false.
    /// </summary>
    public bool IsPinBallFacingFront(GameObject pinBallObj)
    {
        Vector3 pinBallVect = this.gameObject.transform.position - pinBallObj.transform.position;

        if (Vector3.Dot(pinBallVect, pinBallObj.transform.right) > 0)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
}
