/*
 * Keeps one FloatOptionUI highlighted at a time. Triggering a control's word, or calling the index
 * overload, unhighlights the others and highlights the chosen one. The first control starts
 * highlighted.
 */
using UnityEngine;

namespace MB_Scripts.UI
{
	public class MasterControlUI : MonoBehaviour
	{
		[SerializeField] FloatOptionUI[] controls;

		void Start()
		{
			foreach (FloatOptionUI control in controls)
			{
				// Clears earlier listeners so a trigger only routes to highlighting.
				control.TextWithWordObject.OnTriggered.RemoveAllListeners();
				control.TextWithWordObject.OnTriggered.AddListener((_) => HighlightControl(control));
			}
			controls[0].Highlight(true);
		}

		void HighlightControl(FloatOptionUI option)
		{
			foreach (FloatOptionUI control in controls)
				if (control != option)
					control.Highlight(false);
			option.Highlight(true);
		}

		public void HighlightControl(int index)
		{
			foreach (FloatOptionUI control in controls)
				control.Highlight(false);
			controls[index].Highlight(true);
		}
	}
}
