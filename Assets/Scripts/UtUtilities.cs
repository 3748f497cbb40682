// Scene helpers: ground height under a point and render settings applied to every renderer of a hierarchy.
using UnityEngine;

public static class UtUtilities
{
	public static float GetGroundHeight(Vector3 inPos, float inMaxDist)
	{
		RaycastHit hit;
		// Casts straight down from inPos for up to inMaxDist. Negative infinity means no hit,
		// which callers can tell apart from any real height.
		if (Physics.Raycast(inPos, -Vector3.up, out hit, inMaxDist))
			return hit.point.y;
		return float.NegativeInfinity;
	}

	public static void SetObjectCastShadow(Transform inObject, bool inCast)
	{
		// GetComponentsInChildren includes the root object's own renderers, so the root is
		// affected too.
		foreach (Renderer r in inObject.GetComponentsInChildren(typeof(Renderer)))
			r.castShadows = inCast;
	}

	public static void SetObjectReceiveShadow(Transform inObject, bool inReceive)
	{
		foreach (Renderer r in inObject.GetComponentsInChildren(typeof(Renderer)))
			r.receiveShadows = inReceive;
	}

	public static void SetObjectSelfLite(Transform inObject, bool inSelfLit)
	{
		// Every material on every renderer under inObject, the root included, gets the same
		// shader.
		Shader shader = Shader.Find(inSelfLit ? "Self-Illumin/Diffuse" : "Diffuse");
		foreach (Renderer r in inObject.GetComponentsInChildren(typeof(Renderer)))
		{
			foreach (Material m in r.materials)
				m.shader = shader;
		}
	}

	public static void SetObjectTexture(GameObject inObject, int inMaterialIndex, Texture inTexture)
	{
		foreach (Renderer r in inObject.GetComponentsInChildren(typeof(Renderer)))
		{
			// Renderers with no material at inMaterialIndex are skipped. The texture is set on
			// "_MainTex" of the materials returned by r.materials.
			if (inMaterialIndex < r.materials.Length)
				r.materials[inMaterialIndex].SetTexture("_MainTex", inTexture);
		}
	}
}
