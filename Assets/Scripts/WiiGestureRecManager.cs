/*
 * Recognizes one accelerometer stroke per pass, first from the Wii remote and then from its
 * Nunchuk, using enumerators that yield once per sample. A pass first replays any unprocessed
 * stored samples through work_sample, then starts a stroke when the acceleration magnitude exceeds
 * 2. Each sample is range-checked, smoothed toward the previous value, folded into a decaying x/y
 * direction, and stored; the strongest peak of that direction becomes mWiiGestureDir or
 * mNunGestureDir. After 10 samples CheckTypeOfGesture runs and the pass waits for the magnitude to
 * fall back to 2 or less. The smoothing and direction state lives in static fields that both
 * passes share.
 */
using System.Collections;
using UnityEngine;

public class WiiGestureRecManager
{
	private const int BUFFER_CNT = 10;
	
	/// <summary>
	/// A magnitude above 2 starts a stroke, and a magnitude at or below 2 ends the end-of-gesture
	/// wait.
	/// </summary>
	public const float ACC_TRIGGER_THRESHOLD = 2f;
	public const float ACC_SAFE_THRESHOLD = 1.4f;
	public const float ACC_NO_NOISE_THRESHOLD = 0.8f;
	
	private const float ACC_PLAY_RADIUS = 0f;
	private const float ACC_SENSITIVITY = 1.0f;
	/// <summary>
	/// Axis readings outside plus or minus this value are replaced by the previous smoothed value
	/// of that axis.
	/// </summary>
	private const float ACC_MAX = 3.3999f;
	/// <summary>
	/// Each new sample moves only 60% of the way from the last smoothed value: a last value of 1.0
	/// and a reading of 2.0 give 1.6.
	/// </summary>
	private const float ACC_DAMP = 0.6f;
	
	/// <summary>
	/// dir_vec shrinks by 10% per sample and the speed peak by 2% per sample, so old motion fades.
	/// A new direction is recorded only when the speed is at least 1.9 and above the decayed peak.
	/// </summary>
	private const float DIR_VEC_DAMP = 0.9f;
	private const float DIR_SPEED_MIN = 1.9f;
	private const float DIR_SPEED_DAMP = 0.98f;
	
	/// <summary>
	/// These statics are shared by every instance and by both device passes; init_sample resets
	/// them.
	/// </summary>
	private static Vector3 last_acc = Vector3.zero;
	
	public Vector3[] mAccWiiBuff = new Vector3[BUFFER_CNT];
	public Vector3[] mAccNunBuff = new Vector3[BUFFER_CNT];
	
	public int mWiiGestureIdx;
	public int mNunGestureIdx;
	
	public int mTempCoWiiCnt;
	public int mTempCoNunCnt;
	
	public bool mGestureProcessed;
	public bool mMoteGestureInProgress;
	public bool mNunchukGestureInProgress;
	
	public Vector3 mWiiGestureDir;
	public Vector3 mNunGestureDir;
	
	public delegate void GestureTypeCallBack();
	
	/// <summary>
	/// Invoked when a pass has stored 10 samples; the default target does nothing. A replacement
	/// can read mAccWiiBuff, mAccNunBuff and the recorded directions.
	/// </summary>
	public GestureTypeCallBack CheckTypeOfGesture = NonImplementedGestureRec;
	
	private static Vector3 acc_vec = Vector3.zero;
	private static Vector3 dir_vec = Vector3.zero;
	
	public Vector3 dir_nrm = Vector3.zero;
	/// <summary>
	/// Counts samples since the last recorded direction; each new peak resets it to 0 just before
	/// that sample's increment.
	/// </summary>
	public int dir_nrm_pass_count;
	private static float dir_speed_max;
	
