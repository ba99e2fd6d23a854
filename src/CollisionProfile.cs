/*
 * Decides whether two collision profiles should touch, given the kind of collision check, a side
 * type, a layer function and flags. CollidesWithLeastSpecific runs CollidesWithLeastSpecificInner1
 * from this profile's side and, if that fails, from the other profile's side with the falling and
 * rising hints cleared, so a rule that fires in either direction makes the pair collide. Each
 * Inner1 call first asks CollidesWithLeastSpecificInner2, an ordered chain of early returns that
 * runs from monster-class and super-preemptive rules through immunities to tag matches. Inner1
 * then filters a positive answer through top-solid rules. The order of the checks is the
 * behaviour: moving a line changes which rule wins.
 */
using System;
using System.Linq;

public class CollisionProfile
{
    #region "Base Type Properties"
    /// <summary>
    /// Two profiles that both set this and pass every earlier rule collide by default at the end of
    /// CollidesWithLeastSpecificInner2; it also decides which pairs the top-solid filters in
    /// CollidesWithLeastSpecificInner1 reject.
    /// </summary>
    public bool IsEntityForCollisions;
    public bool IsStaticObjectForCollisions;
    public bool IsCharacterForCollisions; //Only characters, we don't do stationary NPCs
    /// <summary>
    /// Any value other than None marks a monster; when both sides are above None, the scales must
    /// match exactly to collide.
    /// </summary>
    public MonsterCollisionScale MonsterCollisionScale;
    /// <summary>
    /// Pairs where both sides set this are settled by a dedicated block in
    /// CollidesWithLeastSpecificInner2 and never reach the later immunity and tag checks.
    /// </summary>
    public bool IsCharacterOrMonsterForCollisions;
    public bool IsPlayerTrapForCollisions;
    public bool IsGhostlyCharacterOrMonsterForCollisions;
    public bool IsGhostlyToActivePlayerCharactersOnly;
    public bool IsGhostlyToCharactersOnly;
    public bool IsGhostlyToFloorsAndGroundsOnly;
    public bool IsBuildingForCollisions;
    public bool IsSpellActorForCollisions;
    public bool IsImmobileObjectForCollisions; //Used for Buildings, Walls
    public bool IsInvincibleEntityForCollisions; //Used for Walls
    public bool IsNonSpellActorForCollisions; //Used for Throwables usually
    public bool ExtendedCollidesWithWater;
    public bool ExtendedCollidesWithLava;
    public bool ExtendedCollidesWithSlopes;
    public bool ExtendedCollidesWithFalls;
    public bool IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly;
    public bool IsNeverTreatedAsEitherPartyIsASpellWhenOtherEntityIsACharacterAndCollidingFromSelf;
    #endregion

    #region "IMMUNITIES"
    /// <summary>
    /// Checked only after the super-preemptive rules, so a super-preemptive collision still wins
    /// over it.
    /// </summary>
    public bool IsImmuneToAllCollisions;
    public bool IsImmuneToNonSpellActorsForCollisions;
    public bool IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld;
    public bool IsImmuneToCharactersAndMonstersForCollisions;
    public bool IsImmuneToCharactersAndMonstersForCollisionsSuperPreemptively;
    public bool IsImmuneToCharactersAndCharacterAlliesForCollisionsSuperPreemptively;
    public bool IsImmuneToSpellActorsForCollisions;
    public bool IsImmuneToAngledForCollisions;
    public bool IsImmuneToStaticObjectsForCollisions;
    public bool IsImmuneToTileLayersForCollisions;
    public bool IsImmuneToInvincibleEntitiesForCollisions;
    public bool IsImmuneToMonstersForCollisions;
    public bool IsImmuneToNonBossMonstersForCollisions;
    public bool IsImmuneToCharactersForCollisions;
    public bool IsImmuneToBuildingsForCollisions;
    public bool IsImmuneToAllEntitiesForCollisionsPreemptively;
    public bool IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly;
    public bool IsImmuneToCharactersAndMonstersDuringWithWorldFlexible;
    public bool IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly;
    #endregion

