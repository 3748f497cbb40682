/*
 * Plays frame-based texture animations on a button by swapping its texture over time. Play chooses
 * an animation and resets the timer. Update advances the timer by deltaTime times speed and shows
 * the last frame whose start time has been passed. At the end of a pass it either loops by
 * subtracting the length, or holds the last frame and reports OnAnimEnd to mInterface. While an
 * animation plays, SetState is ignored so button state changes cannot replace the frame texture,
 * and Stop puts back the skin's normal texture or the first frame.
 */
using UnityEngine;

public class UiAnim2D : UiButton 
{
	/// <summary>
	/// Animations this item can play, indexed by mPlayingIdx; Initialize fills in any missing
	/// _Times tables on these shared objects.
	/// </summary>
	private UiAnimInfo[] 	mAnimInfo;
	
	private float 		mTimer = 0.0f;
	private float 		mSpeed = 1.0f;
	/// <summary>
	/// Extra passes still allowed. Each completed pass decrements it, and the pass that ends at
	/// zero stops, so 1 plays the animation twice; a negative value never reaches zero and repeats
	/// indefinitely.
	/// </summary>
	private int			mLoopTime  = 0;
	
	/// <summary>
	/// Only moves forward; Play and each loop reset it to 0.
	/// </summary>
	private int 			mCurFrame  = 0;
	/// <summary>
	/// -1 means nothing is playing; SetState, Update and Stop all test this.
	/// </summary>
	private int			mPlayingIdx = -1;
	
	public UiAnim2D(UiItemInfoC uidata)
	{
		mItemInfo = uidata;
		// mItemInfo is uidata itself, so the bitmap is saved before Initialize and written back
		// after it, keeping the configured bitmap whatever Initialize stores there.
		Texture t = uidata._Bitmap;
		Initialize(uidata._AnimInfo, uidata._Pos.x,uidata._Pos.y, uidata._Priority);
		uidata._Bitmap = t;
		// The cast makes the compiler choose the SetData overload for the child-carrying type.
		if (uidata.mHasChild)
			SetData((UiItemInfo) uidata);
		else
			SetData(uidata);

		// Requires at least one animation with at least one frame; that frame is used only when no
		// bitmap was configured.
		if (uidata._AnimInfo[0]._Bitmaps[0] != null && mItemInfo._Bitmap == null)
			SetTexture(uidata._AnimInfo[0]._Bitmaps[0]);

		mItemInfo._Type = UiItemType.ANIM2D;
		
		mItemInfo._Skin = uidata._Skin;
		// SetState is not blocked here because Play has not yet set mPlayingIdx.
		if(mItemInfo._Skin != null)
		{
			GUIStyle s = mItemInfo._Skin.GetStyle("Button");
			if(s.normal.background != null)
			{
				mNormalStyleTexture = s.normal.background;
				mWidth = mNormalStyleTexture.width;
				mHeight = mNormalStyleTexture.height;
			}

			mHLStyleTexture = s.hover.background;
			mClickedStyleTexture = s.active.background;				
			
			SetState(UiItemState.NORMAL, true);			
		}
		else if(uidata._Bitmap != null)
		{
			Texture itexture = uidata._Bitmap;
			mClickedStyleTexture = mHLStyleTexture = mNormalStyleTexture = itexture;
		}
		
		// Play runs last so the skin state above is applied before the playing index starts
		// blocking SetState.
		if(uidata._PlayAtStartIdx >= 0)
			Play(uidata._PlayAtStartIdx, uidata._LoopTimes, 1.0f);
	}
	
	
	
	/// <summary>
	/// The base call reads anims[0]._Bitmaps[0], so an empty first animation fails before the body
	/// runs.
	/// </summary>
	public UiAnim2D(UiAnimInfo[] anims, float px, float py, int priority) : base(anims[0]._Bitmaps[0], px,py, priority)
	{
		if(mItemInfo == null)
			mItemInfo = new UiItemInfoC();
		
		if(anims[0]._Bitmaps[0] != null)
			SetName(anims[0]._Bitmaps[0].name);
		Initialize( anims,  px, py,  priority);
		
		mItemInfo._Type = UiItemType.ANIM2D;
	}
	