	public System.Collections.IEnumerator GestureRecognizeWiiMote(uint inControllerNum){
		Vector3 acc;
		do{
			// The trigger test uses only this state, read once at the start of the pass, so a pass
			// with no trigger on this read ends immediately.
			UnityEngine.WiiRemote inputSrc = WiiInput.GetControllerState(inControllerNum);
			if( mGestureProcessed == false){ 
				init_sample();
			}
			// processing
			while( true){
				// Repeats work_sample once per step as long as mGestureProcessed stays false and
				// mWiiGestureIdx is positive.
				if( (mGestureProcessed == false) && (mWiiGestureIdx > 0)){
					work_sample();
					yield return 0;
				}
				else{
					break;
				}
			}
			
			
			// Wii
			mWiiGestureIdx = 0;
			mTempCoWiiCnt = 0;
			
			do{
				if( false == mMoteGestureInProgress){
					if( ACC_TRIGGER_THRESHOLD < inputSrc.acceleration.magnitude ){
						init_sample();
						mGestureProcessed = false;
						WiiGestureRecManager.last_acc  = inputSrc.acceleration;
						mMoteGestureInProgress = true;
					}
					
					// A Nunchuk stroke in progress ends this pass at once, even when the test
					// above has just set mMoteGestureInProgress.
					if( true == mNunchukGestureInProgress){
						Debug.Log("Send Nunchuk Gesture");
						break;
					}
				}
				
				
				// all off
				if(
				(false == mMoteGestureInProgress)
				){
					break;
				}
				
				acc = inputSrc.acceleration;
	collecting_remote:
				do{
							
					// EM collect	
					
					
					if( (acc.x >= -ACC_MAX)
						&&
						(acc.x <= ACC_MAX)
						){
					}
					else{
						acc.x = last_acc.x;		
					}
						
					if( (acc.y >= -ACC_MAX)
						&&
						(acc.y <= ACC_MAX)
						){
					}
					else{
						acc.y = last_acc.y;		
					}
	
					if( (acc.z >= -ACC_MAX)
						&&
						(acc.z <= ACC_MAX)
						){
					}
					else{
						acc.z = last_acc.z;		
					}
					
	filter_iir:
					acc_vec.x = acc.x - last_acc.x;
	
					// damp1
					acc.x = (acc_vec.x *= ACC_DAMP);
					acc.x += last_acc.x;
	
					acc_vec.y = acc.y - last_acc.y;
					
					// damp1
					acc.y = (acc_vec.y *= ACC_DAMP);
					acc.y += last_acc.y;
									
					acc_vec.z = acc.z - last_acc.z;
					
					// damp1
					acc.z = (acc_vec.z *= ACC_DAMP);
					acc.z += last_acc.z;
					
					last_acc = acc;
					
					
	flattern:
					// Flattern projection
					
					dir_vec.x *= DIR_VEC_DAMP;
					dir_vec.y *= DIR_VEC_DAMP;		// weight offset
					dir_vec.z *= DIR_VEC_DAMP;
			  
			
					float w_z = acc_vec.z;

					if( w_z < 0f){
						w_z = -w_z;
					}
										
					// Sideways motion counts less as z changes. A damped z step of 0.5 gives a
					// weight of 0.75, and a step of 1 or more adds nothing.
					w_z = 1f - (w_z * w_z);
					
					if( 0f < w_z){
						dir_vec.x += w_z*acc_vec.x;		// weight
						dir_vec.y += w_z*acc_vec.y;		// weight
					}
					
					dir_vec.z = 0f;
					
			
			
				// sample analyzing
					
					dir_speed_max *= DIR_SPEED_DAMP;
					w_z = Mathf.Sqrt( 
						dir_vec.x*dir_vec.x
						+
						dir_vec.y*dir_vec.y
						+
						dir_vec.z*dir_vec.z
					);
					
					
					do{
						if(w_z < DIR_SPEED_MIN){
							break;
						}
						if(w_z <= dir_speed_max){
							break;	
						}
						// Stores the new peak and normalizes dir_vec into dir_nrm. For example,
						// dir_vec (3,4,0) gives speed 5 and dir_nrm (0.6,0.8,0).
						dir_speed_max = w_z;
						w_z = 1f/w_z;
						
						// record
						dir_nrm.x = w_z*dir_vec.x;
						dir_nrm.y = w_z*dir_vec.y;
						dir_nrm.z = w_z*dir_vec.z;
						
						dir_nrm_pass_count = 0;
						mWiiGestureDir = dir_nrm;
											
						break;
					}while(true);
	sample_collecting:
					dir_nrm_pass_count++;
					
					// X dimension
					mAccWiiBuff[mWiiGestureIdx].x = acc.x;
					
					// Y dimension
					mAccWiiBuff[mWiiGestureIdx].y = acc.y;
					
					// Z dimension
					mAccWiiBuff[mWiiGestureIdx].z = acc.z;
					
					mWiiGestureIdx++;
		
					if( mWiiGestureIdx >= BUFFER_CNT){
						// After the tenth sample the classifier runs and the pass goes straight to
						// the end wait without yielding.
						CheckTypeOfGesture();
						goto is_gesture_end;
					}
						yield return 0;
					acc = WiiInput.GetControllerState(inControllerNum).acceleration;
				}while(true);
				
	// The first check uses the smoothed tenth sample. Later checks use raw readings, one per step,
	// until the magnitude drops to 2 or below.
	is_gesture_end:
				// check trigger to end
				if( ACC_TRIGGER_THRESHOLD >= acc.magnitude){
					mTempCoWiiCnt ++;
					// With a limit of 1, a single calm reading is enough to finish.
					if(
						(mTempCoWiiCnt >= 1)
					){
							mGestureProcessed = true;
						mMoteGestureInProgress = false;
					}
				}
				else{
					mTempCoWiiCnt = 0;
					yield return 0;
					acc = WiiInput.GetControllerState(inControllerNum).acceleration;
					goto is_gesture_end;
				}
				break;
				
			}while(true);
        
		
			
			// The outer loop never repeats, so each pass handles at most one stroke.
			yield break;
		}while(true);
    }
      

	
	public System.Collections.IEnumerator GestureRecognizeNunChuck(uint inControllerNum){
		Vector3 acc;
		do{
			UnityEngine.WiiRemote inputSrc = WiiInput.GetControllerState(inControllerNum);
			if( mGestureProcessed == false){ 
				init_sample();
			}
			// processing
			while( true){
				// As in the WiiMote pass, this replay tests mWiiGestureIdx, and work_sample reads
				// mAccWiiBuff.
				if( (mGestureProcessed == false) && (mWiiGestureIdx > 0)){
					work_sample();
					yield return 0;
				}
				else{
					break;
				}
			}
			
			
			// Nunchuk
			mNunGestureIdx = 0;
			mTempCoNunCnt = 0;
			
			do{
				// trigger to start
				if( false == mNunchukGestureInProgress){
					if( ACC_TRIGGER_THRESHOLD < inputSrc.nunchuk.acceleration.magnitude ){
						init_sample();
						mGestureProcessed = false;
						WiiGestureRecManager.last_acc = inputSrc.nunchuk.acceleration;
						mNunchukGestureInProgress = true;
					}
						
					// A remote stroke in progress ends the pass before any Nunchuk sample is
					// collected.
					if ( true == mMoteGestureInProgress){
						Debug.Log("Send Mote Gesture");
						break;
					}
			
				}
				
				
				// all off
				if(
				(false == mNunchukGestureInProgress)
				){
					break;
				}
								
				acc = inputSrc.nunchuk.acceleration;
	collecting_nun:
				do{
							
					// EM collect
					
					if( (acc.x >= -ACC_MAX)
						&&
						(acc.x <= ACC_MAX)
						){
					}
					else{
						acc.x = last_acc.x;		
					}
						
					if( (acc.y >= -ACC_MAX)
						&&
						(acc.y <= ACC_MAX)
						){
					}
					else{
						acc.y = last_acc.y;		
					}
	
					if( (acc.z >= -ACC_MAX)
						&&
						(acc.z <= ACC_MAX)
						){
					}
					else{
						acc.z = last_acc.z;		
					}
					
					
					
	filter_iir:
					acc_vec.x = acc.x - last_acc.x;
	
					// damp1
					acc.x = (acc_vec.x *= ACC_DAMP);
					acc.x += last_acc.x;
	
					acc_vec.y = acc.y - last_acc.y;
					
					// damp1
					acc.y = (acc_vec.y *= ACC_DAMP);
					acc.y += last_acc.y;
									
					acc_vec.z = acc.z - last_acc.z;
					
					// damp1
					acc.z = (acc_vec.z *= ACC_DAMP);
					acc.z += last_acc.z;
					
					last_acc = acc;
			
					
	flattern:
					// Flattern projection
					
					dir_vec.x *= DIR_VEC_DAMP;
					dir_vec.y *= DIR_VEC_DAMP;
					dir_vec.z *= DIR_VEC_DAMP;
			  	
					float w_z = acc_vec.z;

					if( w_z < 0f){
						w_z = -w_z;
					}
										
					w_z = 1f - (w_z * w_z);
					
					if( 0f < w_z){
						dir_vec.x += w_z*acc_vec.x;		// weight
						dir_vec.y += w_z*acc_vec.y;		// weight
					}
					
					
					dir_vec.z = 0f;
					
			
			
				// sample analyzing
		
					dir_speed_max *= DIR_SPEED_DAMP;
					w_z = Mathf.Sqrt( 
						dir_vec.x*dir_vec.x
						+
						dir_vec.y*dir_vec.y
						+
						dir_vec.z*dir_vec.z
					);
					
					
					do{
						if(w_z < DIR_SPEED_MIN){
							break;
						}
						if(w_z <= dir_speed_max){
							break;	
						}
						dir_speed_max = w_z;
						w_z = 1f/w_z;
						
						// record
						dir_nrm.x = w_z*dir_vec.x;
						dir_nrm.y = w_z*dir_vec.y;
						dir_nrm.z = w_z*dir_vec.z;
						
						dir_nrm_pass_count = 0;
						mNunGestureDir = dir_nrm;
											
						break;
					}while(true);
	sample_collecting:
					dir_nrm_pass_count++;
					
					// X dimension
					mAccNunBuff[mNunGestureIdx].x = acc.x;
					
					// Y dimension
					mAccNunBuff[mNunGestureIdx].y = acc.y;
					
					// Z dimension
					mAccNunBuff[mNunGestureIdx].z = acc.z;
					
					mNunGestureIdx++;	
		
					if( mNunGestureIdx >= BUFFER_CNT){
						// Unlike the WiiMote pass, the flags are cleared here, before the end wait
						// below runs.
						CheckTypeOfGesture();
						mGestureProcessed = true;
						mNunchukGestureInProgress = false;
						break;
					}
						yield return 0;
					acc = WiiInput.GetControllerState(inControllerNum).nunchuk.acceleration;
				}while(true);
			
	is_gesture_end:
				// check trigger to end
				if( ACC_TRIGGER_THRESHOLD >= acc.magnitude){
					mTempCoNunCnt ++;
					if(
						(mTempCoNunCnt >= 1)
					){

						mGestureProcessed = true;
						   mNunchukGestureInProgress = false;
					}
				}
				else{
					mTempCoNunCnt = 0;
					yield return 0;
					acc = WiiInput.GetControllerState(inControllerNum).nunchuk.acceleration;
					goto is_gesture_end;
				}
				break;
				
			}while(true);
				
			yield break;
		}while(true);
    }
	
