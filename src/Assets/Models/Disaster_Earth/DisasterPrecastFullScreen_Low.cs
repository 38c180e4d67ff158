/*
 * Sets up a low-cost full-screen disaster effect by building a post-process material whose color
 * and precomputed tone come from a material loaded from Resources. Start finds the sky, earth and
 * 3D UI cameras by scene path and attaches helper components to the earth and UI cameras. It sends
 * the sky and earth renders into one screen-sized temporary texture and gives a second one to both
 * helpers. DestroyManual undoes this and needs Start to have run first.
 */
using UnityEngine;

public class DisasterPrecastFullScreen_Low : MonoBehaviour
{
	public string MatPath = "Prefabs/Materials/m_Disaster_Precast_Low";
    public Material EarthPostMat, Material;
    public Camera m_Camera_Sky, m_Camera_Earth, m_Camera_UI_3D;
    public RenderTexture FullRT, FullRTTwo;

    /// <summary>
    /// Keeps the divisions below finite for gray input (zero chroma) or lightness of exactly 0 or
    /// 1.
    /// </summary>
    private float Epsilon = 1e-10f;
    /// <summary>
    /// Maps hue in 0..1 to a fully saturated color: H=0 gives R=1, G=0, B=0, which is red.
    /// </summary>
    Color HUEtoRGB( float H )
    {
        float R = Mathf.Clamp01( Mathf.Abs( H * 6 - 3 ) - 1 );
        float G = Mathf.Clamp01( 2 - Mathf.Abs( H * 6 - 2 ) );
        float B = Mathf.Clamp01( 2 - Mathf.Abs( H * 6 - 4 ) );
        return new Color( R, G, B );
    }

    /// <summary>
    /// Returns hue in r, chroma in g and the largest channel in b, using two swaps to find the max
    /// and the hue offset.
    /// </summary>
    Color RGBtoHCV(Color RGB)
    {
        Color P = ( RGB.g < RGB.b ) ? new Color( RGB.b, RGB.g, -1.0f, 2.0f / 3.0f )
                                            : new Color( RGB.g, RGB.b, 0.0f, -1.0f / 3.0f );
        Color Q = ( RGB.r < P.r ) ? new Color( P.r, P.g, P.a, RGB.r )
                                    : new Color( RGB.r, P.g, P.b, P.r );

        float C = Q.r - Mathf.Min( Q.a, Q.g );
        float H = Mathf.Abs( ( Q.a - Q.g ) / ( 6 * C + Epsilon ) + Q.b );

        return new Color( H, C, Q.r );
    }

    Color RGBtoHSL(Color RGB)
    {
        Color HCV = RGBtoHCV( RGB );

        // Max minus half the chroma equals (max+min)/2.
        float L = HCV.b - HCV.g * 0.5f;

        float S = HCV.g / ( 1 - Mathf.Abs( L * 2 - 1 ) + Epsilon );
        return new Color( HCV.r, S, L );
    }

    private void Start()
    {
        Material = Resources.Load<Material>( MatPath );
        EarthPostMat = new Material( Shader.Find( "Custom/Disaster/Precast_Earth" ) );
        EarthPostMat.color = Material.color;
        Color HSL = RGBtoHSL( EarthPostMat.GetColor( "_Color" ) );
        // Hue color centered on mid-gray and scaled by saturation, so a gray source color gives
        // zero tone.
        Color Tone =
            (HUEtoRGB( HSL.r ) - new Color( 0.5f, 0.5f, 0.5f )) * HSL.g;
        EarthPostMat.SetColor( "_PreCalcData", Tone );

        m_Camera_Sky = GameObject.Find( "CameraObject/CameraContainer/SkyCamera" ).GetComponent<Camera>();
        m_Camera_Earth = GameObject.Find( "CameraObject/CameraContainer/EarthCamera" ).GetComponent<Camera>();
        m_Camera_UI_3D = GameObject.Find( "UI/UICamera/earthUICamera" ).GetComponent<Camera>();
        m_Camera_Earth.gameObject.AddComponent<DisasterPrecastEarthCamera_Low>().Mat = EarthPostMat;
        m_Camera_UI_3D.gameObject.AddComponent<DisasterPrecastUITDCamera_Low>();

        // Only FullRT gets a depth buffer, because the cameras render scenes into it.
        FullRT = RenderTexture.GetTemporary( Screen.width, Screen.height, 24 );
        FullRTTwo = RenderTexture.GetTemporary( Screen.width, Screen.height );

        m_Camera_Sky.targetTexture = FullRT;
        m_Camera_Earth.targetTexture = FullRT;

        m_Camera_Earth.gameObject.GetComponent<DisasterPrecastEarthCamera_Low>().FullRT = FullRT;
        m_Camera_Earth.gameObject.GetComponent<DisasterPrecastEarthCamera_Low>().FullRTTwo = FullRTTwo;

        m_Camera_UI_3D.gameObject.GetComponent<DisasterPrecastUITDCamera_Low>().FullRTTwo = FullRTTwo;
    }

    public void DestroyManual()
    {
        DisasterPrecastEarthCamera_Low TheEarth = m_Camera_Earth.GetComponent<DisasterPrecastEarthCamera_Low>();
        if ( null != TheEarth )
        {
            Destroy( TheEarth );
        }

        DisasterPrecastUITDCamera_Low TheUITD = m_Camera_UI_3D.GetComponent<DisasterPrecastUITDCamera_Low>();
        if ( null != TheUITD )
        {
            Destroy( TheUITD );
        }

        // Targets are cleared before the textures are released.
        m_Camera_Sky.targetTexture = null;
        m_Camera_Earth.targetTexture = null;

        RenderTexture.ReleaseTemporary( FullRT );
        RenderTexture.ReleaseTemporary( FullRTTwo );
    }
}
