/*
 * Waves take a seed and a Level in Setup, and a float time in Tick.
 */
using Core.LevelManagement;
using UnityEngine;

public interface IWave
{
    public void Setup(int seed, Level level);
    public void Tick(float currentTime);
    public float GetEndTime();
}
