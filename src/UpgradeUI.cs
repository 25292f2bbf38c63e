/*
 * Scene singleton for the upgrade screen. It links every UpgradeItemUI to the popup, keeps the
 * star count label current and sets the global isUpgrade flag while enabled. Each popup session
 * blocks pausing until the popup reports it closed.
 */
using System;
using Core;
using Cysharp.Threading.Tasks;
using MB_Scripts;
using RS.Util;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

public class UpgradeUI : SingletonSceneMB<UpgradeUI> 
{
    [SerializeField] public TMP_Text starCountText;
    [SerializeField] public UpgradePopup popup;

    public UnityEvent OnUpgradeChanged = new UnityEvent();
    public UnityEvent OnFinishUpgrade = new UnityEvent();

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        // The true argument includes inactive items, so hidden items are wired as well.
        foreach (UpgradeItemUI itemUI in FindObjectsOfType<UpgradeItemUI>(true))
        {
            itemUI.OnShowUpgrade.AddListener(ShowPopup);
        }
    }

    void OnEnable()
    {
        GlobalRef.I.isUpgrade.Value = true;
        UpdateDisplay();
    }

    void OnDisable()
    {
        GlobalRef.I.isUpgrade.Value = false;
    }

    protected override void SingletonStarted()
    {
        base.SingletonStarted();

        // On the first progression level the screen is skipped at once. If CurrentProgression is
        // null, the level is compared with null.
        if(GlobalRef.I.CurrentLevel == GlobalRef.I.CurrentProgression?.progressions[0])
        {
            FinishUpgrade();
            return;
        }

        GlobalRef.I.isCutscene.Value = false;
    }
    
    async void ShowPopup(AbstractUpgradeEffect upgradeEffect)
    {
        GlobalRef.I.SetCanPause(false);
        popup.ShowPopup(upgradeEffect);
        GlobalRef.I.isUpgradePopUp.Value = true;
        // Execution resumes on the next OnPopupClosed invocation. OnUpgradeChanged then lets the
        // items recompute their visibility and price state.
        await popup.OnPopupClosed.ToUniTask();
        GlobalRef.I.isUpgradePopUp.Value = false;
        OnUpgradeChanged?.Invoke();
        UpdateDisplay();
        GlobalRef.I.SetCanPause(true);
    }

    public void FinishUpgrade()
    {
        OnFinishUpgrade?.Invoke();
        // Deactivating runs OnDisable, which clears isUpgrade.
        gameObject.SetActive(false);
        
        EventBus<UpgradeFinishEvent>.Raise(new UpgradeFinishEvent());
    }

    public void UpdateDisplay()
    {
        
        int starCount = SavingManager.I.saveData.AvailableStars;
        starCountText.text = $"{starCount}";
    }
}
