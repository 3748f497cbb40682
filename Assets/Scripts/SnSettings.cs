// How a sound plays: the channel pool it uses, its priority (a higher number gives way first) and whether it sounds at the listener.
[System.Serializable]
public class SnSettings
{
	public string _Pool = "DEFAULT_POOL";
	public int _Priority = 0;
	public bool _FollowListener = false;
}
