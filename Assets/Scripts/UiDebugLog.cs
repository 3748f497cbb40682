/*
 * Keeps a single debug log: the first instance persists across scene loads and registers itself
 * with UtDebug, and any later instance destroys its GameObject.
 */
using UnityEngine;


public class UiDebugLog : UiLog
{
	private static GameObject mObject = null;

	public override void Awake()
	{
		if(mObject != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			base.Awake();
			UtDebug.pLogObject = this.gameObject;

			DontDestroyOnLoad(this.gameObject);
			mObject = this.gameObject;
		}
	}
}
