using System.Xml.Serialization;
using UnityEngine;

public class ScoreListExt
{
	public ScoreListExt()
	{
    }
}
