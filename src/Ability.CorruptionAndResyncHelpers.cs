using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
 
public partial class Ability {
    private static void Helper_ResyncStrategyGameData(QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result) {
        // The process generating the result captures the world snapshot into the queued use; every
        // other process applies it, and does nothing when no snapshot was attached.
        if (Result.IsBeingGeneratedByThisProcess) QueuedAbilityUse.WorldResyncData = WorldResyncData.Create(World.Instance);
        else if (QueuedAbilityUse.WorldResyncData != null) QueuedAbilityUse.WorldResyncData.ApplyTo(World.Instance);
    }

    // Internal helper function for the CreateEntityXXXX functions:
    private int GetMessageIDForEntityCreation(GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse) {
		// If we happen to be a monster that's spawning another monster with an ability, we want to block against secondary hits
		// in the CreateEntityAtTargetAbility functions because the monsters theoretically could reach the same target numerous times
		// as they spawned towards it / moved behind it.  But that's easily resolved by checking the parent monster's CreatedByOriginalMessageID
		// and if it's set, we're done, return that as the thing to block against.
		if ((UsingEntity != null) && (UsingEntity.CreatedByOriginalMessageID != -1)) {
			// A spawned entity keeps the ID of the original message, so every generation of spawns
			// blocks against the same root action.
			return UsingEntity.CreatedByOriginalMessageID;
		}
		
		// For the case of monsters generating passive effects that spawn monsters using abilities (i.e. boneshrieker regeneration
		// spawning mindless dead part 1), we need to pass along the creating message ID by checking the queued ability use's
		// CreatedByEntityCreatedByMessageID entry if it's set.  In that case, this lets things thread all the way along to the 
		// CreateEntityAtTargetAbility() function that actually needs it.
		if (QueuedAbilityUse.CreatedByEntityCreatedByMessageID != -1) {
			return QueuedAbilityUse.CreatedByEntityCreatedByMessageID;
		}
		
		// Regardless, if we don't have a creating MessageID, only return it if the ability is marked as CanOnlyHitAMonsterOnce
		if (!(this.TypeData.CanOnlyHitAMonsterOnce)) {
			// -1 means no blocking against repeat hits.
			return -1;
		}
		
		// Otherwise return the queued ability use (which at this point should be equal to the triggering message ID for the creation function).
		return QueuedAbilityUse.MessageID;
	}
    
    /*
	 * When we find a region that should be checked for indirect purification capability, such as "Direct Purification Range"
	 * spells like Contingency, called chains, Abjuration, etc, we need to check its neighbors to see if they, too, can be
	 * indirectly purified.  This function adds a neighbor to the list we're going to check for purification if it can be
	 * indirectly purified and isn't already in it.
	 */
	private static void Helper_CheckNeighborForAddingToPurificationList(List<Region> RegionsToCheckForPurification, Region RegionToCheck) {
		if (RegionToCheck == null) return;
		if (RegionToCheck.TypeData.CanBeIndirectlyPurified == false) return;
		// Linear Contains keeps the list free of duplicates, at a cost of O(n) per neighbor.
		if (RegionsToCheckForPurification.Contains(RegionToCheck)) return;
		RegionsToCheckForPurification.Add(RegionToCheck);
	}
	
	
	// Second level helper functions...
	private static void HelperHelper_CheckNeighborNeighborForListInclusion(List<Region> RegionsToCheckForEncapsulationPurification, Region NeighborToCheck) {
		// Only corrupted neighbors are added here; unlike the purification check,
		// CanBeIndirectlyPurified is not consulted.
		if ((NeighborToCheck != null) && (NeighborToCheck.IsCorrupted)) {            
            if (!RegionsToCheckForEncapsulationPurification.Contains(NeighborToCheck))
                RegionsToCheckForEncapsulationPurification.Add(NeighborToCheck);
        }
	}
	
	// Private helper function for the Populate Reachable() functions.
	private void Helper_PopulateReachableCorruptedRegionsFor(Region CorruptedRegion, List<Region> ReachableCorruptedRegions, int ThresholdPastWhichToStop) {
		// A clean starting region adds nothing, leaving the list untouched; the start region is
		// added without a duplicate check, so callers should pass a list that doesn't already hold
		// it.
		if (!(CorruptedRegion.IsCorrupted)) return;

        ReachableCorruptedRegions.Add(CorruptedRegion);

		// Note that while we're going through ReachableCorruptedRegions, we're adding corrupted regions to it.
        // Thus the loop below has to check the count dynamically as the list increases in size.
        Region NewRegionToCheck;
        // Breadth-first walk: the list doubles as the queue and the visited set, and each neighbor
        // is added at most once, so the loop ends once no new corrupted neighbors appear.
        for (int i = 0; i < ReachableCorruptedRegions.Count; i++) {          
            NewRegionToCheck = ReachableCorruptedRegions[i];
			// Neighbors must be recalculated before reading RegionToNorth/South/East/West, since
			// those fields are only read after this call.
			NewRegionToCheck.CalculateAdjacentRegions();
			
           	HelperHelper_CheckNeighborForReachableCorruptedRegion(ReachableCorruptedRegions, NewRegionToCheck.RegionToNorth);
           	HelperHelper_CheckNeighborForReachableCorruptedRegion(ReachableCorruptedRegions, NewRegionToCheck.RegionToSouth);
            HelperHelper_CheckNeighborForReachableCorruptedRegion(ReachableCorruptedRegions, NewRegionToCheck.RegionToEast);
            HelperHelper_CheckNeighborForReachableCorruptedRegion(ReachableCorruptedRegions, NewRegionToCheck.RegionToWest);
			
			// The count is checked only after all four neighbors are added, so the list can end up
			// to four regions past ThresholdPastWhichToStop before this returns.
			if (ReachableCorruptedRegions.Count > ThresholdPastWhichToStop) return;
        }
	}
	
	/*
	 * Helper helper helper function to help us figure out if something is a corrupted region and thus should
	 * be put into the reachable corrupted regions list.
	 */
	private static void HelperHelper_CheckNeighborForReachableCorruptedRegion(List<Region> ReachableCorruptedRegions, Region Neighbor) {
		if ((Neighbor != null) && (Neighbor.IsCorrupted) && (!ReachableCorruptedRegions.Contains(Neighbor)))  {
            ReachableCorruptedRegions.Add(Neighbor);
        }
	}
} // End of Ability Class
