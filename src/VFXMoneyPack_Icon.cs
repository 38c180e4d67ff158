using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Utilities;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using System;

/// <summary>
/// Money icon whose shader fill tracks currentMoneyAmount / maxMoneyAmount. It grows by
/// moneyCounterPerTurn per unit of deltaTime while the game is on.
/// </summary>
public class VFXMoneyPack_Icon : MonoBehaviour
{
    public GameObject iconBg;
    public GameObject icon;
    public GameObject iconFg;
    public Animator disappearAnimator;
    public float iconMaskScaleMax = 1.5f;

    private float maxMoneyAmount;
    private float currentMoneyAmount;

    public float maxRingScale = 1f;
    public float minRingScale = 0.25f;
    public float minAlpha = 0f;
    public float maxAlpha = 1f;
    private float ringScaleDistance;
    private float alphaDistance;

    private float moneyPopupFlagValue;
    private float moneyCounterPerTurn;

    private const float pi = 3.1415925f;
    private float sa = 1;
    private Vector3 ringInitLocalScale = Vector3.one;

    private float moneyCounter = 0;
    private float basicSpeed;

    private bool _isShown;

    #region Save & Load
    /// <summary>
    /// Saved keys are the member numbers "0".."3". Reordering or inserting members changes them and
    /// breaks older saves.
    /// </summary>
    private enum SaveLoadItem
    {
        MAXMONEYAMOUNT,
        CURRENTMONEYAMOUNT,
        MONEYCOUNTERPERTURN,
        ISSHOWN
    }

    /// <summary>
    /// All four keys must be present or the lookup throws. The fill is not redrawn here, only on
    /// the next OnUpdateIcon.
    /// </summary>
    public virtual void Deserialize(SerializationContext context, Dictionary<string, object> data)
    {
        maxMoneyAmount = Convert.ToSingle(data[T(SaveLoadItem.MAXMONEYAMOUNT)]);
        currentMoneyAmount = Convert.ToSingle(data[T(SaveLoadItem.CURRENTMONEYAMOUNT)]);
        moneyCounterPerTurn = Convert.ToSingle(data[T(SaveLoadItem.MONEYCOUNTERPERTURN)]);
        _isShown = Convert.ToBoolean(data[T(SaveLoadItem.ISSHOWN)]);

        // An amount of 0 leaves the active state unchanged.
        if (currentMoneyAmount > 0)
        {
            gameObject.SetActive(true);
        }
    }

    public virtual Dictionary<string, object> Serialize(SerializationContext context)
    {
        Dictionary<string, object> newdata = new Dictionary<string, object>
        {
            { T(SaveLoadItem.MAXMONEYAMOUNT), maxMoneyAmount },
            { T(SaveLoadItem.CURRENTMONEYAMOUNT), currentMoneyAmount },
            { T(SaveLoadItem.MONEYCOUNTERPERTURN), moneyCounterPerTurn },
            { T(SaveLoadItem.ISSHOWN), _isShown }
        };

        return newdata;
    }

    private string T(SaveLoadItem item)
    {
        return ((int)item).ToString();
    }
    #endregion

    void Update()
    {
        OnUpdate();
    }

    public void Initialize()
    {
        moneyCounter = 0;

        OnReset(0f, 0f, 0f, 0f);
    }

    public void OnUpdate()
    {
        if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
        {
            return;
        }

        // A rate of zero or less freezes the fill.
        if (moneyCounterPerTurn <= 0)
        {
            return;
        }

        // deltaTime is cut to whole milliseconds: 0.0167 becomes 0.016.
        float interval = Mathf.FloorToInt(TimeManager.Instance.deltaTime * 1000) / 1000f;
        OnUpdateIcon(moneyCounterPerTurn * interval);
    }

    public void OnReset(float maxMoneyAmount, float currentMoneyAmount, float moneyPopupFlagValue, float moneyCounterPerTurn)
    {
        this.maxMoneyAmount = maxMoneyAmount;
        this.currentMoneyAmount = currentMoneyAmount;
        this.moneyCounterPerTurn = moneyCounterPerTurn;

        alphaDistance = maxAlpha - minAlpha;

        _isShown = false;

        // Fill is 1 minus the ratio, so 1 is the empty look. A ratio of 30 out of 120 gives fill
        // 0.75.
        _UpdateIconUV(1f);
    }

    public void OnUpdateRingSpeed(float moneyCounterPerTurn)
    {
        this.moneyCounterPerTurn = moneyCounterPerTurn;
    }

    public void OnUpdateIcon(float counterPerTurn)
    {
        currentMoneyAmount += counterPerTurn;
        float mask_icon = 0;
        // A max of 0 keeps the ratio at 0 and avoids dividing by zero.
        if (maxMoneyAmount > 0f)
        {
            mask_icon = currentMoneyAmount / maxMoneyAmount;
            mask_icon = Mathf.Clamp(mask_icon, 0f, 1f);
        }

        _UpdateIconUV(1f - mask_icon);
    }

    public void OnShowHideIcon(bool isShow, bool isAnimated)
    {
        if (isShow)
        {
            if (this._isShown == false)
            {
                this._isShown = true;

                this.gameObject.SetActive(true);
                this.transform.localScale = Vector3.one;

                this.disappearAnimator.SetBool("isDisappear", false);
            }
        }
        else
        {
            // An animated hide leaves _isShown true and the object active. Only the animator flag
            // changes.
            if (isAnimated)
            {
                if (this._isShown)
                {
                    this.disappearAnimator.SetBool("isDisappear", true);
                }
            }
            else
            {
                // _isShown stays as it was, so after this a show only reactivates once OnReset has
                // cleared it.
                this.gameObject.SetActive(false);
            }
        }
    }

    public void DisableMeshRenderer()
    {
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

    private float _GetDynamicScale(float scaleRatio)
    {
        // sa = 1 maps 0 to 1, 0.5 to 0.5 and 1 to 0 along a cosine curve.
        float radian = (scaleRatio * pi) + (pi / 2);
        float newScaleRatio = (Mathf.Sin(radian) + sa) / 2f;

        return newScaleRatio;
    }

    private void _UpdateMask_Icon(float scale)
    {
        Vector3 scalevect = new Vector3(iconFg.transform.localScale.x, scale, iconFg.transform.localScale.z);
        iconFg.transform.localScale = scalevect;
    }

    private void _UpdateIconUV(float scale)
    {
        int fillAmountId = Shader.PropertyToID("fillAmount");
        // Reading .material gives this renderer its own material instance.
        icon.GetComponent<MeshRenderer>().material.SetFloat(fillAmountId, scale);
    }
}
