/*
 * Emits 2D interface particles. UiEmitterData gives random spawn positions, velocities and spawn
 * intervals. UiEmitter copies its template textures into hidden items during Initialize. Each
 * Update then spawns particles by duplicating a random template and attaching ParticleUserData,
 * advances every visible particle, and, if _Destroy is set, destroys its game object once no
 * particle remains. Initialize must run before Update so the template index range is set.
 */
using System;
using UnityEngine;

using qualavex;

[System.Serializable]
public class UiEmitterData
{
	public Vector2 _Position;
	public UiEmitterShape _Shape;
	public Vector2 _Size;
	public bool 	_Emit;
	public float	_MinSize;
	public float	_MaxSize;
	public float	_MinEnergy;
	public float 	_MaxEnergy;
	public float 	_MinEmission;
	public float	_MaxEmission;
	public Vector2 	_Velocity;
	public Vector2	_RndVelocity;
	public bool		_OneShot;
	public bool		_Destroy;
	public float	_MinEmitterRannge;

	public float GetNextSpawnTime()
	{
		// Emission is in particles per second, so a rate of 4 gives a 0.25 second interval.
		return 1.0f/UnityEngine.Random.Range(_MinEmission, _MaxEmission);
	}
	
	private float GetRandomRange(float mx, float mn)
	{
		float halfMx;
		halfMx = mx*0.5f;
		halfMx -= _MinEmitterRannge;
		// The offset lies between _MinEmitterRannge and half the size, with a random sign; size
		// 100 and minimum 10 give 40*rand+10, so 10 to 50 either way.
		float dist = UnityEngine.Random.Range(0.0f, halfMx) + _MinEmitterRannge;
		if (UnityEngine.Random.Range(0, 2) == 0)
			dist = -dist;
		return dist;
	}
	
	public Vector2 GetSpawnPosition()
	{
		// A zero-size emitter spawns every particle at its exact position.
		if (_Size.x == 0.0f && _Size.y == 0.0f)
			return _Position;
		
		Vector2 spawnPos = _Position;
		if (_Shape == UiEmitterShape.Rectangle) {
			spawnPos.x += GetRandomRange(_Size.x, _MinEmitterRannge);
			spawnPos.y += GetRandomRange(_Size.y, _MinEmitterRannge);
		}
		else if (_Shape == UiEmitterShape.Ellipse) {
			spawnPos.x += GetRandomRange(_Size.x, _MinEmitterRannge);
			spawnPos.y += GetRandomRange(_Size.y, _MinEmitterRannge);
		}
		return spawnPos;
	}
	
	public Vector2 GetSpawnVelocity()
	{
		Vector2 spawnVel = _Velocity;
		if (_RndVelocity == Vector2.zero)
			return spawnVel;
		
		// Each axis is shifted by up to plus or minus its random velocity component.
		spawnVel.x += UnityEngine.Random.Range(-_RndVelocity.x, _RndVelocity.x);
		spawnVel.y += UnityEngine.Random.Range(-_RndVelocity.y, _RndVelocity.y);
		return spawnVel;
	}
}



public class UiEmitter : UiInterface
{
	public UiEmitterData _Emitter;
	
	public UiParticleData _Particle;
	public Texture2D[] _Templates;
	public int _NumTemplates;
	
	/// <summary>
	/// mTimer collects frame time until it passes mNextSpawnTime.
	/// </summary>
	float	mTimer;
	float	mNextSpawnTime;
	int 	mStartTemplateIdx;
	
	
	
	public UiEmitter() : base()
	{
	}
	
	public override void Initialize()
	{
		base.Initialize();
		mNextSpawnTime = 0.0f;	// spawn immedately
		
		if (_Templates != null && _Templates.Length > 0) {
			// Templates are added after any existing items, so their indices start at the current
			// count.
			mStartTemplateIdx = GetNumItems();
			_NumTemplates = _Templates.Length;
			UiItem item;
			foreach (Texture2D tex in _Templates) {
				// Templates stay hidden and non-interactive; Update only ages visible items, so
				// templates are never removed.
				item = AddItem(tex, 0, 0, LayerType.Invisible);
				item.SetCenterReg(true);
				item.SetInteractive(false);
				item.SetVisibility(false);
			}
			Debug.Log("Templates are from index " + mStartTemplateIdx + " to " + (mStartTemplateIdx + _NumTemplates));
		}
		else if (_NumTemplates == 0) {
			// Without textures, all existing items serve as templates unless a count was already
			// set.
			mStartTemplateIdx = 0;
			_NumTemplates = GetNumItems();
		}
	}
	
