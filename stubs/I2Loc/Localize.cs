// Stands in for I2 Localization's Localize component: on enable it puts the translation of Term into
// the Text on its object (an empty translation leaves the text as it is).
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term = string.Empty;

		void OnEnable()
		{
			Text text = GetComponent<Text>();
			string tr = LocalizationManager.GetTermTranslation(Term);
			if (text && tr.Length > 0) text.text = tr;
		}
	}
}
