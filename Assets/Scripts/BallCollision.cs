/*
 * Forwards contacts of the object it sits on to the _BaseBall object via SendMessage, so the game
 * logic there decides what a hit means. _IsCatch picks the mode: catch mode reports hand triggers,
 * misses, the catcher trigger and hits on the character or "Draw" objects; the other mode reports
 * "Draw" hits by this object's name and any trigger as a target hit. Nothing is sent while
 * _BaseBall is null.
 */
using UnityEngine;

public class BallCollision : MonoBehaviour
{
    public GameObject _BaseBall = null;
    public bool _IsCatch = true;

    void OnCollisionEnter( Collision collision )
    {
        if ( _BaseBall != null )
        {
            string name = collision.gameObject.name;
            Transform collided = collision.gameObject.transform;
            if( collided == null )
            {
                return;
            }

            Transform parent = collided.parent;
            if( parent == null )
            {
                return;
            }

            // Outside catch mode only objects whose parent name contains "Draw" count, and the
            // receiver is told which object was hit by name.
            if( _IsCatch == false )
            {
                if( parent.name.Contains("Draw") )
                {
                    _BaseBall.SendMessage( "OnBallCollided", base.gameObject.name );				
                }
            }
            else
            {
                // The two checks are independent, so one contact matching both sends true and then
                // false.
                if( name.Contains("BravilixBurke") )
                {
                    _BaseBall.SendMessage( "OnBallCollided", true );	
                } 
                if( parent.name.Contains("Draw") )
                {
                    _BaseBall.SendMessage( "OnBallCollided", false );
                }
            }
        }
    }
	
	/// <summary>
	/// Catch-mode dispatch is by exact trigger name: left and right hand triggers send the same
	/// message, and unknown names send nothing.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{
        if ( _BaseBall != null )
        {
            if ( _IsCatch )
            {
                if ( other.gameObject.name == "LeftTrigger" )
                {
                    _BaseBall.SendMessage("CaughtBall", this.gameObject);
                }
                else if ( other.gameObject.name == "RightTrigger" )
                {
                    _BaseBall.SendMessage("CaughtBall", this.gameObject);
                }
                else if ( other.gameObject.name == "TriggerBravilixCatch" )
                {
                    // The catch trigger is deactivated before the message, so it fires once until
                    // something reactivates it.
                    other.gameObject.active = false;
                    _BaseBall.SendMessage("PlayBravilixCatch");
                }
                else if ( other.gameObject.name == "MissedTrigger" )
                {
                    _BaseBall.SendMessage("MissedBall", this.gameObject);
                }
            }
            else
            {
                _BaseBall.SendMessage("TargetIsHit");
            }
        }
    }
}
