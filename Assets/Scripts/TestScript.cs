/*
 * Debug driver: keys 1 and 2 send PlayCountdown and PlayTimesUp to the object named PfCountdown3D,
 * passing Handler to be called back.
 */
using UnityEngine;
using System.Collections;

public class TestScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	void Handler() {
		Debug.Log("EVENT DONE!!");
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp("1")) {
			// Find returns null if no object has that name, and SendMessage then throws.
			GameObject countDown = GameObject.Find("PfCountdown3D");
			countDown.SendMessage("PlayCountdown", new Countdown.EventDelegate(Handler));
		}
		
		if (Input.GetKeyUp("2")) {
			GameObject countDown = GameObject.Find("PfCountdown3D");
			countDown.SendMessage("PlayTimesUp", new Countdown.EventDelegate(Handler));
		}
	}
	
	IEnumerator LoopAnimSequence() {
		while (true) {
			Debug.Log("Play IDLE!");
			animation.CrossFade("SkateIdle", 0.3f);
			animation["SkateIdle"].speed = 0.2f;
			// Length is at normal speed, so at 0.2 five lengths is about one pass; the duck wait
			// likewise covers one pass at 0.1.
			yield return new WaitForSeconds(animation["SkateIdle"].length * 5);
			Debug.Log("Play DUCK!");
			animation.CrossFade("SkateDuck", 1);
			animation["SkateDuck"].speed = 0.1f;
			yield return new WaitForSeconds(animation["SkateDuck"].length * 10);			
		}
	}	
}
