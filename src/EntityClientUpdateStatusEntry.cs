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

    private EntityClientUpdateStatusEntry() { }
    public static EntityClientUpdateStatusEntry Create( PlayerAccount PlayerAccount )
    {
        return new EntityClientUpdateStatusEntry() { PlayerAccount = PlayerAccount };
    }

    /// <summary>
    /// True when anything the client shows differs from what it was last sent. A new entry's
    /// LastFacing is Length, which no actor faces, so the first check always finds a change.
    /// </summary>
    public bool CalculateHasBeenDirtiedSinceLastTransmit( GameEntity Entity )
    {
        if ( Entity.CurrentLocation.X != LastLocation.X || Entity.CurrentLocation.Y != LastLocation.Y ) return true;
        if ( Entity.ActorInstanceSubData.Facing != LastFacing ) return true;
        if ( Entity.ActorInstanceSubData.CalculateTargetYDirection() != LastTargetYDirection ) return true;
        if ( Entity.CalculateCurrentAIBehaviorIndex() != LastBehaviorPatternIndex ) return true;
        return false;
    }
}