	public void Spawn()
	{
		ParticleUserData ud = new ParticleUserData();
		ud.mPosition = _Emitter.GetSpawnPosition();
		ud.mVelocity = _Emitter.GetSpawnVelocity();
		ud.mAnimColor = _Particle._DoesAnimateColor;
		float lifeSpan = UnityEngine.Random.Range(_Emitter._MinEnergy, _Emitter._MaxEnergy);
		ud.mLifeSpan = lifeSpan;
		ud.mLife = lifeSpan;
		ud.mStartColor = _Particle._StartColor;
		ud.mEndColor = _Particle._EndColor;
		
		// A table with only one entry is ignored, and the start and end colors apply instead.
		if (_Particle._ColorTable.Length > 1)
			ud.mColorTable = _Particle._ColorTable;
		else
			ud.mColorTable = null;
		
		float startScale = UnityEngine.Random.Range(_Emitter._MinSize, _Emitter._MaxSize);
		// A negative start or end scale leaves both scale fields at zero, so ParticleUpdate skips
		// scaling.
		if (_Particle._StartScale >= 0.0f && _Particle._EndScale >= 0.0f) {
			startScale = _Particle._StartScale;
			ud.mStartScale = startScale;
			ud.mEndScale = _Particle._EndScale;
		}

		// Integer Random.Range excludes the upper bound, so the pick stays inside the template
		// range.
		int idx = UnityEngine.Random.Range(mStartTemplateIdx, mStartTemplateIdx + _NumTemplates);
		Debug.LogError("Duplicating idx " + idx);
		UiItem added = DuplicateItem(idx);
		added.SetUserData(ud);
		added.SetVisibility(true);
		added.SetBlendColor(ud.mStartColor);
		added.SetPosition(ud.mPosition.x, ud.mPosition.y);
		if (startScale >= 0.0f)
			added.SetScale(startScale, startScale);
		if (_Particle._RotationMin != 0.0f || _Particle._RotationMax != 0.0f) {
			float startRotation = UnityEngine.Random.Range(_Particle._RotationMin, _Particle._RotationMax);
			added.SetRotation(startRotation, 0.0f, 0.0f);
		}
		if (_Particle._RotationSpeedMin != 0.0f || _Particle._RotationSpeedMax != 0.0f) {
			float startRotationSpeed = UnityEngine.Random.Range(_Particle._RotationSpeedMin, _Particle._RotationSpeedMax);
			added.SetRotateSpeed(startRotationSpeed);
		}
		AddItem(added);
		
		Debug.Log("Spawned " + ud.mPosition + " life = " + ud.mLife);
	}
	
	public override void Update()
	{
		base.Update();
		int idx = 0;
		int i;
		if (_Emitter._Emit) {
			if (_Emitter._OneShot) {
				// One-shot mode spawns a burst whose size is a whole number from min to max
				// emission inclusive, then clears _Emit; the timer loop below still runs in the
				// same frame.
				i = UnityEngine.Random.Range((int)_Emitter._MinEmission, (int)_Emitter._MaxEmission+1);
				for (idx = 0; idx < i; idx++)
					Spawn();
				_Emitter._Emit = false;
			}
			
			mTimer += Time.deltaTime;
			// mNextSpawnTime starts at zero, so the first frame spawns at once; a long frame can
			// spawn several particles.
			while (mTimer >= 0.0f && mTimer > mNextSpawnTime) {
				mTimer -= mNextSpawnTime;
				Spawn();
				mNextSpawnTime = _Emitter.GetNextSpawnTime();
			}
		}
		
		// ok, let's crawl our child list, and make sure it's valid!
		int itemCount = GetNumItems();
		bool removeWhenFinished = true;
		// Walks backward so that items removed during ParticleUpdate do not shift the indices
		// still to be visited.
		for (idx = itemCount-1; idx >= 0; idx--) {
			if (mItems[idx].IsVisible()) {
				UiItemUserData itemUd = mItems[idx].GetUserData();
				if (itemUd != null && itemUd._Index == ParticleUserData.PARTICLETYPEIDX) {
					ParticleUserData pud = (ParticleUserData)itemUd;
					pud.ParticleUpdate();
					removeWhenFinished = false;
				}
			}
		}
		
		// With emission off and nothing spawned yet, no particle is found, so the object is
		// destroyed right away.
		if (removeWhenFinished && _Emitter._Destroy) {
			GameObject.Destroy(this.gameObject);
		}
	}
}
