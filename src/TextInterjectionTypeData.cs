/*
 * Keeps per-type settings for text interjections in a 130-slot lookup table, and loads each type's
 * entries from XML files the first time they are asked for. The constructor sets the flags from a
 * switch on the type, and Initialize must run before Lookup is used so each slot holds an object.
 * GetRandomEntry and GetEntryByFilename both start loading from the English folder named after the
 * type. One-liner types turn each line element into its own entry, while the other types make one
 * multi-page entry per file. Sequential types track each player's progress in that player's
 * EncounteredSequentialInterjectionTypes list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class TextInterjectionTypeData
{
    public TextInterjectionType Type;
    /// <summary>
    /// Filled only by ReadEntriesFromSubdirectory, in file order and then line order, and empty
    /// until the first lookup.
    /// </summary>
    private readonly List<TextInterjectionEntry> Entries = new List<TextInterjectionEntry>();
    /// <summary>
    /// When true, each line element in a file becomes a separate single-page entry instead of the
    /// file becoming one multi-page entry.
    /// </summary>
    private bool IsAlwaysOneLiner = false;
    public bool IsOneTimePerPlayer = false;
    public bool UseTargetNameAsFirstStringFormatParameter = false;
    /// <summary>
    /// When true, GetRandomEntry steps through entries in order per player instead of picking at
    /// random.
    /// </summary>
    public bool PlaysSequentiallyOnlyOncePerPlayer = false;
    public bool ShouldLogVisitedChunk = true;
    public bool CanTextScrollingBeSpedUp = true;
    public AchievementType TriggersAchievement = AchievementType.None;
    public int NumberOfTimesToSkipBetweenShowings = 0;
    /// <summary>
    /// Reset to 0 for every created type by ClearWorldData; nothing else in this class changes it.
    /// </summary>
    public int World_NumberOfTimesSkippedForLocalPlayers = 0;
    /// <summary>
    /// Set before loading begins, so a missing folder or unreadable files are not retried on later
    /// lookups.
    /// </summary>
    private bool HasReadEntries = false;

    /// <summary>
    /// Initialize fills slots 0 to 129, each with the type whose integer value equals the index.
    /// </summary>
    public static TextInterjectionTypeData[] Lookup = new TextInterjectionTypeData[130];
    private static bool HasInitialized = false;

    public TextInterjectionTypeData(TextInterjectionType Type)
    {
        this.Type = Type;
        // Cases only adjust flags. Types whose case just breaks keep the defaults: chunk logging
        // on, scroll speed-up allowed, no achievement, no skip count, random selection and one
        // entry per file.
        switch (this.Type)
        {
            case TextInterjectionType.None:
            case TextInterjectionType.DeprecatedDoNotRemove_NewStrategicOverviewStuff_Turn17_IvoryTowers:
            case TextInterjectionType.DeprecatedDoNotRemove_NewStrategicOverviewStuff_Turn29_FindMana:
            case TextInterjectionType.Length:
                break;
            case TextInterjectionType.KilledFanzara:
                TriggersAchievement = AchievementType.KillFanzara;
                break;
            case TextInterjectionType.KilledLilith:
                TriggersAchievement = AchievementType.KillLilith;
                break;
            case TextInterjectionType.KilledVorgga:
                TriggersAchievement = AchievementType.KillVorgga;
                break;
            case TextInterjectionType.KilledWordrak:
                TriggersAchievement = AchievementType.KillWordrak;
                break;
            case TextInterjectionType.OpeningOverlordConversation:
            case TextInterjectionType.OpeningNewPlayerConversationWithSelfInArmory:
            case TextInterjectionType.SmashedOblivionCrystalMass:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn8_LevelUpTowers:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn11_FindScrap:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn14_AmpTowers:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn20_ColdTowers:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn23_LevelUpTowers:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn26_SkelebotResearchFacilities:
            case TextInterjectionType.TurnJustStarted_Turn2_RebuildFarm:
            case TextInterjectionType.TurnJustStarted_TurnBeforeOverlordEmerges_GetAway:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn3_GeneralHelp:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn5_MonsterStrengthsFromPurifying:
            case TextInterjectionType.NewStrategicOverviewStuff_Turn4_WorldMapMonsters:
                break;
            case TextInterjectionType.JustReachedWorldMap_Turn1_ConvertTileToClinic:
                IsOneTimePerPlayer = true;
                break;
            case TextInterjectionType.EnteringSpecialBuildingRegion:
            case TextInterjectionType.EnteringDestroyedSpecialBuildingRegion:
            case TextInterjectionType.EnteringSkelebotResearchFacilityRegion:
            case TextInterjectionType.EnteringStratosphericCitadelRegion:
            case TextInterjectionType.EnteringLevelUpTowerRegion:
            case TextInterjectionType.EnteringCavernRegion:
            case TextInterjectionType.EnteringIceAgeRegion:
            case TextInterjectionType.EnteringEvilOutpostRegion:
            case TextInterjectionType.EnteringThawingRegion:
            case TextInterjectionType.EnteringEnemyImpasseRegion:
            case TextInterjectionType.EnteringDesertRegion:
            case TextInterjectionType.EnteringPyramidRegion:
            case TextInterjectionType.EnteringCraggyHighlandsRegion:
            case TextInterjectionType.EnteringGrasslandRegion:
            case TextInterjectionType.EnteringFutureJunkyardRegion:
            case TextInterjectionType.EnteringAbandonedSkelebotFactoryRegion:
            case TextInterjectionType.EnteringLavaFlatsRegion:
            case TextInterjectionType.EnteringOceanShallowsRegion:
            case TextInterjectionType.EnteringAbandonedTownRegion:
            case TextInterjectionType.EnteringSwampRegion:
            case TextInterjectionType.EnteringDeciduousForestRegion:
            case TextInterjectionType.EnteringEvergreenForestRegion:
            case TextInterjectionType.EnteringTheDeepTownRegion:
            case TextInterjectionType.EnteringOverlordKeepFirstOpenAirFreefall:
                // Region-entry types get single-line entries shown in order per player; after a
                // player has seen them all, the last one repeats.
                PlaysSequentiallyOnlyOncePerPlayer = true;
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.FirstTimeTakingColdDamageInRegion:
            case TextInterjectionType.FirstTimeTakingHeatDamageInRegion:
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.VanquishedElder:
                TriggersAchievement = AchievementType.DefeatElder;
                // Boss victories grant their achievement, skip chunk logging and are shown as
                // sequential one-liners.
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.VanquishedFanzara:
                TriggersAchievement = AchievementType.DefeatFanzara;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.VanquishedLilith:
                TriggersAchievement = AchievementType.DefeatLilith;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.VanquishedVorgga:
                TriggersAchievement = AchievementType.DefeatVorgga;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.VanquishedWordrak:
                TriggersAchievement = AchievementType.DefeatWordrak;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.FightElder:
            case TextInterjectionType.FightElderUnexpected:
            case TextInterjectionType.FightFanzara:
            case TextInterjectionType.FightFanzaraUnexpected:
            case TextInterjectionType.FightLilith:
            case TextInterjectionType.FightLilithUnexpected:
            case TextInterjectionType.FightVorgga:
            case TextInterjectionType.FightVorggaUnexpected:
            case TextInterjectionType.FightWordrak:
            case TextInterjectionType.FightWordrakUnexpected:
                // Fight openers use the same sequential one-liner setup as the victories, but
                // grant no achievement.
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                PlaysSequentiallyOnlyOncePerPlayer = true;
                break;
            case TextInterjectionType.FightOverlordDemonaicaFirstFinalFight:
            case TextInterjectionType.FightOverlordDemonaicaFirstSecondFight:
            case TextInterjectionType.FightOverlordDemonaicaFirstThirdFight:
            case TextInterjectionType.VanquishedOverlordDemonaicaFirstFinalFight:
            case TextInterjectionType.VanquishedOverlordDemonaicaSecondFinalFight:
            case TextInterjectionType.VanquishedOverlordDemonaicaThirdFinalFight:
                break;
            case TextInterjectionType.MercenaryArrival:
            case TextInterjectionType.MercenaryDeparture:
            case TextInterjectionType.GotPieceOfEquipment:
            case TextInterjectionType.AttackedAnInvincibleWindstormGenerator:
            case TextInterjectionType.SkelebotHackingFailed:
            case TextInterjectionType.SkelebotHackingSuccess:
            case TextInterjectionType.AlreadyHaveAMercenaryFollowingYou:
            case TextInterjectionType.NotEnoughCoinsForCallingMercenaries:
            case TextInterjectionType.EnteringActiveTotemBlockade1:
            case TextInterjectionType.EnteringActiveTotemBlockade2:
            case TextInterjectionType.EnteringActiveTotemBlockade3:
            case TextInterjectionType.EnteringActiveTotemBlockade4:
            case TextInterjectionType.NoMercenariesAllowedAfterOblivionSmash:
            case TextInterjectionType.EnteringActiveOblivionCrystalBlockade:
            case TextInterjectionType.SwitchesComplete:
            case TextInterjectionType.SkelebotHackingStarted:
            case TextInterjectionType.PlayerHasDiedWhenItCostsAStrategicTurn:
                // One-liners chosen at random on each showing, without chunk logging.
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.VanquishedElderAfterDemonaicaDeath:
            case TextInterjectionType.VanquishedElderAfterOblivionSmash:
                // Grants the same Elder achievement as VanquishedElder, but selection is random
                // rather than sequential.
                TriggersAchievement = AchievementType.DefeatElder;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.VanquishedLilithAfterOblivionSmash:
                TriggersAchievement = AchievementType.DefeatLilith;
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.TriedToEnterImpasse_DeepTown:
            case TextInterjectionType.TriedToEnterImpasse_LavaTower:
            case TextInterjectionType.TriedToEnterImpasse_ThawingTower:
            case TextInterjectionType.TriedToEnterImpasse_SkelebotTower:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                IsOneTimePerPlayer = true;
                break;
            case TextInterjectionType.CanReturnToSmashOblivionCrystal:
            case TextInterjectionType.CanReturnToKillDemonaica:
            case TextInterjectionType.CanReturnForMageClassTier4Now:
            case TextInterjectionType.CanReturnForMageClassTier3Now:
            case TextInterjectionType.StratosphericCitadelsNeedSmashingOneMore:
            case TextInterjectionType.StratosphericCitadelsNeedSmashingTwo:
            case TextInterjectionType.CanReturnForMageClassTier5Now:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                // NumberOfTimesToSkipBetweenShowings is 5 for these types and 1 for the tier 2
                // case below; every other type keeps 0.
                NumberOfTimesToSkipBetweenShowings = 5;
                break;
            case TextInterjectionType.CanReturnForMageClassTier2Now:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                NumberOfTimesToSkipBetweenShowings = 1;
                break;
            case TextInterjectionType.FirstTimeNearWindstormGenerator:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                IsOneTimePerPlayer = true;
                break;
            case TextInterjectionType.FirstTimePickedUpPerkToken:
            case TextInterjectionType.FirstTimePickedUpLootFromChest:
            case TextInterjectionType.FirstTimeSpellBlockedByEnemy:
                ShouldLogVisitedChunk = false;
                // Stated explicitly but equal to the default, so each file stays one multi-page
                // entry.
                IsAlwaysOneLiner = false;
                IsOneTimePerPlayer = true;
                break;
            case TextInterjectionType.FirstTimeNearDestructionOfWindstormGenerator:
            case TextInterjectionType.FirstTimeAttackedFloatingSlimeMassAtWrongTime:
            case TextInterjectionType.FirstTimeAttackedSteamCannonInWrongPlace:
            case TextInterjectionType.FirstTimeAttackedAurochWarriorInWrongPlace:
            case TextInterjectionType.FirstTimeAttackedSteamshipInWrongPlace:
            case TextInterjectionType.FirstTimeAttackedElephantSnailAtWrongTime:
            case TextInterjectionType.FirstTimeAttackedC4FlierWhenMovingTooSlow:
            case TextInterjectionType.FirstTimeAttackedAirSuperiorityPlatformInWrongPlace:
            case TextInterjectionType.FirstTimeAttackedArmoredGolemDirectly:
            case TextInterjectionType.FirstTimeAttackedJellyfishWithWrongWeapon:
            case TextInterjectionType.FirstTimeAttackedLandsharkWithWrongWeapon:
            case TextInterjectionType.FirstTimeAttackedBubbleMassWithWrongWeapon:
            case TextInterjectionType.FirstTimeAttackedLeaperCrabWithWrongWeapon:
            case TextInterjectionType.FirstTimeAttackedSphinxWithWrongWeapon:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                IsOneTimePerPlayer = true;
                // These first-time hints also turn off speeding up the text scroll.
                CanTextScrollingBeSpedUp = false;
                break;
            case TextInterjectionType.ResistanceMemberKilledByOverlord:
            case TextInterjectionType.ResistanceMemberKilledByInfighting:
            case TextInterjectionType.ResistanceMemberWoundedByInfighting:
            case TextInterjectionType.ResistanceMemberDiedFromShelterRoll:
            case TextInterjectionType.ResistanceMemberWoundedFromShelterRoll:
            case TextInterjectionType.ResistanceMemberKilledByWorldMapMonster:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                // These types set UseTargetNameAsFirstStringFormatParameter, naming the target as
                // the first format parameter.
                UseTargetNameAsFirstStringFormatParameter = true;
                break;
            case TextInterjectionType.PlayerRespawnByDrainingNPCHealth:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                break;
            case TextInterjectionType.FirstTimeCouldNotAttackEnemyStructureDueToLackOfMana:
                ShouldLogVisitedChunk = false;
                IsAlwaysOneLiner = true;
                IsOneTimePerPlayer = true;
                break;
            case TextInterjectionType.GotMercenaryCoinWhenHadNone:
            case TextInterjectionType.AfterCompletedTurn1Mission:
            case TextInterjectionType.JustPurifiedLevelUpTower:
                ShouldLogVisitedChunk = false;
                IsOneTimePerPlayer = true;
                break;
            // An enum value without a case logs a developer warning and keeps all defaults, so a
            // new TextInterjectionType needs its own case here.
            default:
                ZenmevelDebugging.TellTheDeveloper("TextInterjectionTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!");
                break;
        }
    }

    /// <summary>
    /// Returns null if no entries loaded. Non-sequential types pick Entries[Random.Next(0,
    /// Entries.Count)], and a sequential type with no player always returns the first entry. With a
    /// player, the first call records a counter of 0 and returns entry 0, and each later call
    /// increments the counter first, clamping to the last entry. Example with 3 entries: the
    /// counter runs 0, 1, 2, 3, 4 and the entries returned are 0, 1, 2, 2, 2.
    /// </summary>
    public TextInterjectionEntry GetRandomEntry(MersenneTwister Random, PlayerAccount Player)
    {
        // Lazy loading always uses the English folder, not the translation path.
        if (!HasReadEntries)
            ReadEntriesFromSubdirectory(Type.ToString(), "en", false);
        if (Entries.Count <= 0)
            return null;
        if (!PlaysSequentiallyOnlyOncePerPlayer)
            return Entries[Random.Next(0, Entries.Count)];
        if (Player == null)
            return Entries[0];

        // Linear search; the first pair for this type is the one updated.
        RefPair<TextInterjectionType, int> found = null;
        for (int i = 0; i < Player.EncounteredSequentialInterjectionTypes.Count; i++)
        {
            RefPair<TextInterjectionType, int> pair = Player.EncounteredSequentialInterjectionTypes[i];
            if (pair.LeftItem == Type)
            {
                found = pair;
                break;
            }
        }
        if (found == null)
        {
            Player.EncounteredSequentialInterjectionTypes.Add(new RefPair<TextInterjectionType, int>(Type, 0));
            return Entries[0];
        }
        // The stored counter keeps growing past the last index; only the returned index is
        // clamped.
        found.RightItem++;
        if (found.RightItem >= Entries.Count)
            return Entries[Entries.Count - 1];
        return Entries[found.RightItem];
    }

    /// <summary>
    /// The static flag makes repeat calls return at once, keeping the existing objects and any
    /// entries already loaded.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        for (int i = 0; i < 130; i++)
        {
            Lookup[i] = new TextInterjectionTypeData((TextInterjectionType)i);
        }
    }

    /// <summary>
    /// Only the per-world skip counters are reset; loaded entries and the type flags stay as they
    /// are.
    /// </summary>
    public static void ClearWorldData()
    {
        for (int i = 0; i < 130; i++)
        {
            TextInterjectionTypeData data = Lookup[i];
            // The null check lets this run before Initialize has filled the table.
            if (data != null)
                data.World_NumberOfTimesSkippedForLocalPlayers = 0;
        }
    }

    /// <summary>
    /// Builds the folder from Configuration.CurrentDirectory by plain concatenation. For example,
    /// EnteringDesertRegion with "en" gives CurrentDirectory +
    /// "Language/en/TextInterjection/EnteringDesertRegion/". Trans swaps the language segment for
    /// "trans".
    /// </summary>
    private void ReadEntriesFromSubdirectory(string Subdirectory, string LanguageName, bool Trans)
    {
        if (HasReadEntries)
            return;
        HasReadEntries = true;

        string directory;
        if (Trans)
            directory = Configuration.CurrentDirectory + "Language/trans/TextInterjection/" + Subdirectory + "/";
        else
            directory = Configuration.CurrentDirectory + "Language/" + LanguageName + "/TextInterjection/" + Subdirectory + "/";

        if (!Directory.Exists(directory))
        {
            ZenmevelDebugging.ZenmevelDebugLog("TextInterjectionSubDirectoryNotFound:" + directory, Verbosity.Displayed);
            return;
        }

        // Entry order, which sequential types rely on, follows the order returned by
        // Directory.GetFiles, and .NET does not promise that order is sorted.
        string[] files = Directory.GetFiles(directory, "*.xml");
        for (int i = 0; i < files.Length; i++)
        {
            string file = files[i];
            // A file can disappear between listing and reading; such a file is logged and skipped.
            if (!File.Exists(file))
            {
                ZenmevelDebugging.ZenmevelDebugLog("TextInterjectionFileNotFound:" + file, Verbosity.Displayed);
                continue;
            }

            XmlDocument document = null;
            XmlElement root = null;
            try
            {
                document = new XmlDocument();
                // A null resolver stops Load from fetching external resources such as DTDs
                // referenced by the file.
                document.XmlResolver = null;
                document.Load(file);
                root = document.DocumentElement;
            }
            catch (System.Exception e)
            {
                // Any load or parse error logs the file and exception, then skips only that file.
                ZenmevelDebugging.ZenmevelDebugLog("ErrorReadingTextInterjectionFile:" + file + "\n" + e.ToString(), Verbosity.Displayed);
                continue;
            }

            if (root == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("TextInterjectionFileMissingRootElement:" + file, Verbosity.Displayed);
                continue;
            }

            // GetElementsByTagName finds line elements at any depth under the root, in document
            // order.
            XmlNodeList lines = root.GetElementsByTagName("ln");
            List<XmlNode> nodes = new List<XmlNode>();
            if (!IsAlwaysOneLiner)
            {
                for (int j = 0; j < lines.Count; j++)
                    nodes.Add(lines[j]);
                // The entry name is the file name without extension, which GetEntryByFilename
                // matches against.
                TextInterjectionEntry entry = TextInterjectionEntry.CreateFromNodeList(Path.GetFileNameWithoutExtension(file), nodes);
                if (entry != null)
                    Entries.Add(entry);
            }
            else
            {
                for (int j = 0; j < lines.Count; j++)
                {
                    // The list is reused, and clearing it gives each generated entry exactly one
                    // line.
                    nodes.Clear();
                    nodes.Add(lines[j]);
                    // j is zero-based, so the third line of intro.xml becomes
                    // "intro_internalGen_2".
                    TextInterjectionEntry entry = TextInterjectionEntry.CreateFromNodeList(Path.GetFileNameWithoutExtension(file) + "_internalGen_" + j, nodes);
                    if (entry != null)
                        Entries.Add(entry);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first entry whose EntryName equals Filename exactly, or null if none matches.
    /// For one-liner types the names carry the _internalGen_ suffix, so a bare file name finds
    /// nothing.
    /// </summary>
    public TextInterjectionEntry GetEntryByFilename(string Filename)
    {
        if (!HasReadEntries)
            ReadEntriesFromSubdirectory(Type.ToString(), "en", false);
        for (int i = 0; i < Entries.Count; i++)
        {
            TextInterjectionEntry entry = Entries[i];
            if (entry.EntryName == Filename)
                return entry;
        }
        return null;
    }
}
