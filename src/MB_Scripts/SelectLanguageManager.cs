/*
 * Activates the assigned object on start, and on a language choice sets I2 Localization's current
 * language before loading the main menu.
 */
using UnityEngine;

namespace MB_Scripts
{
	public class SelectLanguageManager : MonoBehaviour
	{
		public GameObject obj;

		void Start()
		{
			obj.SetActive(true);
		}

		public void ChangeLanguage(string language)
		{
			I2.Loc.LocalizationManager.CurrentLanguage = language;
			SingletonSO<GlobalRef>.I.GoToScene_MainMenu();
		}
	}

}
