// The coin of scenario 2's phase change: Reset moves it from StartTran to EndTran; IsMoving until it lands.
using UnityEngine;

namespace Assets.Script.UI
{
	public class DarkForcePoint_PhaseChange : MonoBehaviour
	{
		public Transform StartTran;
		public Transform EndTran;
		// seconds of the move
		public float moveTime = 1f;

		private float _time;

		public bool IsMoving { get; set; }

		public void Reset()
		{
			_time = 0f;
			transform.position = StartTran.position;
			IsMoving = true;
		}

		private void Update()
		{
			if (!IsMoving)
			{
				return;
			}
			_time += Time.deltaTime;
			transform.position = Vector3.Lerp(StartTran.position, EndTran.position, _time / moveTime);
			if (_time >= moveTime)
			{
				IsMoving = false;
			}
		}
	}
}
