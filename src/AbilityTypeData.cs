/*
 * Holds the display side of an ability type: tier constants, element-based outline and text
 * colors, and a localized description. GetAbilityDescription builds its text once from the base
 * description, knockback, the related entity's stats and ammo cost, then keeps reusing that cached
 * string.
 */
using UnityEngine;

public partial class AbilityTypeData
{
    /// <summary>
    /// Each attack tier is about 1.7 times the previous one, e.g. 75 × 1.7 = 127.5, stored as 128.
    /// </summary>
    public const float StandardPlayerAttackTier1 = 75f;
    public const float StandardPlayerAttackTier2 = 128f;
    public const float StandardPlayerAttackTier3 = 218f;
    public const float StandardPlayerAttackTier4 = 370f;
    public const float StandardPlayerAttackTier5 = 629f;
	
    public const float StandardPlayerSelfDamagingHealthWeightTier1 = 1f;
    public const float StandardPlayerSelfDamagingHealthWeightTier2 = 1.75f;
    public const float StandardPlayerSelfDamagingHealthWeightTier3 = 3.5f;
    public const float StandardPlayerSelfDamagingHealthWeightTier4 = 6f;
    public const float StandardPlayerSelfDamagingHealthWeightTier5 = 14f;

    public AbilityType RawType;
    public string BaseAbilityName;
    string BaseAbilityDescription;
    public bool SkipColorFromElement;
    /// <summary>
    /// Null means the description has not been built yet; once it is set it is never cleared here.
    /// </summary>
    private string result_GetAbilityDescription;

    public Color GetSoftOutlineColorByElement()
    {
        // This flag takes precedence over Element, so a flagged ability gets no outline whatever
        // its element.
        if (SkipColorFromElement)
            return ColorMath.Transparent;

        switch (Element)
        {
            case MagicElement.RedFire:
                return ColorMath.DarkOrange;
            case MagicElement.PurpleEntropy:
                return ColorMath.Purple;
            case MagicElement.BlueWater:
                return ColorMath.Blue;
            case MagicElement.GreenEarth:
                return ColorMath.Green;
            case MagicElement.YellowAir:
                return ColorMath.YellowPlain;
            case MagicElement.WhiteLight:
                return ColorMath.LightCyan;
            default:
                return ColorMath.Transparent;
        }
    }

    public bool HasCooldownTypeThatAllowsModifiersCalculated
    {
        // Delegates to GetHasCooldownOfType, asking only about the AbilityBarSpell cooldown type.
        get { return this.GetHasCooldownOfType(CooldownType.AbilityBarSpell); }
    }

    /// <summary>
    /// Returns a color tag to put before text; elements not listed get an empty string, which
    /// leaves the text uncolored.
    /// </summary>
    public string GetAbilityElementColor()
    {
        switch(Element)
        {
            case MagicElement.RedFire:
                return "[#ff6666]";
            case MagicElement.GreenEarth:
                return "[#82ff66]";
            case MagicElement.BlueWater:
                return "[#6682ff]";
            case MagicElement.YellowAir:
                return "[#fffc66]";
            case MagicElement.WhiteLight:
                return "[#b5fdff]";
            case MagicElement.PurpleEntropy:
                return "[#db66ff]";
            default:
                return "";
        }
    }

    public string GetAbilityName()
    {
        return BaseAbilityName;
    }

    public string GetAbilityDescription()
    {
        // The first call builds and stores the text, so later changes to fields or
        // Language.Current are not reflected.
        if (result_GetAbilityDescription == null)
        {
            result_GetAbilityDescription = BaseAbilityDescription;

            // The knockback line is added only when atk exists and its KnockbackRate is positive.
            if (atk != null && atk.KnockbackRate > 0)
                result_GetAbilityDescription += Language.Current.GetValue("SpellKnockback");

            if (RelatedGameEntityType != GameEntityType.None)
            {
                GameEntityTypeData gateData = GameEntityTypeData.Lookup[(int)RelatedGameEntityType];

                float minRange = this.BaseAttack;
                // Starting at 0 means negative cooldown amounts never count; cooldowns of 2, 5 and
                // 3 give a maxRange of 5.
                float maxRange = 0f;
                if (Cooldowns != null)
                {
                    for (int i = 0; i < Cooldowns.Length; i++)
                    {
                        AbilityTypeCooldownEntry entry = Cooldowns[i];
                        if (entry.BaseAmountOfCooldownNotForInGameUse < maxRange)
                            continue;
                        maxRange = entry.BaseAmountOfCooldownNotForInGameUse;
                    }
                }

                // For example, a MaximumMovementRate of 108 gives 2, shown with no decimals.
                float speedPerSec = gateData.ActorSubData.MaximumMovementRate / 54f;
                // The format gets, in order, minRange, the localized caliber name, maxRange and
                // speed.
                result_GetAbilityDescription += string.Format(Language.Current.GetValue("AbilityDescriptionPlayerSpellSuffix"),
                                          minRange.ToString("0.##"), Language.Current.GetValue("Caliber_" + gateData.ActorSubData.Caliber),
                                          maxRange.ToString("0.##"), speedPerSec.ToString("0"));

                // The ammo line is added only inside the related-entity branch, so abilities
                // without one never show ammo cost.
                if (AmmoRequired > 0)
                    result_GetAbilityDescription += string.Format(Language.Current.GetValue("AbilityDescriptionSpellAmmoCost"), AmmoRequired.ToString("0"));
            }
            
        }
        return result_GetAbilityDescription;
    }

}
