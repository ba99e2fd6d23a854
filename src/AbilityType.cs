/*
 * Works out how long an ability's cooldown lasts for a given entity. Each entry pairs a cooldown
 * category with a base duration. GetEffectiveCooldownFor first scales the base by an actor's
 * current AI behavior modifier. It then applies the entity's enchant multiplier if the extension
 * method says the category allows it. Finally it raises the result to the ability's resend
 * threshold.
 */
using System.Collections.Generic;

public static class CooldownTypeExtensionMethods
{
    /// <summary>
    /// Spell categories return true. External-source and environment categories return false. Any
    /// other value is reported to the developer and treated as false.
    /// </summary>
    public static bool GetIsAffectedByEnchantCooldownMultiplier(this CooldownType CooldownType)
    {
        switch (CooldownType)
        {
            case CooldownType.AbilityBarSpell:
            case CooldownType.MineLaySpell:
            case CooldownType.MovementSpell:
            case CooldownType.HomingSpell:
            case CooldownType.StraightShotSpell:
            case CooldownType.AreaOfEffectSpell:
            case CooldownType.SnakeSpell:
            case CooldownType.SineSpell:
            case CooldownType.ThrowSpell:
            case CooldownType.RocketSpell:
            case CooldownType.ArcSpell:
            case CooldownType.FlareSpell:
            case CooldownType.WhipSpell:
            case CooldownType.MassSpell:
			case CooldownType.FlyingFistSpell:
                return true;

            case CooldownType.ExternalSourceHealingSpell:
            case CooldownType.ExternalSourceLogisticalSpell:
            case CooldownType.HitByEnvironmentAbility:
                return false;
            default:
                ZenmevelDebugging.TellTheDeveloper("CooldownType.GetIsAffectedByEnchantCooldownMultiplier: unexpected CooldownType." + CooldownType);
                return false;
        }
    }
}

public class AbilityTypeCooldownEntry
{
    public CooldownType CooldownType;
    private float amountOfCooldown;
    public float BaseAmountOfCooldownNotForInGameUse
    {
        get
        {
            return amountOfCooldown;
        }
    }
    public float WorkingFloat = -1f;

    /// <summary>
    /// The constructor is private, so entries come only from Create, which sets the category and
    /// base duration together.
    /// </summary>
    private AbilityTypeCooldownEntry() { }
    public static AbilityTypeCooldownEntry Create(CooldownType CooldownType, float AmountOfCooldown)
    {
        return new AbilityTypeCooldownEntry() { CooldownType = CooldownType, amountOfCooldown = AmountOfCooldown };
    }

    /// <summary>
    /// Worked example: a base of 10 with an AI modifier of 0.5 gives 5, and an enchant multiplier
    /// of 0.8 gives 4. A resend threshold of 6 then lifts the result to 6. The enchant step runs
    /// only for a non-null entity that has character sub data or a modifiers list.
    /// </summary>
    public float GetEffectiveCooldownFor(GameEntity Entity, AbilityTypeData AbilityTypeData, List<OngoingConditionType> Modifiers)
    {
        float proposed = GetEffectiveCooldownForInner(Entity);

        if (Entity != null && (Entity.CharacterInstanceSubData != null || Modifiers != null))
        {
            if (CooldownType.GetIsAffectedByEnchantCooldownMultiplier()) //would be silly to let an enchant multiply non-cooldown stuff
                proposed *= Entity.GetEffectiveCooldownMultiplier(Modifiers);
        }

        // The resend threshold acts as a floor, so the returned cooldown is never shorter than it.
        if (AbilityTypeData.ResendThresholdInSeconds > proposed)
            proposed = AbilityTypeData.ResendThresholdInSeconds;


        return proposed;
    }

    private float GetEffectiveCooldownForInner(GameEntity Entity)
    {
        // Only actors consult AI behavior. Null entities and non-actors get the unscaled base.
        if (Entity != null && Entity.TypeData.Category == GameEntityCategory.Actor)
        {
            GameEntityInstanceActorSubData data = Entity.ActorInstanceSubData;
            // With no current behavior, or a modifier of exactly 1, the base is returned
            // unchanged.
            if (data.aiCurrentBehavior != null && data.aiCurrentBehavior.CooldownModifier != 1f)
                return amountOfCooldown * data.aiCurrentBehavior.CooldownModifier;
            else
                return amountOfCooldown;
        }
        else
            return amountOfCooldown;
    }
}
