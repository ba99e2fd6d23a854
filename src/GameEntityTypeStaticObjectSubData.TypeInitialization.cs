/*
 * Configures one static-object entity type by writing fields on the passed GameEntityTypeData and
 * on this sub-data object, then loads the type's sprite art. Shared defaults are written first. A
 * large switch on BaseTypeIgnoringElite then picks a group (trees, bushes, crates, props,
 * fixtures, buildings, doors, secret passages or interactive items), and that group's nested
 * switches refine collision, durability, sound, light, door and interaction settings and build the
 * asset path. After the switch, the AnimatorDict choice gives a frame size used to load one square
 * image, an optional second image, or several numbered images into AnimatorsByRegionStatus. A zero
 * actor-collision height is finally derived from that size.
 */
using UnityEngine;
using System;

public partial class GameEntityTypeStaticObjectSubData {
    /// <summary>
    /// Produces its result only as side effects on TypeData and on this object's fields; nothing is
    /// returned. Later assignments overwrite earlier ones, so order matters throughout: defaults
    /// come first, then group settings, then per-type exceptions. Moving an exception above its
    /// group's shared lines would silently lose it. The method returns early in three places: an
    /// unhandled type in the default case, an AnimatorDict with no frame size, and a non-square
    /// AnimatorDict with animatorRow of 1 or less. Each early return skips image loading and the
    /// collision-size fallback at the very end.
    /// </summary>
    public void InitializeType( GameEntityTypeData TypeData ) {
        #region ramp up default vars
        // Baseline seeding spot for every type reaching this method. Many groups below restate or
        // replace it. The final value matters after the switch, because only AbsolutelyAnywhere
        // causes SelfDestructsIfNotStandingOnSolidGround to be cleared.
        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
        // Applies to every type handled here; no branch in this method sets it back to false.
        TypeData.CollisionProfile.IsStaticObjectForCollisions = true;
        // Written as 0 for every type, and no branch in this method assigns a different value.
        TypeData.StartingScaleWhenCreatedByNotNull = 0f;
        // Groups that never assign stamina keep this 45, such as the buildings, doors, passages
        // and the regular trees and bushes. Crates, breakable props, the regenerative poplar, the
        // windstorm generator and the totem replace it with their own values further down.
        TypeData.InherentMaxStamina = 45f; //slightly tougher than regular breakables, because they are more ubiquitous

        //This is the default case setup for all static objects - except for those that have manually defined paths
        string biggerPath = "";
        // Optional second image path. Only the SkelebotMainframe case fills it, so only that type
        // gets an entry in AnimatorsByRegionStatus[1].
        string secondaryPath = "";
        // Compression passed to the square-image loader and animator. Trees, bushes, the windstorm
        // generator and the totem raise it to UsuallyCompressed. The interactive items (switches,
        // hotline, mainframe, caches, chests and gates) set None. The multi-image branch ignores
        // this variable and always passes None.
        CompressionType compressionLevel = CompressionType.OptionalCompressed;
        // Frame-count argument handed to every loader and animator call below. Nothing in this
        // method changes it from 1.
        int animTime = 1;
        // Number of numbered images loaded by the non-square branch after the switch. Any type
        // choosing a 1PerRow or 2PerRow AnimatorDict must raise it above 1, or the method reports
        // an assertion failure and returns without art. EvilOutpost, EvilOverlordKeep and Pyramid
        // are the cases that set it, each to 2.
        int animatorRow = 1;
        #endregion
        // Dispatch is on BaseTypeIgnoringElite, which is also the value most groups concatenate
        // into their asset path. Several groups switch on FinalType internally instead (crates,
        // buildings, chests), so their inner cases match on that value.
        switch ( TypeData.BaseTypeIgnoringElite ) {

            #region base nature
            // Trees, dead trees and twig piles form one destructible group with randomised
            // rotation, drawn from the Trees folder. Every shared setting is written first. The
            // nested exceptions switch then overrides some of them for
            // BalsamPoplarEvilRegenerative, the only type with its own case.
            case GameEntityType.BalsamPoplarA:
            case GameEntityType.BalsamPoplarB:
            case GameEntityType.BalsamPoplarC:
            case GameEntityType.BirchA:
            case GameEntityType.BirchB:
            case GameEntityType.BirchC:
            case GameEntityType.CedarA:
            case GameEntityType.WinterSpruceB:
            case GameEntityType.CherryA:
            case GameEntityType.CherryAWinter:
            case GameEntityType.CherryB:
            case GameEntityType.CherryBWinter:
            case GameEntityType.DeadTreeA:
            case GameEntityType.DeadTreeB:
            case GameEntityType.DeadTreeC:
            case GameEntityType.DeadTreeD:
            case GameEntityType.DeepGnarledA:
            case GameEntityType.DeepGnarledB:
            case GameEntityType.CedarB:
            case GameEntityType.CedarAWinter:
            case GameEntityType.CedarBWinter:
            case GameEntityType.CedarC:
            case GameEntityType.PlumADead:
            case GameEntityType.GnarledA:
            case GameEntityType.GnarledB:
            case GameEntityType.MapleA:
            case GameEntityType.MapleB:
            case GameEntityType.MapleC:
            case GameEntityType.MapleD:
            case GameEntityType.MapleGreenA:
            case GameEntityType.MapleGreenB:
            case GameEntityType.PlumB:
            case GameEntityType.TwigsLava:
            case GameEntityType.SpruceA:
            case GameEntityType.WinterSpruceA:
            case GameEntityType.WinterSpruceC:
            case GameEntityType.WalnutB:
            case GameEntityType.WalnutA:
            case GameEntityType.SpruceB:
            case GameEntityType.TwigsSnowyB:
            case GameEntityType.TwigsThawingB:
            case GameEntityType.PlumBDead:
            case GameEntityType.TwigsThawingA:
            case GameEntityType.TwigsSnowyA:
            case GameEntityType.WinterSpruceD:
            case GameEntityType.MountainAsh:
            case GameEntityType.PlumA:
            case GameEntityType.TwigsBurned:
            case GameEntityType.BalsamPoplarEvilRegenerative:
                #region define level
                // A non-zero height here means the fallback at the end of the method, which only
                // acts on a zero height, leaves these 20 and 10 as written instead of deriving
                // them from the image size.
                TypeData.BaseCollisionWithActorHeight = 20;
                TypeData.BaseCollisionWithActorHalfWidth = 10;

                // World-collision offset of 60 for trees, compared with 5 for bushes and 0 for
                // crates, props and fixtures.
                TypeData.SetBaseCollisionWithWorldOffset( 60 );

                // Trees, bushes, crates and props are destructible; the fixtures group further
                // down explicitly sets the opposite.
                TypeData.CanBeDestroyed = true;
                // Lower bound on random scaling for trees; bushes use 0.75 instead.
                TypeData.MinimumScaleMultiplier = 0.7f;
                TypeData.CountsAsLightShadingOnMinimap = true;
                // Restates the method-wide default inside the tree group, so trees keep
                // surface-or-underground seeding even if the default at the top is changed.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;

                // The death sound is stored as a string key. Bushes use "BushCollapses" and props
                // pick a key by material further down.
                TypeData.SoundToPlayOnDeath = "TreeCollapses";
                // Trees and bushes share the culling distance of 1024.
                TypeData.SetBaseViewportCullingDistance( 1024 );

                // Stored on this sub-data object rather than on TypeData, and trees are the only
                // group in this method that assign it.
                AddedRotationDegreesDuringWindstorm = 5;
                // Sway settings for trees: a base of -2 with up to 4 extra degrees. Hanging lights
                // later use -3 and 6, keeping the extra at twice the magnitude of the negative
                // base. The regenerative poplar narrows this to -1 and 2.
                TypeData.BaseRotationDegrees = -2;
                TypeData.MaxAdditionalRandomRotationDegrees = 4f;
                // Speed range 0.25 to 0.5, shared with bushes; hanging lights use 0.5 to 1 and
                // windmill turbines 10 to 20.
                TypeData.MinRandomRotationSpeed = 0.25f;
                TypeData.MaxRandomRotationSpeed = 0.5f;

                // Trees collide with acid pools, acid oceans and lava; bushes below leave out the
                // oceans flag.
                TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                TypeData.CollisionProfile.CollidesWithAcidWaterOceans = true;
                TypeData.CollisionProfile.CollidesWithLava = true;

                // Stays true for trees after the switch, because the clearing check there only
                // fires when the seeding type is AbsolutelyAnywhere, and trees seed on surface or
                // underground spots.
                TypeData.SelfDestructsIfNotStandingOnSolidGround = true;

                // Raises compression from the OptionalCompressed default; the value is handed to
                // the single-image loader and to OtherAnimator.Create.
                compressionLevel = CompressionType.UsuallyCompressed;
                // Concatenating a string with an enum uses the member name, so BirchA yields
                // "Trees/BirchA" and the image is looked up under that name.
                biggerPath="Trees/" + TypeData.BaseTypeIgnoringElite;
                // d256 maps to splitAmount 256 in the square-sizing branch after the switch.
                this.AnimatorDict = AnimatorDict.d256;
                // Trees sit at collision depth Trees; the regenerative poplar is moved to Central
                // in the exceptions below.
                TypeData.EntityCollisionDepth = GameEntityDepth.Trees;
                #endregion
                #region exceptions
                // Runs after every shared tree assignment, so anything set here wins over the
                // group values above.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.BalsamPoplarEvilRegenerative:
                        // The regenerative poplar collides at Central and draws at NearCentral,
                        // the same depth pair used by crates, the windstorm generator and the
                        // totem.
                        TypeData.EntityCollisionDepth = GameEntityDepth.Central;
                        TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
                        // One billion replaces the 45 set at the top for this single tree type.
                        TypeData.InherentMaxStamina = 1000000000;
                        // Narrower sway than the other trees: -1 with 2 extra degrees instead of
                        // -2 with 4.
                        TypeData.BaseRotationDegrees = -1;
                        TypeData.MaxAdditionalRandomRotationDegrees = 2f;
                        // Uses monster-style health popups, a flag also set for the windstorm
                        // generator and the totem.
                        TypeData.DoesHealthPopupsLikeMonster = true;
                        break;
                }
                #endregion
                break;
            // Bushes, mushrooms, ferns, palms and similar plants follow the tree pattern with
            // their own numbers and the Trees/Bushes folder. There is no exceptions switch for
            // this group.
            case GameEntityType.Nettles:
            case GameEntityType.Nettles2:
            case GameEntityType.Nettles3:
            case GameEntityType.BushesBirchSnow:
            case GameEntityType.FuzzyTwins:
            case GameEntityType.FuzzyTwins2:
            case GameEntityType.FuzzyTwins3:
            case GameEntityType.ForsythiaBush:
            case GameEntityType.ForsythiaBushSnowy:
            case GameEntityType.ForsythiaBushGreen:
            case GameEntityType.YellowMushroom3:
            case GameEntityType.YellowMushroom2:
            case GameEntityType.YellowMushroom:
            case GameEntityType.BrownMushroom3:
            case GameEntityType.BrownMushroom2:
            case GameEntityType.BrownMushroom:
            case GameEntityType.OrangeMushroom3:
            case GameEntityType.OrangeMushroom2:
            case GameEntityType.OrangeMushroom:
            case GameEntityType.RedMushroom3:
            case GameEntityType.RedMushroom2:
            case GameEntityType.RedMushroom:
            case GameEntityType.CyanMushroom:
            case GameEntityType.PurpleMushroom:
            case GameEntityType.ChromaPalm3:
            case GameEntityType.ChromaPalm2:
            case GameEntityType.ChromaPalm:
            case GameEntityType.ChameleonsCarrot2:
            case GameEntityType.ChameleonsCarrot:
            case GameEntityType.BushesBirchSnow2:
            case GameEntityType.MegaSpore:
            case GameEntityType.MegaSpore2:
            case GameEntityType.MegaSpore3:
            case GameEntityType.BushesBirchSnow3:
            case GameEntityType.BushesBirch:
            case GameEntityType.BushesBirch2:
            case GameEntityType.BushesBirch3:
            case GameEntityType.BushesBirchBrown:
            case GameEntityType.BushesBirchBrown2:
            case GameEntityType.BushesBirchBrown3:
            case GameEntityType.BushesBirchDeep:
            case GameEntityType.BushesBirchDeep2:
            case GameEntityType.BushesBirchDeep3:
            case GameEntityType.Shadbush:
            case GameEntityType.Shadbush2:
            case GameEntityType.ShadbushDesert:
            case GameEntityType.ShadbushDesert2:
            case GameEntityType.ShadbushSnow:
            case GameEntityType.ShadbushSnow2:
            case GameEntityType.Mussafa:
            case GameEntityType.Mussafa2:
            case GameEntityType.Mussafa3:
            case GameEntityType.OvergrownStump:
            case GameEntityType.OvergrownStump2:
            case GameEntityType.OvergrownStump3:
            case GameEntityType.Pikaka:
            case GameEntityType.Pikaka2:
            case GameEntityType.Pikaka3:
            case GameEntityType.RedBottleFern:
            case GameEntityType.RedBottleFern2:
            case GameEntityType.RedBottleFern3:
            case GameEntityType.WhiteMushroom:
            case GameEntityType.WhiteMushroom2:
            case GameEntityType.WhiteMushroom3:
                #region define level
                TypeData.BaseCollisionWithActorHeight = 20;
                TypeData.BaseCollisionWithActorHalfWidth = 10;

                // World-collision offset of 5 rather than the trees' 60.
                TypeData.SetBaseCollisionWithWorldOffset( 5 );
                // Destructible like trees; the death sound below differs.
                TypeData.CanBeDestroyed = true;
                TypeData.CountsAsLightShadingOnMinimap = true;

                TypeData.SoundToPlayOnDeath = "BushCollapses";
                TypeData.SetBaseViewportCullingDistance( 1024 );

                // Bushes collide at depth Bushes; no later line in this group changes it.
                TypeData.EntityCollisionDepth = GameEntityDepth.Bushes;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
                // A minimum scale of 0.75 compared with 0.7 for trees.
                TypeData.MinimumScaleMultiplier = 0.75f;
                TypeData.BaseRotationDegrees = -2;
                TypeData.MaxAdditionalRandomRotationDegrees = 4f;
                TypeData.MinRandomRotationSpeed = 0.25F;
                TypeData.MaxRandomRotationSpeed = 0.5f;

                // Lava and acid pools only; unlike trees, bushes leave CollidesWithAcidWaterOceans
                // as TypeData already held it.
                TypeData.CollisionProfile.CollidesWithLava = true;
                // Kept true after the switch, as for trees, because bushes do not seed
                // AbsolutelyAnywhere.
                TypeData.SelfDestructsIfNotStandingOnSolidGround = true;
                TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;

                // Same compression as trees, passed to the loader after the switch.
                compressionLevel = CompressionType.UsuallyCompressed;
                // Example: Shadbush2 gives "Trees/Bushes/Shadbush2", loaded with d256 and
                // therefore splitAmount 256.
                biggerPath="Trees/Bushes/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d256;
                #endregion
                break;

            #endregion
            #region crates
            // Crates and SwitchBlockade are breakables that count as floor and ground and may seed
            // anywhere. The shared helper is called first, so every assignment after it overrides
            // whatever the helper wrote to the same fields.
            case GameEntityType.CrateAncientMossy:
            case GameEntityType.CrateLava:
            case GameEntityType.CrateModern:
            case GameEntityType.CrateTheDeep:
            case GameEntityType.CrateSwamp:
            case GameEntityType.CrateSteampunk:
            case GameEntityType.CrateIceAge:
            case GameEntityType.CrateFuturistic:
            case GameEntityType.CrateAncient:
            case GameEntityType.CrateElegantBlack:
            case GameEntityType.CrateElegantWhite:
            case GameEntityType.CrateEvil:
            case GameEntityType.CrateThawing:
            case GameEntityType.SwitchBlockade:
                // Must stay before the crate-specific lines. Any values it writes to stamina,
                // offset, depth, seeding or sound are replaced by the assignments that follow.
                SetDefaultBehaviorDestructibleGeneralObject( TypeData );
                // Built from FinalType rather than BaseTypeIgnoringElite, unlike most groups;
                // CrateLava gives "Items/CrateLava". SwitchBlockade replaces this path in the
                // inner switch.
                biggerPath="Items/" + TypeData.FinalType;
                // d64 maps to splitAmount 64 after the switch.
                this.AnimatorDict = AnimatorDict.d64;
                // Offset 0 overrides anything the helper set.
                TypeData.SetBaseCollisionWithWorldOffset( 0 );
                // 300 replaces both the 45 default and any value set by the helper.
                TypeData.InherentMaxStamina = 300f; //much tougher than most of the other breakable stuff
                TypeData.EntityCollisionDepth = GameEntityDepth.Central;
                // Crates collide at Central and draw at NearCentral.
                TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
                // With AbsolutelyAnywhere seeding, the check after the switch clears
                // SelfDestructsIfNotStandingOnSolidGround if the helper had set it.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                // Crates are flagged as both floor and ground in their collision profile, which
                // the prop group below does not do.
                TypeData.CollisionProfile.IsFloor = true;
                TypeData.CollisionProfile.IsGround = true;
                // Skips all collisions only when created, a flag shared with doors, passages and
                // the interactive items.
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CountsAsLightShadingOnMinimap = true;
                // Crates do not block powerful cleaving shots when hit.
                TypeData.DoesNotBlockPowerfulCleavingShotsWhenHit = true;
                // When seeding, the crate is offset by 1 above tile level.
                TypeData.OffsetAboveTileLevelWhenSeeding = 1;
                // Picks the death sound by material, keyed on FinalType to match the path above. A
                // FinalType outside these names keeps whatever sound the helper or TypeData held.
                switch ( TypeData.FinalType ) {
                    case GameEntityType.CrateAncientMossy:
                    case GameEntityType.CrateLava:
                    case GameEntityType.CrateSteampunk:
                    case GameEntityType.CrateAncient:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        break;
                    case GameEntityType.CrateTheDeep:
                    case GameEntityType.CrateSwamp:
                    case GameEntityType.CrateElegantBlack:
                    case GameEntityType.CrateElegantWhite:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        break;
                    case GameEntityType.CrateModern:
                    case GameEntityType.CrateFuturistic:
                    case GameEntityType.CrateEvil:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.CrateIceAge:
                    case GameEntityType.CrateThawing:
                        // Ice crates use the key "Ice" rather than a "…Collapses" key.
                        TypeData.SoundToPlayOnDeath = "Ice";
                        break;
                    // SwitchBlockade replaces the path set above so it reuses the CrateEvil art,
                    // and it also uses the metal sound.
                    case GameEntityType.SwitchBlockade:
                        biggerPath="Items/CrateEvil";
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        // Adds non-sim effect spawning lists from the SwitchBlockade particle
                        // pattern; no other crate adds particles.
                        TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.SwitchBlockade );
                        break;
                }
                break;
                #endregion
                #region destructible general objects
            // Breakable props grouped by era. Shared settings come first. An era switch then sets
            // the death sound, an asset subfolder (era root, Interior or Underground) and
            // sometimes a different AnimatorDict. A final small switch gives certain items light.
            case GameEntityType.BronzeAgeTomb:
            case GameEntityType.IceAgeSignPost:
            case GameEntityType.BronzeAgeBroom:
            case GameEntityType.BronzeAgeChair:
            case GameEntityType.BronzeAgeHangingLight:
            case GameEntityType.BronzeAgePottedPlant:
            case GameEntityType.BronzeAgeShelf:
            case GameEntityType.BronzeAgeStone:
            case GameEntityType.ContemporaryLight:
            case GameEntityType.IceAgeLight:
            case GameEntityType.BronzeAgeTable:
            case GameEntityType.BronzeAgeVase:
            case GameEntityType.BronzeAgeTapestry:
            case GameEntityType.WildGardenBench:
            case GameEntityType.WildGardenFoodBowl:
            case GameEntityType.WildGardenGiantCandles:
            case GameEntityType.WildGardenHangingPlaque:
            case GameEntityType.WildGardenMirror:
            case GameEntityType.WildGardenPlushSea:
            case GameEntityType.WildGardenThrone:
            case GameEntityType.WildGardenTools:
            case GameEntityType.BronzeAgeAncientRopeAndStones:
            case GameEntityType.BronzeAgeCrumblingWall:
            case GameEntityType.BronzeAgeHangingFabric:
            case GameEntityType.BronzeAgeSarcophagus:
            case GameEntityType.TOMTapestry3:
            case GameEntityType.TOMTapestry4:
            case GameEntityType.TOMTapestry5:
            case GameEntityType.TOMWallDecoration:
            case GameEntityType.TOMWallDecoration2:
            case GameEntityType.IndustrialRevolutionLight:
            case GameEntityType.IceAgeDataDisplay:
            case GameEntityType.BronzeAgeTablet:
            case GameEntityType.BronzeAgeStackedStones:
            case GameEntityType.BronzeAgeCrumblingColumn:
            case GameEntityType.BronzeAgeDesertPlants:
            case GameEntityType.BronzeAgeExteriorCoveredShelf:
            case GameEntityType.BronzeAgeGrassyRock:
            case GameEntityType.BronzeAgeLionStatue:
            case GameEntityType.BronzeAgeRockpile:
            case GameEntityType.BronzeAgeTetheredHay:
            case GameEntityType.BronzeAgeWell:
            case GameEntityType.MedievalDeepBoxes:
            case GameEntityType.MedievalDeepBarrel:
            case GameEntityType.MedievalDeepCage:
            case GameEntityType.CraggyHighlandsFence:
            case GameEntityType.CraggyHighlandsHayCart:
            case GameEntityType.IceAgeServerFarm1:
            case GameEntityType.IceAgeServerFarm2:
            case GameEntityType.WildGardenColumns2:
            case GameEntityType.WildGardenStalactites:
            case GameEntityType.IceAgeRepairStation:
            case GameEntityType.IceAgeResupplyStation:
            case GameEntityType.WildGardenColumns:
            case GameEntityType.MedievalDeepLight:
            case GameEntityType.MedievalSwampLight:
            case GameEntityType.MysteriousAncientLight:
            case GameEntityType.OverlordLight:
            case GameEntityType.PreIndustrialLight:
            case GameEntityType.TimeAfterPeopleLight:
            case GameEntityType.PreIndustrialClockStand:
            case GameEntityType.PreIndustrialDesk:
            case GameEntityType.PreIndustrialLoveSeat:
            case GameEntityType.PreIndustrialPortrait:
            case GameEntityType.PreIndustrialPortrait2:
            case GameEntityType.PreIndustrialTable:
            case GameEntityType.PreIndustrialWallClock:
            case GameEntityType.PreIndustrialDresser:
            case GameEntityType.PreIndustrialNightStand:
            case GameEntityType.OceanShallowsRockFormation:
            case GameEntityType.OceanShallowsRockFormation2:
            case GameEntityType.OceanShallowsRockFormation3:
            case GameEntityType.OceanShallowsRockFormation4:
            case GameEntityType.OceanShallowsRockFormation5:
            case GameEntityType.OceanShallowsRockFormation6:
            case GameEntityType.OceanShallowsRockFormation7:
            case GameEntityType.OceanShallowsRockFormation8:
            case GameEntityType.OceanShallowsRockFormation9:
            case GameEntityType.OceanShallowsRockFormation10:
            case GameEntityType.OceanShallowsWood:
            case GameEntityType.OceanShallowsWood2:
            case GameEntityType.OceanShallowsWood3:
            case GameEntityType.OceanShallowsWood4:
            case GameEntityType.OceanShallowsWood5:
            case GameEntityType.TAPBrokenFence:
            case GameEntityType.TAPBrokenRobot:
            case GameEntityType.TAPDeadRobot:
            case GameEntityType.PreIndustrialTable2:
            case GameEntityType.PreIndustrialPillarTable2:
            case GameEntityType.PreIndustrialPillarTable:
            case GameEntityType.PreIndustrialSpinningWheel:
            case GameEntityType.PreIndustrialTapestry:
            case GameEntityType.MedievalSwampWell:
            case GameEntityType.PreIndustrialLampStand:
            case GameEntityType.TOMFence5:
            case GameEntityType.TOMWallDecoration3:
            case GameEntityType.MedievalSwampCrate:
            case GameEntityType.MedievalSwampFeedSacks:
            case GameEntityType.MedievalSwampFence:
            case GameEntityType.MedievalSwampFoodBasket:
            case GameEntityType.MedievalSwampGiantRock:
            case GameEntityType.MedievalSwampHayBale:
            case GameEntityType.MedievalSwampLogs:
            case GameEntityType.MedievalSwampOutdoorTools:
            case GameEntityType.MedievalSwampWaterJug:
            case GameEntityType.TAPDrainPipe:
            case GameEntityType.TAPFence:
            case GameEntityType.TAPGiantArm:
            case GameEntityType.TAPMetalWall:
            case GameEntityType.TAPRefusePile:
            case GameEntityType.TAPRefusePile2:
            case GameEntityType.TAPRefusePile3:
            case GameEntityType.TAPStatue:
            case GameEntityType.TAPTires:
            case GameEntityType.CraggyHighlandsPitchers:
            case GameEntityType.PreIndustrialLamp:
            case GameEntityType.PreIndustrialDayBed:
            case GameEntityType.TAPBrokenRobot2:
            case GameEntityType.TAPBrokenRobot3:
            case GameEntityType.TAPRefusePile4:
            case GameEntityType.TAPRefusePile5:
            case GameEntityType.TAPComDevice:
            case GameEntityType.TAPConveyor:
            case GameEntityType.TAPJunkPile:
            case GameEntityType.TAPRestingPods:
            case GameEntityType.TAPSledgeHammer:
            case GameEntityType.IceAgeDesk:
            case GameEntityType.IceAgeGameCenter:
            case GameEntityType.IceAgeLockers:
            case GameEntityType.TAPLiquidStorage:
            case GameEntityType.TAPMonitors:
            case GameEntityType.TAPPartsStorage:
            case GameEntityType.IceAgeLiquidStorage:
            case GameEntityType.IndustrialRevolutionGlobe:
            case GameEntityType.IceAgeMachine:
            case GameEntityType.IceAgePowerConverter:
            case GameEntityType.IceAgePlatform:
            case GameEntityType.IceAgeWallDecoration:
            case GameEntityType.IceAgeControlStation:
            case GameEntityType.IceAgeEggTimer:
            case GameEntityType.IceAgeFrozenChair:
            case GameEntityType.IceAgeFrozenTable:
            case GameEntityType.IceAgeMedicalDevice:
            case GameEntityType.IceAgeMedicineCabinet:
            case GameEntityType.TOMBed:
            case GameEntityType.TOMBed2:
            case GameEntityType.TOMBookcase:
            case GameEntityType.TOMChair:
            case GameEntityType.TOMChair2:
            case GameEntityType.TOMDestroyedFurniture:
            case GameEntityType.TOMHangingLamp:
            case GameEntityType.TOMMirror:
            case GameEntityType.TOMPotions:
            case GameEntityType.TOMPottedPlant:
            case GameEntityType.TOMTable:
            case GameEntityType.TOMTable2:
            case GameEntityType.TOMTapestry:
            case GameEntityType.IceAgeInfoDisplay:
            case GameEntityType.IceAgeSink:
            case GameEntityType.MedievalDeepCage2:
            case GameEntityType.MedievalDeepGallows:
            case GameEntityType.MedievalDeepGuillotine:
            case GameEntityType.MedievalDeepStocks:
            case GameEntityType.MedievalDeepWheel:
            case GameEntityType.PreIndustrialMirror:
            case GameEntityType.TOMTapestry2:
            case GameEntityType.ContemporaryBrokenMachine:
            case GameEntityType.ContemporaryChair:
            case GameEntityType.ContemporaryCleaningDevice:
            case GameEntityType.ContemporaryCommunicationDevice2:
            case GameEntityType.ContemporaryDesk:
            case GameEntityType.ContemporaryEntertainmentCenter:
            case GameEntityType.ContemporaryIntercom:
            case GameEntityType.ContemporarySecurityDevice:
            case GameEntityType.ContemporaryVendingMachine:
            case GameEntityType.ContemporaryMachine:
            case GameEntityType.ContemporaryMachine2:
            case GameEntityType.ContemporaryMachine3:
            case GameEntityType.IceAgeVendingMachine:
            case GameEntityType.IceAgeBottle:
            case GameEntityType.IceAgeClosetDoor:
            case GameEntityType.TOMArch2:
            case GameEntityType.MedievalSwampCandle:
            case GameEntityType.MedievalSwampTools:
            case GameEntityType.MedievalSwampGrainSacks:
            case GameEntityType.MedievalSwampMop:
            case GameEntityType.MedievalSwampBrokenPole:
            case GameEntityType.MedievalSwampNetting:
            case GameEntityType.MedievalSwampSignPost:
            case GameEntityType.IceAgeShower:
            case GameEntityType.MedievalDeepSkulls:
            case GameEntityType.MedievalDeepRam:
            case GameEntityType.MedievalDeepTreb:
            case GameEntityType.PreIndustrialDresser2:
            case GameEntityType.PreIndustrialLounge:
            case GameEntityType.PreIndustrialScreen:
            case GameEntityType.PreIndustrialTools:
            case GameEntityType.PreIndustrialLaundryApparatus:
            case GameEntityType.MedievalDeepSpikes:
            case GameEntityType.MedievalDeepTable:
            case GameEntityType.CraggyHighlandsCart:
            case GameEntityType.MedievalDeepBasket:
            case GameEntityType.MedievalDeepButchersTable:
            case GameEntityType.EvergreenForestPipes:
            case GameEntityType.EvergreenForestPaddleMachine:
            case GameEntityType.MedievalDeepHangingFood:
            case GameEntityType.MedievalDeepHatchet:
            case GameEntityType.IndustrialRevolutionMachine:
            case GameEntityType.IndustrialRevolutionPurifier:
            case GameEntityType.IndustrialRevolutionWindTurbine:
            case GameEntityType.IndustrialRevolutionAntenna:
            case GameEntityType.IndustrialRevolutionCoal:
            case GameEntityType.IndustrialRevolutionRefuse:
            case GameEntityType.IndustrialRevolutionWreckage:
            case GameEntityType.IndustrialRevolutionWaterPump:
            case GameEntityType.IndustrialRevolutionBoiler:
            case GameEntityType.TOMUndergroundHangingIngredients:
            case GameEntityType.TOMUndergroundMagicRocks:
            case GameEntityType.TOMUndergroundStump:
            case GameEntityType.IndustrialRevolutionHook:
            case GameEntityType.IndustrialRevolutionSaw:
            case GameEntityType.MedievalDeepTable2:
            case GameEntityType.MedievalDeepTapestry:
            case GameEntityType.MedievalDeepMountedBarrel:
            case GameEntityType.MedievalDeepShelves:
            case GameEntityType.MedievalDeepStackedBarrels:
            case GameEntityType.MedievalDeepStool:
            case GameEntityType.TOMGrassyRocks:
            case GameEntityType.TOMMagicalApparatus:
            case GameEntityType.TOMFoodstuffs:
            case GameEntityType.TOMFence2:
            case GameEntityType.TOMMagicRocks:
            case GameEntityType.TOMBuckets:
            case GameEntityType.TOMHorn:
            case GameEntityType.TOMFence3:
            case GameEntityType.TOMLogs:
            case GameEntityType.TOMStatue:
            case GameEntityType.TOMCoveredBench:
            case GameEntityType.TOMWell:
            case GameEntityType.TOMArch:
            case GameEntityType.TOMFence4:
            case GameEntityType.TOMMagicPot:
            case GameEntityType.TOMStatue2:
            case GameEntityType.IndustrialRevolutionIrrigationDevice:
            case GameEntityType.IndustrialRevolutionLampPost:
            case GameEntityType.IndustrialRevolutionFence:
            case GameEntityType.MedievalDeepPiledSacks:
            case GameEntityType.MedievalDeepKnives:
            case GameEntityType.MedievalDeepShield:
            case GameEntityType.MedievalDeepCookingPot:
            case GameEntityType.MedievalDeepChair:
            case GameEntityType.MedievalDeepRack:
            case GameEntityType.MedievalDeepTortureApparatus:
            case GameEntityType.MedievalDeepHangingWeapons:
            case GameEntityType.MedievalDeepWeapons:
            case GameEntityType.IndustrialRevolutionGiantGear:
            case GameEntityType.EvergreenForestSpinningWheel:
            case GameEntityType.IndustrialRevolutionSack:
            case GameEntityType.IndustrialRevolutionMusicalInstrument:
            case GameEntityType.MedievalDeepWeaponsRack:
            case GameEntityType.WildGardenTRexStatue:
            case GameEntityType.WildGardenTomb:
            case GameEntityType.WildGardenSnailRocks:
            case GameEntityType.WildGardenSpine:
            case GameEntityType.ContemporaryRefusePile:
            case GameEntityType.ContemporaryRefusePile2:
            case GameEntityType.ContemporaryRefusePile3:
            case GameEntityType.WildGardenSkull2:
            case GameEntityType.WildGardenSkull:
            case GameEntityType.WildGardenRockCrystals2:
            case GameEntityType.WildGardenRockCrystals:
            case GameEntityType.WildGardenRibcage:
            case GameEntityType.WildGardenOutdoorChair:
            case GameEntityType.WildGardenNest2:
            case GameEntityType.WildGardenChandelier:
            case GameEntityType.WildGardenAngledRocks:
            case GameEntityType.WildGardenArch:
            case GameEntityType.WildGardenArch2:
            case GameEntityType.WildGardenColumn:
            case GameEntityType.WildGardenCrystals:
            case GameEntityType.WildGardenEgg:
            case GameEntityType.WildGardenEgg2:
            case GameEntityType.WildGardenGiantBones:
            case GameEntityType.WildGardenHorseStatue:
            case GameEntityType.WildGardenLeafyRocks:
            case GameEntityType.WildGardenNest:
            case GameEntityType.TOMUndergroundColumn:
            case GameEntityType.TOMUndergroundLamppost:
            case GameEntityType.ContemporaryRefusePile4:
            case GameEntityType.ContemporaryRockFormation:
            case GameEntityType.ContemporaryRockFormation2:
            case GameEntityType.ContemporaryBrokenRobot2:
            case GameEntityType.ContemporaryCircuitBoards:
            case GameEntityType.EvergreenForestSteamMachine:
            case GameEntityType.EvergreenForestWaterTank:
            case GameEntityType.EvergreenForestTools:
            case GameEntityType.EvergreenForestWheels:
            case GameEntityType.MedievalDeepCandles:
            case GameEntityType.MedievalDeepClosedBags:
            case GameEntityType.MedievalDeepFeedSacks:
            case GameEntityType.IceAgeServerFarm3:
            case GameEntityType.CraggyHighlandsWheel:
            case GameEntityType.IndustrialRevolutionIceBox:
            case GameEntityType.IndustrialRevolutionCabinet:
            case GameEntityType.IndustrialRevolutionCoatRack:
            case GameEntityType.IndustrialRevolutionMeasurementDevice:
            case GameEntityType.IndustrialRevolutionMachine3:
            case GameEntityType.EvergreenForestRepairEquipment:
            case GameEntityType.CraggyHighlandsWheel2:
            case GameEntityType.CraggyHighlandsSaw:
            case GameEntityType.EvergreenForestLogCart:
            case GameEntityType.EvergreenForestWindMachine:
            case GameEntityType.CraggyHighlandsTable:
            case GameEntityType.CraggyHighlandsWoodPile:
            case GameEntityType.IndustrialRevolutionDecrepitRobot:
            case GameEntityType.IndustrialRevolutionDestroyedMachine:
            case GameEntityType.IndustrialRevolutionDestroyedTractor:
            case GameEntityType.CraggyHighlandsKettle:
            case GameEntityType.MedievalDeepWeaponsRack2:
            case GameEntityType.MedievalDeepCage3:
            case GameEntityType.IndustrialRevolutionPressureChamber:
            case GameEntityType.IndustrialRevolutionRadiator:
            case GameEntityType.IndustrialRevolutionRadio:
            case GameEntityType.IndustrialRevolutionWashStation:
            case GameEntityType.IndustrialRevolutionTelephone:
            case GameEntityType.IndustrialRevolutionMachine2:
            case GameEntityType.PreIndustrialGrandfatherClock:
            case GameEntityType.MedievalSwampBarrels:
            case GameEntityType.TOMStump:
            case GameEntityType.MedievalSwampBoxes:
            case GameEntityType.PreIndustrialBanner:
            case GameEntityType.TOMFence:
            case GameEntityType.IceAgeCommunicationsPort:
            case GameEntityType.IceAgeChargingStation:
            case GameEntityType.IceAgeChargingStation2:
            case GameEntityType.ContemporaryFence2:
            case GameEntityType.ContemporaryHoldingTank:
            case GameEntityType.ContemporarySewerEntrance:
            case GameEntityType.ContemporaryBrokenWall:
            case GameEntityType.ContemporaryBrokenWall2:
            case GameEntityType.ContemporaryDrainPipe:
            case GameEntityType.IndustrialRevolutionLampPost2:
            case GameEntityType.IndustrialRevolutionMachine4:
            case GameEntityType.IndustrialRevolutionMachine5:
            case GameEntityType.PreIndustrialCabinet:
            case GameEntityType.PreIndustrialLaundry:
            case GameEntityType.IndustrialRevolutionSextent:
            case GameEntityType.IndustrialRevolutionSign:
            case GameEntityType.ContemporaryFence:
            case GameEntityType.MedievalSwampCask:
            case GameEntityType.MedievalSwampChair:
            case GameEntityType.MedievalSwampDishes:
            case GameEntityType.MedievalSwampEggBasket:
            case GameEntityType.MedievalSwampShelf:
            case GameEntityType.MedievalSwampTable:
            case GameEntityType.MedievalSwampTable2:
            case GameEntityType.MedievalSwampFlatBoxes:
            case GameEntityType.MedievalSwampLowTable:
            case GameEntityType.MedievalSwampSword:
            case GameEntityType.MedievalSwampBanner:
            case GameEntityType.MedievalSwampBuckets:
            case GameEntityType.MedievalSwampCandles:
            case GameEntityType.MedievalSwampCannon:
            case GameEntityType.ContemporaryStasisPods:
            case GameEntityType.ContemporaryAntenna:
            case GameEntityType.ContemporaryBrokenRobot:
            case GameEntityType.ContemporaryCommunicationDevice:
            case GameEntityType.ContemporaryDumpster:
            case GameEntityType.ContemporaryPhoneBooth:
            case GameEntityType.ContemporaryPowerBox:
            case GameEntityType.ContemporaryPowerPole:
            case GameEntityType.ContemporaryShelter:
            case GameEntityType.ContemporarySign:
            case GameEntityType.PreIndustrialChair:
            case GameEntityType.IndustrialRevolutionWeatherMachine:
            case GameEntityType.IndustrialRevolutionBanner:
            case GameEntityType.IndustrialRevolutionCart:
            case GameEntityType.IndustrialRevolutionDigger:
            case GameEntityType.TAPRefusePile6:
            case GameEntityType.TAPRobotHand:
            case GameEntityType.TAPRocks:
            case GameEntityType.TAPTires2:
            case GameEntityType.TAPTransformer:
            case GameEntityType.TAPBox:
            case GameEntityType.TAPBrokenBridge:
            case GameEntityType.TAPBrokenMachine:
            case GameEntityType.TAPFence2:
            case GameEntityType.TAPPowerLines:
                // Same ordering rule as the crates: the helper runs first and the prop group's own
                // values follow and take precedence.
                SetDefaultBehaviorDestructibleGeneralObject( TypeData );
                // d512 is the group default. MedievalDeep, IndustrialRevolution and
                // CraggyHighlandsKettle replace it with d128 or d256 in the era switch.
                this.AnimatorDict = AnimatorDict.d512;
                TypeData.SetBaseCollisionWithWorldOffset( 0 );
                // The base value of 56 is multiplied by the WildGarden cases below, giving 560 for
                // ×10 and 168 for ×3. It therefore has to be assigned before the era switch runs.
                TypeData.InherentMaxStamina = 56f;
                // Props collide with lava but, unlike trees, set no acid-water flags here.
                TypeData.CollisionProfile.CollidesWithLava = true;
                // Prop collision depth; the hanging lights in the era switch keep it.
                TypeData.EntityCollisionDepth = GameEntityDepth.GeneralObjects;
                // Restated for the group. The hanging-light case in the era switch replaces it
                // with AbsolutelyAnywhere.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
                // Sets sound, path and sometimes AnimatorDict per prop. A prop without a case
                // keeps the empty biggerPath and gets no art. Cases that assign no sound keep
                // whatever death sound TypeData already held.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    #region BronzeAge
                    case GameEntityType.BronzeAgeTablet:
                    case GameEntityType.BronzeAgeStackedStones:
                    case GameEntityType.BronzeAgeCrumblingColumn:
                    case GameEntityType.BronzeAgeDesertPlants:
                    case GameEntityType.BronzeAgeExteriorCoveredShelf:
                    case GameEntityType.BronzeAgeGrassyRock:
                    case GameEntityType.BronzeAgeLionStatue:
                    case GameEntityType.BronzeAgeRockpile:
                    case GameEntityType.BronzeAgeTetheredHay:
                    case GameEntityType.BronzeAgeWell:
                        // Outdoor BronzeAge stone items sit in the era root folder; for example,
                        // BronzeAgeWell gives "Objects/BronzeAge/BronzeAgeWell".
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/BronzeAge/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.BronzeAgeChair:
                    case GameEntityType.BronzeAgeShelf:
                    case GameEntityType.BronzeAgeStone:
                    case GameEntityType.BronzeAgeTable:
                    case GameEntityType.BronzeAgeTapestry:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        // Interior BronzeAge furniture shares the stone sound but lives in the
                        // Interior subfolder.
                        biggerPath = "Objects/BronzeAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.BronzeAgeBroom:
                    case GameEntityType.BronzeAgePottedPlant:
                    case GameEntityType.BronzeAgeVase:
                        // Breakable interior pieces use the ceramic key instead of stone.
                        TypeData.SoundToPlayOnDeath = "CeramicObjectBreak";
                        biggerPath = "Objects/BronzeAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.BronzeAgeTomb:
                    case GameEntityType.BronzeAgeAncientRopeAndStones:
                    case GameEntityType.BronzeAgeCrumblingWall:
                    case GameEntityType.BronzeAgeHangingFabric:
                    case GameEntityType.BronzeAgeSarcophagus:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        // Underground BronzeAge pieces use the Underground subfolder.
                        biggerPath = "Objects/BronzeAge/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region MedievalSwamp
                    case GameEntityType.MedievalSwampWell:
                    case GameEntityType.MedievalSwampCrate:
                    case GameEntityType.MedievalSwampFence:
                    case GameEntityType.MedievalSwampLogs:
                    case GameEntityType.MedievalSwampOutdoorTools:
                    case GameEntityType.MedievalSwampBrokenPole:
                    case GameEntityType.MedievalSwampNetting:
                    case GameEntityType.MedievalSwampSignPost:
                    case GameEntityType.MedievalSwampBarrels:
                    case GameEntityType.MedievalSwampBoxes:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // Wooden outdoor swamp items use the era root folder with the wood sound.
                        biggerPath = "Objects/MedievalSwamp/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampGiantRock:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/MedievalSwamp/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampWaterJug:
                        TypeData.SoundToPlayOnDeath = "CeramicObjectBreak";
                        biggerPath = "Objects/MedievalSwamp/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    // These three assign only a path, so their death sound stays as TypeData
                    // already held it.
                    case GameEntityType.MedievalSwampFeedSacks:
                    case GameEntityType.MedievalSwampFoodBasket:
                    case GameEntityType.MedievalSwampHayBale:
                        biggerPath = "Objects/MedievalSwamp/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampCask:
                    case GameEntityType.MedievalSwampChair:
                    case GameEntityType.MedievalSwampShelf:
                    case GameEntityType.MedievalSwampTable:
                    case GameEntityType.MedievalSwampTable2:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // Interior swamp furniture uses the wood sound.
                        biggerPath = "Objects/MedievalSwamp/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampGrainSacks:
                    case GameEntityType.MedievalSwampMop:
                    case GameEntityType.MedievalSwampDishes:
                    case GameEntityType.MedievalSwampEggBasket:
                        // Interior swamp items without a sound assignment.
                        biggerPath = "Objects/MedievalSwamp/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampFlatBoxes:
                    case GameEntityType.MedievalSwampLowTable:
                    case GameEntityType.MedievalSwampSword:
                    case GameEntityType.MedievalSwampBuckets:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // Underground swamp items with the wood sound.
                        biggerPath = "Objects/MedievalSwamp/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampCandle:
                    case GameEntityType.MedievalSwampTools:
                    case GameEntityType.MedievalSwampBanner:
                    case GameEntityType.MedievalSwampCandles:
                        // Underground swamp items without a sound assignment.
                        biggerPath = "Objects/MedievalSwamp/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.MedievalSwampCannon:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/MedievalSwamp/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region TimeOfMagic
                    case GameEntityType.TOMMagicalApparatus:
                    case GameEntityType.TOMFoodstuffs:
                    case GameEntityType.TOMFence2:
                    case GameEntityType.TOMBuckets:
                    case GameEntityType.TOMFence3:
                    case GameEntityType.TOMLogs:
                    case GameEntityType.TOMCoveredBench:
                    case GameEntityType.TOMArch:
                    case GameEntityType.TOMFence4:
                    case GameEntityType.TOMStump:
                    case GameEntityType.TOMFence:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // TOM outdoor wooden items go to the TimeOfMagic root folder.
                        biggerPath = "Objects/TimeOfMagic/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMFence5:
                    case GameEntityType.TOMArch2:
                    case GameEntityType.TOMGrassyRocks:
                    case GameEntityType.TOMMagicRocks:
                    case GameEntityType.TOMHorn:
                    case GameEntityType.TOMStatue:
                    case GameEntityType.TOMWell:
                    case GameEntityType.TOMMagicPot:
                    case GameEntityType.TOMStatue2:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        // TOM outdoor stone items share the same folder with the stone sound.
                        biggerPath = "Objects/TimeOfMagic/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMTapestry3:
                    case GameEntityType.TOMTapestry4:
                    case GameEntityType.TOMTapestry5:
                    case GameEntityType.TOMWallDecoration:
                    case GameEntityType.TOMWallDecoration3:
                    case GameEntityType.TOMBed:
                    case GameEntityType.TOMBed2:
                    case GameEntityType.TOMBookcase:
                    case GameEntityType.TOMChair:
                    case GameEntityType.TOMChair2:
                    case GameEntityType.TOMDestroyedFurniture:
                    case GameEntityType.TOMPotions:
                    case GameEntityType.TOMPottedPlant:
                    case GameEntityType.TOMTable:
                    case GameEntityType.TOMTable2:
                    case GameEntityType.TOMTapestry:
                    case GameEntityType.TOMTapestry2:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // TOM interior wooden furnishings use the Interior subfolder.
                        biggerPath = "Objects/TimeOfMagic/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMWallDecoration2:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/TimeOfMagic/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMMirror:
                        // The mirror is the only TOM item with the glass key.
                        TypeData.SoundToPlayOnDeath = "GlassObjectBreak";
                        biggerPath = "Objects/TimeOfMagic/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMUndergroundMagicRocks:
                    case GameEntityType.TOMUndergroundColumn:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/TimeOfMagic/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMUndergroundHangingIngredients:
                    case GameEntityType.TOMUndergroundStump:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/TimeOfMagic/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TOMUndergroundLamppost:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/TimeOfMagic/Underground/" + TypeData.BaseTypeIgnoringElite;
                        // This lamppost also gets light 1 here, and the light switch after the era
                        // switch assigns the same 1 again.
                        TypeData.LightIntensityMax = 1f;
                        break;
                    #endregion
                    #region OceanShallows
                    case GameEntityType.OceanShallowsRockFormation:
                    case GameEntityType.OceanShallowsRockFormation2:
                    case GameEntityType.OceanShallowsRockFormation3:
                    case GameEntityType.OceanShallowsRockFormation4:
                    case GameEntityType.OceanShallowsRockFormation5:
                    case GameEntityType.OceanShallowsRockFormation6:
                    case GameEntityType.OceanShallowsRockFormation7:
                    case GameEntityType.OceanShallowsRockFormation8:
                    case GameEntityType.OceanShallowsRockFormation9:
                    case GameEntityType.OceanShallowsRockFormation10:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        // Rock formations 1 through 10 share the stone sound and one folder.
                        biggerPath = "Objects/OceanShallows/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.OceanShallowsWood:
                    case GameEntityType.OceanShallowsWood2:
                    case GameEntityType.OceanShallowsWood3:
                    case GameEntityType.OceanShallowsWood4:
                    case GameEntityType.OceanShallowsWood5:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // Driftwood variants share the wood sound.
                        biggerPath = "Objects/OceanShallows/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region WildGarden
                    case GameEntityType.WildGardenTRexStatue:
                    case GameEntityType.WildGardenSkull2:
                    case GameEntityType.WildGardenSkull:
                    case GameEntityType.WildGardenAngledRocks:
                    case GameEntityType.WildGardenArch:
                    case GameEntityType.WildGardenArch2:
                        // Multiplies the 56 set earlier: 56 × 10 = 560 stamina for these stone
                        // pieces.
                        TypeData.InherentMaxStamina *= 10f;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        // The folder is WildGardenAge even though the enum names use the
                        // WildGarden prefix.
                        biggerPath = "Objects/WildGardenAge/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.WildGardenTomb:
                    case GameEntityType.WildGardenSnailRocks:
                    case GameEntityType.WildGardenSpine:
                    case GameEntityType.WildGardenRockCrystals2:
                    case GameEntityType.WildGardenRockCrystals:
                    case GameEntityType.WildGardenRibcage:
                    case GameEntityType.WildGardenOutdoorChair:
                    case GameEntityType.WildGardenNest2:
                    case GameEntityType.WildGardenColumn:
                    case GameEntityType.WildGardenCrystals:
                    case GameEntityType.WildGardenEgg:
                    case GameEntityType.WildGardenEgg2:
                    case GameEntityType.WildGardenGiantBones:
                    case GameEntityType.WildGardenHorseStatue:
                    case GameEntityType.WildGardenLeafyRocks:
                    case GameEntityType.WildGardenNest:
                        // 56 × 3 = 168 stamina for these WildGarden pieces.
                        TypeData.InherentMaxStamina *= 3f;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/WildGardenAge/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.WildGardenBench:
                    case GameEntityType.WildGardenFoodBowl:
                    case GameEntityType.WildGardenGiantCandles:
                    case GameEntityType.WildGardenHangingPlaque:
                    case GameEntityType.WildGardenMirror:
                    case GameEntityType.WildGardenPlushSea:
                    case GameEntityType.WildGardenThrone:
                    case GameEntityType.WildGardenTools:
                        // Interior WildGarden pieces also get 168 stamina and the stone sound.
                        TypeData.InherentMaxStamina *= 3f;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/WildGardenAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.WildGardenColumns2:
                    case GameEntityType.WildGardenStalactites:
                    case GameEntityType.WildGardenColumns:
                        // Underground columns and stalactites get the same ×3 multiplier.
                        TypeData.InherentMaxStamina *= 3f;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/WildGardenAge/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region EvergreenForest
                    case GameEntityType.EvergreenForestPaddleMachine:
                    case GameEntityType.EvergreenForestSpinningWheel:
                    case GameEntityType.EvergreenForestTools:
                    case GameEntityType.EvergreenForestWheels:
                    case GameEntityType.EvergreenForestRepairEquipment:
                    case GameEntityType.EvergreenForestLogCart:
                    case GameEntityType.EvergreenForestWindMachine:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // EvergreenForest props are stored under the PreIndustrialEvergreenForest
                        // folder.
                        biggerPath = "Objects/PreIndustrialEvergreenForest/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.EvergreenForestPipes:
                    case GameEntityType.EvergreenForestSteamMachine:
                    case GameEntityType.EvergreenForestWaterTank:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        // Metal EvergreenForest machines use the same folder with the metal sound.
                        biggerPath = "Objects/PreIndustrialEvergreenForest/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region Pre-Industrial
                    case GameEntityType.PreIndustrialSpinningWheel:
                    case GameEntityType.PreIndustrialLampStand:
                    case GameEntityType.PreIndustrialTools:
                    case GameEntityType.PreIndustrialLaundryApparatus:
                    case GameEntityType.PreIndustrialCabinet:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // PreIndustrial props go under PreIndustrialCraggyHighlands/Underground.
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.PreIndustrialTapestry:
                    case GameEntityType.PreIndustrialBanner:
                    case GameEntityType.PreIndustrialLaundry:
                        // Fabric-type PreIndustrial items assign no death sound.
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.PreIndustrialPillarTable:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.PreIndustrialPillarTable2:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.PreIndustrialClockStand:
                    case GameEntityType.PreIndustrialDesk:
                    case GameEntityType.PreIndustrialLoveSeat:
                    case GameEntityType.PreIndustrialTable:
                    case GameEntityType.PreIndustrialDresser:
                    case GameEntityType.PreIndustrialNightStand:
                    case GameEntityType.PreIndustrialTable2:
                    case GameEntityType.PreIndustrialLamp:
                    case GameEntityType.PreIndustrialDayBed:
                    case GameEntityType.PreIndustrialDresser2:
                    case GameEntityType.PreIndustrialLounge:
                    case GameEntityType.PreIndustrialGrandfatherClock:
                    case GameEntityType.PreIndustrialChair:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        // PreIndustrial interior furniture uses the Interior subfolder with the
                        // wood sound.
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.PreIndustrialPortrait:
                    case GameEntityType.PreIndustrialPortrait2:
                    case GameEntityType.PreIndustrialWallClock:
                    case GameEntityType.PreIndustrialMirror:
                    case GameEntityType.PreIndustrialScreen:
                        // Portraits, clocks, mirrors and screens use the glass key.
                        TypeData.SoundToPlayOnDeath = "GlassObjectBreak";
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.CraggyHighlandsKettle:
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        // The only CraggyHighlands item that changes AnimatorDict, setting d128
                        // and so splitAmount 128.
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.CraggyHighlandsFence:
                    case GameEntityType.CraggyHighlandsHayCart:
                    case GameEntityType.CraggyHighlandsCart:
                    case GameEntityType.CraggyHighlandsWheel:
                    case GameEntityType.CraggyHighlandsWheel2:
                    case GameEntityType.CraggyHighlandsSaw:
                    case GameEntityType.CraggyHighlandsTable:
                    case GameEntityType.CraggyHighlandsWoodPile:
                        // The remaining CraggyHighlands items keep the group's d512.
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        break;
                    case GameEntityType.CraggyHighlandsPitchers:
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        break;
                    #endregion
                    #region IceAge
                    case GameEntityType.IceAgeSignPost:
                    case GameEntityType.IceAgeDataDisplay:
                    case GameEntityType.IceAgeServerFarm1:
                    case GameEntityType.IceAgeServerFarm2:
                    case GameEntityType.IceAgeRepairStation:
                    case GameEntityType.IceAgeResupplyStation:
                    case GameEntityType.IceAgeServerFarm3:
                    case GameEntityType.IceAgeCommunicationsPort:
                    case GameEntityType.IceAgeChargingStation:
                    case GameEntityType.IceAgeChargingStation2:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        // Outdoor IceAge machinery, all with the metal sound.
                        biggerPath = "Objects/IceAge/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.IceAgeDesk:
                    case GameEntityType.IceAgeGameCenter:
                    case GameEntityType.IceAgeLockers:
                    case GameEntityType.IceAgePlatform:
                    case GameEntityType.IceAgeWallDecoration:
                    case GameEntityType.IceAgeControlStation:
                    case GameEntityType.IceAgeEggTimer:
                    case GameEntityType.IceAgeFrozenChair:
                    case GameEntityType.IceAgeFrozenTable:
                    case GameEntityType.IceAgeMedicalDevice:
                    case GameEntityType.IceAgeMedicineCabinet:
                    case GameEntityType.IceAgeInfoDisplay:
                    case GameEntityType.IceAgeSink:
                    case GameEntityType.IceAgeVendingMachine:
                    case GameEntityType.IceAgeBottle:
                    case GameEntityType.IceAgeClosetDoor:
                    case GameEntityType.IceAgeShower:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        // Interior IceAge items also use the metal sound.
                        biggerPath = "Objects/IceAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.IceAgeLiquidStorage:
                    case GameEntityType.IceAgeMachine:
                    case GameEntityType.IceAgePowerConverter:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/IceAge/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    #endregion
                    #region MedievalDeep
                    case GameEntityType.MedievalDeepBoxes:
                    case GameEntityType.MedievalDeepBarrel:
                    case GameEntityType.MedievalDeepGallows:
                    case GameEntityType.MedievalDeepGuillotine:
                    case GameEntityType.MedievalDeepStocks:
                    case GameEntityType.MedievalDeepWheel:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/" + TypeData.BaseTypeIgnoringElite;
                        // Each MedievalDeep case sets its own AnimatorDict, d256 or d128,
                        // replacing the group's d512.
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalDeepCage:
                    case GameEntityType.MedievalDeepCage2:
                    case GameEntityType.MedievalDeepSkulls:
                    case GameEntityType.MedievalDeepSpikes:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/" + TypeData.BaseTypeIgnoringElite;
                        // Metal MedievalDeep items in the root folder use d128, so splitAmount
                        // 128.
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.MedievalDeepTable:
                    case GameEntityType.MedievalDeepBasket:
                    case GameEntityType.MedievalDeepButchersTable:
                    case GameEntityType.MedievalDeepHangingFood:
                    case GameEntityType.MedievalDeepHatchet:
                    case GameEntityType.MedievalDeepTable2:
                    case GameEntityType.MedievalDeepTapestry:
                    case GameEntityType.MedievalDeepMountedBarrel:
                    case GameEntityType.MedievalDeepShelves:
                    case GameEntityType.MedievalDeepStackedBarrels:
                    case GameEntityType.MedievalDeepStool:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/Interior/" + TypeData.BaseTypeIgnoringElite;
                        // Interior MedievalDeep items use d256.
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalDeepPiledSacks:
                    case GameEntityType.MedievalDeepCandles:
                    case GameEntityType.MedievalDeepClosedBags:
                    case GameEntityType.MedievalDeepFeedSacks:
                        // Sacks and candles assign no sound but still set d256.
                        biggerPath = "Objects/MedievalDeep/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalDeepKnives:
                    case GameEntityType.MedievalDeepShield:
                    case GameEntityType.MedievalDeepCookingPot:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalDeepRam:
                    case GameEntityType.MedievalDeepTreb:
                    case GameEntityType.MedievalDeepChair:
                    case GameEntityType.MedievalDeepRack:
                    case GameEntityType.MedievalDeepTortureApparatus:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/Underground/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalDeepHangingWeapons:
                    case GameEntityType.MedievalDeepWeapons:
                    case GameEntityType.MedievalDeepWeaponsRack:
                    case GameEntityType.MedievalDeepWeaponsRack2:
                    case GameEntityType.MedievalDeepCage3:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/MedievalDeep/Underground/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    #endregion
                    #region IndustrialRevolution
                    case GameEntityType.IndustrialRevolutionGlobe:
                    case GameEntityType.IndustrialRevolutionMachine:
                    case GameEntityType.IndustrialRevolutionPurifier:
                    case GameEntityType.IndustrialRevolutionWindTurbine:
                    case GameEntityType.IndustrialRevolutionAntenna:
                    case GameEntityType.IndustrialRevolutionRefuse:
                    case GameEntityType.IndustrialRevolutionWreckage:
                    case GameEntityType.IndustrialRevolutionWaterPump:
                    case GameEntityType.IndustrialRevolutionBoiler:
                    case GameEntityType.IndustrialRevolutionHook:
                    case GameEntityType.IndustrialRevolutionGiantGear:
                    case GameEntityType.IndustrialRevolutionIrrigationDevice:
                    case GameEntityType.IndustrialRevolutionLampPost:
                    case GameEntityType.IndustrialRevolutionDecrepitRobot:
                    case GameEntityType.IndustrialRevolutionDestroyedMachine:
                    case GameEntityType.IndustrialRevolutionDestroyedTractor:
                    case GameEntityType.IndustrialRevolutionLampPost2:
                    case GameEntityType.IndustrialRevolutionMachine4:
                    case GameEntityType.IndustrialRevolutionMachine5:
                    case GameEntityType.IndustrialRevolutionSextent:
                    case GameEntityType.IndustrialRevolutionWeatherMachine:
                    case GameEntityType.IndustrialRevolutionDigger:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/" + TypeData.BaseTypeIgnoringElite;
                        // Each IndustrialRevolution case sets d128, giving splitAmount 128.
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionSaw:
                    case GameEntityType.IndustrialRevolutionFence:
                    case GameEntityType.IndustrialRevolutionSign:
                    case GameEntityType.IndustrialRevolutionBanner:
                    case GameEntityType.IndustrialRevolutionCart:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionCoal:
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionSack:
                    case GameEntityType.IndustrialRevolutionMusicalInstrument:
                        // These two IndustrialRevolution items assign no sound.
                        biggerPath = "Objects/IndustrialRevolution/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionCabinet:
                    case GameEntityType.IndustrialRevolutionCoatRack:
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionIceBox:
                    case GameEntityType.IndustrialRevolutionMeasurementDevice:
                    case GameEntityType.IndustrialRevolutionPressureChamber:
                    case GameEntityType.IndustrialRevolutionRadiator:
                    case GameEntityType.IndustrialRevolutionRadio:
                    case GameEntityType.IndustrialRevolutionWashStation:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionTelephone:
                        // The telephone assigns no sound.
                        biggerPath = "Objects/IndustrialRevolution/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.IndustrialRevolutionMachine3:
                    case GameEntityType.IndustrialRevolutionMachine2:
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        biggerPath = "Objects/IndustrialRevolution/Underground/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    #endregion
                    #region Contemporary
                    case GameEntityType.ContemporaryBrokenRobot2:
                    case GameEntityType.ContemporaryFence2:
                    case GameEntityType.ContemporaryFence:
                    case GameEntityType.ContemporaryStasisPods:
                    case GameEntityType.ContemporaryAntenna:
                    case GameEntityType.ContemporaryBrokenRobot:
                    case GameEntityType.ContemporaryCommunicationDevice:
                    case GameEntityType.ContemporaryDumpster:
                    case GameEntityType.ContemporaryPowerBox:
                    case GameEntityType.ContemporaryShelter:
                        // Contemporary props keep the group's d512.
                        biggerPath = "Objects/Contemporary/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.ContemporaryHoldingTank:
                    case GameEntityType.ContemporaryPhoneBooth:
                    case GameEntityType.ContemporarySign:
                        biggerPath = "Objects/Contemporary/" + TypeData.BaseTypeIgnoringElite;
                        // Holding tank, phone booth and sign use the glass key.
                        TypeData.SoundToPlayOnDeath = "GlassObjectBreak";
                        break;
                    case GameEntityType.ContemporaryRefusePile:
                    case GameEntityType.ContemporaryRefusePile2:
                    case GameEntityType.ContemporaryRefusePile3:
                    case GameEntityType.ContemporaryRefusePile4:
                    case GameEntityType.ContemporaryRockFormation:
                    case GameEntityType.ContemporaryRockFormation2:
                        biggerPath = "Objects/Contemporary/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        break;
                    case GameEntityType.ContemporaryCircuitBoards:
                        // Circuit boards assign no sound.
                        biggerPath = "Objects/Contemporary/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.ContemporaryPowerPole:
                        biggerPath = "Objects/Contemporary/" + TypeData.BaseTypeIgnoringElite;
                        // The power pole uses the wood sound.
                        TypeData.SoundToPlayOnDeath = "WoodObjectCollapses";
                        break;
                    case GameEntityType.ContemporaryBrokenMachine:
                    case GameEntityType.ContemporaryCleaningDevice:
                    case GameEntityType.ContemporaryCommunicationDevice2:
                    case GameEntityType.ContemporaryDesk:
                    case GameEntityType.ContemporaryEntertainmentCenter:
                    case GameEntityType.ContemporaryIntercom:
                    case GameEntityType.ContemporarySecurityDevice:
                    case GameEntityType.ContemporaryVendingMachine:
                        biggerPath = "Objects/Contemporary/Interior/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.ContemporaryChair:
                        // The chair assigns no sound.
                        biggerPath = "Objects/Contemporary/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.ContemporaryMachine:
                    case GameEntityType.ContemporaryMachine2:
                    case GameEntityType.ContemporaryMachine3:
                    case GameEntityType.ContemporaryDrainPipe:
                        biggerPath = "Objects/Contemporary/Underground/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.ContemporarySewerEntrance:
                    case GameEntityType.ContemporaryBrokenWall:
                    case GameEntityType.ContemporaryBrokenWall2:
                        biggerPath = "Objects/Contemporary/Underground/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        break;
                    #endregion
                    #region TAP
                    case GameEntityType.TAPBrokenFence:
                    case GameEntityType.TAPBrokenRobot:
                    case GameEntityType.TAPDeadRobot:
                    case GameEntityType.TAPDrainPipe:
                    case GameEntityType.TAPFence:
                    case GameEntityType.TAPGiantArm:
                    case GameEntityType.TAPMetalWall:
                    case GameEntityType.TAPRefusePile:
                    case GameEntityType.TAPRefusePile2:
                    case GameEntityType.TAPRefusePile3:
                    case GameEntityType.TAPBrokenRobot2:
                    case GameEntityType.TAPBrokenRobot3:
                    case GameEntityType.TAPRefusePile4:
                    case GameEntityType.TAPRefusePile5:
                    case GameEntityType.TAPRefusePile6:
                    case GameEntityType.TAPRobotHand:
                    case GameEntityType.TAPRocks:
                    case GameEntityType.TAPTransformer:
                    case GameEntityType.TAPBox:
                    case GameEntityType.TAPBrokenBridge:
                    case GameEntityType.TAPBrokenMachine:
                    case GameEntityType.TAPFence2:
                    case GameEntityType.TAPPowerLines:
                        // TAP props live under the TimeAfterPeople folder.
                        biggerPath = "Objects/TimeAfterPeople/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.TAPStatue:
                        biggerPath = "Objects/TimeAfterPeople/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "StoneObjectCollapses";
                        break;
                    case GameEntityType.TAPTires:
                    case GameEntityType.TAPTires2:
                        // Tires assign no death sound.
                        biggerPath = "Objects/TimeAfterPeople/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.TAPComDevice:
                    case GameEntityType.TAPConveyor:
                    case GameEntityType.TAPJunkPile:
                    case GameEntityType.TAPRestingPods:
                    case GameEntityType.TAPSledgeHammer:
                        biggerPath = "Objects/TimeAfterPeople/Interior/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    case GameEntityType.TAPLiquidStorage:
                    case GameEntityType.TAPMonitors:
                    case GameEntityType.TAPPartsStorage:
                        biggerPath = "Objects/TimeAfterPeople/Underground/" + TypeData.BaseTypeIgnoringElite;
                        TypeData.SoundToPlayOnDeath = "MetalObjectCollapses";
                        break;
                    #endregion
                    #region special pieces
                    // Hanging lights from several eras share the HangingLights folder. They are
                    // seeded from the top of a cell, can be placed in open cells and skip
                    // collisions from themselves.
                    case GameEntityType.BronzeAgeHangingLight:
                    case GameEntityType.ContemporaryLight:
                    case GameEntityType.IceAgeLight:
                    case GameEntityType.IndustrialRevolutionLight:
                    case GameEntityType.MedievalDeepLight:
                    case GameEntityType.MedievalSwampLight:
                    case GameEntityType.MysteriousAncientLight:
                    case GameEntityType.OverlordLight:
                    case GameEntityType.PreIndustrialLight:
                    case GameEntityType.TimeAfterPeopleLight:
                    case GameEntityType.TOMHangingLamp:
                    case GameEntityType.WildGardenChandelier:
                        // The prop group sets no minimap shading, so this case turns it on
                        // explicitly.
                        TypeData.CountsAsLightShadingOnMinimap = true;
                        // AbsolutelyAnywhere replaces the group seeding. As a result, the check
                        // after the switch clears SelfDestructsIfNotStandingOnSolidGround if the
                        // helper had set it.
                        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                        TypeData.SkipsAllCollisionsFromSelf = true;
                        biggerPath = "Objects/HangingLights/" + TypeData.BaseTypeIgnoringElite;
                        // Full intensity of 1. The candle-type items in the following switch use
                        // 0.6 and fireplaces use 0.4.
                        TypeData.LightIntensityMax = 1f;
                        TypeData.IsSeededFromTopOfCell = true;
                        // Contemporary, IceAge, IndustrialRevolution and TimeAfterPeople lights
                        // take the empty case and get no rotation settings from this switch. Every
                        // other listed light takes the default branch.
                        switch ( TypeData.BaseTypeIgnoringElite ) {
                            case GameEntityType.ContemporaryLight:
                            case GameEntityType.IceAgeLight:
                            case GameEntityType.IndustrialRevolutionLight:
                            case GameEntityType.TimeAfterPeopleLight:
                                break;
                            default:
                                // Rotation anchored Up with a base of -3, up to 6 extra degrees
                                // and speeds from 0.5 to 1, double the speed range used for trees.
                                TypeData.RotationAnchorType = AnchorLocation.Up;
                                TypeData.BaseRotationDegrees = -3;
                                TypeData.MaxAdditionalRandomRotationDegrees = 6f;
                                TypeData.MinRandomRotationSpeed = 0.5f;
                                TypeData.MaxRandomRotationSpeed = 1f;
                                break;
                        }
                        break;
                    #endregion
                }
                //a few items which emit light
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.ContemporaryIntercom:
                    case GameEntityType.ContemporaryMachine2:
                    case GameEntityType.IndustrialRevolutionLampPost:
                    case GameEntityType.TOMUndergroundLamppost:
                    case GameEntityType.ContemporaryStasisPods:
                    case GameEntityType.ContemporarySign:
                        // Full light for intercoms, machines, lampposts, stasis pods and signs.
                        TypeData.LightIntensityMax = 1f;
                        break;
                    case GameEntityType.PreIndustrialLampStand:
                    case GameEntityType.ContemporarySecurityDevice:
                    case GameEntityType.MedievalDeepCandles:
                    case GameEntityType.MedievalSwampCandles:
                        // Dimmer light of 0.6 for candles, the lamp stand and the security device.
                        TypeData.LightIntensityMax = 0.6f;
                        break;
                }
                break;
            #endregion
            #region base, underground and interior objects with diff durability
            // Non-destructible fixtures: fences, fossils, windows, fireplaces, the gazebo and
            // lampposts. Shared lines make them indestructible at depth GeneralObjects. The inner
            // switch picks path and AnimatorDict per type, and an exceptions switch then gives the
            // chimney and some fireplaces a glow.
            case GameEntityType.FancyFenceFragment:
            case GameEntityType.FossilIceAge:
            case GameEntityType.FossilIceAge2:
            case GameEntityType.BronzeAgeChimney:
            case GameEntityType.BronzeAgeWindow:
            case GameEntityType.WildGardenFireplace:
            case GameEntityType.TOMWindow:
            case GameEntityType.OldGazebo:
            case GameEntityType.StoneAndMetalGate:
            case GameEntityType.UndergroundBalcony:
            case GameEntityType.UndergroundFenceFragment:
            case GameEntityType.UndergroundFenceFragment2:
            case GameEntityType.UndergroundLamppost:
            case GameEntityType.UndergroundLamppost2:
            case GameEntityType.PreIndustrialFirePlace:
            case GameEntityType.Fireplace:
            case GameEntityType.WildGardenWindow:
            case GameEntityType.MedievalDeepFireplace:
            case GameEntityType.MedievalSwampFirePlace:
                #region define level
                TypeData.EntityCollisionDepth = GameEntityDepth.GeneralObjects;

                TypeData.SetBaseCollisionWithWorldOffset( 0 );

                // The opposite of the tree, bush, crate and prop groups.
                TypeData.CanBeDestroyed = false;

                // Group seeding; windows and the gazebo replace it in the switch below.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;

                // Picks the folder, AnimatorDict and any per-type collision overrides for each
                // fixture.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.FancyFenceFragment:
                    case GameEntityType.StoneAndMetalGate:
                        biggerPath = "Objects/Fences/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.FossilIceAge:
                    case GameEntityType.FossilIceAge2:
                        biggerPath = "Objects/Fossils/" + TypeData.BaseTypeIgnoringElite;
                        // Fossils use d1024, so splitAmount is 1024. If the height is still zero,
                        // the fallback then sets both collision sizes to 512.
                        this.AnimatorDict = AnimatorDict.d1024;
                        break;
                    case GameEntityType.BronzeAgeChimney:
                        biggerPath = "Objects/BronzeAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    case GameEntityType.BronzeAgeWindow:
                    case GameEntityType.WildGardenWindow:
                    case GameEntityType.TOMWindow:
                        biggerPath = "Objects/Windows/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        // Windows may seed anywhere, overriding the group's surface-or-underground
                        // seeding.
                        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                        break;
                    case GameEntityType.WildGardenFireplace:
                        biggerPath = "Objects/WildGardenAge/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d128;
                        break;
                    // PreIndustrialFirePlace and MedievalSwampFirePlace assign no AnimatorDict
                    // here, so they keep whatever this.AnimatorDict already held. Image loading
                    // then runs only if that value is not None.
                    case GameEntityType.PreIndustrialFirePlace:
                        biggerPath = "Objects/PreIndustrialCraggyHighlands/Interior/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.OldGazebo:
                        biggerPath = "Objects/Gazebos/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d512;
                        // The gazebo seeds only on surface spots and collides with acid pools,
                        // acid oceans and lava.
                        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceSeedSpot;
                        TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                        TypeData.CollisionProfile.CollidesWithAcidWaterOceans = true;
                        TypeData.CollisionProfile.CollidesWithLava = true;
                        break;
                    case GameEntityType.UndergroundFenceFragment:
                    case GameEntityType.UndergroundFenceFragment2:
                        biggerPath = "Objects/Fences/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d512;
                        // Underground fence fragments move to depth NearCentral and use d512.
                        TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
                        break;
                    case GameEntityType.UndergroundLamppost:
                    case GameEntityType.UndergroundLamppost2:
                        biggerPath = "Objects/Posts/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        TypeData.EntityCollisionDepth = GameEntityDepth.NearCentral;
                        // Underground lampposts give full light and collide with acid water and
                        // lava, like the gazebo.
                        TypeData.LightIntensityMax = 1f;
                        TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                        TypeData.CollisionProfile.CollidesWithAcidWaterOceans = true;
                        TypeData.CollisionProfile.CollidesWithLava = true;
                        break;
                    case GameEntityType.MedievalDeepFireplace:
                        biggerPath = "Objects/MedievalDeep/Interior/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        break;
                    case GameEntityType.MedievalSwampFirePlace:
                        biggerPath = "Objects/MedievalSwamp/Underground/" + TypeData.BaseTypeIgnoringElite;
                        break;
                    case GameEntityType.Fireplace:
                        biggerPath = "Objects/InteriorHome/" + TypeData.BaseTypeIgnoringElite;
                        this.AnimatorDict = AnimatorDict.d256;
                        // The plain fireplace collides with lava and is left out of the glow
                        // exceptions below.
                        TypeData.CollisionProfile.CollidesWithLava = true;
                        break;
                }
                #endregion
                #region exceptions
                // Runs after the path switch; these four get a glow of 0.4. PreIndustrialFirePlace
                // and Fireplace are not listed and get no light here.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.BronzeAgeChimney:
                    case GameEntityType.WildGardenFireplace:
                    case GameEntityType.MedievalDeepFireplace:
                    case GameEntityType.MedievalSwampFirePlace:
                        TypeData.LightIntensityMax = 0.4f;
                        break;
                }
                #endregion
                break;
            #endregion
            #region interior structures
            // Building families each set a folder path, d1024 and depth Buildings, then a
            // FinalType switch calls SetInteriorFloorplanScript with the family's interior wall
            // layer. Types with an empty case, such as IceAgeBuilding and IceAgeBuilding3 here,
            // get no floorplan.
            case GameEntityType.IceAgeBuilding:
            case GameEntityType.IceAgeBuilding2:
            case GameEntityType.IceAgeBuilding3:
            case GameEntityType.IceAgeBuilding4:
                biggerPath="Buildings/IceAge/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.IceAgeBuilding:
                    case GameEntityType.IceAgeBuilding3:
                        break;
                    case GameEntityType.IceAgeBuilding2:
                    case GameEntityType.IceAgeBuilding4:
                        // Only the second and fourth IceAge buildings get the IceAge interior wall
                        // floorplan.
                        SetInteriorFloorplanScript( TypeData, TileLayerType.IceAgeInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.AngledHouse:
            case GameEntityType.AngledHouse2:
            case GameEntityType.ApartmentRuins:
            case GameEntityType.ApartmentRuins2:
            case GameEntityType.Cafe:
            case GameEntityType.CityWatchtower:
            case GameEntityType.CollapsedSkyscraper:
            case GameEntityType.CollapsedSkyscraperGroup:
            case GameEntityType.Warehouse:
            case GameEntityType.Warehouse2:
            case GameEntityType.Warehouse3:
                // Abandoned-town buildings each map to a contemporary interior layer;
                // CityWatchtower has an empty case and gets none.
                biggerPath="Buildings/AbandonedTown/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.AngledHouse:
                    case GameEntityType.AngledHouse2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ContemporaryHome, true, true );
                        break;
                    case GameEntityType.ApartmentRuins:
                    case GameEntityType.ApartmentRuins2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ContemporaryApartments, true, true );
                        break;
                    case GameEntityType.Cafe:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ContemporaryCafe, true, true );
                        break;
                    case GameEntityType.CityWatchtower:
                        break;
                    case GameEntityType.CollapsedSkyscraper:
                    case GameEntityType.CollapsedSkyscraperGroup:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ContemporaryOfficeBuildingInteriorWall, true, true );
                        break;
                    case GameEntityType.Warehouse:
                    case GameEntityType.Warehouse2:
                    case GameEntityType.Warehouse3:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.WarehousesInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.DesertArch:
            case GameEntityType.DesertBoardedUpWindowsHouse:
            case GameEntityType.DesertCrackedHouse:
            case GameEntityType.DesertRotunda:
            case GameEntityType.DesertStrawHut:
            case GameEntityType.DesertStrawHut2:
            case GameEntityType.DesertTieredHouse:
            case GameEntityType.DesertTwoTieredHouse:
            case GameEntityType.DesertVinesHouse:
                // Desert buildings other than the arch and the boarded-up house share one interior
                // wall layer.
                biggerPath="Buildings/Desert/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.DesertArch:
                    case GameEntityType.DesertBoardedUpWindowsHouse:
                        break;
                    case GameEntityType.DesertCrackedHouse:
                    case GameEntityType.DesertRotunda:
                    case GameEntityType.DesertStrawHut:
                    case GameEntityType.DesertStrawHut2:
                    case GameEntityType.DesertTieredHouse:
                    case GameEntityType.DesertTwoTieredHouse:
                    case GameEntityType.DesertVinesHouse:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.DesertBuildingsInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.IndustrialTower:
            case GameEntityType.IndustrialTower2:
            case GameEntityType.JunkyardShack:
            case GameEntityType.JunkyardShack2:
            case GameEntityType.JunkyardShack3:
            case GameEntityType.JunkyardShack4:
                // The two industrial towers get no floorplan; the four shacks share the shack
                // layer.
                biggerPath="Buildings/FutureJunkyard/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.IndustrialTower:
                    case GameEntityType.IndustrialTower2:
                        break;
                    case GameEntityType.JunkyardShack:
                    case GameEntityType.JunkyardShack2:
                    case GameEntityType.JunkyardShack3:
                    case GameEntityType.JunkyardShack4:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ShackInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.CountryCottage:
            case GameEntityType.CountryCottage2:
            case GameEntityType.HouseAndWatchTower:
                #region define level
                // All three IndustrialGrasslands types share one floorplan layer, set without an
                // inner switch.
                biggerPath="Buildings/IndustrialGrasslands/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                SetInteriorFloorplanScript( TypeData, TileLayerType.IndustrialRevolutionInteriorWall, true, true );
                #endregion
                break;
            case GameEntityType.LavaTower:
            case GameEntityType.LavaTower2:
            case GameEntityType.LavaTower3:
                #region define level
                // No collision depth is assigned for the LavaTower types, so they keep whatever
                // EntityCollisionDepth TypeData already held.
                biggerPath="Buildings/LavaFlats/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                SetInteriorFloorplanScript( TypeData, TileLayerType.LavaFlatsTower, true, true );
                #endregion
                break;
            case GameEntityType.HighlandsLodge:
            case GameEntityType.HighlandsShack:
            case GameEntityType.HighlandsShack2:
            case GameEntityType.HighlandsShack3:
            case GameEntityType.HighlandsShack4:
                biggerPath="Buildings/PreIndustrialCraggyHighlands/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.HighlandsLodge:
                        // The lodge uses the rural interior layer; the shacks use the heavily
                        // destroyed layer.
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ElizabethanRuralInteriorWall, true, true );
                        break;
                    case GameEntityType.HighlandsShack:
                    case GameEntityType.HighlandsShack2:
                    case GameEntityType.HighlandsShack3:
                    case GameEntityType.HighlandsShack4:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ElizabethanHeavilyDestroyedInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.ForestLodge:
            case GameEntityType.ForestRamshackleHouse:
            case GameEntityType.ForestRamshackleHouse2:
            case GameEntityType.ForestSmallHome:
            case GameEntityType.ForestSmallHome2:
            case GameEntityType.ForestSmallHome3:
                #region define level
                biggerPath="Buildings/PreIndustrialForest/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.ForestLodge:
                        // Forest lodge and small homes share the rural layer; the ramshackle
                        // houses use the heavily destroyed one.
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ElizabethanRuralInteriorWall, true, true );
                        break;
                    case GameEntityType.ForestRamshackleHouse:
                    case GameEntityType.ForestRamshackleHouse2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ElizabethanHeavilyDestroyedInteriorWall, true, true );
                        break;
                    case GameEntityType.ForestSmallHome:
                    case GameEntityType.ForestSmallHome2:
                    case GameEntityType.ForestSmallHome3:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ElizabethanRuralInteriorWall, true, true );
                        break;
                }
                #endregion
                break;
            case GameEntityType.BellTower:
            case GameEntityType.LargePagoda:
            case GameEntityType.SmallPagoda:
            case GameEntityType.SwampHide:
            case GameEntityType.SwampHovel:
            case GameEntityType.SwampHovel2:
                // Bell tower and SwampHide have empty cases; the pagodas and hovels get their own
                // layers.
                biggerPath="Buildings/Swamp/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.BellTower:
                        break;
                    case GameEntityType.LargePagoda:
                    case GameEntityType.SmallPagoda:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.SwampPagodaInteriorWall, true, true );
                        break;
                    case GameEntityType.SwampHide:
                        break;
                    case GameEntityType.SwampHovel:
                    case GameEntityType.SwampHovel2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.SwampHovelInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.ThawingTower:
            case GameEntityType.ThawingTower2:
            case GameEntityType.ThawingTower3:
                // All three ThawingTower types load the same path with no type suffix and share
                // one floorplan layer.
                biggerPath="Buildings/Thawing/ThawingTower";
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                SetInteriorFloorplanScript( TypeData, TileLayerType.IceAgeThawingMilitaryInteriorWall, true, true );
                break;
            case GameEntityType.DeepHome:
            case GameEntityType.DeepMausoleum:
            case GameEntityType.DeepReservoir:
            case GameEntityType.DeepScaffolding:
            case GameEntityType.DeepShack:
            case GameEntityType.TheDeepGate:
                // In TheDeep group, scaffolding and the gate get no floorplan; each remaining
                // building has its own interior layer.
                biggerPath="Buildings/TheDeep/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.DeepHome:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.TheDeepInteriorWall, true, true );
                        break;
                    case GameEntityType.DeepMausoleum:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.TheDeepMausoleumInteriorWall, true, true );
                        break;
                    case GameEntityType.DeepReservoir:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.TheDeepReservoirInteriorWall, true, true );
                        break;
                    case GameEntityType.DeepScaffolding:
                        break;
                    case GameEntityType.DeepShack:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.TheDeepShackInteriorWall, true, true );
                        break;
                    case GameEntityType.TheDeepGate:
                        break;
                }
                break;
            case GameEntityType.TimeOfMagicLodgings:
            case GameEntityType.TimeOfMagicLodgings2:
                #region define level
                // Both lodgings share the TimeOfMagic interior wall layer.
                biggerPath="Buildings/TimeOfMagicForest/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;

                SetInteriorFloorplanScript( TypeData, TileLayerType.TimeOfMagicInteriorWall, true, true );
                #endregion
                break;
            case GameEntityType.GroundedShip:
            case GameEntityType.GroundedShip2:
            case GameEntityType.StiltsHouse:
            case GameEntityType.StiltsHouse2:
                // Ships and stilt houses use separate OceanShallows interior layers.
                biggerPath="Buildings/TimeOfMagicOceanShallows/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.GroundedShip:
                    case GameEntityType.GroundedShip2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.OceanShallowsShipInterior, true, true );
                        break;
                    case GameEntityType.StiltsHouse:
                    case GameEntityType.StiltsHouse2:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.OceanShallowsInteriorWall, true, true );
                        break;
                }
                break;
            case GameEntityType.ResistanceHide:
            case GameEntityType.Chateau:
            case GameEntityType.CityHall:
            case GameEntityType.Clinic:
            case GameEntityType.SkelebotResearchFacility:
            case GameEntityType.SkelebotWatchtower:
            case GameEntityType.Statue:
                // Special buildings each get a dedicated interior layer except Statue, which has
                // an empty case.
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                switch ( TypeData.FinalType ) {
                    case GameEntityType.Chateau:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.IndustrialRevolutionChateauInteriorWall, true, true );
                        break;
                    case GameEntityType.CityHall:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.IndustrialRevolutionCityHallInteriorWall, true, true );
                        break;
                    case GameEntityType.Clinic:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.ClinicInteriorWall, true, true );
                        break;
                    case GameEntityType.SkelebotResearchFacility:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.SkelebotResearchFacilityInteriorWall, true, true );
                        break;
                    case GameEntityType.SkelebotWatchtower:
                        SetInteriorFloorplanScript( TypeData, TileLayerType.SkelebotTowersInterior, true, true );
                        break;
                    case GameEntityType.Statue:
                        break;
                    case GameEntityType.ResistanceHide:
                        // The only SetInteriorFloorplanScript call in this method whose last
                        // argument is false.
                        SetInteriorFloorplanScript( TypeData, TileLayerType.SwampHovelInteriorWall, true, false );
                        // ResistanceHide appears only when resistance members are present and
                        // skips collisions from itself.
                        TypeData.OnlyAppearsWhenResistanceMembersArePresent = true;
                        TypeData.SkipsAllCollisionsFromSelf = true;
                        break;
                }
                break;
            // Uses the non-square d1024_1PerRow layout. With animatorRow 2, the loader fetches
            // "Buildings/Special/EvilOutpost_1" and "Buildings/Special/EvilOutpost_2" instead of
            // one image.
            case GameEntityType.EvilOutpost:
                this.AnimatorDict = AnimatorDict.d1024_1PerRow;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                // Must be above 1 because a 1PerRow AnimatorDict takes the multi-image branch
                // after the switch.
                animatorRow = 2;
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                SetInteriorFloorplanScript( TypeData, TileLayerType.GeneralEvilOutpostInteriorWall, true, true );
                break;
            // The same two-image layout, but d1024_2PerRow maps to splitAmount 2048 instead of
            // 1024.
            case GameEntityType.EvilOverlordKeep:
                this.AnimatorDict = AnimatorDict.d1024_2PerRow;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                animatorRow = 2;
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                SetInteriorFloorplanScript( TypeData, TileLayerType.EvilOverlordKeepPhase1, true, true );
                // The only building that also sets door fields: a General door facing North,
                // entered via an open passage.
                DoorType = DoorType.General;
                DirectionOfDoor = FourDirection.North;
                EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                break;
            // Pyramid uses the same two-image d1024_2PerRow layout as the keep, with its own
            // interior layer.
            case GameEntityType.Pyramid:
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024_2PerRow;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                animatorRow = 2;
                SetInteriorFloorplanScript( TypeData, TileLayerType.PyramidInteriorWall, true, true );
                break;
            case GameEntityType.LevelUpWindmillBase:
                // Lists the turbine type as a sub extra piece of this base; the turbine's own
                // settings are in its case below.
                TypeData.SubExtraPieces = new GameEntityType[] { GameEntityType.LevelUpWindmillTurbine };
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                SetInteriorFloorplanScript( TypeData, TileLayerType.LevelUpWindmillPhase1InteriorWall, true, true );
                break;
            // The turbine is marked as an extra piece that rotates about its centre, is immune to
            // all collisions, skips collisions from itself and sits at depth BuildingAttachments.
            case GameEntityType.LevelUpWindmillTurbine:
                TypeData.IsExtraPiece = true;
                TypeData.RotationAnchorType = AnchorLocation.Center;
                TypeData.CollisionProfile.IsImmuneToAllCollisions = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.EntityCollisionDepth = GameEntityDepth.BuildingAttachments;
                biggerPath="Buildings/Special/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                // Four creak keys are stored in a new array for this type, with the gap between
                // them set from 3 to 6.1.
                TypeData.IntermittentSoundEffects = new[] { "WindmillCreak1", "WindmillCreak2", "WindmillCreak3", "WindmillCreak4" };
                TypeData.MinTimeBetweenIntermittentSoundEffects = 3f;
                TypeData.MaxTimeBetweenIntermittentSoundEffects = 6.1f;
                // Near-full-circle extra rotation of 359.9 together with
                // RotateThroughMaxInsteadOfReversing, and speeds from 10 to 20, far above the 0.25
                // to 0.5 used for trees.
                TypeData.MaxAdditionalRandomRotationDegrees = 359.9f;
                TypeData.RotateThroughMaxInsteadOfReversing = true;
                TypeData.MinRandomRotationSpeed = 10;
                TypeData.MaxRandomRotationSpeed =20;
                break;
            // The same base-and-turbine pairing as the LevelUp windmill, with Desert paths and the
            // DesertSalvageYardInterior floorplan.
            case GameEntityType.DesertSalvageYardWindmillBase:
                TypeData.SubExtraPieces = new GameEntityType[] { GameEntityType.DesertSalvageYardWindmillTurbine };
                biggerPath="Buildings/Desert/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                SetInteriorFloorplanScript( TypeData, TileLayerType.DesertSalvageYardInterior, true, true );
                break;
            // Turbine settings identical to LevelUpWindmillTurbine apart from the Desert path.
            case GameEntityType.DesertSalvageYardWindmillTurbine:
                TypeData.IsExtraPiece = true;
                TypeData.RotationAnchorType = AnchorLocation.Center;
                TypeData.CollisionProfile.IsImmuneToAllCollisions = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.EntityCollisionDepth = GameEntityDepth.BuildingAttachments;
                biggerPath="Buildings/Desert/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d1024;
                TypeData.IntermittentSoundEffects = new[] { "WindmillCreak1", "WindmillCreak2", "WindmillCreak3", "WindmillCreak4" };
                TypeData.MinTimeBetweenIntermittentSoundEffects = 3f;
                TypeData.MaxTimeBetweenIntermittentSoundEffects = 6.1f;
                TypeData.MaxAdditionalRandomRotationDegrees = 359.9f;
                TypeData.RotateThroughMaxInsteadOfReversing = true;
                TypeData.MinRandomRotationSpeed = 10;
                TypeData.MaxRandomRotationSpeed =20;
                break;
            // Doors, stairs and cavern holes. Shared lines make them General doors entered through
            // a door, immune to actors, spells and monsters, at depth Buildings without floor or
            // ground collision. The inner switch then sets the art path and facing, and for cavern
            // holes the passage or world-map-exit behaviour.
            case GameEntityType.CavernHoleSideRight:
            case GameEntityType.CavernHoleSideLeft:
            case GameEntityType.CavernHoleUp:
            case GameEntityType.CavernHoleDown:
            case GameEntityType.CavernHoleDownLeft:
            case GameEntityType.CavernHoleDownRight:
            case GameEntityType.BronzeAgeDesertSideDoorLeft:
            case GameEntityType.BronzeAgeDesertSideDoorRight:
            case GameEntityType.IceAgeSideDoorLeft:
            case GameEntityType.IceAgeSideDoorRight:
            case GameEntityType.IndustrialRevolutionSideDoorLeft:
            case GameEntityType.IndustrialRevolutionSideDoorRight:
            case GameEntityType.MedievalSwampSideDoorLeft:
            case GameEntityType.MedievalSwampSideDoorRight:
            case GameEntityType.MedievalTheDeepSideDoorLeft:
            case GameEntityType.MedievalTheDeepSideDoorRight:
            case GameEntityType.PreIndustrialSideDoorLeft:
            case GameEntityType.PreIndustrialSideDoorRight:
            case GameEntityType.ThawingSideDoorLeft:
            case GameEntityType.ThawingSideDoorRight:
            case GameEntityType.BronzeAgeStairsDown:
            case GameEntityType.BronzeAgeStairsUp:
            case GameEntityType.AncientMysteriousSideDoorLeft:
            case GameEntityType.AncientMysteriousSideDoorRight:
            case GameEntityType.ContemporarySideDoorLeft:
            case GameEntityType.ContemporarySideDoorRight:
            case GameEntityType.OverlordSideDoorLeft:
            case GameEntityType.OverlordSideDoorRight:
            case GameEntityType.TimeAfterPeopleSideDoorLeft:
            case GameEntityType.TimeAfterPeopleSideDoorRight:
            case GameEntityType.TimeofMagicSideDoorLeft:
            case GameEntityType.TimeofMagicSideDoorRight:
            case GameEntityType.WildGardenSideDoorLeft:
            case GameEntityType.WildGardenSideDoorRight:
            case GameEntityType.AncientMysteriousStairsDown:
            case GameEntityType.AncientMysteriousStairsUp:
            case GameEntityType.ContemporaryStairsDown:
            case GameEntityType.ContemporaryStairsUp:
            case GameEntityType.IceAgeStairsDown:
            case GameEntityType.IceAgeStairsUp:
            case GameEntityType.IndustrialRevolutionStairsDown:
            case GameEntityType.IndustrialRevolutionStairsUp:
            case GameEntityType.MedievalSwampStairsDown:
            case GameEntityType.MedievalSwampStairsUp:
            case GameEntityType.MedievalTheDeepStairsDown:
            case GameEntityType.MedievalTheDeepStairsUp:
            case GameEntityType.OverlordStairsDown:
            case GameEntityType.OverlordStairsUp:
            case GameEntityType.PreIndustrialStairsDown:
            case GameEntityType.PreIndustrialStairsUp:
            case GameEntityType.ThawingStairsDown:
            case GameEntityType.ThawingStairsUp:
            case GameEntityType.TimeAfterPeopleStairsDown:
            case GameEntityType.TimeAfterPeopleStairsUp:
            case GameEntityType.TimeOfMagicStairsDown:
            case GameEntityType.TimeOfMagicStairsUp:
            case GameEntityType.WildGardenStairsDown:
            case GameEntityType.CavernHoleToSubDungeon:
            case GameEntityType.WildGardenStairsUp:
            case GameEntityType.CavernHoleDownEscapeToMap:
            case GameEntityType.CavernHoleDownLeftEscapeToMap:
            case GameEntityType.CavernHoleDownRightEscapeToMap:
            case GameEntityType.CavernHoleUpEscapeToMap:
            case GameEntityType.CavernHoleSideLeftEscapeToMap:
            case GameEntityType.CavernHoleSideRightEscapeToMap:
                // Default entry ability for side doors and stairs; the cavern-hole cases replace
                // it in the inner switch.
                EntranceAbilityType = AbilityType.EnterLinkedChunkThroughDoor;
                DoorType = DoorType.General;
                // Passages share the Buildings collision depth with the buildings above.
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                // Turns off collision with top solids during world seeding for these passages.
                TypeData.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
                // Not shown as blocked on the minimap even though passages never set
                // CanBeDestroyed.
                TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
                TypeData.CountsAsLightShadingOnMinimap = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                // Immune to non-spell and spell actors here and to monsters further down.
                TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
                TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
                // Skips with-world-first collisions against tile behaviours.
                TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
                // d256 gives splitAmount 256. If the height is still zero at the end, both
                // collision sizes become 128.
                this.AnimatorDict = AnimatorDict.d256;
                // The group's seeding type ends as AbsolutelyAnywhere because this assignment
                // follows the surface-or-underground one above.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                // No floor or ground collision, so the passage is not held up by terrain.
                TypeData.CollisionProfile.CollidesWithFloor = false;
                TypeData.CollisionProfile.CollidesWithGround = false;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
                // Down faces South, Up North, Left West and Right East. Each right-hand variant
                // reuses its left-hand art and sets AlwaysFlipHorizontally.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    // Sub-dungeon hole: CavernHoleDown art facing South, open-passage entry, an
                    // InterDungeonInward door, and region underground population scripts enabled.
                    case GameEntityType.CavernHoleToSubDungeon:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.South;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        DoorType = DoorType.InterDungeonInward;
                        UsesRegionUndergroundPopulationScripts = true;
                        break;
                    // Cavern holes enter via open passage rather than through a door, unlike
                    // stairs and side doors.
                    case GameEntityType.CavernHoleDown:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.South;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    // Diagonal down holes reuse the CavernHoleDown art and change only their
                    // facing; unlike the right-hand side hole, they do not flip.
                    case GameEntityType.CavernHoleDownLeft:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.West;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    case GameEntityType.CavernHoleDownRight:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.East;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    case GameEntityType.CavernHoleUp:
                        biggerPath = "Passages/Doors/CavernHoleUp";
                        DirectionOfDoor = FourDirection.North;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    case GameEntityType.CavernHoleSideLeft:
                        biggerPath = "Passages/Doors/CavernHoleSide";
                        DirectionOfDoor = FourDirection.West;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    case GameEntityType.CavernHoleSideRight:
                        biggerPath = "Passages/Doors/CavernHoleSide";
                        DirectionOfDoor = FourDirection.East;
                        // The right side hole mirrors the CavernHoleSide art.
                        AlwaysFlipHorizontally = true;
                        EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                        break;
                    // Escape holes use a WorldMapExit door with ExitToWorldMapChunk and otherwise
                    // match the plain hole of the same shape.
                    case GameEntityType.CavernHoleDownEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.South;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.CavernHoleDownLeftEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.West;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.CavernHoleDownRightEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleDown";
                        DirectionOfDoor = FourDirection.East;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.CavernHoleUpEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleUp";
                        DirectionOfDoor = FourDirection.North;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.CavernHoleSideLeftEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleSide";
                        DirectionOfDoor = FourDirection.West;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.CavernHoleSideRightEscapeToMap:
                        biggerPath = "Passages/Doors/CavernHoleSide";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    // Side doors and stairs keep EnterLinkedChunkThroughDoor and the General door
                    // type from the shared lines.
                    case GameEntityType.BronzeAgeDesertSideDoorLeft:
                        biggerPath = "Passages/Doors/BronzeAgeDesertSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.BronzeAgeDesertSideDoorRight:
                        biggerPath = "Passages/Doors/BronzeAgeDesertSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    // Stairs each have their own Down and Up art, so no flipping is needed.
                    case GameEntityType.BronzeAgeStairsDown:
                        biggerPath = "Passages/Doors/BronzeAgeStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.BronzeAgeStairsUp:
                        biggerPath = "Passages/Doors/BronzeAgeStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.AncientMysteriousStairsDown:
                        biggerPath = "Passages/Doors/AncientMysteriousStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.AncientMysteriousStairsUp:
                        biggerPath = "Passages/Doors/AncientMysteriousStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.ContemporaryStairsDown:
                        biggerPath = "Passages/Doors/ContemporaryStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.ContemporaryStairsUp:
                        biggerPath = "Passages/Doors/ContemporaryStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.IceAgeStairsDown:
                        biggerPath = "Passages/Doors/IceAgeStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.IceAgeStairsUp:
                        biggerPath = "Passages/Doors/IceAgeStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.IndustrialRevolutionStairsDown:
                        biggerPath = "Passages/Doors/IndustrialRevolutionStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.IndustrialRevolutionStairsUp:
                        biggerPath = "Passages/Doors/IndustrialRevolutionStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.MedievalSwampStairsDown:
                        biggerPath = "Passages/Doors/MedievalSwampStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.MedievalSwampStairsUp:
                        biggerPath = "Passages/Doors/MedievalSwampStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.MedievalTheDeepStairsDown:
                        biggerPath = "Passages/Doors/MedievalTheDeepStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.MedievalTheDeepStairsUp:
                        biggerPath = "Passages/Doors/MedievalTheDeepStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.OverlordStairsDown:
                        biggerPath = "Passages/Doors/OverlordStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.OverlordStairsUp:
                        biggerPath = "Passages/Doors/OverlordStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.PreIndustrialStairsDown:
                        biggerPath = "Passages/Doors/PreIndustrialStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.PreIndustrialStairsUp:
                        biggerPath = "Passages/Doors/PreIndustrialStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.ThawingStairsDown:
                        biggerPath = "Passages/Doors/ThawingStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.ThawingStairsUp:
                        biggerPath = "Passages/Doors/ThawingStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.TimeAfterPeopleStairsDown:
                        biggerPath = "Passages/Doors/TimeAfterPeopleStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.TimeAfterPeopleStairsUp:
                        biggerPath = "Passages/Doors/TimeAfterPeopleStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.TimeOfMagicStairsDown:
                        biggerPath = "Passages/Doors/TimeOfMagicStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.TimeOfMagicStairsUp:
                        biggerPath = "Passages/Doors/TimeOfMagicStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    case GameEntityType.WildGardenStairsDown:
                        biggerPath = "Passages/Doors/WildGardenStairsDown";
                        DirectionOfDoor = FourDirection.South;
                        break;
                    case GameEntityType.WildGardenStairsUp:
                        biggerPath = "Passages/Doors/WildGardenStairsUp";
                        DirectionOfDoor = FourDirection.North;
                        break;
                    // Side-door pairs share one art path per era; the right-hand door flips it.
                    case GameEntityType.IceAgeSideDoorLeft:
                        biggerPath = "Passages/Doors/IceAgeSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.IceAgeSideDoorRight:
                        biggerPath = "Passages/Doors/IceAgeSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.ThawingSideDoorLeft:
                        biggerPath = "Passages/Doors/ThawingSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.ThawingSideDoorRight:
                        biggerPath = "Passages/Doors/ThawingSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.IndustrialRevolutionSideDoorLeft:
                        biggerPath = "Passages/Doors/IndustrialRevolutionSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.IndustrialRevolutionSideDoorRight:
                        biggerPath = "Passages/Doors/IndustrialRevolutionSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.MedievalSwampSideDoorLeft:
                        biggerPath = "Passages/Doors/MedievalSwampSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.MedievalSwampSideDoorRight:
                        biggerPath = "Passages/Doors/MedievalSwampSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.MedievalTheDeepSideDoorLeft:
                        biggerPath = "Passages/Doors/MedievalTheDeepSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.MedievalTheDeepSideDoorRight:
                        biggerPath = "Passages/Doors/MedievalTheDeepSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.PreIndustrialSideDoorLeft:
                        biggerPath = "Passages/Doors/PreIndustrialSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.PreIndustrialSideDoorRight:
                        biggerPath = "Passages/Doors/PreIndustrialSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.AncientMysteriousSideDoorLeft:
                        biggerPath = "Passages/Doors/AncientMysteriousSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.AncientMysteriousSideDoorRight:
                        biggerPath = "Passages/Doors/AncientMysteriousSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.ContemporarySideDoorLeft:
                        biggerPath = "Passages/Doors/ContemporarySideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.ContemporarySideDoorRight:
                        biggerPath = "Passages/Doors/ContemporarySideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.OverlordSideDoorLeft:
                        biggerPath = "Passages/Doors/OverlordSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.OverlordSideDoorRight:
                        biggerPath = "Passages/Doors/OverlordSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.TimeAfterPeopleSideDoorLeft:
                        biggerPath = "Passages/Doors/TimeAfterPeopleSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.TimeAfterPeopleSideDoorRight:
                        biggerPath = "Passages/Doors/TimeAfterPeopleSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.TimeofMagicSideDoorLeft:
                        biggerPath = "Passages/Doors/TimeofMagicSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.TimeofMagicSideDoorRight:
                        biggerPath = "Passages/Doors/TimeofMagicSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                    case GameEntityType.WildGardenSideDoorLeft:
                        biggerPath = "Passages/Doors/WildGardenSideDoor";
                        DirectionOfDoor = FourDirection.West;
                        break;
                    case GameEntityType.WildGardenSideDoorRight:
                        biggerPath = "Passages/Doors/WildGardenSideDoor";
                        DirectionOfDoor = FourDirection.East;
                        AlwaysFlipHorizontally = true;
                        break;
                }
                break;
            // Secret passages: each era has an entrance, an exit and a building exit sharing one
            // art path, plus the Overlord world-map exit. Shared lines match the door group except
            // that entry is via open passage.
            case GameEntityType.BronzeAgeSecretPassageEntrance:
            case GameEntityType.IndustrialRevolutionSecretPassageEntrance:
            case GameEntityType.MedievalSwampSecretPassageEntrance:
            case GameEntityType.MedievalTheDeepSecretPassageEntrance:
            case GameEntityType.PreIndustrialSecretPassageEntrance:
            case GameEntityType.BronzeAgeSecretPassageExit:
            case GameEntityType.MedievalSwampSecretPassageExit:
            case GameEntityType.MedievalTheDeepSecretPassageExit:
            case GameEntityType.PreIndustrialSecretPassageExit:
            case GameEntityType.BronzeAgeSecretBuildingExit:
            case GameEntityType.MedievalSwampSecretBuildingExit:
            case GameEntityType.MedievalTheDeepSecretBuildingExit:
            case GameEntityType.PreIndustrialSecretBuildingExit:
            case GameEntityType.IndustrialRevolutionSecretBuildingExit:
            case GameEntityType.AncientMysteriousSecretPassageEntrance:
            case GameEntityType.AncientMysteriousSecretPassageExit:
            case GameEntityType.AncientMysteriousSecretPassageBuildingExit:
            case GameEntityType.ContemporarySecretPassageEntrance:
            case GameEntityType.ContemporarySecretPassageExit:
            case GameEntityType.ContemporarySecretPassageBuildingExit:
            case GameEntityType.IceAgeSecretPassageEntrance:
            case GameEntityType.IceAgeSecretPassageExit:
            case GameEntityType.IceAgeSecretPassageBuildingExit:
            case GameEntityType.OverlordSecretPassageEntrance:
            case GameEntityType.OverlordSecretPassageExit:
            case GameEntityType.OverlordSecretPassageBuildingExit:
            case GameEntityType.ThawingSecretPassageEntrance:
            case GameEntityType.ThawingSecretPassageExit:
            case GameEntityType.ThawingSecretPassageBuildingExit:
            case GameEntityType.TimeAfterPeopleSecretPassageEntrance:
            case GameEntityType.TimeAfterPeopleSecretPassageExit:
            case GameEntityType.TimeAfterPeopleSecretPassageBuildingExit:
            case GameEntityType.TimeOfMagicSecretPassageEntrance:
            case GameEntityType.TimeOfMagicSecretPassageExit:
            case GameEntityType.TimeOfMagicSecretPassageBuildingExit:
            case GameEntityType.WildGardenSecretPassageEntrance:
            case GameEntityType.WildGardenSecretPassageExit:
            case GameEntityType.WildGardenSecretPassageBuildingExit:
            case GameEntityType.OverlordSecretPassageExitToWorldMap:
            case GameEntityType.IndustrialRevolutionSecretPassageExit:
                // All secret passages enter via open passage; only the Overlord world-map exit
                // changes this below.
                EntranceAbilityType = AbilityType.EnterLinkedChunkViaOpenPassage;
                TypeData.CollisionProfile.CollidesWithTopSolidDuringWorldSeedingOnly = false;
                TypeData.CountsAsBlockedOnMinimapIfNotCanBeDestroyed = false;
                TypeData.CountsAsLightShadingOnMinimap = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.CollisionProfile.IsImmuneToNonSpellActorsForCollisions = true;
                TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly;
                TypeData.SkipsWithWorldFirstCollisionsWithTileBehaviors = true;
                this.AnimatorDict = AnimatorDict.d256;
                // Same Buildings depth as doors.
                TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
                // The group's seeding ends as AbsolutelyAnywhere, replacing the underground-only
                // value assigned a few lines above.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                TypeData.CollisionProfile.CollidesWithFloor = false;
                TypeData.CollisionProfile.CollidesWithGround = false;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
                // Entrance gives InteriorSecretEntrance, Exit gives InteriorSecretExit and
                // BuildingExit gives ExteriorSecretBuildingExit. The three variants of an era
                // share one art path.
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.BronzeAgeSecretPassageEntrance:
                        biggerPath = "Passages/Doors/BronzeAgeSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.BronzeAgeSecretPassageExit:
                        biggerPath = "Passages/Doors/BronzeAgeSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.BronzeAgeSecretBuildingExit:
                        biggerPath = "Passages/Doors/BronzeAgeSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.MedievalSwampSecretPassageEntrance:
                        biggerPath = "Passages/Doors/MedievalSwampSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.MedievalSwampSecretPassageExit:
                        biggerPath = "Passages/Doors/MedievalSwampSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.MedievalSwampSecretBuildingExit:
                        biggerPath = "Passages/Doors/MedievalSwampSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.MedievalTheDeepSecretPassageEntrance:
                        biggerPath = "Passages/Doors/MedievalTheDeepSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.MedievalTheDeepSecretPassageExit:
                        biggerPath = "Passages/Doors/MedievalTheDeepSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.MedievalTheDeepSecretBuildingExit:
                        biggerPath = "Passages/Doors/MedievalTheDeepSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.PreIndustrialSecretPassageEntrance:
                        biggerPath = "Passages/Doors/PreIndustrialSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.PreIndustrialSecretPassageExit:
                        biggerPath = "Passages/Doors/PreIndustrialSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.PreIndustrialSecretBuildingExit:
                        biggerPath = "Passages/Doors/PreIndustrialSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.IndustrialRevolutionSecretPassageEntrance:
                        biggerPath = "Passages/Doors/IndustrialRevolutionSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.IndustrialRevolutionSecretPassageExit:
                        biggerPath = "Passages/Doors/IndustrialRevolutionSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.IndustrialRevolutionSecretBuildingExit:
                        biggerPath = "Passages/Doors/IndustrialRevolutionSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.AncientMysteriousSecretPassageEntrance:
                        biggerPath = "Passages/Doors/AncientMysteriousSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.AncientMysteriousSecretPassageExit:
                        biggerPath = "Passages/Doors/AncientMysteriousSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.AncientMysteriousSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/AncientMysteriousSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.ContemporarySecretPassageEntrance:
                        biggerPath = "Passages/Doors/ContemporarySecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.ContemporarySecretPassageExit:
                        biggerPath = "Passages/Doors/ContemporarySecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.ContemporarySecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/ContemporarySecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.IceAgeSecretPassageEntrance:
                        biggerPath = "Passages/Doors/IceAgeSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.IceAgeSecretPassageExit:
                        biggerPath = "Passages/Doors/IceAgeSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.IceAgeSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/IceAgeSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.OverlordSecretPassageEntrance:
                        biggerPath = "Passages/Doors/OverlordSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.OverlordSecretPassageExit:
                        biggerPath = "Passages/Doors/OverlordSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    // The only secret passage that leads to the world map; it uses WorldMapExit
                    // and ExitToWorldMapChunk.
                    case GameEntityType.OverlordSecretPassageExitToWorldMap:
                        biggerPath = "Passages/Doors/OverlordSecretPassage";
                        this.DoorType = DoorType.WorldMapExit;
                        EntranceAbilityType = AbilityType.ExitToWorldMapChunk;
                        break;
                    case GameEntityType.OverlordSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/OverlordSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.ThawingSecretPassageEntrance:
                        biggerPath = "Passages/Doors/ThawingSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.ThawingSecretPassageExit:
                        biggerPath = "Passages/Doors/ThawingSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.ThawingSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/ThawingSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.TimeAfterPeopleSecretPassageEntrance:
                        biggerPath = "Passages/Doors/TimeAfterPeopleSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.TimeAfterPeopleSecretPassageExit:
                        biggerPath = "Passages/Doors/TimeAfterPeopleSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.TimeAfterPeopleSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/TimeAfterPeopleSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.TimeOfMagicSecretPassageEntrance:
                        biggerPath = "Passages/Doors/TimeOfMagicSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.TimeOfMagicSecretPassageExit:
                        biggerPath = "Passages/Doors/TimeOfMagicSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.TimeOfMagicSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/TimeOfMagicSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                    case GameEntityType.WildGardenSecretPassageEntrance:
                        biggerPath = "Passages/Doors/WildGardenSecretPassage";
                        DoorType = DoorType.InteriorSecretEntrance;
                        break;
                    case GameEntityType.WildGardenSecretPassageExit:
                        biggerPath = "Passages/Doors/WildGardenSecretPassage";
                        DoorType = DoorType.InteriorSecretExit;
                        break;
                    case GameEntityType.WildGardenSecretPassageBuildingExit:
                        biggerPath = "Passages/Doors/WildGardenSecretPassage";
                        DoorType = DoorType.ExteriorSecretBuildingExit;
                        break;
                }
                break;
            // A destructible object on the monster team with monster-scaled health, treated as
            // absent once its region is purified. It seeds anywhere without floor or ground
            // collision.
            case GameEntityType.WindstormGenerator:
                TypeData.BaseCollisionWithActorHeight = 200;
                TypeData.BaseCollisionWithActorHalfWidth = 100;
                TypeData.CanBeDestroyed = true;
                // Both stances come from the monster-team attack stance.
                TypeData.CollisionProfile.SetBothStancesFromAttackStance( AttackStance.IAmOnTheMonsterTeam);
                // 500 stamina, the highest value in this method apart from the regenerative
                // poplar.
                TypeData.InherentMaxStamina = 500f;
                // Stored on this sub-data object, as for the totem below.
                HealthShouldScaleLikeMonsterHealth = true;
                TypeData.DoesHealthPopupsLikeMonster = true;
                TypeData.CountsAsLightShadingOnMinimap = true;
                // Adds effects from the WindstormGenerator particle pattern.
                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.WindstormGenerator );
                compressionLevel = CompressionType.UsuallyCompressed;
                biggerPath="Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d256;
                TypeData.EntityCollisionDepth = GameEntityDepth.Central;
                TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
                // Stored on this object; only this type sets it in this method.
                IsConsideredAbsentIfRegionIsPurified = true;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                TypeData.CollisionProfile.CollidesWithFloor = false;
                TypeData.CollisionProfile.CollidesWithGround = false;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
                break;
            // Configured like the windstorm generator, but with 300 stamina, a green light of
            // intensity 2 and its own particle pattern.
            case GameEntityType.LevelUpTotem:
                TypeData.BaseCollisionWithActorHeight = 200;
                TypeData.BaseCollisionWithActorHalfWidth = 100;
                TypeData.CanBeDestroyed = true;
                TypeData.CollisionProfile.SetBothStancesFromAttackStance( AttackStance.IAmOnTheMonsterTeam);
                TypeData.InherentMaxStamina = 300f;
                HealthShouldScaleLikeMonsterHealth = true;
                TypeData.DoesHealthPopupsLikeMonster = true;
                TypeData.CountsAsLightShadingOnMinimap = true;
                // Replaced by AbsolutelyAnywhere further down in the same case.
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot;
                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.LevelUpTotem );
                compressionLevel = CompressionType.UsuallyCompressed;
                biggerPath="Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d256;
                TypeData.EntityCollisionDepth = GameEntityDepth.Central;
                TypeData.EntityDrawDepth = GameEntityDepth.NearCentral;
                TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                // Brightest light in this method, shared with the mage caches.
                TypeData.LightIntensityMax = 2f;
                // Only type here that sets a light colour.
                TypeData.LightColor = ColorMath.LightGreen;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                TypeData.CollisionProfile.CollidesWithFloor = false;
                TypeData.CollisionProfile.CollidesWithGround = false;
                TypeData.SkipsAllCollisionsFromSelf = true;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
                break;
            // Invisible blocker with no asset path, so no art is loaded. It is immune to
            // characters, spells, static objects and non-boss monsters, but is not flagged immune
            // to boss monsters.
            case GameEntityType.InvisibleSingleTileBossBlocker:
                TypeData.EntityCollisionDepth = GameEntityDepth.Central;
                this.AnimatorDict = AnimatorDict.d128;
                // Hidden from pause-menu hover, as is the seed spot below.
                TypeData.IsVisibleToPauseMenuHover = false;
                TypeData.CollisionProfile.IsImmuneToCharactersForCollisions = true;
                TypeData.CollisionProfile.IsImmuneToSpellActorsForCollisions = true;
                TypeData.CollisionProfile.IsImmuneToStaticObjectsForCollisions = true;
                TypeData.CollisionProfile.IsImmuneToNonBossMonstersForCollisions = true;
                // Cannot be destroyed. With no path, splitAmount stays 0, so a zero height would
                // leave both collision sizes at 0.
                TypeData.CanBeDestroyed = false;
                break;
            // Invisible seed spot with no asset path; it is hidden from pause-menu hover and can
            // be seeded anywhere.
            case GameEntityType.InvisibleNPCSeedSpot:
                this.AnimatorDict = AnimatorDict.d32;
                TypeData.IsVisibleToPauseMenuHover = false;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                break;
            // Lever: Switch turns into SwitchActivated on player interaction. SwitchActivated has
            // no inner case, so it gets no transformation settings.
            case GameEntityType.Switch:
            case GameEntityType.SwitchActivated:
                biggerPath="Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d32;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.Switch:
                        // Marks this type as a switch for switch rooms.
                        TypeData.CountsAsSwitchForSwitchRoom = true;
                        // Target type, message key and ability are set together for the
                        // transformation.
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.SwitchActivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToPullTheLever";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                }
                break;
            // Hotline with the same pattern: the active type turns into the deactivated one, which
            // has no inner case.
            case GameEntityType.MercenaryHotline:
            case GameEntityType.MercenaryHotlineDeactivated:
                biggerPath="Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d64;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.MercenaryHotline:
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MercenaryHotlineDeactivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToCallInAMercenary";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                }
                break;
            // Mainframe that transforms into itself, except while the region special status is
            // RobotHackingEscape.
            case GameEntityType.SkelebotMainframe:
                biggerPath = "Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d128;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.SkelebotMainframe:
                        // Only secondary path in this method:
                        // "Items/SkelebotMainframeDeactivated", loaded into
                        // AnimatorsByRegionStatus[1].
                        secondaryPath = biggerPath + "Deactivated";
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.SkelebotMainframe;
                        // Blocks the transformation while the region's special status is
                        // RobotHackingEscape.
                        TypeData.CannotTransformUponPlayerInteractionIfRegionSpecialStatusIs = RegionSpecialStatus.RobotHackingEscape;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToHackTheSkelebotMainframe";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                }
                break;
            // Mage-class caches in four tiers, each with an activated and an unactivated form.
            // Shared lines set d128, no compression and light 2. The first inner switch picks art
            // and particles, the second sets the transformation, and the acid and lava flags come
            // last.
            case GameEntityType.MageClassTier2CacheActivated:
            case GameEntityType.MageClassTier2CacheUnactivated:
            case GameEntityType.MageClassTier3CacheActivated:
            case GameEntityType.MageClassTier3CacheUnactivated:
            case GameEntityType.MageClassTier4CacheActivated:
            case GameEntityType.MageClassTier4CacheUnactivated:
            case GameEntityType.MageClassTier5CacheActivated:
            case GameEntityType.MageClassTier5CacheUnactivated:
                this.AnimatorDict = AnimatorDict.d128;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                // Explicitly blocked by blocked-to-bosses tiles, but only when seeding; the warp
                // gates set the same flag.
                TypeData.CollisionProfile.IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly = true;
                TypeData.LightIntensityMax = 2f;
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.MageClassTier2CacheActivated:
                    case GameEntityType.MageClassTier3CacheActivated:
                    case GameEntityType.MageClassTier4CacheActivated:
                    case GameEntityType.MageClassTier5CacheActivated:
                        // All activated tiers share the empty-cache art and open the
                        // MageClassSelection interface.
                        biggerPath = "Items/MageClassCacheEmpty";
                        TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.MageClassSelection;
                        break;
                    case GameEntityType.MageClassTier2CacheUnactivated:
                    case GameEntityType.MageClassTier3CacheUnactivated:
                    case GameEntityType.MageClassTier4CacheUnactivated:
                    case GameEntityType.MageClassTier5CacheUnactivated:
                        // All unactivated tiers share the full-cache art; the nested switch adds a
                        // tier-specific particle pattern.
                        biggerPath = "Items/MageClassCacheFull";
                        switch ( TypeData.BaseTypeIgnoringElite ) {
                            case GameEntityType.MageClassTier2CacheUnactivated:
                                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.MageClassTier2CacheUnactivated );
                                break;
                            case GameEntityType.MageClassTier3CacheUnactivated:
                                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.MageClassTier3CacheUnactivated );
                                break;
                            case GameEntityType.MageClassTier4CacheUnactivated:
                                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.MageClassTier4CacheUnactivated );
                                break;
                            case GameEntityType.MageClassTier5CacheUnactivated:
                                TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.MageClassTier5CacheUnactivated );
                                break;
                        }
                        break;
                }
                // Each unactivated tier turns into the activated form of the same tier. For
                // example, Tier3 unactivated becomes Tier3 activated with the message key
                // "PressConfirmToUnlockTier3MageClasses".
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.MageClassTier2CacheUnactivated:
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MageClassTier2CacheActivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToUnlockTier2MageClasses";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                    case GameEntityType.MageClassTier3CacheUnactivated:
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MageClassTier3CacheActivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToUnlockTier3MageClasses";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                    case GameEntityType.MageClassTier4CacheUnactivated:
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MageClassTier4CacheActivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToUnlockTier4MageClasses";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                    case GameEntityType.MageClassTier5CacheUnactivated:
                        TypeData.TransformsIntoUponPlayerInteraction = GameEntityType.MageClassTier5CacheActivated;
                        TypeData.MessageToShowAboutTransformationUponPlayerInteraction = "PressConfirmToUnlockTier5MageClasses";
                        TypeData.AbilityTypeToUseWhenTransforming = AbilityType.UnlockEntityFromPlayerInteraction;
                        break;
                    // Activated tiers take no transformation; Tier5 has an explicit empty case and
                    // the others match no case.
                    case GameEntityType.MageClassTier5CacheActivated:
                        break;
                }
                // Runs after both inner switches, so every cache collides with acid pools and
                // lava.
                TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                TypeData.CollisionProfile.CollidesWithLava = true;
                break;
            // Treasure chests use per-type art, except EvilAmmo, which reuses TreasureChestEvil.
            // They skip collisions from themselves and on creation.
            case GameEntityType.TreasureChestSteampunk:
            case GameEntityType.TreasureChestFuturistic:
            case GameEntityType.TreasureChestOld:
            case GameEntityType.TreasureChestOrnamental:
            case GameEntityType.TreasureChestEvil:
            case GameEntityType.TreasureChestEvilAmmo:
            case GameEntityType.TreasureChestRobotic:
            case GameEntityType.TreasureChestDystopian:
                biggerPath="Items/" + TypeData.BaseTypeIgnoringElite;
                this.AnimatorDict = AnimatorDict.d128;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                TypeData.SkipsAllCollisionsFromSelf = true;
                // Keyed on FinalType. The ammo chest gets its own interface; every other FinalType
                // falls to the default TreasureChest interface.
                switch ( TypeData.FinalType ) {
                    case GameEntityType.TreasureChestEvilAmmo:
                        // Replaces the path built above so the ammo chest loads the
                        // TreasureChestEvil art.
                        biggerPath="Items/TreasureChestEvil";
                        TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.TreasureChestAmmo;
                        break;
                    default:
                        TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.TreasureChest;
                        break;
                }
                break;
            // Warp gates and the interior fast-travel exit set an empty path, so this method loads
            // no art for them. With splitAmount left at 0, a zero height would give collision
            // sizes of 0.
            case GameEntityType.WarpGateNoWater:
            case GameEntityType.InteriorFastTravelExit:
            case GameEntityType.WarpGateWaterOrNon:
            case GameEntityType.WarpGateWaterOnly:
                biggerPath = "";
                this.AnimatorDict = AnimatorDict.d512;
                compressionLevel = CompressionType.None;
                TypeData.EntityCollisionDepth = GameEntityDepth.SpecialObjects;
                TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
                // Starts with no acid collision and with lava collision; the switches below add
                // flags per type. Net result: NoWater collides with acid pools and lava, WaterOnly
                // adds CollidesWithNonWaterOrLava, WaterOrNon only collides with lava, and
                // FastTravelExit collides with acid pools and lava.
                TypeData.CollisionProfile.CollidesWithAcidWaterPools = false;
                TypeData.CollisionProfile.CollidesWithAcidWaterOceans = false;
                TypeData.CollisionProfile.CollidesWithLava = true;
                // Gates must be visible to the player.
                TypeData.MustBeVisibleToPlayer = true;
                TypeData.CollisionProfile.IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly = true;
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.InteriorFastTravelExit:
                        TypeData.PlayerInteractionInterfaceType = PlayerInteractionInterfaceType.InteriorFastTravelExit;
                        TypeData.AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.FastTravelExitGate );
                        TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                        TypeData.CollisionProfile.CollidesWithLava = true;
                        // Stored on this object; the fast-travel exit does not render at all while
                        // inside a living boss node.
                        DoesNotRenderAtAllIfInLivingBossNode = true;
                        break;
                }
                switch ( TypeData.BaseTypeIgnoringElite ) {
                    case GameEntityType.WarpGateNoWater:
                        TypeData.CollisionProfile.CollidesWithAcidWaterPools = true;
                        break;
                    case GameEntityType.WarpGateWaterOnly:
                        // The water-only gate collides with non-water, non-lava tiles and may seed
                        // anywhere.
                        TypeData.CollisionProfile.CollidesWithNonWaterOrLava = true;
                        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                        break;
                    case GameEntityType.WarpGateWaterOrNon:
                        // Either-terrain gates only change seeding to anywhere.
                        TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
                        break;
                    case GameEntityType.InteriorFastTravelExit:
                        break;
                }
                break;
            #endregion
            // Reached by any type without a case above.
            default:
                // Enum names beginning with "Unused" return silently. Like every return here, this
                // skips image loading and the collision fallback.
                if ( TypeData.BaseTypeIgnoringElite.ToString().StartsWith( "Unused" ) ) return;
                // Any other unhandled type passes a message naming it to the assertion-failure
                // handler before returning.
                ZenmevelDebugging.ProcessAssertionFailure( "GameEntityTypeStaticObjectSubData.ctor: no switch case defined for GameEntityType '" + TypeData.BaseTypeIgnoringElite.ToString() + "'!" );
                return;//from the whole method
        }

        // Declared outside the loading block so the collision fallback at the end can read it. It
        // stays 0 when the path is empty or AnimatorDict is None.
        int splitAmount = 0;
        // Art loads only when a path was set and AnimatorDict is not None. The gates, the
        // invisible blocker and the seed spot skip this whole block.
        if ( biggerPath != "" && this.AnimatorDict != AnimatorDict.None ) {
            bool determinedBySquareSizing = false;
            int splitterCountForSquareTypes = 0;
            // The square sizes d32 to d1024 use the same value for splitAmount and set
            // determinedBySquareSizing. The 1PerRow and 2PerRow layouts set
            // splitterCountForSquareTypes instead and take the multi-image branch.
            switch ( AnimatorDict ) {
                case AnimatorDict.d32:
                    determinedBySquareSizing = true;
                    splitAmount = 32;
                    break;
                case AnimatorDict.d64:
                    determinedBySquareSizing = true;
                    splitAmount = 64;
                    break;
                case AnimatorDict.d128:
                    determinedBySquareSizing = true;
                    splitAmount = 128;
                    break;
                case AnimatorDict.d256:
                    determinedBySquareSizing = true;
                    splitAmount = 256;
                    break;
                case AnimatorDict.d512:
                    determinedBySquareSizing = true;
                    splitAmount = 512;
                    break;
                case AnimatorDict.d1024:
                    determinedBySquareSizing = true;
                    splitAmount = 1024;
                    break;
                // Two images per row gives splitAmount 2048 (twice 1024) with a splitter count of
                // 2.
                case AnimatorDict.d1024_2PerRow:
                    splitAmount = 2048;
                    splitterCountForSquareTypes = 2;
                    break;
                // One 512 image per row gives splitAmount 512 with a splitter count of 1.
                case AnimatorDict.d512_1PerRow:
                    splitAmount = 512;
                    splitterCountForSquareTypes = 1;
                    break;
                case AnimatorDict.d1024_1PerRow:
                    splitAmount = 1024;
                    splitterCountForSquareTypes = 1;
                    break;
                // Any other AnimatorDict value reports an assertion failure and returns before
                // loading and before the collision fallback.
                default:
                    ZenmevelDebugging.ProcessAssertionFailure( "Invalid AnimatorDict specified for " + TypeData.BaseTypeIgnoringElite + " (" + AnimatorDict + ")!" );
                    return;//from the whole method
            }
            // Cleared for types seeded AbsolutelyAnywhere, such as crates and hanging lights, so
            // they are not removed for lacking solid ground. This check runs only inside this
            // block, so types without art keep the flag as set.
            if ( TypeData.SelfDestructsIfNotStandingOnSolidGround && TypeData.CollisionProfile.SeedingType == EntitySeedingType.AbsolutelyAnywhere ) TypeData.SelfDestructsIfNotStandingOnSolidGround = false;//don't allow this in open tiles!
            // Square layouts load one image from biggerPath and, when present, a second image from
            // secondaryPath.
            if ( determinedBySquareSizing ) {
                // Two slots: [0] holds the main animator and [1] the secondary one. Slot [1] stays
                // null unless secondaryPath is set.
                AnimatorsByRegionStatus = new OtherAnimator[2][];
                // Passes the path, 1, animTime, the split size, false, the chosen compression and
                // Clamp wrap mode.
                Game.Instance.LoadImageListUsingNewNamingConvention( biggerPath, 1, animTime, splitAmount, false, compressionLevel, TextureWrapMode.Clamp );
                // Creates a one-element animator array for the main path, using the same
                // compression and wrap mode as the load.
                AnimatorsByRegionStatus[ 0 ] = new OtherAnimator[] { OtherAnimator.Create( biggerPath, animTime, compressionLevel, TextureWrapMode.Clamp, 0, SpriteDict.None, false ) };
                // Only SkelebotMainframe reaches this, loading
                // "Items/SkelebotMainframeDeactivated" with the same split size.
                if ( secondaryPath != "" ) {
                    Game.Instance.LoadImageListUsingNewNamingConvention( secondaryPath, 1, animTime, splitAmount, false, compressionLevel, TextureWrapMode.Clamp );
                    AnimatorsByRegionStatus[ 1 ] = new OtherAnimator[] { OtherAnimator.Create( secondaryPath, animTime, compressionLevel, TextureWrapMode.Clamp, 0, SpriteDict.None, false ) };
                }
            } else {
                // Non-square layouts need at least two numbered images; animatorRow of 1 or less
                // reports an assertion failure and returns.
                if ( animatorRow <= 1 ) {
                    ZenmevelDebugging.ProcessAssertionFailure( "Only one animator specified for " + TypeData.BaseTypeIgnoringElite + " with " + AnimatorDict + "!" );
                    return;//from the whole method
                }
                int splitRow = 0;
                int splitColumn = 0;
                // Only slot [0] is filled here, with one animator per numbered image; slot [1]
                // stays null.
                AnimatorsByRegionStatus = new OtherAnimator[2][];
                AnimatorsByRegionStatus[0] = new OtherAnimator[animatorRow];
                // Indices run from 1 to animatorRow inclusive, so animatorRow 2 produces the
                // suffixes "_1" and "_2", stored at positions 0 and 1.
                for ( int WoS = 1; WoS <= animatorRow; WoS++ ) {
                    // Always loads with CompressionType.None, whatever compressionLevel holds.
                    Game.Instance.LoadImageListUsingNewNamingConvention( biggerPath+ "_" + WoS,  1, animTime, splitAmount, false, CompressionType.None, TextureWrapMode.Clamp );
                    AnimatorsByRegionStatus[0][WoS - 1] = OtherAnimator.Create(biggerPath + "_" + WoS, animTime, CompressionType.None, TextureWrapMode.Clamp, 0, SpriteDict.None, false);
                    if ( splitColumn == 0 ) splitRow += splitAmount;
                    splitColumn++;
                    if ( splitColumn >= splitterCountForSquareTypes ) splitColumn = 0;
                }
            }
        }
        // When the actor-collision height is still zero, the half width becomes half of
        // splitAmount and the height copies it. Trees, bushes, the windstorm generator and the
        // totem set a height above, so they are unaffected. For example, d256 gives 128 and 128,
        // d1024_2PerRow gives 1024 and 1024, and a type that loaded no art gets 0 and 0.
        if ( TypeData.BaseCollisionWithActorHeight == 0 && TypeData.BaseCollisionWithActorHeight == 0 ) {
            TypeData.BaseCollisionWithActorHalfWidth = splitAmount / 2;
            TypeData.BaseCollisionWithActorHeight=TypeData.BaseCollisionWithActorHalfWidth;
        }
    }
}
