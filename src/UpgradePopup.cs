/*
 * A dialog for one upgrade. ShowPopup fills it from an effect and checks whether the player's
 * stars cover the cost, and the buy button runs the purchase. The close key or a purchase hides
 * the dialog and fires OnPopupClosed. The button listeners exist only while the popup is active.
 */
using FMOD;
using FMODUnity;
using MB_Scripts;
using RS.Util;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UpgradePopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Image upgradeImage;
    [SerializeField] private TextMeshProUGUI starCountText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextWithWordObject buyButton;
    public TextWithWordObject BuyButton => buyButton;

    [SerializeField] private ButtonKeyObject closeButton;

    private Color _normalPriceColor;
    
    public EventReference buySFX;
    public UnityEvent OnPopupClosed = new UnityEvent();

    private AbstractUpgradeEffect _current;
    
    void Awake()
    {
        // The Inspector price colour is cached so ShowPopup can undo the red it sets for an
        // unaffordable upgrade.
        _normalPriceColor = priceText.color;
    }

    private void OnEnable()
    {
        buyButton.OnTriggered.AddListener(OnBuyTriggerHandler);
        closeButton.OnKeyPressed.AddListener(OnCloseTriggerHandler);
    }

    private void OnDisable()
    {
        buyButton.OnTriggered.RemoveListener(OnBuyTriggerHandler);
        closeButton.OnKeyPressed.RemoveListener(OnCloseTriggerHandler);
    }

    private void OnBuyTriggerHandler(int index)
    {
        PurchaseCurrentUpgrade();
    }

    private void OnCloseTriggerHandler()
    {
        Close();
    }

    public void ShowPopup(AbstractUpgradeEffect upgradeEffect)
    {
        gameObject.SetActive(true);
        _current = upgradeEffect;

        titleText.SetText(upgradeEffect.upgradeTitle);
        descText.SetText(upgradeEffect.upgradeDesc);
        starCountText.SetText(SavingManager.I.saveData.AvailableStars.ToString());

        // Without an effect sprite, the image keeps whatever sprite it showed before.
        if (upgradeEffect.upgradeSprite)
        {
            upgradeImage.sprite = upgradeEffect.upgradeSprite;
        }

        // price
        priceText.SetText(upgradeEffect.GetUpgradeCost().ToString());
        priceText.color = _normalPriceColor;
        // Input and colour are reset first because the popup is reused across upgrades.
        buyButton.SetReceiveInput(true);
        
        // For example, 3 stars against a cost of 5 disables buying and turns the price red, while
        // 5 against 5 leaves it enabled.
        if (SavingManager.I.saveData.AvailableStars < upgradeEffect.GetUpgradeCost())
        {
            buyButton.SetReceiveInput(false);
            priceText.color = Color.red;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        OnPopupClosed?.Invoke();
    }

    public void PurchaseCurrentUpgrade()
    {
        _current.UpgradeEffect();
        
        // Both upgrade calls run before Save, so the saved data is taken after them.
        GlobalRef.I.UpgradeData.ApplyEffect();

        AudioManager2.I.PlaySFX(buySFX);
        SavingManager.I.Save();

        // Closing fires OnPopupClosed, which UpgradeUI awaits, before UpgradePurchasedEvent is
        // raised with the bought effect.
        Close();

        EventBus<UpgradePurchasedEvent>.Raise(new UpgradePurchasedEvent()
        {
            UpgradeEffect = _current
        });
    }
}
