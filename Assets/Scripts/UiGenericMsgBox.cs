/*
 * A plain message box whose only behaviour is setting the text and interactivity of its TxtDialog
 * item.
 */
using UnityEngine;

// Create a generic message box
public class UiGenericMsgBox : UiInterface
{
	//---------------------------------------------------------------
	public void SetText(string inText, bool interactive)
	{
		UiText text = (UiText)FindItem("TxtDialog");
		text.SetText(inText);
		text.SetInteractive(interactive);
	}
}
