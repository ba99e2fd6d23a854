/*
 * Tracks a fractional count that moves by Increment per unit of Game.Instance.GameDeltaTime and
 * returns it as a rounded integer held between MinIntCount and MaxIntCount - 1. Callers call one
 * of the Update overloads each tick and read the returned IntCount. Reaching the top either wraps
 * to MinIntCount or, when CountsUpAndDown is set, reverses and counts back down to MinIntCount.
 * HasHitEnd becomes true the first time the top is reached and is cleared only by Reset.
 */
using UnityEngine;

public class Counter
{
    public float Increment = 0f;
    public int MinIntCount = 0;
    public int MaxIntCount = 0;
    /// <summary>
    /// Count holds the unrounded running value, and IntCount is its rounded, clamped form that
    /// Update returns.
    /// </summary>
    public float Count = 0f;
    public int IntCount = 0;
    public bool CountsUpAndDown = false;
    public bool IsCountingUp = true;
    public bool HasHitEnd = false;

    public Counter(float Increment, int MinIntCount, int MaxIntCount, bool CountsUpAndDown)
    {
        this.Increment = Increment;
        this.MinIntCount = MinIntCount;
        this.MaxIntCount = MaxIntCount;
        this.CountsUpAndDown = CountsUpAndDown;
        Reset();
    }

    public void Reset()
    {
        IsCountingUp = true;
        // Both counts start at MinIntCount so the first Update rises from the bottom of the range.
        Count = MinIntCount;
        IntCount = MinIntCount;
        HasHitEnd = false;
    }

    /// <summary>
    /// Sets both counts with no clamping and leaves direction and HasHitEnd alone, so a value
    /// outside the range is brought back only by the next Update.
    /// </summary>
    public void SetToValue(int Value)
    {
        Count = Value;
        IntCount = Value;
    }

    //This updates AND returns the current count
    public int Update()
    {            
        if (IsCountingUp)
        {
            // Example: with Increment 2, GameDeltaTime 0.5, Min 0 and Max 4, Count moves by 1 per
            // call and rises 1, 2, 3. At 4 it reaches Max, so an up-and-down counter returns 3 and
            // turns down (2, 1, 0), while a one-way counter returns 0.
            Count += Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true; 

                //The following need to be done even in a non-counts-up-and-down counter, so that the intCount is always right.

                if (CountsUpAndDown)
                {
                    // MaxIntCount itself is never returned, because the top is MaxIntCount - 1.
                    // Count is snapped to that value so the descent starts from a whole number.
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else //count down
        {
            Count -= Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            // Caps the value at the top of the range, for example after SetToValue placed Count
            // above it.
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                // Hitting the bottom turns the counter back up, and HasHitEnd is not touched on
                // the way down.
                IsCountingUp = true;
            }
        }
        return IntCount;
    }
    
    /// <summary>
    /// Steps the same way as Update(), but scales each step by SpeedPercent; 0.5 halves the change
    /// per call, so crossing the range takes twice as many calls.
    /// </summary>
    public int Update(float SpeedPercent)
    {
        if (IsCountingUp)
        {
            Count += Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;

                //The following need to be done even in a non-counts-up-and-down counter, so that the intCount is always right.

                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else //count down
        {
            Count -= Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }
        return IntCount;
    }
}
