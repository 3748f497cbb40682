using UnityEngine;

public class ProfileDisplayDataExt
{
	public ProfileDisplayDataExt()
	{
    }
}
