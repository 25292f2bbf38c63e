/*
 * Plays the credits scene: Start stops ambiences, starts the credits music, flashes the screen in,
 * runs the scroll animation until its AnimatorEvent reports the end, flashes out, stops the music
 * and goes to level selection. While any key is held, Update runs the scroll at speedUp times
 * normal speed.
 */
using Cysharp.Threading.Tasks;
using Eflatun.SceneReference;
using Newtonsoft.Json;
using RS;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Slider = UnityEngine.UI.Slider;
using Toggle = UnityEngine.UI.Toggle;

public class CreditsManager : SingletonSceneMB<CreditsManager>
{
    public float speedUp = 4;
    public Animator scrollAnimator;
    public FMODUnity.EventReference bgm;
    private async void Start()
    {
        scrollAnimator.StopPlayback();
        
        SingletonSO<AudioManager2>.I.StopAllAmbiences();
        SingletonSO<AudioManager2>.I.PlayBGM(bgm, true);
        
        await SingletonMB<ScreenFXManager>.I.FlashOut(0);
        
        await SingletonMB<ScreenFXManager>.I.FlashIn(5);
        
        scrollAnimator.StartPlayback();
        await scrollAnimator.GetComponent<AnimatorEvent>().OnAnimationEnd.ToUniTask();

        await SingletonMB<ScreenFXManager>.I.FlashOut(5);
        
        SingletonSO<AudioManager2>.I.StopBGM();
        
        SingletonSO<GlobalRef>.I.GoToScene_LevelSelection();
    }

    void Update()
    {
        scrollAnimator.speed = UnityEngine.InputSystem.Keyboard.current.anyKey.isPressed ? speedUp : 1;
    }
}
