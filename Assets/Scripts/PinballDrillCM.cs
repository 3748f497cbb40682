/*
 * Turns Wii Remote and Balance Board readings into PinballDrill action events for the attached
 * game. Each call first checks that a controller is present and runs the base processing. Then,
 * only while the ball is in play, it reads either the board plus the remote or the remote alone,
 * depending on the game's input style. Before the plunger is released, only the launch input is
 * checked. After release, once pIsTriggerExit is set, tilt and flipper actions are sent.
 */
using UnityEngine;

public class PinballDrillCM : WiiControllerManager
{
    protected override void ProcessAndSendEvents()
    {
        WiiDevType lDevType;
        // With no device on this controller number, the method returns before the base processing
        // runs as well.
        WiiInput.Probe( ( uint )mControllerNum, out lDevType );
        if ( lDevType == WiiDevType.NONE )
        {
            return;
        }

        base.ProcessAndSendEvents();
        
        PinballDrill lPinballGame = ( PinballDrill ) mGameInstance;

        if ( lPinballGame.mGameState == PinballDrill.GameState.BALLINPLAY )
        {
            WiiRemote iWiiMote = WiiInput.GetControllerState( mControllerNum );

            if ( mGameInstance.mInputStyle == InputStyle.REMOTE_WITH_BALANCE_BOARD )
            {
                WiiBalanceBoard iWiiBoard = WiiInput.GetWiiBalanceBoardState();

                // The left/right sums and the top/bottom sums each cover all four sensors, so one
                // lean can count toward both axes; a forward-left lean, for example, may send
                // TILTLEFT and TILTUP in the same call.
                double lLeftSideWeight = ( iWiiBoard.GetWeight( WiiBalanceBoard.TOP_LEFT ) + iWiiBoard.GetWeight( WiiBalanceBoard.BOTTOM_LEFT ) );
                double lRightSideWeight = ( iWiiBoard.GetWeight( WiiBalanceBoard.TOP_RIGHT ) + iWiiBoard.GetWeight( WiiBalanceBoard.BOTTOM_RIGHT ) );
                double lBottomWeight = iWiiBoard.GetWeight( WiiBalanceBoard.BOTTOM_RIGHT ) + iWiiBoard.GetWeight( WiiBalanceBoard.BOTTOM_LEFT );
                double lTopWeight = iWiiBoard.GetWeight( WiiBalanceBoard.TOP_RIGHT ) + iWiiBoard.GetWeight( WiiBalanceBoard.TOP_LEFT );

                // Otherwise, while the plunger is not released, a total board weight above 1.15
                // times mTgcWeight (over 80.5 for a reading of 70) sends LEVER_PULLED.
                if ( lPinballGame.pPlungerReleased && lPinballGame.pIsTriggerExit )
                {
                    // Left plus right is the whole load, so a side passes 0.55 of mTgcWeight only
                    // after a clear lean; at 70, the left side must exceed 38.5.
                    if ( lLeftSideWeight > 0.55 * mWiiBalanceBoardManager.mTgcWeight )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTLEFT ) );
                    }
                    if ( lRightSideWeight > 0.55 * mWiiBalanceBoardManager.mTgcWeight )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTRIGHT ) );
                    }

                    // The 0.5 factor makes front/back tighter: at 70, with the total load equal to
                    // it, 36 on top against 34 below already fires TILTUP.
                    if ( lTopWeight > 0.5 * mWiiBalanceBoardManager.mTgcWeight )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTUP ) );
                    }
                    if ( lBottomWeight > 0.5 * mWiiBalanceBoardManager.mTgcWeight )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTBOTTOM ) );
                    }
                    

                    // Holding A sends MOVEFLIPPERSUP on every call; only the call where A goes up
                    // sends MOVEFLIPPERSDOWN.
                    if ( iWiiMote.GetButton(WiiButton.A) )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.MOVEFLIPPERSUP ) );
                    }
                    else if (iWiiMote.GetButtonUp( WiiButton.A ) )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.MOVEFLIPPERSDOWN ) );
                    }
                }
                else if (iWiiBoard.tgcWeight > ( 1.15f * mWiiBalanceBoardManager.mTgcWeight ) && !lPinballGame.pPlungerReleased )
                {
                    //First time the ball launch is released, activate game
                    mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.LEVER_PULLED ) );
                }

            }
            else
            {
                // Remote-only play: before release, pressing PLUS sends LEVER_PULLED in place of a
                // board push.
                if ( lPinballGame.pPlungerReleased && lPinballGame.pIsTriggerExit )
                {
                    // Readings between -0.4 and 0.4 on an axis send no tilt, and each axis sends
                    // at most one direction per call.
                    if ( iWiiMote.acceleration.x < -0.4f )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTUP ) );
                    }
                    else if ( iWiiMote.acceleration.x > 0.4f )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTBOTTOM ) );
                    }

                    if ( iWiiMote.acceleration.z > 0.4f )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTLEFT ) );
                    }
                    else if ( iWiiMote.acceleration.z < -0.4f )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.TILTRIGHT ) );
                    }
                    if ( iWiiMote.GetButton( WiiButton.A ) )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.MOVEFLIPPERSUP ) );
                    }
                    else if ( iWiiMote.GetButtonUp( WiiButton.A ) )
                    {
                        mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.MOVEFLIPPERSDOWN ) );
                    }
                }
                else if ( iWiiMote.GetButtonDown( WiiButton.PLUS ) && !lPinballGame.pPlungerReleased )
                {
                    //First time the ball launch is released, activate game
                    mGameInstance.SendInputEvent( new PinballDrill.ActionEvent( PinballDrill.Action.LEVER_PULLED ) );
                }

                
            }
        }
    }
}
