/*
 * Just before its camera renders, copies FullRTTwo to the screen without a material.
 */
using UnityEngine;

public class DisasterPrecastUITDCamera_Low : MonoBehaviour
{
    public RenderTexture FullRTTwo;

    void OnPreRender()
    {
        Graphics.Blit(FullRTTwo, null);
    }
}
