/*
 * Base class for a two-part bat-and-catch game instance: it keeps the scene references (avatar,
 * ball, ball shadow, trail) that subclasses drive through the GameState values, and publishes the
 * Action names as its input event names. InitAvatar picks the batting or catching avatar child,
 * binds it to a kiosk player when PlayerManager exists, otherwise uses the scene avatar directly,
 * and then resets the avatar to a stopped, input-disabled state. SearchAndReferenceCommon must run
 * before ShowBallTrail(bool), which reads mBall. InitAvatar must run before IsBallBehind, which
 * reads mAvatarTransform.
 */
using System.Collections;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

public class BBallParent : GameInstance
{
    [System.Serializable]
    public sealed class CommonSounds
    {
        public AudioClip _Pitch = null;
        public AudioClip _SwingBat = null;
        public AudioClip _CountDown = null;
    };

    /// <summary>
    /// Input event carrying one Action; it defaults to END when none is given, and its internal
    /// constructor limits creation to this assembly.
    /// </summary>
    public class ActionEvent : GameInstance.InputEvent
    {
        private Action mAction = Action.END;

        internal ActionEvent( Action inAction )
        {
            mAction = inAction;
        }

        public Action pAction { get { return mAction; } }
    }

    public enum GameState
    {
        NONE,
        THROWING,
        PITCHING,
        SWINGING,
        CATCHING,
        ENDGAME,
        ERROR
    }

    /// <summary>
    /// Relative paths through the character joint hierarchies to a point near each hand, for use
    /// with child lookups by path.
    /// </summary>
    protected const string BRAVILIX_LEFT_WRIST = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J/L_Thmb01_J/L_BelowPalm";
    protected const string BRAVILIX_RIGHT_WRIST = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_ForArm_J/R_Wrst_J/R_Mid01_J";
    protected const string AVATAR_RIGHT_WRIST = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/R_Clav_J/R_Bic_J/R_Elb_J/R_Wrst_J/R_Tmb01_J/R_BelowPalm";
    protected const string AVATAR_LEFT_WRIST = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_Wrst_J/L_Tmb01_J/L_BelowPalm";
    
    public bool _IsRightHanded = true;   
    public CommonSounds _CommonSounds = null;

    protected Vector3 mOrgBallPos = Vector3.zero;
    protected Quaternion mOrgBallRotation = Quaternion.identity;
    protected Vector3 mOrgAvatarPos = Vector3.zero;
    protected Quaternion mOrgAvatarRotation = Quaternion.identity;
    protected AvAvatar mAvatar = null;
    protected AvAvatar mBravilixBurke = null;
    protected Transform mBall = null;
    protected Transform mBat = null;
    protected Transform mAvatarTransform = null;
    protected TrailRenderer mParticleTrail = null;
    protected Transform mBallBlobShadow = null;
    protected bool mGameOver = false;
    protected GameState mState = GameState.NONE;
    protected int mRotationVal = 1;
    protected Action mAction = Action.END;
    
    protected GameState mTempState = GameState.NONE;

	/// <summary>
	/// END must stay last because pEventNames uses its integer value as the count of real actions
	/// and casts each index below it back to an Action.
	/// </summary>
	public enum Action
	{
        CATCHRIGHT, 
        CATCHLEFT,
        THROW, 
        SWING,
        END		
	}

    public override string[] pEventNames
    {
        get
        {
            // With the four actions before END, numEnum is 4 and the result is CATCHRIGHT,
            // CATCHLEFT, THROW, SWING in that order.
            int numEnum = (int)Action.END;
            string[] lNames = new string[numEnum];
            for (int ctr = 0; ctr < numEnum; ++ctr)
                lNames[ctr] = ((Action)ctr).ToString();

            return lNames;
        }
    }

    /// <summary>
    /// Binds the kiosk player for this controller to the avatar child without storing mAvatar or
    /// renaming it. The child must still carry its base name, so this has to run before InitAvatar
    /// renames it; a missing child makes lAvatarTransform null and the .gameObject access throws.
    /// </summary>
    protected void PreInitAvatar( bool isBatting )
    {
        if ( PlayerManager.pInstance != null )
        {
            string lAvatarName = isBatting ? "PfAvatarBaseballBat" : "PfAvatarBaseballCatch";
            Transform lAvatarTransform = null;

            PlayerData lPlayer = PlayerManager.pInstance.pPlayers[ (int) mControllerNum ];

            lAvatarTransform = gameObject.transform.FindChild( lAvatarName );
            lPlayer.InitAvatar( lAvatarTransform.gameObject );
        }
    }

