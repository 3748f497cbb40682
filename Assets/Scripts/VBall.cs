/*
 * Base ball behaviour. Start links the ball to the VBVolleyball script on its parent, attaches and
 * hides the streak trail, caches the child renderers and hides the ball. While the game state is
 * GAME, Update counts the state timer down each frame and calls the overridable ProcessStates.
 * Collisions are forwarded to OnBallCollided, so subclasses supply the per-state logic.
 */
using UnityEngine;

//=== VBall base class ==/
public class VBall : MonoBehaviour
{
	public VBState pPreviousVBState
	{
		get
		{
			return mPreviousVBState;
		}
		set
		{
			mPreviousVBState = value;
		}
	}
	
	public VBState pVBState
	{
		get
		{
			return mVBState;
		}
		set
		{
			// Only a real change records the old state, so setting the same state twice keeps the
			// earlier previous state.
			if( value != mVBState ) // if state is different from current
			{
				pPreviousVBState = mVBState;
			}

			mVBState = value;
		}
	}

	public void SetStateTimer( float iTimer )
	{
		mStateTimer = iTimer;
	}
	
	public GameObject           _Shadow;
	public GameObject           _BallStreakParticle;
	
	private TrailRenderer        mBallStreakParticle;
	private float               mBallTrailStartWidth;
	private float               mBallTrailEndWidth;
	private Component[]         mRenderers;

	protected VBVolleyball      mVBGameScript;
	protected float             mStateTimer = 0.0f;
	
	private VBState mPreviousVBState;
	private VBState mVBState = VBState.NONE;

	public void SetVisible( bool iVisibility )
	{
		// Renderers are cached only in Start, so a call before Start does nothing.
		if (mRenderers == null)
			return;
		
		if (mRenderers.Length == 0)
			return;

		foreach( Renderer mRenderer in mRenderers )
		{
			mRenderer.enabled = iVisibility;
		}
		
		if(_Shadow)
		{
			if(iVisibility)
				_Shadow.active = true;
			else
				_Shadow.active = false;
		}
	}
	
	/// <summary>
	/// Hides the shadow for NONE and FINISH and shows it for every other state; this base version
	/// leaves pVBState unchanged.
	/// </summary>
	public virtual void SetVBState(VBState iState)
	{
		switch( iState )
		{
			case VBState.NONE:
			case VBState.FINISH:
			{
				if(_Shadow)
					_Shadow.active = false;
			}
			break;
			
			case VBState.SPIKE:
			default:
			{
				if(_Shadow)
					_Shadow.active = true;
			}
			break;
		}
	}
	
	public void EnableBallParticle( bool iEnable )
	{
		if( !mBallStreakParticle )
		{
			return;
		}
		
		// The trail is switched by its width rather than by enabling the component, and zero
		// widths make it invisible.
		if( iEnable )
		{
			mBallStreakParticle.startWidth = mBallTrailStartWidth;
			mBallStreakParticle.endWidth = mBallTrailEndWidth;
		}
		else
		{
			mBallStreakParticle.startWidth = 0.0f;
			mBallStreakParticle.endWidth = 0.0f;
		}
	}
	
	public void Start()
	{
		// The parent must carry a VBVolleyball component, because Update reads its game state
		// every frame.
		mVBGameScript = transform.parent.GetComponent(typeof(VBVolleyball)) as VBVolleyball;
		if(_BallStreakParticle)
		{
			_BallStreakParticle.transform.parent = transform;
			_BallStreakParticle.transform.localPosition = Vector3.zero;
			mBallStreakParticle = _BallStreakParticle.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
			mBallTrailStartWidth = 1.0f;
			mBallTrailEndWidth = 0.0f;
			EnableBallParticle(false);
		}
		
		mRenderers = GetComponentsInChildren(typeof(Renderer));
		SetVisible(false);
	}
	
	public void Update()
	{

		if (mVBGameScript.pGameState == GameState.GAME)
		{
			mStateTimer -= Time.deltaTime;            
			ProcessStates();
		}        
	}
	
	public virtual void ProcessStates()
    {
    }
	
	public virtual void OnBallCollided(Collision iCollisionInfo)
	{		
	}
	
	public void OnCollisionEnter(Collision iCollisionInfo)
    {
        OnBallCollided(iCollisionInfo);
    }	
}
