/*
 * Plays a jeep sound and animation, shows a background image for blackTime seconds, then hides it
 * and calls the caller's callback.
 */
using System;
using System.Collections;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Jeep : UIPanelBase
{
    public GameObject jeep;
    Animator animator;
    public Image bg;
    /// <summary>
    /// Seconds the background stays visible after the animation starts; with the default 1.7,
    /// onAnimOver runs about 1.7 seconds after PlayJeepAnim.
    /// </summary>
    public float blackTime = 1.7f;

    public override UIPanelType GetPanelType()
    {
        return UIPanelType.Jeep;
    }

    public override UITimeType GetTimeType()
    {
        return UITimeType.Normal;
    }

    public override void OnShowPanel()
    {
    }
    public void PlayJeepAnim(Action onAnimOver)
    {
        SoundManager.PlaySFX("hud_jeep");
        bg.gameObject.SetActive(true);
        animator = jeep.GetComponent<Animator>();
        animator.SetTrigger("Play");
        StartCoroutine(CloseBg(onAnimOver));
    }
    private IEnumerator CloseBg(Action onAnimOver)
    {
        yield return new WaitForSeconds(blackTime);
        bg.gameObject.SetActive(false);
        // Called after the fixed wait, not when the animator finishes; a null onAnimOver would
        // throw here.
        onAnimOver();
    }
    public override void OnHidePanel()
    {
    }
}
