/*
 * Serve-drill ball that runs one serve cycle as a state machine through VolleyballServeDrill.
 * SetVBState applies entry effects once per change: trail, serve particle, visibility, target
 * choice, scoring and timers. ProcessStates polls each frame for the exit condition of the current
 * state. OnBallCollided ends the serve on contact with anything other than the player's avatar.
 * This class itself moves SERVE or PRE_TOSS to FINISH, a failed TOSS back to PRE_TOSS, and FINISH
 * to WAITING after its timer; TOSS and SERVE are entered through outside calls.
 */
using UnityEngine;

public class VBallServe : VBall 
{
	private VolleyballServeDrill pServeScript
	{
		get
		{
			// A direct cast, so it throws InvalidCastException if the parent's script is not a
			// VolleyballServeDrill.
			return ( VolleyballServeDrill )mVBGameScript;
		}
	}
	
	public override void SetVBState(VBState iState)
    {
		// The early return keeps entry effects such as UpdateScore from running twice for a
		// repeated state.
		if( iState == pVBState )
			return;
		
        // Set before the switch, so pPreviousVBState already holds the state being left when the
        // entry effects and the next ProcessStates run.
        pVBState = iState;
			
        switch (iState)
        {
			case VBState.WAITING:
			{				
				EnableBallParticle(false);
				pServeScript.StopParticlePlay(pServeScript._ServeParticle);
				SetVisible(false);
			}
			break;
			
			case VBState.FINISH:
			{	
				EnableBallParticle(false);
				pServeScript.StopParticlePlay(pServeScript._ServeParticle);		
				pServeScript.UpdateScore();
				// Two seconds pass before the FINISH case of ProcessStates resets the targets and
				// returns to WAITING.
				SetStateTimer(2.0f);
			}
			break;
			
			case VBState.PRE_TOSS:
			{
				EnableBallParticle(false);
				pServeScript.StopParticlePlay(pServeScript._ServeParticle);
				pServeScript.GetRandomTargetPos();				
				SetVisible(true);
			}
			break;

			case VBState.TOSS:
			{
				EnableBallParticle(false);
				pServeScript.StopParticlePlay(pServeScript._ServeParticle);		
				SetStateTimer(0.15f);
				pServeScript.pIsTargetPosSelected = false;
			}
			break;
			
			case VBState.SERVE:
			{
				EnableBallParticle(true);
				pServeScript.PlayParticle(pServeScript._ServeParticle, 0.3f, gameObject.transform.position);
			}
			break;
		}
	}
	
