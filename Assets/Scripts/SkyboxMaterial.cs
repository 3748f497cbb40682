/*
 * At start, replaces the scene skybox with _SkyboxMaterial when one is assigned.
 */
using UnityEngine;

public class SkyboxMaterial : MonoBehaviour
{
    public Material _SkyboxMaterial = null;

    void Start()
    {
        if (_SkyboxMaterial != null)
        {
            RenderSettings.skybox = _SkyboxMaterial;
        }
    }
}
