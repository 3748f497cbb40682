/*
 * Base for the football games. It finds and sets up the player's avatar, names the player, spawns
 * extra attacker clones and their shadows by difficulty, and plays tackle, start and low-time
 * feedback. SetPlayerName uses mAvatar, so InitCommon must run first. Derived games must override
 * IsTackled, which defenders poll each frame.
 */
using UnityEngine;

public class FootballCommon : GameInstance 
{
	public class RestartEvent : GameInstance.InputEvent
	{	
		/// <summary>
		/// Matches EVENT_ID_RESTART.
		/// </summary>
		public override int pEventID{ get { return -1;}}
	}
	
	public int _MaxAI = 4;
	public int _MaxAI_DM = 6;
	public int _MaxAI_DH = 8;
	public float _RumbleDuration = 0.2f;
	
	public AudioClip _SndGameStart;
	public AudioClip _SndGameOver;
	public AudioClip _SndTimeLow;
	public AudioClip _SndTackled;
	
	public int _LowTime = 5;
	
	public const int EVENT_ID_RESTART = -1;
	
	protected AvAvatar mAvatar;
	protected string mCurAnim = "";
	
	protected SnIChannel mSndChannel;
	
	protected void InitCommon(string inAvatarName)
	{
		GameObject avObject = null;
		avObject = gameObject.transform.FindChild(inAvatarName).gameObject;
		
		UtDebug.Assert(avObject != null," Avatar data not found");
		
		if(PlayerManager.pInstance != null)
		{
			PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			data.InitAvatar(avObject);
		}
		
		mAvatar  = (AvAvatar)avObject.GetComponent("AvAvatar");
		// Clearing this static halts movement in every TargetController until it is set again.
		TargetController.mUpdate = false;	
	}
	
	protected void SetPlayerName()
	{		
		// The default name uses a one-based player number, and player data replaces it when
		// present.
		string playerName = "Player: " + (mControllerNum+1);
		
		if(PlayerManager.pInstance != null)
		{
			PlayerData data = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
			
			playerName = data.GetPlayerName();
		}
		
		SetPlayerName(playerName);
		
		// Appending the controller number keeps different players' avatars distinct by name.
		mAvatar.name = mAvatar.name + mControllerNum;
		
		UtDebug.Assert(mScoringInstance != null,
			" Game score instance not found!!");
		
		mScoringInstance.ResetScore();		
	}
	
	protected bool IsCurrentAnimationEnded()
	{
		UtDebug.Assert( mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + " is in different part try setting the AnimEvent!");	
		return (mAvatar.pAnimation[mCurAnim].normalizedTime > 1.0f);
	}
	
	protected void PlayAnimation(string inAnimName, WrapMode inWrapMode)
	{
		if(mCurAnim == inAnimName)
		{
			return;	
		}		
		
		mCurAnim = inAnimName;
		mAvatar.PlayAnim(inAnimName, inWrapMode);	
	}
	
	protected bool CheckAnimationTime(float inTime)
	{
		UtDebug.Assert( mAvatar.pAnimation[mCurAnim] != null, " Animation " + mCurAnim + " is in different part try setting the AnimEvent!");	
		// inTime is a fraction of one play. For example, 0.5 becomes true once the clip is past
		// halfway.
		return (mAvatar.pAnimation[mCurAnim].normalizedTime > inTime);
	}
	
	public virtual void OnTackle(GameObject inObject)
	{
		WiiManager.RumbleWiiMote(	(int)mControllerNum, _RumbleDuration);
		
		PlaySFXSound(_SndTackled, "Pool2");
	}
	
	public virtual bool IsTackled()
	{
		// Derived games must answer this; the base asserts and reports no tackle.
		UtDebug.Assert(false," Must be override by derived class");
		return false;
	}
	
	protected virtual void SetupGame(int inSceneAttacker)
	{
		if(GameManager.mDifficulty == GameManager.Difficulty.MEDIUM)
		{	
			_MaxAI = _MaxAI_DM;
		}
		else if(GameManager.mDifficulty == GameManager.Difficulty.HARD)
		{	
			_MaxAI = _MaxAI_DH;
		}
		
		int numAi2Generate = 0;
		
		// Only the shortfall is cloned. For example, hard difficulty with 3 attackers in the scene
		// clones 5, named PfAttacker3 through PfAttacker7, and with as many or more already
		// present none are made.
		if(_MaxAI > inSceneAttacker)
		{
			numAi2Generate = _MaxAI - inSceneAttacker;
		}
		
		GameObject shadowAIPrefab = null;
		GameObject shadowAIParent = null;
		
		if(this.gameObject.transform.Find("Shadow/attacker0") != null)
		{
			shadowAIParent = gameObject.transform.Find("Shadow").gameObject;
			shadowAIPrefab = gameObject.transform.Find("Shadow/attacker0").gameObject;
		}
		
		GameObject attacker = gameObject.transform.Find("PfAttacker0").gameObject;
		
		for(int i = 0; i < numAi2Generate; ++i)
		{
			// Clones spawn 10000 units below the origin, out of sight.
			GameObject go = Instantiate(attacker, 
			            	Vector3.up*-10000.0f, attacker.transform.rotation) as GameObject;
							
			go.name = "PfAttacker" + (inSceneAttacker+i);
			
			go.transform.parent = this.gameObject.transform;
			
			// Shadows are made only when the Shadow/attacker0 template exists.
			if(shadowAIPrefab == null)
			{
				continue;
			}
			
			GameObject shadow = Instantiate(shadowAIPrefab, 
			        	shadowAIPrefab.transform.position, shadowAIPrefab.transform.rotation) as GameObject;									
		
			shadow.transform.parent = shadowAIParent.transform;
			
			BlobToObject blob = shadow.GetComponent(typeof(BlobToObject)) as BlobToObject;
			
			// Links each shadow to its attacker clone.
			blob._ShadowObject = go;
		}
	}
	
	public override void OnCountdownEnded()
	{
		PlaySFXSound(_SndGameStart);
		SetLowTime(_LowTime);
	}
	
	protected void PlaySFXSound(AudioClip inClip)
	{
		if(inClip == null)
		{
			return;	
		}
		
		// Keeps this channel in mSndChannel, which the pooled overload below does not do.
		mSndChannel = SnChannel.Play(inClip, "SFX_Pool", 0	, true);	
	}
	
	protected void PlaySFXSound(AudioClip inClip,string pool)
	{
		if(inClip == null)
		{
			return;	
		}
		
		SnChannel.Play(inClip, pool, true);
	}
	
	public override void OnTimeLow()
	{
		PlaySFXSound(_SndTimeLow);
	}
}
