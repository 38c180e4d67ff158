/*
 * Each frame, selfTrans follows referrenceTrans. When enabled, width and height copy the reference
 * size plus an offset, raised to a minimum. X and Y are set to minus half the reference size plus
 * an offset. For example, reference width 300, widthOffset 20 and minWidth 400 give 400, and
 * xOffset 10 gives x = -140. Values are written only when they change, and nothing happens while
 * either transform is unset.
 */
using UnityEngine;

public class UIRealizeSizeFromRectTransform : MonoBehaviour {

    public RectTransform referrenceTrans;  // The standard size resource recttransform.
    public RectTransform selfTrans;  // The rec which need realizing size info from 'referrenceTrans'

    public bool realizeWidth;
    public bool realizeHeight;
    public float minHeight;
    public float minWidth;
    public float widthOffset;
    public float heightOffset;
    public bool realizeX;
    public bool realizeY;
    public float xOffset;
    public float yOffset;


    void Update()
    {
        if(referrenceTrans == null || selfTrans == null )
        {
            return;
        }


        Vector2 tempRectSize = selfTrans.sizeDelta;

        if(realizeWidth)
        {
            tempRectSize.x = referrenceTrans.sizeDelta.x + widthOffset;
            if(tempRectSize.x < minWidth)
            {
                tempRectSize.x = minWidth;
            }
        }

        if(realizeHeight)
        {
            tempRectSize.y = referrenceTrans.sizeDelta.y + heightOffset;
            if (tempRectSize.y < minHeight)
            {
                tempRectSize.y = minHeight;
            }
        }

        if (tempRectSize != selfTrans.sizeDelta)
        {
            selfTrans.sizeDelta = tempRectSize;
        }

        Vector3 tempRectPosition = selfTrans.localPosition;

        if(realizeX)
        {
            // Only the reference's sizeDelta is read, so its own position and pivot do not affect
            // the result.
            tempRectPosition.x = (- referrenceTrans.sizeDelta.x / 2) + xOffset;
        }

        if(realizeY)
        {
            tempRectPosition.y = (- referrenceTrans.sizeDelta.y / 2) + yOffset;
        }

        if(tempRectPosition != selfTrans.localPosition)
        {
            selfTrans.localPosition = tempRectPosition;
        }

    }
}
