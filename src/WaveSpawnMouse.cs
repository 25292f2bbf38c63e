/*
 * Spawns a rat through the restaurant manager for each firing of the inherited schedule.
 */
using Core.LevelManagement;

public class WaveSpawnMouse : AbstractWaveDurationTrigger
{
    public override void Trigger()
    {
        RestaurantManager.I.SpawnRat();
    }
    
    /// <summary>
    /// Same loop as the base InDuration, but scheduled times are compared with currentTime scaled
    /// by the game balance rat spawn modifier. Tick still checks the window against unscaled time.
    /// </summary>
    public override void InDuration(float currentTime)
    {
        float scaledTime = GameBalance.I.GetRatSpawnRateMod().Apply(currentTime);
        if (triggerType == TriggerType.EveryTick)
        {
            Trigger();
            return;
        }

        if (hasCount())
        {
            while (triggerIndex < Count && scaledTime >= nextTriggerTime)
            {
                Trigger();
                ++triggerIndex;
                
                CalculateNextTriggerTime();
            }
        }
        else if (hasPeriod())
        {
            while (scaledTime >= nextTriggerTime)
            {
                Trigger();
                ++triggerIndex;
                
                CalculateNextTriggerTime();
            }
        }
    }
}
