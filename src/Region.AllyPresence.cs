using System;

public partial class Region
{
    /// <summary>
    /// Whether an ally is in this region: a recruited survivor standing here, or one on a mission
    /// here. The world map has no shrines of its own, so allies are what counts.
    /// </summary>
    public bool DoesContainAllyOrShrine()
    {
        if ( World.Instance.GetAreThereAnyNPCAlliesOnMissionAt( WorldMapCoordinateX, WorldMapCoordinateY ) )
            return true;
        for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
        {
            NPCStateDescriptor npc = World.Instance.NPCStateDescriptors[i];
            if ( npc.AllyData == null || npc.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor )
                continue;
            if ( npc.GetWorldMapLocationRegion() == this )
                return true;
        }
        return false;
    }
}
