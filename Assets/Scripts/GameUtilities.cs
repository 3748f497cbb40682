/*
 * Static gameplay helpers that share no state. They compute a launch velocity that reaches a
 * target under gravity, and test whether a point lies in a vertical slice of a cylinder using the
 * wrapped angle from AngleDiff. They also split a rebound impulse between two bodies, swap the
 * shader on every child renderer, and toggle legacy particle emitters, including a coroutine built
 * on the three-argument SetParticleEmit. The rest append animation event entries and switch
 * off-screen skinning updates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUtilities
{
	public const bool FORCE_DISABLE_PARTICLE_FOR_BUILD = false;

	//================================================================================
	// shoot an object and predict its required initial velocity vector
	//--------------------------------------------------------------------------------

	public static Vector3 PredictVelocity( Vector3 inTargetPos, Vector3 inStartPos, float inSpeed ) {
		Vector3 displacement = inTargetPos-inStartPos;
		float distance = displacement.magnitude;

		// Flight time works out to 1/inSpeed whatever the distance: with inSpeed 2 and distance
		// 10, velocity is 20 and time is 0.5. If the points coincide, distance and velocity are
		// zero and time becomes NaN.
		float velocity = distance * inSpeed;
		float time = distance / velocity;
		// Subtracting gravity times half the flight time cancels the drop, so v*t + g*t²/2 lands
		// exactly on the target. With g = (0,-9.81,0) and t = 0.5, the vector gains 2.45 upward.
		Vector3 axis = displacement.normalized * velocity - (Physics.gravity * (time/2.0f));
		return axis;	
	}

	/// <summary>
	/// Same calculation as the overload above, but it also hands back the flight time, so callers
	/// can schedule arrival.
	/// </summary>
	public static Vector3 PredictVelocity( Vector3 inTargetPos, Vector3 inStartPos, float inSpeed, out float time) {
		Vector3 displacement = inTargetPos-inStartPos;
		float distance = displacement.magnitude;

		float velocity = distance * inSpeed;
		time = distance / velocity;
		Vector3 axis = displacement.normalized * velocity - (Physics.gravity * (time/2.0f));
		return axis;	
	}

	//================================================================================
	// check if a point is within a arc object
	//--------------------------------------------------------------------------------		
	public static bool IsPointWithinArc ( Vector3 inArcCentre, float inArcRadius, float inArcHeight, float inArcForwardAngle, float inArcAngleDist, Vector3 inPoint )
	{
		Vector3 distVec = inPoint - inArcCentre;
		// The height check uses the absolute vertical offset, so the region reaches inArcHeight
		// both above and below the centre.
		if ( Mathf.Abs(distVec.y) > inArcHeight ) {
			return false;
		}

		// From here the test runs in the XZ plane, and it compares squared lengths so no square
		// root is needed.
		distVec.y = 0;
		float sqDist = distVec.sqrMagnitude;
		if ( sqDist > ( inArcRadius*inArcRadius ) ) {
			return false;
		}

		// Atan2(x, z) measures radians from +Z toward +X, in [-π, π]. inArcForwardAngle must use
		// the same convention to satisfy AngleDiff's asserts.
		float angle = Mathf.Atan2( distVec.x, distVec.z );
		float angleDiff = AngleDiff ( inArcForwardAngle, angle );
		// inArcAngleDist is a half-width and the bound is strict. With forward 0 and half-width
		// π/4, the point (1,0,1) lies at exactly π/4 and is rejected.
		return Mathf.Abs(angleDiff) < inArcAngleDist;
	}

	public static float AngleDiff ( float inStartAngle, float inEndAngle )
	{
		UtDebug.Assert( ( inStartAngle >= -Mathf.PI && inStartAngle <= Mathf.PI ), " Start angle invalid!!");	
		UtDebug.Assert( ( inEndAngle >= -Mathf.PI && inEndAngle <= Mathf.PI ), " End angle invalid!");	

		// With both inputs in [-π, π] the raw difference lies in [-2π, 2π], so one correction of
		// 2π brings it back to [-π, π]. For example, start 3 and end -3 gives -6 + 2π ≈ 0.28.
		float diffAngle = inEndAngle - inStartAngle;

		if ( diffAngle > Mathf.PI )
		{
			diffAngle -= ( 2 * Mathf.PI );
		}

		if ( diffAngle < -Mathf.PI )
		{
        	diffAngle += ( 2 * Mathf.PI );
		}

		return diffAngle;
	}

	//================================================================================
	// collision resultant velocity
	//--------------------------------------------------------------------------------	
	public static void CollisionVelocities ( Vector3 position1, Vector3 position2, Vector3 velocity1, Vector3 velocity2, float mass1, float mass2, out Vector3 resultantVelocity1, out Vector3 resultantVelocity2 )
	{
		Vector3 impact = velocity1 - velocity2;
		// The impulse acts along the unit line from body 2 toward body 1.
		Vector3 direction = ( position1 - position2 ).normalized;

		Debug.Log ( "Impact = " + impact + " 0 " + direction );

		float impactDotDirection = Vector3.Dot ( impact, direction );

		// change the angular degree between -pi/2 to pi/2(collision effect)
		if ( impactDotDirection < 0 )
		{
			// Taking the absolute value means body 1 is always pushed away from body 2, whether
			// the bodies are approaching or separating.
			impactDotDirection = -impactDotDirection;
		}

		// The impulse magnitude is sqrt(|dot| * m1 * m2). With masses 1 and 1 and dot 4 it is 2,
		// and each velocity changes by 2. Masses must be nonzero because they are divisors below.
		direction = direction * Mathf.Sqrt ( impactDotDirection * mass1 * mass2 );

		// Equal and opposite impulses keep the total momentum m1*v1 + m2*v2 unchanged.
		resultantVelocity1 = velocity1 + ( direction / mass1 );
		resultantVelocity2 = velocity2 - ( direction / mass2 );
	}

	//================================================================================
	// shader setup
	//--------------------------------------------------------------------------------
	public static bool ApplyTransparentShader( GameObject inObject, uint inPlayerIdx, float inOpacity )
	{
		UtDebug.Assert( inObject != null, " GameObject in null!!");

		bool lLoaded = false;

		// Keep, won't show any asset problems outside game play
		lLoaded = (PlayerManager.pInstance == null);
		// During gameplay the shader is applied only once this player's avatar parts are
		// initialized. The return value tells the caller whether it ran.
		if ( PlayerManager.pInstance != null )
		{
			PlayerData pPlayerData = PlayerManager.pInstance.pPlayers[(int)inPlayerIdx];
			AvatarData lPlayerAvatarData = pPlayerData.pProfileData.pAvatarParts;
			lLoaded = lPlayerAvatarData.pIsInitialized;
		}

		if (lLoaded)
		{
			ApplyShader( inObject, inOpacity, "Transparent/Diffuse" );
		}
		return lLoaded;
	}

	public static void ApplyShader( GameObject inObject, float inOpacity, string inShaderName )
	{
		Shader lShader = Shader.Find( inShaderName );
		// Each renderer's material is replaced with a per-renderer instance, so other objects
		// sharing the asset keep their look. Opacity goes into the alpha of a white _Color.
		Component[] component = inObject.GetComponentsInChildren( typeof( Renderer ) );
		for ( int j=0; j<component.Length; j++ )
		{
			if (((Renderer)component[j]).gameObject.name == "polySurface2" ||
				((Renderer)component[j]).gameObject.name == "PfBoxingGloveL")
				continue;
			((Renderer)component[j]).material.shader = lShader;
			((Renderer)component[j]).material.SetColor( "_Color",  new Color( 1, 1, 1, inOpacity ) );
		}
	}

	//=======================================================
	// Play Effects
	//------------------------------------------------------------------------
	public static void SetParticleEmit( GameObject inObject, bool inEnable ) 
	{
		if ( inObject == null )
		{
			UtDebug.Log(" ERROR :: object is NULL ");
			return;
		}

		// Turning emission off also removes particles already alive, so the effect vanishes at
		// once.
		Component[] particleEmitters = inObject.GetComponentsInChildren( typeof( ParticleEmitter ) );
		foreach ( ParticleEmitter particleEmitter in particleEmitters )
		{
			particleEmitter.emit = inEnable;
			if ( !inEnable )
			{
				particleEmitter.ClearParticles();
			}
		}
	}
	
	public static void SetParticleEmit( GameObject inObject, bool inEnable, bool inClearParticle ) 
	{
		if ( inObject == null )
		{
			UtDebug.Log(" ERROR :: object is NULL ");
			return;
		}

		// Live particles are cleared only when inClearParticle is false and kept when it is true.
		Component[] particleEmitters = inObject.GetComponentsInChildren( typeof( ParticleEmitter ) );
		foreach ( ParticleEmitter particleEmitter in particleEmitters )
		{
			particleEmitter.emit = inEnable;
			if ( !inClearParticle )
			{
				particleEmitter.ClearParticles();
			}
		}
	}
	
	/// <summary>
	/// Must be run with StartCoroutine. It moves the effect, emits for iTime seconds, then stops
	/// without clearing particles. A null or destroyed object does nothing.
	/// </summary>
	public static IEnumerator SetParticleEmit( GameObject iParticle, Vector3 iPosition, float iTime ) 
	{
		if ( iParticle )
		{
			iParticle.transform.position = iPosition;
			SetParticleEmit( iParticle, true, true );
			yield return new WaitForSeconds( iTime );
			SetParticleEmit( iParticle, false, true );
		}
	}
	
	//=====================================================
	// Anim Events
	//------------------------------------------------------------------------
	public static void RegisterAnimEvent( AvAvatar initiator, GameObject target, string bonePart, string animName, int eventId, float normTime )
	{
		GameObject bonePartObj;

		// An empty bone part means the event component is looked up on the avatar's root object.
		if ( string.IsNullOrEmpty(bonePart) )
		{
			bonePartObj = initiator.gameObject;
		}
		else
		{
			bonePartObj = initiator.transform.FindChild( bonePart ).gameObject;
		}

		AvAvatarAnim animEvents = (AvAvatarAnim)bonePartObj.GetComponent( "AvAvatarAnim" );

		AnimData animData = new AnimData();

		animData._ID = eventId;
		// The event time is the clip length scaled by normTime: a 2-second clip at 0.5 fires at 1
		// second.
		animData._Time = bonePartObj.animation[animName].length * normTime;

		// An existing entry for the same animation just gains another time. Otherwise a new entry
		// that calls OnAnimEvent on target is appended. Both arrays grow by one element on each
		// call.
		foreach ( AvAvatarAnimEvent animEvent in animEvents._Events )
		{
			if ( animEvent._Animation == animName )
			{
				System.Array.Resize( ref animEvent._Times, animEvent._Times.Length+1 );
				animEvent._Times[animEvent._Times.Length-1] = animData;
				return;
			}
		}

		AvAvatarAnimEvent newAnimEvent = new AvAvatarAnimEvent();

		newAnimEvent._Parent = initiator.gameObject;
		newAnimEvent._Animation = animName;
		newAnimEvent._Function = "OnAnimEvent";
		newAnimEvent._Target = target;

		newAnimEvent._Times = new AnimData[1];
		newAnimEvent._Times[0] = animData;

		System.Array.Resize( ref animEvents._Events, animEvents._Events.Length+1 );
		animEvents._Events[animEvents._Events.Length-1] = newAnimEvent;
	}
	
	//=====================================================
	// optimization turn off update of animation while character is off screen
	//------------------------------------------------------------------------
	
	public static void SetUpdateOffScreen( GameObject inObject, bool inUpdate )
	{
		if ( inObject == null )
		{
			UtDebug.Log(" ERROR :: object is NULL ");
			return;
		}

		// Sets the flag on every skinned mesh renderer under the object, so the whole character's
		// meshes follow the same setting.
		Component[] skinnedMeshes = inObject.GetComponentsInChildren( typeof( SkinnedMeshRenderer ) );
		foreach ( SkinnedMeshRenderer skinnedMesh in skinnedMeshes )
		{
			skinnedMesh.updateWhenOffscreen = inUpdate;
		}
	}

}
