// A panel registered with its parent interface (component named _ParentInterfaceName on the same object): hidden until the parent's item _OpenBtnName is clicked.
using System;

public class UiPopup : UiInterface
{
	public string _ParentInterfaceName;
	public string _OpenBtnName;

	[NonSerialized] public UiItem mOpenItem;

	public override void Start()
	{
		UiInterface parentInt = (UiInterface)gameObject.GetComponent(_ParentInterfaceName);
		mOpenItem = parentInt.FindItem(_OpenBtnName);
		parentInt.AddPopup(this);
	}
}