	public System.Collections.IEnumerator GestureRecognize(uint inControllerNum){
		do{
			// Runs one WiiMote pass and then one Nunchuk pass, forwarding each yielded value, and
			// then finishes. Recognizing again needs a new enumerator.
			for( IEnumerator e = GestureRecognizeWiiMote(inControllerNum); e.MoveNext();) yield return e.Current;
			for( IEnumerator e = GestureRecognizeNunChuck(inControllerNum); e.MoveNext();) yield return e.Current;
			yield break;
		}while(true);
	}
      
	private static void NonImplementedGestureRec()
	{
		
	}

	/// <summary>
	/// Sets the tracked direction to a default of +x and zeroes both recorded directions and all
	/// shared filter state. last_acc restarts at zero until a trigger sets it.
	/// </summary>
	private void init_sample(){
			mWiiGestureDir = mNunGestureDir = Vector3.zero;
			dir_nrm.x = 1f;
			dir_nrm.y = 0f;
			dir_nrm.z = 0f;
			dir_nrm_pass_count = 0;
			dir_speed_max = 0f;
			
			dir_vec.z = 0f;
			dir_vec.y = 0f;
			dir_vec.x = 0f;
			acc_vec.z = 0f;
			acc_vec.y = 0f;
			acc_vec.x = 0f;
			last_acc.z = 0f;
			last_acc.y = 0f;
			last_acc.x = 0f;
	}
	
