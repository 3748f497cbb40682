using System.Xml.Serialization;
using UnityEngine;

public class ScoreListEntryExt
{
    public ScoreListEntryExt()
    {
    }
}
