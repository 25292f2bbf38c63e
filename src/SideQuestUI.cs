/*
 * Shows one side quest as a panel with its icon, description, a segmented progress bar and a
 * success or failure marker. Assigning the sideQuest property moves the status and progress
 * listeners from the old quest's runtime to the new one, then redraws at once. Later changes
 * redraw the panel through those events. Clearing the property hides the panel.
 */
using System;
using MB_Scripts;
using RS.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SideQuestUI : SingletonSceneMB<SideQuestUI>
{
    [SerializeField]
    SideQuest _sideQuest;
    public SideQuest sideQuest
    {
        get => _sideQuest;
        set
        {
            // Listeners are removed before the new ones are added. Re-assigning the same quest, as
            // Awake does, therefore leaves one subscription and not two.
            _sideQuest?.runtime.OnStatusChanged.RemoveListener(UpdateDisplay);
            _sideQuest?.runtime.OnProgressChanged.RemoveListener(UpdateDisplay);
            
            _sideQuest = value;
            _sideQuest?.runtime.OnStatusChanged.AddListener(UpdateDisplay);
            _sideQuest?.runtime.OnProgressChanged.AddListener(UpdateDisplay);

            UpdateDisplay();
        }
    }
    public Vector2 offsetSpritePos;
    public Vector2 fullSpriteSize;
    public Vector2 smallSpriteSize;
    
    public Image iconImage;
    public CircularProgressBarUI progressBar;
    
    public TMP_Text descLabel;

    public Color successColor = Color.white;
    public Color failureColor = Color.white;
    public Image statusImage;
    public SpriteState statusIcon;

    void Awake()
    {
        // Self-assignment runs the setter for the quest set in the Inspector. This wires its
        // runtime events and draws the first state.
        sideQuest = sideQuest; // force
    }

    void UpdateDisplay()
    {
        // With no quest the panel hides itself. The setter can still call back here to show it
        // again.
        if (!sideQuest)
        {
            gameObject.SetActive(false);
            return;
        }

        // This event is raised on every refresh that has a quest. Subscribers get it again on each
        // status or progress change.
        EventBus<SideQuestStartedEvent>.Raise(new SideQuestStartedEvent()
        {
            SideQuest = sideQuest
        });
        
        // refresh display
        gameObject.SetActive(true);
        iconImage.sprite = sideQuest.sprite;
        iconImage.rectTransform.anchoredPosition = (sideQuest.offsetSprite) ? offsetSpritePos : Vector2.zero;
        iconImage.rectTransform.sizeDelta = (sideQuest.fullSprite) ? fullSpriteSize : smallSpriteSize;
        descLabel.text = sideQuest.GetDescription();
        
        // The segment count follows the quest type. For example, a COUNT quest with maxCount 5
        // gets 5 segments. A type outside these cases keeps the previous count.
        switch (sideQuest.type)
        {
            case SideQuest.Type.DEFAULT:
                progressBar.segmentCount = 0;
                break;            
            case SideQuest.Type.COUNT:
                progressBar.segmentCount = sideQuest.maxCount;
                break;
            case SideQuest.Type.PROGRESS:
                progressBar.segmentCount = 1;
                break;
        }
        
        progressBar.progress = sideQuest.runtime.progress;
        progressBar.fillColor = successColor;

        // The icon and both status objects start hidden, so each status case only turns on what it
        // needs.
        iconImage.gameObject.SetActive(false);
        statusImage.gameObject.SetActive(false);
        statusIcon.gameObject.SetActive(false);
        switch (sideQuest.status)
        {
            case SideQuest.Status.ACTIVE:
                progressBar.gameObject.SetActive(true);
                if (iconImage.sprite != null)    
                    iconImage.gameObject.SetActive(true);
                break;

            case SideQuest.Status.SUCCESS:
                // Show checkmark + hide progressbar
                progressBar.gameObject.SetActive(false);
                statusImage.gameObject.SetActive(true);
                statusIcon.gameObject.SetActive(true);
                statusImage.color = successColor;
                statusIcon.State = 1;
                break;

            case SideQuest.Status.FAILURE:
                // Show X + hide progressbar
                progressBar.gameObject.SetActive(false);
                statusImage.gameObject.SetActive(true);
                statusIcon.gameObject.SetActive(true);
                statusImage.color = failureColor;
                statusIcon.State = 0;
                break;
        }
    }
}
