using UnityEngine;

/// <summary>
/// This is the volleyball which gets Bumped to different places.
/// </summary>
public class VBallBump : VBall
{
	/// <summary>
	/// The m bumped.
	/// </summary>
	private bool mBumped;

	/// <summary>
	/// The m is middle.
	/// </summary>
	private bool mIsMiddle;
	
	/// <summary>
	/// The wait timer.
	/// </summary>
	private float WAIT_TIMER = 1.0f;

	/// <summary>
	/// The finish timer.
	/// </summary>
	private float FINISH_TIMER = 5.0f;

	/// <summary>
	/// Gets a value indicating whether this <see cref="VBallBump"/> is bumped.
	/// </summary>
	/// <value><c>true</c> if has bumped; otherwise, <c>false</c>.</value>
	public bool pBumped
	{
		get
		{
			return mBumped;
		}
	}

	/// <summary>
	/// Gets the bump script.
	/// </summary>
	/// <value>The bump script.</value>
	private VolleyballBumpDrill pBumpScript
	{
		get
		{
			return (VolleyballBumpDrill)mVBGameScript;
		}
	}

	/// <summary>
	/// Sets the state of the VB to the provided new state.
	/// </summary>
	/// <param name="iState">I state.</param>
	public override void SetVBState(VBState iState)
	{
		if(iState == pVBState)
		{
			return;
		}		
		pVBState = iState;
		switch (iState)
		{
		        case VBState.TOSS:
			        //S: reset the bumped before serving.
			        mBumped = false;
			        EnableBallParticle(false);
			        pBumpScript.PlayHold(pBumpScript.pTargetObjectL.transform, false);
			        pBumpScript.PlayHold(pBumpScript.pTargetObjectR.transform, false);
			        break;
		        case VBState.WAITING:
			        mBumped = false;
			        EnableBallParticle(false);
			        pBumpScript.pIsTargetSelected = false;
			        SetStateTimer(WAIT_TIMER);
			
			        // reset the frequency of sending ball
			        pBumpScript.ResetFrequencyTimer(GameManager.mDifficulty);
			        break;
		        case VBState.FINISH:
			        mBumped = false;
			        SetStateTimer(FINISH_TIMER);
			        EnableBallParticle(false);
			        pBumpScript.pInBumpRange = false;
			        pBumpScript.UpdateScore();
			        break;
		        case VBState.BUMP:
			        mBumped = true;
			        mIsMiddle = (pBumpScript.pVBEvent.pGestureDirection == GestureDirectionDup.MIDDLE);
			        EnableBallParticle(true);
			        break;
		        case VBState.SERVE:
			        mBumped = false;
			        EnableBallParticle(true);
			        break;
		}
	}
	
	/// <summary>
	/// Gets the start distance of the bump, depending on if singleplayer is true,
	/// the ball will get bumped further to give appreciation to singleplayer.
	/// </summary>
	/// <returns>The start distance.</returns>
	/// <param name="iIsSingleplayer">If set to <c>true</c> i is singleplayer.</param>
	private float GetBumpStartDistance(bool iIsSingleplayer)
	{
		return (iIsSingleplayer ? 5.7f : 6.6f);
	}

