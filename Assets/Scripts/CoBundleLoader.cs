// Typed loads of one named asset from a loaded bundle.
using UnityEngine;

public static class CoBundleLoader
{
	public static AudioClip LoadAudioClip(RsBundle inBundle, string inName)
	{
		return inBundle.Load(inName, typeof(AudioClip)) as AudioClip;
	}

	public static Texture LoadTexture(RsBundle inBundle, string inName)
	{
		return inBundle.Load(inName, typeof(Texture)) as Texture;
	}

	public static GameObject LoadGameObject(RsBundle inBundle, string inName)
	{
		return inBundle.Load(inName, typeof(GameObject)) as GameObject;
	}
}
