using UnityEngine;
using System.Xml.Serialization;

public class ProductDataExt
{
    public ProductDataExt()
	{
    }
}
