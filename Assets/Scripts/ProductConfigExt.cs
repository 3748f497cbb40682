/*
 * An empty class with a no-argument constructor and no members.
 */
using UnityEngine;

public class ProductConfigExt
{
	public ProductConfigExt()
	{
	}
}
