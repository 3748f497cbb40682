/// <summary>
/// Each frame, while the shared static flag (false by default) is true, releasing the
/// "DumpMemoryStats" button writes memory allocation info.
/// </summary>
public class WiiMemoryStatus : UnityEngine.MonoBehaviour
{
	public static bool mEnabled;

	private void Update()
	{
		if (mEnabled && UnityEngine.Input.GetButtonUp("DumpMemoryStats"))
		{
			UnityEngine.WiiPerf.WriteMemoryAllocationInfo();
		}
	}
}
