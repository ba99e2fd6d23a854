/*
 * Builds the stat lines shown for an ability and computes how hard it hits for a given entity.
 * WriteAbilityStatisticsToBuffer groups the cooldowns by length and prints magical power, damage
 * per second and effect duration. It gets the power from GetEffectiveAttackStrengthForEntity,
 * which scales BaseAttack by the user's attack multiplier, world-turn scaling, elemental damage
 * modifiers and, for non-player actors, behavior-pattern power. Cooldown entries use their
 * WorkingFloat as scratch space during printing. One Ability per type is created lazily and cached
 * for use outside the simulation.
 */
using System;
using System.Collections.Generic;
using ExcelLibrary.SpreadSheet;
using UnityEngine;

public partial class AbilityTypeData
{
	/// <summary>
	/// Indexed by (int)AbilityType and filled on first request by GetNonSimReferenceInstanceFor, so
	/// each slot stays null until that type is asked for.
	/// </summary>
	private static readonly Ability[] NonSimReferenceInstances = new Ability[735];
	private static readonly List<long> tempList_ApplyOnHitConditionsToTarget = new List<long>();

	public static AbilityTypeData[] Lookup = new AbilityTypeData[735];

	public static readonly List<AbilityTypeData> PlayerAttackSpells = new List<AbilityTypeData>();

	private static bool HasInitialized = false;

	private static readonly AbilityTypeCooldownEntry[] EmptyCooldownSet = new AbilityTypeCooldownEntry[0];

	public static readonly List<KeyBind> KeyBindsThatCanDirectlyTriggerAbilities = new List<KeyBind>();



	/// <summary>
	/// When true, attack strength ignores the entity's OverridingAttackPower and its
	/// attack-strength percentage, and the multiplier starts at 1.
	/// </summary>
	public bool ShouldSkipEntitysAttackStrength;



	public MageClassAbilityCategory MageClassAbilityCategory;

	/// <summary>
	/// None means no element name is printed after the magical power; the value is also passed to
	/// the entity's outgoing elemental damage multiplier.
	/// </summary>
	public MagicElement Element;

	/// <summary>
	/// When set, every behavior pattern's MeleeAttackPower counts toward the monster multiplier,
	/// not only patterns whose MeleeAttack is this ability.
	/// </summary>
	public bool UseMonsterBehaviorPatternMeleeStrength;

	/// <summary>
	/// When set and the ability targets its own user, the elemental outgoing damage multiplier is
	/// not applied.
	/// </summary>
	public bool ShouldNotGetEnchantLikeDamageModifiersWhenTargetingSelf;

