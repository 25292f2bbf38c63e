/*
 * Schedules repeated firings of a wave inside a time window and calls overridable hooks for them.
 * Three enums choose the window shape and the cadence, and the StartTime, EndTime, Duration, Rate,
 * Period and Count properties derive, from the fields a mode stores, the values it does not store.
 * Setup resets progress and computes the first firing time. Each Tick then calls TriggerStart when
 * the start passes and InDuration while inside the window; when the end passes it calls InDuration
 * once more and then TriggerEnd. InDuration calls Trigger for every scheduled time already reached
 * and asks CalculateNextTriggerTime for the next one, and the two share triggerIndex and
 * nextTriggerTime.
 */
using System.Collections.Generic;
using Core.LevelManagement;
using UnityEngine;

public abstract class AbstractWaveDurationTrigger : IWave
{
    /// <summary>
    /// Picks the window shape. Finite has both ends, FiniteStart only a start, FiniteEnd only an
    /// end and Infinite neither, while Single puts both ends at startTime. The On* modes report
    /// their start at positive infinity and their end at negative infinity, so Tick skips their
    /// start and runs the end block on the first tick.
    /// </summary>
    public enum DurationType
    {
        Finite, // start, end, duration
        FiniteStart,
        FiniteEnd,
        Infinite,
        Single,
        OnStart,
        OnEnd,
        OnFiniteStart,
        OnFiniteEnd,
    }

    /// <summary>
    /// Read only in Finite mode: it names which stored values define the window, and the remaining
    /// value is derived from them. The Count variants take the window length from count and the
    /// cadence, so they need a Rate or Period trigger type to get a nonzero Duration.
    /// </summary>
    public enum FiniteType
    {
        StartEnd,
        StartDuration,
        EndDuration,
        StartCount,
        EndCount,
    }

    /// <summary>
    /// Sets how firings are spaced. EveryTick fires on every tick inside the window, while Rate,
    /// Period and Count each read one of rate, period or count and derive the others from it and
    /// Duration.
    /// </summary>
    public enum TriggerType
    {
        EveryTick,
        Rate, //times per 60 sec
        Period,
        Count
    }

    public DurationType durationType = DurationType.Finite;
    public FiniteType finiteType;
    public TriggerType triggerType = TriggerType.Count;
    [SerializeField][HideInInspector]protected float startTime;
    [SerializeField][HideInInspector]protected float endTime;
    [SerializeField][HideInInspector]protected float duration;
    [SerializeField][HideInInspector]protected float rate;
    [SerializeField][HideInInspector]protected float period = 1;
    [SerializeField][HideInInspector]public int count = 1;
    /// <summary>
    /// Random jitter in units of one step or period. Each scheduled time moves by up to half of
    /// variance times that step in either direction, so a variance of 0.2 allows plus or minus 10%.
    /// </summary>
    public float variance;
    /// <summary>
    /// When the mode allows it, the first firing lands exactly on StartTime and the rest are spread
    /// over the remaining span.
    /// </summary>
    public bool triggerOnStart = true;
    /// <summary>
    /// Puts the last firing exactly on EndTime. In practice only Finite reaches this, because Count
    /// is -1 in the other modes.
    /// </summary>
    public bool triggerOnEnd = true;
    protected List<float> triggers = new();
    /// <summary>
    /// Absolute time of the next firing, compared against the current time in InDuration; only
    /// CalculateNextTriggerTime writes it.
    /// </summary>
    protected float nextTriggerTime;
    /// <summary>
    /// Number of firings so far. It selects the start, end or in-between formula in
    /// CalculateNextTriggerTime.
    /// </summary>
    protected int triggerIndex;

    /// <summary>
    /// A negative value means no Tick has happened yet. The first Tick stores its time here as the
    /// origin for period schedules in modes without a start time.
    /// </summary>
    protected float firstStartTime = -1;

    public int seed { get; protected set; }
    public Level level { get; protected set; }

