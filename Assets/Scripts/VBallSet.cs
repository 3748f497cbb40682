/*
 * Runs the life cycle of one ball in the set drill. The ball waits hidden, is held and tossed by
 * the serving NPC, and is served toward the player. It is then set or spiked and finally returned
 * to the drill's pool of available balls. SetVBState does the one-time setup for each state, and
 * ProcessStates does the repeated per-call checks: timers, distances to the avatar and target, and
 * gesture-driven set animations. OnBallCollided decides from the current state and what was hit
 * whether the ball keeps going or finishes. Most decisions are delegated to the shared
 * VolleyballSetDrill script, whose flags (pInSetRange, pVBEvent, pIsTargetSelected) both sides
 * read and write.
 */
using UnityEngine;

public class VBallSet : VBall
{
    /// <summary>
    /// Durations handed to SetStateTimer on entering WAITING, FINISH and PRE_TOSS; ProcessStates
    /// leaves each of those states once mStateTimer has run down.
    /// </summary>
    private float WAIT_TIMER = 1f;
    private float FINISH_TIMER = 3f;
    private float PRETOSS_TIMER = 1;

    /// <summary>
    /// Cleared on entering WAITING, FINISH, TOSS and PRE_TOSS; nothing in this class sets it to
    /// true, so only the public setter can.
    /// </summary>
    private bool mSetDone = false;

    /// <summary>
    /// Grace window for collisions in the SET state: 0.5 on entry, reduced by Time.deltaTime in
    /// ProcessStates. While it is above zero, a collision does not end the ball.
    /// </summary>
    private float mSet_AvBallCollisionTime = 0;

    public bool pSetDone
    {
        get { return mSetDone; }
        set { mSetDone = value; }
    }

    /// <summary>
    /// Casts the shared game script on every access; it throws InvalidCastException if
    /// mVBGameScript is not a VolleyballSetDrill.
    /// </summary>
    private VolleyballSetDrill pSetScript
    {
        get { return (VolleyballSetDrill)mVBGameScript; }
    }

    /// <summary>
    /// Lets the avatar's set animation start at most once per serve; it is cleared only on entering
    /// SERVE.
    /// </summary>
    private bool mSetActionStarted = false;

    /// <summary>
    /// This ball's copy of the drill's in-range flag; it is set once the served ball comes within
    /// the difficulty-based valid distance and is cleared on WAITING.
    /// </summary>
    private bool mInSetRange = false;
    public bool pInSetRange
    {
        get
        {
            return mInSetRange;
        }
        set
        {
            mInSetRange = value;
        }
    }


    /// <summary>
    /// Because of the early return, asking for the current state again does nothing, so no timers
    /// or flags are reset. OnBallCollided relies on this when it re-requests SET during the grace
    /// window.
    /// </summary>
    public override void SetVBState(VBState iState)
    {
        if(iState == pVBState)
            return;
        base.SetVBState(iState);
        pVBState = iState;
        switch(iState)
        {
                
            case VBState.WAITING:
                EnableBallParticle(false);

                SetStateTimer(WAIT_TIMER);
                pSetScript.ResetFrequencyTimer(GameManager.mDifficulty);
                mInSetRange =false;
                SetVisible(false);
                pSetDone = false;
                break;
                
            case VBState.FINISH:
                pSetDone = false;
                EnableBallParticle(false);
                 
                // Clearing the drill's range flag lets the next served ball open a new set range;
                // the score is updated once, on entry.
                pSetScript.pInSetRange= false;
                SetStateTimer(FINISH_TIMER);
                pSetScript.UpdateScore();
                break;
            
            case VBState.TOSS:
                pSetDone = false;
                EnableBallParticle(false);
                // Rotation was frozen in PRE_TOSS while the NPC holds the ball; the toss lets it
                // spin again.
                this.rigidbody.freezeRotation = false;
                break;
                
            case VBState.PRE_TOSS:
                pSetDone = false;
                pSetScript.PlayHold(pSetScript.pTargetObjectL.transform, false);
                pSetScript.PlayHold(pSetScript.pTargetObjectR.transform, false);
                EnableBallParticle(false);
                
                // Snaps the ball to the NPC before it becomes visible; ProcessStates repeats this
                // on every pass while in PRE_TOSS so the ball follows the hold animation.
                pSetScript.UpdateJumpeeNPCBallSync(this.gameObject);
                SetVisible(true);
                transform.rigidbody.freezeRotation = true;
                pSetScript.PlayAnimation(AnimObject.JUMPEE_NPC, VBSetAnims.JNPC_HoldBall, WrapMode.Loop);
                SetStateTimer(PRETOSS_TIMER);
                break;
                
            case VBState.SET:
                EnableBallParticle(true);
                mSet_AvBallCollisionTime = 0.5f;
                break;
                
            case VBState.SPIKE:
                EnableBallParticle(true);
                break;
                
            case VBState.SERVE:
                // Resets the per-serve flags and picks a new target, so target highlighting and
                // the set animation can each fire once for this serve.
                mSetActionStarted = false;
                pSetScript.pIsTargetSelected = false;
                pSetScript.FindRandomTargePos();
                EnableBallParticle(true);
                break;
                
            default:
                break;
        }        
        
        
    }
    
