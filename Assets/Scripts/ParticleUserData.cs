/*
 * Holds the state of one particle as user data on an interface item. The emitter calls
 * ParticleUpdate each frame, which counts life down by frame time and removes the item from its
 * interface once life runs out. Until then it moves the item and blends its color and scale by how
 * much life has been used.
 */
using UnityEngine;

using qualavex;


public class ParticleUserData : UiItemUserData
{
	public Vector2 mPosition;
	public Vector2 mVelocity;
	public float mLifeSpan;
	public float mLife;
	public bool  mAnimColor;
	public Color mStartColor;
	public Color mEndColor;
	public Color[] mColorTable;
	public float mStartScale;
	public float mEndScale;
	
	public static int PARTICLETYPEIDX = 9999;
	
	
	public void ParticleUpdate()
	{
		if (mLife <= 0.0f)
			return;

		float elapsedT = Time.deltaTime;
		mLife -= elapsedT;
		
		if (mLife <= 0.0f) {
			// remove me
			UiInterface inter = _Item.GetInterface();
			inter.RemoveItem(_Item);
			return;
		}
		if (mVelocity.x != 0.0f || mVelocity.y != 0.0f) {
			// move the particle
			mPosition += mVelocity*elapsedT;
			
			
			// The drawn position is cut to whole pixels, while mPosition keeps the fraction so
			// slow movement still adds up.
			_Item.SetPosition((float)((int)mPosition.x), (float)((int)mPosition.y));
		}
		
		if (mAnimColor) {
			// for the first step, let's take a look at color table and see if we're animating using table rather than start/end
			if (mColorTable != null) {
				int tableCount = mColorTable.Length;
				// Example: with three table colors and half the life left, floatIdx is 0.5*2 = 1,
				// so floor and ceil both pick entry 1.
				float floatIdx = (1.0f - mLife / mLifeSpan)*(tableCount - 1.0f);
				float fidx = Mathf.Floor(floatIdx);
				float eidx = Mathf.Ceil(floatIdx);
				float lp = floatIdx - fidx;
				_Item.SetBlendColor(Color.Lerp(mColorTable[(int)fidx], mColorTable[(int)eidx], lp));
			}
			else {
				_Item.SetBlendColor(Color.Lerp(mEndColor, mStartColor, mLife/mLifeSpan));
			}
		}
		if (mStartScale != mEndScale) {
			float curScale = Mathf.Lerp(mEndScale, mStartScale, mLife / mLifeSpan);
			_Item.SetScale(curScale, curScale);
		}
		
	}
}
