using UnityEngine;

public partial class AvPart
{
	public partial class Geometry
	{
		// The renderer of a part instance: on the instance itself or on one of its direct
		// children. Deeper children are bones, and other parts hang from them.
		public static Renderer FindRenderer(Transform inInstance)
		{
			Renderer r = inInstance.GetComponent(typeof(Renderer)) as Renderer;
			foreach (Transform child in inInstance)
			{
				if (r != null)
				{
					break;
				}
				r = child.GetComponent(typeof(Renderer)) as Renderer;
			}
			return r;
		}
	}
}
