/*
 * Holds the single shared World object, which carries all campaign state for one world: player
 * accounts, NPC descriptors, regions and their coordinate index, chunks held in memory,
 * primary-key counters, difficulty, progress flags and statistics. DeserializeWorldMetadataFrom
 * must read fields in exactly the order SerializeWorldMetadataTo writes them, and it reads
 * later-added fields only when the loaded world version is new enough. LoadWorldFromDisk pairs
 * that read with regions.dat, then settles purification and scouting, recomputes shelter values
 * and runs UpgradeOldWorlds, in that order. Saving is split into world.dat, regions.dat, region
 * interiors and chunks, and SaveEverythingRightNow runs all of them. On a multiplayer client
 * nothing is saved, and only game-entity keys may be generated, so other IDs come from the server;
 * HandleResyncData mirrors a subset of fields through one shared read/write path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;



public partial class World
{
   #region STATIC fields
   /// <summary>
   /// The single process-wide world. Many methods reach state through Instance rather than this, so
   /// they assume they are called on Instance.
   /// </summary>
   public static readonly World Instance = new World();

   /// <summary>
   /// Value that NextAttackAtEscalation takes both at construction and after ClearAllState.
   /// </summary>
   private const int STARTING_NEXT_ATTACK_AT_ESCALATION = 2000;

   /// <summary>
   /// Written second in every world file. DeserializeWorldMetadataFrom compares the loaded value
   /// against thresholds such as 126, 138 or 145 to decide which fields are present. A new saved
   /// field needs this raised and its read gated on the new number, or older files misalign.
   /// HandleResyncData also passes this value to WorldMapMonster.DeserializeFrom.
   /// </summary>
   public const int WORLD_SERIALIZATION_VERSION = 148;

   /// <summary>
   /// Caps how many region interiors one CheckForRegionInteriorsNeedingSavedToDisk call saves.
   /// BackupWorldFromDisk compares its backup folder count against the same value.
   /// </summary>
   private const int MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK = 10;
 
   /// <summary>
   /// The masks built in the static constructor use GAME_ENTITY_ID_VALUE_BITS and bit 63 as limits,
   /// which leaves 63 - 55 = 8 stamp bits, the same width as this value.
   /// </summary>
   private const int GAME_ENTITY_ID_STAMP_BITS = 8; //2^8 = 256

   /// <summary>
   /// Length of GlobalLastGameEntityPrimaryKeyID. A client's stamp is its SlotOnServer + 1, and
   /// server and single-player IDs use stamp 0.
   /// </summary>
   public const int MAX_SLOTS_ON_SERVER = 256;

   /// <summary>
   /// The low 55 bits of a game entity ID hold the counter value for its stamp, and the stamp sits
   /// directly above them.
   /// </summary>
   private const int GAME_ENTITY_ID_VALUE_BITS = 55;

   /// <summary>
   /// Filled once by the static constructor: bits 55 to 62 form the stamp mask and bits 0 to 54
   /// form the value mask. The sign bit is in neither, so a stamped ID stays a non-negative long.
   /// </summary>
   private static readonly long ID_STAMP_MASK;
   private static readonly long ID_UNSTAMPED_VALUE_MASK;

   /// <summary>
   /// When true, each client-side ID request past GameStart reports the full stamp and mask
   /// arithmetic to the developer before the ID is issued.
   /// </summary>
   public static bool debugging_GetNextGameEntityPrimaryKeyID = false;

   /// <summary>
   /// Counts how often GetWorldTurnScalingFactorForEnemyStrength recomputes a region's outpost
   /// bonus instead of reusing the cached one.
   /// </summary>
   public static int debugNumberOfCalls_GetWorldTurnScalingFactorForEnemyStrength = 0;
   #endregion

   #region NON-STATIC fields
   /// <summary>
   /// Every account the world knows, connected or not. Lookups by key, slot, connection index and
   /// customer ID all scan this list linearly and return the first match.
   /// </summary>
   public readonly List<PlayerAccount> AllPlayerAccounts = new List<PlayerAccount>();

   /// <summary>
   /// Drawn from PermanentRandom when the landmass is generated and saved with the world. The
   /// warp-point shuffle is seeded from it.
   /// </summary>
   public int WorldRandomSeed;

   /// <summary>
   /// Escalation progress and the overlord lockdown counter. All three are saved to disk and are
   /// also mirrored by HandleResyncData.
   /// </summary>
   public int CurrentEscalation = 0;
   public int NextAttackAtEscalation = STARTING_NEXT_ATTACK_AT_ESCALATION;
   public int NumberOfTurnsOverlordIsLockedDown = 0;

   /// <summary>
   /// Combat difficulty selects InvincibilityTime and the branch of enemy strength scaling. The
   /// Lowest pair is saved from world version 138 on, and ClearAllState resets it to match the
   /// current values.
   /// </summary>
   public CombatDifficultyLevel CurrentCombatDifficulty = CombatDifficultyLevel.d3_Adept;
   /// <summary>
   /// Starts null and is set only by ClearAllState, a load or a resync. Serializing, generating a
   /// landmass or any overlord or lair turn query dereferences it, so one of those must run first.
   /// </summary>
   public StrategicDifficultyLevelData CurrentStrategicDifficulty = null;
   public CombatDifficultyLevel LowestCombatDifficulty = CombatDifficultyLevel.d3_Adept;
   public StrategicDifficultyLevel LowestStrategicDifficulty = StrategicDifficultyLevel.d3_Rook;

   /// <summary>
   /// One descriptor per NPC entity. FindDescriptorForNPC matches on Entity.PrimaryKeyID, and
   /// survivor counts, overlord lookup, loss checks and NPC placement all read this list.
   /// </summary>
   public readonly List<NPCStateDescriptor> NPCStateDescriptors = new List<NPCStateDescriptor>();

   /// <summary>
   /// IsTestWorld is forced false on load unless developer mode is on. IsQuickStartWorld makes
   /// GenerateNewWorldLandmass fast-forward the opening turns.
   /// </summary>
   public WorldSize WorldSize = WorldSize.Normal;
   public bool IsTestWorld = false; //this is not the same thing as dev mode
   public bool IsQuickStartWorld = false;

   //these are dynamic-- see ChunkID for a fuller explanation of determinism
   //one entry per server slot stamp
   public long[] GlobalLastGameEntityPrimaryKeyID = new long[MAX_SLOTS_ON_SERVER];
   /// <summary>
   /// Last key handed out for each kind. Each GetNext...PrimaryKeyID pre-increments, so after
   /// ClearAllState the first key issued is 1 and 0 never names a real object.
   /// </summary>
   public int GlobalLastChunkPrimaryKeyID = 0;
   public int GlobalLastRegionPrimaryKeyID = 0;
   public int GlobalLastDungeonPrimaryKeyID = 0;
   public int GlobalLastPlayerPrimaryKeyID = 0;
   public int GlobalLastMissionPrimaryKeyID = 0;
   public int GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = 0;

   /// <summary>
   /// GameTurn starts at 1, and its parity alone drives CurrentTimeOfDay. WorldLevel is capped at
   /// 16 when loaded from disk.
   /// </summary>
   public int GameTurn = 1;
   public int WorldLevel = 1;
   public long WorldSecondActuallyPlayed = 0;

   /// <summary>
   /// Plain ints with no clamp. Quick start subtracts the clinic conversion cost straight from
   /// scrap.
   /// </summary>
   public int StockpiledFood = 0;
   public int StockpiledScrap = 0;

   /// <summary>
   /// Maps a chunk ID to a long. ContinentSerializeTo writes it as a pair count followed by key and
   /// value for each pair.
   /// </summary>
   public readonly ZenmevelSparseLookup<int, long> WorldSecondOfLastSecretMissionConclusionByChunkID = ZenmevelSparseLookup<int, long>.Create();

   public System.DateTime StartedPlayingAt = DateTime.MinValue;

   /// <summary>
   /// World-level threat list. RemoveEnvironmentalThreat also strips entries with the same threat
   /// ID from every chunk in memory, so both views stay consistent.
   /// </summary>
   public readonly List<MacrogameEnvironmentalThreat> MacrogameEnvironmentalThreats = new List<MacrogameEnvironmentalThreat>();
   public readonly List<WorldwideOngoingConditionEntry> CurrentWorldwidePlayerConditions = new List<WorldwideOngoingConditionEntry>() ;

   /// <summary>
   /// Authoritative region list. AddRegion and RemoveRegion keep it in step with the coordinate
   /// index and the cached subsets below.
   /// </summary>
   public readonly List<Region> AllRegions = new List<Region>();
   /// <summary>
   /// Keyed by Y first, then by X, so a coordinate lookup is two sparse lookups instead of a scan
   /// of AllRegions.
   /// </summary>
   private readonly ZenmevelSparseLookup<int, ZenmevelSparseLookup<int, Region>> RegionLookupByColumnAndRow = ZenmevelSparseLookup<int, ZenmevelSparseLookup<int, Region>>.Create();

   /// <summary>
   /// Scratch list, cleared by ClearAllState.
   /// </summary>
   public List<Region> workingRegions = new List<Region>();

   public readonly List<WorldMapMonster> AllWorldMapMonsters = new List<WorldMapMonster>();
   /// <summary>
   /// -1 when no NPC move is in progress. GetErrorLocaKeyPreventingConfirmationOfNPCMoveOrder
   /// compares against it to tell the moving NPC's own start tile apart from a tile held by another
   /// NPC.
   /// </summary>
   public long MovingNPCID = -1;

   /// <summary>
   /// Indexed by enemy type number. Only the true indexes are saved, as a count followed by each
   /// index, and only in disk saves.
   /// </summary>
   public readonly bool[] EnemyTypesAddedByEscalation = new bool[ 1529 ];

   public readonly List<ZenmevelPoint> OverlordMovesDuringLastTurn = new List<ZenmevelPoint>();
   /// <summary>
   /// Saved only in disk saves, not in network copies, and mirrored by HandleResyncData.
   /// </summary>
   public int OverlordEscalationPointsRemaining = 0;

   /// <summary>
   /// Cached region subsets. AddRegion and RemoveRegion keep the settlement and overlord lists
   /// current, and GetOverlordLairRegionOrNull returns the first overlord entry.
   /// </summary>
   public readonly List<Region> RegionsWithHumanUsableSites = new List<Region>();
   public readonly List<Region> RegionsWithEvilOutposts = new List<Region>();
   public readonly List<Region> RegionsWithEvilOverlords = new List<Region>();
   public readonly List<Region> RegionsWithSettlementStructures = new List<Region>();

   public int HighestAvailableMageClassTier = 1;
   /// <summary>
   /// Indexed by level minus one. DoPrePlayerCreationInitialLogic builds 16 entries of up to two
   /// perks each, and every accessor converts a 1-based level before indexing.
   /// </summary>
   private readonly List<List<PerkType>> AvailablePerksByLevel = new List<List<PerkType>>();
   public readonly List<FeatType> AvailableFeats = new List<FeatType>();

   /// <summary>
   /// Boss and milestone flags. Disk saves and HandleResyncData write them in different orders, so
   /// each path must stay matched with its own reader.
   /// </summary>
   public bool HasFanzaraBeenKilled = false;
   public bool HasWordrakBeenKilled = false;
   public bool HasVorggaBeenKilled = false;
   public bool HasLilithBeenKilled = false;
   public bool HasDemonaicaBeenKilled = false;
   public bool HasOblivionCrystalBeenSmashed = false;
   public bool HasWorldMapEverBeenVisited = false;

   /// <summary>
   /// Set by CheckForLostGame, and after that cleared only by ClearAllState or by loading a
   /// different value.
   /// </summary>
   public bool GameHasBeenLost = false;

   public readonly List<GameEntityType> EncounteredEnemyTypes = new List<GameEntityType>();

   public readonly List<RandomWorldEventType> TriggeredRandomEventTypes = new List<RandomWorldEventType>();

   /// <summary>
   /// Pending is read back only from world version 144 on, so older saves keep the freshly created
   /// empty record.
   /// </summary>
   public TurnEventsRecord MostRecentTurnEventsRecord = TurnEventsRecord.Create();
   public TurnEventsRecord PendingTurnEventsRecord = TurnEventsRecord.Create();

   /// <summary>
   /// Saved and loaded with the world. Files older than version 126 stored a bool here, which loads
   /// as 0 when true and 1 when false.
   /// </summary>
   public int remainingDispatches = 0;

   /// <summary>
   /// CheatsHaveEverBeenEnabled is kept separately from the current cheat state. Both are loaded
   /// only from world version 130 on.
   /// </summary>
   public bool CheatsAreCurrentlyEnabled = false;
   public bool CheatsHaveEverBeenEnabled = false;

   public int TurnsSinceLastOverlordSpell = 0;

   /// <summary>
   /// Incremented only by AddMercenaryCoinToGlobalCounter and loaded from world version 143 on.
   /// </summary>
   public int MercenaryCoinGlobalCounter = 0;

   /// <summary>
   /// Written only to disk saves and never sent to clients.
   /// </summary>
   public readonly List<int> BannedCustomerIDs = new List<int>();

   /// <summary>
   /// Permission defaults. All but DefaultDeployItemInSettlementPermission are disk-only; that one
   /// is written in both disk and network modes, and the readers keep the same split.
   /// </summary>
   public bool DefaultUseGlyphTransplantPermission = true;
   public bool DefaultUseGuardianScrollPermission = true;
   public bool DefaultIncreaseCPPermission = true;   
   public bool DefaultChangeDifficultyPermission = true;
   public bool DefaultRenamePermission = true;
   public bool WorldwideEnchantProgressSharing = false;
   public bool DefaultDeployItemInSettlementPermission = true;

   /// <summary>
   /// Chunks held in memory. CheckForChunksNeedingSavedToDisk counts down each chunk's
   /// SecondsToKeepAlive, and reaching zero saves the chunk and drops it from this list.
   /// </summary>
   public readonly List<Chunk> ChunksInMemory = new List<Chunk>();
   private readonly List<NPCStateDescriptor> tempList_FindNPCs = new List<NPCStateDescriptor>();
   
   /// <summary>
   /// WorldFilename names the folder under Worlds/ that every save, load, backup and lock path
   /// uses.
   /// </summary>
   public float AccumulatedPartialElapsedSeconds = 0f;
   public string WorldFilename = "";

   /// <summary>
   /// -999 means no chunk has been dumped yet. DumpChunkFromMemory records an ID here only on a
   /// multiplayer client.
   /// </summary>
   public int IDOfLastChunkDumpedFromMemoryAsClientNonSim = -999;

   /// <summary>
   /// Static scratch list for DisplaceNPC, cleared before and after each use so no stale regions
   /// carry into the next call.
   /// </summary>
   private static readonly List<Region> tempRegionList_DisplaceNPC = new List<Region>();
   public DateTime LastWorldSaveSecond = DateTime.Now; //intentionally getting local time, to determine hung server
   /// <summary>
   /// Per-world statistics. They are saved as one text block and rebuilt line by line on load; the
   /// kill and scan queries read from them.
   /// </summary>
   public StatisticSet WorldStatistics = new StatisticSet(StatisticsSetType.PerWorld);
   #endregion

   /// <summary>
   /// The first loop sets bits 0 to 54 into the value mask. i carries over into the second loop,
   /// which sets bits 55 to 62 into the stamp mask, so the two masks never overlap. Eight stamp
   /// bits allow stamps 0 to 255.
   /// </summary>
   static World()
   {
      //the low bits hold the unstamped value, the bits above them (up to bit 62) hold the stamp
      ID_STAMP_MASK = 0;
      ID_UNSTAMPED_VALUE_MASK = 0;
      int i;
      for ( i = 0; i < GAME_ENTITY_ID_VALUE_BITS; i++ )
         ID_UNSTAMPED_VALUE_MASK += 1L << i;
      for ( ; i < 63; i++ ) //63 is the max number of bits that can be had in a positive long like this
         ID_STAMP_MASK += 1L << i;
   }

   #region Calendar and conveniences
   /// <summary>
   /// Only two values exist: an odd turn gives 11 and an even turn gives 1.5. The day and night
   /// helpers below treat anything under 6 or over 18 as night, so 11 reads as day and 1.5 as
   /// night.
   /// </summary>
   public float CurrentTimeOfDay
   {
      get
      {
         return GameTurn % 2 != 0 ? 11f : 1.5f; //odd turns are day, even turns are night
      }
   }

   /// <summary>
   /// Both calendar members read Instance.GameTurn rather than this object's field.
   /// </summary>
   public int CurrentSeason
   {
      get { return Configuration.TurnToCurrentSeason( Instance.GameTurn ); }
   }

   public NodeDate GetCurrentNodeDate()
   {
      return Configuration.TurnsToNodeDate( Instance.GameTurn );
   }
   #endregion


   #region Properties
   /// <summary>
   /// The setter clamps to 0..100, so loading 150 stores 100 and loading -5 stores 0.
   /// HandleResyncData writes currentMorale directly and does not pass through the clamp.
   /// </summary>
   private int currentMorale = 0;
   public int CurrentMorale
   {
      get { return currentMorale; }
      set { 
         currentMorale = value;
         if ( currentMorale < 0 )
            currentMorale = 0;
         if ( currentMorale > 100 )
            currentMorale = 100; }
   }
   public int RemainingDispatches
   {
      get
      {
         return 999;
      }
      set
      {
      }
   }

   /// <summary>
   /// Falls from 4 at Featherweight to 0.6 at TheChosenOne. Any level not listed gets the Adept
   /// value of 2.
   /// </summary>
   public float InvincibilityTime
   {
      get
      {
         switch ( CurrentCombatDifficulty )
         {
            case CombatDifficultyLevel.d1_Featherweight:
               return 4f;
            case CombatDifficultyLevel.d2_Apprentice:
               return 3f;
            case CombatDifficultyLevel.d3_Adept:
               return 2f;
            case CombatDifficultyLevel.d4_Skilled:
               return 1.5f;
            case CombatDifficultyLevel.d5_Hero:
               return 1f;
            case CombatDifficultyLevel.d6_MasterHero:
               return 0.8f;
            case CombatDifficultyLevel.d7_TheChosenOne:
               return 0.6f;
            default:
               return 2f;
         }
      }
   }
   #endregion



   #region Loading and Saving
   /* this is a good example of a tri-modal function.  Possible things it could be doing:
    * A) about to save to disk, save everything persistent (saving)
    * B) about to send to a client, send everything they need that might need to be updated (writing)
    * C) process has received this from a server, deserialize it (reading)
    * 
    * // always be very careful about the ordering of how you check whether IsForServer is true when serializing or deserializing server-client shared data.
    * // if it is for the server, and the client deserializes it, you are going to have a NASTY time
    * // This applies to anything new, such as perks, balance changes, etc which need to be synced up between server and client
    * 
    */
   public void SerializeWorldMetadataTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
   {
      // The first value is the game version the reader checks. DeserializeWorldMetadataFrom
      // refuses files whose value is above Game.GameVersion.
      OutputBuffer.Add( Game.GameVersion ); //<-- smallid
      // The world serialization version goes second. The reader uses it to skip fields that older
      // files do not contain.
      OutputBuffer.AddDelimiterAnd( WORLD_SERIALIZATION_VERSION );

      // Key counters come first, in this fixed order: four ints, then MAX_SLOTS_ON_SERVER longs
      // for the entity counters, then two more ints. The reader consumes exactly the same
      // sequence.
      OutputBuffer.AddDelimiterAnd( GlobalLastPlayerPrimaryKeyID );
      OutputBuffer.AddDelimiterAnd( GlobalLastRegionPrimaryKeyID );
      OutputBuffer.AddDelimiterAnd( GlobalLastDungeonPrimaryKeyID );
      OutputBuffer.AddDelimiterAnd( GlobalLastChunkPrimaryKeyID );
      for ( int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++ )
         OutputBuffer.AddDelimiterAnd( GlobalLastGameEntityPrimaryKeyID[i] );
      OutputBuffer.AddDelimiterAnd( GlobalLastMissionPrimaryKeyID );
      OutputBuffer.AddDelimiterAnd( GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID );
      OutputBuffer.AddDelimiterAnd( IsTestWorld );
      // WorldSize is written as its integer value, and the reader casts it straight back to the
      // enum.
      OutputBuffer.AddDelimiterAnd( (int)WorldSize );
      OutputBuffer.AddDelimiterAnd( IsQuickStartWorld );

      // The count comes first so the reader knows how many PlayerAccount.DeserializeFrom calls to
      // make. Each account starts on its own line.
      OutputBuffer.AddDelimiterAnd( AllPlayerAccounts.Count );
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         OutputBuffer.AddNewLineDelimiter();
         AllPlayerAccounts[i].SerializeTo( OutputBuffer, IsForSendingOverNetwork );
      }
      // Four difficulty values are written as enum integers. CurrentStrategicDifficulty must be
      // non-null here because its Type is read.
      OutputBuffer.AddDelimiterAnd( (int)CurrentCombatDifficulty );
      OutputBuffer.AddDelimiterAnd( (int)CurrentStrategicDifficulty.Type );
      OutputBuffer.AddDelimiterAnd( (int)LowestCombatDifficulty );
      OutputBuffer.AddDelimiterAnd( (int)LowestStrategicDifficulty );
      OutputBuffer.AddDelimiterAnd( NPCStateDescriptors.Count );
      for ( int i = 0; i < NPCStateDescriptors.Count; i++ )
      {
         OutputBuffer.AddNewLineDelimiter();
         NPCStateDescriptors[i].SerializeTo( OutputBuffer, IsForSendingOverNetwork );
      }

      // Threats, worldwide conditions and the chunk timing map are written between the NPCs and
      // the world map monsters. In disk saves the escalation enemy flags and overlord points
      // follow them.
      ContinentSerializeTo( OutputBuffer, IsForSendingOverNetwork );

      // Files older than version 136 lack this block, so the reader consumes it only from that
      // version on.
      OutputBuffer.AddDelimiterAnd( AllWorldMapMonsters.Count );
      for ( int i = 0; i < AllWorldMapMonsters.Count; i++ )
      {
         OutputBuffer.AddDelimiter();
         AllWorldMapMonsters[i].SerializeTo( OutputBuffer, IsForSendingOverNetwork );
      }
      OutputBuffer.AddDelimiterAnd( WorldRandomSeed );
      OutputBuffer.AddDelimiterAnd( GameTurn );
      OutputBuffer.AddDelimiterAnd( WorldLevel );

      OutputBuffer.AddDelimiterAnd( WorldSecondActuallyPlayed );

      OutputBuffer.AddDelimiterAnd( CurrentEscalation );
      OutputBuffer.AddDelimiterAnd( NextAttackAtEscalation );
      OutputBuffer.AddDelimiterAnd( HighestAvailableMageClassTier );

      // Perks are written as a level count, then for each level a perk count and the perk
      // integers. With 16 levels of two perks that is 1 + 16 * 3 = 49 values.
      OutputBuffer.AddDelimiterAnd(AvailablePerksByLevel.Count);
      for ( int i = 0; i < AvailablePerksByLevel.Count; i++ )
      {
         List<PerkType> perks = AvailablePerksByLevel[i];
         OutputBuffer.AddDelimiterAnd( perks.Count );
         for ( int j = 0; j < perks.Count; j++ )
            OutputBuffer.AddDelimiterAnd( (int)perks[j] );
      }
      OutputBuffer.AddDelimiterAnd( AvailableFeats.Count );
      for ( int i = 0; i < AvailableFeats.Count; i++ )
         OutputBuffer.AddDelimiterAnd( (int)AvailableFeats[i] );
      //CRITICAL: do not remove any of these items entirely, ignore them, just add 0's where necessary

      OutputBuffer.AddDelimiterAnd( StockpiledFood );
      OutputBuffer.AddDelimiterAnd( StockpiledScrap );
      // The clamped property value is written, and loading clamps again through the same setter.
      OutputBuffer.AddDelimiterAnd( CurrentMorale );

      // The reader expects these seven flags in exactly this order; swapping two of them would
      // silently exchange their values in every save.
      OutputBuffer.AddDelimiterAnd( HasOblivionCrystalBeenSmashed );
      OutputBuffer.AddDelimiterAnd( HasWorldMapEverBeenVisited );

      OutputBuffer.AddDelimiterAnd( HasFanzaraBeenKilled );
      OutputBuffer.AddDelimiterAnd( HasWordrakBeenKilled );
      OutputBuffer.AddDelimiterAnd( HasVorggaBeenKilled );
      OutputBuffer.AddDelimiterAnd( HasDemonaicaBeenKilled );
      OutputBuffer.AddDelimiterAnd( HasLilithBeenKilled );

      OutputBuffer.AddDelimiterAnd( GameHasBeenLost );

      OutputBuffer.AddDelimiterAnd( EncounteredEnemyTypes.Count );
      for ( int i = 0; i < EncounteredEnemyTypes.Count; i++ )
         OutputBuffer.AddDelimiterAnd( (int)EncounteredEnemyTypes[i] );

      OutputBuffer.AddDelimiterAnd( TriggeredRandomEventTypes.Count );
      for ( int i = 0; i < TriggeredRandomEventTypes.Count; i++ )
         OutputBuffer.AddDelimiterAnd( (int)TriggeredRandomEventTypes[i] );

      // Written as an int. For files below version 126 the reader takes a bool from this position
      // instead.
      OutputBuffer.AddDelimiterAnd( remainingDispatches );

      // Each turn events record serializes itself after a bare delimiter.
      OutputBuffer.AddDelimiter();
      MostRecentTurnEventsRecord.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
      OutputBuffer.AddDelimiter();
      PendingTurnEventsRecord.SerializeTo( OutputBuffer, IsForSendingOverNetwork );

      OutputBuffer.AddDelimiterAnd( CheatsAreCurrentlyEnabled );
      OutputBuffer.AddDelimiterAnd( CheatsHaveEverBeenEnabled );

      OutputBuffer.AddDelimiterAnd( TurnsSinceLastOverlordSpell );

      OutputBuffer.AddDelimiterAnd( NumberOfTurnsOverlordIsLockedDown );

      OutputBuffer.AddDelimiterAnd( MercenaryCoinGlobalCounter );

      // Banned IDs and the first six permission flags appear only in disk saves. The reader tests
      // !IsFromTheNetwork at the same points, so both ends must agree on the mode.
      if ( !IsForSendingOverNetwork )
      {
         OutputBuffer.AddDelimiterAnd( BannedCustomerIDs.Count );
         for ( int i = 0; i < BannedCustomerIDs.Count; i++ )
            OutputBuffer.AddDelimiterAnd( BannedCustomerIDs[i] );
      }

      if (!IsForSendingOverNetwork)
      {
         OutputBuffer.AddDelimiterAnd(DefaultUseGlyphTransplantPermission);
         OutputBuffer.AddDelimiterAnd(DefaultUseGuardianScrollPermission);
         OutputBuffer.AddDelimiterAnd(DefaultIncreaseCPPermission);
         OutputBuffer.AddDelimiterAnd(DefaultChangeDifficultyPermission);
         OutputBuffer.AddDelimiterAnd(WorldwideEnchantProgressSharing);
         OutputBuffer.AddDelimiterAnd(DefaultRenamePermission);
      }
      // Written in both modes, unlike the permission flags just above.
      OutputBuffer.AddDelimiterAnd( DefaultDeployItemInSettlementPermission );

      // Statistics are flattened to one text block on a new line. The reader splits it back on
      // Environment.NewLine and drops empty lines.
      StringBuilder SB = new StringBuilder();
      WorldStatistics.SerializeToStringBuilder( SB, "WorldStatistics" );
      OutputBuffer.AddNewLineDelimiter();
      OutputBuffer.Add( SB.ToString() );

      // Only network copies carry regions inline, behind their own region version of 60. Disk
      // saves put regions in regions.dat instead.
      if ( IsForSendingOverNetwork )
      {
         OutputBuffer.AddNewLineDelimiter();
         OutputBuffer.Add( 60 ); //region serialization version
         //if you ever add anything below here, make sure you don't break NetworkCodes.GenericSmallAmountOfWorldFromServerToClientMessageCode
         OutputBuffer.AddDelimiterAnd( AllRegions.Count );
         for ( int i = 0; i < AllRegions.Count; i++ )
         {
            OutputBuffer.AddNewLineDelimiter();
            AllRegions[i].SerializeTo( OutputBuffer, IsForSendingOverNetwork );
         }
      }
   }

   /// <summary>
   /// Reads the fields in the order SerializeWorldMetadataTo writes them and returns the loaded
   /// world version, or -1 when the data comes from a newer game version. Lists are appended to,
   /// not replaced, so they must already be empty; LoadWorldFromDisk calls
   /// ClearAllTraceOfExistingGame before this. Every field added after the format began is read
   /// only once loadedWorldVersion reaches the version that first wrote it.
   /// </summary>
   public int DeserializeWorldMetadataFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork )
   {
      int deserializingGameVersion = InputBuffer.ReadInt32();
      if ( deserializingGameVersion > Game.GameVersion )
      {
         // The game version is shown in thousandths to three places, so a stored 2105 displays as
         // 2.105, next to the running version string.
         Popup.Instance.Show( "", string.Format( Language.Current.GetValue("CannotLoadLaterVersionWorld"), ((double)deserializingGameVersion / 1000.0d).ToString("0.000") , Game.GameVersionString ), false, OptOutType.None );

         return -1;
      }
      // Every version gate below tests this value.
      int loadedWorldVersion = InputBuffer.ReadInt32();
      
      GlobalLastPlayerPrimaryKeyID = InputBuffer.ReadInt32();
      GlobalLastRegionPrimaryKeyID = InputBuffer.ReadInt32();
      GlobalLastDungeonPrimaryKeyID = InputBuffer.ReadInt32();
      GlobalLastChunkPrimaryKeyID = InputBuffer.ReadInt32();
      for ( int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++ )
         GlobalLastGameEntityPrimaryKeyID[i] = InputBuffer.ReadInt64();
      GlobalLastMissionPrimaryKeyID = InputBuffer.ReadInt32();
      GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = InputBuffer.ReadInt32();
      IsTestWorld = InputBuffer.ReadBool();
      // IsTestWorld is read before it is possibly overridden. The read has to stay even when the
      // value is discarded, or every later field would shift.
      WorldSize = (WorldSize)InputBuffer.ReadInt32();
      
      //test worlds are only allowed when loaded on a dev machine
      if ( !Game.Instance.IsDeveloperMode )
         IsTestWorld = false;

      // Version 145 added this flag; older files leave whatever value the field already held.
      if ( loadedWorldVersion >= 145 )
         IsQuickStartWorld = InputBuffer.ReadBool();

      // Each account is given both the world and game versions so it can apply its own gates while
      // parsing.
      int playerCount = InputBuffer.ReadInt32();
      for ( int i = 0; i < playerCount; i++ )
         AllPlayerAccounts.Add( PlayerAccount.DeserializeFrom( InputBuffer, loadedWorldVersion, IsFromTheNetwork, deserializingGameVersion ) );
      CurrentCombatDifficulty = (CombatDifficultyLevel)InputBuffer.ReadInt32();
      // The stored integer goes straight into Lookup as an index, so it must be a valid table
      // index.
      CurrentStrategicDifficulty = StrategicDifficultyLevelData.Lookup[(int)InputBuffer.ReadInt32()];
      // Version 138 added the lowest difficulty pair; older saves keep the existing values.
      if ( loadedWorldVersion >= 138 )
      {
         LowestCombatDifficulty = (CombatDifficultyLevel)InputBuffer.ReadInt32();
         LowestStrategicDifficulty = (StrategicDifficultyLevel)InputBuffer.ReadInt32();
      }

      int numStates = InputBuffer.ReadInt32();
      for ( int i = 0; i < numStates; i++ )
         NPCStateDescriptors.Add( NPCStateDescriptor.DeserializeFrom( InputBuffer, loadedWorldVersion, IsFromTheNetwork, deserializingGameVersion ) );

      // Must mirror ContinentSerializeTo, including its disk-only tail.
      ContinentDeserializeFrom( InputBuffer, loadedWorldVersion, deserializingGameVersion, IsFromTheNetwork );

      // World map monsters are present from version 136 on.
      if ( loadedWorldVersion >= 136 )
      {
         int numWorldMapMonsters = InputBuffer.ReadInt32();
         // DeserializeFrom adds each monster to AllWorldMapMonsters itself.
         for ( int i = 0; i < numWorldMapMonsters; i++ )
            WorldMapMonster.DeserializeFrom( InputBuffer, loadedWorldVersion, IsFromTheNetwork );
      }
      WorldRandomSeed = InputBuffer.ReadInt32();

      GameTurn = InputBuffer.ReadInt32();
      // Files of versions 127 and 128 hold an extra float here. Reading it keeps the buffer
      // aligned even though the value is discarded.
      if ( loadedWorldVersion >= 127 && loadedWorldVersion < 129 )
      {
         float ignoredEscalationNumberForOldSavesOnly = InputBuffer.ReadFloat();
      }
      WorldLevel = InputBuffer.ReadInt32();
      // Caps the loaded level, so a file holding 20 loads as 16.
      if ( WorldLevel > 16 )
         WorldLevel = 16;
      WorldSecondActuallyPlayed = InputBuffer.ReadInt64();

      CurrentEscalation = InputBuffer.ReadInt32();
      NextAttackAtEscalation = InputBuffer.ReadInt32();
      HighestAvailableMageClassTier = InputBuffer.ReadInt32();
      {
         // The perk table is rebuilt level by level. The saved level count becomes
         // AvailablePerksByLevel.Count, so GetPerkOfLevelAndIndex checks bounds against what was
         // saved.
         int numLevelsWithPerks = InputBuffer.ReadInt32();
         for ( int i = 0; i < numLevelsWithPerks; i++ )
         {
            List<PerkType> perks = new List<PerkType>();
            this.AvailablePerksByLevel.Add( perks );
            int numPerks = InputBuffer.ReadInt32();
            for ( int j = 0; j < numPerks; j++ )
               perks.Add( (PerkType)InputBuffer.ReadInt32() );
         }

         int numFeats = InputBuffer.ReadInt32();
         for ( int i = 0; i < numFeats; i++ )
            this.AvailableFeats.Add( (FeatType)InputBuffer.ReadInt32() );
      }
      StockpiledFood = InputBuffer.ReadInt32();
      StockpiledScrap = InputBuffer.ReadInt32();
      // Files before version 141 hold one more int between scrap and morale; it is read and
      // discarded.
      if ( loadedWorldVersion < 141 )
      {
         int newBioarmorStockpile = InputBuffer.ReadInt32();
      }
      // Assigned through the clamping setter.
      CurrentMorale = InputBuffer.ReadInt32();

      HasOblivionCrystalBeenSmashed = InputBuffer.ReadBool();
      HasWorldMapEverBeenVisited = InputBuffer.ReadBool();

      HasFanzaraBeenKilled = InputBuffer.ReadBool();
      HasWordrakBeenKilled = InputBuffer.ReadBool();
      HasVorggaBeenKilled = InputBuffer.ReadBool();
      HasDemonaicaBeenKilled = InputBuffer.ReadBool();
      HasLilithBeenKilled = InputBuffer.ReadBool();

      GameHasBeenLost = InputBuffer.ReadBool();

      int numEnemiesEncountered = InputBuffer.ReadInt32();
      for ( int i = 0; i < numEnemiesEncountered; i++ )
         EncounteredEnemyTypes.Add( (GameEntityType)InputBuffer.ReadInt32() );

      int numRandomEvents = InputBuffer.ReadInt32();
      for ( int i = 0; i < numRandomEvents; i++ )
         TriggeredRandomEventTypes.Add( (RandomWorldEventType)InputBuffer.ReadInt32() );

      // Below version 126 a bool was stored: true becomes 0 dispatches and false becomes 1.
      if ( loadedWorldVersion < 126 )
         remainingDispatches = InputBuffer.ReadBool() ? 0 : 1;
      else
         remainingDispatches = InputBuffer.ReadInt32();

      // The pending record exists only from version 144; older files keep the record already in
      // place.
      MostRecentTurnEventsRecord = TurnEventsRecord.DeserializeFrom( InputBuffer, loadedWorldVersion, IsFromTheNetwork );
      if ( loadedWorldVersion >= 144 )
         PendingTurnEventsRecord = TurnEventsRecord.DeserializeFrom( InputBuffer, loadedWorldVersion, IsFromTheNetwork );

      // Each field below is gated on the version that first wrote it: cheats 130, the overlord
      // spell timer 135, the lockdown counter 142 and the mercenary counter 143.
      if ( loadedWorldVersion >= 130 )
      {
         CheatsAreCurrentlyEnabled = InputBuffer.ReadBool();
         CheatsHaveEverBeenEnabled = InputBuffer.ReadBool();
      }

      if ( loadedWorldVersion >= 135 )
         TurnsSinceLastOverlordSpell = InputBuffer.ReadInt32();

      if ( loadedWorldVersion >= 142 )
         NumberOfTurnsOverlordIsLockedDown = InputBuffer.ReadInt32();

      if ( loadedWorldVersion >= 143 )
         MercenaryCoinGlobalCounter = InputBuffer.ReadInt32();

      // Must match the !IsForSendingOverNetwork tests in SerializeWorldMetadataTo exactly.
      if ( !IsFromTheNetwork )
      {
         int numBannedCustomerIDs = InputBuffer.ReadInt32();
         for ( int i = 0; i < numBannedCustomerIDs; i++ )
            BannedCustomerIDs.Add( InputBuffer.ReadInt32() );
      }

      if ( !IsFromTheNetwork )
      {
         DefaultUseGlyphTransplantPermission = InputBuffer.ReadBool();
         DefaultUseGuardianScrollPermission = InputBuffer.ReadBool();
         DefaultIncreaseCPPermission = InputBuffer.ReadBool();
         DefaultChangeDifficultyPermission = InputBuffer.ReadBool();
         WorldwideEnchantProgressSharing = InputBuffer.ReadBool();
         DefaultRenamePermission = InputBuffer.ReadBool();
      }
      DefaultDeployItemInSettlementPermission = InputBuffer.ReadBool();

      // NextLine starts at 0, and ReadFromStringArray advances it through the split lines.
      string statStr = InputBuffer.ReadString();
      string[] stats = statStr.Split( new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries );
      int NextLine = 0;
      WorldStatistics = StatisticSet.ReadFromStringArray( stats, ref NextLine, StatisticsSetType.PerWorld );
      
      // Network copies carry regions. Each one goes through AddRegion so the coordinate index and
      // cached lists are filled too; disk loads get regions from LoadRegionsFromDisk instead.
      if ( IsFromTheNetwork )
      {
         int regionSerializationVersion = InputBuffer.ReadInt32();
         int numberOfRegions = InputBuffer.ReadInt32();
         for ( int i = 0; i < numberOfRegions; i++ )
         {
            AddRegion( Region.DeserializeFrom( InputBuffer, regionSerializationVersion, IsFromTheNetwork ) );
         }
      }
      
      return loadedWorldVersion;
   }

   /// <summary>
   /// Recomputes shelter values for every region. LoadWorldFromDisk calls this after all regions
   /// are added and purification and scouting have settled.
   /// </summary>
   public void PerformPostWorldDeserializationDataPatchup()
   {
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
         Instance.AllRegions[i].UpdateComputedShelterValues();
   }

   private void PerformPostWorldDeserializationRepair( int LoadedWorldSerializationVersion )
   {
   }


   /// <summary>
   /// Writes world.dat under Worlds/&lt;WorldFilename&gt;/, creating both folders when they are
   /// missing. The old file is deleted before the new text is written. On failure the error is
   /// logged, the player is told, and the world is flagged to be saved again.
   /// </summary>
   public void SaveWorldToDisk()
   {
      //never save on the client
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         return;

      // Forces a full collection when the managed heap passes 400 * 1024 * 1024 = 419,430,400
      // bytes, before the large save string is built.
      if ( System.GC.GetTotalMemory( false ) > 400 * 1024 * 1024) //400 megs
         System.GC. Collect();

      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      if ( !Directory.Exists( LocalCopyOfSaveDirectory ) )
         Directory.CreateDirectory( LocalCopyOfSaveDirectory );

      string ThisWorldLocalCopyOfSaveDirectory = LocalCopyOfSaveDirectory + this.WorldFilename + "/";
      if ( !Directory.Exists( ThisWorldLocalCopyOfSaveDirectory ) )
         Directory.CreateDirectory( ThisWorldLocalCopyOfSaveDirectory );

      ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
      // false selects disk mode, so banned IDs and the permission flags are included and regions
      // are left out.
      SerializeWorldMetadataTo( Buffer, false );
      string WorldFileName = ThisWorldLocalCopyOfSaveDirectory + "world.dat";
      if ( File.Exists( WorldFileName ) )
         File.Delete( WorldFileName );
      try
      {
         Configuration.AppendTextToFile( WorldFileName, Buffer.ToString() );
         // Cleared only after the write returns. The catch path sets it again through
         // MarkAsNeedingToBeSavedToDisk.
         Game.Instance.NeedToSaveWorldToDisk = false;
      }
      catch ( Exception E )
      {
         ZenmevelDebugging.ZenmevelDebugLog( E );
         ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue("CouldNotSaveWorldFile"), ColorMath.LightRed );
         this.MarkAsNeedingToBeSavedToDisk();
      }
   }

   /// <summary>
   /// Copies the world folder into WorldBackups/&lt;ticks&gt;_&lt;folder&gt; and returns that path.
   /// It returns an empty string when the Worlds folder or the world folder is missing, or when the
   /// backup folder cannot be created. Once MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK (10) or more
   /// backup folders exist, not counting .svn, it deletes the first one GetDirectories listed
   /// before copying.
   /// </summary>
   public string BackupWorldFromDisk( string WorldFolder )
   {
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      if ( !Directory.Exists( LocalCopyOfSaveDirectory ) )
         return "";

      string ThisWorldLocalCopyOfSaveDirectory = LocalCopyOfSaveDirectory + WorldFolder + "/";
      if ( !Directory.Exists( ThisWorldLocalCopyOfSaveDirectory ) )
         return "";

      string WorldBackupDirectory = Configuration.CurrentDirectory + "WorldBackups/";
      if ( !Directory.Exists( WorldBackupDirectory ) )
      {
         try
         {
            Directory.CreateDirectory( WorldBackupDirectory );
         }
         catch
         {
            return "";
         }
      }
      string[] Backups = Directory.GetDirectories( WorldBackupDirectory );
      string oldest = "";
      int count = 0;
      for ( int i = 0; i < Backups.Length; i++ )
      {
         if ( !Backups[i].EndsWith( ".svn" ) )
         {
            if ( oldest == "" )
               oldest = Backups[i];
            count ++;
         }
      }
      if ( oldest != "" && count >= MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK )
         Directory.Delete( oldest, true );
      // DateTime.Now.Ticks in the name keeps backups made at different moments apart.
      string backupName = WorldBackupDirectory + System.DateTime.Now.Ticks + "_" + WorldFolder;
      Configuration.CopyDirectory( ThisWorldLocalCopyOfSaveDirectory, backupName, true );
      // The lock file copied from the live world is removed from the backup copy.
      string lockFile = backupName + "/lock.dat";
      if ( File.Exists( lockFile ) )
         File.Delete( lockFile );
      ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue( "BackupSuccessful" ), backupName), ColorMath.White );

      return backupName;
   }

   /// <summary>
   /// Returns false before touching game state when the Worlds folder, the world folder or
   /// world.dat is missing. After that point the existing game is cleared, so a -1 from a newer
   /// file returns false with the game still in its cleared state. On success it reads regions.dat,
   /// settles purification and scouting, recomputes shelter values and upgrades older worlds, in
   /// that order.
   /// </summary>
   public bool LoadWorldFromDisk( string WorldFilename, bool BackupWorldFolder )
   {
      // Set before any check, so a failed load still changes WorldFilename.
      this.WorldFilename = WorldFilename;
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      if ( !Directory.Exists( LocalCopyOfSaveDirectory ) )
         return false;

      string ThisWorldLocalCopyOfSaveDirectory = LocalCopyOfSaveDirectory + this.WorldFilename + "/";
      if ( !Directory.Exists( ThisWorldLocalCopyOfSaveDirectory ) )
         return false;

      string WorldFilePath = ThisWorldLocalCopyOfSaveDirectory + "world.dat";
      if ( !File.Exists( WorldFilePath ) )
         return false;

      if ( BackupWorldFolder )
         BackupWorldFromDisk( WorldFilename );
      
      Game.Instance.ClearAllTraceOfExistingGame();
      ZenmevelDeserializationBuffer Buffer = ZenmevelDeserializationBuffer.Create( File.ReadAllText( WorldFilePath ) );
      int version = DeserializeWorldMetadataFrom( Buffer, false );
      if ( version == -1 )
         return false;

      // The same buffer is reused for regions.dat, which is read unconditionally once world.dat
      // has loaded; File.ReadAllText throws if it is missing.
      Buffer.ClearAndSwitchTo( File.ReadAllText(ThisWorldLocalCopyOfSaveDirectory + "regions.dat") );
      LoadRegionsFromDisk( Buffer );
      // true skips the per-region shelter updates, since
      // PerformPostWorldDeserializationDataPatchup recomputes shelter for every region two calls
      // later.
      CheckAllRegionsForAutoPurification(true);
      CheckAllRegionsForAutoScouting();
      PerformPostWorldDeserializationDataPatchup();
      // Runs after regions and shelter values are in place, because the upgrade steps search and
      // pathfind over the full region set.
      UpgradeOldWorlds(version);
      PerformPostWorldDeserializationRepair( version );
      return true;
   }



   
   /// <summary>
   /// Writes every region to regions.dat behind a leading region version of 60 and a count, which
   /// LoadRegionsFromDisk reads first. Only UnauthorizedAccessException is caught; in that case an
   /// assertion reports the path and the save flag stays set so a later call retries.
   /// </summary>
   public void SaveRegionsToDisk()
   {
      //never save on the client
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         return;

      if ( System.GC.GetTotalMemory( false ) > 400 * 1024 * 1024) //400 megs
         System.GC. Collect();

      // Unlike SaveWorldToDisk, this builds the world path in one step and creates only the world
      // folder.
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/" + this.WorldFilename + "/";
      if ( !Directory.Exists( LocalCopyOfSaveDirectory ) )
         Directory.CreateDirectory( LocalCopyOfSaveDirectory );
      
      string RegionFile = LocalCopyOfSaveDirectory + "regions.dat";
      ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
      Buffer.Clear();
      Buffer.Add(60); //<-- smallid
      Buffer.AddDelimiterAnd( Instance.AllRegions.Count );
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
      {
         Region Region = Instance.AllRegions[i];
         Buffer.AddNewLineDelimiter();
         Region.SerializeTo( Buffer, false );
      }
      if ( File.Exists( RegionFile ) )
         File.Delete( RegionFile );

      try
      {
         Configuration.AppendTextToFile( RegionFile, Buffer.ToString() );
         Game.Instance.NeedToSaveRegionsToDisk = false;
      }
      catch ( System.UnauthorizedAccessException unauthorizedE )
      {
         ZenmevelDebugging.ProcessAssertionFailure( "The operating system is preventing the game from writing to " + RegionFile + "!"
            + Environment.NewLine + "Reason given: " + unauthorizedE.Message );
         Game.Instance.NeedToSaveRegionsToDisk = true;
      }
   }

   /// <summary>
   /// Reads the version and count that SaveRegionsToDisk wrote, then parses each region with that
   /// version and registers it through AddRegion.
   /// </summary>
   public void LoadRegionsFromDisk( ZenmevelDeserializationBuffer InputBuffer )
   {
      int version = InputBuffer.ReadInt32();
      int numberOfRegions = InputBuffer.ReadInt32();
      for ( int i = 0; i < numberOfRegions; i++ )
      {
         AddRegion(Region.DeserializeFrom( InputBuffer, version, false ));
      }
   }
   #endregion


   #region Accessors


   /// <summary>
   /// First ages every chunk in memory by GameDeltaTime, then refreshes the keepalive of each chunk
   /// a player's entity stands in, so an occupied chunk is topped up in the same call it ages. On a
   /// client only the local account's chunk is refreshed. Saving and dropping happen only when
   /// either flag allows it.
   /// </summary>
   public void CheckForChunksNeedingSavedToDisk( bool CanSaveToDiskThisCall, bool SaveAllActiveToDiskRegardlessOfPerformanceImpact )
   {
      for ( int i = 0; i < ChunksInMemory.Count; i++ )
      {
         Chunk chunk = ChunksInMemory[i];
         chunk.SecondsToKeepAlive -= Game.Instance.GameDeltaTime;
      }

      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         //individual checks play no part on remote clients
         if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient &&
              account != Game.Instance.LocalPlayerAccount )
         {
            continue;
         }

         if ( account.CurrentlyControlledEntity == null )
            continue;

         Chunk chunk = account.CurrentlyControlledEntity.CurrentChunk;
         if ( chunk == null )
            continue;

         chunk.EnsureIsInChunksInMemoryListAndRefreshKeepalive();
      }

      if ( CanSaveToDiskThisCall || SaveAllActiveToDiskRegardlessOfPerformanceImpact )
      {
         // The loop runs backwards because expired chunks are removed in place, and that keeps the
         // remaining indexes valid.
         for ( int i = ChunksInMemory.Count - 1; i >= 0; i-- )
         {
            Chunk chunk = ChunksInMemory[i];

            // With SaveAllActiveToDiskRegardlessOfPerformanceImpact every chunk in memory is
            // saved, whether flagged or not.
            if ( chunk.NeedsToBeSavedToDiskASAP || SaveAllActiveToDiskRegardlessOfPerformanceImpact )
               chunk.SaveToDisk();
            
            // An expired chunk runs pre-drop logic, a save and post-drop logic in that order, and
            // only then leaves the list.
            if ( chunk.SecondsToKeepAlive <= 0 )
            {
               chunk.PerformPreDropToDiskLogic();
               chunk.SaveToDisk();
               chunk.PerformPostDropToDiskLogic();
               ChunksInMemory.RemoveAt( i );
            }
         }
      }
   }
   #endregion

   #region Chunk management
   /// <summary>
   /// Returns without change while the chunk still has keepalive time, unless OverrideKeepalive is
   /// set. Otherwise it removes the chunk from memory and detaches every player or NPC entity still
   /// pointing at it, so no entity keeps a reference to a dumped chunk.
   /// </summary>
   public void DumpChunkFromMemory( Chunk Chunk, bool OverrideKeepalive )
   {
      if ( Chunk.SecondsToKeepAlive > 0 && !OverrideKeepalive )
         return;

      if ( ChunksInMemory.Contains( Chunk ) )
         ChunksInMemory.Remove( Chunk );

      for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = Instance.AllPlayerAccounts[i];
         
         if ( account.CurrentlyControlledEntity == null )
            continue;
         if ( account.CurrentlyControlledEntity.CurrentChunk != Chunk )
            continue;
         
         account.CurrentlyControlledEntity.SetCurrentChunk( null, false, false );
      }

      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor Descriptor = Instance.NPCStateDescriptors[i];
         if ( Descriptor.Entity == null )
            continue;
         if ( Descriptor.Entity.CurrentChunk != Chunk )
            continue;

         Descriptor.Entity.SetCurrentChunk( null, false, false );
      }

      // Only chunks with a non-negative primary key are flagged for dumping. On a client the
      // dumped ID is also remembered in IDOfLastChunkDumpedFromMemoryAsClientNonSim.
      if ( Chunk.ChunkPrimaryKeyID >= 0 )
      {
         Chunk.ShouldBeDumpedFromMemory = true; //if this is a transient chunk, do not set this!
         if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            IDOfLastChunkDumpedFromMemoryAsClientNonSim = Chunk.ChunkPrimaryKeyID;
      }
   }
   #endregion

   #region File system
   /// <summary>
   /// A missing Worlds folder or world folder counts as success unless FailsOnMissing is set; a
   /// missing world folder is also logged to ClearWorldFileErrors.txt in that case. The recursive
   /// delete is tried twice, and only a second failure is logged and returns false. A successful
   /// delete then blocks the calling thread for one second before returning true.
   /// </summary>
   public bool DeleteWorldAtLocation( string WorldFile, bool FailsOnMissing )
   {
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      if ( !Directory.Exists( LocalCopyOfSaveDirectory ) )
         return FailsOnMissing ? false : true; //doesn't exist anyway, so fine

      string WorldDir = LocalCopyOfSaveDirectory + WorldFile + "/";

      if ( !Directory.Exists( WorldDir ) )
      {
         if ( FailsOnMissing )
            Configuration.WriteToErrorFile( "ClearWorldFileErrors.txt", "Could not delete file: " + WorldDir, "Could not find directory!" );
         return FailsOnMissing ? false : true; //doesn't exist anyway, so fine
      }

      try
      {
         Directory.Delete( WorldDir, true );
      }
      catch
      {
         try
         {
            Directory.Delete( WorldDir, true );
         }
         catch ( Exception E )
         {
            Configuration.WriteToErrorFile( "ClearWorldFileErrors.txt", "Could not delete file: " + WorldDir, E.ToString() );
            return false;
         }
      }
      System.Threading.Thread.Sleep(1000);
      return true;
   }

   /// <summary>
   /// Saves dirty region interiors in AllRegions order, stopping after
   /// MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK unless
   /// SaveEverythingPendingRegardlessOfPerformanceImpact is set. It does nothing on a client or
   /// when CanSaveToDiskThisTime is false, so the force flag alone never triggers a save.
   /// </summary>
   public void CheckForRegionInteriorsNeedingSavedToDisk( bool CanSaveToDiskThisTime, bool SaveEverythingPendingRegardlessOfPerformanceImpact )
   {
      //never save on the client
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         return;
      if ( !CanSaveToDiskThisTime )
         return;

      // Example: with 15 dirty regions and no force flag, the first 10 in list order are saved and
      // the other 5 wait for a later call.
      int savesRemaining = MAX_REGIONS_TO_SAVE_TO_DISK_PER_CHECK;
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
      {
         Region region = Instance.AllRegions[i];
         if ( !region.NeedsInteriorToBeSavedToDisk )
            continue;

         region.SaveInteriorDataToDisk();
         if ( !SaveEverythingPendingRegardlessOfPerformanceImpact )
         {
            savesRemaining--;
            if ( savesRemaining <= 0 )
               return;
         }
      }
   }
   #endregion

   #region Clearing state
   /// <summary>
   /// Resets the world to a new-game baseline. Outside a multiplayer server, and once past
   /// GameStart, the local account is first detached from its entity and unset. Strategic
   /// difficulty becomes Lookup[3]. The deserializers append rather than replace, so lists must be
   /// empty like this before data is read into them.
   /// </summary>
   public void ClearAllState()
   {
      if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart )
      {
         if ( Game.Instance.LocalPlayerAccount != null )
            Game.Instance.LocalPlayerAccount.SetCurrentlyControlledEntity( null );
         Game.Instance.SetLocalPlayerAccount( null );
      }
      Game.Instance.SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0f;
      Game.Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0f;
      Game.Instance.WorldClockShouldBeRunning = true;

      AllPlayerAccounts.Clear();
      ChunksInMemory.Clear();
      BannedCustomerIDs.Clear();
      DefaultUseGlyphTransplantPermission = true;
      DefaultUseGuardianScrollPermission = true;
      DefaultIncreaseCPPermission = true;
      DefaultChangeDifficultyPermission = true;
      DefaultRenamePermission = true;
      DefaultDeployItemInSettlementPermission = true;
      WorldwideEnchantProgressSharing = false;
      IsTestWorld = false;
      IsQuickStartWorld = false;
      NPCStateDescriptors.Clear();
      workingRegions.Clear();

      GlobalLastPlayerPrimaryKeyID = 0;
      GlobalLastRegionPrimaryKeyID = 0;
      GlobalLastDungeonPrimaryKeyID = 0;
      GlobalLastChunkPrimaryKeyID = 0;
      for ( int i = 0; i < GlobalLastGameEntityPrimaryKeyID.Length; i++ )
         GlobalLastGameEntityPrimaryKeyID[i] = 0;
      GlobalLastMissionPrimaryKeyID = 0;
      GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID = 0;

      WorldRandomSeed = 0;
      GameTurn = 1;
      WorldLevel = 1;
      WorldSecondActuallyPlayed = 0;
      tempList_FindNPCs.Clear();
      CurrentEscalation = 0;
      NextAttackAtEscalation = STARTING_NEXT_ATTACK_AT_ESCALATION;
      CurrentCombatDifficulty = CombatDifficultyLevel.d3_Adept;
      CurrentStrategicDifficulty = StrategicDifficultyLevelData.Lookup[3];
      // Assigned after the current difficulties are set, so the lowest values start equal to them.
      LowestCombatDifficulty = CurrentCombatDifficulty;
      LowestStrategicDifficulty = CurrentStrategicDifficulty.Type;
      LastWorldSaveSecond = DateTime.Now;
      AccumulatedPartialElapsedSeconds = 0f;
      IDOfLastChunkDumpedFromMemoryAsClientNonSim = -999;
      WorldStatistics = new StatisticSet( StatisticsSetType.PerWorld );

      AllWorldMapMonsters.Clear();
      MacrogameEnvironmentalThreats.Clear();
      CurrentWorldwidePlayerConditions.Clear();
      WorldSecondOfLastSecretMissionConclusionByChunkID.Clear();
      AllRegions.Clear();
      RegionLookupByColumnAndRow.Clear();
      for ( int i = 0; i < EnemyTypesAddedByEscalation.Length; i++ )
         EnemyTypesAddedByEscalation[i] = false;
      OverlordEscalationPointsRemaining = 0;
      RegionsWithHumanUsableSites.Clear();
      RegionsWithEvilOutposts.Clear();
      RegionsWithEvilOverlords.Clear();
      RegionsWithSettlementStructures.Clear();

      HighestAvailableMageClassTier = 1;
      AvailablePerksByLevel.Clear();
      AvailableFeats.Clear();
      StockpiledFood = 0;
      StockpiledScrap = 0;
      // Goes through the clamping setter; 0 is already inside the 0..100 range.
      CurrentMorale = 0;

      HasOblivionCrystalBeenSmashed = false;
      HasWorldMapEverBeenVisited = false;
      HasFanzaraBeenKilled = false;
      HasWordrakBeenKilled = false;
      HasVorggaBeenKilled = false;
      HasDemonaicaBeenKilled = false;
      HasLilithBeenKilled = false;
      GameHasBeenLost = false;

      EncounteredEnemyTypes.Clear();
      TriggeredRandomEventTypes.Clear();
      RemainingDispatches = 1;
      MostRecentTurnEventsRecord = TurnEventsRecord.Create();
      PendingTurnEventsRecord = TurnEventsRecord.Create();
      CheatsAreCurrentlyEnabled = false;
      CheatsHaveEverBeenEnabled = false;
      MercenaryCoinGlobalCounter = 0;
      TurnsSinceLastOverlordSpell = 0;
      NumberOfTurnsOverlordIsLockedDown = 0;
      MovingNPCID = -1;
   }
   #endregion

   #region Primary key generation
   /// <summary>
   /// Issues a 64-bit ID made of a per-stamp counter plus the stamp shifted left 55 bits. Actor
   /// types are split by their multiplayer model: server-spawned actors, and every actor in single
   /// player, may be generated only by the server or single player, and the rest only by clients.
   /// Non-actor types may be generated anywhere. The stamp is 0 except on a client past GameStart,
   /// where it is SlotOnServer + 1.
   /// </summary>
   public long GetNextGameEntityPrimaryKeyID( GameEntityType Type )
   {
      bool allowGenerationByClient = true;
      bool allowGenerationByServer = true;
      GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)Type];
      if ( typeData.Category == GameEntityCategory.Actor )
      {
         // Single player joins the server-spawned branch; its stamp is 0 either way because it
         // takes the non-client path below.
         if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer ||
              typeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient ||
              typeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientButNOTServer ||
              typeData.ActorSubData.MultiplayerModelType == EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer )
         {
            allowGenerationByClient = false;
            allowGenerationByServer = true;
         }
         else
         {
            allowGenerationByClient = true;
            allowGenerationByServer = false;
         }
      }

      long stamp;
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
      {
         if ( !allowGenerationByClient )
            throw new Exception( "GetNextGameEntityPrimaryKeyID called on client when !allowIDGenerationByClient (" + Type + ", " + typeData.ActorSubData.MultiplayerModelType + ")!" );

         // During GameStart a client uses stamp 0 and does not need a local account or slot.
         if ( Game.Instance.RunStatus == RunStatus.GameStart )
            stamp = 0;
         else
         {
            if ( Game.Instance.LocalPlayerAccount.SlotOnServer < 0 )
               throw new Exception( "GetNextGameEntityPrimaryKeyID called on client where SlotOnServer < 0: " + Game.Instance.LocalPlayerAccount.SlotOnServer + "!" );
            // Example: slot 2 gives stamp 3, so that client's first ID is 1 + (3 << 55) =
            // 108086391056891905.
            stamp = Game.Instance.LocalPlayerAccount.SlotOnServer + 1;

            if ( debugging_GetNextGameEntityPrimaryKeyID )
            {
               long debugUnstampedID = GlobalLastGameEntityPrimaryKeyID[stamp] + 1;
               long debugShiftedStamp = stamp << GAME_ENTITY_ID_VALUE_BITS;
               long debugStampedID = debugUnstampedID + debugShiftedStamp;
               long debugSecondUnstampedID = debugStampedID & ID_UNSTAMPED_VALUE_MASK;
               long debugSecondShiftedStamp = debugStampedID & ID_STAMP_MASK;
               long debugSecondStamp = debugSecondShiftedStamp >> GAME_ENTITY_ID_VALUE_BITS;
               ZenmevelDebugging.TellTheDeveloper( "debugging_GetNextGameEntityPrimaryKeyID\n debugUnstampedID:" + debugUnstampedID +
                  "\n stamp:" + stamp +
                  "\n debugShiftedStamp:" + debugShiftedStamp +
                  "\n debugStampedID:" + debugStampedID +
                  "\n debugSecondUnstampedID:" + debugSecondUnstampedID +
                  "\n debugSecondShiftedStamp:" + debugSecondShiftedStamp +
                  "\n debugSecondStamp:" + debugSecondStamp +
                  "\n ID_UNSTAMPED_VALUE_MASK:" + ID_UNSTAMPED_VALUE_MASK +
                  "\n ID_STAMP_MASK:" + ID_STAMP_MASK );
            }
         }
      }
      else
      {
         if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer && !allowGenerationByServer )
            throw new Exception( "GetNextGameEntityPrimaryKeyID called on server when !AllowGenerationByServer (" + Type.ToString() + ")!" );
         stamp = 0;
      }

      // Counters are kept per stamp, so IDs from different slots stay distinct as long as each
      // counter stays below 2^55.
      GlobalLastGameEntityPrimaryKeyID[stamp]++;
      return GlobalLastGameEntityPrimaryKeyID[stamp] + ( stamp << GAME_ENTITY_ID_VALUE_BITS );
   }

   /// <summary>
   /// Recovers the counter part: 108086391056891905 masked with ID_UNSTAMPED_VALUE_MASK gives 1.
   /// </summary>
   public long GetGameEntityIDWithoutStamp( long EntityID )
   {
      return EntityID & ID_UNSTAMPED_VALUE_MASK;
   }

   /// <summary>
   /// Recovers the stamp: the same ID masked with ID_STAMP_MASK leaves 3 &lt;&lt; 55, and shifting
   /// right by 55 gives 3.
   /// </summary>
   public int GetStampFromGameEntityID( long EntityID )
   {
      return (int)( ( EntityID & ID_STAMP_MASK ) >> GAME_ENTITY_ID_VALUE_BITS );
   }

   /// <summary>
   /// This and the int key generators below pre-increment a world counter and throw on a client,
   /// where issuing keys would desync from the server. The first key after a reset is 1.
   /// </summary>
   public int GetNextChunkPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextChunkPrimaryKeyID called on client!" );
      GlobalLastChunkPrimaryKeyID++;
      return GlobalLastChunkPrimaryKeyID;
   }

   public int GetNextDungeonPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextDungeonPrimaryKeyID called on client!" );
      GlobalLastDungeonPrimaryKeyID++;
      return GlobalLastDungeonPrimaryKeyID;
   }

   public int GetNextRegionPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextRegionPrimaryKeyID called on client!" );
      GlobalLastRegionPrimaryKeyID++;
      return GlobalLastRegionPrimaryKeyID;
   }

   public int GetNextPlayerPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextPlayerPrimaryKeyID called on client!" );
      GlobalLastPlayerPrimaryKeyID++;
      return GlobalLastPlayerPrimaryKeyID;
   }

   public int GetNextMissionPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextMissionPrimaryKeyID called on client!" );
      GlobalLastMissionPrimaryKeyID++;
      return GlobalLastMissionPrimaryKeyID;
   }

   public int GetNextMacrogameEnvironmentalThreatPrimaryKeyID()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         throw new Exception( "Desync will be caused -- GetNextMacrogameEnvironmentalThreatPrimaryKeyID called on client!" );
      GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID++;
      return GlobalLastMacrogameEnvironmentalThreatPrimaryKeyID;
   }
   #endregion

   #region Lookups
   /// <summary>
   /// Linear scan of AllRegions that returns the first match, or null.
   /// </summary>
   public Region GetRegionByPrimaryKeyID( int RegionPrimaryKeyID )
   {
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region region = AllRegions[i];
         if ( region.RegionPrimaryKeyID == RegionPrimaryKeyID )
            return region;
      }
      return null;
   }

   /// <summary>
   /// Both overloads end in the coordinate index, which returns null for a location with no region.
   /// </summary>
   public Region FindRegionAtWorldMapLocationOnlyAfterGenerated( int X, int Y )
   {
      return FindRegionAtWorldMapLocationOnlyAfterGenerated( ZenmevelPoint.Create( X, Y ) );
   }

   public Region FindRegionAtWorldMapLocationOnlyAfterGenerated( ZenmevelPoint WorldMapLocation )
   {
      return FindRegionAtWorldMapLocationInWorldMapCoordinates( WorldMapLocation );
   }

   /// <summary>
   /// A region ID with no match passes a null region on; that only matters if the chunk has to be
   /// loaded from disk.
   /// </summary>
   public Chunk GetChunkByPrimaryKeyID( int ChunkPrimaryKeyID, int RegionID, bool Keepalive )
   {
      Region region = GetRegionByPrimaryKeyID( RegionID );
      return GetChunkByPrimaryKeyID( ChunkPrimaryKeyID, region, Keepalive );
   }

   /// <summary>
   /// With Keepalive set, a found chunk is placed in ChunksInMemory if needed and its timer
   /// refreshed.
   /// </summary>
   public Chunk GetChunkByPrimaryKeyID( int ChunkPrimaryKeyID, Region Region, bool Keepalive )
   {
      Chunk chunk = GetChunkByPrimaryKeyIDInner( ChunkPrimaryKeyID, Region );
      if ( chunk != null && Keepalive )
         chunk.EnsureIsInChunksInMemoryListAndRefreshKeepalive();
      return chunk;
   }

   /// <summary>
   /// Returns null during GameStart. A client checks only chunks just received from the server and
   /// the chunk its own entity stands in, and never loads from disk. The server and single player
   /// check chunks players stand in, then ChunksInMemory, and finally fall back to loading from
   /// disk.
   /// </summary>
   private Chunk GetChunkByPrimaryKeyIDInner( int ChunkPrimaryKeyID, Region Region )
   {
      if ( Game.Instance.RunStatus == RunStatus.GameStart )
         return null;

      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
      {
         for ( int i = 0; i < ChunksInMemory.Count; i++ )
         {
            Chunk chunk = ChunksInMemory[i];
            if ( !chunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch )
               continue;
            if ( chunk.ChunkPrimaryKeyID == ChunkPrimaryKeyID )
               return chunk;
         }

         // Past GameStart the local account is assumed to have a controlled entity here.
         if ( Game.Instance.RunStatus != RunStatus.GameStart &&
              Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
              Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID == ChunkPrimaryKeyID )
            return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
         return null;
      }

      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         // A player's chunk missing its region, metadata, dungeon node or dungeon is skipped here,
         // although the same chunk can still be returned from ChunksInMemory below.
         if ( account.CurrentlyControlledEntity != null &&
              account.CurrentlyControlledEntity.CurrentChunk != null &&
              !account.CurrentlyControlledEntity.CurrentChunk.IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon &&
              account.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID == ChunkPrimaryKeyID )
            return account.CurrentlyControlledEntity.CurrentChunk;
      }

      for ( int i = 0; i < ChunksInMemory.Count; i++ )
      {
         Chunk chunk = ChunksInMemory[i];
         if ( chunk.ChunkPrimaryKeyID == ChunkPrimaryKeyID )
            return chunk;
      }

      return Chunk.TryToLoadFromDisk( ChunkPrimaryKeyID, Region );
   }

   public PlayerAccount GetPlayerAccountByPrimaryID( int PlayerAccountPrimaryID )
   {
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.PlayerPrimaryKeyID == PlayerAccountPrimaryID )
            return account;
      }
      return null;
   }

   public PlayerAccount GetPlayerAccountByConnectionIndex( int ConnectionIndex )
   {
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.CurrentConnectionIndex == ConnectionIndex )
            return account;
      }
      return null;
   }

   public PlayerAccount GetPlayerAccountBySlotOnServer( int SlotOnServer )
   {
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.SlotOnServer == SlotOnServer )
            return account;
      }
      return null;
   }

   /// <summary>
   /// Raises an assertion on a client but keeps running. Both customer ID and username must match
   /// exactly.
   /// </summary>
   public PlayerAccount FindPlayerAccountByCustomerIDAndUsername( int CustomerID, string Username )
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         ZenmevelDebugging.ProcessAssertionFailure( "World.FindPlayerAccountByCustomerIDAndUsername() called on MultiplayerClient!" );
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.CustomerID == CustomerID && account.Username == Username )
            return account;
      }
      return null;
   }

   /// <summary>
   /// Returns a new list on each call. With the debug flag every account is included regardless of
   /// customer ID.
   /// </summary>
   public List<Pair<int, string>> FindIDUsernamePairsByCustomerID( int CustomerID, bool IgnoreCustomerIDFilterForDebugPurposes )
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
         ZenmevelDebugging.ProcessAssertionFailure( "World.FindIDUsernamePairsByCustomerID() called on MultiplayerClient!" );
      List<Pair<int, string>> result = new List<Pair<int, string>>();
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( IgnoreCustomerIDFilterForDebugPurposes || account.CustomerID == CustomerID )
            result.Add( Pair<int, string>.Create( account.CustomerID, account.Username ) );
      }
      return result;
   }

   public PlayerAccount GetPlayerControllingEntity( GameEntity Entity )
   {
      if ( Entity == null )
         return null;
      return GetPlayerControllingEntityID( Entity.PrimaryKeyID );
   }

   /// <summary>
   /// Only player-controlled entities are checked, so an NPC entity with the given ID yields null.
   /// </summary>
   public PlayerAccount GetPlayerControllingEntityID( long EntityID )
   {
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.CurrentlyControlledEntity == null )
            continue;
         if ( account.CurrentlyControlledEntity.PrimaryKeyID == EntityID )
            return account;
      }
      return null;
   }
   #endregion

   #region Networking
   /// <summary>
   /// Accounts with a negative connection index count as offline and are skipped. The same buffer
   /// is passed to each account in turn.
   /// </summary>
   public void ServerOnlySendToAllPlayers( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
   {
      for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = Instance.AllPlayerAccounts[i];
         if ( account.CurrentConnectionIndex < 0 )
            continue;
         account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
      }
   }

   /// <summary>
   /// Callers can list any number of connection indexes to skip; a null or empty list excludes
   /// nobody.
   /// </summary>
   public void ServerOnlySendToAllPlayersExcept( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer, params int[] ConnectionIndexesToExclude )
   {
      for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = Instance.AllPlayerAccounts[i];
         if ( account.CurrentConnectionIndex < 0 )
            continue;
         if ( ConnectionIndexesToExclude != null && ZenmevelArrayMethods.Contains<int>( ConnectionIndexesToExclude, account.CurrentConnectionIndex ) )
            continue;
         account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
      }
   }
   #endregion

   #region World generation
   /// <summary>
   /// Runs only during initial generation or a world upgrade. In order it draws a seed, trims warp
   /// points to the difficulty's count, creates regions and corrupts every one more than 2 tiles
   /// from the origin, seeds survivors, ensures a reachable purified clinic site and farm, creates
   /// four recruited starting NPCs, moves them apart and off those two sites, and optionally
   /// fast-forwards a quick start. CurrentStrategicDifficulty must already be set.
   /// </summary>
   public bool GenerateNewWorldLandmass()
   {
      if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade )
         return false;

      if ( System.GC.GetTotalMemory( false ) > 400 * 1024 * 1024 ) //400 megs
         System.GC.Collect();

      WorldRandomSeed = Configuration.PermanentRandom.Next();

      WorldMapGenerator generator = new WorldMapGenerator();
      List<Region> survivorCandidates = new List<Region>();

      List<WorldMapGenerator.WorldMapCell> warpCells = new List<WorldMapGenerator.WorldMapCell>();
      for ( int i = 0; i < generator.MapCellList.Count; i++ )
      {
         WorldMapGenerator.WorldMapCell cell = generator.MapCellList[i];
         if ( !generator.IsWarpPoint( cell.Variable ) )
            continue;
         warpCells.Add( cell );
      }

      // Three shuffles with one twister seeded from WorldRandomSeed. The resulting order decides
      // which warp points stay.
      MersenneTwister warpRandom = new MersenneTwister( WorldRandomSeed );
      Configuration.Randomize( warpCells, warpRandom );
      Configuration.Randomize( warpCells, warpRandom );
      Configuration.Randomize( warpCells, warpRandom );

      //turn the extra warp points into regular tiles
      int warpPointsToRemove = warpCells.Count - Instance.CurrentStrategicDifficulty.NumberOfWarpPoints;
      // Example: 9 warp cells with a difficulty allowing 4 turn the first 5 shuffled cells into
      // regular tiles. If the map has fewer than allowed, the count is negative and nothing
      // changes.
      for ( int i = 0; i < warpPointsToRemove; i++ )
      {
         WorldMapGenerator.WorldMapCell cell = warpCells[i];
         cell.Variable = generator.TranslateWarpPointToRegularTile( cell.Variable );
      }

      for ( int i = 0; i < generator.MapCellList.Count; i++ )
      {
         WorldMapGenerator.WorldMapCell cell = generator.MapCellList[i];
         // Cells of type None produce no region.
         if ( cell.Variable == WorldMapTileType.None )
            continue;

         Region newRegion = Region.CreateBrandNew( cell.Variable, cell.X, cell.Y );
         // Tiles within Manhattan distance 2 of (0,0), a diamond of up to 13 tiles, start
         // uncorrupted. Every tile further out starts corrupted and becomes a survivor candidate
         // when its type gives a positive survivor chance.
         if ( Mat.ManhattanDistance( ZenmevelPoint.ZeroZeroPoint, newRegion.GetWorldCoordinatesAsZenmevelPoint() ) > 2 )
         {
            newRegion.IsCorrupted = true;
            if ( newRegion.TypeData.ChanceOutOf100OfSurvivorSeededHereOnGameStart > 0 )
               survivorCandidates.Add( newRegion );
         }
      }

      // Highest survivor chance first.
      survivorCandidates.Sort( ( Left, Right ) =>
      {
         return Right.TypeData.ChanceOutOf100OfSurvivorSeededHereOnGameStart.CompareTo( Left.TypeData.ChanceOutOf100OfSurvivorSeededHereOnGameStart );
      } );

      int survivorsRemainingToSeed = Instance.CurrentStrategicDifficulty.NumberOfSurvivorsToSeedAtWorldGen;
      int survivorsSeeded = 0;
      // In each pass, the first candidate is always taken when nothing has been taken yet in that
      // pass, and any other is taken when its chance beats a roll of 0 to 99. A pass takes nothing
      // only when the candidate list is empty, which ends the outer loop.
      while ( survivorsRemainingToSeed > 0 )
      {
         bool seededAny = false;
         for ( int i = 0; i < survivorCandidates.Count; i++ )
         {
            Region candidate = survivorCandidates[i];
            if ( ( !seededAny && i == 0 ) || candidate.TypeData.ChanceOutOf100OfSurvivorSeededHereOnGameStart > Configuration.PermanentRandom.Next( 0, 100 ) )
            {
               seededAny = true;
               // Classes rotate by seed count: the 1st, 4th and 7th seeded survivors are scouts,
               // the 2nd and 5th skirmishers, the 3rd and 6th soldiers.
               switch ( survivorsSeeded % 3 )
               {
                  case 0:
                     candidate.HasUnrecruitedSurvivor = NPCClassType.Scout;
                     break;
                  case 1:
                     candidate.HasUnrecruitedSurvivor = NPCClassType.Skirmisher;
                     break;
                  case 2:
                     candidate.HasUnrecruitedSurvivor = NPCClassType.Soldier;
                     break;
               }
               survivorsSeeded++;
               survivorsRemainingToSeed--;
               // Removing the candidate and stepping i back keeps the next one from being skipped.
               survivorCandidates.RemoveAt( i );
               i--;
            }
         }
         if ( !seededAny )
            break;
      }

      // Corruption is settled before the site search because that search tests IsCorrupted, and
      // settled again after it because carving a path purifies more tiles.
      CheckAllRegionsForAutoPurification( true );
      CheckAllRegionsForAutoScouting();

      // Any survivor seeded on the chosen clinic or farm site is cleared.
      Region clinicRegion = GenerateNewWorldLandmassHelper_EnsureOneTileOfTypeIsAccessibleAndPurified( WorldMapTileType.AbandonedTownCityBlock );
      clinicRegion.HasUnrecruitedSurvivor = NPCClassType.None;
      Region farmRegion = GenerateNewWorldLandmassHelper_EnsureOneTileOfTypeIsAccessibleAndPurified( WorldMapTileType.GrasslandFarmland );
      farmRegion.HasUnrecruitedSurvivor = NPCClassType.None;

      CheckAllRegionsForAutoPurification( true );
      CheckAllRegionsForAutoScouting();
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
         Instance.AllRegions[i].UpdateComputedShelterValues();

      NPCStateDescriptor scoutNPC = null;
      NPCStateDescriptor soldierNPC = null;
      // Food starts at the difficulty's stockpile amount and scrap at that amount plus 100.
      int startingStockpile = Instance.CurrentStrategicDifficulty.StartingStockpileAmounts;
      int startingMorale = Instance.CurrentStrategicDifficulty.StartingMorale;
      Instance.StockpiledFood = startingStockpile;
      Instance.StockpiledScrap = startingStockpile + 100;
      Instance.CurrentMorale = startingMorale;

      //the starting crew
      for ( int i = 0; i < 4; i++ )
      {
         // The descriptor is looked up by the new entity's ID right after creation, so creating
         // the entity must have added its descriptor to NPCStateDescriptors.
         List<GameEntityType> npcTypes = GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod;
         GameEntityType npcType = npcTypes[Configuration.PermanentRandom.Next( 0, npcTypes.Count )];
         GameEntity npcEntity = GameEntity.CreateNewForAbstractSpace( Instance.GetNextGameEntityPrimaryKeyID( npcType ), npcType );
         NPCStateDescriptor descriptor = Instance.FindDescriptorForNPC( npcEntity.PrimaryKeyID );
         descriptor.AllyData.BeInitiallyRecruited();
         descriptor.AllyData.SetCurrentPowerToStartingForClass();
         // Crew slots 0 to 3 become Scout, Skirmisher, Soldier, Soldier; the first and last are
         // kept for quick-start placement. Power is set again after the switch so it matches the
         // assigned class.
         switch ( i )
         {
            case 0:
               descriptor.AllyData.ClassType = NPCClassType.Scout;
               scoutNPC = descriptor;
               break;
            case 1:
               descriptor.AllyData.ClassType = NPCClassType.Skirmisher;
               break;
            case 2:
               descriptor.AllyData.ClassType = NPCClassType.Soldier;
               break;
            case 3:
               descriptor.AllyData.ClassType = NPCClassType.Soldier;
               soldierNPC = descriptor;
               break;
         }
         descriptor.AllyData.SetCurrentPowerToStartingForClass();
      }

      //move the starting crew off of each other and off of the clinic and farm sites
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor descriptor = Instance.NPCStateDescriptors[i];
         if ( descriptor.AllyData == null )
            continue;

         switch ( descriptor.AllyData.SurvivorState )
         {
            case SurvivorState.RecruitedSurvivor:
               break;
            default:
               continue;
         }
         if ( descriptor.Entity == null )
            continue;

         // Up to 100 displacement attempts per NPC. An NPC moves while another active ally shares
         // its tile or it stands on farmland or a city block.
         bool needsToMove = true;
         int attemptsRemaining = 100;
         while ( needsToMove && attemptsRemaining > 0 )
         {
            needsToMove = Instance.GetAreThereAnyNPCAlliesOnMissionAt( descriptor.AllyData.WorldMapLocation.X, descriptor.AllyData.WorldMapLocation.Y, descriptor.Entity.PrimaryKeyID );
            if ( !needsToMove )
            {
               Region currentRegion = descriptor.GetWorldMapLocationRegion();
               switch ( currentRegion.TypeData.TileType )
               {
                  case WorldMapTileType.GrasslandFarmland:
                  case WorldMapTileType.AbandonedTownCityBlock:
                     needsToMove = true;
                     break;
               }
            }
            if ( !needsToMove )
               break;

            // DisplaceNPC rejects both site types as destinations.
            Instance.DisplaceNPC( descriptor, new WorldMapTileType[] { WorldMapTileType.AbandonedTownCityBlock, WorldMapTileType.GrasslandFarmland } );
            attemptsRemaining--;
         }
      }

      // Quick start marks the map visited, moves the scout to the farm and the soldier to the
      // clinic site with two heals each, converts the site into a clinic and pays its scrap cost,
      // credits one farm yield plus four scavenges of the tile type data at index 40, adds the
      // clinic's morale and sets the turn to 3.
      if ( Instance.IsQuickStartWorld )
      {
         Instance.HasWorldMapEverBeenVisited = true;
         if ( scoutNPC != null )
         {
            scoutNPC.AllyData.WorldMapLocation = farmRegion.GetWorldCoordinatesAsZenmevelPoint();
            scoutNPC.AllyData.HealByOnePoint();
            scoutNPC.AllyData.HealByOnePoint();
         }

         clinicRegion.SwitchWorldTileTypeTo( WorldMapTileType.AbandonedTownClinic );
         Instance.StockpiledScrap -= clinicRegion.TypeData.ScrapCostToConvertIntoThis;
         if ( soldierNPC != null )
         {
            soldierNPC.AllyData.WorldMapLocation = clinicRegion.GetWorldCoordinatesAsZenmevelPoint();
            soldierNPC.AllyData.HealByOnePoint();
            soldierNPC.AllyData.HealByOnePoint();
         }

         Instance.StockpiledFood += farmRegion.TypeData.GetFoodToProduceWhenWorked();
         Instance.StockpiledFood += WorldMapTileTypeData.Lookup[40].GetFoodToScavenge() * 4;
         Instance.StockpiledScrap += WorldMapTileTypeData.Lookup[40].GetScrapToScavenge() * 4;
         Instance.CurrentMorale += clinicRegion.TypeData.MoraleGainWhenBuiltByResistance;
         Instance.GameTurn = 3;

         // Two rounds, each purifying one random corrupted region that touches a purified one
         // together with its corrupted neighbours, then settling purification and scouting again.
         // A round with no candidate does nothing.
         List<Region> purificationCandidates = new List<Region>();
         for ( int i = 0; i < 2; i++ )
         {
            purificationCandidates.Clear();
            Instance.FillListWithRegionsThatMeet( ( Region RegionToEvaluate ) =>
            {
               if ( !RegionToEvaluate.IsCorrupted )
                  return false;
               bool hasPurifiedNeighbor = false;
               for ( int k = 0; k < 4; k++ )
               {
                  Region adjacent = RegionToEvaluate.GetAdjacentRegionByPsuedoIndex( k );
                  if ( adjacent == null || adjacent.IsCorrupted )
                     continue;
                  hasPurifiedNeighbor = true;
               }
               return hasPurifiedNeighbor;
            }, purificationCandidates );

            if ( purificationCandidates.Count <= 0 )
               continue;

            Region chosen = purificationCandidates[Configuration.PermanentRandom.Next( 0, purificationCandidates.Count )];
            chosen.IsCorrupted = false;
            for ( int k = 0; k < 4; k++ )
            {
               Region adjacent = chosen.GetAdjacentRegionByPsuedoIndex( k );
               if ( adjacent == null || !adjacent.IsCorrupted )
                  continue;
               adjacent.IsCorrupted = false;
            }
            CheckAllRegionsForAutoPurification( true );
            CheckAllRegionsForAutoScouting();
         }
      }
      return true;
   }

   /// <summary>
   /// Turns each adjacent impasse into the tile it can be reduced to. Impasses with no reduction
   /// target stay as they are.
   /// </summary>
   private void GenerateNewWorldLandmassHelper_EnsureAllAdjacentImpassesDestroyed( Region TargetRegion )
   {
      TargetRegion.CalculateAdjacentRegions();
      for ( int i = 0; i < 4; i++ )
      {
         Region adjacent = TargetRegion.GetAdjacentRegionByPsuedoIndex( i );
         if ( adjacent == null || adjacent.TypeData.BuildingType != GeneralBuildingType.Impasse )
            continue;
         if ( adjacent.TypeData.CanBeReducedByAttackDispatchMissionTo == WorldMapTileType.None )
            continue;
         adjacent.SwitchWorldTileTypeTo( adjacent.TypeData.CanBeReducedByAttackDispatchMissionTo );
      }
   }

   /// <summary>
   /// Returns an existing purified region of TargetType when there is one. Otherwise it pathfinds
   /// distances from (0,0) into WorkingInt2, picks the reachable candidate with the lowest
   /// distance, and walks downhill from it, purifying each step until it reaches a tile that was
   /// already uncorrupted. It returns null when no candidate is reachable or the walk cannot
   /// descend; on success it also clears impasses next to the target.
   /// </summary>
   private Region GenerateNewWorldLandmassHelper_EnsureOneTileOfTypeIsAccessibleAndPurified( WorldMapTileType TargetType )
   {
      Region existing = Instance.GetFirstRegionThatMeets( ( Region RegionToEvaluate ) =>
      {
         if ( RegionToEvaluate.TypeData.TileType != TargetType )
            return false;
         if ( RegionToEvaluate.IsCorrupted )
            return false;
         return true;
      } );
      if ( existing != null )
         return existing;

      // Regions the pathfind cannot reach keep WorkingInt2 at -1, and both the candidate filter
      // and the walk skip them.
      Region.SetWorkingDistance2ForAllToTarget_DoesActualPathfinding( Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( 0, 0 ), 1, false, false, true );

      List<Region> candidates = new List<Region>();
      Instance.FillListWithRegionsThatMeet( ( Region RegionToEvaluate ) =>
      {
         if ( RegionToEvaluate.TypeData.TileType != TargetType )
            return false;
         if ( RegionToEvaluate.WorkingInt2 == -1 )
            return false;
         return true;
      }, candidates );
      if ( candidates.Count <= 0 )
         return null;

      candidates.Sort( ( Left, Right ) =>
      {
         return Left.WorkingInt2.CompareTo( Right.WorkingInt2 );
      } );

      //purify a path from the closest candidate back toward the start
      Region pathRegion = candidates[0];
      List<Region> nextSteps = new List<Region>();
      while ( pathRegion.IsCorrupted )
      {
         pathRegion.IsCorrupted = false;
         nextSteps.Clear();
         pathRegion.CalculateAdjacentRegions();
         for ( int i = 0; i < 4; i++ )
         {
            Region adjacent = pathRegion.GetAdjacentRegionByPsuedoIndex( i );
            if ( adjacent == null )
               continue;
            if ( adjacent.TypeData.BuildingType == GeneralBuildingType.Impasse )
               continue;
            if ( adjacent.WorkingInt2 == -1 )
               continue;
            nextSteps.Add( adjacent );
         }
         if ( nextSteps.Count <= 0 )
            return null;

         nextSteps.Sort( ( Left, Right ) =>
         {
            return Left.WorkingInt2.CompareTo( Right.WorkingInt2 );
         } );
         // Requiring a strictly smaller distance means each step lowers WorkingInt2 by at least 1,
         // so the walk always ends.
         if ( nextSteps[0].WorkingInt2 >= pathRegion.WorkingInt2 )
            return null;
         pathRegion = nextSteps[0];
      }

      Region target = candidates[0];
      GenerateNewWorldLandmassHelper_EnsureAllAdjacentImpassesDestroyed( target );
      return target;
   }

   /// <summary>
   /// Repeats full passes until one changes nothing, so purification spreads in chains across
   /// eligible tiles. A corrupted region whose type allows auto-purification is purified once an
   /// uncorrupted region lies within distance 1, with the search capped at 2. Outside world
   /// generation and load, shelter values around each newly purified region are refreshed at once.
   /// </summary>
   public void CheckAllRegionsForAutoPurification( bool IsDuringWorldGenOrLoad )
   {
      bool changedAny = true;
      while ( changedAny )
      {
         changedAny = false;
         for ( int i = 0; i < Instance.AllRegions.Count; i++ )
         {
            Region region = Instance.AllRegions[i];
            if ( !region.IsCorrupted )
               continue;
            if ( !region.TypeData.IsAutoPurifiedFromAdjacentTilesIfTheyArePurified )
               continue;
            if ( region.GetDistanceToRegionThatMeets( ( Region RegionToCheck ) => { return !RegionToCheck.IsCorrupted; }, 2 ) > 1 )
               continue;

            region.IsCorrupted = false;
            if ( !IsDuringWorldGenOrLoad )
               region.UpdateThisAndAllNearbyCalculatedShelterValues();
            changedAny = true;
         }
      }
   }

   /// <summary>
   /// The first pass scouts every region within distance 4 of an uncorrupted region. Then,
   /// repeating until a pass changes nothing, an unscouted region whose type allows
   /// auto-purification is scouted when any of its four neighbours is scouted.
   /// </summary>
   public void CheckAllRegionsForAutoScouting()
   {
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
      {
         Region region = Instance.AllRegions[i];
         if ( region.IsScouted )
            continue;
         if ( region.GetDistanceToRegionThatMeets( ( Region RegionToCheck ) => { return !RegionToCheck.IsCorrupted; }, 5 ) > 4 )
            continue;
         region.FlagAsScouted();
      }

      bool changedAny = true;
      while ( changedAny )
      {
         changedAny = false;
         for ( int i = 0; i < Instance.AllRegions.Count; i++ )
         {
            Region region = Instance.AllRegions[i];
            if ( region.IsScouted )
               continue;
            if ( !region.TypeData.IsAutoPurifiedFromAdjacentTilesIfTheyArePurified )
               continue;

            bool hasScoutedNeighbor = false;
            for ( int j = 0; j < 4; j++ )
            {
               Region adjacent = region.GetAdjacentRegionByPsuedoIndex( j );
               if ( adjacent == null || !adjacent.IsScouted )
                  continue;
               hasScoutedNeighbor = true;
               break;
            }
            if ( !hasScoutedNeighbor )
               continue;

            changedAny = true;
            region.FlagAsScouted();
         }
      }
   }

   /// <summary>
   /// Resets every region to -1, then floods outward from (X, Y) with a countdown: the start gets
   /// DistanceToCalculateFrom and each step one less, down to 0. Example: from 3, a tile two steps
   /// away gets 1. A region is revisited only when a larger value reaches it, so overlapping paths
   /// keep the highest value.
   /// </summary>
   public void CalculateDistancesFromLocalCharacter( int X, int Y, int DistanceToCalculateFrom )
   {
      for ( int i = 0; i < AllRegions.Count; i++ )
         AllRegions[i].DistanceFromLocalCharacterNonSim = -1;
      CalculateDistancesFromLocalCharacterInner( X, Y, DistanceToCalculateFrom );
   }

   private void CalculateDistancesFromLocalCharacterInner( int X, int Y, int DistanceToCalculateFrom )
   {
      Region region = FindRegionAtWorldMapLocationOnlyAfterGenerated( X, Y );
      if ( region == null )
         return;
      if ( region.DistanceFromLocalCharacterNonSim >= DistanceToCalculateFrom )
         return;
      region.DistanceFromLocalCharacterNonSim = DistanceToCalculateFrom;

      if ( DistanceToCalculateFrom <= 0 )
         return;
      CalculateDistancesFromLocalCharacterInner( X - 1, Y, DistanceToCalculateFrom - 1 );
      CalculateDistancesFromLocalCharacterInner( X + 1, Y, DistanceToCalculateFrom - 1 );
      CalculateDistancesFromLocalCharacterInner( X, Y - 1, DistanceToCalculateFrom - 1 );
      CalculateDistancesFromLocalCharacterInner( X, Y + 1, DistanceToCalculateFrom - 1 );
   }

   /// <summary>
   /// Adds the region to AllRegions and the coordinate index. The cached settlement and overlord
   /// lists are guarded with Contains so those two never gain duplicates.
   /// </summary>
   public void AddRegion( Region Region )
   {
      Instance.AllRegions.Add( Region );
      Instance.AddRegionToCoordinateLookup( Region );
      if ( Region.GetHasAnySettlementStructureTypeMacrogameLocation() && !Instance.RegionsWithSettlementStructures.Contains( Region ) )
         Instance.RegionsWithSettlementStructures.Add( Region );
      if ( Region.HasEvilOverlordLair && !Instance.RegionsWithEvilOverlords.Contains( Region ) )
         Instance.RegionsWithEvilOverlords.Add( Region );
   }

   /// <summary>
   /// Mirror of AddRegion. The coordinate slot removed is the one at the region's current
   /// coordinates.
   /// </summary>
   public void RemoveRegion( Region Region )
   {
      Instance.AllRegions.Remove( Region );
      Instance.RemoveRegionFromCoordinateLookup( Region );
      if ( Region.GetHasAnySettlementStructureTypeMacrogameLocation() && Instance.RegionsWithSettlementStructures.Contains( Region ) )
         Instance.RegionsWithSettlementStructures.Remove( Region );
      if ( Region.HasEvilOverlordLair && Instance.RegionsWithEvilOverlords.Contains( Region ) )
         Instance.RegionsWithEvilOverlords.Remove( Region );
   }
   #endregion

   #region Utility functions
   /// <summary>
   /// A world counts as loaded once it has any region.
   /// </summary>
   public bool GetIsLoaded()
   {
      return AllRegions.Count > 0;
   }

   /// <summary>
   /// On a server, connected accounts are first run through disconnect handling. Then the world,
   /// the regions, every dirty interior, every chunk in memory and the statistics are saved in that
   /// order, each with its force flag set.
   /// </summary>
   public void SaveEverythingRightNow()
   {
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
      {
         for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
         {
            PlayerAccount account = Instance.AllPlayerAccounts[i];
            if ( !account.DoNotReferenceOnClient_IsConnected )
               continue;

            account.HandleAccountHasDisconnected();
         }
      }

      SaveWorldToDisk();
      SaveRegionsToDisk();
      //we need to ensure to save out all modified regions, as we might not otherwise hit the below call, if nothing has happened
      Instance.CheckForRegionInteriorsNeedingSavedToDisk( true, true );
      //force a save of all characters and active regions to disk
      Instance.CheckForChunksNeedingSavedToDisk( true, true );
      //save all stats to disk
      StatisticSet.SaveAllSetsToDisk();
   }

   public void MarkAsNeedingToBeSavedToDisk()
   {
      Game.Instance.NeedToSaveWorldToDisk = true;
   }

   /// <summary>
   /// Reads Entity.PrimaryKeyID on every descriptor it visits and returns the first match, or null.
   /// </summary>
   public NPCStateDescriptor FindDescriptorForNPC( long EntityID )
   {
      for ( int i = 0; i < NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPCStateDescriptor = NPCStateDescriptors[i];
         if ( NPCStateDescriptor.Entity.PrimaryKeyID == EntityID )
            return NPCStateDescriptor;
      }
      return null;
   }

   

   /// <summary>
   /// Returns the entity of the first recruited survivor in list order, or null.
   /// </summary>
   public GameEntity FindFirstSurvivorNonSim()
   {
      for ( int i = 0; i < NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPCStateDescriptor = NPCStateDescriptors[i];
         if ( NPCStateDescriptor.AllyData != null )
         {
            switch ( NPCStateDescriptor.AllyData.SurvivorState )
            {
               case SurvivorState.RecruitedSurvivor:
                  return NPCStateDescriptor.Entity;
            }
         }
      }
      return null;
   }

   /// <summary>
   /// Unknown IDs are ignored. A descriptor without ally data gets some created before it is marked
   /// killed, so the death is recorded either way, and the world is flagged for saving.
   /// </summary>
   public void ProcessNPCDeath( long EntityID, AbilityUseResult Result )
   {
      NPCStateDescriptor npc = FindDescriptorForNPC( EntityID );
      if ( npc == null )
         return;
      if ( npc.AllyData == null )
         npc.AllyData = new NPCAllyData ( true, Configuration.PermanentRandom );

      npc.AllyData.BeKilled();

      MarkAsNeedingToBeSavedToDisk();
   }

   /// <summary>
   /// Player-controlled entities are checked before NPC entities, so a player match wins.
   /// </summary>
   public GameEntity FindWorldLevelGameEntityByID( long EntityID )
   {
      for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = AllPlayerAccounts[i];
         if ( account.CurrentlyControlledEntity == null )
            continue;
         if ( account.CurrentlyControlledEntity.PrimaryKeyID == EntityID )
            return account.CurrentlyControlledEntity;
      }
       NPCStateDescriptor npc = FindDescriptorForNPC( EntityID );
       if ( npc != null && npc.Entity != null )
          return npc.Entity;

      return null;
   }

   /// <summary>
   /// Alias for WorldLevel; the perk accessors compare against it.
   /// </summary>
   public int Level
   {
      get
      {
         return WorldLevel;
      }
   }
   #endregion

   public int GetWorldLevelPlusOne()
   {
      return WorldLevel + 1;
   }

   /// <summary>
   /// Brings older saves up to date: below version 126 it ensures a clinic site, below 128 a farm,
   /// then settles purification and scouting, and below 132 it moves recruited NPCs that share a
   /// tile. Shelter values are recomputed for every region at the end.
   /// </summary>
   private void UpgradeOldWorlds( int WorldDeserializationVersion )
   {
      if ( WorldDeserializationVersion < 126 )
      {
         //add a starting clinic
         GenerateNewWorldLandmassHelper_EnsureOneTileOfTypeIsAccessibleAndPurified( WorldMapTileType.AbandonedTownCityBlock );
      }
      if ( WorldDeserializationVersion < 128 )
      {
         //add a starting farm
         GenerateNewWorldLandmassHelper_EnsureOneTileOfTypeIsAccessibleAndPurified( WorldMapTileType.GrasslandFarmland );
      }
      CheckAllRegionsForAutoPurification( true );
      CheckAllRegionsForAutoScouting();
      if ( WorldDeserializationVersion < 132 )
      {
         //fix NPCs
         for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
         {
            NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
            if ( NPC.AllyData == null )
               continue;

            switch ( NPC.AllyData.SurvivorState )
            {
               case SurvivorState.RecruitedSurvivor:
                  break;
               default:
                  continue;
            }
            if ( NPC.Entity == null )
               continue;

            //move NPCs that are in a bad position, since we are introducing impasse tiles
            if ( Instance.GetAreThereAnyNPCAlliesOnMissionAt( NPC.AllyData.WorldMapLocation.X, NPC.AllyData.WorldMapLocation.Y, NPC.Entity.PrimaryKeyID ) )
            {
               Instance.DisplaceNPC( NPC, new WorldMapTileType[] { WorldMapTileType.AbandonedTownCityBlock, WorldMapTileType.GrasslandFarmland } );
            }
         }
      }
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
         Instance.AllRegions[i].UpdateComputedShelterValues();
   }

   public bool GetShouldMacrogrameBePrimarySimmedByThisProcess()
   {
      return Game.Instance.ProcessMode != ProcessMode.MultiplayerClient;
   }

   /// <summary>
   /// Never loads; returns null when the chunk is not in ChunksInMemory.
   /// </summary>
   public Chunk GetChunkOnlyIfItIsAlreadyInMemory( int ChunkID )
   {
      for ( int i = 0; i < ChunksInMemory.Count; i++ )
      {
         Chunk chunk = ChunksInMemory[i];
         if ( chunk.ChunkPrimaryKeyID == ChunkID )
            return chunk;
      }
      return null;
   }

   /// <summary>
   /// Fails only when lock.dat exists and does not contain this process's identifier. Otherwise the
   /// identifier is written through AppendTextToFile, so a lock this process already holds gains
   /// another copy and still passes the contains test later.
   /// </summary>
   public bool ClaimFilesystemLock( string WorldFolderName )
   {
      string filename = GetWhatTheLockPathWouldBe( WorldFolderName );
      if ( File.Exists( filename ) )
      {
         string contents = File.ReadAllText( filename );
         if ( !contents.Contains( Game.Instance.UniqueIdentifierForThisProcess ) )
            return false;
      }

      Configuration.AppendTextToFile( filename, Game.Instance.UniqueIdentifierForThisProcess );
      return true;
   }

   /// <summary>
   /// Uses the current WorldFilename, so it must run before WorldFilename changes to another world.
   /// </summary>
   public void ReleaseFilesystemLock()
   {
      string filename = GetWhatTheLockPathWouldBe( this.WorldFilename );
      if ( File.Exists( filename ) )
         File.Delete( filename );
   }

   public string GetWhatTheWorldPathWouldBe( string WorldFolderName )
   {
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      return LocalCopyOfSaveDirectory + WorldFolderName;
   }

   public string GetWhatTheLockPathWouldBe( string WorldFolderName )
   {
      string LocalCopyOfSaveDirectory = Configuration.CurrentDirectory + "Worlds/";
      return LocalCopyOfSaveDirectory + WorldFolderName + "/lock.dat";
   }

   /// <summary>
   /// A kill count of at least 1 counts as killed.
   /// </summary>
   public bool GetHasMonsterTypeEverBeenKilled( GameEntityType EntityType )
   {
      return WorldStatistics.KillsByEntityType.GetItemForKey(EntityType ) >= 1;
   }

   public bool GetHasMonsterTypeEverBeenScanned( GameEntityType EntityType)
   {
      return WorldStatistics.HasScannedByEntityType.GetItemForKey( EntityType );
   }

   /// <summary>
   /// Sky overrides are checked first. Otherwise the usual 6 and 18 thresholds apply, and since
   /// CurrentTimeOfDay is only 11 or 1.5, even turns read as night.
   /// </summary>
   public bool GetIsCurrentTimeOfDayDuringNightForLightingPurposesNonSim()
   {
      SkyTypeData skyData = SkyTypeData.CurrentSkyTypeData;
      if ( skyData != null )
      {
         if ( skyData.IsAlwaysBright )
            return false;
         if ( skyData.IsAlwaysDark )
            return true;
      }
      if ( Instance.CurrentTimeOfDay < 6 )
         return true;
      else if ( Instance.CurrentTimeOfDay > 18 )
         return true;
      else
         return false;
   }

   /// <summary>
   /// Same thresholds without the sky overrides.
   /// </summary>
   public bool GetIsCurrentTimeOfDayDuringNightForSpellModifierPurposesSim()
   {
      if ( Instance.CurrentTimeOfDay < 6 )
         return true;
      else if ( Instance.CurrentTimeOfDay > 18 )
         return true;
      else
         return false;
   }

   public bool GetIsCurrentTimeOfDayDuringDayForSpellModifierPurposes()
   {
      if ( Instance.CurrentTimeOfDay < 6 )
         return false;
      else if ( Instance.CurrentTimeOfDay > 18 )
         return false;
      else
         return true;
   }

   #region Macrogame Functionality: Continent
   public Region FindRegionAtWorldMapLocationInWorldMapCoordinates( ZenmevelPoint WorldMapLocation )
   {
      return FindRegionAtWorldMapLocationInWorldMapCoordinates( WorldMapLocation.X, WorldMapLocation.Y );
   }

   public Region FindRegionAtWorldMapLocationInWorldMapCoordinates( int X, int Y )
   {
      //do not use world context here, as this can potentially be called after world map coordinate changes

      ZenmevelSparseLookup<int, Region> look = RegionLookupByColumnAndRow.GetItemForKey( Y );
      // A missing row (Y) or column (X) gives null.
      if ( look == null )
         return null;
      return look.GetItemForKey( X );
   }

   /// <summary>
   /// Call this after a region's coordinates change, passing the old ones: the old slot is removed
   /// and the region is added at its new coordinates.
   /// </summary>
   public void UpdateRegionInCoordinateLookup( int OldX, int OldY, Region Region )
   {
      ZenmevelSparseLookup<int, Region> look = RegionLookupByColumnAndRow.GetItemForKey( OldY );
      if ( look != null )
      {
         if ( look.GetItemForKey( OldX ) != null )
            look.RemovePairByKey( OldX );
      }
      AddRegionToCoordinateLookup( Region );
   }

   /// <summary>
   /// Rows are created on demand, and an existing entry at the same X and Y is replaced.
   /// </summary>
   public void AddRegionToCoordinateLookup( Region Region )
   {
      ZenmevelSparseLookup<int, Region> look = RegionLookupByColumnAndRow.GetItemForKey( Region.WorldMapCoordinateY );
      if ( look == null )
      {
         look = ZenmevelSparseLookup<int, Region>.Create();
         RegionLookupByColumnAndRow.SetItemForKey( Region.WorldMapCoordinateY, look );
      }
      look.SetItemForKey( Region.WorldMapCoordinateX, Region );
   }

   /// <summary>
   /// Uses the region's current coordinates, so it must run before those change.
   /// </summary>
   public void RemoveRegionFromCoordinateLookup( Region Region )
   {
      ZenmevelSparseLookup<int, Region> look = RegionLookupByColumnAndRow.GetItemForKey( Region.WorldMapCoordinateY );
      if ( look == null )
         return;
      look.RemovePairByKey( Region.WorldMapCoordinateX );
   }

   public int CalculateCountOfRegionsWithEvilOutposts()
   {
      return RegionsWithEvilOutposts.Count;
   }

   public void WriteWorldAlertToBuffer( ZenmevelCharacterBuffer Buffer )
   {
   }

   public NPCStateDescriptor GetOverlordNPCOrNull()
   {
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
         if ( NPC == null || NPC.Entity == null || NPC.Entity.TypeData.ActorSubData == null )
            continue;
         // Only overlord-tier bosses count as the overlord. The first one not being removed
         // is returned.
         if ( NPC.Entity.TypeData.CollisionProfile.BossType < BossType.OverlordInvincible )
            continue;
         if ( NPC.Entity.DoNotSetDirectly_ToBeRemovedNow )
            continue;
         return NPC;
      }
      return null;
   }

   public string GetNameOfEvilOverlordOrNull ( )
   {
      bool IsFemale;
      return GetNameOfEvilOverlordOrNull( out IsFemale );
   }

   /// <summary>
   /// Uses the same filter as GetOverlordNPCOrNull. IsFemale stays false when no overlord is found.
   /// </summary>
   public string GetNameOfEvilOverlordOrNull( out bool IsFemale )
   {
      IsFemale = false;
      if ( Instance.NPCStateDescriptors == null )
         return null;
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
         if ( NPC == null || NPC.Entity == null || NPC.Entity.TypeData.ActorSubData == null )
            continue;
         if ( NPC.Entity.TypeData.CollisionProfile.BossType < BossType.OverlordInvincible )
            continue;
         if ( NPC.Entity.DoNotSetDirectly_ToBeRemovedNow )
            continue;
         IsFemale = NPC.Entity.TypeData.ActorSubData.IsFemale;
         return NPC.Entity.GetEffectiveEntityName();
      }
      return null;
   }
   #endregion

   #region Environmental threats
   /// <summary>
   /// Returns the first threat at exactly these coordinates, or null.
   /// </summary>
   public MacrogameEnvironmentalThreat GetEnvironmentalThreatAt( int WorldMapX, int WorldMapY )
   {
      for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
      {
         MacrogameEnvironmentalThreat Threat = MacrogameEnvironmentalThreats[i];
         if ( Threat.WorldMapCoordinates.X != WorldMapX )
            continue;
         if ( Threat.WorldMapCoordinates.Y != WorldMapY )
            continue;

         return Threat;
      }

      return null;
   }

   /// <summary>
   /// Threats not in the list are ignored. Entries in chunks in memory that carry the same threat
   /// ID are removed too, with j stepped back after each removal. The world is then flagged for
   /// saving.
   /// </summary>
   public void RemoveEnvironmentalThreat( MacrogameEnvironmentalThreat Threat )
   {
      if ( !MacrogameEnvironmentalThreats.Contains( Threat ) )
         return;
      
      MacrogameEnvironmentalThreats.Remove( Threat );

      for ( int i = 0; i < Instance.ChunksInMemory.Count; i++ )
      {
         Chunk checkChunk = Instance.ChunksInMemory[i];
         for ( int j = 0; j < checkChunk.MacrogameEnvironmentalThreats.Count; j++ )
         {
            ChunkEnvironmentalThreatData chunkThreat = checkChunk.MacrogameEnvironmentalThreats[j];
            if ( chunkThreat.Threat.MacrogameEnvironmentalThreatID == Threat.MacrogameEnvironmentalThreatID )
            {
               checkChunk.MacrogameEnvironmentalThreats.RemoveAt( j );
               j--;
            }
         }
      }

      Instance.MarkAsNeedingToBeSavedToDisk();
   }
   #endregion
   #region World Map Monsters
   public WorldMapMonster GetWorldMapMonsterAt( ZenmevelPoint WorldMapCoordinates )
   {
      return GetWorldMapMonsterAt( WorldMapCoordinates.X, WorldMapCoordinates.Y );
   }
   /// <summary>
   /// Returns the first monster at exactly these coordinates, or null.
   /// </summary>
   public WorldMapMonster GetWorldMapMonsterAt( int WorldMapX, int WorldMapY )
   {
      for ( int i = 0; i < AllWorldMapMonsters.Count; i++ )
      {
         WorldMapMonster Monster = AllWorldMapMonsters[i];
         if ( Monster.WorldMapLocation.X != WorldMapX )
            continue;
         if ( Monster.WorldMapLocation.Y != WorldMapY )
            continue;

         return Monster;
      }

      return null;
   }
   #endregion
   #region Statistics
   /// <summary>
   /// Appends the day or night label with the date, the region name when the chunk has a region,
   /// and the world level, each with its inline formatting tags.
   /// </summary>
   public void WriteStatisticsToBuffer( Chunk ForChunk, ZenmevelCharacterDoubleBuffer Buffer )
   {
      Buffer.Add( "[#999999]" ).Add( Language.Current.GetValue( GetIsCurrentTimeOfDayDuringDayForSpellModifierPurposes () ? "WorldStats_DateDay" : "WorldStats_DateNight" ) ).Add( " [#ffffff]" ).Add( Instance.GetCurrentNodeDate().GetFormattedAsString() );
            if ( ForChunk != null && ForChunk.Region != null )
               Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue("WorldStats_Region") ).Add( ": [#fffc26]" ).Add( ForChunk.Region.RegionName );
      Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue("WorldStats_WorldLevel") ).Add( ": [#ffffff]" ).Add( Instance.WorldLevel );
   }
   #endregion

   #region Continentwide CPU managmement
   /// <summary>
   /// Returns the first overlord lair region added, or null.
   /// </summary>
   public Region GetOverlordLairRegionOrNull()
   {
      if ( RegionsWithEvilOverlords.Count <= 0 )
         return null;
      return RegionsWithEvilOverlords[0];
   }
   #endregion

   #region Continent
   /// <summary>
   /// Writes threats, worldwide conditions and the chunk timing map in both modes; the escalation
   /// enemy flags and overlord points are disk-only. Flags are written sparsely, as a count of true
   /// entries and then each true index: if only indexes 5 and 900 are true, it writes 2, 5, 900.
   /// </summary>
   private void ContinentSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForNetwork )
   {
      Buffer.AddDelimiterAnd( MacrogameEnvironmentalThreats.Count );
      for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
      {
         Buffer.AddDelimiter();
         MacrogameEnvironmentalThreats[i].SerializeTo( Buffer );
      }

      Buffer.AddDelimiterAnd( CurrentWorldwidePlayerConditions.Count );
      for ( int i = 0; i < CurrentWorldwidePlayerConditions.Count; i++ )
      {
         Buffer.AddDelimiterAnd( (int)CurrentWorldwidePlayerConditions[i].ConditionType );
         Buffer.AddDelimiterAnd( CurrentWorldwidePlayerConditions[i].WillExistUntilTurn );
      }
      Buffer.AddDelimiterAnd( WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairCount() );
      for ( int i = 0; i < WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairCount(); i++ )
      {
         Buffer.AddDelimiterAnd( WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairByIndex( i ).Key );
         Buffer.AddDelimiterAnd( WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairByIndex( i ).Value );
      }

      if ( !IsForNetwork )
      {
         int DynamicPartTrueCount = 0;
         for ( int j = 0; j < EnemyTypesAddedByEscalation.Length; j++ )
            if ( EnemyTypesAddedByEscalation[j] )
               DynamicPartTrueCount++;
         Buffer.AddDelimiterAnd( DynamicPartTrueCount );
         for ( int j = 0; j < EnemyTypesAddedByEscalation.Length; j++ )
            if ( EnemyTypesAddedByEscalation[j] )
               Buffer.AddDelimiterAnd( j );
      }
      if ( !IsForNetwork )
         Buffer.AddDelimiterAnd( OverlordEscalationPointsRemaining );
   }

   /// <summary>
   /// Reads back in the same order, with the disk-only tail gated on !IsFromNetwork to match. C#
   /// evaluates arguments left to right, so the condition type is read before its end turn, as
   /// written.
   /// </summary>
   private void ContinentDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion,
         int DeserializingGameVersion, bool IsFromNetwork )
   {
      int numOfCurrentThreats = InputBuffer.ReadInt32();
      for ( int i = 0; i < numOfCurrentThreats; i++ )
         MacrogameEnvironmentalThreats.Add( MacrogameEnvironmentalThreat.DeserializeFrom( InputBuffer, WorldDeserializationVersion ) );

      int countPlayerConditions = InputBuffer.ReadInt32();
      for ( int i = 0; i < countPlayerConditions; i++ )
         CurrentWorldwidePlayerConditions.Add( WorldwideOngoingConditionEntry.Create( (OngoingConditionType)( InputBuffer.ReadInt32() ), InputBuffer.ReadInt32() ) );

      int timeMapCount = InputBuffer.ReadInt32();
      for ( int i = 0; i < timeMapCount; i++ )
      {
         WorldSecondOfLastSecretMissionConclusionByChunkID.SetItemForKey( InputBuffer.ReadInt32(), InputBuffer.ReadInt64() );
      }

      if ( !IsFromNetwork )
      {
         int restoreDynamicPartTrues = InputBuffer.ReadInt32();
         // Each saved index is used directly, so it must be below the array length of 1529.
         for ( int j = 0; j < restoreDynamicPartTrues; j++ )
            EnemyTypesAddedByEscalation[InputBuffer.ReadInt32()] = true;
      }
      if ( !IsFromNetwork )
         OverlordEscalationPointsRemaining = InputBuffer.ReadInt32();
   }
   #endregion

   #region Perks and Feats

   /// <summary>
   /// Levels above the world level give None, as do levels outside the table and out-of-range
   /// indexes. Example: level 3 reads entry 2.
   /// </summary>
   public PerkType GetPerkOfLevelAndIndex( int Level, int Index )
   {
      if ( Level > this.Level ) //if this is asking for something higher than what is available, just return None
         return PerkType.None;

      int internalLevelIndex = Level - 1; //since we are serializing an array that starts at 0, and Level here starts at 1

      if ( internalLevelIndex < 0 || internalLevelIndex >= AvailablePerksByLevel.Count )
         return PerkType.None;

      List<PerkType> Possibilities = AvailablePerksByLevel[internalLevelIndex];
      if ( Index < 0 || Index >= Possibilities.Count )
         return PerkType.None;

      return Possibilities[Index];
   }

   /// <summary>
   /// Builds 16 levels, each drawing a random perk of that level twice and passing the level's list
   /// so far. A None draw is skipped, so a level can end with fewer than two perks.
   /// </summary>
   public void DoPrePlayerCreationInitialLogic()
   {
      for ( int i = 0; i < 16; i++ )
      {
         List<PerkType> ForThisLevel = new List<PerkType>();
         this.AvailablePerksByLevel.Add( ForThisLevel );
         for ( int j = 0; j < 2; j++ )
         {
            PerkType AddedType = PerkTypeData.GetRandomPerkOfLevel( Game.Instance.GameRandom, i + 1, ForThisLevel );
            if ( AddedType == PerkType.None )
               continue;
            ForThisLevel.Add( AddedType );
         }
      }
   }

   /// <summary>
   /// Draws from PermanentRandom and passes the perks already listed at that level. Levels outside
   /// the table give None.
   /// </summary>
   public PerkType GetNewPerkTypeToUnlock( int Level )
   {
      int internalLevelIndex = Level - 1; //since we are serializing an array that starts at 0, and Level here starts at 1

      // Accepts only indexes that exist in the table.
      if ( internalLevelIndex < 0 || internalLevelIndex >= this.AvailablePerksByLevel.Count )
         return PerkType.None;

      List<PerkType> Possibilities = this.AvailablePerksByLevel[internalLevelIndex];
      return PerkTypeData.GetRandomPerkOfLevel( Configuration.PermanentRandom, Level, Possibilities );
   }

   /// <summary>
   /// Adds a perk to its level's list once; a duplicate changes nothing. Outside a server it is
   /// announced when its level is within the world level, and the world is flagged for saving.
   /// </summary>
   public void UnlockNewPerk( PerkType PerkType )
   {
      PerkTypeData PerkData = PerkTypeData.Lookup[(int)PerkType];
      int internalLevelIndex = PerkData.Level - 1; //since we are serializing an array that starts at 0, and Level here starts at 1         
      if ( internalLevelIndex < 0 || internalLevelIndex > 16 )
         return;

      List<PerkType> Possibilities = this.AvailablePerksByLevel[internalLevelIndex];
      if ( !Possibilities.Contains( PerkType ) )
      {
         Possibilities.Add( PerkType );
         if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
         {
            if ( PerkData.Level <= Instance.Level )
            {
               ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "AnnounceUnlockedPerk" ), PerkData.Level, PerkData.Name ), ColorMath.LightGreen );
            }
         }
         MarkAsNeedingToBeSavedToDisk();
      }
   }
   #endregion

   #region Accessors: Misc
   public bool GetIsFeatUnlocked( FeatType FeatType )
   {
      return AvailableFeats.Contains( FeatType );
   }

   public FeatType GetFeatOfIndex( int Index )
   {
      if ( Index < 0 || Index >= AvailableFeats.Count )
         return FeatType.None;
      return AvailableFeats[Index];
   }

   /// <summary>
   /// Fixed unlock order: WaterDash, Miniature, DoubleJump, TripleJump, then None once all four are
   /// held.
   /// </summary>
   public FeatType GetNewFeatTypeToUnlock()
   {
      if ( !AvailableFeats.Contains( FeatType.WaterDash ) )
         return FeatType.WaterDash;
      if ( !AvailableFeats.Contains( FeatType.Miniature ) )
         return FeatType.Miniature;
      if ( !AvailableFeats.Contains( FeatType.DoubleJump ) )
         return FeatType.DoubleJump;
      if ( !AvailableFeats.Contains( FeatType.TripleJump ) )
         return FeatType.TripleJump;
      return FeatType.None;
   }

   /// <summary>
   /// Ignores duplicates. Otherwise it adds the feat, announces it outside a server, logs the
   /// unlock and flags the world for saving.
   /// </summary>
   public void UnlockNewFeat( FeatType FeatType )
   {
      FeatTypeData FeatData = FeatTypeData.Lookup[(int)FeatType];
      if ( !AvailableFeats.Contains( FeatType ) )
      {
         AvailableFeats.Add( FeatType );
         if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
         {
            ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "AnnounceUnlockedFeat" ), FeatData.Name ), ColorMath.LightGreen );
         }
         Configuration.WriteToWorldEventLog( "Unlocked Feat " + FeatType );
         MarkAsNeedingToBeSavedToDisk();
      }
   }
   #endregion

   #region Game End States
   /// <summary>
   /// Once the flag is set the result stays true. Otherwise the game is lost when no descriptor
   /// holds a recruited survivor, and that result is flagged for saving.
   /// </summary>
   public bool CheckForLostGame()
   {
      if ( GameHasBeenLost )
         return true;

      bool foundValid = false;
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
         if ( NPC.AllyData == null )
            continue;

         switch ( NPC.AllyData.SurvivorState )
         {
            case SurvivorState.RecruitedSurvivor:
               break;
            default:
               continue;
         }

         foundValid = true;
         break;
      }

      if ( foundValid )
      {
         return false;
      }

      GameHasBeenLost = true;
      MarkAsNeedingToBeSavedToDisk();
      return true;
   }

   /// <summary>
   /// Counts descriptors whose ally data marks a recruited survivor; the overload below also
   /// filters by class.
   /// </summary>
   public int GetTotalSurvivorPopulation()
   {
      int result = 0;
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
         if ( NPC.AllyData == null )
            continue;

         switch ( NPC.AllyData.SurvivorState )
         {
            case SurvivorState.RecruitedSurvivor:
               break;
            default:
               continue;
         }

         result ++;
      }

      return result;
   }

   public int GetTotalSurvivorPopulation( NPCClassType ClassType )
   {
      int result = 0;
      for ( int i = 0; i < Instance.NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = Instance.NPCStateDescriptors[i];
         if ( NPC.AllyData == null )
            continue;

         if ( NPC.AllyData.ClassType != ClassType )
            continue;
         switch ( NPC.AllyData.SurvivorState )
         {
            case SurvivorState.RecruitedSurvivor:
               break;
            default:
               continue;
         }

         result ++;
      }
      return result;
   }

   public int GetTotalPurificationAmplification()
   {
      int purification = 0;
      return purification;
   }

   /// <summary>
   /// This and the next three tower counters count only regions that can help the player, matched
   /// by building type.
   /// </summary>
   public int GetTotalNumberOfSwampCastles()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !checkRegion.IsCapableOfHelpingPlayer )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.SwampCastle:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   public int GetTotalNumberOfIvoryTowers()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !checkRegion.IsCapableOfHelpingPlayer )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.IvoryTower:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   public int GetTotalNumberOfColdDispersalTowers()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !checkRegion.IsCapableOfHelpingPlayer )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.ColdDispersalTransmissionTower:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   public int GetTotalNumberOfHeatDispersalTowers()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !checkRegion.IsCapableOfHelpingPlayer )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.HeatDispersalTransmissionTower:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   /// <summary>
   /// Counts regions holding an overlord token; GetCurrentOverlordedRegion returns the first of
   /// them.
   /// </summary>
   public int GetTotalNumberOfOverlordedRegions ()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !checkRegion.HasOverlordToken )
            continue;
         result ++;
      }
      return result;
   }

   public int GetTotalNumberOfDestroyedSkelebotResearchFacilities ( )
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         switch ( checkRegion.TypeData.TileType )
         {
            case WorldMapTileType.RoboticResearchFacility_Destroyed:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   /// <summary>
   /// Counts uncorrupted warp points. GetPurifiedWarpPointByIndex uses the same filter in the same
   /// order, so its index i matches the i-th one counted here.
   /// </summary>
   public int GetTotalNumberOfPurifiedWarpPoints ()
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( checkRegion.IsCorrupted )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.WarpPoint:
               break;
            default:
               continue;
         }
         result ++;
      }
      return result;
   }

   public int GetTotalNumberOfPurifiedRegions ( )
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( checkRegion.IsCorrupted )
            continue;
         
         result ++;
      }
      return result;
   }

   /// <summary>
   /// Zero-based over purified warp points in AllRegions order; an index out of range gives null.
   /// </summary>
   public Region GetPurifiedWarpPointByIndex( int Index )
   {
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( checkRegion.IsCorrupted )
            continue;
         switch ( checkRegion.TypeData.BuildingType )
         {
            case GeneralBuildingType.WarpPoint:
               break;
            default:
               continue;
         }
         if ( result == Index )
            return checkRegion;
         result ++;
      }
      return null;
   }

   /// <summary>
   /// The three evaluator helpers walk AllRegions in order. A null evaluator yields null, 0 or no
   /// change respectively.
   /// </summary>
   public Region GetFirstRegionThatMeets( Region.RegionEvaluatorDelegate Evaluator )
   {
      if ( Evaluator == null )
         return null;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !Evaluator( checkRegion ) )
            continue;
        
         return checkRegion;
      }
      return null;
   }

   public int GetCountOfRegionsThatMeet( Region.RegionEvaluatorDelegate Evaluator )
   {
      if ( Evaluator == null )
         return 0;
      int result = 0;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !Evaluator( checkRegion ) )
            continue;
        
         result ++;
      }
      return result;
   }

   /// <summary>
   /// Appends without clearing ResultList, so callers reusing a list clear it first.
   /// </summary>
   public void FillListWithRegionsThatMeet( Region.RegionEvaluatorDelegate Evaluator, List<Region> ResultList )
   {
      if ( Evaluator == null )
         return;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( !Evaluator( checkRegion ) )
            continue;
        
         ResultList.Add( checkRegion );
      }
   }
   #endregion

   #region Enemy strength scaling
   /// <summary>
   /// Starts from the turn count minus one, adds the region's outpost bonus, then turns that
   /// effective turn into a multiplier by one of two curves. The bonus is computed once per region
   /// and cached in LastEffectiveTurnIncreaseFromNearbyEvilOutposts, where -1 means not yet
   /// computed.
   /// </summary>
   public float GetWorldTurnScalingFactorForEnemyStrength( Region RegionEnemyIsIn, bool IncludeMageClassEquivalancyCheck )
   {
      float result = 1f;
      float worldSizeMultiplier = WorldSizeTurnDifficulityIncreaseMultiplierOpposite();
      float effectiveTurn = Instance.GameTurn - 1;

      if ( RegionEnemyIsIn != null )
      {
         if ( RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts == -1 )
         {
            debugNumberOfCalls_GetWorldTurnScalingFactorForEnemyStrength++;
            RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts = 0;

            int outpostsHere = 0;
            if ( RegionEnemyIsIn.TypeData.BuildingType == GeneralBuildingType.EvilOutpost )
            {
               // At 688 regions the world size multiplier is 1, so the bonus is 20 for an outpost
               // here, plus 10 times outpostsAtDistanceOne, plus 5 times outpostsAtDistanceTwo.
               RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts += Mathf.RoundToInt( 20f * worldSizeMultiplier );
               outpostsHere = 1;
            }

            int outpostsAtDistanceOne = RegionEnemyIsIn.GetNumberOfRegionsWithinDistanceThatMeet( ( Region RegionToTest ) =>
            {
               return RegionToTest.TypeData.BuildingType == GeneralBuildingType.EvilOutpost;
            }, 1 ) - outpostsHere;
            RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts += outpostsAtDistanceOne * Mathf.RoundToInt( 10f * worldSizeMultiplier );

            int outpostsAtDistanceTwo = RegionEnemyIsIn.GetNumberOfRegionsWithinDistanceThatMeet( ( Region RegionToTest ) =>
            {
               return RegionToTest.TypeData.BuildingType == GeneralBuildingType.EvilOutpost;
            }, 2 ) - outpostsAtDistanceOne;
            RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts += outpostsAtDistanceTwo * Mathf.RoundToInt( 5f * worldSizeMultiplier );
         }
         effectiveTurn += RegionEnemyIsIn.LastEffectiveTurnIncreaseFromNearbyEvilOutposts;
      }

      if ( IncludeMageClassEquivalancyCheck )
      {
         // Tiers come every 19.2 turns at 688 regions. Below tier one the multiplier rises from 1
         // toward 2; each later tier doubles it with linear steps in between, and it is fixed at
         // 16 from tier four. Example: effective turn 28.8 is halfway between 19.2 and 38.4,
         // giving 2 + 0.5 * 2 = 3.
         float turnsPerTier = 19.2f * worldSizeMultiplier;
         float tierOneTurn = turnsPerTier;
         float tierTwoTurn = turnsPerTier + turnsPerTier;
         float tierThreeTurn = turnsPerTier + turnsPerTier + turnsPerTier;
         float tierFourTurn = turnsPerTier + turnsPerTier + turnsPerTier + turnsPerTier;

         float multiplier;
         if ( effectiveTurn >= tierFourTurn )
            multiplier = 16f;
         else if ( effectiveTurn >= tierThreeTurn )
            multiplier = 8f + ( effectiveTurn - tierThreeTurn ) / ( tierFourTurn - tierThreeTurn ) * 8f;
         else if ( effectiveTurn >= tierTwoTurn )
            multiplier = 4f + ( effectiveTurn - tierTwoTurn ) / ( tierThreeTurn - tierTwoTurn ) * 4f;
         else if ( effectiveTurn >= tierOneTurn )
            multiplier = 2f + ( effectiveTurn - tierOneTurn ) / ( tierTwoTurn - tierOneTurn ) * 2f;
         else
            multiplier = 1f + effectiveTurn / tierOneTurn * 1f;

         result = multiplier;
         if ( result < 1f )
            result = 1f;

         // Featherweight multiplies values above 1 by 1.5 and then everything by 0.8, so 3 becomes
         // 3.6. Apprentice uses 1.1 then 0.9. Every other level only multiplies values above 1 by
         // 1.15.
         switch ( Instance.CurrentCombatDifficulty )
         {
            case CombatDifficultyLevel.d1_Featherweight:
               if ( result > 1f )
                  result *= 1.5f;
               result *= 0.8f;
               break;
            case CombatDifficultyLevel.d2_Apprentice:
               if ( result > 1f )
                  result *= 1.1f;
               result *= 0.9f;
               break;
            case CombatDifficultyLevel.d3_Adept:
            case CombatDifficultyLevel.d4_Skilled:
            case CombatDifficultyLevel.d5_Hero:
            case CombatDifficultyLevel.d6_MasterHero:
            case CombatDifficultyLevel.d7_TheChosenOne:
               if ( result > 1f )
                  result *= 1.15f;
               break;
         }

         // RobotHackingEscape regions cut the result to 40%, in either curve.
         if ( RegionEnemyIsIn != null && RegionEnemyIsIn.SpecialStatus == RegionSpecialStatus.RobotHackingEscape )
            result *= 0.4f;
      }
      else
      {
         // Linear curve: the base and per-turn slope depend on difficulty, and the slope is scaled
         // by 688 divided by the region count. Example on Adept with 688 regions at turn 21: 0.5 +
         // 0.025 * 20 * 1 = 1.0.
         float increasePerTurn = 0.025f;
         switch ( Instance.CurrentCombatDifficulty )
         {
            case CombatDifficultyLevel.d1_Featherweight:
               increasePerTurn = 0.01f;
               result = 0.3f;
               break;
            case CombatDifficultyLevel.d2_Apprentice:
               increasePerTurn = 0.02f;
               result = 0.4f;
               break;
            case CombatDifficultyLevel.d3_Adept:
               result = 0.5f;
               break;
            case CombatDifficultyLevel.d4_Skilled:
               increasePerTurn = 0.03f;
               result = 0.6f;
               break;
            case CombatDifficultyLevel.d5_Hero:
               increasePerTurn = 0.035f;
               result = 0.7f;
               break;
            case CombatDifficultyLevel.d6_MasterHero:
               increasePerTurn = 0.04f;
               result = 0.8f;
               break;
            case CombatDifficultyLevel.d7_TheChosenOne:
               increasePerTurn = 0.05f;
               result = 0.9f;
               break;
         }

         float worldSizeIncreaseMultiplier = WorldSizeTurnDifficulityIncreaseMultiplier();
         result += increasePerTurn * effectiveTurn * worldSizeIncreaseMultiplier;

         if ( RegionEnemyIsIn != null && RegionEnemyIsIn.SpecialStatus == RegionSpecialStatus.RobotHackingEscape )
            result *= 0.4f;
      }
      return result;
   }

   /// <summary>
   /// Example: 344 regions give 2 and 688 give 1. The result never goes below 0.1, which is reached
   /// at 6880 regions.
   /// </summary>
   public float WorldSizeTurnDifficulityIncreaseMultiplier()
   {
      float result = 688f / AllRegions.Count;
      if ( result < 0.1f )
         result = 0.1f;
      return result;
   }

   /// <summary>
   /// Inverse of the multiplier above, with no floor: 344 regions give 0.5.
   /// </summary>
   public float WorldSizeTurnDifficulityIncreaseMultiplierOpposite()
   {
      float result = AllRegions.Count / 688f;
      return result;
   }
   #endregion

   #region Players and NPC positions
   /// <summary>
   /// Counts accounts that are both connected and controlling an entity.
   /// </summary>
   public int GetNumberOfPlayersInGame()
   {
      int result = 0;
      for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
      {
         PlayerAccount account = Instance.AllPlayerAccounts[i];
         if ( !account.DoNotReferenceOnClient_IsConnected )
            continue;
         if ( account.CurrentlyControlledEntity == null )
            continue;
         result++;
      }
      return result;
   }

   public bool GetAreThereAnyNPCAlliesOnMissionAt( int X, int Y )
   {
      return GetAreThereAnyNPCAlliesOnMissionAt( X, Y, -1 );
   }

   /// <summary>
   /// Counts any ally whose state is not NotSurvivor, UnrecruitedSurvivor or
   /// RecruitedButDeadSurvivor. An NPC can exclude itself by ID; the shorter overload passes -1,
   /// which no issued entity ID equals since counters start at 1.
   /// </summary>
   public bool GetAreThereAnyNPCAlliesOnMissionAt( int X, int Y, long DoNotCountThisNPCID )
   {
      for ( int i = 0; i < NPCStateDescriptors.Count; i++ )
      {
         NPCStateDescriptor NPC = NPCStateDescriptors[i];
         if ( NPC.AllyData == null )
            continue;

         switch ( NPC.AllyData.SurvivorState )
         {
            case SurvivorState.NotSurvivor:
            case SurvivorState.UnrecruitedSurvivor:
            case SurvivorState.RecruitedButDeadSurvivor:
               continue;
         }

         if ( NPC.AllyData.WorldMapLocation.X != X )
            continue;
         if ( NPC.AllyData.WorldMapLocation.Y != Y )
            continue;
         if ( NPC.Entity != null && NPC.Entity.PrimaryKeyID == DoNotCountThisNPCID )
            continue;

         return true;
      }
      return false;
   }

   /// <summary>
   /// Returns the first region with an overlord token, or null.
   /// </summary>
   public Region GetCurrentOverlordedRegion()
   {
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         if ( AllRegions[i].HasOverlordToken )
            return AllRegions[i];
      }
      return null;
   }

   /// <summary>
   /// Negative once the emergence turn has passed.
   /// </summary>
   public int GetNumberOfTurnsUntilOverlordEmerges()
   {
      return Instance.CurrentStrategicDifficulty.TurnOverlordEmerges - Instance.GameTurn;
   }

   /// <summary>
   /// Nearest uncorrupted warp point by Manhattan distance. Ties keep the earlier region in list
   /// order.
   /// </summary>
   public Region FindNearestOpenWarpRegionToPoint( ZenmevelPoint Pt )
   {
      Region nearest = null;
      int nearestDistance = 100000000;
      for ( int i = 0; i < AllRegions.Count; i++ )
      {
         Region checkRegion = AllRegions[i];
         if ( checkRegion.TypeData.BuildingType != GeneralBuildingType.WarpPoint )
            continue;
         if ( checkRegion.IsCorrupted )
            continue;

         int distance = Mat.ManhattanDistance( Pt.X, Pt.Y, checkRegion.WorldMapCoordinateX, checkRegion.WorldMapCoordinateY );
         if ( nearest == null || distance < nearestDistance )
         {
            nearest = checkRegion;
            nearestDistance = distance;
         }
      }
      return nearest;
   }
   #endregion

   #region Tutorial
   /// <summary>
   /// Turn 1 asks first for an ally on a city block and then for one on farmland; turn 2 asks for a
   /// clinic to be built. Any other turn, or a step already met, returns the requirement with its
   /// created defaults.
   /// </summary>
   public TutorialRequirementSet GetCurrentTutorialRequirement()
   {
      TutorialRequirementSet requirement = TutorialRequirementSet.Create();
      switch ( Instance.GameTurn )
      {
         case 1:
            if ( Instance.GetFirstRegionThatMeets( ( Region RegionToEvaluate ) =>
               {
                  if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.AbandonedTownCityBlock )
                     return false;
                  if ( !Instance.GetAreThereAnyNPCAlliesOnMissionAt( RegionToEvaluate.WorldMapCoordinateX, RegionToEvaluate.WorldMapCoordinateY ) )
                     return false;
                  return true;
               } ) == null )
            {
               requirement.TileType = WorldMapTileType.AbandonedTownCityBlock;
               requirement.DispatchType = DispatchMissionType.RallySurvivors;
               requirement.WhyYouCannotDoOtherDispatchLocaKey = "CannotDispatch_MustMoveNPCToClinicBuildSite";
               requirement.WhyYouCannotGoSideviewLocaKey = "CannotEnterTile_MustMoveNPCToClinicBuildSite";
               requirement.RegionOverlayLocaKey = "PotentialClinicSite";
               requirement.MessageLogLocaKey = "TutorialMessageLog_MustMoveNPCToClinicBuildSite";
            }
            else if ( Instance.GetFirstRegionThatMeets( ( Region RegionToEvaluate ) =>
               {
                  if ( RegionToEvaluate.TypeData.TileType != WorldMapTileType.GrasslandFarmland )
                     return false;
                  if ( !Instance.GetAreThereAnyNPCAlliesOnMissionAt( RegionToEvaluate.WorldMapCoordinateX, RegionToEvaluate.WorldMapCoordinateY ) )
                     return false;
                  return true;
               } ) == null )
            {
               requirement.TileType = WorldMapTileType.GrasslandFarmland;
               requirement.DispatchType = DispatchMissionType.RallySurvivors;
               requirement.WhyYouCannotDoOtherDispatchLocaKey = "CannotDispatch_MustMoveNPCToFarmland";
               requirement.WhyYouCannotGoSideviewLocaKey = "CannotEnterTile_MustMoveNPCToFarmland";
               requirement.RegionOverlayLocaKey = "WorkFarmHere";
               requirement.MessageLogLocaKey = "TutorialMessageLog_MustMoveNPCToFarmland";
            }
            break;
         case 2:
            if ( Instance.GetFirstRegionThatMeets( ( Region RegionToEvaluate ) =>
               {
                  return RegionToEvaluate.TypeData.TileType == WorldMapTileType.AbandonedTownClinic;
               } ) == null )
            {
               requirement.TileType = WorldMapTileType.AbandonedTownCityBlock;
               requirement.DispatchType = DispatchMissionType.ConvertRegionToAbandonedTownClinic;
               requirement.WhyYouCannotDoOtherDispatchLocaKey = "CannotDispatch_MustBuildClinic";
               requirement.WhyYouCannotGoSideviewLocaKey = "CannotEnterTile_MustBuildClinic";
               requirement.RegionOverlayLocaKey = "BuildClinicHere";
               requirement.MessageLogLocaKey = "TutorialMessageLog_MustBuildClinic";
            }
            break;
      }
      return requirement;
   }
   #endregion

   #region NPC Displacement
   /// <summary>
   /// Runs two pathfinds over uncorrupted regions that are neither impasses nor warp points:
   /// distance from the NPC into WorkingInt, and distance from the overlord region, or (0,0) when
   /// none, into WorkingInt2. Candidates reachable from both and not occupied by an ally are sorted
   /// nearest the NPC first, with ties going to the one farthest from the overlord. The first
   /// candidate whose tile type is not avoided becomes the NPC's location; if none qualifies, the
   /// NPC stays put.
   /// </summary>
   public void DisplaceNPC( NPCStateDescriptor NPC, WorldMapTileType[] TileTypesToAvoid )
   {
      Region npcRegion = NPC.GetWorldMapLocationRegion();


      Region.FlexibleSetDistanceByPathfinding( npcRegion,
         ( Region RegionToProcess ) =>
         {
            if ( RegionToProcess.IsCorrupted )
               return false;
            switch ( RegionToProcess.TypeData.BuildingType )
            {
               case GeneralBuildingType.Impasse:
               case GeneralBuildingType.WarpPoint:
                  return false;
            }

            return true;
         },
         ( Region RegionToProcess ) =>
         {
            return 1;
         },
         ( Region RegionToProcess ) =>
         {
            return RegionToProcess.WorkingInt;
         },
         ( Region RegionToProcess, int NewWorkingDistance ) =>
         {
            RegionToProcess.WorkingInt = NewWorkingDistance;
         }
         );

      Region overlordedRegion = Instance.GetCurrentOverlordedRegion();
      if ( overlordedRegion == null )
         overlordedRegion = Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( 0, 0 );
      Region.FlexibleSetDistanceByPathfinding( overlordedRegion,
         ( Region RegionToProcess ) =>
         {
            if ( RegionToProcess.IsCorrupted )
               return false;
            switch ( RegionToProcess.TypeData.BuildingType )
            {
               case GeneralBuildingType.Impasse:
               case GeneralBuildingType.WarpPoint:
                  return false;
            }

            return true;
         },
         ( Region RegionToProcess ) =>
         {
            return 1;
         },
         ( Region RegionToProcess ) =>
         {
            return RegionToProcess.WorkingInt2;
         },
         ( Region RegionToProcess, int NewWorkingDistance ) =>
         {
            RegionToProcess.WorkingInt2 = NewWorkingDistance;
         }
         );
         
      tempRegionList_DisplaceNPC.Clear();
      for ( int i = 0; i < Instance.AllRegions.Count; i++ )
      {
         Region TestRegion = Instance.AllRegions[i];
         if ( TestRegion.WorkingInt == -1 || TestRegion.WorkingInt2 == -1 )
            continue;

         if ( Instance.GetAreThereAnyNPCAlliesOnMissionAt( TestRegion.WorldMapCoordinateX, TestRegion.WorldMapCoordinateY ) )
            continue;  //this way we don't repeatedly try to move an NPC into the same already-occupied position
         
         tempRegionList_DisplaceNPC.Add( TestRegion );
      }

      tempRegionList_DisplaceNPC.Sort( ( Left, Right ) =>
      {
         if ( Left.WorkingInt != Right.WorkingInt )
            return Left.WorkingInt.CompareTo( Right.WorkingInt );
         else
            return Right.WorkingInt2.CompareTo( Left.WorkingInt2 ); //note the right and left split up
      });

      if ( tempRegionList_DisplaceNPC.Count > 0 )
      {
         Region foundDest = null;
         for ( int i = 0; i < tempRegionList_DisplaceNPC.Count; i++ )
         {
            Region pot = tempRegionList_DisplaceNPC[i];
            if ( TileTypesToAvoid != null && ZenmevelArrayMethods.Contains<WorldMapTileType>( TileTypesToAvoid, pot.TypeData.TileType ) )
               continue;
            foundDest = pot;
            break;
         }
         if ( foundDest != null )
            NPC.AllyData.WorldMapLocation = foundDest.GetWorldCoordinatesAsZenmevelPoint();
      }
      tempRegionList_DisplaceNPC.Clear();
   }

   /// <summary>
   /// Returns a localization key explaining why the move is refused, or an empty string when the
   /// move is allowed.
   /// </summary>
   public string GetErrorLocaKeyPreventingConfirmationOfNPCMoveOrder( Region TargetRegion )
   {
      if ( Instance.GetCurrentOverlordedRegion() == TargetRegion )
         return "MovingNPC_CannotMoveNPCHere_Overlord";

      NPCStateDescriptor existing = TargetRegion.GetNPCHereOrNull();
      if ( existing != null )
      {
         if ( existing.Entity.PrimaryKeyID == Instance.MovingNPCID )
            return "MovingNPC_CannotMoveNPCHere_StartingPosition";
         else
            return "MovingNPC_CannotMoveNPCHere_AnotherNPCHere";
      }

      return "";
   }
   #endregion

   #region Overlord monster spell power
   /// <summary>
   /// Example: turn 10 with 2 ivory towers gives 10 - (2 - 20) = 28 before the difficulty
   /// multiplier. The raw number is raised to 1 if it falls below.
   /// </summary>
   public int GetCurrentOverlordSpellPower()
   {
      int RawNumber = Instance.GameTurn;
      int IvoryTowerPower = Instance.GetTotalNumberOfIvoryTowers();
      RawNumber -= IvoryTowerPower - 20;

      if ( RawNumber < 1 ) RawNumber = 1;//no negatives obviously, and also we don't want divide by zeros

      FInt difficuly = Instance.CurrentStrategicDifficulty.OverlordSpellPowerMultiplier;

      return ( RawNumber * difficuly ).IntValue;
   }
   #endregion

   public void AddMercenaryCoinToGlobalCounter ( )
   {
      MercenaryCoinGlobalCounter ++;
   }

   /// <summary>
   /// Returns 4, 6, 8 and 10 in turn as each is passed, then -1 from turn 10 on.
   /// </summary>
   public int GetTurnNextPreOverlordMonsterArrives()
   {
      if ( Instance.GameTurn < 4 ) return 4;
      if ( Instance.GameTurn < 6 ) return 6;
      if ( Instance.GameTurn < 8 ) return 8;
      if ( Instance.GameTurn < 10 ) return 10;
      return -1;
   }

   /// <summary>
   /// Turns until the next lair spawn after the overlord emerges, or -1 before it does. Example:
   /// emergence at 30, interval 5, testing turn 37 gives remainder 7 and 5 - 2 = 3. On an exact
   /// multiple it returns the full interval rather than 0.
   /// </summary>
   public int GetNumberOfTurnsFromXForNextPostOverlordLairSpawn( int TurnNumberToTest )
   {
      int remainder = TurnNumberToTest - Instance.CurrentStrategicDifficulty.TurnOverlordEmerges;
      if ( remainder < 0 )
         return -1;
      return Instance.CurrentStrategicDifficulty.LairPostOverlordSpawnIntervalInTurns - ( remainder % Instance.CurrentStrategicDifficulty.LairPostOverlordSpawnIntervalInTurns );
   }

   /// <summary>
   /// One method both writes and reads, choosing per field on IsWritingInsteadOfReading, so the
   /// order is the same on both ends. The writer leads with 0, and a reader that sees -1 logs a
   /// warning and stops. Readers clear and refill lists, while regions and NPC descriptors are
   /// updated in place through ApplyResyncData.
   /// </summary>
   public void HandleResyncData( WorldResyncData Result, bool IsWritingInsteadOfReading )
   {
      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.Add( 0 );
      }
      else
      {
         int validity = Result.InputBuffer.ReadInt32();
         if ( validity == -1 )
         {
            ZenmevelDebugging.ZenmevelDebugLog( "Warning: received an empty WorldResyncData", Verbosity.Displayed );
            return;
         }
      }

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( AllRegions.Count );
         for ( int i = 0; i < AllRegions.Count; i++ )
            AllRegions[i].HandleResyncData( Result, IsWritingInsteadOfReading );
      }
      else
      {
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            Region.ApplyResyncData( Result, AllRegions );
      }

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( AllWorldMapMonsters.Count );
         for ( int i = 0; i < AllWorldMapMonsters.Count; i++ )
         {
            Result.OutputBuffer.AddDelimiter();
            AllWorldMapMonsters[i].SerializeTo( Result.OutputBuffer, true );
         }
      }
      else
      {
         // Monsters are parsed with WORLD_SERIALIZATION_VERSION and added here directly after the
         // list is cleared.
         AllWorldMapMonsters.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            AllWorldMapMonsters.Add( WorldMapMonster.DeserializeFrom( Result.InputBuffer, WORLD_SERIALIZATION_VERSION, true ) );
      }

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( AvailableFeats.Count );
         for ( int i = 0; i < AvailableFeats.Count; i++ )
            Result.OutputBuffer.AddDelimiterAnd( (int)AvailableFeats[i] );
      }
      else
      {
         AvailableFeats.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            AvailableFeats.Add( (FeatType)Result.InputBuffer.ReadInt32() );
      }

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( AvailablePerksByLevel.Count );

         for ( int i = 0; i < AvailablePerksByLevel.Count; i++ )
         {
            Result.OutputBuffer.AddDelimiterAnd( AvailablePerksByLevel[i].Count );
            for ( int j = 0; j < AvailablePerksByLevel[i].Count; j++ )
               Result.OutputBuffer.AddDelimiterAnd( (int)AvailablePerksByLevel[i][j] );
         }
      }
      else
      {
         AvailablePerksByLevel.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
         {
            AvailablePerksByLevel.Add( new List<PerkType>() );
            int subcount = Result.InputBuffer.ReadInt32();
            for ( int j = 0; j < subcount; j++ )
               AvailablePerksByLevel[i].Add( (PerkType)Result.InputBuffer.ReadInt32() );
         }
      }

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( (int)CurrentCombatDifficulty );
      else
         CurrentCombatDifficulty = (CombatDifficultyLevel)Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( CurrentEscalation );
      else
         CurrentEscalation = Result.InputBuffer.ReadInt32();

      // Uses the backing field, so a resync does not pass through the 0..100 clamp.
      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( currentMorale );
      else
         currentMorale = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( (int)CurrentStrategicDifficulty.Type );
      else
         CurrentStrategicDifficulty = StrategicDifficultyLevelData.Lookup[(int)Result.InputBuffer.ReadInt32()];

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( CurrentWorldwidePlayerConditions.Count );
         for ( int i = 0; i < CurrentWorldwidePlayerConditions.Count; i++ )
         {
            Result.OutputBuffer.AddDelimiterAnd( (int)CurrentWorldwidePlayerConditions[i].ConditionType );
            Result.OutputBuffer.AddDelimiterAnd( CurrentWorldwidePlayerConditions[i].WillExistUntilTurn );
         }
      }
      else
      {
         CurrentWorldwidePlayerConditions.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            CurrentWorldwidePlayerConditions.Add( WorldwideOngoingConditionEntry.Create( (OngoingConditionType)Result.InputBuffer.ReadInt32(), Result.InputBuffer.ReadInt32() ) );
      }

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( EncounteredEnemyTypes.Count );
         for ( int i = 0; i < EncounteredEnemyTypes.Count; i++ )
            Result.OutputBuffer.AddDelimiterAnd( (int)EncounteredEnemyTypes[i] );
      }
      else
      {
         EncounteredEnemyTypes.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
               EncounteredEnemyTypes.Add( (GameEntityType)Result.InputBuffer.ReadInt32() );
      }

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( GameHasBeenLost );
      else
         GameHasBeenLost = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( GameTurn );
      else
         GameTurn = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd(HasDemonaicaBeenKilled);
      else
         HasDemonaicaBeenKilled = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasFanzaraBeenKilled );
      else
         HasFanzaraBeenKilled = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasLilithBeenKilled );
      else
         HasLilithBeenKilled = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasOblivionCrystalBeenSmashed );
      else
         HasOblivionCrystalBeenSmashed = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasVorggaBeenKilled );
      else
         HasVorggaBeenKilled = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasWordrakBeenKilled );
      else
         HasWordrakBeenKilled = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HasWorldMapEverBeenVisited );
      else
         HasWorldMapEverBeenVisited = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( HighestAvailableMageClassTier );
      else
         HighestAvailableMageClassTier = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( IsQuickStartWorld );
      else
         IsQuickStartWorld = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( IsTestWorld );
      else
         IsTestWorld = Result.InputBuffer.ReadBool();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( (int)LowestCombatDifficulty );
      else
         LowestCombatDifficulty = (CombatDifficultyLevel)Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( (int)LowestStrategicDifficulty );
      else
         LowestStrategicDifficulty = (StrategicDifficultyLevel)Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( MercenaryCoinGlobalCounter );
      else
         MercenaryCoinGlobalCounter = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( NextAttackAtEscalation );
      else
         NextAttackAtEscalation = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( NPCStateDescriptors.Count );
         for ( int i = 0; i < NPCStateDescriptors.Count; i++ )
            NPCStateDescriptors[i].HandleResyncData( Result, IsWritingInsteadOfReading );
      }
      else
      {
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            NPCStateDescriptor.ApplyResyncData( Result, NPCStateDescriptors );
      }

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( NumberOfTurnsOverlordIsLockedDown );
      else
         NumberOfTurnsOverlordIsLockedDown = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( OverlordEscalationPointsRemaining );
      else
         OverlordEscalationPointsRemaining = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( StockpiledFood );
      else
         StockpiledFood = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( StockpiledScrap );
      else
         StockpiledScrap = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
      {
         Result.OutputBuffer.AddDelimiterAnd( TriggeredRandomEventTypes.Count );
         for ( int i = 0; i < TriggeredRandomEventTypes.Count; i++ )
            Result.OutputBuffer.AddDelimiterAnd( (int)TriggeredRandomEventTypes[i] );
      }
      else
      {
         TriggeredRandomEventTypes.Clear();
         int count = Result.InputBuffer.ReadInt32();
         for ( int i = 0; i < count; i++ )
            TriggeredRandomEventTypes.Add( (RandomWorldEventType)Result.InputBuffer.ReadInt32() );
      }

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( TurnsSinceLastOverlordSpell );
      else
         TurnsSinceLastOverlordSpell = Result.InputBuffer.ReadInt32();

      if ( IsWritingInsteadOfReading )
         Result.OutputBuffer.AddDelimiterAnd( WorldLevel );
      else
         WorldLevel = Result.InputBuffer.ReadInt32();
   }
}