	private void work_sample(){
			Vector3 acc;
			float w_z;

			// Replays the stored remote samples from newest to oldest through the same direction
			// tracking, updating only mWiiGestureDir.
			for(int i = mWiiGestureIdx; --i >= 0;){

				// Prev test
				dir_nrm_pass_count++;
				acc = mAccWiiBuff[i];
				
				// An in-range axis takes its step from the raw difference. An out-of-range axis
				// repeats the previous step damped by 0.6 instead: a previous step of 0.5 adds 0.3
				// to the last value.
				if( (acc.x >= -ACC_MAX)
					&&
					(acc.x <= ACC_MAX)
					){
					acc_vec.x = acc.x - last_acc.x;
				}
				else{
					// damp1
					acc.x = (acc_vec.x *= ACC_DAMP);
					acc.x += last_acc.x;
				}
					
				if( (acc.y >= -ACC_MAX)
					&&
					(acc.y <= ACC_MAX)
					){
					acc_vec.y = acc.y - last_acc.y;
				}
				else{
					// damp1
					acc.y = (acc_vec.y *= ACC_DAMP);
					acc.y += last_acc.y;
				}

				if( (acc.z >= -ACC_MAX)
					&&
					(acc.z <= ACC_MAX)
					){
					acc_vec.z = acc.z - last_acc.z;
				}
				else{
					// damp1
					acc.z = (acc_vec.z *= ACC_DAMP);
					acc.z += last_acc.z;
				}
					
				last_acc = acc;

				dir_vec.x *= DIR_VEC_DAMP;
				dir_vec.y *= DIR_VEC_DAMP;
				dir_vec.z *= DIR_VEC_DAMP;
			
				w_z = acc_vec.z;
				if( w_z < 0f){
					w_z = -w_z;
				}
												
				w_z = 1f - (w_z * w_z);
				
				if( 0f < w_z){
					dir_vec.x += w_z*acc_vec.x;		// weight
					dir_vec.y += w_z*acc_vec.y;		// weight
				}
				
				
				dir_vec.z = 0f;
				
		
		
			// sample analyzing
				dir_speed_max *= DIR_SPEED_DAMP;
				w_z = Mathf.Sqrt( 
					dir_vec.x*dir_vec.x
					+
					dir_vec.y*dir_vec.y
					+
					dir_vec.z*dir_vec.z
				);
				

				
				do{
					if(w_z < DIR_SPEED_MIN){
						break;
					}
					if(w_z <= dir_speed_max){
						break;	
					}
					dir_speed_max = w_z;
					w_z = 1f/w_z;
					
					// record
					dir_nrm.x = w_z*dir_vec.x;
					dir_nrm.y = w_z*dir_vec.y;
					dir_nrm.z = w_z*dir_vec.z;
					
					dir_nrm_pass_count = 0;
					mWiiGestureDir = dir_nrm;
										
					break;
				}while(true);
				
			}
		
	}
	
	/// <summary>
	/// Debug readout of the recognizer's state, with raw acceleration read from controller 0 only,
	/// drawn in a 600 by 500 label at (300, 50).
	/// </summary>
	public void OnGUI()
	{
		GUI.skin.label.normal.textColor = Color.black;
        UnityEngine.WiiRemote temp = UnityEngine.WiiInput.GetControllerState(0);
		Rect LabelPosition = new Rect(300, 50, 600, 500);
		UnityEngine.GUI.Label(LabelPosition, " GestureDir : " + this.mWiiGestureDir + "\n NunDir : " + this.mNunGestureDir + "\n NunGesProg : " + this.mNunchukGestureInProgress + "\n WiiGesPro : " + this.mMoteGestureInProgress+ "\n TempWii : " + this.mTempCoWiiCnt + "\n TempNun: " + this.mTempCoNunCnt + "\nNunIdx : " + this.mNunGestureIdx + "\nWiiIdx : " + this.mWiiGestureIdx + "\nRemote : " + temp.acceleration + "\n nun : " + temp.nunchuk.acceleration);
	}
}
