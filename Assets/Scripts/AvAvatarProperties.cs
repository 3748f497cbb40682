/*
 * Holds avatar settings set in the inspector: flags, a default skin, names of parts to skip, gear
 * objects, and three gear sets.
 */
using System;
using UnityEngine;


/// <summary>
/// Serializable lets Unity show and save these fields nested inside the AvAvatarProperties
/// inspector.
/// </summary>
[Serializable]
public class AvAvatarScubaProperties
{
	public GameObject _Tank;
	public GameObject _Mask;
	public GameObject _LShoe;
	public GameObject _RShoe;
}

public class AvAvatarProperties : MonoBehaviour
{
	public bool _Primary;
	public bool _Modifiable;
	public bool _UseOpacity;
	
	public Texture _DefaultSkin;
	
	public string[] _DontLoadParts;

	public GameObject _WaterWingL;
	public GameObject _WaterWingR;
	
	public GameObject _NavTarget;
	public GameObject _NavArrow;
	
	public GameObject _BlobShadow;
	
	
	public GameObject _JetPack;
	public GameObject _Manta;
	
	/// <summary>
	/// One type serves all three gear sets, and each set groups a tank, a mask and two shoes.
	/// </summary>
	public AvAvatarScubaProperties _Scuba;
	public AvAvatarScubaProperties _DiveSuit;
	public AvAvatarScubaProperties _MantaRay;
	
	public float _Opacity = 1.0f;
	
	
	void Awake()
	{
		if (_BlobShadow != null)
		{
							
		}
	}
}
