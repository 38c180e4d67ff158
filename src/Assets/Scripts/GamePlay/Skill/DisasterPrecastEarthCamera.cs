/*
 * After its camera renders, draws two full-screen passes of Mat that sample FullRT into
 * FullRTTwo's colour buffer, then restores the previously active render target.
 */
using UnityEngine;

public class DisasterPrecastEarthCamera : MonoBehaviour
{
    public Material Mat;
    public RenderTexture FullRT, FullRTTwo;

    void OnPostRender()
    {
        RenderTexture old = RenderTexture.active;

        // FullRTTwo has no depth buffer of its own, so FullRT's depth, which the camera just
        // filled, is paired with FullRTTwo's colour.
        Graphics.SetRenderTarget(FullRTTwo.colorBuffer, FullRT.depthBuffer);
        GL.PushMatrix();
        // An orthographic matrix maps 0..1 onto the whole target, so each quad below covers the
        // full screen.
        GL.LoadOrtho();
        
        Mat.SetTexture("_MainTex", FullRT);
        Mat.SetPass(0);
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0, 0);
        GL.Vertex3(0, 0, -1);
        GL.TexCoord2(1, 0);
        GL.Vertex3(1, 0, -1);
        GL.TexCoord2(1, 1);
        GL.Vertex3(1, 1, -1);
        GL.TexCoord2(0, 1);
        GL.Vertex3(0, 1, -1);
        GL.End();

        Mat.SetPass(1);
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0, 0);
        GL.Vertex3(0, 0, -1);
        GL.TexCoord2(1, 0);
        GL.Vertex3(1, 0, -1);
        GL.TexCoord2(1, 1);
        GL.Vertex3(1, 1, -1);
        GL.TexCoord2(0, 1);
        GL.Vertex3(0, 1, -1);
        GL.End();

        GL.PopMatrix();
        // Setting the render target changes RenderTexture.active, so it is put back for whatever
        // renders next.
        RenderTexture.active = old;
    }
}
