// Names one resource inside a bundle; subclasses load it with its own type and keep it.
using UnityEngine;

[System.Serializable]
public abstract class ItemResNameData
{
	public string _ResName = "";
	public string _ResBundleName = "";

	public abstract Object LoadRes(RsBundle bd);
}
