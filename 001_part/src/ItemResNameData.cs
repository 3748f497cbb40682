// Names one resource inside a bundle; subclasses load it with its own type and keep it.
using UnityEngine;

[System.Serializable]
public class ItemResNameData
{
	public string _ResName = "";
	public string _ResBundleName = "";

	public virtual Object LoadRes(RsBundle bd)
	{
		return bd.Load(_ResName);
	}
}
