
public partial class GameEntityTypeStaticObjectSubData {

        public AnimatorDict AnimatorDict = AnimatorDict.None;

        /// <summary>
        /// This defines how many additional rotation degrees this will have during a storm.  For example, it starts out pointing North,
        /// but when the Windstorm starts, you'd want it to mimic wind spinning it 15 degrees around to point NW.
        /// That's what AddedRotationDegreesDuringWindstorm is for.
        /// </summary>
        public int AddedRotationDegreesDuringWindstorm = 0;
        public bool AllowedToRandomlyFlipHorizontally = false;
        public bool AllowedToRandomlyFlipVertically = false;
        
        public bool AlwaysFlipHorizontally = false;

        public bool AlwaysFlipVertically = false;

        /// <summary>
        /// The default is normal
        /// </summary>
        public ShaderType Shader = ShaderType.Normal;

        /// <summary>
        /// Does this use an icy hue shift when you're in the Ice Age
        /// </summary>
        public bool UseIceAgeHue = false;

        /// <summary>
        /// When you take this ability, nothing happens.  However, this allows the player to immediately jump to a linked chunk on the other side of a door possibly.
        /// That's the most common use.  If you want something to happen to the player immediately, use TouchingPlayersUseThisOnThemselves with ProcessLockedChestContents.
        /// </summary>
        public AbilityType EntranceAbilityType = AbilityType.EnterLinkedChunkThroughDoor;

        /// <summary>
        /// If true, this will not render at all while you're inside of a living boss node.
        /// </summary>
        public bool DoesNotRenderAtAllIfInLivingBossNode = false;

        /// <summary>
        /// If true, this will disappear when the region you're in becomes purified.  False by default.
        /// </summary>
        public bool IsConsideredAbsentIfRegionIsPurified = false;

        /// <summary>
        /// When a player touches something, this ability will be immediately used on them by the player. Occasionally useful when combined with ProcessLockedChestContents.
        /// </summary>
        public AbilityType TouchingPlayersUseThisOnThemselves = AbilityType.None;

        /// <summary>
        /// If true, this can be randomly seeded into small chunks with at least 100 population. If false, both the settlements and the backtrack process will exclude it.
        /// </summary>
        public bool MayBeSeededInSmallishChunks = true;

        /// <summary>
        /// Optional.  This defines which way the door goes if this entity is a door.
        /// </summary>
        public FourDirection DirectionOfDoor = FourDirection.Length;

        /// <summary>
        /// Typically this is false, but some entities (ie: Crystals, Switches) are best-served by using the underground
        /// biome populate scripts that are applied to regions when you've dug down into the ground.
        /// </summary>
        public bool UsesRegionUndergroundPopulationScripts = false;

        /// <summary>
        /// Optional.  This defines whether this is a door or not.
        /// </summary>
        public DoorType DoorType = DoorType.None;

        /// <summary>
        /// If true, the health of the entity will be increased according to monster scaling formulas in
        /// relation to the current player progress.  (See the MinimapIconType class for MonstersScaleXXX functions).  False is more normal.
        /// </summary>
        public bool HealthShouldScaleLikeMonsterHealth = false;

        /// <summary>
        /// This is optional (like Mechanical Crates) and allows you to add entrances so that monsters / players will go in
        /// through these rather than trying to go through the walls.  By default, all walls will have a gray spot on them of
        /// a size suggesting that you'll be able to get in.  But this allows you to change that if you want.  The reasons to do
        /// so would include having a very long, narrow wall that will look awkward to be able to enter around the middle; you'll
        /// be able to specify an entrance in one direction, and thus your entity will have an entrance in two directions.
        /// </summary>
        public EntranceDefinition[] EntranceDefinitions = null;

        /// <summary>
        /// If this is non-null, then this entity has entrances.  No other conditions are required.  ALso see Region.HasInterior.
        /// </summary>
        public InteriorGenerationData InteriorGen = null;

