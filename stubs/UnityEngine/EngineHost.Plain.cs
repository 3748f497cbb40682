// Stand-in engine host, its plain part (not the real engine): resets the static state of the math and presentation types.
namespace UnityEngine
{
	public static partial class EngineHost
	{
		// what a ray (and how far it goes) hits, as the host decides; null: nothing (Reset: nothing is hit)
		public static System.Func<Ray, float, Collider> Raycast;

		static partial void ResetPlain()
		{
			Raycast = null;
			Random.seed = 0;
			GUI.Reset();
			RenderSettings.ambientLight = new Color();
		}
	}
}