    protected void InitAvatar( bool isBatting )
    {
        string lAvatarName = isBatting ? "PfAvatarBaseballBat" : "PfAvatarBaseballCatch";
        Transform lAvatarTransform = null;

        if ( PlayerManager.pInstance != null )
        {
            PlayerData lPlayer = PlayerManager.pInstance.pPlayers[ (int) mControllerNum ];

            lAvatarTransform = gameObject.transform.FindChild( lAvatarName );
            lPlayer.InitAvatar( lAvatarTransform.gameObject );
            mAvatar = lPlayer.mAvatar;

            SetPlayerName( lPlayer.GetPlayerName() );
            // A left-handed profile overrides the inspector value of _IsRightHanded with false;
            // otherwise it becomes true.
            _IsRightHanded = ( lPlayer.pProfileData.pLeftHanded ) ? false : true;
        }
        else
        {
            // Non-kiosk experience
            lAvatarTransform = gameObject.transform.FindChild( lAvatarName );
            mAvatar = lAvatarTransform.GetComponent("AvAvatar") as AvAvatar;
            // Controller 0 is labelled "Random 0", controller 1 "Random 1".
            SetPlayerName( "Random " + mControllerNum );
        }
        
        // After this rename, a later lookup by the base name on this object no longer finds the
        // child.
        lAvatarTransform.name = lAvatarName + mControllerNum;

        // Make sure the required initial state is intact after the avatar has been initialized.
        mAvatar.pState = AvAvatarState.STOPPED;
        mAvatar.pSubState = AvAvatarSubState.STARTING;
        mAvatar.pInputEnabled = false;

        // Taken from the avatar's pObject rather than from the child found above, so IsBallBehind
        // measures from that object.
        mAvatarTransform = mAvatar.pObject.transform;
    }

    protected void SearchAndReferenceCommon()
	{
        // Every call clears the score, so calling it again mid-game loses the current score.
        mScoringInstance.ResetScore();
        mBallBlobShadow = gameObject.transform.FindChild( "BlobShadows/PfBlobToBall" );
        mBall = gameObject.transform.FindChild( "PfBaseBall" );
	}

    protected void CleanUp()
    {
        SnChannel.StopAll();
    }

    /// <summary>
    /// Projects the avatar-to-ball vector onto the avatar's forward axis; only a negative result
    /// counts as behind, so a ball exactly to the side returns false. Example: forward (0,0,1) and
    /// ball offset (0,0,-2) give -2, so the result is true.
    /// </summary>
    protected bool IsBallBehind( Transform ball )
    {
        Vector3 forward = mAvatarTransform.TransformDirection( Vector3.forward );
        Vector3 direction = ball.rigidbody.transform.position - mAvatarTransform.position;
        float val = Vector3.Dot( forward, direction );
        return (val < 0) ? true : false;
    }
    
    /// <summary>
    /// Only the UiCursorManager component is disabled; the cursor object stays active, and a
    /// missing object or component is skipped.
    /// </summary>
    protected void DisableCursorManager()
	{
		GameObject cursor = GameObject.Find("PfCursorManager");
       	if(cursor != null)
        {
			UiCursorManager cur = cursor.GetComponent("UiCursorManager") as UiCursorManager;
			if(cur != null)
			{
				cur.enabled = false;
			}
		}
	}

    /// <summary>
    /// Toggles the trail under any given object, not just mBall, and leaves mParticleTrail
    /// unchanged.
    /// </summary>
    protected void ShowBallTrail(Transform obj, bool show)
    {
        TrailRenderer trail = (TrailRenderer)obj.transform.FindChild("PfPrtRunningTrail").GetComponent(typeof(TrailRenderer));
        trail.enabled = show; 
        trail.gameObject.active = show; 
    }

    /// <summary>
    /// Caches the trail found under mBall in mParticleTrail each time.
    /// </summary>
    protected void ShowBallTrail( bool show )
    {
        mParticleTrail = (TrailRenderer)mBall.transform.FindChild( "PfPrtRunningTrail" ).GetComponent( typeof(TrailRenderer) );
        mParticleTrail.enabled = show; 
        mParticleTrail.gameObject.active = show;    
    }


    /// <summary>
    /// A null particle object is ignored.
    /// </summary>
    protected void EmitParticles( GameObject particleObject, bool isEmit )
    {
        if ( particleObject != null )
        {
            GameUtilities.SetParticleEmit( particleObject, isEmit );
        }
    }
}