	/// <summary>
	/// Processes the states.
	/// </summary>
	public override void ProcessStates()
	{
		switch (pVBState)
		{
		    case VBState.BUMP:
			    pBumpScript.pInBumpRange = false;
			    //S: since the result will be different depending if we missed the target
			    //or not, do something specific for each scenario.
			    if (mIsMiddle)
			    {
				    float lDistance = Vector3.Distance(transform.position, pBumpScript.GetBravilixApexPos(pBumpScript._BravilixNPC).position);
				    if (lDistance < 4.0f)
				    {
					    pBumpScript.PlayBravilixAnim("BaseballDuck", WrapMode.Once);
					    SnChannel.Play(pBumpScript._NoTarget, "SFX_Pool", true);
					    
					    SetVBState(VBState.FINISH);
				    }
			    }
			    else
			    {
				    float lDistance = Vector3.Distance(transform.position, pBumpScript._TargetObject.transform.position);
				    if (lDistance < 2.0f)
				    {
					    SetVisible(false);
					    if (pBumpScript.pBumpResult == BumpResult.OVERNET_CORRECT_DIR)
					    {
						    pBumpScript.PlayTargetAnimation(false, true);
					    }
					    else
					    {
						    pBumpScript.PlayTargetAnimation(false, false);
						    SnChannel.Play(pBumpScript._NoTarget, "SFX_Pool", true);
					    }

					    //S: play particle effect:
					    if (pBumpScript.pBumpResult == BumpResult.OVERNET_CORRECT_DIR)
					    {
						    pBumpScript.PlayParticle(pBumpScript._BallCollisionParticle, .40f, transform.position);
					    }
					    else
					    {
						    pBumpScript.PlayParticle(pBumpScript._WrongTargetCollisoinParticle, .40f, transform.position);
					    }
					
					    SetVBState(VBState.FINISH);
				    }
			    }
			    break;
		    case VBState.WAITING:
			    pBumpScript.BravilixHoldBall(gameObject, "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J/L_Mid01_J");
			    if (mStateTimer > 0 && mStateTimer <= WAIT_TIMER/2)
			    {
				    //S: gradually bring it back to visible.
				    SetVisible(true);
			    }
			    else if (mStateTimer <= 0)
			    {
				    if (this.rigidbody != null)
				    {
					    this.rigidbody.freezeRotation = false;
				    }
				    pBumpScript.TossBall(this);
			    }
			    break;
		    case VBState.SERVE:
			    float lDistToAvatar = Vector3.Distance(transform.position, pBumpScript.pMyAvatar.GetPosition());
			    //S: Find a target position only when the ball gets close enough to not
			    //be a wast of CPU.
			    if (lDistToAvatar <= 30.0f && !pBumpScript.pIsTargetSelected)
			    {
				    pBumpScript.FindNewTargePos();
				    pBumpScript.pIsTargetSelected = true;
			    }
			
			    //S to check if within validDistance:
			    float lValidDistance = pBumpScript.GetValidDistance(GameManager.mDifficulty);
			    if (lDistToAvatar <= lValidDistance && !pBumpScript.pInBumpRange)
			    {
				    //S: make sure this happens only once.
				    pBumpScript.pVBEvent = null;
				    pBumpScript.pInBumpRange = true;
			    }
			
			    //S to check if started animating and check si direction of user matches with ball:
			    if (lDistToAvatar <= GetBumpStartDistance(GameManager.pInstance._IsSinglePlayer) &&
				pBumpScript.pInBumpRange &&
				pBumpScript.pVBEvent != null)
			    {
				    switch (pBumpScript.pVBEvent.pGestureDirection)
				    {
					    case GestureDirectionDup.LEFT:
						    pBumpScript.PlayAvatarAnim(VolleyballBumpDrill.ANIMLEFT, WrapMode.Once, false);
						    break;
					    case GestureDirectionDup.RIGHT:
						    pBumpScript.PlayAvatarAnim(VolleyballBumpDrill.ANIMRIGHT, WrapMode.Once, false);
						    break;
					    case GestureDirectionDup.MIDDLE:
						    pBumpScript.PlayAvatarAnim(VolleyballBumpDrill.ANIMLEFT, WrapMode.Once, false);
						    break;
				    }
			    }
			    break;
		    case VBState.FINISH:
			    if (mStateTimer < 0)
			    {
				    pBumpScript.AddToAvailableBalls(this);
				    SetVBState(VBState.NONE);
			    }
			    break;
		}
	}
	
	/// <summary>
	/// Raises the ball collided event.
	/// </summary>
	/// <param name="iCollisionInfo">I collision info.</param>
	public override void OnBallCollided(Collision iCollisionInfo)
	{
		if (pBumpScript.pGameState == GameState.GAME && iCollisionInfo != null)
		{
			switch (pVBState)
			{
				case VBState.SERVE:
					if (iCollisionInfo.gameObject.name == pBumpScript.pMyAvatar.pObject.name)
					{
						if (pBumpScript.pCurrentAnim == VolleyballBumpDrill.ANIMLEFT ||
							pBumpScript.pCurrentAnim == VolleyballBumpDrill.ANIMRIGHT ||
							pBumpScript.pCurrentAnim == VolleyballBumpDrill.ANIMMIDDLE)
						{
							pBumpScript.ProcessGestureInput(pBumpScript.pVBEvent.pGestureDirection);
						}
						else
						{
							WiiManager.PlayWiiMote(pBumpScript._NoSwing, (int)pBumpScript.pControllerNum);
							SnChannel.Play(pBumpScript._NoSwing, "SFX_Pool", true);
							pBumpScript.PlayAvatarAnim(VolleyballBumpDrill.ANIMTAKEHIT, WrapMode.Once, false);
							pBumpScript.pBumpResult = BumpResult.MISSED;
					
							//S: add more force to bump to random direction.
							float lHitX = Random.RandomRange(1.0f, 7.0f);
							if (Random.RandomRange(1, 100) % 2 == 0)
							{
								lHitX *= -1;
							}
							rigidbody.velocity += lHitX * Vector3.left;
							SetVBState(VBState.FINISH);
						}
					}
					break;
				case VBState.BUMP:
					if (iCollisionInfo.gameObject.name != pBumpScript.pMyAvatar.pObject.name)
					{
						SetVBState(VBState.FINISH);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="iCollisionInfo">I collision info.</param>
	public void OnCollisionEnter(Collision iCollisionInfo)
	{
		base.OnCollisionEnter(iCollisionInfo);		
	}
	
		/// <summary>
	/// Init the VBVolleyball class.
	/// </summary>
	void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Updates the vb volleyball script.
	/// </summary>
	void Update()
	{
		base.Update();		
	}
}
