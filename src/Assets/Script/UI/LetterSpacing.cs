// The spacing between the letters of the Text on its object (the loading page's progress text), kept for the text's layout.
using UnityEngine;

namespace Assets.Script.UI
{
	public class LetterSpacing : MonoBehaviour
	{
		[SerializeField]
		private float m_spacing;

		public float spacing
		{
			get { return m_spacing; }
			set { m_spacing = value; }
		}
	}
}
