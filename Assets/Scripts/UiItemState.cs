// Visual state of a UI item.
public enum UiItemState
{
	NORMAL,
	HIGHLIGHT,
	CLICKED,
}
