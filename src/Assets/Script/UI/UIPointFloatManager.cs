// Base of the HUD's floating "+points" texts: each Play floats a copy of floatTextPrefab up from the counter while it fades out.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public abstract class UIPointFloatManager : MonoBehaviour
	{
		public Text floatTextPrefab;
		// seconds a text floats, and how far it rises meanwhile
		public float floatTime = 1f;
		public float floatHeight = 50f;

		private class FloatText
		{
			public Text text;
			public float time;
		}

		private readonly List<FloatText> _floatTexts = new List<FloatText>();

		protected abstract string FormatPoints(float value);

		public void Play(float value)
		{
			Text text = Instantiate(floatTextPrefab, transform);
			text.text = FormatPoints(value);
			text.transform.localPosition = Vector3.zero;
			text.gameObject.SetActive(true);
			_floatTexts.Add(new FloatText { text = text });
		}

		public void Reset()
		{
			foreach (FloatText floatText in _floatTexts)
			{
				Destroy(floatText.text.gameObject);
			}
			_floatTexts.Clear();
		}

		private void Update()
		{
			for (int i = _floatTexts.Count - 1; i >= 0; i--)
			{
				FloatText floatText = _floatTexts[i];
				floatText.time += Time.deltaTime;
				if (floatText.time >= floatTime)
				{
					Destroy(floatText.text.gameObject);
					_floatTexts.RemoveAt(i);
					continue;
				}
				float t = floatText.time / floatTime;
				floatText.text.transform.localPosition = Vector3.up * (floatHeight * t);
				Color color = floatText.text.color;
				color.a = 1f - t;
				floatText.text.color = color;
			}
		}
	}
}
