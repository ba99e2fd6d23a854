/*
 * Holds one step of smoothing an entity toward a network-sent position and advances it frame by
 * frame. Create computes a per-second velocity toward the target. When the time or distance is out
 * of range, it instead marks the item to snap at once. SimStepForGameEntity spends the frame's
 * remaining time on the item, recomputes velocity from the entity's current position and moves it
 * without overshooting. It returns true once finished and leaves any unspent frame time in the ref
 * argument.
 */
using UnityEngine;

public class SmoothingQueueData {
    public bool HasVisualSpeedBeenSet = false;
    /// <summary>
    /// Create makes the item snap instead of glide when the target is more than 2000 units away on
    /// either axis, or the duration is above 8 or at or below MIN_REMAINING_TIME_FOR_SMOOTHING.
    /// </summary>
    public const int MAX_SMOOTHING_DISTANCE = 2000;
    public const float MAX_TIME_TO_GO_WITHOUT_CLIENT_PING_TO_SERVER = 4f;
    public const float MAX_TIME_FOR_SMOOTHING = 8f;
    public const float ABSOLUTE_MIN_TIME_FOR_SMOOTHING = 0.1f;
    public const double MIN_REMAINING_TIME_FOR_SMOOTHING = 0.0000001f;
    public ZenmevelPoint SmoothingTarget;
    public int TargetXDirection;
    public int TargetYDirection;
    public double DXToUse;
    public double DYToUse;
    public ActorImageStance Stance;
    public WallCrawlerFacing WallCrawlerFacing;

    /// <summary>
    /// Speed handed to the entity for display, fixed at the first step, unlike DXToUse, which is
    /// recomputed every step.
    /// </summary>
    public float DXToUseAsVisualSpeed;
    public float DYToUseAsVisualSpeed;

    /// <summary>
    /// Seconds left for this item; 0 marks an item that completes on its next step.
    /// </summary>
    public double MaxTimeRemainingToSmoothThisQueueItem;

    public static SmoothingQueueData Create(ZenmevelPoint SmoothingTarget, int TargetXDirection, int TargetYDirection, ZenmevelPoint CurrentLocation, double AmountOfTimeForSmoothingToTake, WallCrawlerFacing WallCrawlerFacing, ActorImageStance Stance) {
        SmoothingQueueData toReturn = new SmoothingQueueData();
        toReturn.SmoothingTarget = SmoothingTarget;
        toReturn.TargetXDirection = TargetXDirection;
        toReturn.TargetYDirection = TargetYDirection;
        toReturn.WallCrawlerFacing = WallCrawlerFacing;
        toReturn.Stance = Stance;
        if (AmountOfTimeForSmoothingToTake > MAX_TIME_FOR_SMOOTHING || AmountOfTimeForSmoothingToTake <= MIN_REMAINING_TIME_FOR_SMOOTHING 
            || Mathf.Abs(SmoothingTarget.X - CurrentLocation.X) > MAX_SMOOTHING_DISTANCE || Mathf.Abs(SmoothingTarget.Y - CurrentLocation.Y) > MAX_SMOOTHING_DISTANCE) {
            // Sentinel velocity above the 1,000,000 threshold tested in SimStepForGameEntity,
            // which then puts the entity straight on the target.
            toReturn.DXToUse = 10000000f;
            toReturn.DYToUse = 10000000f;
            toReturn.MaxTimeRemainingToSmoothThisQueueItem = 0;
        } else {
            if (AmountOfTimeForSmoothingToTake > MAX_TIME_FOR_SMOOTHING)
                AmountOfTimeForSmoothingToTake = MAX_TIME_FOR_SMOOTHING;
            if (AmountOfTimeForSmoothingToTake < MIN_REMAINING_TIME_FOR_SMOOTHING)
                AmountOfTimeForSmoothingToTake = MIN_REMAINING_TIME_FOR_SMOOTHING;
            // Example: target X 100, current X 40 and duration 2 give a DXToUse of 30 units per
            // second.
            toReturn.DXToUse = (SmoothingTarget.X - CurrentLocation.X) / AmountOfTimeForSmoothingToTake;
            toReturn.DYToUse = (SmoothingTarget.Y - CurrentLocation.Y) / AmountOfTimeForSmoothingToTake;
            toReturn.MaxTimeRemainingToSmoothThisQueueItem = AmountOfTimeForSmoothingToTake;
        }

        return toReturn;
    }