        /// <summary>
        /// Turns this type into an enterable building: picks a dungeon style from the base type,
        /// stores it in InteriorGen, and loosens collision so the building never blocks seeding or
        /// movement. SetSeedingType forces seeding to AbsolutelyAnywhere; SetCollidesWithWater is
        /// not read here.
        /// </summary>
        private void SetInteriorFloorplanScript( GameEntityTypeData TypeData, TileLayerType InteriorBackgroundType,
                                                   bool SetSeedingType, bool SetCollidesWithWater )
        {
            DungeonGenerationData DunGen = new DungeonGenerationData();
            // Elite variants share their base type's style because the switch is on
            // BaseTypeIgnoringElite, while InteriorGen below records FinalType.
            switch ( TypeData.BaseTypeIgnoringElite )
            {
                case GameEntityType.CollapsedSkyscraper:
                case GameEntityType.LavaTower:
                case GameEntityType.LavaTower2:
                case GameEntityType.LavaTower3:
                case GameEntityType.ThawingTower:
                case GameEntityType.ThawingTower2:
                case GameEntityType.ThawingTower3:
                case GameEntityType.CollapsedSkyscraperGroup:
                    DunGen.GenerationStyle = DungeonGenerationStyle.InteriorVerticalWithExtraTreasure;
                    break;
                case GameEntityType.DeepMausoleum:
                    DunGen.GenerationStyle = DungeonGenerationStyle.DeepMausoleum;
                    break;
                case GameEntityType.DeepShack:
                case GameEntityType.HighlandsShack:
                case GameEntityType.HighlandsShack2:
                case GameEntityType.HighlandsShack3:
                case GameEntityType.HighlandsShack4:
                    DunGen.GenerationStyle = DungeonGenerationStyle.InteriorTinySouthWithBuildingExit;
                    break;
                case GameEntityType.Clinic:
                    DunGen.GenerationStyle = DungeonGenerationStyle.InteriorVerticalWithExtraTreasure;
                    break;
                case GameEntityType.HouseAndWatchTower:
                    DunGen.GenerationStyle = DungeonGenerationStyle.HouseAndWatchTower;
                    break;
                case GameEntityType.ResistanceHide:
                    DunGen.GenerationStyle = DungeonGenerationStyle.NomadHide;
                    break;
                case GameEntityType.DesertSalvageYardWindmillBase:
                    DunGen.GenerationStyle = DungeonGenerationStyle.DesertSalvageYardWindmill;
                    break;
                case GameEntityType.IndustrialTower:
                case GameEntityType.IndustrialTower2:
                case GameEntityType.DesertSalvageYardWindmillTurbine: DunGen.GenerationStyle = DungeonGenerationStyle.InteriorTinySouthWithBuildingExitAndExtraTreasure;
                    break;
                case GameEntityType.LevelUpWindmillBase:
                    DunGen.GenerationStyle = DungeonGenerationStyle.LevelUpTower;
                    break;
                case GameEntityType.EvilOverlordKeep:
                    DunGen.GenerationStyle = DungeonGenerationStyle.OverlordKeep;
                    break;
                case GameEntityType.EvilOutpost:
                    DunGen.GenerationStyle = DungeonGenerationStyle.EvilOutpost;
                    break;
                case GameEntityType.TimeOfMagicLodgings:
                case GameEntityType.TimeOfMagicLodgings2:
                    DunGen.GenerationStyle =
                        DungeonGenerationStyle.InteriorTinySouthWithBuildingExitAndExtraTreasure;
                    break;
                case GameEntityType.Chateau:
                case GameEntityType.CityHall:
                    DunGen.GenerationStyle = DungeonGenerationStyle.ChateauOrCityHall;
                    break;
                case GameEntityType.Pyramid:
                    DunGen.GenerationStyle = DungeonGenerationStyle.Pyramid;
                    break;
                case GameEntityType.GroundedShip:
                case GameEntityType.GroundedShip2:
                    DunGen.GenerationStyle = DungeonGenerationStyle.GroundedShip;
                    break;
                case GameEntityType.SkelebotResearchFacility:
                    DunGen.GenerationStyle = DungeonGenerationStyle.SkelebotResearchFacility;
                    break;
                case GameEntityType.SkelebotWatchtower:
                    DunGen.GenerationStyle = DungeonGenerationStyle.SkelebotWatchtower;
                    break;
                // Any building kind not listed here gets the tiny south-exit interior with extra
                // treasure.
                default:
                    DunGen.GenerationStyle = DungeonGenerationStyle.InteriorTinySouthWithBuildingExitAndExtraTreasure;
                    break;
            }
            // A new DungeonGenerationData is built on every call, so calling this twice replaces
            // the previous interior settings.
            InteriorGen = new InteriorGenerationData(TypeData.FinalType, DunGen, InteriorBackgroundType);
            // From here on, the building ignores floor and ground, skips its own collisions and is
            // left alone by monsters, so placing it never fails on terrain.
            if ( SetSeedingType )
                TypeData.CollisionProfile.SeedingType = EntitySeedingType.AbsolutelyAnywhere;
            TypeData.CollisionProfile.CollidesWithFloor = false;
            TypeData.CollisionProfile.CollidesWithGround = false;
            TypeData.SkipsAllCollisionsFromSelf = true;
            TypeData.SkipsAllCollisionsWhenCreatedOnly = true;
            TypeData.CollisionProfile.IsImmuneToMonstersForCollisions = true;
            TypeData.EntityCollisionDepth = GameEntityDepth.Buildings;
        }


