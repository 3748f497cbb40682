/*
 * A BtnOK click tells the UiProfiles component on the same object that setup is done, then the
 * base class handles every click.
 */
using UnityEngine;

public class UiPopBackGround : UiInterface
{
	private UiProfiles mProfileScript;
	
	public override void Start()
	{
		mProfileScript = (UiProfiles)gameObject.GetComponent(typeof(UiProfiles));
	}

	public override void ProcessClicked (UiItem inItem)
	{
		if (inItem.GetName() == "BtnOK")
		{
			mProfileScript.ProfileSetupDone();
		}

		base.ProcessClicked(inItem);
	}
}