    //returns true if the queue item is done, false if needs more time allocated to it this frame
    public bool SimStepForGameEntity(GameEntity Entity, int NumberInQueueAtMoment, ref float GameDeltaTimeRemaining) {
        if ( Game.Instance.NetworkOutputOn )
            Entity.DebugText = Entity.ActorInstanceSubData.SmoothingQueue.Count + "";

        // Set once, from the entity's position when the item first runs; a snap item with 0 time
        // never sets it.
        if ( !this.HasVisualSpeedBeenSet && this.MaxTimeRemainingToSmoothThisQueueItem > 0 ) {
            this.DXToUseAsVisualSpeed = (float)( this.SmoothingTarget.X - Entity.CurrentLocation.X ) / (float)this.MaxTimeRemainingToSmoothThisQueueItem;
            this.DYToUseAsVisualSpeed = (float)( this.SmoothingTarget.Y - Entity.CurrentLocation.Y ) / (float)this.MaxTimeRemainingToSmoothThisQueueItem;
            this.HasVisualSpeedBeenSet = true;
        }
        // Speeds up the countdown when items back up. Five queued gives 1.0 + 0.1 * 3 = 1.3, so a
        // 0.1 frame removes 0.13 seconds; it applies only when the item does not finish this
        // frame.
        double MultToUse = 1.0;
        if (NumberInQueueAtMoment > 2)
            MultToUse += 0.1 * (NumberInQueueAtMoment - 2);
        
        Entity.ActorInstanceSubData.WallCrawlerFacing = this.WallCrawlerFacing;
        // If the item needs less time than remains, it takes just its own remainder and the rest
        // stays in GameDeltaTimeRemaining; otherwise it spends the whole remainder.
        if ( this.MaxTimeRemainingToSmoothThisQueueItem < GameDeltaTimeRemaining ) {
            GameDeltaTimeRemaining -= (float)this.MaxTimeRemainingToSmoothThisQueueItem;
            this.MaxTimeRemainingToSmoothThisQueueItem = 0;
        } else {
            this.MaxTimeRemainingToSmoothThisQueueItem  -= GameDeltaTimeRemaining * MultToUse;
            GameDeltaTimeRemaining = 0;
        }
        
        //if this queue item is done
        if ( this.MaxTimeRemainingToSmoothThisQueueItem <= MIN_REMAINING_TIME_FOR_SMOOTHING || this.DXToUse > 1000000 ) {
            // A finished item puts the entity exactly on the target, whatever the glide left over.
            Entity.AcceptLocationCorrectionFromNetwork(this.SmoothingTarget.X, this.SmoothingTarget.Y, /*bool ForceApply*/ false);
            return true;
        } else {
            //recalculate it so it adapts to whatever might be happening here
            this.DXToUse = (SmoothingTarget.X - Entity.CurrentLocation.X) / this.MaxTimeRemainingToSmoothThisQueueItem;
            this.DYToUse = (SmoothingTarget.Y - Entity.CurrentLocation.Y) / this.MaxTimeRemainingToSmoothThisQueueItem;

            double NewXF = Entity.CurrentLocationF.X;
            double NewYF = Entity.CurrentLocationF.Y;
            // Each axis moves by the recomputed velocity times the frame's GameDeltaTime and is
            // clamped at the target, so a large step lands on it rather than past it.
            if ( !this.IsMoveComplete(this.SmoothingTarget.X, Entity.CurrentLocation.X, this.DXToUse) ) {
                NewXF = (double)NewXF + this.DXToUse * (double)Game.Instance.GameDeltaTime;
                if ( this.DXToUse < 0 ) {
                    if ( NewXF < this.SmoothingTarget.X )
                        NewXF = this.SmoothingTarget.X;
                } else {
                    if ( NewXF > this.SmoothingTarget.X )
                        NewXF = this.SmoothingTarget.X;
                }
            }
            if ( !this.IsMoveComplete(this.SmoothingTarget.Y, Entity.CurrentLocation.Y, this.DYToUse) ) {
                NewYF = (double)NewYF + this.DYToUse * (double)Game.Instance.GameDeltaTime;
                if ( this.DYToUse < 0 ) {
                    if ( NewYF < this.SmoothingTarget.Y )
                        NewYF = this.SmoothingTarget.Y;
                } else {
                    if ( NewYF > this.SmoothingTarget.Y )
                        NewYF = this.SmoothingTarget.Y;
                }
            }

            Entity.AcceptLocationCorrectionFromNetwork((double)NewXF, (double)NewYF, /*bool ForceApply*/ false);

            Entity.ActorInstanceSubData.IsMovingOfOwnFreeWill = true;
            // Animation fields get the fixed visual speed and target direction, not the recomputed
            // DXToUse.
            Entity.ActorInstanceSubData.CurrentMovementRateX = this.DXToUseAsVisualSpeed;
            Entity.ActorInstanceSubData.CurrentMovementRateY = this.DYToUseAsVisualSpeed;
            Entity.ActorInstanceSubData.TargetMovementDeltaX = this.TargetXDirection;
            Entity.ActorInstanceSubData.TargetMovementDeltaY = this.TargetYDirection;
            Entity.ActorInstanceSubData.Stance = this.Stance;
            
            return false;
        }
    }

    /// <summary>
    /// A negative speed finishes at or below the target; any other speed, zero included, finishes
    /// at or above it. For example, target 50 and current 50 count as finished either way.
    /// </summary>
    bool IsMoveComplete(int SmoothingTarget, int CurrentLocation, double MoveSpeed) {
        if (MoveSpeed < 0)
            return (CurrentLocation <= SmoothingTarget);
        else
            return (CurrentLocation >= SmoothingTarget);
    }
}
