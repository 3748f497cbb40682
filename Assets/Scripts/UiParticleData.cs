// Look of the particles a UI emitter spawns: color over life, scale (negative = the emitter's random size) and rotation.
using UnityEngine;

namespace qualavex
{
	[System.Serializable]
	public class UiParticleData
	{
		public bool _DoesAnimateColor = false;
		public Color _StartColor = Color.white;
		public Color _EndColor = Color.white;
		public Color[] _ColorTable = new Color[0];
		public float _StartScale = -1.0f;
		public float _EndScale = -1.0f;
		public float _RotationMin = 0.0f;
		public float _RotationMax = 0.0f;
		public float _RotationSpeedMin = 0.0f;
		public float _RotationSpeedMax = 0.0f;
	}
}
