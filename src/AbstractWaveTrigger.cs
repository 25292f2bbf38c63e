/*
 * Fires a wave once, on the first Tick at or after a fixed time, and leaves what firing does to
 * subclasses. Setup clears the fired flag so the wave can run again.
 */
using Core.LevelManagement;
using UnityEngine;

public abstract class AbstractWaveTrigger : IWave
{
    public float time;
    public bool triggered { get; private set; }
    public int seed { get; private set; }
    public Level level { get; private set; }

    public void Setup(int seed, Level level)
    {
        this.seed = seed;
        this.level = level;
        
        triggered = false;
    }

    public void Tick(float currentTime)
    {
        if (!triggered && currentTime >= time)
        {
            triggered = true;
            Trigger();
        }
    }

    public float GetEndTime() => time;
    
    public abstract void Trigger();
}
