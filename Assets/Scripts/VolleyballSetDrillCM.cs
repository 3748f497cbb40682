using UnityEngine;

public class VolleyballSetDrillCM : WiiControllerManager {
	
	const float ACC_SET_TRIGGER_THRESHOLD = 0.5f;
	
	float mPreviousAccZ;
	
	// The higher this number, the more sensitive it is.
	public float _BalanceWeightThreshold = 0.6f;
	
	#region Unity Overriden Functions
	protected override void Awake() {
		base.Awake();
		
		mbProcessGestures = false;
	}
	#endregion
	
	#region Overriden Functions
	protected override void ProcessAndSendEvents () {
		WiiDevType type;
		WiiInput.Probe(mControllerNum, out type);
		
		// If this controller is not connected, then ignore everything
		if (type == WiiDevType.NONE) {
			return;
		}
		
		base.ProcessAndSendEvents ();
		
		WiiRemote remote = WiiInput.GetControllerState(mControllerNum);
		
		// Z-Axis acceleration change (The change in direction, e.g. from going backwards-forwards to forwards-backwards)
		if (remote.acceleration.z > ACC_SET_TRIGGER_THRESHOLD && mPreviousAccZ < ACC_SET_TRIGGER_THRESHOLD) {
			
			// If moving the nunchuck/balance board is towards the right
			if (IsGestureRight()) {
				mGameInstance.SendInputEvent (new VBVolleyball.VBEventDup(GestureDirectionDup.RIGHT));
			} 
			// If moving the nunchuck/balance board is towards the left
			else if (IsGestureLeft()) {
				mGameInstance.SendInputEvent (new VBVolleyball.VBEventDup(GestureDirectionDup.LEFT));
			} 
			// If moving the forward
			else {
				mGameInstance.SendInputEvent (new VBVolleyball.VBEventDup(GestureDirectionDup.MIDDLE));
			}
		}
		
		mPreviousAccZ = remote.acceleration.z;
	}
	#endregion
	
	#region Changeable Controller Conditions
	public bool IsGestureRight () {
		WiiRemote remote = WiiInput.GetControllerState(mControllerNum);
		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK) {
			if(remote.nunchuk.stick.x > 0) {
				return true;
			}
		}
		else if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD) {
			WiiBalanceBoard wbb = WiiInput.GetWiiBalanceBoardState(); 
			
			// If both Top-Right and Bottom-Right are being pressed
			if (wbb.GetWeight(WiiBalanceBoard.TOP_RIGHT) + wbb.GetWeight(WiiBalanceBoard.BOTTOM_RIGHT) > _BalanceWeightThreshold * mWiiBalanceBoardManager.mTgcWeight) {
				return true;
			} else {
				return false;
			}
		}
		
		return false;
	}
	
	public bool IsGestureLeft () {
		WiiRemote remote = WiiInput.GetControllerState(mControllerNum);
		
		if(mGameInstance.mInputStyle == InputStyle.NUNCHUK) {
			if(remote.nunchuk.stick.x < 0) {
				return true;
			}
		}
		else if(mGameInstance.mInputStyle == InputStyle.NUNCHUK_WITH_BALANCE_BOARD) {
			WiiBalanceBoard wbb = WiiInput.GetWiiBalanceBoardState(); 
			
			// If both Top-Left and Bottom-Left are being pressed
			if (wbb.GetWeight(WiiBalanceBoard.TOP_LEFT) + wbb.GetWeight(WiiBalanceBoard.BOTTOM_LEFT) > _BalanceWeightThreshold * mWiiBalanceBoardManager.mTgcWeight) {
				return true;
			} else {
				return false;
			}
		}
		
		return false;
	}
	#endregion
}
