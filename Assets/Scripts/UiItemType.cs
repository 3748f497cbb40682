// Kind of UI item; UiItem.CreateItem makes the matching UiItem subclass from it.
public enum UiItemType
{
	NA,
	NORMAL,
	BITMAP,
	BUTTON,
	TOGGLE,
	TEXT,
	EDITBOX,
	ANIM2D,
	MOVIE,
	SLIDERBAR,
	ITEM3D,
}
