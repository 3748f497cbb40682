using UnityEngine;

/// <summary>
/// Reusable class to handle obstacle collision
/// </summary>
public class Obstacle : MonoBehaviour {
	
	
	/// <summary>
	/// The send collision with.
	/// </summary>
	public bool 	_SendCollisionWith 	= false;
	
	/// <summary>
	/// The force collision. If True will force collision even if the object colliding with doesnt have Avatar in its name
	/// </summary>
	public bool 	_ForceCollision 	= false;
	
	
	GameObject 		mParent		= null;
	
	public GameObject pParent
	{
		get {return mParent;}
		set {mParent = value;}
	}
	
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name='collision'>
	/// Collision.
	/// </param>
	private void OnTriggerEnter(Collider collision) 
	{
		if(_ForceCollision || collision.gameObject.name.Contains("Avatar"))
			OnObstacleCollided(collision.gameObject);
	}
	
	/// <summary>
	/// Sends a call back indicating the Obstacle Collision
	/// </summary>
	protected void OnObstacleCollided(GameObject iGameObject)
	{
		if(!_SendCollisionWith)
		{	
			if (pParent != null)
				pParent.SendMessage("OnObstacleCollided", this.gameObject);
			else
		 		transform.root.SendMessage("OnObstacleCollided",this.gameObject);
		}
		else if(_SendCollisionWith)
		{
			GameObject[] comps = new GameObject[2];
			
			comps[0] = this.gameObject;
			comps[1] = iGameObject;
			
			if (pParent != null)
				pParent.SendMessage("OnObstacleCollided", comps);
			else
			 	transform.root.SendMessage("OnObstacleCollided", comps);
		}
	}
}
