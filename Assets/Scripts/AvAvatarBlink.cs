/*
 * Makes a character blink by swapping the "_MainTex2" texture on a renderer found by
 * AvPart.Geometry.FindRenderer, using two timers that alternate between closed and open.
 */
using UnityEngine;

public class AvAvatarBlink : MonoBehaviour 
{
	public Texture _EyesOpen;
	public Texture _EyesClosed;
	public float _BlinkLength = 0.1f;
	
	Renderer mRenderer = null;
	
	float mEndBlink = 0.0f;
	/// <summary>
	/// It starts at zero, so the first Update with a renderer starts a blink at once.
	/// </summary>
	float mNextBlink = 0.0f;
	
	void Awake()
	{
		mRenderer = AvPart.Geometry.FindRenderer(transform);
	}
	
	void Update()
	{		
		if ( mRenderer == null )
			return;
		
		// NOTE: This is currently checking to see if the material has a 2nd tex set. 
		if ( Time.time > mNextBlink ) // blink
		{
			mEndBlink = Time.time + _BlinkLength;
			// Example: at Time.time 10 with length 0.1, the eyes reopen after 10.1 and the next
			// blink starts between 11.1 and 16.1.
			mNextBlink = mEndBlink + Random.Range(1.0f, 6.0f);
			
			if (mRenderer.material.HasProperty("_MainTex2"))
				mRenderer.material.SetTexture("_MainTex2", _EyesClosed);
			
		}
		else if ( Time.time > mEndBlink ) // finish blink
		{
			if (mRenderer.material.HasProperty("_MainTex2"))
				mRenderer.material.SetTexture("_MainTex2", _EyesOpen);
			// This keeps the reopen branch from running again before the next blink, so the open
			// texture is set once per blink.
			mEndBlink = mNextBlink;
		}
	}
}
