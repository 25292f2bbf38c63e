/*
 * A NodeCanvas state-machine state that shows a menu with a pop-in scale animation on entry and
 * swaps a background image. On exit it shrinks the menu and hides it. While the state is active
 * the global blackboard's "menuState" is Null; on exit it is set to this state's State value.
 */
using DG.Tweening;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.UI;

[Category("Menu View")]
public class MenuViewBackgroundState : FSMState
{
    public UIMenuState State;
    public BBParameter<GameObject> menuObject;
    public BBParameter<Image> backgroundImage;
    public BBParameter<Sprite> backgroundSprite;

    protected override void OnInit()
    {
        base.OnInit();

        // The menu starts hidden so it only appears once the state is entered.
        menuObject.value.SetActive(false);
    }


    protected override void OnEnter()
    {
        base.OnEnter();

        GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.Null);

        menuObject.value.SetActive(true);
        // Killing running tweens first stops a pending exit tween. A killed tween does not run its
        // OnComplete, so it cannot deactivate the menu after this entry.
        menuObject.value.transform.DOKill();
        menuObject.value.transform.SetSiblingIndex(1);
        // Scales from 0 to 1 over 0.5 s. SetLink ties the tween's lifetime to the menu object.
        menuObject.value.transform.DOScale(1, 0.5f).From(0).SetEase(Ease.OutBack).SetLink(menuObject.value);

        backgroundImage.value.sprite = backgroundSprite.value;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnExit()
    {
        base.OnExit();

        GlobalBlackboard.Find("global").SetVariableValue("menuState", State);

        menuObject.value.transform.DOKill();
        // The menu is deactivated only once the shrink finishes, so it stays visible during the
        // 0.5 s animation.
        menuObject.value.transform.DOScale(0, 0.5f).From(1).SetEase(Ease.InBack)
            .OnComplete(() => { menuObject.value.SetActive(false); }).SetLink(menuObject.value);
    }

    protected override void OnPause()
    {
        base.OnPause();
    }
}