    #region "TAGS"
    /// <summary>
    /// Read only by the non-boss monster immunity; a monster with any value other than None is
    /// exempt from that immunity.
    /// </summary>
    public BossType BossType = BossType.None;
    public int AmountCanBeOffTheChunkEdgeTop = 0;
    public bool IsTileLayer; //Only for TileLayers
    public bool BlocksAllTileLayers;
    public bool IsAbleToBePlacedOnNonGroundLocations;
    public bool IsGround; //Only for TileLayers
    public bool IsFloor; //Only for tags
    public bool CollidesWithGroundIfSideTypeNormalOrNone;
    public bool CollidesWithGround; //Only for tags
    public bool CollidesWithFloor; //Only for tags
    public bool CollidesWithSpellActorsPreemptively;
    public bool CollidesWithCharactersPreemptively;
    public bool CollidesWithCharactersSuperPreemptively;
    public bool CollidesWithAlliesSuperPreemptively;
    public bool CollidesWithMonstersSuperPreemptively;
    public bool CollidesWithSpellsPreemptively;
    public bool CollidesWithSpellsSuperPreemptively;
    public bool CollidesWithAllBuildingOrGuardianStyleInteractiveObjectsSuperPreemptively;
    public bool CollidesWithAllLayers; //Only for TileLayers
    public bool CollidesWithAllLayersExceptDuringWithWorldFlexible; //Only for TileLayers
    public bool IsSpecialtyObject;
    public bool CanCollideWithSpecialtyObjects;
    public WaterType WaterType;
    public bool CollidesWithAcidWaterPools;
    public bool CollidesWithAcidWaterOceans;
    public bool CollidesWithLava;
    public bool CollidesWithNonWaterOrLava;
    public bool CollidesWithCompletelyEmptyTiles;
    public bool ContinuesToCollideWithInvinciblePlayers;
    public bool CannotBeStoodUpon;
    public bool IsAngled;
    /// <summary>
    /// Top-solid-only profiles pass the Inner1 filter only with other top-solids, with things
    /// falling onto them that can collide with top solid, or in the seeding and rising cases.
    /// </summary>
    public bool IsTopSolidOnly;
    public bool CanCollideWithTopSolid;
    public bool CollidesWithTopSolidDuringWorldSeedingOnly;
    public bool CollidesWithTopSolidAsIfWasTopSolid; //Only for RoofTilePrefabs, overrides rules for Buildings
    public bool IgnoresAllTopSolidConstraints; //used chiefly for Players, since otherwise Top Solid could mess up server-side collisions for players
    public EntitySeedingType SeedingType;
    /// <summary>
    /// When both sides have a class other than None and the classes differ, the pair never
    /// collides, before any other rule is checked.
    /// </summary>
    public MonsterClass MonsterClass;
    /// <summary>
    /// Above None marks an ally; two allies collide only on an equal scale.
    /// </summary>
    public AllyCollisionScale AllyScale;
    #endregion

