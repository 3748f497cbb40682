using System.Xml.Serialization;
using UnityEngine;

public class ProfileDataExt
{
	public ProfileDataExt()
	{
    }
}