    /// <summary>
    /// Resolves the window start for the current mode. Modes without a start report negative
    /// infinity (always started) or positive infinity (never started). Example: EndDuration with
    /// endTime 60 and duration 20 gives 40.
    /// </summary>
    public float StartTime
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                    switch (finiteType)
                    {
                        case FiniteType.StartEnd:
                        case FiniteType.StartDuration:
                        case FiniteType.StartCount:
                            return startTime;
                        case FiniteType.EndDuration:
                        case FiniteType.EndCount:
                            return endTime - Duration;
                        default:
                            return float.PositiveInfinity;
                    }
                case DurationType.FiniteStart:
                    return startTime;
                case DurationType.FiniteEnd:
                    return float.NegativeInfinity;
                case DurationType.Infinite:
                    return float.NegativeInfinity;
                case DurationType.Single:
                    return startTime;
                case DurationType.OnFiniteEnd:
                default:
                    return float.PositiveInfinity;
            }
        }
        // The setter stores the raw field even in modes whose getter derives or ignores it.
        set => startTime = value;
    }

    /// <summary>
    /// Mirrors StartTime: FiniteStart and Infinite never end, while FiniteEnd uses endTime
    /// directly. Example: StartCount with startTime 10, a Period trigger, period 5 and count 4
    /// gives a Duration of 20, so EndTime is 30.
    /// </summary>
    public float EndTime
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                    switch (finiteType)
                    {
                        case FiniteType.StartEnd:
                        case FiniteType.EndDuration:
                        case FiniteType.EndCount:
                            return endTime;
                        case FiniteType.StartDuration:
                        case FiniteType.StartCount:
                            return startTime + Duration;
                        default:
                            return float.NegativeInfinity;
                    }
                case DurationType.FiniteEnd:
                    return endTime;
                case DurationType.FiniteStart:
                    return float.PositiveInfinity;
                case DurationType.Infinite:
                    return float.PositiveInfinity;
                case DurationType.Single:
                    return startTime;
                case DurationType.OnFiniteEnd:
                default:
                    return float.NegativeInfinity;
            }
        }
        set => endTime = value;
    }

    /// <summary>
    /// Window length. Infinite and the one-sided modes report positive infinity, and the
    /// single-shot modes report zero.
    /// </summary>
    public float Duration
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                    switch (finiteType)
                    {
                        case FiniteType.StartCount:
                        case FiniteType.EndCount:
                            switch (triggerType)
                            {
                                case TriggerType.Rate:
                                    // Count firings at rate per minute take 60*count/rate seconds,
                                    // so count 6 at rate 12 takes 30 seconds. A rate that is not
                                    // positive gives an endless window.
                                    return rate > 0 ? 60 * count / rate : float.PositiveInfinity;
                                case TriggerType.Period:
                                    return period * count;
                                case TriggerType.EveryTick:
                                case TriggerType.Count:
                                default:
                                    // With no cadence to derive it from, a count-based window has
                                    // zero length, so StartTime equals EndTime.
                                    return 0;
                            }
                        case FiniteType.StartEnd:
                            return endTime - startTime;
                        case FiniteType.StartDuration:
                        case FiniteType.EndDuration:
                            return duration;
                        default:
                            return 0;
                    }
                case DurationType.FiniteStart:
                case DurationType.FiniteEnd:
                case DurationType.Infinite:
                    return float.PositiveInfinity;
                case DurationType.Single:
                case DurationType.OnStart:
                case DurationType.OnEnd:
                case DurationType.OnFiniteStart:
                case DurationType.OnFiniteEnd:
                    return 0;
                default:
                    return 0;
            }
        }
        set => duration = value;
    }

    /// <summary>
    /// Firings per 60 seconds, derived from the stored cadence; -1 marks EveryTick and the modes
    /// where no rate applies. Example: period 5 gives 12, and a Count trigger with count 6 over a
    /// 30-second Duration also gives 12.
    /// </summary>
    public float Rate
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                case DurationType.FiniteStart:
                case DurationType.FiniteEnd:
                case DurationType.Infinite:
                    switch (triggerType)
                    {
                        case TriggerType.Rate:
                            return rate;
                        case TriggerType.Period:
                            return period > 0 ? 60f / period : float.PositiveInfinity;
                        case TriggerType.Count:
                            // Unbounded modes have an infinite Duration, so this yields 0 for
                            // them.
                            return Duration > 0 ? 60 * count / Duration : float.PositiveInfinity;
                        case TriggerType.EveryTick:
                        default:
                            return -1;
                    }
                default:
                    return -1;
            }
        }
        set => rate = value;
    }
    
    /// <summary>
    /// Seconds between firings, the inverse of Rate: rate 12 gives 5, and count 6 over 30 seconds
    /// also gives 5. It returns -1 where no period applies.
    /// </summary>
    public float Period
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                case DurationType.FiniteStart:
                case DurationType.FiniteEnd:
                case DurationType.Infinite:
                    switch (triggerType)
                    {
                        case TriggerType.Period:
                            return period;
                        case TriggerType.Rate:
                            return rate > 0 ? 60f / rate : float.PositiveInfinity;
                        case TriggerType.Count:
                            return count > 0 ? Duration / count : float.PositiveInfinity;
                        case TriggerType.EveryTick:
                        default:
                            return -1;
                    }
                default:
                    return -1;
            }
        }
        set => period = value;
    }

    /// <summary>
    /// Total number of firings in the window. A value of -1 means unbounded or not applicable, and
    /// the single-shot modes report 1. Example: StartEnd over 30 seconds at rate 12 rounds 30*12/60
    /// to 6.
    /// </summary>
    public int Count
    {
        get
        {
            switch (durationType)
            {
                case DurationType.Finite:
                    switch (finiteType)
                    {
                        case FiniteType.StartEnd:
                        case FiniteType.EndDuration:
                        case FiniteType.StartDuration:
                            switch (triggerType)
                            {
                                case TriggerType.Rate:
                                    return Mathf.RoundToInt(Duration * rate / 60);
                                case TriggerType.Period:
                                    // The result is rounded, so a 30-second window with period 4
                                    // gives 8 (7.5 rounded).
                                    return period > 0 ? Mathf.RoundToInt(Duration / period) : 0;
                                case TriggerType.Count:
                                    return count;
                                case TriggerType.EveryTick:
                                default:
                                    return -1;
                            }
                        case FiniteType.StartCount:
                        case FiniteType.EndCount:
                            return count;
                    }
                    
                    return -1;
                case DurationType.FiniteStart:
                case DurationType.FiniteEnd:
                case DurationType.Infinite:
                    return -1;
                case DurationType.Single:
                case DurationType.OnStart:
                case DurationType.OnEnd:
                case DurationType.OnFiniteStart:
                case DurationType.OnFiniteEnd:
                    return 1;
                default:
                    return -1;
            }
        }
        set => count = value;
    }

    public bool passStartTime { get; protected set; }
    public bool passEndTime { get; protected set; }

    /// <summary>
    /// The has* methods report whether a value takes part in the current mode. The canSet* methods
    /// report whether that value is read straight from its stored field rather than derived.
    /// </summary>
    protected bool hasFiniteType()
    {
        return durationType == DurationType.Finite;
    }
    
    protected bool hasTriggerType()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
            case DurationType.FiniteEnd:
            case DurationType.Infinite:
                return true;
        }

        return false;
    }

    protected bool hasStartTime()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
            case DurationType.Single:
                return true;
        }

        return false;
    }

    protected bool canSetStartTime()
    {
        if (hasStartTime())
        {
            switch (durationType)
            {
                case DurationType.FiniteStart:
                case DurationType.Single:
                    return true;
            }
            
            if (durationType == DurationType.Finite)
            {
                switch (finiteType)
                {
                    case FiniteType.StartEnd:
                    case FiniteType.StartDuration:
                    case FiniteType.StartCount:
                        return true;
                }
            }
        }

        return false;
    }

    protected bool hasEndTime()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteEnd:
            // Single reports an end, which EndTime takes from startTime.
            case DurationType.Single:
                return true;
        }

        return false;
    }
    
    protected bool canSetEndTime()
    {
        if (hasEndTime())
        {
            if (durationType == DurationType.FiniteEnd)
            {
                return true;
            }
            
            if (durationType == DurationType.Finite)
            {
                switch (finiteType)
                {
                    case FiniteType.StartEnd:
                    case FiniteType.EndDuration:
                    case FiniteType.EndCount:
                        return true;
                }
            }
        }

        return false;
    }
    
    protected bool hasDuration()
    {
        return durationType == DurationType.Finite;
    }
    
    protected bool canSetDuration()
    {
        if (hasDuration())
        {
            switch (finiteType)
            {
                case FiniteType.StartDuration:
                case FiniteType.EndDuration:
                    return true;
            }
        }

        return false;
    }

    protected bool hasRate()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
            case DurationType.FiniteEnd:
            case DurationType.Infinite:
                return triggerType != TriggerType.EveryTick;
        }

        return false;
    }
    
    protected bool canSetRate()
    {
        return hasRate() && triggerType == TriggerType.Rate;
    }
    
    protected bool hasPeriod()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
            case DurationType.FiniteEnd:
            case DurationType.Infinite:
                return triggerType != TriggerType.EveryTick;
        }

        return false;
    }
    
    protected bool canSetPeriod()
    {
        return hasPeriod() && triggerType == TriggerType.Period;
    }

    protected bool hasCount()
    {
        // Only Finite has a bounded count, and here the Count property drives the evenly spaced
        // schedule.
        return durationType == DurationType.Finite && triggerType != TriggerType.EveryTick;
    }
    
    /// <summary>
    /// True for any Count trigger type, whatever the duration type, because Rate and Period derive
    /// from count in that case.
    /// </summary>
    protected bool canSetCount()
    {
        if (hasCount() && finiteType is FiniteType.StartCount or FiniteType.EndCount)
        {
            return true;
        }

        return triggerType == TriggerType.Count;
    }
    
    /// <summary>
    /// Only modes with a real start time and a spaced trigger type honour triggerOnStart.
    /// </summary>
    protected bool hasTriggerOnStart()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
                return triggerType != TriggerType.EveryTick;
        }

        return false;
    }
    
    protected bool hasTriggerOnEnd()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteEnd:
                return triggerType != TriggerType.EveryTick;
        }

        return false;
    }

    protected bool hasVariance()
    {
        switch (durationType)
        {
            case DurationType.Finite:
            case DurationType.FiniteStart:
            case DurationType.FiniteEnd:
            case DurationType.Infinite:
                return triggerType != TriggerType.EveryTick;
        }

        return false;
    }

    /// <summary>
    /// Clears progress so a reused trigger starts again from its first firing. The first schedule
    /// is computed here, before any Tick, and again at the first Tick for modes without a start
    /// time.
    /// </summary>
    public virtual void Setup(int seed, Level level)
    {
        this.seed = seed;
        this.level = level;

        passStartTime = false;
        passEndTime = false;

        // With triggerIndex at 0, the next calculation takes the triggerOnStart branch when the
        // mode allows it.
        triggerIndex = 0;

        // Marks the origin as unset so the next Tick records it.
        firstStartTime = -1;
        
        CalculateNextTriggerTime();
    }

    /// <summary>
    /// Finds the absolute time of firing number triggerIndex. It is exactly StartTime for the first
    /// firing and exactly EndTime for the last; otherwise it is an evenly spaced slot in a Finite
    /// window or a period multiple after the origin. When no branch applies, as for EveryTick or
    /// Single, nextTriggerTime keeps its previous value.
    /// </summary>
    protected void CalculateNextTriggerTime()
    {
        if (triggerIndex == 0 && triggerOnStart && hasTriggerOnStart())
        {
            nextTriggerTime = StartTime;
        } else if (triggerIndex == Count - 1 && triggerOnEnd && hasTriggerOnEnd())
        {
            // Count is -1 outside Finite, so only Finite windows reach this end branch.
            nextTriggerTime = EndTime;
        }
        else if (hasCount())
        {
            // Each pinned end point takes half a slot away from n. Example: Count 4, both flags
            // set, Duration 30 and StartTime 10 give n 3, step 10 and offset -0.5, so index 1
            // lands at 20 and index 2 at 30, between the pinned 10 and 40. With neither flag set,
            // step is 7.5 and the four slots centre at 13.75, 21.25, 28.75 and 36.25.
            float n = Count;
            float offset = 0;
            if (triggerOnStart)
            {
                offset -= 0.5f;
                n -= 0.5f;
            }
            
            if (triggerOnEnd)
            {
                n -= 0.5f;
            }

            float step = Duration / n;
            nextTriggerTime = StartTime + step * (offset + triggerIndex + 0.5f + Random.Range(-variance / 2, variance / 2));
        } 
        else if (hasPeriod())
        {
            float period = Period;
            // Modes with a start time count from it, and the others count from the first Tick.
            // Example: StartTime 10 and Period 5 put index 1 at 17.5 and index 2 at 22.5, which is
            // half a period later than plain multiples.
            float offset = hasStartTime() ? StartTime : firstStartTime;
            nextTriggerTime = offset + period * (triggerIndex + 0.5f + Random.Range(-variance / 2, variance / 2));
        }
    }

    /// <summary>
    /// Each boundary hook runs at most once per Setup, because only Setup clears passStartTime and
    /// passEndTime.
    /// </summary>
    public void Tick(float currentTime)
    {
        // The first tick fixes the reference time for modes without a start time, and their first
        // firing is scheduled from it.
        if (firstStartTime < 0)
        {
            firstStartTime = currentTime;
            if (!hasStartTime()) CalculateNextTriggerTime();
        }
        
        // Reversed stored fields are swapped, so startTime <= endTime holds from here on. Only
        // StartEnd reads both; the other modes keep the one they read as set.
        if (startTime > endTime && durationType == DurationType.Finite && finiteType == FiniteType.StartEnd)
        {
            float temp = startTime;
            startTime = endTime;
            endTime = temp;
        }

        // The On* modes never call TriggerStart. Their only hook is the end block below, which
        // their negative-infinity EndTime reaches on the first Tick.
        if (durationType != DurationType.OnStart && durationType != DurationType.OnEnd 
                                          && durationType != DurationType.OnFiniteStart
                                          && durationType != DurationType.OnFiniteEnd)
        {
            if (!passStartTime)
            {
                if (currentTime >= StartTime)
                {
                    passStartTime = true;

                    TriggerStart();
                    
                    // Single has a zero-length window, so the in-window call below never runs for
                    // it and it fires once here.
                    if (durationType == DurationType.Single)
                    {
                        Trigger();
                    }
                }
            }
        }

        // The end is exclusive, so a firing scheduled exactly at EndTime is left to the end block.
        if (StartTime <= currentTime && currentTime < EndTime)
        {
            InDuration(currentTime);
        }

        if (!passEndTime)
        {
            if (currentTime >= EndTime)
            {
                passEndTime = true;
                
                // This final pass fires whatever is due up to the end, such as a firing pinned to
                // EndTime, before TriggerEnd runs.
                InDuration(currentTime);
                
                TriggerEnd();
            }
        }
    }

    /// <summary>
    /// Unlike StartTime, this reports positive infinity for every mode without a start.
    /// </summary>
    public float GetStartTime()
    {
        if (hasStartTime())
        {
            return StartTime;
        }

        return Mathf.Infinity;
    }

    /// <summary>
    /// Modes with no end report negative infinity here.
    /// </summary>
    public float GetEndTime()
    {
        if (hasEndTime())
        {
            return EndTime;
        }

        return Mathf.NegativeInfinity;
    }

    /// <summary>
    /// Fires every scheduled time already reached, so one late tick can fire several times. A count
    /// schedule stops after Count firings, while a period schedule keeps firing as long as times
    /// keep coming due. EveryTick fires once per call.
    /// </summary>
    public virtual void InDuration(float currentTime)
    {
        if (triggerType == TriggerType.EveryTick)
        {
            Trigger();
            return;
        }

        if (hasCount())
        {
            while (triggerIndex < Count && currentTime >= nextTriggerTime)
            {
                Trigger();
                ++triggerIndex;
                
                CalculateNextTriggerTime();
            }
        }
        else if (hasPeriod())
        {
            while (currentTime >= nextTriggerTime)
            {
                Trigger();
                ++triggerIndex;
                
                CalculateNextTriggerTime();
            }
        }
    }
    
    /// <summary>
    /// Hooks for subclasses; the base versions do nothing.
    /// </summary>
    public virtual void TriggerStart()
    {
    }

    public virtual void Trigger()
    {
    }
    
    public virtual void TriggerEnd()
    {
    }
}
