/*
 * Tracks whether the pinball is inside the start marker and forwards its trigger contacts to the
 * root object by SendMessage, so that the root handles the resets, the target hits and the
 * scoring.
 */
using UnityEngine;

public class PBBallBehaviourScript : MonoBehaviour 
{

	bool mIsPinBallAtStartPosition = false;

	public bool pIsPinBallAtStartPosition
	{
		get{return mIsPinBallAtStartPosition;}
		set{mIsPinBallAtStartPosition = value;}
	}

	void OnTriggerExit(Collider collider)
	{
		string name = collider.gameObject.name;
		
		if(name == "StartMarker")
		{
			mIsPinBallAtStartPosition = false;
		}
		else if(name == "OneWayBox")
			collider.isTrigger = false;
	}
	

	void OnTriggerEnter(Collider other) 
	{				
		string name = other.gameObject.name;
		
		if(name == "StartMarker")
		{
			transform.root.gameObject.SendMessage("ResetOneWayTrigger");
			mIsPinBallAtStartPosition = true;
		}			
		else if(name == "BottomWellTrigger")
			transform.root.gameObject.SendMessage("ResetPinBallPosition");
		else if(name.Contains("PfTarget"))
			transform.root.gameObject.SendMessage("TargetCollided", other.transform);
		else if(name.Contains("Target"))
		{
			// Names containing PfTarget are matched first and only send TargetCollided; any other
			// name containing Target also sends UpdateScore.
			transform.root.gameObject.SendMessage("TargetCollided", other.transform);
			transform.root.gameObject.SendMessage("UpdateScore", other.gameObject);
		}
	}
}