	public override void ProcessStates()
	{
		switch (pVBState)
        {
			case VBState.WAITING:
			{
				// Straight after a toss the ball is made kinematic and kept synced. Otherwise the
				// get-ball animation, the same name as VBServeAnims.ANIM_GetBall, is requested
				// every frame.
				if(pPreviousVBState == VBState.TOSS )
				{
					gameObject.rigidbody.isKinematic = true;
					pServeScript.UpdateBallSync();
				}
				else
				{
					pServeScript.PlayPlayerAnim("VBallGetBall", WrapMode.Once, true);
				}
			}
			break;
			
			case VBState.PRE_TOSS:
			{
                // Unless the player is in the serve-land or the no-ball idle animation, the ball
                // stays kinematic and synced, so it is held rather than simulated.
                if( (pServeScript.pCurrentAnimation != "VBallServeLand") &&
					(pServeScript.pCurrentAnimation != "VBallIdleHoldNoBall") )
				{	
					gameObject.rigidbody.isKinematic = true;
					pServeScript.UpdateBallSync();
				}
			}
			break;
			
			case VBState.TOSS:
			{				
				float lYDistFromAvatarApex = pServeScript.GetYDistFromAvatarApex(pServeScript.pMyAvatar.pObject, gameObject);
				
				float lToleranceBound = pServeScript._DifficultyOptions.GetZoneOptions(GameManager.mDifficulty)._FirstFailureZoneLowerBound;
				
				// A toss fails only once the ball is below the difficulty's first failure-zone
				// bound and already falling. For example, with a bound of 0.5 and a distance of
				// 0.3, a negative y velocity scores NOT_SERVED and restarts PRE_TOSS.
				if( lYDistFromAvatarApex < lToleranceBound )
				{
					if( gameObject.rigidbody.velocity.y < 0.0f )
					{
						SnChannel.Play(pServeScript._SoundNoSwing, "SFX_Pool", true);
						pServeScript.PlayHold(pServeScript.pTargetObjectL.transform, false);
						pServeScript.PlayHold(pServeScript.pTargetObjectR.transform, false);
						pServeScript.PlayHold(pServeScript.pTargetObjectM.transform, false);
						
						pServeScript.pServeResult = ServeResult.NOT_SERVED;
						pServeScript.UpdateScore();
						SetVBState(VBState.PRE_TOSS);
					}						
				}		
			}
			break;
			
			case VBState.SERVE:
			{				
				float lDistFromTarget = Vector3.Distance(gameObject.transform.position,
						pServeScript._TargetObject.transform.position);					
					
				// Within 2 units of the target the ball is hidden, and the serve result chooses
				// the hit or the wrong-target effects. Entering FINISH then scores the serve.
				if( lDistFromTarget < 2.0f )
				{
					SetVisible(false);
					
					if( pServeScript.pServeResult == ServeResult.OVERNET_CORRECT_DIR )
					{
						pServeScript.PlayParticle(pServeScript._BallCollisionParticle, 0.4f, gameObject.transform.position);
						pServeScript.PlayTargetAnimation(false, true);		
						SnChannel.Play(pServeScript._SoundBallCollidedOnTarget, "SFX_Pool", true);
					}
					else
					{
						pServeScript.PlayTargetAnimation(false, false);						
						SnChannel.Play(pServeScript._SoundWrongTarget, "SFX_Pool", true);
						pServeScript.PlayParticle(pServeScript._WrongTargetCollisoinParticle, 0.4f, gameObject.transform.position);
					}
					
					SetVBState(VBState.FINISH);
				}					
			}
			break;
			
			case VBState.FINISH:
			{
				if( pPreviousVBState == VBState.TOSS )
				{
					pServeScript.UpdateBallSync();
				}
					
				if( mStateTimer <= 0.0f)
				{
					pServeScript.pServeResult = ServeResult.NOT_SERVED;
					pServeScript.PlayHold(pServeScript.pTargetObjectL.transform, false);
					pServeScript.PlayHold(pServeScript.pTargetObjectR.transform, false);
					pServeScript.PlayHold(pServeScript.pTargetObjectM.transform, false);
					SetVBState(VBState.WAITING);
				}					
			}
			break;
		}
	}
	
	public override void OnBallCollided(Collision iCollisionInfo)
	{		
		if( pServeScript.pGameState != GameState.GAME )
			return;
		
		switch( pVBState )
		{
		case VBState.SERVE:
			{
				// Touching the avatar, matched by object name, does not end the serve.
				if (iCollisionInfo != null && iCollisionInfo.gameObject.name == pServeScript.pMyAvatar.pObject.name)
                    break;

				SetVBState(VBState.FINISH);
			}
			break;
			
		case VBState.PRE_TOSS:
			{
				// A PRE_TOSS entered straight from NONE ignores all collisions.
				if( pPreviousVBState == VBState.NONE )
                    break;

                if (iCollisionInfo != null && iCollisionInfo.gameObject.name == pServeScript.pMyAvatar.pObject.name)
                    break;

				SetVBState(VBState.FINISH);
			}
			break;
		}
	}
	
	/// <summary>
	/// These private methods hide the base ones and only call them, so each frame, start and
	/// collision behaves as in VBall.
	/// </summary>
	private new void Update()
	{
		base.Update();
	}
	
	private new void Start()
	{
		base.Start();
	}
	
	private new void OnCollisionEnter(Collision iCollisionInfo)
	{
		base.OnCollisionEnter(iCollisionInfo);
	}
}
