/*
 * Plays a ring effect that grows from minRingScale to maxRingScale while fading from maxAlpha to
 * minAlpha over duration units of game time, then returns its object to SimpleObjectPool.
 * Initialize records the ring's base scale, clears the counter and calls OnReset. OnReset stores
 * the money values, computes the scale and alpha ranges, and sets the ring to full scale and
 * minimum alpha. Each Update advances the effect through OnUpdateRingScale, but only while the
 * game state is GAME_ON.
 */
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

public class VFXMoneyPack_Ring : MonoBehaviour
{
    public GameObject icon;
    public GameObject ring;

    public float maxRingScale = 1f;
    public float minRingScale = 0.25f;
    public float minAlpha = 0f;
    public float maxAlpha = 1f;
    private float ringScaleDistance;
    private float ringAlphaDistance;

    private float moneyPopupFlagValue;
    private float moneyCounterPerTurn;

    private float currentMoneyAmount;
    private float maxMoneyAmount;

    private const float pi = 3.1415925f;
    private float sa = 1;
    private Vector3 ringInitLocalScale = Vector3.one;

    private float moneyCounter = 0;
    public float basicSpeed = 1;
    public int duration = 5;

    public void DisableMeshRenderer()
    {
        // Passing true includes inactive children, so renderers under disabled objects are
        // switched as well.
        MeshRenderer[] meshRenderers = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);

        for (int i = 0; i < meshRenderers.Length; ++i)
        {
            meshRenderers[i].enabled = false;
        }
    }

    public void EnableMeshRenderer()
    {
        MeshRenderer[] meshRenderers = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);

        for (int i = 0; i < meshRenderers.Length; ++i)
        {
            meshRenderers[i].enabled = true;
        }
    }

    void Update()
    {
        OnUpdate();
    }

    public void Initialize()
    {
        ringInitLocalScale = ring.transform.localScale;
        moneyCounter = 0;

        OnReset(0f, 0f, 0f, 0f);
    }

    public void OnUpdate()
    {
        if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
        {
            return;
        }

        OnUpdateRingScale(basicSpeed*TimeManager.Instance.deltaTime);
    }

    public void OnReset(float maxMoneyAmount, float currentMoneyAmount, float moneyPopupFlagValue, float moneyCounterPerTurn)
    {
        this.maxMoneyAmount = maxMoneyAmount;
        this.currentMoneyAmount = currentMoneyAmount;
        this.moneyPopupFlagValue = moneyPopupFlagValue;
        this.moneyCounterPerTurn = moneyCounterPerTurn;

        // These ranges are set only here, so OnReset, either directly or through Initialize, must
        // run before OnUpdateRingScale.
        ringScaleDistance = maxRingScale - minRingScale;
        ringAlphaDistance = maxAlpha - minAlpha;

        _UpdateAlpha_Ring(minAlpha);

        _UpdateScale_Ring(maxRingScale);
    }

    public void CreateVFX()
    {
    }

    /// <summary>
    /// Stores the per-turn value and logs it together with the counter's ratio to
    /// moneyPopupFlagValue. The per-frame step in OnUpdate comes from basicSpeed.
    /// </summary>
    public void OnUpdateRingSpeed(float moneyCounterPerTurn)
    {
        this.moneyCounterPerTurn = moneyCounterPerTurn;
        Debug.Log("moneyCounterPerTurn: " + moneyCounterPerTurn);
        Debug.Log("VFXMoneyPack: " + moneyCounter / moneyPopupFlagValue);
    }

    public void OnUpdateRingScale(float counterPerTurn)
    {
        moneyCounter += counterPerTurn;
        currentMoneyAmount += counterPerTurn;

        // Progress is the counter divided by duration, clamped to 0–1. With default ranges,
        // duration 5 and basicSpeed 1, after 2.5 time units progress is 0.5, giving alpha 0.5 and
        // scale 0.625; at 5 the scale reaches 1 and the object is recycled.
        float duration_scaled = moneyCounter / duration;

        duration_scaled = Mathf.Clamp(duration_scaled, 0f, 1f);

        float alpha_ring = (1f - duration_scaled) * ringAlphaDistance + minAlpha;
        float mask_ring = (duration_scaled) * ringScaleDistance + minRingScale;

        _UpdateScale_Ring(mask_ring);
        _UpdateAlpha_Ring(alpha_ring);

        if (mask_ring >= maxRingScale || alpha_ring <= 0f)
        {
            SimpleObjectPool.Instance.RecycleObject(gameObject);
        }
    }

    private float _GetDynamicScale(float scaleRatio)
    {
        // Maps a ratio onto half a sine wave: with sa at 1, a ratio of 0 gives 1, 0.5 gives 0.5,
        // and 1 gives 0.
        float radian = (scaleRatio * pi) + (pi / 2);
        float newScaleRatio = (Mathf.Sin(radian) + sa) / 2f;

        return newScaleRatio;
    }

    private void _UpdateAlpha_Icon(float iconAlpha)
    {
        Material material = icon.GetComponent<MeshRenderer>().material;
        Color color = material.color;
        material.color = new Color(color.r, color.g, color.b, iconAlpha);
    }

    private void _UpdateAlpha_Ring(float ringAlpha)
    {
        Material material = ring.GetComponent<MeshRenderer>().material;
        // Only the alpha channel is replaced; the material's RGB stays unchanged.
        Color color = material.color;
        material.color = new Color(color.r, color.g, color.b, ringAlpha);
    }

    private void _UpdateScale_Ring(float ringScale)
    {
        Vector3 newScale = new Vector3(ringInitLocalScale.x * ringScale, ringInitLocalScale.y * ringScale, ringInitLocalScale.z * ringScale);

        ring.transform.localScale = newScale;
    }
}
