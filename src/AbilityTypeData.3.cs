using System;
using System.Collections.Generic;
using ExcelLibrary.SpreadSheet;
using UnityEngine;

public partial class AbilityTypeData
{
	private static readonly Ability[] NonSimReferenceInstances = new Ability[735];
	private static readonly List<long> tempList_ApplyOnHitConditionsToTarget = new List<long>();

	public static AbilityTypeData[] Lookup = new AbilityTypeData[735];

	public static readonly List<AbilityTypeData> PlayerAttackSpells = new List<AbilityTypeData>();

	private static bool HasInitialized = false;

	private static readonly AbilityTypeCooldownEntry[] EmptyCooldownSet = new AbilityTypeCooldownEntry[0];

	public static readonly List<KeyBind> KeyBindsThatCanDirectlyTriggerAbilities = new List<KeyBind>();



	public bool ShouldSkipEntitysAttackStrength;



	public MageClassAbilityCategory MageClassAbilityCategory;

	public MagicElement Element;

	public bool UseMonsterBehaviorPatternMeleeStrength;

	public bool ShouldNotGetEnchantLikeDamageModifiersWhenTargetingSelf;

	/// <summary>
	/// Appends base cooldowns grouped by value (largest first), then magical power with element,
	/// damage per second and effect duration. Each Cooldowns entry's WorkingFloat is overwritten as
	/// scratch.
	/// </summary>
	public void WriteAbilityStatisticsToBuffer(ZenmevelCharacterDoubleBuffer Buffer, bool OmitLeadingNewLine, List<OngoingConditionType> Modifiers)
	{
		if (!OmitLeadingNewLine)
		{
			Buffer.Add('\n');
		}
		// Stays null on a server, before a run starts or with no controlled entity; the attack
		// strength call then logs and yields 1.
		GameEntity gameEntity = null;
		if ((int)Game.Instance.RunStatus != 0 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
		{
			gameEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
		}
		float num = 0f;
		for (int i = 0; i < Cooldowns.Length; i++)
		{
			AbilityTypeCooldownEntry abilityTypeCooldownEntry = Cooldowns[i];
			// Rounded to two places so entries that differ only by float noise compare equal and
			// share one group.
			abilityTypeCooldownEntry.WorkingFloat = (float)Math.Round(abilityTypeCooldownEntry.GetEffectiveCooldownFor(gameEntity, this, Modifiers), 2);
			if (abilityTypeCooldownEntry.WorkingFloat > num)
			{
				num = abilityTypeCooldownEntry.WorkingFloat;
			}
		}
		float num2 = num;
		float num3 = 0f;
		bool flag = true;
		// Each pass prints every entry equal to num2 and marks it -1, collecting the next-largest
		// value in num3; the loop ends once nothing above zero is left. E.g. 3, 1.5, 3 prints "3:
		// A, C" then "1.5: B".
		for (; num2 > 0f; num2 = num3)
		{
			num3 = 0f;
			bool flag3 = true;
			for (int j = 0; j < Cooldowns.Length; j++)
			{
				AbilityTypeCooldownEntry abilityTypeCooldownEntry = Cooldowns[j];
				if (abilityTypeCooldownEntry.WorkingFloat == num2)
				{
					// The "base cooldown" heading is written once, before the first group only.
					if (flag)
					{
						Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_BaseCooldown")).Add(":");
						flag = false;
					}
					if (flag3)
					{
						Buffer.Add(" [#fffc26]").Add(abilityTypeCooldownEntry.WorkingFloat.ToString("0.0#")).Add(": [#ffffff]");
						flag3 = false;
					}
					else
					{
						Buffer.Add(", ");
					}
					abilityTypeCooldownEntry.WorkingFloat = -1f;
					Buffer.Add(Language.Current.GetValue("CooldownType_Name_" + abilityTypeCooldownEntry.CooldownType));
				}
				else if (abilityTypeCooldownEntry.WorkingFloat > num3)
				{
					num3 = abilityTypeCooldownEntry.WorkingFloat;
				}
			}
		}
		string text = "";
		if (Element != MagicElement.None)
		{
			MagicElementData magicElementData = MagicElementData.Lookup[(int)Element];
			text = magicElementData.Name;
		}
		float effectiveAttackStrengthForEntity = GetEffectiveAttackStrengthForEntity(gameEntity, false, Modifiers);
		if (effectiveAttackStrengthForEntity > 0f)
		{
			Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_MagicalPower")).Add(": [#ffffff]")
				.Add(effectiveAttackStrengthForEntity.ToString("#,##0.#"));
			if (text != "")
			{
				Buffer.Add(" ").Add(text);
			}
			// Damage per second divides by the longest cooldown. With power 120 and cooldowns 3
			// and 1.5 this shows 40; with no positive cooldown the line is skipped.
			if (num > 0f)
			{
				float num4 = effectiveAttackStrengthForEntity / num;
				Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_DamagePerSecond")).Add(": [#ffffff]")
					.Add(num4.ToString("#,##0.#"));
			}
		}
		float effectiveSecondsEffectLasts = GetEffectiveSecondsEffectLasts();
		if (effectiveSecondsEffectLasts > 0f)
		{
			Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterMenu_Items_EffectLasts")).Add(": [#ffffff]");
			Configuration.ToVerySmallTimespanString(Buffer, effectiveSecondsEffectLasts);
		}
	}

	/// <summary>
	/// Lazily builds one shared Ability per type, indexed by the enum value, so the value must stay
	/// below 735.
	/// </summary>
	public static Ability GetNonSimReferenceInstanceFor(AbilityType AbilityType)
	{
		if (NonSimReferenceInstances[(int)AbilityType] == null)
		{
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
		return BaseAttack * World.Instance.GetWorldTurnScalingFactorForEnemyStrength(CurrentChunk?.Region, false);
	}

	/// <summary>
	/// Order of steps: entity strength percentage (or an override, which returns at once), then
	/// world-turn scaling for entities that are neither NPCs nor monster allies, then element
	/// multiplier, then the monster behavior-pattern power times scale.
	/// </summary>
	public float GetEffectiveAttackStrengthForEntity(GameEntity EntityUsingAbility, bool IsTargetingSelf, List<OngoingConditionType> Modifiers)
	{
		if (EntityUsingAbility == null)
		{
			ZenmevelDebugging.TellTheDeveloper("Null entity passed to GetEffectiveAttackStrengthForEntity! " + RawType);
			return 1f;
		}
		float num = 1f;
		if (!ShouldSkipEntitysAttackStrength)
		{
			// A positive override replaces the whole calculation, so element and behavior-pattern
			// multipliers are not applied to it.
			if (EntityUsingAbility.OverridingAttackPower > 0f)
			{
				return EntityUsingAbility.OverridingAttackPower;
			}
			num = EntityUsingAbility.GetEffectiveAttackStrengthPercentage();
		}
		bool flag = false;
		if (EntityUsingAbility.TypeData.ActorSubData != null)
		{
			flag = EntityUsingAbility.TypeData.ActorSubData.GetCanBeNPC(true, true, false);
			if (!flag)
			{
				flag = (int)EntityUsingAbility.TypeData.ActorSubData.MonsterAllyType > 0;
			}
		}
		if (!flag)
		{
			num *= World.Instance.GetWorldTurnScalingFactorForEnemyStrength(EntityUsingAbility.CurrentChunk?.Region, false);
		}
		float num2 = BaseAttack * num;
		// Self-targeted abilities flagged to opt out skip the element multiplier; every other call
		// applies it.
		if (!IsTargetingSelf || !ShouldNotGetEnchantLikeDamageModifiersWhenTargetingSelf)
		{
			num2 *= EntityUsingAbility.GetEffectiveOutgoingDamageMultiplierForElement(Element, Modifiers, MageClassAbilityCategory);
		}
		// Only non-player actors with behavior patterns take this path; the chosen power starts at
		// 1 so it never lowers the result.
		if (EntityUsingAbility.TypeData.ActorSubData != null && EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns != null && EntityUsingAbility.PlayerCharacterInstanceSubData == null)
		{
			bool isHealthBelowHalf = EntityUsingAbility.GetIsHealthConsideredBelowHalf();
			float num3 = 1f;
			for (int i = 0; i < EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns.Count; i++)
			{
				BehaviorPattern behaviorPattern = EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns[i];
				if (UseMonsterBehaviorPatternMeleeStrength || (behaviorPattern.MeleeAttack != null && behaviorPattern.MeleeAttack.RawType == RawType))
				{
					if (behaviorPattern.MeleeAttackPower > num3)
					{
						num3 = behaviorPattern.MeleeAttackPower;
					}
				}
				if (isHealthBelowHalf)
				{
					if (behaviorPattern.RangedAttackBelowHalfHealth != null && behaviorPattern.RangedAttackBelowHalfHealth.RawType == RawType && behaviorPattern.RangedAttackPower > num3)
					{
						num3 = behaviorPattern.RangedAttackPower;
					}
				}
				else if (behaviorPattern.RangedAttackAboveHalfHealth != null && behaviorPattern.RangedAttackAboveHalfHealth.RawType == RawType && behaviorPattern.RangedAttackPower > num3)
				{
					num3 = behaviorPattern.RangedAttackPower;
				}
			}
			// No pattern matched this ability with power above 1, so the largest melee or ranged
			// power among all patterns is used instead.
			if (num3 <= 1f)
			{
				for (int i = 0; i < EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns.Count; i++)
				{
					BehaviorPattern behaviorPattern = EntityUsingAbility.TypeData.ActorSubData.BehaviorPatterns[i];
					if (behaviorPattern.MeleeAttackPower > num3)
					{
						num3 = behaviorPattern.MeleeAttackPower;
					}
					if (behaviorPattern.RangedAttackPower > num3)
					{
						num3 = behaviorPattern.RangedAttackPower;
					}
				}
			}
			num2 *= num3 * EntityUsingAbility.CurrentScaleSim;
		}
		return num2;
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
	/// Sort order: tier ascending, then class type ascending, then final attack quotient
	/// descending.
	/// </summary>
	private static int mr(AbilityTypeData First, AbilityTypeData Second)
	{
		int num = First.IsUsedByMageClassOfTier.CompareTo(Second.IsUsedByMageClassOfTier);
		if (num != 0)
		{
			return num;
		}
		num = First.IsUsedByMageClassType.CompareTo(Second.IsUsedByMageClassType);
		if (num != 0)
		{
			return num;
		}
		return Second.GetFinalAttackQuotient().CompareTo(First.GetFinalAttackQuotient());
	}
}