	public void WriteAbilityStatisticsToBuffer(ZenmevelCharacterDoubleBuffer Buffer, bool OmitLeadingNewLine, List<OngoingConditionType> Modifiers)
	{
		if (!OmitLeadingNewLine)
		{
			Buffer.Add('\n');
		}
		GameEntity gameEntity = null;
		// An entity is used only while a run is active, on a non-server process, with a controlled
		// character; otherwise gameEntity stays null.
		if ((int)Game.Instance.RunStatus != 0 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
		{
			gameEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
		}
		float longestCooldown = 0f;
		for (int i = 0; i < Cooldowns.Length; i++)
		{
			AbilityTypeCooldownEntry abilityTypeCooldownEntry = Cooldowns[i];
			// Rounding to two places makes nearly equal cooldowns compare equal, so the grouping
			// loop below prints them together.
			abilityTypeCooldownEntry.WorkingFloat = (float)Math.Round(abilityTypeCooldownEntry.GetEffectiveCooldownFor(gameEntity, this, Modifiers), 2);
			if (abilityTypeCooldownEntry.WorkingFloat > longestCooldown)
			{
				longestCooldown = abilityTypeCooldownEntry.WorkingFloat;
			}
		}
		float currentGroupCooldown = longestCooldown;
		float nextGroupCooldown = 0f;
		// The "Base Cooldown" heading is printed once, before the first group; if no cooldown is
		// above zero, no heading appears.
		bool needsBaseCooldownHeading = true;
		// Each pass prints every entry equal to currentGroupCooldown and marks it -1, collecting the
		// next-largest value in nextGroupCooldown; the loop ends once nothing above zero is left.
		// E.g. 3, 1.5, 3 prints "3: A, C" then "1.5: B".
		for (; currentGroupCooldown > 0f; currentGroupCooldown = nextGroupCooldown)
		{
			nextGroupCooldown = 0f;
			bool isFirstInGroup = true;
			for (int j = 0; j < Cooldowns.Length; j++)
			{
				AbilityTypeCooldownEntry abilityTypeCooldownEntry = Cooldowns[j];
				if (abilityTypeCooldownEntry.WorkingFloat == currentGroupCooldown)
				{
					if (needsBaseCooldownHeading)
					{
						Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_BaseCooldown")).Add(":");
						needsBaseCooldownHeading = false;
					}
					if (isFirstInGroup)
					{
						Buffer.Add(" [#fffc26]").Add(abilityTypeCooldownEntry.WorkingFloat.ToString("0.0#")).Add(": [#ffffff]");
						isFirstInGroup = false;
					}
					else
					{
						Buffer.Add(", ");
					}
					// Setting -1 keeps this entry from matching a later group or becoming the
					// next-largest value.
					abilityTypeCooldownEntry.WorkingFloat = -1f;
					Buffer.Add(Language.Current.GetValue("CooldownType_Name_" + abilityTypeCooldownEntry.CooldownType));
				}
				else if (abilityTypeCooldownEntry.WorkingFloat > nextGroupCooldown)
				{
					nextGroupCooldown = abilityTypeCooldownEntry.WorkingFloat;
				}
			}
		}
		string elementName = "";
		if (Element != MagicElement.None)
		{
			MagicElementData magicElementData = MagicElementData.Lookup[(int)Element];
			elementName = magicElementData.Name;
		}
		// With a null gameEntity this call reports the problem and returns 1.
		float effectiveAttackStrengthForEntity = GetEffectiveAttackStrengthForEntity(gameEntity, false, Modifiers);
		if (effectiveAttackStrengthForEntity > 0f)
		{
			Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_MagicalPower")).Add(": [#ffffff]")
				.Add(effectiveAttackStrengthForEntity.ToString("#,##0.#"));
			if (elementName != "")
			{
				Buffer.Add(" ").Add(elementName);
			}
			if (longestCooldown > 0f)
			{
				// Uses the longest cooldown, e.g. a power of 120 with cooldowns 2.5 and 1 gives
				// 120 / 2.5 = 48.
				float damagePerSecond = effectiveAttackStrengthForEntity / longestCooldown;
				Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_DamagePerSecond")).Add(": [#ffffff]")
					.Add(damagePerSecond.ToString("#,##0.#"));
			}
		}
		// The duration line is added only for a positive duration.
		float effectiveSecondsEffectLasts = GetEffectiveSecondsEffectLasts();
		if (effectiveSecondsEffectLasts > 0f)
		{
			Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_EffectLasts")).Add(": [#ffffff]");
			Configuration.ToVerySmallTimespanString(Buffer, effectiveSecondsEffectLasts);
		}
	}

	public static Ability GetNonSimReferenceInstanceFor(AbilityType AbilityType)
	{
		if (NonSimReferenceInstances[(int)AbilityType] == null)
		{
			// Created once per type and reused on every later call for that type.
			NonSimReferenceInstances[(int)AbilityType] = Ability.Create(AbilityType);
		}
		return NonSimReferenceInstances[(int)AbilityType];
	}

	public float GetBasicAttackStrength()
	{
		return BaseAttack;
	}

	public float GetEffectiveEnemyAttackStrengthForChunk(Chunk CurrentChunk)
	{
		// A null chunk passes a null region to the world scaling call.
		return BaseAttack * World.Instance.GetWorldTurnScalingFactorForEnemyStrength(CurrentChunk?.Region, false);
	}

	public float GetEffectiveAttackStrengthForEntity(GameEntity EntityUsingAbility, bool IsTargetingSelf, List<OngoingConditionType> Modifiers)
	{
		// Reports the problem and returns 1 instead of throwing.
		if (EntityUsingAbility == null)
		{
			ZenmevelDebugging.TellTheDeveloper("Null entity passed to GetEffectiveAttackStrengthForEntity! " + RawType);
			return 1f;
		}
		float strengthMultiplier = 1f;
		if (!ShouldSkipEntitysAttackStrength)
		{
			// A positive override returns at once and bypasses world scaling, elemental modifiers
			// and behavior-pattern power.
			if (EntityUsingAbility.OverridingAttackPower > 0f)
			{
				return EntityUsingAbility.OverridingAttackPower;
			}
			strengthMultiplier = EntityUsingAbility.GetEffectiveAttackStrengthPercentage();
		}
		// NPCs and monster allies skip the world-turn enemy scaling applied below.
		bool isNPCOrMonsterAlly = false;
		if (EntityUsingAbility.TypeData.ActorSubData != null)
		{
			isNPCOrMonsterAlly = EntityUsingAbility.TypeData.ActorSubData.GetCanBeNPC(true, true, false);
			if (!isNPCOrMonsterAlly)
			{
				isNPCOrMonsterAlly = (int)EntityUsingAbility.TypeData.ActorSubData.MonsterAllyType > 0;
			}
		}
		if (!isNPCOrMonsterAlly)
		{
			strengthMultiplier *= World.Instance.GetWorldTurnScalingFactorForEnemyStrength(EntityUsingAbility.CurrentChunk?.Region, false);
		}
		// E.g. BaseAttack 10, percentage 1.5 and world factor 2 give 30; an elemental multiplier
		// of 1.2 gives 36.
		float attackStrength = BaseAttack * strengthMultiplier;
		if (!IsTargetingSelf || !ShouldNotGetEnchantLikeDamageModifiersWhenTargetingSelf)
		{
			attackStrength *= EntityUsingAbility.GetEffectiveOutgoingDamageMultiplierForElement(Element, Modifiers, MageClassAbilityCategory);
		}
		// Behavior-pattern power applies only to actors with patterns that are not player
		// characters.
		if (EntityUsingAbility.TypeData.ActorSubData != null && EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns != null && EntityUsingAbility.PlayerCharacterInstanceSubData == null)
		{
			bool isHealthBelowHalf = EntityUsingAbility.GetIsHealthConsideredBelowHalf();
			// Starts at 1, so pattern powers of 1 or less never lower the result.
			float behaviorPatternPower = 1f;
			for (int i = 0; i < EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns.Count; i++)
			{
				BehaviorPattern behaviorPattern = EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns[i];
				if (UseMonsterBehaviorPatternMeleeStrength || (behaviorPattern.MeleeAttack != null && behaviorPattern.MeleeAttack.RawType == RawType))
				{
					if (behaviorPattern.MeleeAttackPower > behaviorPatternPower)
					{
						behaviorPatternPower = behaviorPattern.MeleeAttackPower;
					}
				}
				// Which ranged attack is checked depends on whether health is below half; either
				// one counts only if it is this ability.
				if (isHealthBelowHalf)
				{
					if (behaviorPattern.RangedAttackBelowHalfHealth != null && behaviorPattern.RangedAttackBelowHalfHealth.RawType == RawType && behaviorPattern.RangedAttackPower > behaviorPatternPower)
					{
						behaviorPatternPower = behaviorPattern.RangedAttackPower;
					}
				}
				else if (behaviorPattern.RangedAttackAboveHalfHealth != null && behaviorPattern.RangedAttackAboveHalfHealth.RawType == RawType && behaviorPattern.RangedAttackPower > behaviorPatternPower)
				{
					behaviorPatternPower = behaviorPattern.RangedAttackPower;
				}
			}
			// If no pattern tied to this ability gave more than 1, the largest melee or ranged
			// power from any pattern is used instead.
			if (behaviorPatternPower <= 1f)
			{
				for (int i = 0; i < EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns.Count; i++)
				{
					BehaviorPattern behaviorPattern = EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns[i];
					if (behaviorPattern.MeleeAttackPower > behaviorPatternPower)
					{
						behaviorPatternPower = behaviorPattern.MeleeAttackPower;
					}
					if (behaviorPattern.RangedAttackPower > behaviorPatternPower)
					{
						behaviorPatternPower = behaviorPattern.RangedAttackPower;
					}
				}
			}
			// E.g. continuing from 36, a pattern power of 3 and a scale of 1 give 108.
			attackStrength *= behaviorPatternPower * EntityUsingAbility.CurrentScaleSim;
		}
		return attackStrength;
	}

	public bool GetHasCooldownOfType(CooldownType CooldownType)
	{
		for (int i = 0; i < Cooldowns.Length; i++)
		{
			AbilityTypeCooldownEntry abilityTypeCooldownEntry = Cooldowns[i];
			if (abilityTypeCooldownEntry.CooldownType != CooldownType)
			{
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Orders by IsUsedByMageClassOfTier ascending, then IsUsedByMageClassType, then
	/// GetFinalAttackQuotient descending (Second is compared to First).
	/// </summary>
	private static int mr(AbilityTypeData First, AbilityTypeData Second)
	{
		int comparison = First.IsUsedByMageClassOfTier.CompareTo(Second.IsUsedByMageClassOfTier);
		if (comparison != 0)
		{
			return comparison;
		}
		comparison = First.IsUsedByMageClassType.CompareTo(Second.IsUsedByMageClassType);
		if (comparison != 0)
		{
			return comparison;
		}
		return Second.GetFinalAttackQuotient().CompareTo(First.GetFinalAttackQuotient());
	}
}
