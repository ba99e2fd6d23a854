/*
 * Keeps play statistics in two scopes, an all-time set at
 * Game.Instance.GameSettings.AllTimeStatistics and a per-world set at
 * World.Instance.WorldStatistics, and stores each set as colon-keyed text lines. The static Record
 * methods are the entry points: kills and scans update both sets through the instance methods,
 * while every other statistic goes only into the all-time set. Most recorders then ask Achievement
 * to re-check its conditions and call CheckForNeedingToSaveStatisticsToDisk, which saves through
 * GameSettings once 58 seconds have passed since the last save. SerializeToStringBuilder writes
 * one set between a BeginningOfStatisticSet line and an EndOfStatisticSet line.
 * ReadFromStringArray reads that text back through a line index shared with its caller, and a key
 * that has no case in the reader is only logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class StatisticSet
{
  /// <summary>
  /// Written after StatsVersion: and again after EndOfStatisticSet:, so the text of one set begins
  /// and ends with the same number.
  /// </summary>
  private const int STATS_VERSION = 1;

  /// <summary>
  /// Shared by every set. It starts at the time the statics are initialised, so the first periodic
  /// save comes 58 seconds after that, and SaveAllSetsToDisk moves it forward after each save.
  /// </summary>
  public static DateTime TimeOfLastSaveAllSetsToDisk = DateTime.Now;

  /// <summary>
  /// PerInstallation sets write every field. For other types the constructor leaves Achievements
  /// null, and the serializer writes only the kill-by-entity, kill-by-class and scanned lookups.
  /// </summary>
  public StatisticsSetType Type = StatisticsSetType.PerInstallation;


  //general ones
  public readonly Dictionary<AchievementType, DateTime> Achievements = null;
  /// <summary>
  /// Set from the clock when the set is built, and replaced by ReadFromStringArray when the file
  /// has these lines.
  /// </summary>
  public int YearCreated = 0;
  public int DayOfYearCreated = 0;
  public int SecondsPlayed = 0;

  //kill stats
  public readonly ZenmevelSparseLookup<GameEntityType, int> KillsByEntityType = ZenmevelSparseLookup<GameEntityType, int>.Create();
  /// <summary>
  /// MonstersKilled counts every recorded kill, bosses included; HenchmenKilled and OverlordsKilled
  /// count only those two boss types.
  /// </summary>
  public int MonstersKilled;
  public int HenchmenKilled;
  public int OverlordsKilled;

  //my class kills
  public readonly ZenmevelSparseLookup<MageClassType, int> KillsByMageClassType = ZenmevelSparseLookup<MageClassType, int>.Create();

  //death stats
  public int MercenaryCoinsCollected;
  public readonly ZenmevelSparseLookup<GameEntityType, int> DeathsByEntityType = ZenmevelSparseLookup<GameEntityType, int>.Create();
  public int TotalDeaths;

  /// <summary>
  /// Used as first-time flags: the recorders only ever set entries to true, and only when they were
  /// false before.
  /// </summary>
  public readonly ZenmevelSparseLookup<DungeonNodeType, bool> HaveEnteredNodeByType = ZenmevelSparseLookup<DungeonNodeType, bool>.Create();

  //NPC interactions
  public readonly ZenmevelSparseLookup<NPCSkillType, int> HighestReachedSkillLevels = ZenmevelSparseLookup<NPCSkillType, int>.Create();
  /// <summary>
  /// One maximum across all NPC skill types, kept beside the per-type maxima above.
  /// </summary>
  public int HighestProfessionSkillLevelReached = 0;

  //entity spotting
  public readonly ZenmevelSparseLookup<GameEntityType, bool> HasScannedByEntityType = ZenmevelSparseLookup<GameEntityType, bool>.Create();


  //equipment
  public readonly ZenmevelSparseLookup<EquipmentFunctionType, bool> AcquiredEquipmentFunctions = ZenmevelSparseLookup<EquipmentFunctionType, bool>.Create();
  public readonly ZenmevelSparseLookup<EquipmentAttributeType, bool> AcquiredEquipmentAttributes = ZenmevelSparseLookup<EquipmentAttributeType, bool>.Create();
  /// <summary>
  /// Keyed by the raw Sturdiness int rather than an enum, so its keys are written without a cast.
  /// </summary>
  public readonly ZenmevelSparseLookup<int, bool> AcquiredEquipmentSturdinesses = ZenmevelSparseLookup<int, bool>.Create();

  //visiting towns
  public readonly ZenmevelSparseLookup<GeneralBuildingType, bool> VisitedGeneralBuildingTypes = ZenmevelSparseLookup<GeneralBuildingType, bool>.Create();


  public StatisticSet(StatisticsSetType Type)
  {
    this.YearCreated = DateTime.Now.Year;
    this.DayOfYearCreated = DateTime.Now.DayOfYear;
    this.Type = Type;
    // Only PerInstallation sets get an Achievements dictionary, so code that touches it has to
    // check Type or null first, as AddAchievement_Instance and ClearAllAchievements do.
    if (Type == StatisticsSetType.PerInstallation)
    {
      Achievements = new Dictionary<AchievementType, DateTime>();
    }
  }

  public static void RecordSecondPlayed(int Seconds)
  {
    // Only the all-time set tracks play time; there is no per-world equivalent.
    Game.Instance.GameSettings.AllTimeStatistics.SecondsPlayed += Seconds;

    CheckForNeedingToSaveStatisticsToDisk();
  }

  public static void RecordKill(GameEntityType EntityType, BossType BossType)
  {
    // Both sets are updated before Achievement.CheckOnKillCompletion runs, so the counts already
    // include this kill when achievements are checked.
    Game.Instance.GameSettings.AllTimeStatistics.InstanceRecordKill(EntityType, BossType);
    World.Instance.WorldStatistics.InstanceRecordKill(EntityType, BossType);

    Achievement.CheckOnKillCompletion();

    CheckForNeedingToSaveStatisticsToDisk();
  }
  /// <summary>
  /// Example for a PerWorld set: the first kill of a type raises its count to 1 and adds to
  /// MonstersKilled and the boss totals. Every later kill of that type returns at the check below,
  /// leaving all of them unchanged, while the all-time set keeps counting every kill.
  /// </summary>
  void InstanceRecordKill(GameEntityType EntityType, BossType BossType)
  {
    if (Type == StatisticsSetType.PerWorld) //only record these for the first instance of a type per world
    {
      if (KillsByEntityType.GetItemForKey(EntityType) >= 1)
        return;
    }

    KillsByEntityType.SetItemForKey(EntityType, KillsByEntityType.GetItemForKey(EntityType) + 1);

    this.MonstersKilled++;
    // Boss types other than these two, and no boss at all, add only to MonstersKilled.
    switch(BossType)
    {
      case BossType.Henchman: this.HenchmenKilled++; break;
      case BossType.OverlordWithHealthBar: this.OverlordsKilled++; break;
      //don't do the rest
    }

    // Class kills are skipped at game start, on a multiplayer server, or when the player has no
    // mage class. The else branch runs only when all three tests are false, so MageClass is never
    // null when its Type is read below.
    if (Game.Instance.RunStatus == RunStatus.GameStart ||
        Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
        Game.Instance.LocalPlayerAccount.MageClass == null)
    {
      //nothing to do here
    }
    else
    {
      KillsByMageClassType.SetItemForKey(Game.Instance.LocalPlayerAccount.MageClass.Type,
          KillsByMageClassType.GetItemForKey(Game.Instance.LocalPlayerAccount.MageClass.Type) + 1);
    }
  }

  public static void RecordDeath(GameEntityType EntityType)
  {
    StatisticSet Stats = Game.Instance.GameSettings.AllTimeStatistics;
    // Only the all-time set counts deaths, and each call adds one to both the killer's entry and
    // TotalDeaths.
    Stats.DeathsByEntityType.SetItemForKey(EntityType, Stats.DeathsByEntityType.GetItemForKey(EntityType) + 1);

    Stats.TotalDeaths++;

    Achievement.CheckOnDieCompletion();

    CheckForNeedingToSaveStatisticsToDisk();
  }

  public static void RecordMercenaryCoinPickup()
  {
    //this stat is always recorded in the all-time, no matter what type of system we are using
    StatisticSet Stats = Game.Instance.GameSettings.AllTimeStatistics;
    Stats.MercenaryCoinsCollected++;

    // Every pickup runs the achievement check and the periodic save check, unlike the first-time
    // recorders below.
    Achievement.CheckOnMercenaryCoinPickupCompletion();

    CheckForNeedingToSaveStatisticsToDisk();
  }

  public static void RecordChunkEntry(DungeonNodeType NodeType, WorldMapTileTypeData TileTypeData)
  {
    //this stat is always recorded in the all-time, no matter what type of system we are using
    StatisticSet Stats = Game.Instance.GameSettings.AllTimeStatistics;

    // Set only when this entry adds a new first-time flag. Repeat visits to known node and
    // building types leave it false and skip the achievement and save checks.
    bool RecordedThisRun = false;
    if (Stats.HaveEnteredNodeByType.GetItemForKey(NodeType) == false)
    {
      Stats.HaveEnteredNodeByType.SetItemForKey(NodeType, true);
      RecordedThisRun = true;
    }
    if (TileTypeData != null && //0.3.371+ change, adding this extra clause as quick fix for the always-false Building type on false ones
        Stats.VisitedGeneralBuildingTypes.GetItemForKey(TileTypeData.BuildingType) == false)
    {
      Stats.VisitedGeneralBuildingTypes.SetItemForKey(TileTypeData.BuildingType, true);
      RecordedThisRun = true;
    }
    
    if (RecordedThisRun)
    {
      Achievement.CheckOnChunkEntryCompletion();

      CheckForNeedingToSaveStatisticsToDisk();
    }
  }

  public static void RecordEquipmentAcquisition(EquipmentPiece Equipment)
  {
    // A null piece records nothing and triggers no checks.
    if (Equipment == null)
      return;

    StatisticSet Stats = Game.Instance.GameSettings.AllTimeStatistics;
    // The three blocks below run independently, so one piece can mark a new attribute, function
    // and sturdiness at once. The achievement and save checks then still run only once.
    bool RecordedThisRun = false;

    {
      if (Stats.AcquiredEquipmentAttributes.GetItemForKey(Equipment.Attribute) == false)
      {
        RecordedThisRun = true;
        Stats.AcquiredEquipmentAttributes.SetItemForKey(Equipment.Attribute, true);
      }
    }
    {
      if (Stats.AcquiredEquipmentFunctions.GetItemForKey(Equipment.Function) == false)
      {
        RecordedThisRun = true;
        Stats.AcquiredEquipmentFunctions.SetItemForKey(Equipment.Function, true);
      }
    }
    {
      if (Stats.AcquiredEquipmentSturdinesses.GetItemForKey(Equipment.Sturdiness) == false)
      {
        RecordedThisRun = true;
        Stats.AcquiredEquipmentSturdinesses.SetItemForKey(Equipment.Sturdiness, true);
      }
    }



    if (RecordedThisRun)
    {
      Achievement.CheckOnEquipmentAcquisition();

      CheckForNeedingToSaveStatisticsToDisk();
    }
  }

  public static void RecordNPCSkillLevelRaised(NPCSkillType SkillType, int NewSkillLevel)
  {
    StatisticSet Stats = Game.Instance.GameSettings.AllTimeStatistics;

    // Keeps a maximum per skill and overall. Example: raising one skill from 3 to 5 while another
    // sits at 7 stores 5 for that skill and leaves HighestProfessionSkillLevelReached at 7; a
    // lower level changes neither value.
    if (Stats.HighestReachedSkillLevels.GetItemForKey(SkillType) < NewSkillLevel)
      Stats.HighestReachedSkillLevels.SetItemForKey(SkillType, NewSkillLevel);

    if (Stats.HighestProfessionSkillLevelReached < NewSkillLevel)
      Stats.HighestProfessionSkillLevelReached = NewSkillLevel;

    // Unlike the first-time recorders, this one runs the save check on every call, even when no
    // maximum changed, and runs no achievement check.
    CheckForNeedingToSaveStatisticsToDisk();
  }

  public static void RecordScan(GameEntityType EntityType)
  {
    Game.Instance.GameSettings.AllTimeStatistics.InstanceRecordScan(EntityType);
    World.Instance.WorldStatistics.InstanceRecordScan(EntityType);

    CheckForNeedingToSaveStatisticsToDisk();
  }
  void InstanceRecordScan(GameEntityType EntityType)
  {
    // Repeat scans of a known type return here and leave the set unchanged; the static caller
    // still runs the save check.
    if (HasScannedByEntityType.GetItemForKey(EntityType)) return;
    HasScannedByEntityType.SetItemForKey(EntityType, true);
  }

  private static void CheckForNeedingToSaveStatisticsToDisk()
  {
    // Example: with the last save at second 0, a record call at second 57 does nothing and one at
    // second 58 saves and restarts the count. If no record calls arrive, nothing is saved.
    if ((DateTime.Now - TimeOfLastSaveAllSetsToDisk).TotalSeconds >= 58) //every 58 seconds from the last time we saved
      SaveAllSetsToDisk();
  }
  /// <summary>
  /// Writing goes through GameSettings.SaveToDisk. The timestamp is set only after that call
  /// returns, so a save that throws keeps the old time and the next record call tries again.
  /// </summary>
  public static void SaveAllSetsToDisk()
  {
    Game.Instance.GameSettings.SaveToDisk();
    TimeOfLastSaveAllSetsToDisk = DateTime.Now;
  }

  public static void AddAchievement(AchievementType AchievementType)
  {
    // Achievements go only into the all-time set. Nothing is added when that set is not
    // PerInstallation or already holds this achievement.
    bool AddedNow = Game.Instance.GameSettings.AllTimeStatistics.AddAchievement_Instance(AchievementType);
  }

  public static void ClearAllAchievements()
  {
    // Both tests guard against settings with no all-time set, or a set with no Achievements
    // dictionary. The confirmation message appears only when a clear actually happened.
    if (Game.Instance.GameSettings.AllTimeStatistics != null &&
        Game.Instance.GameSettings.AllTimeStatistics.Achievements != null)
    {
      Game.Instance.GameSettings.AllTimeStatistics.Achievements.Clear();
      ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ClearedAllLocalAchievements"), ColorMath.White);
    }
  }

  bool AddAchievement_Instance(AchievementType AchievementType)
  {
    // Returns true only the first time an achievement is added. A duplicate keeps its first
    // timestamp, and sets that are not PerInstallation return false without touching their null
    // dictionary.
    if (this.Type == StatisticsSetType.PerInstallation)
    {
      if (this.Achievements.ContainsKey(AchievementType) == false)
      {
        Achievements[AchievementType] = DateTime.Now;
        return true;
      }
    }
    return false;
  }


  public void SerializeToStringBuilder(StringBuilder Builder, string StatisticSetName)
  {
    // Each field becomes one Name:Value line. Lookups are written as a flat comma list of
    // alternating key and value, with enum keys stored as their int values:
    // KillsByEntityType:3,5,7,1 means type 3 has 5 kills and type 7 has 1.
    Builder.Append("BeginningOfStatisticSet:").AppendLine(StatisticSetName);
    Builder.Append("StatsVersion:").AppendLine(STATS_VERSION.ToString());

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      SerializeIntToStringBuilder(Builder, "YearCreated:", this.YearCreated);
      SerializeIntToStringBuilder(Builder, "DayOfYearCreated:", this.DayOfYearCreated);
      SerializeIntToStringBuilder(Builder, "SecondsPlayed:", this.SecondsPlayed);
      // Skipped when empty. An empty value would reach the reader as one empty pair, and
      // Convert.ToInt32 throws on an empty string.
      if (this.Achievements.Count > 0) SerializeIntToDateTimeDictionaryToStringBuilder(Builder, "Achievements", this.Achievements);
    }

    // Lookups are always written, even when empty, as a bare name and colon, and the reader treats
    // that as holding no pairs.
    Builder.Append("KillsByEntityType:");
    {
      bool IsFirst = true;
      for (int i = 0; i < KillsByEntityType.GetPairCount(); i++)
      {
        // The comma goes before each pair except the first, so no trailing comma reaches the
        // reader.
        if (IsFirst)
          IsFirst = false;
        else
          Builder.Append(',');
        Builder.Append((int)KillsByEntityType.GetPairByIndex(i).Key);
        Builder.Append(',').Append(KillsByEntityType.GetPairByIndex(i).Value);
      }
    }    
    Builder.AppendLine();

    Builder.Append("KillsByMageClassType:");
    {
      bool IsFirst = true;
      for (int i = 0; i < KillsByMageClassType.GetPairCount(); i++)
      {
        if (IsFirst)
          IsFirst = false;
        else
          Builder.Append(',');
        Builder.Append((int)KillsByMageClassType.GetPairByIndex(i).Key);
        Builder.Append(',').Append(KillsByMageClassType.GetPairByIndex(i).Value);
      }
    }
    Builder.AppendLine();

    // Only PerInstallation sets write these totals. In a set of another type they are counted in
    // memory, but a set read back from its text starts them at zero.
    if (this.Type == StatisticsSetType.PerInstallation)
    {
      SerializeIntToStringBuilder(Builder, "HenchmenKilled:", this.HenchmenKilled);
      SerializeIntToStringBuilder(Builder, "OverlordsKilled:", this.OverlordsKilled);
      SerializeIntToStringBuilder(Builder, "MonstersKilled:", this.MonstersKilled);
    }
    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("DeathsByEntityType:");
      {
        bool IsFirst = true;
        for (int i = 0; i < DeathsByEntityType.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)DeathsByEntityType.GetPairByIndex(i).Key);
          Builder.Append(',').Append(DeathsByEntityType.GetPairByIndex(i).Value);
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
      SerializeIntToStringBuilder(Builder, "MercenaryCoinsCollected:", this.MercenaryCoinsCollected);

    if (this.Type == StatisticsSetType.PerInstallation)
      SerializeIntToStringBuilder(Builder, "TotalDeaths:", this.TotalDeaths);

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("HaveEnteredNodeByType:");
      {
        bool IsFirst = true;
        for (int i = 0; i < HaveEnteredNodeByType.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)HaveEnteredNodeByType.GetPairByIndex(i).Key);
          // Bools are written with Configuration.WriteBool, and the reader parses the same slot
          // with Configuration.ReadBool, so the two calls have to stay paired.
          Builder.Append(',').Append(Configuration.WriteBool(HaveEnteredNodeByType.GetPairByIndex(i).Value));
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("HighestReachedSkillLevels:");
      {
        bool IsFirst = true;
        for (int i = 0; i < HighestReachedSkillLevels.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)HighestReachedSkillLevels.GetPairByIndex(i).Key);
          Builder.Append(',').Append(HighestReachedSkillLevels.GetPairByIndex(i).Value);
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
      SerializeIntToStringBuilder(Builder, "HighestProfessionSkillLevelReached:", this.HighestProfessionSkillLevelReached);

    Builder.Append("HasScannedByEntityType:");
    {
      bool IsFirst = true;
      for (int i = 0; i < HasScannedByEntityType.GetPairCount(); i++)
      {
        if (IsFirst)
          IsFirst = false;
        else
          Builder.Append(',');
        Builder.Append((int)HasScannedByEntityType.GetPairByIndex(i).Key);
        Builder.Append(',').Append(Configuration.WriteBool(HasScannedByEntityType.GetPairByIndex(i).Value));
      }
    }
    Builder.AppendLine();

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("AcquiredEquipmentFunctions:");
      {
        bool IsFirst = true;
        for (int i = 0; i < AcquiredEquipmentFunctions.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)AcquiredEquipmentFunctions.GetPairByIndex(i).Key);
          Builder.Append(',').Append(Configuration.WriteBool(AcquiredEquipmentFunctions.GetPairByIndex(i).Value));
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("AcquiredEquipmentAttributes:");
      {
        bool IsFirst = true;
        for (int i = 0; i < AcquiredEquipmentAttributes.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)AcquiredEquipmentAttributes.GetPairByIndex(i).Key);
          Builder.Append(',').Append(Configuration.WriteBool(AcquiredEquipmentAttributes.GetPairByIndex(i).Value));
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("AcquiredEquipmentSturdinesses:");
      {
        bool IsFirst = true;
        for (int i = 0; i < AcquiredEquipmentSturdinesses.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          // No cast here, because the key is already the raw sturdiness number.
          Builder.Append(AcquiredEquipmentSturdinesses.GetPairByIndex(i).Key);
          Builder.Append(',').Append(Configuration.WriteBool(AcquiredEquipmentSturdinesses.GetPairByIndex(i).Value));
        }
      }
      Builder.AppendLine();
    }

    if (this.Type == StatisticsSetType.PerInstallation)
    {
      Builder.Append("VisitedGeneralBuildingTypes:");
      {
        bool IsFirst = true;
        for (int i = 0; i < VisitedGeneralBuildingTypes.GetPairCount(); i++)
        {
          if (IsFirst)
            IsFirst = false;
          else
            Builder.Append(',');
          Builder.Append((int)VisitedGeneralBuildingTypes.GetPairByIndex(i).Key);
          Builder.Append(',').Append(Configuration.WriteBool(VisitedGeneralBuildingTypes.GetPairByIndex(i).Value));
        }
      }
      Builder.AppendLine();
    }

    // The reader returns as soon as it sees this name, whatever number follows the colon.
    Builder.AppendLine("EndOfStatisticSet:" + STATS_VERSION);
  }
  void SerializeIntToStringBuilder(StringBuilder Builder, string IntName, int Int)
  {
    // IntName has to end with its own colon, as every caller's name does, because nothing is added
    // between the name and the value.
    Builder.Append(IntName).Append(Int).AppendLine();
  }
  void SerializeIntArrayToStringBuilder(StringBuilder Builder, string ArrayName, int[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool IsFirst = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (IsFirst)
        IsFirst = false;
      else
        Builder.Append(";");
      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  void SerializeLongToStringBuilder(StringBuilder Builder, string LongName, long Long)
  {
    Builder.Append(LongName).Append(Long).AppendLine();
  }
  void SerializeLongArrayToStringBuilder(StringBuilder Builder, string ArrayName, long[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool IsFirst = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (IsFirst)
        IsFirst = false;
      else
        Builder.Append(";");
      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  void SerializeIntToDateTimeDictionaryToStringBuilder(StringBuilder Builder, string ArrayName, Dictionary<AchievementType, DateTime> Dictionary)
  {
    // Writes Name:key,binary;key,binary, with semicolons between pairs, unlike the comma-only
    // lookup lines. DateTime.ToBinary keeps the DateTimeKind, so DateTime.FromBinary in the reader
    // restores the same value.
    Builder.Append(ArrayName).Append(":");
    bool IsFirst = true;
    foreach (KeyValuePair<AchievementType, DateTime> Pair in Dictionary)
    {
      if (IsFirst)
        IsFirst = false;
      else
        Builder.Append(";");
      Builder.Append((int)Pair.Key).Append(",").Append(Pair.Value.ToBinary().ToString());
    }
    Builder.AppendLine();
  }
  public static StatisticSet ReadFromStringArray(string[] Lines, ref int CurrentLineIndex, StatisticsSetType Type)
  {
    // Type comes from the caller, not from the file, and it decides whether Achievements exists to
    // be filled.
    StatisticSet Result = new StatisticSet(Type);
    int StatsVersion = 1;
    // Reading starts at the caller's index and stops on EndOfStatisticSet, leaving the shared
    // index on that end line so the caller can move past it. Without an end line the loop runs to
    // the end of the array and returns whatever it has read.
    for (;
      CurrentLineIndex >= 0 && CurrentLineIndex < Lines.Length;
      CurrentLineIndex++)
    {
      string Line = Lines[CurrentLineIndex];
      // Every line must contain a colon, because Parts[1] throws on a line without one. If a value
      // holds a second colon, only the text before it is kept.
      string[] Parts = Line.Split(':');
      string LineName = Parts[0];
      string RawValue = Parts[1];
      // Keys may appear in any order, and a repeated scalar line overwrites the earlier value.
      // Unknown keys reach the default case, which logs a warning and goes on to the next line.
      switch (LineName)
      {
        case "EndOfStatisticSet":
          {
            return Result;
          }
        case "BeginningOfStatisticSet":
          {
            //nothing to do
            break;
          }
        case "StatsVersion":
          {
            StatsVersion = Convert.ToInt32(RawValue);
            break;
          }
        case "YearCreated":
          {
            Result.YearCreated = Convert.ToInt32(RawValue);
            break;
          }
        case "DayOfYearCreated":
          {
            Result.DayOfYearCreated = Convert.ToInt32(RawValue);
            break;
          }
        case "SecondsPlayed":
          {
            Result.SecondsPlayed = Convert.ToInt32(RawValue);
            break;
          }
        case "KillsByEntityType":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            // Reads the pairs (i, i+1): 3,5,7,1 sets type 3 to 5 and type 7 to 1. An empty value
            // splits into one empty string, so the loop body never runs, and an odd trailing item
            // is ignored.
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.KillsByEntityType.SetItemForKey((GameEntityType)Convert.ToInt32(CommaDelineatedIntParts[i]), Convert.ToInt32(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "KillsByMageClassType":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.KillsByMageClassType.SetItemForKey((MageClassType)Convert.ToInt32(CommaDelineatedIntParts[i]), Convert.ToInt32(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "HenchmenKilled":
          {
            Result.HenchmenKilled = Convert.ToInt32(RawValue);
            break;
          }
        case "OverlordsKilled":
          {
            Result.OverlordsKilled = Convert.ToInt32(RawValue);
            break;
          }
        case "MonstersKilled":
          {
            Result.MonstersKilled = Convert.ToInt32(RawValue);
            break;
          }
        case "DeathsByEntityType":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.DeathsByEntityType.SetItemForKey((GameEntityType)Convert.ToInt32(CommaDelineatedIntParts[i]), Convert.ToInt32(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "TotalDeaths":
          {
            Result.TotalDeaths = Convert.ToInt32(RawValue);
            break;
          }
        case "MercenaryCoinsCollected":
          {
            Result.MercenaryCoinsCollected = Convert.ToInt32(RawValue);
            break;
          }
        case "HaveEnteredNodeByType":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.HaveEnteredNodeByType.SetItemForKey((DungeonNodeType)Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "AcquiredEquipmentAttributes":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.AcquiredEquipmentAttributes.SetItemForKey((EquipmentAttributeType)Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "AcquiredEquipmentFunctions":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.AcquiredEquipmentFunctions.SetItemForKey((EquipmentFunctionType)Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "AcquiredEquipmentSturdinesses":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.AcquiredEquipmentSturdinesses.SetItemForKey(Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "VisitedGeneralBuildingTypes":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.VisitedGeneralBuildingTypes.SetItemForKey((GeneralBuildingType)Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "HighestReachedSkillLevels":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.HighestReachedSkillLevels.SetItemForKey((NPCSkillType)Convert.ToInt32(CommaDelineatedIntParts[i]), Convert.ToInt32(CommaDelineatedIntParts[i + 1]));
            break;
          }
        case "HighestProfessionSkillLevelReached":
          {
            Result.HighestProfessionSkillLevelReached = Convert.ToInt32(RawValue);
            break;
          }
        case "Achievements":
          {
            // Only PerInstallation sets have a dictionary to fill; for other types this line is
            // read and dropped.
            if (Result.Type == StatisticsSetType.PerInstallation)
              DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(RawValue, Result.Achievements);
            break;
          }
        case "HasScannedByEntityType":
          {
            string[] CommaDelineatedIntParts = RawValue.Split(',');
            for (int i = 0; i + 1 < CommaDelineatedIntParts.Length; i += 2)
              Result.HasScannedByEntityType.SetItemForKey((GameEntityType)Convert.ToInt32(CommaDelineatedIntParts[i]), Configuration.ReadBool(CommaDelineatedIntParts[i + 1]));
            break;
          }
        default:
          {
            ZenmevelDebugging.ZenmevelDebugLog("Warning Only: Unrecognized lineName in reading statistics:" + Environment.NewLine + LineName + Environment.NewLine + Line, Verbosity.Silent);
            break;
          }
      }
    }
    return Result;
  }
  static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntArray(string String, int[] Array)
  {
    foreach (string s in String.Split(';'))
    {
      string[] CommaDelineatedpairParts = s.Split(',');
      int Kind = Convert.ToInt32(CommaDelineatedpairParts[0]);
      if (Kind > 0 && Kind < Array.Length)
        Array[Kind] = Convert.ToInt32(CommaDelineatedpairParts[1]);
    }
  }
  static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoLongArray(string String, long[] Array)
  {
    foreach (string s in String.Split(';'))
    {
      string[] CommaDelineatedpairParts = s.Split(',');
      int Kind = Convert.ToInt32(CommaDelineatedpairParts[0]);
      if (Kind > 0 && Kind < Array.Length)
        Array[Kind] = Convert.ToInt64(CommaDelineatedpairParts[1]);
    }
  }
  static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(string String, Dictionary<AchievementType, DateTime> Dictionary)
  {
    // Each semicolon-separated entry must hold an int key and a ToBinary long, and an entry
    // missing either one throws; the writer never emits an empty Achievements line. When a key
    // repeats, its last value wins.
    foreach (string s in String.Split(';'))
    {
      string[] CommaDelineatedpairParts = s.Split(',');
      int Kind = Convert.ToInt32(CommaDelineatedpairParts[0]);
      long BinaryFormOfDateTime = Convert.ToInt64(CommaDelineatedpairParts[1]);
      Dictionary[(AchievementType)Kind] = DateTime.FromBinary(BinaryFormOfDateTime);
    }
  }
}
