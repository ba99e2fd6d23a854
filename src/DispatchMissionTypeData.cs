/*
 * Describes each dispatch mission type an allied NPC can be sent on, checks whether a mission may
 * run against a target region, and applies its effects to the world. Initialize fills the static
 * Lookup table by running the constructor for every type; the constructor sets flags, the target
 * or required tile type, difficulty, localized text, result strings and the icon. Callers use
 * GetIsEligibleToExecute to check a mission. Execute runs that check again, then changes
 * stockpiles, tiles, morale and NPC state, records turn events and builds a results message. When
 * an AbilityUseResult produced by another process is passed in, failures recorded in it are
 * reproduced and recruited NPCs are taken from it rather than generated, so both sides reach the
 * same outcome.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DispatchMissionTypeData
{
	/// <summary>
	/// Mission type this entry describes; once Initialize has run it is also the integer index of
	/// this entry in Lookup.
	/// </summary>
	public readonly DispatchMissionType Type;

	/// <summary>
	/// Loaded from DispatchMissionIcons by the type's name at size 64; left null for the invalid
	/// types, whose constructor skips icon loading.
	/// </summary>
	public readonly IGameImage Icon;

	/// <summary>
	/// Display name. Conversions build it from a localized prefix plus the target tile's name, and
	/// every other loaded type reads it from the language table. GetName substitutes an error text
	/// while it is empty or null.
	/// </summary>
	private readonly string BaseName = "";

	private readonly string BaseDescription = "";

	/// <summary>
	/// The constructor sets this for the work, time, rally, conversion and special-power missions;
	/// scavenge, recruit and attack missions leave it false.
	/// </summary>
	public bool IsSafeMission = false;

	/// <summary>
	/// Set for AdvanceTime and RallySurvivors. Execute builds a results message only when this is
	/// false and MayBeGivenDirectly is true.
	/// </summary>
	public bool IsNonSkillMission = false;

	/// <summary>
	/// Tile a conversion turns the region into. Eligibility requires the region's
	/// CanBeTransformedInto to contain it and reads the scrap cost from this tile's data.
	/// </summary>
	public WorldMapTileType TargetTileType = WorldMapTileType.None;

	/// <summary>
	/// Tile type the target region must already have, set for the three special-power missions; a
	/// zero value skips the check.
	/// </summary>
	public WorldMapTileType RequiresTileType = WorldMapTileType.None;

	/// <summary>
	/// Class the dispatched NPC must have for the special-power missions. A value other than None
	/// also exempts the mission from the check that an ally already stands on the target.
	/// </summary>
	public NPCClassType RequiresClassType = NPCClassType.None;

	public readonly bool IsDevOnlyType = false;

	/// <summary>
	/// Set for None, the deprecated mana type and the Length sentinel; their text and icon are not
	/// loaded.
	/// </summary>
	public readonly bool IsNotValidType = false;

	public string WorkingName = "";

	/// <summary>
	/// One list of result texts per DispatchMissionResultType, indexed by its integer value and
	/// filled by the constructor; Execute reads only the SuccessWithNoWounded list.
	/// </summary>
	private readonly List<string>[] ResultStrings = new List<string>[6];

	public const int BASE_DIFF = 1;

	public const int ADD_DIFF = 1;

	/// <summary>
	/// Starts at 1 and is raised per conversion target. For example the swamp castle gives 1 + 10 =
	/// 11, ice age housing gives 1 + 2 = 3, and towns and grassland homes stay at 1.
	/// </summary>
	private int BaseDifficulty = 1;

	/// <summary>
	/// RallySurvivors sets 2 and doubles the movement limit. Conversions and special powers set 0,
	/// which keeps the limit at zero. For conversions, which have no required class, eligibility
	/// then also needs an ally already on mission at the target.
	/// </summary>
	public int NPCEligibilityRangeMultiplier = 1;

	/// <summary>
	/// True for conversions and special powers. It turns on the tutorial checks, the results
	/// message in Execute, and makes FoundDisplayBlockingResultType false when eligibility
	/// completes.
	/// </summary>
	public bool MayBeGivenDirectly = false;

	/// <summary>
	/// Sound name for the mission: construction for conversions, and a specific effect for each
	/// special power.
	/// </summary>
	public string SoundEffectToPlayOnUse = "";

	/// <summary>
	/// When not None, the mission costs no action while any region of this tile type has an NPC on
	/// it; see GetEffectiveIsFreeAction.
	/// </summary>
	public WorldMapTileType IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.None;

	/// <summary>
	/// Texts used instead of the per-type list when Execute has no reporting NPC; Initialize
	/// reloads them from the numbered TotalPartyKill keys.
	/// </summary>
	public static readonly List<string> TotalPartyKillResultStrings = new List<string>();

	/// <summary>
	/// Seven mission types in priority order, from recruiting a survivor first down to scavenging
	/// last.
	/// </summary>
	public static DispatchMissionType[] ImplicitlyPerformedMissionTypesByPriority = new DispatchMissionType[7]
	{
		DispatchMissionType.RecruitSurvivor,
		DispatchMissionType.AttackEnemyBuilding,
		DispatchMissionType.AttackAdjacentTiles,
		DispatchMissionType.WorkFarm,
		DispatchMissionType.WorkScrapFactory,
		DispatchMissionType.WorkClinic,
		DispatchMissionType.ScavengeResources
	};

	/// <summary>
	/// Indexed by the integer value of DispatchMissionType; Initialize fills one entry per value
	/// from None up to, but not including, Length.
	/// </summary>
	public static DispatchMissionTypeData[] Lookup = new DispatchMissionTypeData[53];

	/// <summary>
	/// Guards Initialize so the table and the shared string list are built only once.
	/// </summary>
	private static bool HasInitialized = false;

	/// <summary>
	/// Derives all per-type settings from the type, then loads localized text, result strings and
	/// the icon. It throws for any type without a case below, so a new enum value needs a case here
	/// before Initialize can succeed. Language and WorldMapTileTypeData.Lookup must be ready first,
	/// because conversions read the target tile's Name.
	/// </summary>
	public DispatchMissionTypeData(DispatchMissionType Type)
	{
		this.Type = Type;
		BaseDifficulty = 1;
		bool loadText = true;
		bool loadIcon = true;
		// The icon path and the result-key prefix default to the enum name; conversions replace
		// the prefix with the shared ConvertTile prefix.
		string iconName = Type.ToString();
		string resultKeyPrefix = Type.ToString();
		switch (Type)
		{
		// Placeholder and retired values still get a Lookup entry, but nothing is loaded for them.
		case DispatchMissionType.None:
		case DispatchMissionType.DeprecatedDoNotRemove_WorkManaProducer:
		case DispatchMissionType.Length:
			loadText = false;
			loadIcon = false;
			IsNotValidType = true;
			break;
		case DispatchMissionType.WorkFarm:
			IsSafeMission = true;
			break;
		case DispatchMissionType.WorkScrapFactory:
			IsSafeMission = true;
			break;
		case DispatchMissionType.WorkClinic:
			IsSafeMission = true;
			break;
		case DispatchMissionType.AdvanceTime:
			IsSafeMission = true;
			IsNonSkillMission = true;
			break;
		case DispatchMissionType.RallySurvivors:
			IsSafeMission = true;
			IsNonSkillMission = true;
			NPCEligibilityRangeMultiplier = 2;
			break;
		case DispatchMissionType.ScavengeResources:
			break;
		case DispatchMissionType.RecruitSurvivor:
			// Recruiting costs no action while any grassland chateau region has an NPC on it.
			IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.GrasslandChateau;
			break;
		case DispatchMissionType.ConvertRegionToIceAgeClinic:
		case DispatchMissionType.ConvertRegionToIceAgeFactory:
		case DispatchMissionType.ConvertRegionToIceAgeHousing:
		case DispatchMissionType.ConvertRegionToIceAgeCoveredFarm:
		case DispatchMissionType.ConvertRegionToDesertFactory:
		case DispatchMissionType.ConvertRegionToDesertHousing:
		case DispatchMissionType.ConvertRegionToDesertSalvageYard:
		case DispatchMissionType.ConvertRegionToOceanShallowsCoveredFarm:
		case DispatchMissionType.ConvertRegionToOceanShallowsHousing:
		case DispatchMissionType.ConvertRegionToDeciduousForestTown:
		case DispatchMissionType.ConvertRegionToDeciduousForestMagicFocalTower:
		case DispatchMissionType.ConvertRegionToEvergreenForestTown:
		case DispatchMissionType.ConvertRegionToAncientDesertAmplifierTower:
		case DispatchMissionType.ConvertRegionToColdDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToHeatDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToIvoryTower:
		case DispatchMissionType.ConvertRegionToThawingMilitaryIndustrialComplex:
		case DispatchMissionType.ConvertRegionToDesertPyramid:
		case DispatchMissionType.ConvertRegionToGrasslandFarmland:
		case DispatchMissionType.ConvertRegionToGrasslandHomes:
		case DispatchMissionType.ConvertRegionToGrasslandChateau:
		case DispatchMissionType.ConvertRegionToGrasslandCityHall:
		case DispatchMissionType.ConvertRegionToAbandonedTownClinic:
		case DispatchMissionType.ConvertRegionToAbandonedTownFactory:
		case DispatchMissionType.ConvertRegionToAbandonedTownHomes:
		case DispatchMissionType.ConvertRegionToSwampCastle:
		case DispatchMissionType.ConvertRegionToDesertFortifications:
		case DispatchMissionType.ConvertRegionToDeciduousForestFortifications:
		case DispatchMissionType.ConvertRegionToEvergreenForestFortifications:
		case DispatchMissionType.ConvertRegionToGrasslandFortifications:
		case DispatchMissionType.ConvertRegionToIceAgeForestFortifications:
		case DispatchMissionType.ConvertRegionToIceAgePlainsFortifications:
		case DispatchMissionType.ConvertRegionToOceanShallowsFortifications:
		case DispatchMissionType.ConvertRegionToSwampFortifications:
		case DispatchMissionType.ConvertRegionToThawingForestFortifications:
		case DispatchMissionType.ConvertRegionToThawingPlainsFortifications:
		case DispatchMissionType.ConvertRegionToAbandonedTownWatchtower:
		case DispatchMissionType.ConvertRegionToThawingClinic:
		case DispatchMissionType.ConvertRegionToJunkyardClinic:
		{
			// Settings shared by every conversion. The inner switch only adds the target tile, the
			// difficulty bump and, for fortifications, the free-action condition.
			IsSafeMission = true;
			resultKeyPrefix = "ConvertTile";
			SoundEffectToPlayOnUse = "BuildingConstruction";
			MayBeGivenDirectly = true;
			NPCEligibilityRangeMultiplier = 0;
			// Targets with no case line for difficulty keep BaseDifficulty at 1; the others add
			// their bump to that starting value.
			switch (Type)
			{
			case DispatchMissionType.ConvertRegionToIceAgeClinic:
				TargetTileType = WorldMapTileType.IceAgeClinic;
				BaseDifficulty += 3;
				break;
			case DispatchMissionType.ConvertRegionToIceAgeFactory:
				TargetTileType = WorldMapTileType.IceAgeFactory;
				BaseDifficulty += 4;
				break;
			case DispatchMissionType.ConvertRegionToIceAgeHousing:
				TargetTileType = WorldMapTileType.IceAgeHousing;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToIceAgeCoveredFarm:
				TargetTileType = WorldMapTileType.IceAgeCoveredFarm;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToDesertFactory:
				TargetTileType = WorldMapTileType.DesertFactory;
				BaseDifficulty += 4;
				break;
			case DispatchMissionType.ConvertRegionToDesertHousing:
				TargetTileType = WorldMapTileType.DesertHousing;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToDesertSalvageYard:
				TargetTileType = WorldMapTileType.DesertSalvageYard;
				BaseDifficulty += 4;
				break;
			case DispatchMissionType.ConvertRegionToOceanShallowsCoveredFarm:
				TargetTileType = WorldMapTileType.OceanShallowsCoveredFarm;
				BaseDifficulty++;
				break;
			case DispatchMissionType.ConvertRegionToOceanShallowsHousing:
				TargetTileType = WorldMapTileType.OceanShallowsHousing;
				BaseDifficulty++;
				break;
			case DispatchMissionType.ConvertRegionToDeciduousForestTown:
				TargetTileType = WorldMapTileType.DeciduousForestTown;
				break;
			case DispatchMissionType.ConvertRegionToDeciduousForestMagicFocalTower:
				TargetTileType = WorldMapTileType.DeciduousForestMagicFocalTower;
				BaseDifficulty += 4;
				break;
			case DispatchMissionType.ConvertRegionToSwampCastle:
				TargetTileType = WorldMapTileType.SwampCastle;
				BaseDifficulty += 10;
				break;
			case DispatchMissionType.ConvertRegionToEvergreenForestTown:
				TargetTileType = WorldMapTileType.EvergreenForestTown;
				break;
			case DispatchMissionType.ConvertRegionToAncientDesertAmplifierTower:
				TargetTileType = WorldMapTileType.AncientDesertAmplifierTower;
				BaseDifficulty += 10;
				break;
			case DispatchMissionType.ConvertRegionToColdDispersalTransmissionTower:
				TargetTileType = WorldMapTileType.ColdDispersalTransmissionTower;
				BaseDifficulty += 7;
				break;
			case DispatchMissionType.ConvertRegionToHeatDispersalTransmissionTower:
				TargetTileType = WorldMapTileType.HeatDispersalTransmissionTower;
				BaseDifficulty += 7;
				break;
			case DispatchMissionType.ConvertRegionToIvoryTower:
				TargetTileType = WorldMapTileType.IvoryTower;
				BaseDifficulty += 5;
				break;
			case DispatchMissionType.ConvertRegionToThawingMilitaryIndustrialComplex:
				TargetTileType = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				BaseDifficulty += 7;
				break;
			case DispatchMissionType.ConvertRegionToDesertPyramid:
				TargetTileType = WorldMapTileType.DesertPyramid;
				BaseDifficulty += 10;
				break;
			case DispatchMissionType.ConvertRegionToGrasslandFarmland:
				TargetTileType = WorldMapTileType.GrasslandFarmland;
				break;
			case DispatchMissionType.ConvertRegionToGrasslandHomes:
				TargetTileType = WorldMapTileType.GrasslandHomes;
				break;
			case DispatchMissionType.ConvertRegionToGrasslandChateau:
				TargetTileType = WorldMapTileType.GrasslandChateau;
				BaseDifficulty += 3;
				break;
			case DispatchMissionType.ConvertRegionToGrasslandCityHall:
				TargetTileType = WorldMapTileType.GrasslandCityHall;
				BaseDifficulty += 4;
				break;
			case DispatchMissionType.ConvertRegionToAbandonedTownClinic:
				TargetTileType = WorldMapTileType.AbandonedTownClinic;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToAbandonedTownFactory:
				TargetTileType = WorldMapTileType.AbandonedTownFactory;
				BaseDifficulty += 3;
				break;
			case DispatchMissionType.ConvertRegionToThawingClinic:
				TargetTileType = WorldMapTileType.ThawingClinic;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToJunkyardClinic:
				TargetTileType = WorldMapTileType.JunkyardClinic;
				BaseDifficulty += 2;
				break;
			case DispatchMissionType.ConvertRegionToAbandonedTownHomes:
				TargetTileType = WorldMapTileType.AbandonedTownHomes;
				break;
			case DispatchMissionType.ConvertRegionToAbandonedTownWatchtower:
				TargetTileType = WorldMapTileType.AbandonedTownWatchtower;
				break;
			case DispatchMissionType.ConvertRegionToDesertFortifications:
				TargetTileType = WorldMapTileType.DesertFortifications;
				// Every fortification conversion costs no action while a thawing military
				// industrial complex region has an NPC on it.
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToDeciduousForestFortifications:
				TargetTileType = WorldMapTileType.DeciduousForestFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToEvergreenForestFortifications:
				TargetTileType = WorldMapTileType.EvergreenForestFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToGrasslandFortifications:
				TargetTileType = WorldMapTileType.GrasslandFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToIceAgeForestFortifications:
				TargetTileType = WorldMapTileType.IceAgeForestFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToIceAgePlainsFortifications:
				TargetTileType = WorldMapTileType.IceAgePlainsFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToOceanShallowsFortifications:
				TargetTileType = WorldMapTileType.OceanShallowsFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToSwampFortifications:
				TargetTileType = WorldMapTileType.SwampFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToThawingForestFortifications:
				TargetTileType = WorldMapTileType.ThawingForestFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			case DispatchMissionType.ConvertRegionToThawingPlainsFortifications:
				TargetTileType = WorldMapTileType.ThawingPlainsFortifications;
				IsFreeActionIfThisTileTypeIsControlled = WorldMapTileType.ThawingMilitaryIndustrialComplex;
				break;
			}
			// Name and description are filled here, so the generic localized lookups below are
			// skipped for conversions; their result strings still load under the ConvertTile
			// prefix.
			WorldMapTileTypeData worldMapTileTypeData = WorldMapTileTypeData.Lookup[(int)TargetTileType];
			BaseName = Language.Current.GetValue("ConvertDispatchMissionNamePrefix") + worldMapTileTypeData.Name;
			BaseDescription = Language.Current.GetValue("ConvertDispatchMissionDescriptionPrefix") + worldMapTileTypeData.Name;
			break;
		}
		// Special powers tied to one landmark tile and one NPC class. They use range multiplier 0
		// and can be given directly.
		case DispatchMissionType.DoFocalTowerRevealWorld:
		case DispatchMissionType.DoDesertPyramidLockdownOverlord:
		case DispatchMissionType.DoAmpTowerMegaPurification:
			IsSafeMission = true;
			MayBeGivenDirectly = true;
			NPCEligibilityRangeMultiplier = 0;
			switch (Type)
			{
			case DispatchMissionType.DoFocalTowerRevealWorld:
				RequiresTileType = WorldMapTileType.DeciduousForestMagicFocalTower;
				RequiresClassType = NPCClassType.Scout;
				SoundEffectToPlayOnUse = "EmitLight";
				break;
			case DispatchMissionType.DoDesertPyramidLockdownOverlord:
				RequiresTileType = WorldMapTileType.DesertPyramid;
				RequiresClassType = NPCClassType.Soldier;
				SoundEffectToPlayOnUse = "BigExplosion";
				break;
			case DispatchMissionType.DoAmpTowerMegaPurification:
				RequiresTileType = WorldMapTileType.AncientDesertAmplifierTower;
				RequiresClassType = NPCClassType.Skirmisher;
				SoundEffectToPlayOnUse = "GrowSpell";
				break;
			}
			break;
		// Attacks need no extra settings, but they must be listed so the default case does not
		// throw.
		case DispatchMissionType.AttackEnemyBuilding:
		case DispatchMissionType.AttackAdjacentTiles:
			break;
		// Any type not handled above stops construction, and with it Initialize.
		default:
			throw new Exception("DispatchMissionTypeData.ctor: no switch case defined for DispatchMissionType '" + Type.ToString() + "'!");
		}
		if (loadText)
		{
			// An empty string means the text is not yet set, so only text the switch left empty is
			// looked up here.
			if (BaseName == "")
			{
				if (IsDevOnlyType)
				{
					BaseName = Type.ToString().Replace('_', ' ');
				}
				else
				{
					BaseName = Language.Current.GetValue("DispatchMissionType_Name_" + Type.ToString());
				}
			}
			if (BaseDescription == "")
			{
				if (IsDevOnlyType)
				{
					BaseDescription = BaseName;
				}
				else
				{
					BaseDescription = Language.Current.GetValue("DispatchMissionType_Description_" + Type.ToString());
				}
			}
			// For each result type, numbered keys are read from 1 until the first missing one,
			// e.g. MissionResults_ConvertTile_SuccessWithNoWounded_1, then _2, and so on. A gap in
			// the numbering ends the list there, and a result type with no keys gets an empty
			// list.
			for (DispatchMissionResultType dispatchMissionResultType = DispatchMissionResultType.SuccessWithNoWounded; dispatchMissionResultType < DispatchMissionResultType.Length; dispatchMissionResultType++)
			{
				List<string> list = new List<string>();
				for (int index = 1; ; index++)
				{
					string keyname = "MissionResults_" + resultKeyPrefix + "_" + dispatchMissionResultType + "_" + index;
					if (!Language.CurrentDispatchResults.Contains(keyname))
					{
						break;
					}
					list.Add(Language.CurrentDispatchResults.GetValue(keyname));
				}
				ResultStrings[(int)dispatchMissionResultType] = list;
			}
		}
		// Loads DispatchMissionIcons/<type name> at 64 pixels with clamped texture wrapping.
		if (loadIcon && Icon == null)
		{
			Icon = Game.Instance.LoadImage("DispatchMissionIcons/" + iconName, 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
		}
	}

	/// <summary>
	/// Builds every Lookup entry and the total party kill strings. Later calls return at once, so
	/// text loaded here is not refreshed by calling it again.
	/// </summary>
	public static void Initialize()
	{
		if (HasInitialized)
		{
			return;
		}
		HasInitialized = true;
		for (DispatchMissionType dispatchMissionType = DispatchMissionType.None; dispatchMissionType < DispatchMissionType.Length; dispatchMissionType++)
		{
			Lookup[(int)dispatchMissionType] = new DispatchMissionTypeData(dispatchMissionType);
		}
		// Cleared before reloading so the list cannot hold duplicates; keys are read from 1 until
		// the first missing number.
		TotalPartyKillResultStrings.Clear();
		for (int index = 1; ; index++)
		{
			string keyname = "MissionResults_TotalPartyKill_" + index;
			if (!Language.CurrentDispatchResults.Contains(keyname))
			{
				break;
			}
			TotalPartyKillResultStrings.Add(Language.CurrentDispatchResults.GetValue(keyname));
		}
	}

	/// <summary>
	/// Runs the checks in a fixed order and returns the first failure, or Unknown when the mission
	/// may run. With a non-null AllNonDisplayBlockingResultTypes, some failures are added to the
	/// list and evaluation continues: already acted, overlord token, corruption, class mismatch, no
	/// ally present and too little scrap. The first collected one is returned at the end.
	/// ExpectedScrapCost becomes nonzero only for conversions that pass the convertibility check.
	/// </summary>
	public AbilityUseResultType GetIsEligibleToExecute(NPCStateDescriptor NPCsToDoMission, bool CareAboutEntityMissing, Region TargetRegion, List<AbilityUseResultType> AllNonDisplayBlockingResultTypes, out bool FoundDisplayBlockingResultType, out int ExpectedScrapCost, AbilityUseResult Result)
	{
		// Defaults to blocking, so every early return reports a display-blocking failure.
		FoundDisplayBlockingResultType = true;
		ExpectedScrapCost = 0;
		if (CareAboutEntityMissing)
		{
			if (NPCsToDoMission == null)
			{
				return AbilityUseResultType.FailedDueToMissingTargetEntity;
			}
			// This pattern follows each check. When Result came from another process, a failure it
			// recorded is returned even if the local check passed, so this process reaches the
			// same verdict.
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToMissingTargetEntity)
			{
				return AbilityUseResultType.FailedDueToMissingTargetEntity;
			}
		}
		// Free actions skip the already-acted check; the free-action state is read from the live
		// world.
		if (!GetEffectiveIsFreeAction() && NPCsToDoMission != null && NPCsToDoMission.AllyData != null && NPCsToDoMission.AllyData.HasActedThisTurn)
		{
			if (AllNonDisplayBlockingResultTypes != null)
			{
				AllNonDisplayBlockingResultTypes.Add(AbilityUseResultType.FailedDueToHasAlreadyActed);
			}
			else
			{
				return AbilityUseResultType.FailedDueToHasAlreadyActed;
			}
		}
		else if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToHasAlreadyActed)
		{
			return AbilityUseResultType.FailedDueToHasAlreadyActed;
		}
		// Tutorial restrictions apply only to rally and directly given missions. A nonzero mission
		// type or tile type in the current tutorial step must match this mission and the target
		// region.
		if (Type == DispatchMissionType.RallySurvivors || MayBeGivenDirectly)
		{
			TutorialRequirementSet currentTutorialRequirement = World.Instance.GetCurrentTutorialRequirement();
			if (currentTutorialRequirement.DispatchType != 0 && currentTutorialRequirement.DispatchType != Type)
			{
				return AbilityUseResultType.FailedDueToConflictsWithTutorialRequirements;
			}
			if (currentTutorialRequirement.TileType != 0 && TargetRegion != null && currentTutorialRequirement.TileType != TargetRegion.TypeData.TileType)
			{
				return AbilityUseResultType.FailedDueToConflictsWithTutorialRequirements;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToConflictsWithTutorialRequirements)
			{
				return AbilityUseResultType.FailedDueToConflictsWithTutorialRequirements;
			}
		}
		// Every check after this point dereferences TargetRegion, so a missing region fails here
		// first.
		if (TargetRegion == null)
		{
			return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
		}
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion)
		{
			return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
		}
		// Regions holding the overlord token or corruption fail these checks; they are collected
		// rather than returned when a list is supplied.
		if (TargetRegion.HasOverlordToken)
		{
			if (AllNonDisplayBlockingResultTypes != null)
			{
				AllNonDisplayBlockingResultTypes.Add(AbilityUseResultType.FailedDueToTargetRegionHasOverlordToken);
			}
			else
			{
				return AbilityUseResultType.FailedDueToTargetRegionHasOverlordToken;
			}
		}
		else if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHasOverlordToken)
		{
			return AbilityUseResultType.FailedDueToTargetRegionHasOverlordToken;
		}
		if (TargetRegion.IsCorrupted)
		{
			if (AllNonDisplayBlockingResultTypes != null)
			{
				AllNonDisplayBlockingResultTypes.Add(AbilityUseResultType.FailedDueToCannotEnterCorruptedRegion);
			}
			else
			{
				return AbilityUseResultType.FailedDueToCannotEnterCorruptedRegion;
			}
		}
		else if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToCannotEnterCorruptedRegion)
		{
			return AbilityUseResultType.FailedDueToCannotEnterCorruptedRegion;
		}
		// A firestorm on the region blocks every mission except rallying. This failure is returned
		// at once even when a collection list is supplied.
		if (TargetRegion.DebuffedByOverlordSpellType == OverlordSpellType.Firestorm && Type != DispatchMissionType.RallySurvivors)
		{
			return AbilityUseResultType.FailedDueToCannotWorkInFirestorm;
		}
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToCannotWorkInFirestorm)
		{
			return AbilityUseResultType.FailedDueToCannotWorkInFirestorm;
		}
		// Only missions with a required tile type check it; the special powers run only from their
		// landmark.
		if (RequiresTileType != 0 && TargetRegion.TypeData.TileType != RequiresTileType)
		{
			return AbilityUseResultType.FailedDueToDoesNotMatchRequiredTileType;
		}
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToDoesNotMatchRequiredTileType)
		{
			return AbilityUseResultType.FailedDueToDoesNotMatchRequiredTileType;
		}
		// A null NPC counts as a mismatch. The result type names the required class, and any class
		// other than scout or skirmisher is reported as soldier.
		if (RequiresClassType != 0 && (NPCsToDoMission == null || NPCsToDoMission.AllyData.ClassType != RequiresClassType))
		{
			AbilityUseResultType classMismatchResult = RequiresClassType switch
			{
				NPCClassType.Scout => AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Scout, 
				NPCClassType.Skirmisher => AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Skirmisher, 
				_ => AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Soldier, 
			};
			if (AllNonDisplayBlockingResultTypes != null)
			{
				AllNonDisplayBlockingResultTypes.Add(classMismatchResult);
			}
			else
			{
				return classMismatchResult;
			}
		}
		else if (Result != null && !Result.IsBeingGeneratedByThisProcess)
		{
			if (Result.ResultType == AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Scout)
			{
				return AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Scout;
			}
			if (Result.ResultType == AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Skirmisher)
			{
				return AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Skirmisher;
			}
			if (Result.ResultType == AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Soldier)
			{
				return AbilityUseResultType.FailedDueToDoesNotMatchRequiredClassType_Soldier;
			}
		}
		// Conversions (multiplier 0 and no required class) need an allied NPC already on mission
		// at the target coordinates.
		if (NPCEligibilityRangeMultiplier == 0 && RequiresClassType == NPCClassType.None && !World.Instance.GetAreThereAnyNPCAlliesOnMissionAt(TargetRegion.WorldMapCoordinateX, TargetRegion.WorldMapCoordinateY))
		{
			if (AllNonDisplayBlockingResultTypes != null)
			{
				AllNonDisplayBlockingResultTypes.Add(AbilityUseResultType.FailedDueToNoNPCsInRangeToDoMission);
			}
			else
			{
				return AbilityUseResultType.FailedDueToNoNPCsInRangeToDoMission;
			}
		}
		else if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNoNPCsInRangeToDoMission)
		{
			return AbilityUseResultType.FailedDueToNoNPCsInRangeToDoMission;
		}
		// Checks that depend on the mission type and the target region itself.
		switch (Type)
		{
		// Clinic, factory and farm tiles cannot be scavenged; every other building type passes.
		case DispatchMissionType.ScavengeResources:
			switch (TargetRegion.TypeData.BuildingType)
			{
			case GeneralBuildingType.Clinic:
			case GeneralBuildingType.Factory:
			case GeneralBuildingType.Farm:
				return AbilityUseResultType.FailedDueToCannotScavengeProductionTile;
			default:
				if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToCannotScavengeProductionTile)
				{
					return AbilityUseResultType.FailedDueToCannotScavengeProductionTile;
				}
				break;
			}
			break;
		// Each work mission needs the matching production building on the target tile.
		case DispatchMissionType.WorkFarm:
			if (TargetRegion.TypeData.BuildingType != GeneralBuildingType.Farm)
			{
				return AbilityUseResultType.FailedDueToNoFoodProductionInRegion;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNoFoodProductionInRegion)
			{
				return AbilityUseResultType.FailedDueToNoFoodProductionInRegion;
			}
			break;
		case DispatchMissionType.WorkScrapFactory:
			if (TargetRegion.TypeData.BuildingType != GeneralBuildingType.Factory)
			{
				return AbilityUseResultType.FailedDueToNoScrapProductionInRegion;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNoScrapProductionInRegion)
			{
				return AbilityUseResultType.FailedDueToNoScrapProductionInRegion;
			}
			break;
		case DispatchMissionType.WorkClinic:
			if (TargetRegion.TypeData.BuildingType != GeneralBuildingType.Clinic)
			{
				return AbilityUseResultType.FailedDueToNotClinicRegion;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNotClinicRegion)
			{
				return AbilityUseResultType.FailedDueToNotClinicRegion;
			}
			break;
		// Rallying needs the target tile to be free of any NPC.
		case DispatchMissionType.RallySurvivors:
			if (TargetRegion.GetNPCHereOrNull() != null)
			{
				return AbilityUseResultType.FailedDueToNPCAlreadyThere;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNPCAlreadyThere)
			{
				return AbilityUseResultType.FailedDueToNPCAlreadyThere;
			}
			break;
		// Time can only advance when no region in the world is corrupted; a single corrupted
		// region blocks it.
		case DispatchMissionType.AdvanceTime:
			for (int i = 0; i < World.Instance.AllRegions.Count; i++)
			{
				if (World.Instance.AllRegions[i].IsCorrupted)
				{
					return AbilityUseResultType.FailedDueToCannotAdvanceTimeUntilContinentPurified;
				}
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToCannotAdvanceTimeUntilContinentPurified)
			{
				return AbilityUseResultType.FailedDueToCannotAdvanceTimeUntilContinentPurified;
			}
			break;
		case DispatchMissionType.ConvertRegionToIceAgeClinic:
		case DispatchMissionType.ConvertRegionToIceAgeFactory:
		case DispatchMissionType.ConvertRegionToIceAgeHousing:
		case DispatchMissionType.ConvertRegionToIceAgeCoveredFarm:
		case DispatchMissionType.ConvertRegionToDesertFactory:
		case DispatchMissionType.ConvertRegionToDesertHousing:
		case DispatchMissionType.ConvertRegionToDesertSalvageYard:
		case DispatchMissionType.ConvertRegionToOceanShallowsCoveredFarm:
		case DispatchMissionType.ConvertRegionToOceanShallowsHousing:
		case DispatchMissionType.ConvertRegionToDeciduousForestTown:
		case DispatchMissionType.ConvertRegionToDeciduousForestMagicFocalTower:
		case DispatchMissionType.ConvertRegionToEvergreenForestTown:
		case DispatchMissionType.ConvertRegionToAncientDesertAmplifierTower:
		case DispatchMissionType.ConvertRegionToColdDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToHeatDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToIvoryTower:
		case DispatchMissionType.ConvertRegionToThawingMilitaryIndustrialComplex:
		case DispatchMissionType.ConvertRegionToDesertPyramid:
		case DispatchMissionType.ConvertRegionToGrasslandFarmland:
		case DispatchMissionType.ConvertRegionToGrasslandHomes:
		case DispatchMissionType.ConvertRegionToGrasslandChateau:
		case DispatchMissionType.ConvertRegionToGrasslandCityHall:
		case DispatchMissionType.ConvertRegionToAbandonedTownClinic:
		case DispatchMissionType.ConvertRegionToAbandonedTownFactory:
		case DispatchMissionType.ConvertRegionToAbandonedTownHomes:
		case DispatchMissionType.ConvertRegionToSwampCastle:
		case DispatchMissionType.ConvertRegionToDesertFortifications:
		case DispatchMissionType.ConvertRegionToDeciduousForestFortifications:
		case DispatchMissionType.ConvertRegionToEvergreenForestFortifications:
		case DispatchMissionType.ConvertRegionToGrasslandFortifications:
		case DispatchMissionType.ConvertRegionToIceAgeForestFortifications:
		case DispatchMissionType.ConvertRegionToIceAgePlainsFortifications:
		case DispatchMissionType.ConvertRegionToOceanShallowsFortifications:
		case DispatchMissionType.ConvertRegionToSwampFortifications:
		case DispatchMissionType.ConvertRegionToThawingForestFortifications:
		case DispatchMissionType.ConvertRegionToThawingPlainsFortifications:
		case DispatchMissionType.ConvertRegionToAbandonedTownWatchtower:
		case DispatchMissionType.ConvertRegionToThawingClinic:
		case DispatchMissionType.ConvertRegionToJunkyardClinic:
			// The current tile's data must list the target tile type as a valid transformation.
			if (!TargetRegion.TypeData.CanBeTransformedInto.Contains(TargetTileType))
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingConvertableToThat;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionNotBeingConvertableToThat)
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingConvertableToThat;
			}
			// The cost comes from the target tile type's data. For example, a cost of 5 with 3
			// scrap stockpiled fails with insufficient scrap, while 5 or more stockpiled passes.
			ExpectedScrapCost = WorldMapTileTypeData.Lookup[(int)TargetTileType].ScrapCostToConvertIntoThis;
			if (World.Instance.StockpiledScrap < ExpectedScrapCost)
			{
				if (AllNonDisplayBlockingResultTypes != null)
				{
					AllNonDisplayBlockingResultTypes.Add(AbilityUseResultType.FailedDueToInsufficientScrap);
				}
				else
				{
					return AbilityUseResultType.FailedDueToInsufficientScrap;
				}
			}
			else if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToInsufficientScrap)
			{
				return AbilityUseResultType.FailedDueToInsufficientScrap;
			}
			break;
		case DispatchMissionType.AttackEnemyBuilding:
			// A building can be attacked only if its data names a tile it reduces to.
			if (TargetRegion.TypeData.CanBeReducedByAttackDispatchMissionTo == WorldMapTileType.None)
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission)
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission;
			}
			break;
		case DispatchMissionType.AttackAdjacentTiles:
		{
			// Neighbours are recomputed first. The four neighbours are then counted with the same
			// predicate Execute uses to reduce them, and zero eligible neighbours fails.
			int TargetRegionCount = 0;
			TargetRegion.CalculateAdjacentRegions();
			Helper_CheckNeighborForAttackAdjacentPossibility(ref TargetRegionCount, TargetRegion.RegionToNorth);
			Helper_CheckNeighborForAttackAdjacentPossibility(ref TargetRegionCount, TargetRegion.RegionToSouth);
			Helper_CheckNeighborForAttackAdjacentPossibility(ref TargetRegionCount, TargetRegion.RegionToEast);
			Helper_CheckNeighborForAttackAdjacentPossibility(ref TargetRegionCount, TargetRegion.RegionToWest);
			if (TargetRegionCount <= 0)
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission)
			{
				return AbilityUseResultType.FailedDueToTargetRegionNotBeingEligibleForAttackMission;
			}
			break;
		}
		case DispatchMissionType.RecruitSurvivor:
			// Recruiting needs a survivor class on the region; None means there is no survivor.
			if (TargetRegion.HasUnrecruitedSurvivor == NPCClassType.None)
			{
				return AbilityUseResultType.FailedDueToTargetRegionHasNoSurvivor;
			}
			if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToTargetRegionHasNoSurvivor)
			{
				return AbilityUseResultType.FailedDueToTargetRegionHasNoSurvivor;
			}
			break;
		}
		// Reached only when nothing was returned early; directly given missions are then reported
		// as not display-blocking.
		FoundDisplayBlockingResultType = !MayBeGivenDirectly;
		// The first collected failure wins, in check order; an empty or null list yields Unknown,
		// meaning eligible.
		if (AllNonDisplayBlockingResultTypes != null && AllNonDisplayBlockingResultTypes.Count > 0)
		{
			return AllNonDisplayBlockingResultTypes[0];
		}
		return AbilityUseResultType.Unknown;
	}

	/// <summary>
	/// True when the free-action tile type is set and some region of that type currently has an NPC
	/// on it. It reads live world state, so the answer can change between the eligibility check and
	/// the end of Execute.
	/// </summary>
	public bool GetEffectiveIsFreeAction()
	{
		if (IsFreeActionIfThisTileTypeIsControlled == WorldMapTileType.None)
		{
			return false;
		}
		if (null == World.Instance.GetFirstRegionThatMeets((Region RegionToEvaluate) => RegionToEvaluate.TypeData.TileType == IsFreeActionIfThisTileTypeIsControlled && RegionToEvaluate.GetNPCHereOrNull() != null))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies the mission and returns Unknown on success or the first failure found. Eligibility
	/// runs again with no collection list, so any failure stops the method before world state
	/// changes. It then seeds the shared random number generator, applies the per-type effects,
	/// moves the NPC to the target, resolves any monster there and marks the NPC as having acted.
	/// For directly given skill missions it builds ResultsMessage; otherwise ResultsMessage is left
	/// empty.
	/// </summary>
	public AbilityUseResultType Execute(NPCStateDescriptor NPCsToDoMission, Region TargetRegion, AbilityUseResult Result, int MessageIDForRandomSeed, out string ResultsMessage)
	{
		TurnEventsRecord pendingTurnEventsRecord = World.Instance.PendingTurnEventsRecord;
		ResultsMessage = "";
		bool FoundDisplayBlockingResultType;
		int ExpectedScrapCost;
		// A null collection list makes every failure return immediately, so Unknown here means all
		// checks passed.
		AbilityUseResultType isEligibleToExecute = GetIsEligibleToExecute(NPCsToDoMission, CareAboutEntityMissing: true, TargetRegion, null, out FoundDisplayBlockingResultType, out ExpectedScrapCost, Result);
		if (isEligibleToExecute != AbilityUseResultType.Unknown)
		{
			return isEligibleToExecute;
		}
		NPCStateDescriptor npc = NPCsToDoMission;
		if (npc == null)
		{
			return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;
		}
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC)
		{
			return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;
		}
		// Built before any changes, so a failure here leaves the world untouched; its group name
		// fills the results message.
		WorkingNPCMissionStats workingNPCMissionStats = WorkingNPCMissionStats.Create(NPCsToDoMission, this, TargetRegion, CareAboutCosmetics: false);
		if (workingNPCMissionStats == null)
		{
			return AbilityUseResultType.FailedDueToUnableToCreateNPCDispatchMissionData;
		}
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.FailedDueToUnableToCreateNPCDispatchMissionData)
		{
			return AbilityUseResultType.FailedDueToUnableToCreateNPCDispatchMissionData;
		}
		// Seeding from the message ID makes the later random pick of result text depend only on
		// that ID.
		NPCStateDescriptor.workingRandom.ReinitializeWithSeed(MessageIDForRandomSeed);
		// Snapshots are taken before the effects, and the message reports the difference. For
		// example, 10 food before and 13 after shows +3.
		int foodBefore = World.Instance.StockpiledFood;
		int scrapBefore = World.Instance.StockpiledScrap;
		int populationBefore = World.Instance.GetTotalSurvivorPopulation();
		int moraleBefore = World.Instance.CurrentMorale;
		// Undo is disallowed by default; only RallySurvivors turns it back on below.
		npc.AllyData.IsAllowedToUndoMove = false;
		switch (Type)
		{
		case DispatchMissionType.ScavengeResources:
		{
			// Yields double while any desert salvage yard has an NPC on it. Each yield is then
			// raised to at least 1, so 0 becomes 1 and 3 becomes 6.
			int foodGained = TargetRegion.TypeData.GetFoodToScavenge();
			int scrapGained = TargetRegion.TypeData.GetScrapToScavenge();
			if (null != World.Instance.GetFirstRegionThatMeets((Region RegionToEvaluate) => RegionToEvaluate.TypeData.TileType == WorldMapTileType.DesertSalvageYard && RegionToEvaluate.GetNPCHereOrNull() != null))
			{
				foodGained *= 2;
				scrapGained *= 2;
			}
			if (foodGained < 1)
			{
				foodGained = 1;
			}
			if (scrapGained < 1)
			{
				scrapGained = 1;
			}
			World.Instance.StockpiledFood += foodGained;
			World.Instance.StockpiledScrap += scrapGained;
			if (foodGained > 0)
			{
				TurnEvent foodEvent = TurnEvent.Create(TurnEventType.JustFoodScavengedByNPC);
				foodEvent.String1 = npc.Entity.GetEffectiveEntityName();
				foodEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
				foodEvent.Int1 = foodGained;
				foodEvent.TileType = TargetRegion.TypeData.TileType;
				pendingTurnEventsRecord.AddEvent(foodEvent);
			}
			if (scrapGained > 0)
			{
				TurnEvent scrapEvent = TurnEvent.Create(TurnEventType.JustScrapScavengedByNPC);
				scrapEvent.String1 = npc.Entity.GetEffectiveEntityName();
				scrapEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
				scrapEvent.Int1 = scrapGained;
				scrapEvent.TileType = TargetRegion.TypeData.TileType;
				pendingTurnEventsRecord.AddEvent(scrapEvent);
			}
			break;
		}
		case DispatchMissionType.RecruitSurvivor:
			// The helper reads HasUnrecruitedSurvivor to choose the class, so the field is cleared
			// only after it returns.
			Helper_DoActualRecruitSurvivor(TargetRegion, Result, npc, FromCheat: false);
			TargetRegion.HasUnrecruitedSurvivor = NPCClassType.None;
			break;
		case DispatchMissionType.WorkFarm:
		{
			// Raised to at least 1, so a farm whose data gives 0 food still adds 1; the scrap
			// factory below follows the same rule.
			int foodToProduceWhenWorked = TargetRegion.TypeData.GetFoodToProduceWhenWorked();
			if (foodToProduceWhenWorked < 1)
			{
				foodToProduceWhenWorked = 1;
			}
			World.Instance.StockpiledFood += foodToProduceWhenWorked;
			TargetRegion.HasEverHelpedThePlayer = true;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.FoodProducedByNPC);
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			turnEvent.Int1 = foodToProduceWhenWorked;
			turnEvent.TileType = TargetRegion.TypeData.TileType;
			pendingTurnEventsRecord.AddEvent(turnEvent);
			break;
		}
		case DispatchMissionType.WorkScrapFactory:
		{
			int scrapToProduceWhenWorked = TargetRegion.TypeData.GetScrapToProduceWhenWorked();
			if (scrapToProduceWhenWorked < 1)
			{
				scrapToProduceWhenWorked = 1;
			}
			World.Instance.StockpiledScrap += scrapToProduceWhenWorked;
			TargetRegion.HasEverHelpedThePlayer = true;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.ScrapProducedByNPC);
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			turnEvent.Int1 = scrapToProduceWhenWorked;
			turnEvent.TileType = TargetRegion.TypeData.TileType;
			pendingTurnEventsRecord.AddEvent(turnEvent);
			break;
		}
		case DispatchMissionType.WorkClinic:
		{
			// Heals every recruited survivor in the world by one point, not only NPCs on the
			// clinic tile.
			for (int index = 0; index < World.Instance.NPCStateDescriptors.Count; index++)
			{
				NPCStateDescriptor otherNPC = World.Instance.NPCStateDescriptors[index];
				if (otherNPC.AllyData != null && otherNPC.AllyData.SurvivorState == SurvivorState.RecruitedSurvivor)
				{
					otherNPC.AllyData.HealByOnePoint();
				}
			}
			break;
		}
		case DispatchMissionType.ConvertRegionToIceAgeClinic:
		case DispatchMissionType.ConvertRegionToIceAgeFactory:
		case DispatchMissionType.ConvertRegionToIceAgeHousing:
		case DispatchMissionType.ConvertRegionToIceAgeCoveredFarm:
		case DispatchMissionType.ConvertRegionToDesertFactory:
		case DispatchMissionType.ConvertRegionToDesertHousing:
		case DispatchMissionType.ConvertRegionToDesertSalvageYard:
		case DispatchMissionType.ConvertRegionToOceanShallowsCoveredFarm:
		case DispatchMissionType.ConvertRegionToOceanShallowsHousing:
		case DispatchMissionType.ConvertRegionToDeciduousForestTown:
		case DispatchMissionType.ConvertRegionToDeciduousForestMagicFocalTower:
		case DispatchMissionType.ConvertRegionToEvergreenForestTown:
		case DispatchMissionType.ConvertRegionToAncientDesertAmplifierTower:
		case DispatchMissionType.ConvertRegionToColdDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToHeatDispersalTransmissionTower:
		case DispatchMissionType.ConvertRegionToIvoryTower:
		case DispatchMissionType.ConvertRegionToThawingMilitaryIndustrialComplex:
		case DispatchMissionType.ConvertRegionToDesertPyramid:
		case DispatchMissionType.ConvertRegionToGrasslandFarmland:
		case DispatchMissionType.ConvertRegionToGrasslandHomes:
		case DispatchMissionType.ConvertRegionToGrasslandChateau:
		case DispatchMissionType.ConvertRegionToGrasslandCityHall:
		case DispatchMissionType.ConvertRegionToAbandonedTownClinic:
		case DispatchMissionType.ConvertRegionToAbandonedTownFactory:
		case DispatchMissionType.ConvertRegionToAbandonedTownHomes:
		case DispatchMissionType.ConvertRegionToSwampCastle:
		case DispatchMissionType.ConvertRegionToDesertFortifications:
		case DispatchMissionType.ConvertRegionToDeciduousForestFortifications:
		case DispatchMissionType.ConvertRegionToEvergreenForestFortifications:
		case DispatchMissionType.ConvertRegionToGrasslandFortifications:
		case DispatchMissionType.ConvertRegionToIceAgeForestFortifications:
		case DispatchMissionType.ConvertRegionToIceAgePlainsFortifications:
		case DispatchMissionType.ConvertRegionToOceanShallowsFortifications:
		case DispatchMissionType.ConvertRegionToSwampFortifications:
		case DispatchMissionType.ConvertRegionToThawingForestFortifications:
		case DispatchMissionType.ConvertRegionToThawingPlainsFortifications:
		case DispatchMissionType.ConvertRegionToAbandonedTownWatchtower:
		case DispatchMissionType.ConvertRegionToThawingClinic:
		case DispatchMissionType.ConvertRegionToJunkyardClinic:
		{
			// The tile is switched first because the cost and morale below are read from the
			// region's new type data.
			TargetRegion.SwitchWorldTileTypeTo(TargetTileType);
			World.Instance.StockpiledScrap -= TargetRegion.TypeData.ScrapCostToConvertIntoThis;
			TargetRegion.HasEverHelpedThePlayer = true;
			World.Instance.CurrentMorale += TargetRegion.TypeData.MoraleGainWhenBuiltByResistance;
			// A scrap event is recorded only when the conversion cost something.
			if (TargetRegion.TypeData.ScrapCostToConvertIntoThis > 0)
			{
				TurnEvent scrapEvent = TurnEvent.Create(TurnEventType.NPCSpentScrapConvertingTile);
				scrapEvent.Int1 = TargetRegion.TypeData.ScrapCostToConvertIntoThis;
				scrapEvent.String1 = npc.Entity.GetEffectiveEntityName();
				scrapEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
				scrapEvent.TileType = TargetRegion.TypeData.TileType;
				pendingTurnEventsRecord.AddEvent(scrapEvent);
			}
			TurnEvent convertEvent;
			// A positive morale gain selects the event variant that carries the amount.
			if (TargetRegion.TypeData.MoraleGainWhenBuiltByResistance > 0)
			{
				convertEvent = TurnEvent.Create(TurnEventType.NPCConvertedTileWithMoraleGain);
				convertEvent.Int1 = TargetRegion.TypeData.MoraleGainWhenBuiltByResistance;
			}
			else
			{
				convertEvent = TurnEvent.Create(TurnEventType.NPCConvertedTile);
			}
			convertEvent.String1 = npc.Entity.GetEffectiveEntityName();
			convertEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			convertEvent.TileType = TargetRegion.TypeData.TileType;
			pendingTurnEventsRecord.AddEvent(convertEvent);
			break;
		}
		case DispatchMissionType.AttackEnemyBuilding:
		{
			TurnEvent turnEvent;
			// The event and morale come from the tile's data before it is reduced, so the switch
			// must stay last.
			if (TargetRegion.TypeData.MoraleGainWhenDestroyedByResistance > 0)
			{
				turnEvent = TurnEvent.Create(TurnEventType.TileDestroyedByNPCWithMoraleGain);
				turnEvent.Int1 = TargetRegion.TypeData.MoraleGainWhenDestroyedByResistance;
			}
			else
			{
				turnEvent = TurnEvent.Create(TurnEventType.TileDestroyedByNPC);
			}
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			turnEvent.TileType = TargetRegion.TypeData.TileType;
			pendingTurnEventsRecord.AddEvent(turnEvent);
			World.Instance.CurrentMorale += TargetRegion.TypeData.MoraleGainWhenDestroyedByResistance;
			TargetRegion.SwitchWorldTileTypeTo(TargetRegion.TypeData.CanBeReducedByAttackDispatchMissionTo);
			break;
		}
		case DispatchMissionType.AttackAdjacentTiles:
		{
			// Reduces each eligible neighbour using the same predicate the eligibility count used,
			// then records one event for the attack.
			TargetRegion.CalculateAdjacentRegions();
			Helper_ProcessNeighborForAttackAdjacent(TargetRegion.RegionToNorth);
			Helper_ProcessNeighborForAttackAdjacent(TargetRegion.RegionToSouth);
			Helper_ProcessNeighborForAttackAdjacent(TargetRegion.RegionToEast);
			Helper_ProcessNeighborForAttackAdjacent(TargetRegion.RegionToWest);
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.AdjacentTilesDestroyedByNPC);
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			pendingTurnEventsRecord.AddEvent(turnEvent);
			break;
		}
		case DispatchMissionType.AdvanceTime:
			// Multiplayer clients do not queue the turn advance themselves.
			if (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
			{
				QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(-1L, Ability.Create(AbilityType.AdvanceTurnRaw));
				Game.Instance.QueueAbilityUse(queuedAbilityUse);
			}
			break;
		case DispatchMissionType.DoFocalTowerRevealWorld:
		{
			int scoutedCount = 0;
			// Flags every unscouted region and counts them for the event; regions already scouted
			// are skipped and not counted.
			for (int k = 0; k < World.Instance.AllRegions.Count; k++)
			{
				Region region = World.Instance.AllRegions[k];
				if (region.IsScouted)
				{
					continue;
				}
				World.Instance.AllRegions[k].FlagAsScouted();
				scoutedCount++;
			}
			TargetRegion.SwitchWorldTileTypeTo(WorldMapTileType.DeciduousForestMagicFocalTower_Destroyed);
			World.Instance.CurrentMorale += World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.NPCUsedFocalTower);
			turnEvent.Int1 = World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			turnEvent.Int2 = scoutedCount;
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			pendingTurnEventsRecord.AddEvent(turnEvent);
			break;
		}
		case DispatchMissionType.DoDesertPyramidLockdownOverlord:
		{
			// Adds two turns to any lockdown already in effect.
			World.Instance.NumberOfTurnsOverlordIsLockedDown += 2;
			TargetRegion.SwitchWorldTileTypeTo(WorldMapTileType.DesertPyramid_Destroyed);
			World.Instance.CurrentMorale += World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.NPCUsedPyramid);
			turnEvent.Int1 = World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			turnEvent.String1 = npc.Entity.GetEffectiveEntityName();
			pendingTurnEventsRecord.AddEvent(turnEvent);
			break;
		}
		case DispatchMissionType.DoAmpTowerMegaPurification:
			Helper_DoMassPurify(TargetRegion, npc, FromCheat: false);
			break;
		case DispatchMissionType.RallySurvivors:
			// Rally can be undone. The undo point is the NPC's location before the move applied
			// below.
			npc.AllyData.IsAllowedToUndoMove = true;
			npc.AllyData.PointToUndoTowards = npc.AllyData.WorldMapLocation;
			break;
		}
		NPCStateDescriptor reportingNPC = null;
		NPCStateDescriptor missionNPC = NPCsToDoMission;
		// Every mission moves the NPC onto the target tile; the monster lookup then uses that new
		// position.
		missionNPC.AllyData.WorldMapLocation = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
		WorldMapMonster monster = World.Instance.GetWorldMapMonsterAt(missionNPC.AllyData.WorldMapLocation);
		if (monster != null)
		{
			// Combat can kill the NPC, which the survivor-state check below detects.
			Ability.DoCombatBetweenNPCAndWorldMapMonster(TargetRegion, missionNPC, monster, Result);
		}
		// An NPC killed in combat is not marked as acted and keeps its previous mission type.
		if (missionNPC.AllyData.SurvivorState != SurvivorState.RecruitedButDeadSurvivor)
		{
			if (reportingNPC == null)
			{
				reportingNPC = missionNPC;
			}
			// Checked after the move, so the free-action condition sees the NPC's new position.
			if (!GetEffectiveIsFreeAction())
			{
				missionNPC.AllyData.HasActedThisTurn = true;
			}
			missionNPC.AllyData.LastDispatchMissionType = Type;
		}
		// Only conversions and special powers build a message, because they are the only directly
		// given missions without the non-skill flag.
		if (!IsNonSkillMission && MayBeGivenDirectly)
		{
			DispatchMissionResultType index = DispatchMissionResultType.SuccessWithNoWounded;
			List<string> list = ResultStrings[(int)index];
			StringBuilder stringBuilder = new StringBuilder();
			if (reportingNPC != null)
			{
				// The header names the reporting NPC in light yellow, followed by the localized
				// reporter suffix and a blank line.
				stringBuilder.Append(ColorMath.LightYellowString).Append(reportingNPC.Entity.GetEffectiveEntityName()).Append(ColorMath.WhiteString)
					.Append(Language.Current.GetValue("DispatchReporterSuffix"))
					.Append("\n\n");
			}
			else
			{
				// With no reporting NPC, the total party kill texts are used instead.
				list = TotalPartyKillResultStrings;
			}
			// A random text is picked from the chosen list with the seeded random number
			// generator; an empty list gives an empty format. The picked text can insert the group
			// name through {0}.
			string format = ((list.Count <= 0) ? "" : list[NPCStateDescriptor.workingRandom.Next(0, list.Count)]);
			string groupName = workingNPCMissionStats.GetEffectiveGroupName();
			stringBuilder.Append("[#8fc3fd]");
			stringBuilder.Append(string.Format(format, groupName));
			stringBuilder.Append("[#ffffff]");
			int netFood = World.Instance.StockpiledFood - foodBefore;
			int netScrap = World.Instance.StockpiledScrap - scrapBefore;
			int netPopulation = World.Instance.GetTotalSurvivorPopulation() - populationBefore;
			int netMorale = World.Instance.CurrentMorale - moraleBefore;
			// The resource section appears only if at least one of the four totals changed; each
			// zero change is skipped by the helper.
			if (netFood != 0 || netScrap != 0 || netPopulation != 0 || netMorale != 0)
			{
				stringBuilder.Append("\n\n");
				stringBuilder.Append(Language.Current.GetValue("DispatchResults_NetResourceChangeHeader"));
				Helper_AddNetResourceStringForDispatchResult(stringBuilder, netFood, "Resource_Food");
				Helper_AddNetResourceStringForDispatchResult(stringBuilder, netScrap, "Resource_Scrap");
				Helper_AddNetResourceStringForDispatchResult(stringBuilder, netPopulation, "Resource_Population");
				Helper_AddNetResourceStringForDispatchResult(stringBuilder, netMorale, "Resource_Morale");
			}
			ResultsMessage = stringBuilder.ToString();
		}
		return AbilityUseResultType.Unknown;
	}

	/// <summary>
	/// Purifies one ring of corruption: every corrupted region that allows indirect purification
	/// and touches at least one uncorrupted neighbour. Candidates are collected before any is
	/// changed, so a region purified in this pass does not spread to its own neighbours here. The
	/// world's auto-purification and auto-scouting then run. Unless FromCheat is set, it also
	/// destroys the amplifier tower, grants morale and records the event with the number of regions
	/// purified.
	/// </summary>
	public static void Helper_DoMassPurify(Region TargetRegion, NPCStateDescriptor NPC, bool FromCheat)
	{
		TurnEventsRecord pendingTurnEventsRecord = World.Instance.PendingTurnEventsRecord;
		// Captured before purifying so the method can detect whether this use purified a level-up
		// tower; a world level above 1 counts as already purified.
		bool levelUpTowerWasPurified = World.Instance.Level > 1 || null != World.Instance.GetFirstRegionThatMeets((Region RegionToEvaluate) => RegionToEvaluate.TypeData.TileType == WorldMapTileType.LevelUpTower && !RegionToEvaluate.IsCorrupted);
		List<Region> list = new List<Region>();
		for (int i = 0; i < World.Instance.AllRegions.Count; i++)
		{
			Region region = World.Instance.AllRegions[i];
			if (!region.IsCorrupted || !region.TypeData.CanBeIndirectlyPurified)
			{
				continue;
			}
			bool hasPurifiedNeighbor = false;
			// Checks the four adjacent regions; one uncorrupted neighbour is enough.
			for (int j = 0; j < 4; j++)
			{
				Region adjacentRegionByPsuedoIndex = region.GetAdjacentRegionByPsuedoIndex(j);
				if (adjacentRegionByPsuedoIndex != null && !adjacentRegionByPsuedoIndex.IsCorrupted)
				{
					hasPurifiedNeighbor = true;
				}
			}
			if (hasPurifiedNeighbor)
			{
				list.Add(region);
			}
		}
		for (int index = 0; index < list.Count; index++)
		{
			list[index].IsCorrupted = false;
		}
		// Runs after the direct purification so the world's own rules can react to the newly
		// uncorrupted regions.
		World.Instance.CheckAllRegionsForAutoPurification(IsDuringWorldGenOrLoad: false);
		World.Instance.CheckAllRegionsForAutoScouting();
		if (!FromCheat)
		{
			TargetRegion.SwitchWorldTileTypeTo(WorldMapTileType.AncientDesertAmplifierTower_Destroyed);
			World.Instance.CurrentMorale += World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			TurnEvent turnEvent = TurnEvent.Create(TurnEventType.NPCUsedAmpTower);
			turnEvent.Int1 = World.Instance.CurrentStrategicDifficulty.MoraleGainFromTriggeringSpecialPower;
			turnEvent.Int2 = list.Count;
			turnEvent.String1 = NPC.Entity.GetEffectiveEntityName();
			pendingTurnEventsRecord.AddEvent(turnEvent);
			bool levelUpTowerIsPurified = levelUpTowerWasPurified || null != World.Instance.GetFirstRegionThatMeets((Region RegionToEvaluate) => RegionToEvaluate.TypeData.TileType == WorldMapTileType.LevelUpTower && !RegionToEvaluate.IsCorrupted);
			// The interjection fires only on the change from no purified level-up tower to at
			// least one.
			if (!levelUpTowerWasPurified && levelUpTowerIsPurified)
			{
				Ability.QueueTextInterjectionForAllPlayers(TextInterjectionType.JustPurifiedLevelUpTower, "");
			}
		}
	}

	/// <summary>
	/// Adds a recruited NPC at the target and grants rescue morale. The process generating Result
	/// picks the entity type and class at random and stores the new NPC in Result. Other processes
	/// take the next stored NPC, so both sides get the same survivor. Result must not be null.
	/// Without an npcDescriptor the event is reported as generated by a city hall, and FromCheat
	/// records no event.
	/// </summary>
	public static void Helper_DoActualRecruitSurvivor(Region TargetRegion, AbilityUseResult Result, NPCStateDescriptor npcDescriptor, bool FromCheat)
	{
		TurnEventsRecord pendingTurnEventsRecord = World.Instance.PendingTurnEventsRecord;
		NPCStateDescriptor recruitedNPC;
		if (Result.IsBeingGeneratedByThisProcess)
		{
			List<GameEntityType> allNPCTypesRegardlessOfTimePeriod = GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod;
			// Entity type is chosen uniformly from every NPC type, regardless of time period.
			GameEntityType entityType = allNPCTypesRegardlessOfTimePeriod[Configuration.PermanentRandom.Next(0, allNPCTypesRegardlessOfTimePeriod.Count)];
			// Uses the region's survivor class, or picks scout, skirmisher or soldier with equal
			// chance when none is set.
			NPCClassType classType = TargetRegion.HasUnrecruitedSurvivor;
			if (classType == NPCClassType.None)
			{
				switch (Configuration.PermanentRandom.Next(0, 3))
				{
				case 0:
					classType = NPCClassType.Scout;
					break;
				case 1:
					classType = NPCClassType.Skirmisher;
					break;
				default:
					classType = NPCClassType.Soldier;
					break;
				}
			}
			// Creating the entity under the next primary key lets the world's descriptor for it be
			// found right after.
			GameEntity gameEntity = GameEntity.CreateNewForAbstractSpace(World.Instance.GetNextGameEntityPrimaryKeyID(entityType), entityType);
			recruitedNPC = World.Instance.FindDescriptorForNPC(gameEntity.PrimaryKeyID);
			recruitedNPC.AllyData.BeInitiallyRecruited();
			recruitedNPC.AllyData.WorldMapLocation = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
			recruitedNPC.AllyData.ClassType = classType;
			recruitedNPC.AllyData.SetCurrentPowerToStartingForClass();
			// Stored so that processes replaying this result can retrieve the same NPC.
			Result.AddNewlyCreatedNPC(recruitedNPC);
		}
		else
		{
			recruitedNPC = Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull(null);
		}
		// Called for both generated and replayed NPCs, after the NPC has been placed at the
		// target.
		World.Instance.DisplaceNPC(recruitedNPC, null);
		World.Instance.CurrentMorale += World.Instance.CurrentStrategicDifficulty.MoraleGainedPerRescue;
		if (!FromCheat)
		{
			TurnEvent turnEvent;
			if (npcDescriptor != null)
			{
				turnEvent = TurnEvent.Create(TurnEventType.NPCRescuedSurvivor);
				turnEvent.String1 = npcDescriptor.Entity.GetEffectiveEntityName();
				turnEvent.String2 = recruitedNPC.Entity.GetEffectiveEntityName();
				turnEvent.TileCoordinates1 = TargetRegion.GetWorldCoordinatesAsZenmevelPoint();
				turnEvent.TileType = TargetRegion.TypeData.TileType;
				turnEvent.Int1 = World.Instance.CurrentStrategicDifficulty.MoraleGainedPerRescue;
				pendingTurnEventsRecord.AddEvent(turnEvent);
			}
			else
			{
				turnEvent = TurnEvent.Create(TurnEventType.CityHallGeneratedSurvivor);
				turnEvent.String1 = recruitedNPC.Entity.GetEffectiveEntityName();
				turnEvent.Int1 = World.Instance.CurrentStrategicDifficulty.MoraleGainedPerRescue;
				pendingTurnEventsRecord.AddEvent(turnEvent);
			}
		}
	}

	/// <summary>
	/// Counts a neighbour that exists, can be targeted by adjacent attacks, has a nonzero reduced
	/// tile type, and is either not restricted to purified targets or not corrupted. This predicate
	/// must stay identical to the one in Helper_ProcessNeighborForAttackAdjacent, or eligibility
	/// and execution would disagree on targets.
	/// </summary>
	private static void Helper_CheckNeighborForAttackAdjacentPossibility(ref int TargetRegionCount, Region Neighbor)
	{
		if (Neighbor != null && Neighbor.TypeData.CanBeTargetOfAdjacentTileAttackDispatchMission && Neighbor.TypeData.CanBeReducedByAttackDispatchMissionTo != 0 && (!Neighbor.TypeData.CannotBeAttackedIfNotPurified || !Neighbor.IsCorrupted))
		{
			TargetRegionCount++;
		}
	}

	/// <summary>
	/// Reduces a neighbour accepted by the shared predicate to its reduced tile type; other
	/// neighbours are left unchanged.
	/// </summary>
	private static void Helper_ProcessNeighborForAttackAdjacent(Region Neighbor)
	{
		if (Neighbor != null && Neighbor.TypeData.CanBeTargetOfAdjacentTileAttackDispatchMission && Neighbor.TypeData.CanBeReducedByAttackDispatchMissionTo != 0 && (!Neighbor.TypeData.CannotBeAttackedIfNotPurified || !Neighbor.IsCorrupted))
		{
			Neighbor.SwitchWorldTileTypeTo(Neighbor.TypeData.CanBeReducedByAttackDispatchMissionTo);
		}
	}

	/// <summary>
	/// Appends one coloured line for a nonzero change: green with a plus sign when positive, red
	/// when negative, where the number itself carries the minus. For example, +5 appends a newline,
	/// the localized label, ": ", the green tag, "+5", then the white tag.
	/// </summary>
	private static void Helper_AddNetResourceStringForDispatchResult(StringBuilder resultsBuilder, int netValue, string locaKey)
	{
		string positiveColor = "[#46ff46]";
		string negativeColor = "[#ff7878]";
		if (netValue != 0)
		{
			resultsBuilder.Append("\n").Append(Language.Current.GetValue(locaKey)).Append(": ")
				.Append((netValue < 0) ? negativeColor : positiveColor)
				.Append((netValue > 0) ? "+" : "")
				.Append(netValue)
				.Append("[#ffffff]");
		}
	}

	/// <summary>
	/// Joins names with a comma and space: [A, B, C] gives "A, B, C", and an empty list gives an
	/// empty string. The shared temporary buffer is released in finally, after the text has been
	/// copied out.
	/// </summary>
	public static string Helper_GetCommaStringFromNamesList(List<string> NamesList)
	{
		string result = "";
		ZenmevelCharacterBuffer zenmevelCharacterBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
		try
		{
			for (int i = 0; i < NamesList.Count; i++)
			{
				if (i > 0)
				{
					zenmevelCharacterBuffer.Add(", ");
				}
				zenmevelCharacterBuffer.Add(NamesList[i]);
			}
			result = zenmevelCharacterBuffer.ToString();
		}
		finally
		{
			ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
		}
		return result;
	}

	/// <summary>
	/// Falls back to a fixed error text when no name was loaded; GetDescription does the same for
	/// the description.
	/// </summary>
	public string GetName()
	{
		if (BaseName != "" && BaseName != null)
		{
			return BaseName;
		}
		return "ERROR NO NAME SET";
	}

	public string GetDescription()
	{
		string descriptionInner = GetDescriptionInner();
		return descriptionInner;
	}

	private string GetDescriptionInner()
	{
		if (BaseDescription != "" && BaseDescription != null)
		{
			return BaseDescription;
		}
		return "ERROR NO DESCRIPTION SET";
	}

	/// <summary>
	/// Ineligible missions show their name in light red and then reset to white. A positive scrap
	/// cost is appended through the localized format, so a cost of 5 fills its placeholder with 5.
	/// </summary>
	public string GetTextForDispatchMissionInterfaceButton(bool IsEligible, int ExpectedScrapCost)
	{
		string result;
		ZenmevelCharacterBuffer zenmevelCharacterBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
		try
		{
			if (!IsEligible)
			{
				zenmevelCharacterBuffer.Add(ColorMath.LightRedString);
			}
			zenmevelCharacterBuffer.Add(GetName());
			if (!IsEligible)
			{
				zenmevelCharacterBuffer.Add(ColorMath.WhiteString);
			}
			if (ExpectedScrapCost > 0)
			{
				zenmevelCharacterBuffer.Add(' ').Add(string.Format(Language.Current.GetValue("DispatchScrapCost"), ExpectedScrapCost));
			}
			result = zenmevelCharacterBuffer.ToString();
		}
		finally
		{
			ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
		}
		return result;
	}

	/// <summary>
	/// Builds one localized line per error, keyed by the result type's name. ToString runs before
	/// the finally block releases the buffer.
	/// </summary>
	public string GetErrorExplanationMessage(List<AbilityUseResultType> ErrorTypes)
	{
		ZenmevelCharacterBuffer zenmevelCharacterBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
		try
		{
			for (int i = 0; i < ErrorTypes.Count; i++)
			{
				AbilityUseResultType abilityUseResultType = ErrorTypes[i];
				if (i > 0)
				{
					zenmevelCharacterBuffer.Add('\n');
				}
				zenmevelCharacterBuffer.Add(Language.Current.GetValue("DispatchMissionInterface_Error_" + abilityUseResultType.ToString()));
			}
			return zenmevelCharacterBuffer.ToString();
		}
		finally
		{
			ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
		}
	}

	/// <summary>
	/// Returns an empty string when the NPC may go, otherwise a localized reason. Having already
	/// acted is checked first (unless the mission is free), then distance, whose message fills in
	/// the distance and the limit.
	/// </summary>
	public string GetMayParticipateInMissionIn(NPCStateDescriptor NPC, Region Region)
	{
		if (NPC.AllyData.HasActedThisTurn && !GetEffectiveIsFreeAction())
		{
			return Language.Current.GetValue("CannotDispatchNPCBecause_FailedDueToNPCAlreadyActedThisTurn");
		}
		if (!GetIsNPCInMovementRangeOfRegion(NPC, Region, UseActualPathfinding: true, out var distance, out var max))
		{
			return string.Format(Language.Current.GetValue("CannotDispatchNPCBecause_FailedDueToNPCTooFar"), distance, max);
		}
		return "";
	}

	/// <summary>
	/// On turn 1 any distance is allowed and the out values are 0. After that, the limit is the
	/// class movement rate plus a bonus for each swamp castle in the world, times the range
	/// multiplier. For example, with a multiplier of 1, a rate of
	/// 3, a bonus of 1 and 2 castles give a limit of 5. A multiplier of 0 keeps the limit at 0, so
	/// only the NPC's own tile is in range.
	/// </summary>
	public bool GetIsNPCInMovementRangeOfRegion(NPCStateDescriptor NPC, Region RegionToMoveTo, bool UseActualPathfinding, out int distance, out int max)
	{
		// Starts as in range; only a computed distance above the limit after turn 1 makes the
		// result false.
		bool result = true;
		if (World.Instance.GameTurn > 1)
		{
			ZenmevelPoint targetPoint = RegionToMoveTo.GetWorldCoordinatesAsZenmevelPoint();
			max = 0;
			if (NPCEligibilityRangeMultiplier > 0)
			{
				NPCClassTypeData classTypeData = NPCClassTypeData.Lookup[(int)NPC.AllyData.ClassType];
				max = classTypeData.BaseMovementRate;
				int totalNumberOfSwampCastles = World.Instance.GetTotalNumberOfSwampCastles();
				if (totalNumberOfSwampCastles > 0)
				{
					max += totalNumberOfSwampCastles * classTypeData.ExtraMovementRatePerSwampCastle;
				}
				max *= NPCEligibilityRangeMultiplier;
			}
			// Manhattan distance acts as a cheap first filter; pathfinding runs only when this
			// distance already fits within the limit and pathfinding was requested.
			distance = Mat.ManhattanDistance(NPC.AllyData.WorldMapLocation, targetPoint);
			if (distance <= max && UseActualPathfinding)
			{
				Region worldMapLocationRegion = NPC.GetWorldMapLocationRegion();
				// Without a current region, the result falls back to the Manhattan distance.
				if (worldMapLocationRegion == null)
				{
					distance = Mat.ManhattanDistance(NPC.AllyData.WorldMapLocation, targetPoint);
				}
				else
				{
					ZenmevelPoint npcRegionPoint = worldMapLocationRegion.GetWorldCoordinatesAsZenmevelPoint();
					// Copy of max, because a lambda cannot capture an out parameter.
					int maxForDelegate = max;
					// Pathfinds from the NPC's region through regions that are not corrupted, not
					// impassable and within max Manhattan steps of that region, adding each
					// region's entry cost into WorkingInt.
					Region.FlexibleSetDistanceByPathfinding(worldMapLocationRegion, (Region RegionToProcess) => !RegionToProcess.IsCorrupted && RegionToProcess.TypeData.BuildingType != GeneralBuildingType.Impasse && Mat.ManhattanDistance(npcRegionPoint, RegionToProcess.GetWorldCoordinatesAsZenmevelPoint()) <= maxForDelegate, (Region RegionToProcess) => RegionToProcess.GetMovementCostToEnter(), (Region RegionToProcess) => RegionToProcess.WorkingInt, delegate(Region RegionToProcess, int NewWorkingDistance)
					{
						RegionToProcess.WorkingInt = NewWorkingDistance;
					});
					// A WorkingInt of -1 is treated as unreachable and becomes 9999, so the limit
					// check fails. Pathing can also push a region out of range: with a limit of 5
					// and a Manhattan distance of 4, a path cost of 7 fails.
					if (RegionToMoveTo.WorkingInt == -1)
					{
						distance = 9999;
					}
					else
					{
						distance = RegionToMoveTo.WorkingInt;
					}
				}
			}
			if (distance > max)
			{
				result = false;
			}
		}
		else
		{
			distance = 0;
			max = 0;
		}
		return result;
	}
}
