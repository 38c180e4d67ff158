using Assets.Script.Manager;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Script.Data
{
	/// <summary>
	/// Singleton for the sea object's pointer input. A press stores the mouse position, and a click
	/// only writes a log line.
	/// </summary>
	public class Sea : MonoSingleton<Sea>
	{
		public delegate void onClickMap(int i);
		public event onClickMap OnClickMap;
		private Vector3 touchPosition = Vector3.zero;
		
		public void OnInit()
		{
			
		}
		
		public void OnPointerDown(PointerEventData data)
		{
			touchPosition = Input.mousePosition;
		}
		
		public void OnPointerClick(PointerEventData data)
		{
			Debug.Log("On Click Sea");
		}
	}
}
