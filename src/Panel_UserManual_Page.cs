/*
 * Holds a manual page's title and its per-item transform, icon and description slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel_UserManual_Page : MonoBehaviour
{
	public Text Page_Title;
	public RectTransform[] Item_Tran;
	public Image[] Item_Icon;
	public Text[] Item_Descrition;
}