	//To allow the inherited class sets the value in UiItemInfo data
	public void Initialize(UiAnimInfo[] anims, float px, float py, int priority)
	{
		// With no first frame, only position and priority are set.
		if(anims[0]._Bitmaps[0] != null)
			base.Initialize(anims[0]._Bitmaps[0], px, py, priority);
		else
			Initialize(px, py, priority) ;

		mAnimInfo = anims;
		
		foreach(UiAnimInfo info in mAnimInfo)
		{
			if(info._Length == 0.0f)
			{
				Debug.LogError( "2D Animation "+info._Name + " length is 0");
			}
			// Example: 4 frames and _Length 1.0 give start times 0, 0.25, 0.5 and 0.75.
			if(info._Times == null || info._Times.Length == 0)
			{
				info._Times = new float[info._Bitmaps.Length];
				for(int i = 0; i < info._Bitmaps.Length; i++)
				{
					info._Times[i] = i*info._Length/info._Bitmaps.Length;
				}
			}
		}
	}
	//Ignore normal state change when the object is being animated
	public override void SetState(UiItemState st, bool forceChange)
	{
		if(mPlayingIdx != -1) return;
		base.SetState(st, forceChange);
	}
	
	
	// Update is called once per frame
	public override void Update () 
	{
		if(!mForceUpdate)
		{
			if(!IsVisible() || IsDisabled()) return;
		}
		
		if(mPlayingIdx != -1)
		{
			// An animation with no frames keeps mPlayingIdx set and only runs the base update.
			if(mAnimInfo[mPlayingIdx]._Bitmaps.Length == 0)
			{
				base.Update();
				return;
			}
				
			mTimer += Time.deltaTime*mSpeed;
			//Check if reach the end of the anim
			if(mTimer >= mAnimInfo[mPlayingIdx]._Length)
			{
				//Stop if loop time equal to 0
				if (mLoopTime == 0)
				{
					// mPlayingIdx is cleared before OnAnimEnd, so the callback sees nothing
					// playing and can start another animation. The early return skips base.Update
					// for this frame.
					SetTexture(mAnimInfo[mPlayingIdx]._Bitmaps[mAnimInfo[mPlayingIdx]._Bitmaps.Length - 1]);
					int id = mPlayingIdx;
					mPlayingIdx  = -1;
					mInterface.OnAnimEnd(this, id);
					return ;
				}
				else
				{
					// Whole lengths are subtracted so a long frame lands inside the right pass.
					// Example: length 1.0, timer 2.3 and 3 loops leave timer 0.3 and 1 loop. The
					// length check stops an endless loop when _Length is zero or negative.
					while (true)
					{
						if (mTimer <= mAnimInfo[mPlayingIdx]._Length || mAnimInfo[mPlayingIdx]._Length <= 0.0f)
							break;
						mLoopTime --;
						mTimer -= mAnimInfo[mPlayingIdx]._Length;
					}
					mCurFrame = 0;
				}	
						
			}
			if(mAnimInfo[mPlayingIdx]._Times == null || mAnimInfo[mPlayingIdx]._Times.Length == 0)
			{
				Debug.LogError("Anim2D Time array of ["+GetName()+"] generated again , num frames = "+mAnimInfo[mPlayingIdx]._Bitmaps.Length);
				mAnimInfo[mPlayingIdx]._Times = new float[mAnimInfo[mPlayingIdx]._Bitmaps.Length];
				for(int i = 0; i < mAnimInfo[mPlayingIdx]._Bitmaps.Length; i++)
				{
					mAnimInfo[mPlayingIdx]._Times[i] = i*mAnimInfo[mPlayingIdx]._Length/mAnimInfo[mPlayingIdx]._Bitmaps.Length;
				}
			}
			// Example: times 0, 0.25, 0.5, 0.75 and timer 0.6 move from frame 0 past 1 to 2, then
			// stop because 0.75 >= 0.6.
			while (mCurFrame < mAnimInfo[mPlayingIdx]._Bitmaps.Length - 1)
			{
				if (mAnimInfo[mPlayingIdx]._Times[mCurFrame+1] >= mTimer)
					break;
				mCurFrame ++;
			}
			SetTexture(mAnimInfo[mPlayingIdx]._Bitmaps[mCurFrame]);
		}
		
		base.Update();
	}
	
	/// <summary>
	/// An unknown name does nothing; with duplicate names the first match plays.
	/// </summary>
	public void Play(string aname, int loopTimes, float speed)
	{
		int i, n = mAnimInfo.Length;
		for(i = 0; i < n; i++)
		{
			if(mAnimInfo[i]._Name == aname)
			{
				Play(i, loopTimes, speed);
				return;
			}
		}
	}
	
	/// <summary>
	/// aid is not range-checked here.
	/// </summary>
	public void Play(int aid, int loopTimes, float speed)
	{
		mLoopTime = loopTimes;
		mCurFrame = 0;
		mPlayingIdx = aid;
		mSpeed = speed;		
		mTimer = 0.0f;
		
	}
	
	/// <summary>
	/// Unlike reaching the end of an animation, Stop does not call OnAnimEnd.
	/// </summary>
	public void Stop()
	{
		//Reset style texture
		if(mItemInfo._Skin  != null)
		{
			SetTexture(mNormalStyleTexture);
		}
		
		//Reset 2d texture to first frame of animation
		if(mAnimInfo!= null && mPlayingIdx < mAnimInfo.Length && mPlayingIdx >= 0 && mAnimInfo[mPlayingIdx] != null && mAnimInfo[mPlayingIdx]._Bitmaps.Length > 0)
		{
			SetTexture(mAnimInfo[mPlayingIdx]._Bitmaps[0]);
						
		}		
		
		mPlayingIdx = -1;
	}
	
	public int GetCurrAnimID()
	{
		return mPlayingIdx;
	}
	
	/// <summary>
	/// Returns "" when nothing plays or the index is out of range.
	/// </summary>
	public string GetCurrAnimName()
	{
		if(mPlayingIdx != -1)
		{
			if(mPlayingIdx < mAnimInfo.Length)
				return mAnimInfo[mPlayingIdx]._Name;
			else
			{
				Debug.LogError( "ERROR: Animation index "+mPlayingIdx+" out of range!!");
			}
		}
		
		return "";
	}	
	
}
