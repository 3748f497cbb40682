// Zero-based controller numbers, as mControllerNum holds them.
public enum ControllerNumber
{
	ONE
}
