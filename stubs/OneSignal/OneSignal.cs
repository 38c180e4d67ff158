// Stands in for OneSignal (OneSignal push SDK); the scripts only name its LOG_LEVEL type.
using UnityEngine;

public class OneSignal : MonoBehaviour
{
	public enum LOG_LEVEL
	{
		/// <summary>
		/// Only NONE; the SDK also has ERROR, VERBOSE and others.
		/// </summary>
		NONE
	}
}