        /// <summary>
        /// One static generator shared by every instance; CreateInteriorDungeon reseeds it per
        /// building, so calls are not safe to run in parallel.
        /// </summary>
        private static MersenneTwister workingRandom = new MersenneTwister(0);
        /// <summary>
        /// Builds the interior dungeon for one building, registers it on the region and flags the
        /// region for saving. Returns null when this type has no interior or generation produced
        /// nothing; in that case the region is left unchanged.
        /// </summary>
        public DungeonMetadata CreateInteriorDungeon( long ContainingGameEntityID, GameEntityType ContainingEntityType, Region ParentRegion, DungeonNode ParentDungeonNode )
        {
            if ( this.InteriorGen == null || this.InteriorGen.DungeonGeneration == null )
                return null;

            //set the seed
            workingRandom.ReinitializeWithSeed( (int)ContainingGameEntityID );

            ChunkScriptStep_DungeonGeneration DungeonGen = new ChunkScriptStep_DungeonGeneration();
            DungeonGen.GenData = this.InteriorGen.DungeonGeneration;
            // FillDungeon, seeded from the building's ID, is expected to fill CurrentDungeon; a null
            // result means no usable layout, checked next.
            DungeonGen.FillDungeon( World.Instance.GetNextDungeonPrimaryKeyID(), InteriorGen.DungeonGeneration.GenerationStyle, workingRandom.Next() );
            if ( DungeonGen.CurrentDungeon == null )
                return null;

            DungeonGen.CurrentDungeon.ContainingGameEntityID = ContainingGameEntityID;
            DungeonGen.CurrentDungeon.BaseContainingEntityType = ContainingEntityType;

            // Added to the region before the parent link and depth are set, so the stored dungeon
            // is the same object that gets those values.
            ParentRegion.GetInteriorData().DungeonMetadatas.Add( DungeonGen.CurrentDungeon );
            DungeonGen.CurrentDungeon.ParentDungeonID = ParentDungeonNode.Dungeon.DungeonID;
            // The interior takes the same depth as its parent dungeon rather than one level
            // deeper.
            DungeonGen.CurrentDungeon.DungeonDepth = ParentDungeonNode.Dungeon.DungeonDepth;

            // Runs after the parent fields are set so cleanup sees the finished links; the same
            // call is used after loading from disk.
            DungeonGen.CurrentDungeon.CleanupAfterCreationOrDeserialization( ParentRegion );

            // Needed so the new dungeon is written out; otherwise it would be rebuilt from the
            // seed next time.
            ParentRegion.MarkInteriorAsNeedingToBeSavedToDisk();

            return DungeonGen.CurrentDungeon;
        }

        private void SetDefaultBehaviorDestructibleGeneralObject( GameEntityTypeData TypeData )
        {
            TypeData.CanBeDestroyed = true;
        }

}
