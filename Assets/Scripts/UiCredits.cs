/*
 * Makes the close button interactive on Start. Clicking it disables the credits and credits-scroll
 * components, which are found through the scene objects "PfUiCredits" and "PfUiCreditsScroll", and
 * the click is then passed to the base handler.
 */
using UnityEngine;

/*****************************************************************
 * UiCredits
 *****************************************************************/
public class UiCredits : UiInterface
{	
	[System.NonSerialized]
	public UiCreditsScroll mScroll;
	
	void Start ()
	{
		UiItem closeBtn = FindItem ("CloseBtn");
		closeBtn.SetInteractive (true);
	}

	public override void ProcessClicked (UiItem item)
	{
		if (item.GetName () == "CloseBtn") {
			EndScroll ();
		}

		base.ProcessClicked (item);
	}
	
	public override void Update ()
	{
		base.Update();
	}
	
	public virtual void EndScroll()
	{
		UiCredits credits = (UiCredits)GameObject.Find("PfUiCredits").GetComponent("UiCredits");
		credits.enabled = false;
		
		UiCreditsScroll scroll = (UiCreditsScroll)GameObject.Find("PfUiCreditsScroll").GetComponent("UiCreditsScroll");
	
		scroll.enabled = false;
	}
	
}
