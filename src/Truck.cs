/*
 * Two public hooks that play the truck's open and close sound effects through the shared
 * AudioManager2 instance.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class Truck : MonoBehaviour
{
    public void TruckOpen()
    {
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Truck_Open);
    }

    public void TruckClose()
    {
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Truck_Close);
    }
}
