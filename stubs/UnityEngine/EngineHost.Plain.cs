// Stand-in engine host, its plain part (not the real engine): resets the static state of the math and presentation types.
namespace UnityEngine
{
	public static partial class EngineHost
	{
		static partial void ResetPlain()
		{
			Random.seed = 0;
			GUI.Reset();
			Gizmos.color = Color.white;
			RenderSettings.ambientLight = RenderSettings.fogColor = new Color();
			RenderSettings.fog = false;
			RenderSettings.fogDensity = 0f;
			RenderSettings.skybox = null;
			AudioListener.pause = false;
		}
	}
}
