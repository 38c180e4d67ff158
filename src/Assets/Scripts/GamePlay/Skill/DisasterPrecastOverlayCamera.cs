/*
 * Just before its camera renders, blits FullRT through Material to the screen, binding FullRTTwo
 * as _RT_Earth.
 */
using UnityEngine;

public class DisasterPrecastOverlayCamera : MonoBehaviour
{
    public Material Material;
    public RenderTexture FullRT, FullRTTwo;

    void OnPreRender()
    {
        Material.SetTexture("_RT_Earth", FullRTTwo);
        Graphics.Blit(FullRT, null, Material);
    }
}
