/*
 * Serializable pairing of a button name with its texture for inspector editing.
 */
using UnityEngine;

[System.Serializable]
public class ButtonImage
{
	public string _ButtonName;
	public Texture2D _ButtonTexture;
}
