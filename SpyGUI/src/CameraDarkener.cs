/*
 * Passes every image this camera renders through DarkenerMaterial, handing Ratio to the shader's
 * _darkenerRatio before each blit.
 */
using UnityEngine; 

public class CameraDarkener : MonoBehaviour
{
    public Material DarkenerMaterial;

    public float Ratio = 1f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        DarkenerMaterial.SetFloat("_darkenerRatio", Ratio);
        Graphics.Blit(source, destination, DarkenerMaterial);
    }
}
