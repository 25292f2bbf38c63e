/*
 * Shows the Steam persona name after a "Steam: " prefix when Steam is initialized; otherwise it
 * clears the label.
 */
using Steamworks;
using TMPro;
using UnityEngine;

namespace MB_Scripts.UI
{
	public class UserNameUI : MonoBehaviour
	{
		[SerializeField] TextMeshProUGUI userNameText;

		void Start()
		{
			if (SteamManager.Initialized)
			{
				string personaName = SteamFriends.GetPersonaName();
				userNameText.text = "Steam: " + personaName;
			}
			else
			{
				userNameText.SetText("");
			}
		}
	}
}
