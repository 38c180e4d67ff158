// Pulses the HUD's dark force point counter (scales it up and back) when dark force points come in.
using UnityEngine;

namespace Assets.Script.UI
{
	public class UIDarkForcePointScale : MonoBehaviour
	{
		// peak scale of a pulse and its length in seconds
		public float pulseScale = 1.3f;
		public float pulseTime = 0.3f;

		private Vector3 _baseScale = Vector3.one;
		private float _time = -1f;

		private void Awake()
		{
			_baseScale = transform.localScale;
		}

		public void Play()
		{
			_time = 0f;
		}

		public void Reset()
		{
			_time = -1f;
			transform.localScale = _baseScale;
		}

		private void Update()
		{
			if (_time < 0f)
			{
				return;
			}
			_time += Time.deltaTime;
			if (_time >= pulseTime)
			{
				Reset();
				return;
			}
			transform.localScale = _baseScale * (1f + (pulseScale - 1f) * Mathf.Sin(Mathf.PI * _time / pulseTime));
		}
	}
}
