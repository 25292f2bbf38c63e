/*
 * A NodeCanvas state-machine state that activates a menu object and scales it in on entry. On exit
 * it scales the menu out and deactivates it. It sets the global blackboard's "menuState" to Null
 * on entry and to this state's State value on exit.
 */
using DG.Tweening;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Menu View")]
public class MenuViewState : FSMState
{
    public BBParameter<GameObject> menuObject;
    public UIMenuState State;

    protected override void OnInit()
    {
        base.OnInit();
    }


    protected override void OnEnter()
    {
        base.OnEnter();

        GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.Null);

        menuObject.value.SetActive(true);
        // Moved to sibling index 1 so the menu draws at that position among its siblings.
        menuObject.value.transform.SetSiblingIndex(1);

        // Kills a running exit tween so its OnComplete cannot hide the menu that is now being
        // shown.
        menuObject.value.transform.DOKill();
        menuObject.value.transform.DOScale(1, 0.5f).From(0).SetEase(Ease.OutBack);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnExit()
    {
        base.OnExit();

        GlobalBlackboard.Find("global").SetVariableValue("menuState", State);

        // Moved to last sibling so the shrinking menu draws above its siblings while it animates
        // out.
        menuObject.value.transform.SetAsLastSibling();
        menuObject.value.transform.DOKill();
        menuObject.value.transform.DOScale(0, 0.5f).From(1).SetEase(Ease.InBack)
            .OnComplete(() => { menuObject.value.SetActive(false); }).SetLink(menuObject.value);
    }

    protected override void OnPause()
    {
        base.OnPause();
    }
}
