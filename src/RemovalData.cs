/// <summary>
/// A pending removal of an entity from its chunk: whether it dies with its effects and drops, or
/// only leaves for the world map.
/// </summary>
public class RemovalData
{
    public GameEntity Entity;
    public bool ShouldTriggerExplosionAnimationsAndItemDrops;
    public bool ShouldGoToWorldMap;

    public RemovalData( GameEntity Entity, bool ShouldTriggerExplosionAnimationsAndItemDrops, bool ShouldGoToWorldMap )
    {
        this.Entity = Entity;
        this.ShouldTriggerExplosionAnimationsAndItemDrops = ShouldTriggerExplosionAnimationsAndItemDrops;
        this.ShouldGoToWorldMap = ShouldGoToWorldMap;
    }

    public void ProcessRemovalNow( GameEntity Entity )
    {
        if ( this.ShouldGoToWorldMap )
            Entity.SetIsOnWorldMap( true, false );
        Entity.DoNotDirectlyCall_SetToBeRemovedNow( true );
    }
}