    /// <summary>
    /// Distance from the avatar at which a pending gesture starts the set animation: 3.8 in single
    /// player, 4.5 otherwise.
    /// </summary>
    private float GetSetStartDistance(bool iIsSingleplayer)
    {
        if(iIsSingleplayer)
            return 3.8f;

        return 4.5f;
    }
    public override void ProcessStates()
    {
        switch(pVBState)
        {
            case VBState.SPIKE:
                // A spiked ball within 2 units of the target counts as a hit: it is hidden, the
                // impact particle and target animation play, and the ball finishes.
                float lSpikeDist = Vector3.Distance(this.transform.position,pSetScript._TargetObject.transform.position);
                if(lSpikeDist <= 2)
                {
                        SetVisible(false);
                        pSetScript.PlayParticle(pSetScript._BallCollisionParticle,0.4f,transform.position);
                        pSetScript.PlayTargetAnimation(false);
                        SetVBState(VBState.FINISH);
                }
                break;

            case VBState.SET:
                mSet_AvBallCollisionTime -=Time.deltaTime;
                break;

            case VBState.WAITING:
                if(mStateTimer <= 0)
                {
                    SetVBState(VBState.PRE_TOSS);   
                }
                break;   
                
            case VBState.PRE_TOSS:
                // Once the hold time has run out, the NPC plays its toss-jump clip and the drill's
                // TossBall is handed this ball.
                pSetScript.UpdateJumpeeNPCBallSync(this.gameObject);
                if(mStateTimer <= 0)
                {
                    pSetScript.PlayAnimation(AnimObject.JUMPEE_NPC, VBSetAnims.JNPC_TossUpJump, WrapMode.Once);
                    pSetScript.TossBall(this);
                
                }
                break;

            // Three distance thresholds apply in order: within 20, the target is highlighted once;
            // within the valid distance, the set range opens; within the start distance, a pending
            // gesture plays the set clip. Example in single player: the ball is 3.5 from the
            // avatar, the range is open and the event is LEFT, so ANIM_SetLeft plays and
            // mSetActionStarted blocks any replay.
            case VBState.SERVE:
                float lDistSet = Vector3.Distance(this.transform.position,pSetScript.pMyAvatar.GetPosition()) ;
                float lValidDist = pSetScript.GetValidDistance(GameManager.mDifficulty);
                
                if(lDistSet <= 20 && !pSetScript.pIsTargetSelected )
                {
                    pSetScript.HighlightTarget();
                    if(!pSetScript.pBravilixGoneForSpike)
                        pSetScript.ResetBravilixPos();

                    pSetScript.pIsTargetSelected = true;            
                    
                }

                if(lDistSet <= lValidDist &&  !pSetScript.pInSetRange)
                {
                    // Discards any gesture sent before the ball entered range, so only input given
                    // after this point can start a set.
                    pSetScript.pVBEvent = null;
                    pSetScript.pInSetRange= true;
                    mInSetRange = true;
                        
                }

                float lStartDistance = GetSetStartDistance(GameManager.pInstance._IsSinglePlayer);
                
                if(lDistSet <= lStartDistance && pSetScript.pInSetRange && pSetScript.pVBEvent != null && !mSetActionStarted)
                {
                    switch(pSetScript.pVBEvent.pGestureDirection)
                    {
                        case GestureDirectionDup.LEFT:
                            pSetScript.PlayAnimation(AnimObject.PLAYER_AVATAR,VBSetAnims.ANIM_SetLeft, WrapMode.Once);
                            mSetActionStarted = true;
                            break;
                        case GestureDirectionDup.RIGHT:
                            pSetScript.PlayAnimation(AnimObject.PLAYER_AVATAR,VBSetAnims.ANIM_SetRight, WrapMode.Once);
                            mSetActionStarted = true;
                            break;
                        case GestureDirectionDup.MIDDLE:
                            pSetScript.PlayAnimation(AnimObject.PLAYER_AVATAR,VBSetAnims.ANIM_SetLeft, WrapMode.Once);
                            mSetActionStarted = true;
                            break;
                            
                    }
                }

                if(pSetScript.pIsBravilixMoving)
                {
                    // While the NPC walks back, arriving within 0.3 of its default spot stops it
                    // and loops its idle clip, unless it has gone to spike.
                    float lBravilixDist = Vector3.Distance(pSetScript._BravilixNPC.transform.position,pSetScript.pDefaultBravilixPos.transform.position);
                    if(lBravilixDist < 0.3f && !pSetScript.pBravilixGoneForSpike)
                    {
                        pSetScript.PlayAnimation(AnimObject.BRAVILIX, "MenuIdle", WrapMode.Loop);
                        pSetScript.StopBravilixMovement();
                        
                    }
                }
                
                break;
                
            case VBState.FINISH:
                // Uses a strict comparison, unlike the other timer checks. On expiry the ball goes
                // back to the drill's pool and is parked in NONE.
                if(mStateTimer < 0)
                {
                    pSetScript.AddToAvailableBalls(this);
                    SetVBState(VBState.NONE);
                }

                break;
        }
    }
    