    public AttackStance ExtendedAttackStanceForSpellCollisions;
    public AttackStance AttackStance;
    public FollowStance FollowStance;
    /// <summary>
    /// Sets the attack stance and derives the follow stance for the three listed stances; any other
    /// stance leaves FollowStance as it was.
    /// </summary>
    public void SetBothStancesFromAttackStance(AttackStance Stance)
    {
        AttackStance = Stance;
        switch (Stance)
        {
            case AttackStance.IAmOnTheMonsterTeam:
                FollowStance = FollowStance.FollowsIAmOnThePlayerTeam;
                break;
            case AttackStance.IAmOnThePlayerTeam:
                FollowStance = FollowStance.FollowsMonsters;
                break;
            case AttackStance.HatesEveryone:
                FollowStance = FollowStance.FollowsAnyone;
                break;
        }
    }
    /// <summary>
    /// Tries the rules from this profile's side and then from Other's side, so the result is true
    /// if either direction allows it. IsTopSolidCollision reports whichever pass ran last, so a
    /// failed first pass has its value overwritten by the second.
    /// </summary>
    public bool CollidesWithLeastSpecific(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsThisFallingFromAbove, bool IsThisRisingFromBelow, CollisionType CollisionType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision)
    {
        IsTopSolidCollision = false;
        if (this.CollidesWithLeastSpecificInner1(Other, SideType, OtherLayerFunction, IsThisFallingFromAbove, IsThisRisingFromBelow, CollisionType, CollisionFlags, out IsTopSolidCollision, true, PlayerCollisionType)) return true;
        // The reversed pass clears both the falling and the rising hints, so rules that depend on
        // motion fire only for this profile; SideType and OtherLayerFunction are passed on
        // unchanged.
        return Other.CollidesWithLeastSpecificInner1(this, SideType, OtherLayerFunction, false, false, CollisionType, CollisionFlags, out IsTopSolidCollision, false, PlayerCollisionType);
    }
    /// <summary>
    /// Takes the raw answer from CollidesWithLeastSpecificInner2 and, if it is positive, applies
    /// top-solid precedence. The falling and rising hints become Inner2's
    /// IsAbleToCheckTopSolidCollisions and IsAbleToCollideWithThingsThatCollideWithTopSolid.
    /// </summary>
    private bool CollidesWithLeastSpecificInner1(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsThisFallingFromAbove, bool IsThisRisingFromBelow, CollisionType CollisionType, CollisionFlags CollisionFlags, out bool IsTopSolidCollision, bool IsCollisionFromSelf, PlayerCollisionType PlayerCollisionType)
    {
        IsTopSolidCollision = false;
        if (this.CollidesWithLeastSpecificInner2(Other, SideType, OtherLayerFunction, IsThisFallingFromAbove, IsThisRisingFromBelow, CollisionType, CollisionFlags, IsCollisionFromSelf, PlayerCollisionType))
        {
            if ((this.IsTopSolidOnly || this.CollidesWithTopSolidAsIfWasTopSolid) && (Other.IsTopSolidOnly || Other.CollidesWithTopSolidAsIfWasTopSolid)) return true; //trust hitboxes on both, top solids get precedence!
            if (CollisionType == CollisionType.WithWorldFlexible)
            {
                // On the flexible world channel, two entities collide only when both or neither of
                // them are top-solid-only.
                if (this.IsTopSolidOnly != Other.IsTopSolidOnly && Other.IsEntityForCollisions && this.IsEntityForCollisions) return false; //entities only interact with things that are doing the same thing on this channel!
            }
            // During the no-overlap world check, a top-solid profile and a profile that collides
            // with top solid only during seeding always meet.
            if (CollisionType == CollisionType.WithWorldNoOverlap)
            {
                if ((this.IsTopSolidOnly && Other.CollidesWithTopSolidDuringWorldSeedingOnly) || (Other.IsTopSolidOnly && this.CollidesWithTopSolidDuringWorldSeedingOnly)) return true;
            }

            //Top Solid Priority Rules!
            if (Other.IsTopSolidOnly && !this.IgnoresAllTopSolidConstraints)
            {
                // Set before the decision, so the out value stays true even when this pass then
                // returns false.
                IsTopSolidCollision = true;
                if (this.CanCollideWithTopSolid)
                {
                    if (IsThisFallingFromAbove) return true;
                }
                // A pair where both are top-solid-only already returned true above, so here a
                // top-solid Other blocks this unless this is falling onto it with
                // CanCollideWithTopSolid. Example: a character with CanCollideWithTopSolid falling
                // onto a top-solid platform gets true; the same character not falling gets false
                // from this pass.
                return this.IsTopSolidOnly;
            }
            else
            {
                // A top-solid profile moving up into something that can collide with top solid
                // still collides; only the first pass keeps the rising hint, so only that pass can
                // reach this.
                if (this.IsTopSolidOnly && IsThisRisingFromBelow && Other.CanCollideWithTopSolid) return true;
                // Otherwise a top-solid profile does not stop an ordinary entity that respects
                // top-solid constraints.
                if (this.IsTopSolidOnly && !Other.IsTopSolidOnly && Other.IsEntityForCollisions && !Other.IgnoresAllTopSolidConstraints) return false;
                return true;
            }
        }
        return false;
    }
    private bool CollidesWithLeastSpecificInner2(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsAbleToCheckTopSolidCollisions, bool IsAbleToCollideWithThingsThatCollideWithTopSolid, CollisionType CollisionType, CollisionFlags CollisionFlags, bool IsCollisionFromSelf, PlayerCollisionType PlayerCollisionType)
    {
        if (this.MonsterClass != MonsterClass.None && Other.MonsterClass != MonsterClass.None && this.MonsterClass != Other.MonsterClass) return false;

        //Super Preemptive Rules!
        if (this.IsImmuneToCharactersAndCharacterAlliesForCollisionsSuperPreemptively && (Other.IsCharacterForCollisions || Other.AllyScale > AllyCollisionScale.None)) return false; //we're immune
        if (Other.IsImmuneToCharactersAndCharacterAlliesForCollisionsSuperPreemptively && (this.IsCharacterForCollisions || this.AllyScale > AllyCollisionScale.None)) return false; //they're immune

        // The character-and-monster immunity skips spell actors, so a spell actor that is also a
        // character or monster is not blocked by it. Like the ally immunity above, it outranks
        // every collide rule below.
        if (this.IsImmuneToCharactersAndMonstersForCollisionsSuperPreemptively && (Other.IsCharacterForCollisions || Other.AllyScale > AllyCollisionScale.None || Other.MonsterCollisionScale != MonsterCollisionScale.None) && !Other.IsSpellActorForCollisions) return false; //we're immune
        if (Other.IsImmuneToCharactersAndMonstersForCollisionsSuperPreemptively && (this.IsCharacterForCollisions || this.AllyScale > AllyCollisionScale.None || this.MonsterCollisionScale != MonsterCollisionScale.None) && !this.IsSpellActorForCollisions) return false; //they're immune

        // Super-preemptive collisions come before the IsImmuneToAllCollisions check, so they apply
        // even to fully immune profiles.
        if (this.CollidesWithMonstersSuperPreemptively && Other.MonsterCollisionScale != MonsterCollisionScale.None) return true;
        if (Other.CollidesWithMonstersSuperPreemptively && this.MonsterCollisionScale != MonsterCollisionScale.None) return true;
        if (this.CollidesWithCharactersSuperPreemptively && Other.IsCharacterForCollisions) return true;
        if (Other.CollidesWithCharactersSuperPreemptively && this.IsCharacterForCollisions) return true;
        if (this.CollidesWithSpellsSuperPreemptively && Other.IsSpellActorForCollisions) return true;
        if (Other.CollidesWithSpellsSuperPreemptively && this.IsSpellActorForCollisions) return true;
        // Unlike its neighbours, this rule needs the flag on both sides.
        if (this.CollidesWithAllBuildingOrGuardianStyleInteractiveObjectsSuperPreemptively && Other.CollidesWithAllBuildingOrGuardianStyleInteractiveObjectsSuperPreemptively) return true;
        if (this.CollidesWithAlliesSuperPreemptively && Other.AllyScale > AllyCollisionScale.None) return true;
        if (Other.CollidesWithAlliesSuperPreemptively && this.AllyScale > AllyCollisionScale.None) return true;

        //Immunities
        if (this.IsImmuneToAllCollisions || Other.IsImmuneToAllCollisions) return false;

        // Any player collision type above None applies the ghostly-to-active-players rule; only
        // FromInvinciblePlayer also excludes monsters.
        if (PlayerCollisionType > PlayerCollisionType.None)
        {
            switch (PlayerCollisionType)
            {
                case PlayerCollisionType.FromInvinciblePlayer:
                    if (this.MonsterCollisionScale > MonsterCollisionScale.None || Other.MonsterCollisionScale > MonsterCollisionScale.None) return false;
                    break;
            }

            if (this.IsGhostlyToActivePlayerCharactersOnly || Other.IsGhostlyToActivePlayerCharactersOnly)
            {
                if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints)
                    return false;
            }
        }
        // Profiles that are ghostly to floors and grounds pass through them whatever the flags
        // say.
        if (this.IsGhostlyToFloorsAndGroundsOnly && (Other.IsGround || Other.IsFloor)) return false;
        if (Other.IsGhostlyToFloorsAndGroundsOnly && (this.IsGround || this.IsFloor)) return false;

