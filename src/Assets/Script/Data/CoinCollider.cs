/*
 * Unity component exposing an assignable CurrencyCoin reference, null by default.
 */
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Manager;


public class CoinCollider : MonoBehaviour
{
	public CurrencyCoin currencyCoin = null;

}