    /// <summary>
    /// Collisions are ignored outside the GAME state and in the default or NONE state. In SERVE,
    /// touching the avatar while a set clip plays passes the gesture on to the drill; any other
    /// touch counts as a mistimed hit and finishes the ball. In SET, a hit inside the grace window
    /// is a no-op re-request of SET, and a later hit finishes the ball. In other states except
    /// PRE_TOSS, hitting anything not tagged Volleyball finishes it.
    /// </summary>
    public override void OnBallCollided(Collision iCollisionInfo)
    {
        
        if(pSetScript.pGameState != GameState.GAME ||pVBState == default(VBState) || pVBState == VBState.NONE)
            return;
        
        if(pVBState == VBState.SERVE && iCollisionInfo.gameObject.name == pSetScript.pMyAvatar.pObject.name)
        {
            if( pSetScript.pCurrentAnim == VBSetAnims.ANIM_SetLeft || pSetScript.pCurrentAnim == VBSetAnims.ANIM_SetRight 
                || pSetScript.pCurrentAnim == VBSetAnims.ANIM_SetLeft)
            {
                pSetScript.ProcessGestureInput(this, pSetScript.pVBEvent.pGestureDirection);
            }
                
            else
            {
                
                pSetScript.PlayAnimation(AnimObject.PLAYER_AVATAR, VBSetAnims.ANIM_SetTakeHit, WrapMode.Once);
                SnChannel.Play(pSetScript._Sounds._NoSwing, "SFX_Pool", true);         
                // The result is recorded before FINISH, whose entry step calls UpdateScore.
                pSetScript.pSetResult = SetResult.WRONG_TIMING;
                SetVBState(VBState.FINISH);
            }
        }
        else if(pVBState == VBState.SET)
        {
            if(mSet_AvBallCollisionTime> 0)
                SetVBState(VBState.SET);
            else
                SetVBState(VBState.FINISH);
        }
        else if(pVBState != VBState.PRE_TOSS )
        {
            if(iCollisionInfo.gameObject.tag != "Volleyball")
                SetVBState(VBState.FINISH);
        }
        
    }
    // Update is called once per frame
    void Update()
    {
        // Forwards Unity's per-frame call so the base class's update logic still runs for this
        // ball.
        base.Update();
    }

    void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Unity delivers collision messages here; forwarding them keeps the base class's collision
    /// handling in effect.
    /// </summary>
    private void OnCollisionEnter(Collision iCollisionInfo) 
    {
        base.OnCollisionEnter(iCollisionInfo);
    }

}
