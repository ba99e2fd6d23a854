/*
 * Advances a game entity's per-frame display state, scaled by Game.Instance.GameDeltaTime: light
 * fade, intermittent sounds, one-time text interjections, damage flash, sway rotation, actor
 * animation frames, footstep and landing sounds, and periodic floating text. UpdateNonSim runs
 * either for the in-chunk view or, with IsFromWorldMap set, for the world map. On the world map it
 * also moves the player character tile by tile, slides it around blocked tiles and sends
 * heartbeats. Requests that change shared game state are not applied here; they are queued as
 * QueuedAbilityUse objects through Game.Instance.QueueAbilityUse. Rotation limits and speed are
 * copied into locals, so windstorm, explosion and parent adjustments last only one frame, while
 * reversals at the limits are written back to the entity's RotationSpeed field.
 */
using Ionic.Zip;
using Steamworks;
using System.IO;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Security.AccessControl;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// IsFromWorldMap selects the world-map path. That path skips the paused-chunk early exit,
    /// intermittent sounds, the windstorm-generator hint and condition updates, and instead runs
    /// world-map movement for player characters. Every timed change below multiplies by
    /// GameDeltaTime, so each rate is per second.
    /// </summary>
    public void UpdateNonSim( bool IsFromWorldMap )
    {
        // In the chunk view nothing advances while all players are paused. A null chunk does not
        // stop the update.
        if( !IsFromWorldMap && CurrentChunk != null && CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused ) return;

        // An entity absent from its chunk for display purposes fades its light out at the type's
        // shrink speed and skips everything else. Otherwise the rest of the update runs.
        if( this.GetIsConsideredAbsentFromChunk( AbsenteeType.Display ) )
        {
            if( this.CurrentLightIntensity > 0 )
                this.CurrentLightIntensity -= this.TypeData.LightIntensityShrinkSpeed * Game.Instance.GameDeltaTime;
        }
        else
        {
            // Light grows back toward the type's maximum and is clamped there. With grow speed 2
            // and maximum 1, it takes half a second to go from zero to full.
            if( this.CurrentLightIntensity < this.TypeData.LightIntensityMax )
            {
                this.CurrentLightIntensity += this.TypeData.LightIntensityGrowSpeed * Game.Instance.GameDeltaTime;
                if( this.CurrentLightIntensity > this.TypeData.LightIntensityMax )
                    this.CurrentLightIntensity = this.TypeData.LightIntensityMax;
            }

            if( !IsFromWorldMap )
            {
                if( !IsFromWorldMap && this.TypeData.IntermittentSoundEffects != null && this.GetShouldPlaySounds( false, true ) )
                {
                    // The countdown runs only while the entity should play sounds, so it measures
                    // time on screen. At zero it picks a new random delay between the type's
                    // minimum and maximum and plays one sound from the list.
                    if( this.TimeOnscreenUntilNextIntermittentSoundEffectNonSim <= 0 )
                    {
                        this.TimeOnscreenUntilNextIntermittentSoundEffectNonSim = Configuration.PermanentRandom.NextFloat( this.TypeData.MinTimeBetweenIntermittentSoundEffects, this.TypeData.MaxTimeBetweenIntermittentSoundEffects );
                        // Configuration.PermanentRandom.Next(0, Length) has an exclusive upper
                        // bound, so every index in the sound list can be chosen and none past its
                        // end.
                        Game.Instance.PlaySound( this.TypeData.IntermittentSoundEffects[Configuration.PermanentRandom.Next( 0, this.TypeData.IntermittentSoundEffects.Length )], SoundType.GeneralSound );
                    }
                    else if( this.TimeOnscreenUntilNextIntermittentSoundEffectNonSim > 1000 ) //failsafe
                    {
                        // A countdown above 1000 seconds is treated as invalid and replaced with a
                        // fresh random delay instead of being counted down.
                        this.TimeOnscreenUntilNextIntermittentSoundEffectNonSim = Configuration.PermanentRandom.NextFloat( this.TypeData.MinTimeBetweenIntermittentSoundEffects, this.TypeData.MaxTimeBetweenIntermittentSoundEffects );
                    }
                    else
                        this.TimeOnscreenUntilNextIntermittentSoundEffectNonSim -= Game.Instance.GameDeltaTime;
                }

                // The windstorm-generator hint is considered only for the entity the local player
                // controls. It is skipped on a dedicated server and during game start, and applies
                // only while that one-time interjection is not yet in the encountered list.
                if( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart &&
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID && CurrentChunk != null &&
                    !Game.Instance.LocalPlayerAccount.EncounteredOneTimeInterjectionTypes.Contains( TextInterjectionType.FirstTimeNearWindstormGenerator ) )
                {
                    // A StartTextInterjection use is queued for each entity in the same chunk that
                    // renders, is a WindstormGenerator ignoring elite variants, and is within 500
                    // by Mat.VeryBasicWrongRange. This method does not add to the encountered list
                    // itself.
                    for( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                    {
                        GameEntity entity = this.CurrentChunk.GameEntities[i];
                        if( !entity.GetShouldRender() )
                            continue;
                        if( entity.TypeData.BaseTypeIgnoringElite != GameEntityType.WindstormGenerator )
                            continue;
                        if( Mat.VeryBasicWrongRange( this.CurrentLocation, entity.CurrentLocation ) > 500 )
                            continue;

                        QueuedAbilityUse queuedAbilityUse1 = QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ) );
                        queuedAbilityUse1.TextInterjectionType = TextInterjectionType.FirstTimeNearWindstormGenerator;
                        Game.Instance.QueueAbilityUse( queuedAbilityUse1 );
                    }
                }

                // Only the first condition of each type in the list gets its UpdateNonSim call
                // this frame. For a list [A1, B, A2], A1 and B are updated and A2 is skipped
                // because A1 of the same type comes earlier.
                if( this.OngoingConditions != null )
                {
                    for( int i = 0; i < this.OngoingConditions.Count; i++ )
                    {
                        OngoingCondition condition = this.OngoingConditions[i];

                        bool AlreadyHaveOneOfTypeBeforeIUpdatedIt = false;
                        for( int j = 0; j < i && j < this.OngoingConditions.Count; j++ ) //if the update removed an earlier element, make sure we don't go out of bounds
                        {
                            if( this.OngoingConditions[j].TypeData.Type == condition.TypeData.Type )
                            {
                                AlreadyHaveOneOfTypeBeforeIUpdatedIt = true;
                                break;
                            }
                        }
                        if( AlreadyHaveOneOfTypeBeforeIUpdatedIt )
                        {
                            continue;
                        }

                        // The condition receives this entity and may change the list. The outer
                        // loop rereads Count on each pass, so removals shorten the iteration
                        // instead of running past the end.
                        this.OngoingConditions[i].UpdateNonSim( this );
                    }
                }
            }

            // The flash ramps up at 6 per second to a full 1, which takes about 0.17 s, and then
            // the flag flips. It then decays at 2 per second back to 0, which takes half a second.
            if( this.IsFlashingUp )
            {
                this.FlashAmount += 6 * Game.Instance.GameDeltaTime;
                if( this.FlashAmount >= 1 )
                {
                    this.FlashAmount = 1;
                    this.IsFlashingUp = false;
                }
            }
            else
            {
                if( this.FlashAmount > 0 )
                    this.FlashAmount -= 2 * Game.Instance.GameDeltaTime;
                if( this.FlashAmount < 0 )
                    this.FlashAmount = 0;

                // Once any player has damaged an entity with the ReflectsDamage_Mission condition,
                // a new flash starts each time the previous one fully decays. The entity keeps
                // pulsing for as long as both hold.
                if( this.HasBeenDamagedByAnyPlayerSim && this.FlashAmount <= 0 && this.GetHasCondition( OngoingConditionType.ReflectsDamage_Mission ) )
                    this.IsFlashingUp = true;
            }

            // These locals are working copies. Changes from windstorm, explosion or parent
            // movement affect only this frame's rotation step and bounds, not the type data or the
            // stored speed.
            float RotationSpeed = this.RotationSpeed;
            float MaxAdditionalRandomRotationDegrees = this.TypeData.MaxAdditionalRandomRotationDegrees;
            float BaseRotationDegrees = this.TypeData.BaseRotationDegrees;

            switch( this.TypeData.Category )
            {
                case GameEntityCategory.StaticObject:
                    {
                        GameEntityInstanceStaticObjectSubData SubData = this.StaticObjectInstanceSubData;

                        // Static objects with zero sway speed skip all windstorm and explosion
                        // handling, including the decay of the explosion spin.
                        if( RotationSpeed != 0 )
                        {
                            // The windstorm tilt is recomputed from zero every frame, so it
                            // vanishes as soon as the storm intensity drops to zero.
                            SubData.WindstormRotationDegrees = 0;

                            if( this.TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm > 0 )
                            {
                                // Tilt is the type's added degrees times the storm intensity,
                                // rounded, and negated when the wind blows left: 20 degrees at
                                // intensity 0.5 gives 10, or -10. A windstorm type on the region's
                                // weather decides the direction; without one, the weather type's
                                // own flag does.
                                float Intensity = this.GetIntensityOfWindstormForMe();
                                if( Intensity > 0 )
                                {
                                    if( this.CurrentChunk.Region.WeatherTypeData.WindstormTypeData != null )
                                    {
                                        if( this.CurrentChunk.Region.WeatherTypeData.WindstormTypeData.IsBlowingToLeft )
                                            SubData.WindstormRotationDegrees = -Mathf.RoundToInt( this.TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm * Intensity );
                                        else
                                            SubData.WindstormRotationDegrees = Mathf.RoundToInt( this.TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm * Intensity );
                                    }
                                    else
                                    {
                                        if( this.CurrentChunk.Region.WeatherTypeData.IsBlowingToLeft )
                                            SubData.WindstormRotationDegrees = -Mathf.RoundToInt( this.TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm * Intensity );
                                        else
                                            SubData.WindstormRotationDegrees = Mathf.RoundToInt( this.TypeData.StaticObjectSubData.AddedRotationDegreesDuringWindstorm * Intensity );
                                    }
                                }
                            }

                            // Explosion spin adds to the speed's magnitude in whichever direction
                            // it already turns. During a windstorm only a tenth of it is added.
                            // With speed -30 and extra 20 the result is -50, or -32 in a storm.
                            if( SubData.ExplosionInducedExtraRotationSpeed != 0 )
                            {
                                if( SubData.WindstormRotationDegrees == 0 )
                                {
                                    if( RotationSpeed > 0 ) RotationSpeed += SubData.ExplosionInducedExtraRotationSpeed;
                                    else if( RotationSpeed < 0 ) RotationSpeed -= SubData.ExplosionInducedExtraRotationSpeed;
                                }
                                else
                                {
                                    if( RotationSpeed > 0 ) RotationSpeed += SubData.ExplosionInducedExtraRotationSpeed / 10;
                                    else if( RotationSpeed < 0 ) RotationSpeed -= SubData.ExplosionInducedExtraRotationSpeed / 10;
                                }

                                // The sway range is widened by a quarter of the extra spin on each
                                // side for this frame. Extra 20 moves the lower bound down by 5
                                // and the upper bound up by 5.
                                float AmountToExpand = SubData.ExplosionInducedExtraRotationSpeed / 4;
                                MaxAdditionalRandomRotationDegrees += AmountToExpand;
                                BaseRotationDegrees -= AmountToExpand;

                                // The extra spin decays by 3 per second and is floored at zero, so
                                // an extra of 20 lasts about 6.7 seconds.
                                SubData.ExplosionInducedExtraRotationSpeed -= 3 * Game.Instance.GameDeltaTime;
                                if( SubData.ExplosionInducedExtraRotationSpeed < 0 )
                                    SubData.ExplosionInducedExtraRotationSpeed = 0;
                            }

                            // Any nonzero windstorm tilt makes the object sway ten times faster
                            // this frame, on top of any explosion spin already added.
                            if( SubData.WindstormRotationDegrees != 0 )
                                RotationSpeed *= 10;
                        }
                    }
                    break;

                case GameEntityCategory.Actor:
                    {
                        GameEntityInstanceActorSubData SubData = this.ActorInstanceSubData;

                        // The soft outline scaler animates until it finishes. On the frame it
                        // finishes, the outline stance is reset to standing. The outline rotation
                        // advances only while the scaler is still running.
                        if( SubData != null && SubData.SoftOutlineScaler != null && !SubData.SoftOutlineScaler.HasFinished )
                        {
                            SubData.SoftOutlineScaler.Update();
                            if( SubData.SoftOutlineScaler.HasFinished )
                                SubData.SoftOutlineStance = ActorImageStance.Standing; //stop at standing
                            if( SubData.SoftOutlineRotationSpeed != 0 )
                                SubData.SoftOutlineRotation += SubData.SoftOutlineRotationSpeed * Game.Instance.GameDeltaTime;
                        }

                        // The oblivion crystal offset is tracked for character actors while the
                        // crystal is unsmashed. This applies to player characters, and to types
                        // flagged to show the crystal.
                        if( this.CharacterInstanceSubData != null && !World.Instance.HasOblivionCrystalBeenSmashed &&
                            ( this.PlayerCharacterInstanceSubData != null ||
                        ( this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.ShouldShowOblivionCrystal ) ) )
                        {
                            // The target offset is the collision half-width plus 20, times the
                            // current scale. Half-width 30 at scale 1 gives 50, or -50 when facing
                            // east.
                            float PushBackX = ( this.TypeData.BaseCollisionWithActorHalfWidth + 20 ) * this.CurrentScaleSim;
                            if( this.ActorInstanceSubData.Facing == ActorFacingDirection.East )
                                PushBackX = -PushBackX;

                            // The stored offset slides toward the target at 200 units per second
                            // and is clamped so it never overshoots. Turning from -50 to 50 takes
                            // half a second.
                            if( this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal < PushBackX )
                            {
                                this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal += 200f * Game.Instance.GameDeltaTime;
                                if( this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal > PushBackX )
                                    this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal = PushBackX;
                            }
                            else if( this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal > PushBackX )
                            {
                                this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal -= 200f * Game.Instance.GameDeltaTime;
                                if( this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal < PushBackX )
                                    this.CharacterInstanceSubData.LastOffsetXOfOblivionCrystal = PushBackX;
                            }
                        }

                        // On the world map, a standing soft outline shows the actor in the run
                        // stance.
                        if( IsFromWorldMap )
                        {
                            if( SubData.SoftOutlineStance == ActorImageStance.Standing )
                                this.ActorInstanceSubData.Stance = ActorImageStance.Run;

                            if( this.PlayerCharacterInstanceSubData != null )
                            {
                                // A multiplayer client's own character sends a heartbeat ability
                                // use every 3 seconds of world-map time. The accumulator resets
                                // after each send, so leftover time beyond 3 seconds is not
                                // carried over.
                                if( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient &&
                                    this.PrimaryKeyID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID )
                                {
                                    Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap += Game.Instance.GameDeltaTime;
                                    if( Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap >= 3 )
                                    {
                                        QueuedAbilityUse queuedAbilityUse2 =
                                            QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.HeartbeatMessageWhilePlayerIsOnWorldMap ) );
                                        Game.Instance.QueueAbilityUse( queuedAbilityUse2 );
                                        Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0;
                                    }
                                }

                                //mark worldmap as visited
                                if( !World.Instance.HasWorldMapEverBeenVisited && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                                    this.PrimaryKeyID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID &&
                                    ( this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X != 0 ||
                                        this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y != 0 ) ) //once they move in ANY direction, count it
                                {
                                    // Tile (0,0) is where the teleport below places the character,
                                    // so moving off it in any direction counts as a visit. The
                                    // ability use is queued on each update while the flag stays
                                    // unset.
                                    QueuedAbilityUse queuedAbilityUse2 =
                                        QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.MarkWorldMapAsHavingBeenVisited ) );
                                    Game.Instance.QueueAbilityUse( queuedAbilityUse2 );
                                }

                                //send them back to town when standing somewhere they cannot be
                                if( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                                    this.PrimaryKeyID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID )
                                {
                                    // The current tile is valid if it holds an enterable region,
                                    // or holds no region and the entity may stand in non-region
                                    // space. Otherwise the character is placed at tile (0,0).
                                    Region RegionAtMyLocation = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated( this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y );
                                    if( RegionAtMyLocation != null && RegionAtMyLocation.GetCanBeEnteredBy( this ) ||
                                        RegionAtMyLocation == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( this.PlayerCharacterInstanceSubData.WorldMapLocationSim ) )
                                    {
                                    }
                                    else
                                    {
                                        //well, we apparently didn't have enough preloaded data for regions that we just gererated.
                                        //so instead of logging out, lets just teleport them to the town
                                        this.PlayerCharacterInstanceSubData.SetWorldMapLocation( ZenmevelPoint.Create( 0, 0 ), true );
                                    }
                                }

                                // With no input on either axis the speed resets to zero, so every
                                // new move restarts the ramp from the bottom.
                                if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim == 0 && this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim == 0 )
                                    this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim = 0;
                                else
                                {
                                    // Speed ramps in stages. From rest it jumps to 1, then rises
                                    // at 7 per second to 2 in about 0.14 s, then at 1.25 per
                                    // second to a cap of 4, which takes 1.6 s more.
                                    if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim < 1 )
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim = 1;
                                    else if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim < 2 )
                                    {
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim += 7 * Game.Instance.GameDeltaTime;
                                        if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim >= 2 )
                                            this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim = 2;
                                    }
                                    else if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim < 4 )
                                    {
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim += 1.25f * Game.Instance.GameDeltaTime;
                                        if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim >= 4 )
                                            this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim = 4;
                                    }
                                    else
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim = 4;


                                    // These are per-frame steps in non-isometric map coordinates:
                                    // axis multiplier times speed times delta. Multiplier 1, speed
                                    // 4 and delta 0.05 give a step of 0.2.
                                    float RegularMovementXMult = ( Game.Instance.GameDeltaTime *
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim *
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim );

                                    float RegularMovementYMult = ( Game.Instance.GameDeltaTime *
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim *
                                        this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedNonSim );



                                    // Records the tile type of the last impasse bumped into this
                                    // frame. A Y-axis hit overrides an X-axis one.
                                    WorldMapTileType BlockedTileType = WorldMapTileType.None;

                                    //DO X
                                    if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim != 0 )
                                    {
                                        // The X step is tested alone, from the current position
                                        // with Y unchanged. The moved point is translated to an
                                        // isometric tile, and the region at that tile is checked.
                                        Vector2 TemporaryLocation = new Vector2(
                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x + RegularMovementXMult,
                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y );
                                        ZenmevelPoint TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                            TemporaryLocation );

                                        Region TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                            TemporaryTranslated );

                                        // A tile is passable if it holds a region this entity may
                                        // enter, or holds no region and the entity may move into
                                        // non-region space. The same test is reused for every
                                        // candidate position below.
                                        if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                            ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                        {
                                            //this is fine
                                        }
                                        else
                                        {
                                            // Only regions whose building type is Impasse record a
                                            // tile type for the interjection check further down.
                                            if( TemporaryExistingRegion != null && TemporaryExistingRegion.TypeData.BuildingType == GeneralBuildingType.Impasse )
                                                BlockedTileType = TemporaryExistingRegion.TypeData.TileType;

                                            //ok, we're going to check the other options instead
                                            bool FallbackMovementWasSuccessful = false;
                                            // Sliding along obstacles is tried only for pure
                                            // horizontal input. With input on both axes, a blocked
                                            // X step is simply dropped.
                                            if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim == 0 )
                                            {
                                                // The sideways offset is 0.6875 of the X step and
                                                // stays fixed while the X step shrinks. For a 0.2
                                                // step the offset is 0.1375; the diagonal is tried
                                                // upward first, then downward.
                                                float SharedFallbackMovement = RegularMovementXMult * 0.6875f;

                                                int ExtraAttempts = 16;
                                                while( !FallbackMovementWasSuccessful && ExtraAttempts > 0 )
                                                {
                                                    //UP
                                                    TemporaryLocation = new Vector2(
                                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x + RegularMovementXMult,
                                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y +
                                                        SharedFallbackMovement );
                                                    TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                                        TemporaryLocation );

                                                    TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                                        TemporaryTranslated );

                                                    if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                                     ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                                    {
                                                        // A successful diagonal replaces the Y step. Y input
                                                        // is zero in this case, so the Y block below is
                                                        // skipped, and this step is checked again only in
                                                        // the combined test.
                                                        FallbackMovementWasSuccessful = true;

                                                        //if you move up right instead, do that
                                                        RegularMovementYMult = SharedFallbackMovement;
                                                    }

                                                    if( !FallbackMovementWasSuccessful )
                                                    {
                                                        //DOWN
                                                        TemporaryLocation = new Vector2(
                                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x + RegularMovementXMult,
                                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y -
                                                            SharedFallbackMovement );
                                                        TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                                            TemporaryLocation );

                                                        TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                                            TemporaryTranslated );

                                                        if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                                         ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                                        {
                                                            FallbackMovementWasSuccessful = true;

                                                            //if you move up right instead, do that
                                                            RegularMovementYMult = -SharedFallbackMovement;
                                                        }

                                                    }

                                                    // Each failed pair of probes halves the X step: 0.2,
                                                    // 0.1, 0.05 and so on. When the counter reaches 1
                                                    // the X step becomes zero, leaving one last try at a
                                                    // pure vertical slide before the loop ends.
                                                    if( !FallbackMovementWasSuccessful )
                                                    {
                                                        RegularMovementXMult /= 2;
                                                        --ExtraAttempts;
                                                        if( ExtraAttempts == 1 )
                                                            RegularMovementXMult = 0;
                                                    }
                                                }
                                            }
                                            // If no probe succeeded, the character does not move
                                            // horizontally this frame.
                                            if( !FallbackMovementWasSuccessful )
                                                RegularMovementXMult = 0;
                                        }
                                    }



                                    //DO Y
                                    if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim != 0 )
                                    {
                                        // The Y step is tested from the original position, not
                                        // from where the X step would lead. The combined position
                                        // is checked afterwards.
                                        Vector2 TemporaryLocation = new Vector2(
                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x,
                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y + RegularMovementYMult );
                                        ZenmevelPoint TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                            TemporaryLocation );

                                        Region TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                            TemporaryTranslated );

                                        if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                            ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                        {
                                            //this is fine
                                        }
                                        else
                                        {
                                            if( TemporaryExistingRegion != null && TemporaryExistingRegion.TypeData.BuildingType == GeneralBuildingType.Impasse )
                                                BlockedTileType = TemporaryExistingRegion.TypeData.TileType;

                                            //ok, we're going to check the other options instead
                                            bool FallbackMovementWasSuccessful = false;
                                            // Mirrors the X case: only pure vertical input slides
                                            // sideways. The sideways offset is the Y step divided
                                            // by 0.6875, so a 0.1375 step gives 0.2, tried to the
                                            // right first and then to the left.
                                            if( this.PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim == 0 )
                                            {
                                                float SharedFallbackMovement = RegularMovementYMult / 0.6875f;

                                                int ExtraAttempts = 16;
                                                while( !FallbackMovementWasSuccessful && ExtraAttempts > 0 )
                                                {
                                                    //RIGHT
                                                    TemporaryLocation = new Vector2(
                                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x +
                                                        SharedFallbackMovement,
                                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y + RegularMovementYMult );
                                                    TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                                        TemporaryLocation );

                                                    TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                                        TemporaryTranslated );

                                                    if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                                     ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                                    {
                                                        // The sideways X step chosen here is checked
                                                        // together with the Y step in the combined test
                                                        // below.
                                                        FallbackMovementWasSuccessful = true;

                                                        //if you move up right instead, do that
                                                        RegularMovementXMult = SharedFallbackMovement;
                                                    }

                                                    if( !FallbackMovementWasSuccessful )
                                                    {
                                                        //LEFT
                                                        TemporaryLocation = new Vector2(
                                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x -
                                                            SharedFallbackMovement,
                                                            this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y +
                                                            RegularMovementYMult );
                                                        TemporaryTranslated = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                                            TemporaryLocation );

                                                        TemporaryExistingRegion = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                                            TemporaryTranslated );

                                                        if( TemporaryExistingRegion != null && TemporaryExistingRegion.GetCanBeEnteredBy( this ) ||
                                                         ( TemporaryExistingRegion == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated ) ) )
                                                        {
                                                            FallbackMovementWasSuccessful = true;

                                                            //if you move up right instead, do that
                                                            RegularMovementXMult = -SharedFallbackMovement;
                                                        }

                                                    }

                                                    // Uses the same halving as the X case. The step is
                                                    // zeroed when one attempt remains, and dropped
                                                    // entirely if nothing succeeds.
                                                    if( !FallbackMovementWasSuccessful )
                                                    {
                                                        RegularMovementYMult /= 2;
                                                        --ExtraAttempts;
                                                        if( ExtraAttempts == 1 )
                                                            RegularMovementYMult = 0;
                                                    }
                                                }
                                            }
                                            if( !FallbackMovementWasSuccessful )
                                                RegularMovementYMult = 0;
                                        }
                                    }


                                    // Bumping into one of four impasse tile types maps to that
                                    // type's own one-time interjection. Any other blocked tile
                                    // maps to None and shows nothing.
                                    if( BlockedTileType != WorldMapTileType.None )
                                    {
                                        TextInterjectionType type = TextInterjectionType.None;
                                        switch( BlockedTileType )
                                        {
                                            case WorldMapTileType.JunkyardRoboticTowers:
                                                type = TextInterjectionType.TriedToEnterImpasse_SkelebotTower;
                                                break;
                                            case WorldMapTileType.TheDeepTown:
                                                type = TextInterjectionType.TriedToEnterImpasse_DeepTown;
                                                break;
                                            case WorldMapTileType.LavaFlatsTowers:
                                                type = TextInterjectionType.TriedToEnterImpasse_LavaTower;
                                                break;
                                            case WorldMapTileType.ThawingTowers:
                                                type = TextInterjectionType.TriedToEnterImpasse_ThawingTower;
                                                break;
                                        }
                                        if( type != TextInterjectionType.None )
                                        {
                                            // As with the windstorm hint, the interjection is
                                            // queued only for the local controlled entity, outside
                                            // a dedicated server and game start. It is queued only
                                            // until that type is recorded as encountered.
                                            if( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart &&
                                                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID &&
                                                !Game.Instance.LocalPlayerAccount.EncounteredOneTimeInterjectionTypes.Contains( type ) )
                                            {
                                                QueuedAbilityUse queuedAbilityUse3 = QueuedAbilityUse.Create( this.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ) );
                                                queuedAbilityUse3.TextInterjectionType = type;
                                                Game.Instance.QueueAbilityUse( queuedAbilityUse3 );
                                            }
                                        }
                                    }

                                    // The final move applies both steps together and must pass the
                                    // same passability test. If the combination is not passable,
                                    // the character stays where it is this frame even when each
                                    // axis passed alone.
                                    Vector2 TemporaryLocation2 = new Vector2(
                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.x + RegularMovementXMult,
                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim.y + RegularMovementYMult );
                                    ZenmevelPoint TemporaryTranslated2 = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(
                                        TemporaryLocation2 );

                                    Region TemporaryExistingRegion2 = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                        TemporaryTranslated2 );

                                    if( TemporaryExistingRegion2 != null && TemporaryExistingRegion2.GetCanBeEnteredBy( this ) ||
                                        ( TemporaryExistingRegion2 == null && this.GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( TemporaryTranslated2 ) ) )
                                    {
                                        Region OldLocationNonSim = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(
                                            this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                                            this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y );

                                        // The fine coordinates update on every passable move.
                                        // UpdateEntityWorldMapLocation is called only when the
                                        // translated tile differs from the current simulated tile.
                                        this.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim = TemporaryLocation2;

                                        if( TemporaryTranslated2 != this.PlayerCharacterInstanceSubData.WorldMapLocationSim )
                                            this.UpdateEntityWorldMapLocation( TemporaryTranslated2, false );
                                    }
                                }

                            }
                        }

                        // AdditionalRunMultiplier scales both the animation speed and the return
                        // of surface tilt. It stays 1 except for run and walk stances in the chunk
                        // view.
                        ActorImageStance animState = SubData.Stance;

                        float AdditionalRunMultiplier = 1;
                        switch( animState )
                        {
                            case ActorImageStance.Run:
                            case ActorImageStance.Walk:
                                {
                                    // Types flagged to ignore speed, or with no maximum rate, keep
                                    // a multiplier of 1. Below the walk threshold, the speed is
                                    // divided by MovementAccelerationSlowsAfter; otherwise it is
                                    // divided by MaximumMovementRate. With a maximum of 400 and a
                                    // current speed of 200 above the threshold, the animation
                                    // plays at half speed.
                                    if( !this.TypeData.ActorSubData.AnimationsIgnoreSpeedPercent && this.TypeData.ActorSubData.MaximumMovementRate > 0 )
                                    {
                                        if( IsFromWorldMap )
                                        {
                                        }
                                        else
                                        {
                                            float FinalMovement = Mathf.Abs( this.ActorInstanceSubData.CurrentMovementRateX );
                                            if( FinalMovement < this.TypeData.ActorSubData.MovementConsideredAWalkBefore )
                                                AdditionalRunMultiplier = FinalMovement / this.TypeData.ActorSubData.MovementAccelerationSlowsAfter;
                                            else
                                                AdditionalRunMultiplier = FinalMovement / this.TypeData.ActorSubData.MaximumMovementRate;
                                        }
                                    }
                                }
                                break;
                        }


                        // On the world map the actor is drawn upright, with no wall-crawling
                        // offset.
                        if( IsFromWorldMap )
                        {
                            this.ActorInstanceSubData.CurrentRotationFromStandingOnAngledSurface = 0;
                            this.ActorInstanceSubData.CurrentRotationFromBeingWallCrawler = 0;
                            this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY = 0;
                        }
                        else
                        {
                            // Flying actors, immobile actors and types without a surface angle do
                            // not tilt. The next check then turns tilting on for any type whose
                            // monster class is not WallCrawler.
                            bool CanShowAngledSurfaceAxis = !this.GetEffectiveCanFly( false ) && this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface != 0 &&
                                !this.TypeData.CollisionProfile.IsImmobileObjectForCollisions;

                            // The wall-crawler shift needs a non-flying, mobile actor taller than
                            // 50 whose monster class is not WallCrawler.
                            bool CanShowWallCrawler = !this.GetEffectiveCanFly( false ) && !this.TypeData.CollisionProfile.IsImmobileObjectForCollisions &&
                                this.TypeData.CollisionProfile.MonsterClass != MonsterClass.WallCrawler && this.TypeData.BaseCollisionWithActorHeight > 50;

                            if( this.TypeData.CollisionProfile.MonsterClass != MonsterClass.WallCrawler )
                                CanShowAngledSurfaceAxis = true;

                            DisplaySideType TypeBeingSteppedOn = DisplaySideType.None;
                            if( CanShowAngledSurfaceAxis || CanShowWallCrawler )
                            {
                                // CalculateAngleBeingStoodOn runs only if at least one of the two
                                // effects is possible; otherwise the side type stays None.
                                TypeBeingSteppedOn = this.CalculateAngleBeingStoodOn(
                                    this.TypeData.CollisionProfile.MonsterClass != MonsterClass.WallCrawler );
                            }

                            bool IsWalkingOnTheSideOfAnAngledSurface = false;

                            if( CanShowAngledSurfaceAxis )
                            {
                                float GoalFacing = 0;

                                // A negative surface angle swaps the NW and NE sides, so the tilt
                                // logic below handles the mirrored side.
                                if( this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface < 0 )
                                {
                                    switch( TypeBeingSteppedOn )
                                    {
                                        case DisplaySideType.NWAngled: TypeBeingSteppedOn = DisplaySideType.NEAngled; break;
                                        case DisplaySideType.NEAngled: TypeBeingSteppedOn = DisplaySideType.NWAngled; break;
                                    }
                                }

                                switch( TypeBeingSteppedOn )
                                {
                                    // NW slopes tilt toward 360 minus the angle's magnitude, so an
                                    // angle of 20 gives a goal of 340. Rotation below the goal is
                                    // first set to 360, so it turns down to the goal at 200
                                    // degrees per second; 360 to 340 takes 0.1 s. Negative angles
                                    // tilt only when facing west, and only movement of the actor's
                                    // own will tilts it.
                                    case DisplaySideType.NWAngled:
                                        IsWalkingOnTheSideOfAnAngledSurface = true;
                                        if( this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 || this.ActorInstanceSubData.Facing == ActorFacingDirection.West )
                                        {
                                            if( this.ActorInstanceSubData.IsMovingOfOwnFreeWill )
                                            {
                                                if( this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 )
                                                    GoalFacing = 360 - this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                else
                                                    GoalFacing = 360 + this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;

                                                if( SubData.CurrentRotationFromStandingOnAngledSurface < GoalFacing )
                                                    SubData.CurrentRotationFromStandingOnAngledSurface = 360; //this is necessary to make it turn the right way

                                                if( SubData.CurrentRotationFromStandingOnAngledSurface > GoalFacing )
                                                {
                                                    SubData.CurrentRotationFromStandingOnAngledSurface -= 200 * Game.Instance.GameDeltaTime;
                                                    if( SubData.CurrentRotationFromStandingOnAngledSurface < GoalFacing )
                                                        SubData.CurrentRotationFromStandingOnAngledSurface = GoalFacing;
                                                }
                                            }
                                        }
                                        break;

                                    // NE slopes mirror this. The goal is the angle's magnitude,
                                    // rotation above it is reset to 0, and it turns up at 200
                                    // degrees per second. Negative angles need an east facing.
                                    case DisplaySideType.NEAngled:
                                        IsWalkingOnTheSideOfAnAngledSurface = true;
                                        if( this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 || this.ActorInstanceSubData.Facing == ActorFacingDirection.East )
                                        {
                                            if( this.ActorInstanceSubData.IsMovingOfOwnFreeWill )
                                            {
                                                if( this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface > 0 )
                                                    GoalFacing = this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;
                                                else
                                                    GoalFacing = -this.TypeData.ActorSubData.AngleToRotateWhenOnAngledSurface;

                                                if( SubData.CurrentRotationFromStandingOnAngledSurface > GoalFacing )
                                                    SubData.CurrentRotationFromStandingOnAngledSurface = 0; //this is necessary to make it turn the right way

                                                if( SubData.CurrentRotationFromStandingOnAngledSurface < GoalFacing )
                                                {
                                                    SubData.CurrentRotationFromStandingOnAngledSurface += 200 * Game.Instance.GameDeltaTime;
                                                    if( SubData.CurrentRotationFromStandingOnAngledSurface > GoalFacing )
                                                        SubData.CurrentRotationFromStandingOnAngledSurface = GoalFacing;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }

                            // Off an angled side, tilt returns to zero the shorter way. Above 180
                            // it rises to 360 and wraps to 0; otherwise it falls to 0. Both move
                            // at 100 degrees per second times the run multiplier, and movement not
                            // of the actor's own will snaps the tilt to zero.
                            if( !IsWalkingOnTheSideOfAnAngledSurface && SubData.CurrentRotationFromStandingOnAngledSurface != 0 )
                            {
                                if( this.ActorInstanceSubData.IsMovingOfOwnFreeWill )
                                {
                                    //take 360 as south

                                    if( SubData.CurrentRotationFromStandingOnAngledSurface > 180 )
                                    {
                                        SubData.CurrentRotationFromStandingOnAngledSurface += 100 * Game.Instance.GameDeltaTime *
                                            AdditionalRunMultiplier;
                                        if( SubData.CurrentRotationFromStandingOnAngledSurface >= 360 )
                                            SubData.CurrentRotationFromStandingOnAngledSurface = 0;
                                    }
                                    else
                                    {
                                        SubData.CurrentRotationFromStandingOnAngledSurface -= 100 * Game.Instance.GameDeltaTime *
                                            AdditionalRunMultiplier;
                                        if( SubData.CurrentRotationFromStandingOnAngledSurface <= 0 )
                                            SubData.CurrentRotationFromStandingOnAngledSurface = 0;
                                    }
                                }
                                else
                                    SubData.CurrentRotationFromStandingOnAngledSurface = 0;
                            }

                            //NOW SET UP WALL-CRAWLING SHIFTS

                            if( CanShowWallCrawler )
                            {
                                // On either angled side the wall-crawler offset rises at 200 per
                                // second to 30, which it reaches in 0.15 s. Elsewhere it falls
                                // back to 0 at the same rate.
                                float GoalOffsetLength = 0;
                                bool ShouldRotate = false;

                                switch( TypeBeingSteppedOn )
                                {
                                    case DisplaySideType.NWAngled:
                                    case DisplaySideType.NEAngled:
                                        GoalOffsetLength = 30;
                                        ShouldRotate = true;
                                        break;
                                }

                                if( ShouldRotate )
                                {
                                    if( SubData.AmountToOffsetImagesAndShrinkHeightY < GoalOffsetLength )
                                    {
                                        SubData.AmountToOffsetImagesAndShrinkHeightY += 200 * Game.Instance.GameDeltaTime;
                                        if( SubData.AmountToOffsetImagesAndShrinkHeightY > GoalOffsetLength )
                                            SubData.AmountToOffsetImagesAndShrinkHeightY = GoalOffsetLength;
                                    }
                                }
                                else
                                {
                                    if( SubData.AmountToOffsetImagesAndShrinkHeightY > GoalOffsetLength )
                                    {
                                        SubData.AmountToOffsetImagesAndShrinkHeightY -= 200 * Game.Instance.GameDeltaTime;
                                        if( SubData.AmountToOffsetImagesAndShrinkHeightY < GoalOffsetLength )
                                            SubData.AmountToOffsetImagesAndShrinkHeightY = GoalOffsetLength;
                                    }
                                }
                            }
                        }



                        // There is one counter per stance, indexed by the stance's integer value,
                        // so stance values must be below 7. Each counter is created lazily from
                        // that stance's image set and stays null if the set has no images.
                        if( SubData.AnimationCounters == null )
                            SubData.AnimationCounters = new Counter[7];

                        if( SubData.AnimationCounters[(int)SubData.Stance] == null )
                        {
                            GameImageSet InitImageSet = this.TypeData.ActorSubData.ImageSet.GetImageArray( SubData.Stance );
                            if( InitImageSet != null && InitImageSet.Images != null )
                                SubData.AnimationCounters[(int)SubData.Stance] = new Counter( this.TypeData.ActorSubData.ImageSet.AnimationSpeed,
                                    0, InitImageSet.Images.Length, InitImageSet.CountsUpAndDown );
                        }

                        // Monsters farther than the AI processing range from every player keep
                        // their current frame. So do actors in a chunk halted because all players
                        // paused.
                        bool aiHaltDueToDistance = false;
                        if( this.CurrentChunk != null && this.CalculateIsMonster() )
                        {
                            if( !this.CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer( true ) )
                                aiHaltDueToDistance = true;
                        }

                        if( this.CurrentChunk == null ||
                            ( !this.CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused && !aiHaltDueToDistance ) )
                        {
                            // The frame index is shared across stances. When another stance last
                            // set it, the new stance's counter is moved to that frame if it is in
                            // range, so switching stance continues the cycle instead of restarting
                            // it.
                            int PriorAnimationIndex = SubData.CurrentAnimationIndex;
                            Counter animCounter = SubData.AnimationCounters[(int)SubData.Stance];
                            if( animCounter != null )
                            {
                                if( PriorAnimationIndex != animCounter.IntCount )
                                {
                                    if( PriorAnimationIndex < animCounter.MaxIntCount )
                                        animCounter.SetToValue( PriorAnimationIndex );
                                }

                                // The counter advances by the run multiplier and returns the new
                                // frame index. The frame count is stored for the footstep timing
                                // below.
                                SubData.CurrentAnimationIndex = animCounter.Update( AdditionalRunMultiplier );
                                SubData.CurrentMaxAnimationIndex = animCounter.MaxIntCount;
                            }
                            else
                                animCounter = null;

                            //Footsteps!
                            if( this.PlayerCharacterInstanceSubData != null )
                            {
                                // Footsteps play only for the locally controlled, non-flying
                                // entity in the chunk view.
                                if( !IsFromWorldMap && Game.Instance.LocalPlayerAccount != null &&
                                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this && this.CurrentChunk != null && !this.GetEffectiveCanFly( false ) )
                                {
                                    //we want to play a step sound!
                                    string GroundSoundType = "Ground";
                                    // The sound prefix starts as Ground and is then replaced, in
                                    // order, by the region's ground sound type, by Wood inside a
                                    // dungeon interior, and by ShallowWater in water. The last
                                    // match wins.
                                    if( this.CurrentChunk.Region != null )
                                        GroundSoundType = this.CurrentChunk.Region.TypeData.RegionTypeData.GroundSoundType;
                                    if( this.CurrentChunk.Metadata != null && this.CurrentChunk.Metadata.DungeonNode.IsInterior )
                                    {
                                        GroundSoundType = "Wood";
                                    }
                                    if( this.CalculateIsInWater() != WaterType.None )
                                    {
                                        GroundSoundType = "ShallowWater"; //override text with water text
                                    }

                                    // A step sounds when the frame changes in a moving stance
                                    // without a StormDash. Frame 0 plays the right step and the
                                    // middle frame plays the left, so with 8 frames, frame 4 plays
                                    // the left step.
                                    if( PriorAnimationIndex != SubData.CurrentAnimationIndex && SubData.IsMovingStance &&
                                        !this.GetHasCondition( OngoingConditionType.StormDash ) && GroundSoundType != "" )
                                    {
                                        if( SubData.CurrentAnimationIndex == 0 )
                                        {
                                            Game.Instance.PlayInstantSound( GroundSoundType + "Step(R)", SoundType.GeneralSound, false );
                                        }
                                        else if( SubData.CurrentAnimationIndex == ( SubData.CurrentMaxAnimationIndex >> 1 ) )
                                        {
                                            Game.Instance.PlayInstantSound( GroundSoundType + "Step(L)", SoundType.GeneralSound, false );
                                        }
                                    }

                                    // A landing sound plays when a jump or fall becomes standing,
                                    // running or walking. It also plays when running or walking
                                    // stops into standing.
                                    if( SubData.PriorStance != SubData.Stance && GroundSoundType != "" )
                                    {
                                        switch( SubData.PriorStance )
                                        {
                                            case ActorImageStance.Jump:
                                            case ActorImageStance.Fall:
                                                switch( SubData.Stance )
                                                {
                                                    case ActorImageStance.Standing:
                                                    case ActorImageStance.Run:
                                                    case ActorImageStance.Walk:
                                                        Game.Instance.PlayInstantSound( "LandOn" + GroundSoundType, SoundType.GeneralSound, false );
                                                        break;
                                                }
                                                break;

                                            case ActorImageStance.Run:
                                            case ActorImageStance.Walk:
                                                {
                                                    switch( SubData.Stance )
                                                    {
                                                        case ActorImageStance.Standing:
                                                            Game.Instance.PlayInstantSound( "LandOn" + GroundSoundType, SoundType.GeneralSound, false );
                                                            break;
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // The prior stance is stored only when animation ran, so a stance
                            // change during a halt is still detected on the next update that runs.
                            SubData.PriorStance = SubData.Stance;
                        }
                    }
                    break;
            }













            //now, if we are tied to an actor movement rate AND have a parent object, then take that into account

            if( this.TypeData.RotationSpeedBasedOffParentMovementSpeed )
            {
                // The sway speed follows the parent actor's horizontal speed as a fraction of its
                // maximum. For parents that cannot flip their image, only the speed's magnitude is
                // used. Speed 90 with a parent moving at 150 of a maximum 300 becomes 45.
                if( this.ParentEntity != null && this.ParentEntity.TypeData.Category == GameEntityCategory.Actor )
                {
                    float ParentSpeed = (float)this.ParentEntity.ActorInstanceSubData.CurrentMovementRateX;

                    if( !this.ParentEntity.TypeData.ActorSubData.CanFlipImageBasedOnFacing && ParentSpeed < 0 )
                        ParentSpeed = -ParentSpeed;

                    float PercentOfMaxSpeedParentMoving = ParentSpeed / (float)this.ParentEntity.TypeData.ActorSubData.MaximumMovementRate;

                    RotationSpeed *= PercentOfMaxSpeedParentMoving;


                    // The result is kept at least ExtraPieceMinimumRotationSpeed in magnitude,
                    // with its sign preserved. Zero counts as positive and becomes the minimum.
                    if( RotationSpeed >= 0 )
                    {
                        if( RotationSpeed <= this.TypeData.ExtraPieceMinimumRotationSpeed )
                            RotationSpeed = this.TypeData.ExtraPieceMinimumRotationSpeed;
                    }
                    else
                    {
                        if( RotationSpeed >= -this.TypeData.ExtraPieceMinimumRotationSpeed )
                            RotationSpeed = -this.TypeData.ExtraPieceMinimumRotationSpeed;
                    }
                }
            }


            // Rotation stops unless a parent exists and can currently fly.
            if( this.TypeData.NoRotationIfParentCannotFly )
            {
                bool RotationIsHalted = false;
                if( this.ParentEntity == null )
                    RotationIsHalted = true;
                else if( this.ParentEntity.GetEffectiveCanFly( false ) )
                    RotationIsHalted = false;
                else
                    RotationIsHalted = true;

                if( RotationIsHalted )
                    RotationSpeed = 0;
            }




            // The accumulated rotation advances by this frame's speed. In bounce mode, hitting a
            // bound clamps the angle to it and flips the sign of the stored RotationSpeed field,
            // which is the only rotation value that carries over to the next frame.
            this.AdditionalRotationDegrees += RotationSpeed * Game.Instance.GameDeltaTime;

            if( !this.TypeData.RotateThroughMaxInsteadOfReversing )
            {
                if( this.AdditionalRotationDegrees < BaseRotationDegrees )
                {
                    this.AdditionalRotationDegrees = BaseRotationDegrees;
                    this.RotationSpeed = -this.RotationSpeed;
                }
                if( this.AdditionalRotationDegrees > MaxAdditionalRandomRotationDegrees )
                {
                    this.AdditionalRotationDegrees = MaxAdditionalRandomRotationDegrees;
                    this.RotationSpeed = -this.RotationSpeed;
                }
            }
            else
            {
                // In wrap mode the angle wraps around between 0 and the maximum.
                // BaseRotationDegrees is not used as the lower bound on this path.
                if( this.AdditionalRotationDegrees < 0 )
                {
                    this.AdditionalRotationDegrees = MaxAdditionalRandomRotationDegrees;
                }
                if( this.AdditionalRotationDegrees > MaxAdditionalRandomRotationDegrees )
                {
                    this.AdditionalRotationDegrees = 0;
                }
            }

            // Types with an automatic floating-text key emit a localized, light yellow text at the
            // entity's center of mass once per period. This happens only while the entity renders
            // in a chunk.
            if( this.TypeData.AutomaticFloatingTextLocaKey != "" && CurrentChunk != null && this.GetShouldRender() )
            {
                if( this.SecondsSinceLastAutomaticFloatingTextEmission >= this.TypeData.AutomaticFloatingTextPeriod )
                {
                    NonSimFloatingText NewText = NonSimFloatingText.Create( Language.Current.GetValue( this.TypeData.AutomaticFloatingTextLocaKey ),
                        BitmapFontType.SommetBlackGradient, this.TypeData.AutomaticFloatingTextFontSize, 10, this.TypeData.AutomaticFloatingTextPeriod,
                        DrawLayer.PreGUI_IngameFloatingText );
                    NewText.LocationCenter = this.CalculateCenterOfMass( 0 ).ToVector2();
                    NewText.Color = ColorMath.LightYellow;
                    this.CurrentChunk.NonSimFloatingTexts.Add( NewText );

                    // The timer resets to zero instead of subtracting the period, so any time past
                    // the period is not carried over to the next emission.
                    this.SecondsSinceLastAutomaticFloatingTextEmission = 0;
                }
                else
                    this.SecondsSinceLastAutomaticFloatingTextEmission += Game.Instance.GameDeltaTime;
            }
        }
    }
}
