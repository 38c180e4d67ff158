using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Controllers;


public class CoinCollider : MonoBehaviour
{
	public CurrencyCoin currencyCoin = null;

}
