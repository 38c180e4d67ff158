/*
 * Start derives a tint from the precast material's colour and builds a second material for the
 * Earth camera. It then sends the sky, Earth and UI cameras into two temporary screen-sized render
 * textures and attaches helper components that composite them. DestroyManual reverses each of
 * these changes and reads fields that only Start fills, so it must run after Start.
 */
using UnityEngine;

public class DisasterPrecastFullScreen : MonoBehaviour {
    
    public Material EarthPostMat, Material;

    public Camera m_Camera_Sky, m_Camera_Earth, m_Camera_UI, m_Camera_UI_3D, m_Camera_Overlay;
    public CameraClearFlags m_oldUICameraClearFlags;
    public Color m_oldUICameraBackgroundColor;
    public RenderTexture FullRT, FullRTTwo;
    float Epsilon = 1e-10f;

    /// <summary>
    /// Maps a hue in 0..1 to a fully saturated colour. For example, H=0 gives R=|0-3|-1=2, G=2-2=0
    /// and B=2-4=-2, which clamp to pure red. H=1/3 gives (0,1,0).
    /// </summary>
    Color HUEtoRGB(float H)
    {
        float R = Mathf.Abs(H * 6 - 3) - 1;
        float G = 2 - Mathf.Abs(H * 6 - 2);
        float B = 2 - Mathf.Abs(H * 6 - 4);
        return new Color(Mathf.Clamp01(R), Mathf.Clamp01(G), Mathf.Clamp01(B));
    }

    /// <summary>
    /// Packs hue, chroma and max channel into r, g, b by ordering the channels with two
    /// comparisons. For red (1,0,0), P=(1,0,0,0), C=1 and H=0, so the result is (0,1,1). Epsilon
    /// keeps grey, where C=0, from dividing by zero.
    /// </summary>
    Color RGBtoHCV(Color RGB)
    {
        float R = RGB.r; float G = RGB.g; float B = RGB.b;
        Color Q = (G < B) ? new Color(B, G, -1, 2.0f / 3.0f) : new Color(G, B, 0, -1.0f / 3.0f);
        Color P = (R < Q.r) ? new Color(Q.r, Q.g, Q.a, R) : new Color(R, Q.g, Q.b, Q.r);
        float C = P.r - Mathf.Min(P.a, P.g);
        float H = Mathf.Abs((P.a - P.g) / (6 * C + Epsilon) + P.b);
        return new Color(H, C, P.r);
    }

    Color RGBtoHSL(Color RGB)
    {
        Color HCV = RGBtoHCV(RGB);
        // L = max - chroma/2, so red gives L=0.5 and S=1/(1-0)=1.
        float L = HCV.b - HCV.g * 0.5f;
        float S = HCV.g / (1 - Mathf.Abs(L * 2 - 1) + Epsilon);
        return new Color(HCV.r, S, L);
    }

    void Start () {
        Material = Resources.Load<Material>("Prefabs/Materials/m_Disaster_Precast");
        Color Color_c = RGBtoHSL(Material.GetColor("_Color"));
        // Saturation scales the pure hue centred on zero, and the alpha channel cancels to 0. Red
        // gives (0.5,-0.5,-0.5,0), while any grey gives all zeros.
        Color Color_new = (HUEtoRGB(Color_c.r) - new Color(0.5f, 0.5f, 0.5f)) * Color_c.g;
        Material.SetColor("_PreCalcData", Color_new);

        EarthPostMat = new Material(Shader.Find("Custom/Disaster/Precast_Earth"));
        EarthPostMat.color = Material.color;
        EarthPostMat.SetColor("_PreCalcData", Color_new);
        
        m_Camera_Sky = GameObject.Find("CameraObject/CameraContainer/SkyCamera").GetComponent<Camera>();
        m_Camera_Earth = GameObject.Find("CameraObject/CameraContainer/EarthCamera").GetComponent<Camera>();
        m_Camera_UI_3D = GameObject.Find("UI/UICamera/earthUICamera").GetComponent<Camera>();
        m_Camera_UI = GameObject.Find("UI/UICamera").GetComponent<Camera>();
        m_Camera_Overlay = GameObject.Find("CameraObject/CameraContainer/EarthCamera/OverlayCamera").GetComponent<Camera>();
        // The UI camera's clear settings are saved here so that DestroyManual can restore them.
        m_oldUICameraClearFlags = m_Camera_UI.clearFlags;
        m_oldUICameraBackgroundColor = m_Camera_UI.backgroundColor;
        m_Camera_UI.clearFlags = CameraClearFlags.SolidColor;
        m_Camera_UI.backgroundColor = Color.clear;

        m_Camera_Earth.gameObject.AddComponent<DisasterPrecastEarthCamera>().Mat = EarthPostMat;
        m_Camera_Overlay.gameObject.AddComponent<DisasterPrecastOverlayCamera>();
        
        // Only FullRT gets a 24-bit depth buffer, which is why the Earth component borrows
        // FullRT's depth.
        FullRT = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
        FullRTTwo = RenderTexture.GetTemporary(Screen.width, Screen.height);

        // Sky, Earth and UI draw into FullRT and the 3D UI into FullRTTwo. The overlay camera
        // keeps its own target and receives the composite.
        m_Camera_Sky.targetTexture = FullRT;
        m_Camera_Earth.targetTexture = FullRT;
        m_Camera_UI_3D.targetTexture = FullRTTwo;
        m_Camera_UI.targetTexture = FullRT;

        // The components are added before the textures exist, so the textures are handed over
        // here.
        m_Camera_Earth.gameObject.GetComponent<DisasterPrecastEarthCamera>().FullRT = FullRT;
        m_Camera_Earth.gameObject.GetComponent<DisasterPrecastEarthCamera>().FullRTTwo = FullRTTwo;
        
        m_Camera_Overlay.gameObject.GetComponent<DisasterPrecastOverlayCamera>().Material = Material;
        m_Camera_Overlay.gameObject.GetComponent<DisasterPrecastOverlayCamera>().FullRT = FullRT;
        m_Camera_Overlay.gameObject.GetComponent<DisasterPrecastOverlayCamera>().FullRTTwo = FullRTTwo;
    }

    public void DestroyManual()
    {
        var earthPost = m_Camera_Earth.GetComponent<DisasterPrecastEarthCamera>();
        // The components may already be gone, hence the checks.
        if (null != earthPost)
        {
            Destroy(earthPost);
        }
        var overlayPost = m_Camera_Overlay.GetComponent<DisasterPrecastOverlayCamera>();
        if (null != overlayPost)
        {
            Destroy(overlayPost);
        }
        m_Camera_UI.clearFlags = m_oldUICameraClearFlags;
        m_Camera_UI.backgroundColor = m_oldUICameraBackgroundColor;
        // A null target returns each camera to drawing on screen. This must happen before the
        // textures are released below.
        m_Camera_Sky.targetTexture = null;
        m_Camera_Earth.targetTexture = null;
        m_Camera_UI_3D.targetTexture = null;
        m_Camera_UI.targetTexture = null;
        
        RenderTexture.ReleaseTemporary(FullRT);
        RenderTexture.ReleaseTemporary(FullRTTwo);
    }
}
