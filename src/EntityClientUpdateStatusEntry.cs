/// <summary>
/// What one client was last sent about an entity, and when, so the server sends again only once
/// something it shows has changed.
/// </summary>
public class EntityClientUpdateStatusEntry
{
    public PlayerAccount PlayerAccount;
    public float SecondsSinceVeryLastTransmit;
    public float SecondsSinceNextToLastTransmit;
    public ZenmevelPoint LastLocation;
    public ActorFacingDirection LastFacing = ActorFacingDirection.Length;
    public int LastTargetYDirection;
    public int LastBehaviorPatternIndex = -1;
    private bool hasEverTransmitted;

    private EntityClientUpdateStatusEntry() { }
    public static EntityClientUpdateStatusEntry Create( PlayerAccount PlayerAccount )
    {
        return new EntityClientUpdateStatusEntry() { PlayerAccount = PlayerAccount };
    }

    /// <summary>
    /// Also marks the entry as transmitted: the caller sends whenever this returns true (and enough
    /// time has passed) and then stores the new Last* values.
    /// </summary>
    public bool CalculateHasBeenDirtiedSinceLastTransmit( GameEntity Entity )
    {
        if ( !hasEverTransmitted )
        {
            hasEverTransmitted = true;
            return true;
        }
        if ( Entity.CurrentLocation.X != LastLocation.X || Entity.CurrentLocation.Y != LastLocation.Y ) return true;
        if ( Entity.ActorInstanceSubData.Facing != LastFacing ) return true;
        if ( Entity.ActorInstanceSubData.CalculateTargetYDirection() != LastTargetYDirection ) return true;
        if ( Entity.CalculateCurrentAIBehaviorIndex() != LastBehaviorPatternIndex ) return true;
        return false;
    }
}