        // Like the active-player check, this is lifted by IgnoreGhostlyConstraints; the
        // floor-and-ground check above is not.
        if (this.IsCharacterForCollisions || Other.IsCharacterForCollisions)
        {
            if (this.IsGhostlyToCharactersOnly || Other.IsGhostlyToCharactersOnly)
            {
                if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints)
                    return false;
            }
        }

        // Two allies, or two monsters, on different scales never collide; None on either side
        // skips the comparison.
        if (this.AllyScale > AllyCollisionScale.None && Other.AllyScale > AllyCollisionScale.None)
        {
            if (this.AllyScale != Other.AllyScale) return false;
        }

        if (this.MonsterCollisionScale > MonsterCollisionScale.None && Other.MonsterCollisionScale > MonsterCollisionScale.None)
        {
            if (this.MonsterCollisionScale != Other.MonsterCollisionScale) return false;
        }


        // Mutual-ignore flags for character-or-monster pairs. The character flag applies when
        // either side is a character. Inside this block, the second test reduces to this: unless
        // both sides are characters with no monster scale, the monster flag applies. Example: a
        // character against a monster of any scale is dropped when
        // IgnoreMonstersWhenWeAreBothCharactersOrMonsters is set.
        if (this.IsCharacterOrMonsterForCollisions && Other.IsCharacterOrMonsterForCollisions)
        {
            //If either of us is a player, and the player-related flag is set, then skip! (copied from below for neatness)
            if (this.IsCharacterForCollisions || Other.IsCharacterForCollisions)
            {
                //Only ignore it if THE PLAYER is Ghostly! Not if the MONSTER/other guy is ghostly!
                if ((CollisionFlags & CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters) == CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters) return false;
            }

            //If either of us is a Monster (and we didn't skip because we're both Monsters), and the monster-related flag is set, then skip!
            if (!((!this.IsCharacterOrMonsterForCollisions || this.IsCharacterForCollisions)
                                    && this.MonsterCollisionScale <= MonsterCollisionScale.None
                                    && (!Other.IsCharacterOrMonsterForCollisions || Other.IsCharacterForCollisions)
                                    && Other.MonsterCollisionScale <= MonsterCollisionScale.None))
            {
                //Only ignore it if THE MONSTER is Ghostly! Not if the FRIENDLY is ghostly!
                if ((CollisionFlags & CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters) == CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters) return false;
            }
        }



        //Ok, we crashed into something, now it's down to tags and god-tiles!
        //OK, the following considers NEITHER of us "normal" - it's both a specialty object
        if (this.IsSpecialtyObject && !Other.CanCollideWithSpecialtyObjects) return false;
        // Specialty objects meet only profiles that opt in with CanCollideWithSpecialtyObjects,
        // checked in both directions.
        if (Other.IsSpecialtyObject && !this.CanCollideWithSpecialtyObjects) return false;



        // Preemptive collisions run after the immunities above but before the ones below, so they
        // override the later immunities.
        if (this.CollidesWithCharactersPreemptively && Other.IsCharacterForCollisions) return true;
        if (Other.CollidesWithCharactersPreemptively && this.IsCharacterForCollisions) return true;
        if (this.CollidesWithSpellsPreemptively && Other.IsSpellActorForCollisions) return true;
        if (Other.CollidesWithSpellsPreemptively && this.IsSpellActorForCollisions) return true;

        // Tests the same spell-actor property as the CollidesWithSpellsPreemptively pair above,
        // under a different flag.
        if (this.CollidesWithSpellActorsPreemptively && Other.IsSpellActorForCollisions) return true;
        if (Other.CollidesWithSpellActorsPreemptively && this.IsSpellActorForCollisions) return true;

        if ((this.IsTopSolidOnly || this.CollidesWithTopSolidAsIfWasTopSolid) && (Other.IsTopSolidOnly || Other.CollidesWithTopSolidAsIfWasTopSolid)) return true; //trust hitboxes on both, top solids get precedence!

        // Reachable only in the first pass, when this profile is rising from below.
        if (IsAbleToCollideWithThingsThatCollideWithTopSolid)
        {
            if ((this.IsTopSolidOnly && Other.CanCollideWithTopSolid) ||
                (Other.IsTopSolidOnly && this.CollidesWithTopSolidDuringWorldSeedingOnly)) return true;
        }

        //watery adjustments for void loading, lava and water 'natch
        if ((CollisionType == CollisionType.WithWorldFlexible || CollisionType == CollisionType.WithWorldNoOverlap) && (!this.IsCharacterForCollisions && !Other.IsCharacterForCollisions))
        {
            // During world checks between non-characters, lava on either side always collides,
            // ahead of every immunity below.
            if (this.WaterType == WaterType.Lava || Other.WaterType == WaterType.Lava) return true;
        }

        // Character-or-monster pairs end here, so none of the later immunities or tag rules apply
        // to them. Ghostly ones drop out unless IgnoreGhostlyConstraints is set.
        if (this.IsCharacterOrMonsterForCollisions && Other.IsCharacterOrMonsterForCollisions)
        {
            if (this.IsCharacterForCollisions && Other.IsCharacterForCollisions) return false; //never collide players with players, ever
            if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints)
            {
                if (this.IsGhostlyCharacterOrMonsterForCollisions || Other.IsGhostlyCharacterOrMonsterForCollisions) return false; //ghostly only ignore things they're not supposed to
            }
            return true; //otherwise, if we're both simple character-style things, we're good too
        }
        // Two spell actors never collide, ahead of any tag match below.
        if (this.IsSpellActorForCollisions && Other.IsSpellActorForCollisions) return false; //spell actors don't mix
        if (this.IsImmuneToNonSpellActorsForCollisions && Other.IsNonSpellActorForCollisions) return false;
        if (Other.IsImmuneToNonSpellActorsForCollisions && this.IsNonSpellActorForCollisions) return false;
        // Outside the no-overlap world check, the except-during-with-world immunity applies;
        // during that check, the with-world-only immunity applies instead.
        if (CollisionType != CollisionType.WithWorldNoOverlap)
        {
            if (this.IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld && Other.IsNonSpellActorForCollisions) return false;
            if (Other.IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld && this.IsNonSpellActorForCollisions) return false;
        }

        //This one is used when we're specifically checking for loading in chunks, where we only want to care about walls and tiles
        else
        {
            if (this.IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly && Other.IsCharacterOrMonsterForCollisions) return false;
            if (Other.IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly && this.IsCharacterOrMonsterForCollisions) return false;
        }

        //This one is only used when we're going through a spell or effect
        if (IsCollisionFromSelf)
        {
            // IsCollisionFromSelf is true in the first pass and false in the reversed one. Both
            // branches therefore test the from-self immunity of the profile
            // CollidesWithLeastSpecific was called on, against the other profile.
            if (this.IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly && Other.IsCharacterOrMonsterForCollisions) return false;
        }
        else
        {
            if (Other.IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly && this.IsCharacterOrMonsterForCollisions) return false;
        }



        // Symmetric immunities: each kind is checked with either side as the immune one.
        if (this.IsImmuneToSpellActorsForCollisions && Other.IsSpellActorForCollisions) return false;
        if (Other.IsImmuneToSpellActorsForCollisions && this.IsSpellActorForCollisions) return false;
        if (this.IsImmuneToCharactersAndMonstersForCollisions && Other.IsCharacterOrMonsterForCollisions) return false;
        if (Other.IsImmuneToCharactersAndMonstersForCollisions && this.IsCharacterOrMonsterForCollisions) return false;
        if (this.IsImmuneToAngledForCollisions && Other.IsAngled) return false;
        if (Other.IsImmuneToAngledForCollisions && this.IsAngled) return false;
        if (this.IsImmuneToBuildingsForCollisions && Other.IsBuildingForCollisions) return false;
        if (Other.IsImmuneToBuildingsForCollisions && this.IsBuildingForCollisions) return false;
        if (this.IsImmuneToStaticObjectsForCollisions && Other.IsStaticObjectForCollisions) return false;
        if (Other.IsImmuneToStaticObjectsForCollisions && this.IsStaticObjectForCollisions) return false;
        if (this.IsImmuneToInvincibleEntitiesForCollisions && Other.IsInvincibleEntityForCollisions) return false;
        if (Other.IsImmuneToInvincibleEntitiesForCollisions && this.IsInvincibleEntityForCollisions) return false;
        if (this.IsImmuneToTileLayersForCollisions && Other.IsTileLayer) return false;
        if ((Other.IsImmuneToTileLayersForCollisions && this.IsTileLayer)) return false;
        // Any monster scale other than None counts as a monster here; the non-boss variant below
        // also needs BossType None on the monster.
        if (this.IsImmuneToMonstersForCollisions && Other.MonsterCollisionScale != MonsterCollisionScale.None) return false;
        if (Other.IsImmuneToMonstersForCollisions && this.MonsterCollisionScale != MonsterCollisionScale.None) return false;
        if (this.IsImmuneToNonBossMonstersForCollisions && Other.MonsterCollisionScale != MonsterCollisionScale.None && Other.BossType == BossType.None) return false;
        if (Other.IsImmuneToNonBossMonstersForCollisions && this.MonsterCollisionScale != MonsterCollisionScale.None && this.BossType == BossType.None) return false;
        if (this.IsImmuneToCharactersForCollisions && Other.IsCharacterForCollisions) return false;
        if (Other.IsImmuneToCharactersForCollisions && this.IsCharacterForCollisions) return false;


        if (CollisionType == CollisionType.WithWorldFlexible)
        {
            if (this.IsImmuneToCharactersAndMonstersDuringWithWorldFlexible && Other.IsCharacterOrMonsterForCollisions) return false;
            if (Other.IsImmuneToCharactersAndMonstersDuringWithWorldFlexible && this.IsCharacterOrMonsterForCollisions) return false;
        }

        // For this flag pair, ground collisions hold only on NWES or None side types. Any other
        // side type falls through to the later rules instead of returning false.
        if (this.IsGround && Other.CollidesWithGroundIfSideTypeNormalOrNone || Other.IsGround && this.CollidesWithGroundIfSideTypeNormalOrNone)
        {
            if (SideType == DisplaySideType.NWES || SideType == DisplaySideType.None) return true;
        }
        if (this.IsGround && Other.CollidesWithGround || Other.IsGround && this.CollidesWithGround) return true;
        if (this.IsFloor && Other.CollidesWithFloor || Other.IsFloor && this.CollidesWithFloor) return true;

        if (this.WaterType == WaterType.AcidWaterPool && Other.CollidesWithAcidWaterPools || Other.WaterType == WaterType.AcidWaterPool && this.CollidesWithAcidWaterPools) return true;
        if (this.WaterType == WaterType.AcidWaterOcean && Other.CollidesWithAcidWaterOceans || Other.WaterType == WaterType.AcidWaterOcean && this.CollidesWithAcidWaterOceans) return true;
        if (this.WaterType == WaterType.Lava && Other.CollidesWithLava || Other.WaterType == WaterType.Lava && this.CollidesWithLava) return true;

        // Only when the other layer is BG: anything without a water type then collides with a
        // profile that sets CollidesWithNonWaterOrLava.
        if (OtherLayerFunction == TileLayerFunction.BG)
        {
            if (Other.WaterType == WaterType.None && this.CollidesWithNonWaterOrLava) return true;
        }


        // Reachable only in the first pass, when this profile is falling from above; the
        // tile-layer side must be top-solid-only.
        if (IsAbleToCheckTopSolidCollisions)
        {
            if ((this.IsTileLayer && this.IsTopSolidOnly && Other.CanCollideWithTopSolid) ||
                (Other.IsTileLayer && Other.IsTopSolidOnly && this.CanCollideWithTopSolid)) return true;
        }

        if (CollisionType == CollisionType.WithWorldNoOverlap)
        {
            if ((this.IsTopSolidOnly && Other.CollidesWithTopSolidDuringWorldSeedingOnly) ||
                (Other.IsTopSolidOnly && this.CollidesWithTopSolidDuringWorldSeedingOnly)) return true;
        }

        // Reads this profile's own IsAbleToBePlacedOnNonGroundLocations: a profile without it
        // collides with anything that cannot be stood upon.
        if (!IsAbleToBePlacedOnNonGroundLocations)
        {
            if (Other.CannotBeStoodUpon) return true;
        }

        // Last resort: two entities collide, and anything else that reaches this point does not.
        if (this.IsEntityForCollisions && Other.IsEntityForCollisions) return true;
        return false;
    }
}
