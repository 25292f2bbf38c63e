/*
 * Represents one buyable upgrade in the shop. It shows the effect's button text, icon and price,
 * and forwards a trigger of its text as OnShowUpgrade carrying its effect. Its visibility and the
 * price tag state are recomputed whenever UpgradeUI.EI raises OnUpgradeChanged.
 */
using FMOD;
using FMODUnity;
using I2.Loc;
using MB_Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UpgradeItemUI : MonoBehaviour
{
    [SerializeField] private AbstractUpgradeEffect upgradeEffect;
    public ScriptableObject soRef;
    public GameObject overlayObject;
    
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextWithWordObject wordObject;
    [SerializeField] private UIState priceTag;

    public TextWithWordObject WordObject => wordObject;
    public UnityEvent<AbstractUpgradeEffect> OnShowUpgrade = new();

    void Start()
    {
        UpdateDisplay();
        // Subscribed once here and removed only in OnDestroy. A hidden item therefore still hears
        // the event and can show itself again.
        UpgradeUI.EI?.OnUpgradeChanged.AddListener(OnUpgradeStageChanged);
        OnUpgradeStageChanged();
    }

    private void OnDestroy()
    {
        UpgradeUI.EI?.OnUpgradeChanged.RemoveListener(OnUpgradeStageChanged);
    }

    void OnEnable()
    {
        wordObject.OnTriggered.AddListener(OnTriggeredHandler);
        if (overlayObject) overlayObject.SetActive(true);
        UpdateDisplay();
    }

    void OnDisable()
    {
        wordObject.OnTriggered.RemoveListener(OnTriggeredHandler);
        if (overlayObject) overlayObject.SetActive(false);
    }

    void OnTriggeredHandler(int index)
    {
        OnShowUpgrade.Invoke(upgradeEffect);
    }

    private void OnValidate()
    {
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        // Without an effect nothing is touched. This also covers OnValidate on an unassigned item.
        if (!upgradeEffect) return;
        if (wordObject)
        {
            wordObject.rawText = upgradeEffect.upgradeButton;
        }

        if (icon)
        {
            icon.sprite = upgradeEffect.upgradeIcon;
        }
    }

    private void OnUpgradeStageChanged()
    {
        // Maxed-out or invalid upgrades hide the item. Hiding runs OnDisable, which drops the
        // trigger listener and hides the overlay.
        if (upgradeEffect.IsMaxUpgrade() || !upgradeEffect.isValid)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            priceText.SetText(upgradeEffect.GetUpgradeCost().ToString());
            // The upgrade is affordable when its cost does not exceed the stars. For example, cost
            // 5 with 5 stars passes and with 4 stars it does not.
            bool available = upgradeEffect.GetUpgradeCost() <= SavingManager.I.saveData.AvailableStars;
            priceTag.SetLast(available);
        }
    }
}
