/*
 * Shows one dish with its sprite and label. Triggering the label word toggles the dish on or off
 * and reports the new enabled state through the callback.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DishGroupUI : MonoBehaviour
{
	public void Setup(Sprite dishSprite, bool isEnable, LocalizedString text, Action<bool> onTrigger)
	{
		this.gameObject.SetActive(true);
		this.dishImage.sprite = dishSprite;
		this.disableGo.SetActive(!isEnable);

		Localize loc = this.textWordObject.GetComponent<Localize>();

		if (loc)
		{
			loc.Term = text.mTerm;
		}
		else
		{
			this.textWordObject.rawText = text;
		}

		// Clearing listeners first keeps repeated Setup calls from stacking several toggles on the
		// same object.
		this.textWordObject.OnTriggered.RemoveAllListeners();
		this.textWordObject.OnTriggered.AddListener((_) =>
		{
			// The overlay is flipped before the callback, so the callback receives true when the
			// overlay is now hidden, meaning the dish is enabled.
			this.disableGo.SetActive(!this.disableGo.activeSelf);
			onTrigger(!this.disableGo.activeSelf);
		});
	}

	#region Private
	#region Serialize Fields

	[SerializeField]
	private Image dishImage;

	[SerializeField]
	private GameObject disableGo;

	[SerializeField]
	private TextWithWordObject textWordObject;
	#endregion

	#region MonoBehaviours
	#endregion
	#region Methods
	#endregion

	#region Functions
	#endregion

	#region Event Handlers
	#endregion

	#endregion
}
