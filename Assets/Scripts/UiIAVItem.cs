/*
 * Contract for a listed item: name, icon, id, lock, state, Load.
 */
using UnityEngine;

public interface UiIAVItem
{		
	bool pAssetsPending { get; set; }
	bool pIsLocked { get; }
	string pName { get; }
	Texture pIcon { get; }
	int pItemId { get; }
	AvPart.State pState { get; }
	
	void Load();
}
