/*
 * Defines the behaviour of each weakspot type and places weakspot rectangles on an entity.
 * WeakspotTypeData builds, for each enum value, a damage multiplier, floating-text templates, an
 * ongoing condition, a triggering element and a counter ability. Initialize stores these in the
 * static Lookup array, indexed by the enum's integer value. Weakspot holds a reference to a shared
 * Lookup entry plus a rectangle relative to its entity. Create and DeserializeFrom both read
 * Lookup, so Initialize must run first or TypeData ends up null. GetEffectiveRectangle turns the
 * relative rectangle into world space, and CreateFloatingTextForHit uses it to place hit text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeakspotTypeData
{
  public WeakspotType Type;
  public bool IsAggressivelyCollided;
  public readonly List<NonSimFloatingTextTemplate> NonSimFloatingTextTemplates = new List<NonSimFloatingTextTemplate>();
  /// <summary>
  /// Integer percent of normal damage: 100 leaves damage unchanged, 200 doubles it, 25 quarters it
  /// and 0 cancels it.
  /// </summary>
  public int DamageMultiplierTimes100 = 100;
  public OngoingConditionType OngoingConditionTypeToApply = OngoingConditionType.None;
  public bool ApplyOngoingConditionToParentEntityInsteadOfSelf = false;
  public MagicElement TriggeredByElement = MagicElement.None;
  public AbilityType AbilityToUseWhenDamaged = AbilityType.None;
  /// <summary>
  /// Only the ExtraDamage_100Percent case sets this text; every other type keeps the empty string.
  /// </summary>
  public string ReplacementDamageText = "";
  public WeakspotTypeData(WeakspotType Type)
  {
    this.Type = Type;
    // None and Length keep the field defaults. Any enum value without a case throws, so a new
    // WeakspotType needs a case here or Initialize fails.
    switch (this.Type)
    {
      case WeakspotType.None:
      case WeakspotType.Length:
        break;
      case WeakspotType.ExtraDamage_100Percent:
        // The text key is built from the enum name, so renaming an enum member changes the key
        // that is looked up.
        this.ReplacementDamageText = Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + this.Type.ToString());
        this.IsAggressivelyCollided = false;
        this.DamageMultiplierTimes100 = 200;
        break;
      case WeakspotType.TemporarilySlowMovement:
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + this.Type.ToString()), 8f, 2.5f, ColorMath.LightOrange));
        this.IsAggressivelyCollided = false;
        this.OngoingConditionTypeToApply = OngoingConditionType.FrostSlowing;
        this.ApplyOngoingConditionToParentEntityInsteadOfSelf = true;
        break;
      case WeakspotType.TriggerCounterAttack:
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + this.Type.ToString()), 6f, 3f, ColorMath.LightRed));
        this.IsAggressivelyCollided = true;
        break;
      case WeakspotType.JamAndReduceDamageTo25Percent:
        // This type gets two templates, and CreateFloatingTextForHit shows both in list order.
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_25Percent"), 14f, 2f, ColorMath.White));
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_Jammed"), 5f, 5f, ColorMath.LightRed));
        this.IsAggressivelyCollided = false;
        this.DamageMultiplierTimes100 = 25;
        this.OngoingConditionTypeToApply = OngoingConditionType.Jammed;
        break;
      case WeakspotType.ReduceDamageToZero:
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_Zero"), 14f, 0.75f, ColorMath.LightRed));
        this.IsAggressivelyCollided = true;
        this.DamageMultiplierTimes100 = 0;
        break;
      case WeakspotType.ReduceDamageTo10Percent:
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_10Percent"), 14f, 2f, ColorMath.White));
        this.IsAggressivelyCollided = false;
        this.DamageMultiplierTimes100 = 10;
        break;
      case WeakspotType.ReduceDamageTo25Percent:
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_25Percent"), 14f, 2f, ColorMath.White));
        this.IsAggressivelyCollided = false;
        this.DamageMultiplierTimes100 = 25;
        break;
      case WeakspotType.IceOnly_TemporarilySlowMovement:
        // Reuses the TemporarilySlowMovement text key. Unlike that type, it also sets
        // TriggeredByElement to BlueWater.
        this.NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_TemporarilySlowMovement"), 8f, 2.5f, ColorMath.LightOrange));
        this.IsAggressivelyCollided = false;
        this.OngoingConditionTypeToApply = OngoingConditionType.FrostSlowing;
        this.TriggeredByElement = MagicElement.BlueWater;
        this.ApplyOngoingConditionToParentEntityInsteadOfSelf = true;
        break;
      case WeakspotType.CounterSpawnGreenAmoebas:
        this.IsAggressivelyCollided = false;
        this.AbilityToUseWhenDamaged = AbilityType.GiantGreenAmoebaSpawnGreenAmoebas;
        break;
      case WeakspotType.CounterFireVengefulThought:
        this.IsAggressivelyCollided = true;
        this.AbilityToUseWhenDamaged = AbilityType.MonsterFireVengefulThought;
        break;
      case WeakspotType.CounterFireFourVengefulThoughts:
        this.IsAggressivelyCollided = true;
        this.AbilityToUseWhenDamaged = AbilityType.MonsterFireFourVengefulThoughts;
        break;
      default:
        throw new Exception("WeakspotTypeData.ctor: no switch case defined for WeakspotType '" + this.Type.ToString() + "'!");
    }
  }
  /// <summary>
  /// The array is sized by the Length sentinel and filled only for indices below it, so
  /// Lookup[(int)WeakspotType.Length] is out of range.
  /// </summary>
  public static WeakspotTypeData[] Lookup = new WeakspotTypeData[(int) WeakspotType.Length];
  private static bool HasInitialized = false;
  public static void Initialize()
  {
    // Repeated calls do nothing. Entries are single shared instances, so changing one affects
    // every Weakspot of that type.
    if (WeakspotTypeData.HasInitialized) return;
    WeakspotTypeData.HasInitialized = true;
    for (WeakspotType index = WeakspotType.None; index < WeakspotType.Length; ++index)
      WeakspotTypeData.Lookup[(int) index] = new WeakspotTypeData(index);
  }
}
public class Weakspot
{
  public WeakspotTypeData TypeData;
  public ZenmevelRectangle BaseRelativeRectangle;
  private Weakspot()
  {
  }
  public static Weakspot Create(ZenmevelRectangle RelativeRectangle, WeakspotType Type)
  {
    // TypeData is the shared Lookup entry, not a per-weakspot copy.
    return new Weakspot() { TypeData = WeakspotTypeData.Lookup[(int) Type], BaseRelativeRectangle = RelativeRectangle };
  }
  /// <summary>
  /// Writes the type as an integer, then X, Y, Width and Height, each preceded by a delimiter.
  /// DeserializeFrom reads the values in this same order.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer)
  {
    Buffer.Add((int) this.TypeData.Type);
    Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.X);
    Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Y);
    Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Width);
    Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Height);
  }
  public static Weakspot DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int ExternalConfigurationEntitySerializationVersion)
  {
    Weakspot Result = new Weakspot();
    // The stored integer is used directly as the array index, so a value outside 0 to Length-1
    // throws.
    Result.TypeData = WeakspotTypeData.Lookup[InputBuffer.ReadInt32()];
    Result.BaseRelativeRectangle.X = InputBuffer.ReadInt32();
    Result.BaseRelativeRectangle.Y = InputBuffer.ReadInt32();
    Result.BaseRelativeRectangle.Width = InputBuffer.ReadInt32();
    Result.BaseRelativeRectangle.Height = InputBuffer.ReadInt32();
    return Result;
  }
  /// <summary>
  /// Other must not be null, because its TypeData is read straight away. Two weakspots match when
  /// both the type and the base rectangle are equal.
  /// </summary>
  public bool Equals(Weakspot Other)
  {
    if (Other.TypeData.Type != this.TypeData.Type) return false;
    if (!Other.BaseRelativeRectangle.Equals(this.BaseRelativeRectangle)) return false;
    return true;
  }
  public ZenmevelRectangle GetRelativeRectangle(GameEntity Entity)
  {
    // At scale 1 the base rectangle is returned unchanged. Otherwise each value is scaled and
    // rounded. For example, a base of (10, -20, 15, 7) at scale 1.5 becomes (15, -30, 22, 10),
    // because RoundToInt rounds the halves 22.5 and 10.5 to the even integers 22 and 10.
    if (Entity.CurrentScaleSim == 1f) return this.BaseRelativeRectangle;
    return ZenmevelRectangle.Create(Mathf.RoundToInt((float) this.BaseRelativeRectangle.X * Entity.CurrentScaleSim), Mathf.RoundToInt((float) this.BaseRelativeRectangle.Y * Entity.CurrentScaleSim), Mathf.RoundToInt((float) this.BaseRelativeRectangle.Width * Entity.CurrentScaleSim), Mathf.RoundToInt((float) this.BaseRelativeRectangle.Height * Entity.CurrentScaleSim));
  }
  public void CreateFloatingTextForHit(GameEntity Entity)
  {
    // Without a chunk there is no list to hold the texts.
    if (Entity.CurrentChunk == null) return;
    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
    // This is a per-entity throttle. After text is shown, hits on any weakspot of the same entity
    // within 1300 ms add no text. The timestamp is reset before the texts are created.
    if ((DateTime.Now - Entity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300.0)
    {
      Entity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
      ZenmevelRectangle effectiveRectangle = this.GetEffectiveRectangle(Entity);
      for (int index = 0; index < this.TypeData.NonSimFloatingTextTemplates.Count; ++index)
      {
        NonSimFloatingTextTemplate floatingTextTemplate = this.TypeData.NonSimFloatingTextTemplates[index];
        // The font and size 12 are fixed. Rise speed and lifetime come from the template.
        NonSimFloatingText nonSimFloatingText = NonSimFloatingText.Create(floatingTextTemplate.TextToDisplayOnHit, BitmapFontType.SommetBlackOutline, 12f, floatingTextTemplate.TextMovementSpeedY, floatingTextTemplate.TextTimeToLive, DrawLayer.PreGUI_IngameFloatingText);
        // All texts from one hit start at the same point, the centre of the effective rectangle.
        nonSimFloatingText.LocationCenter = effectiveRectangle.CalculateCenterPoint().ToVector2();
        nonSimFloatingText.Color = floatingTextTemplate.TextColor;
        Entity.CurrentChunk.NonSimFloatingTexts.Add(nonSimFloatingText);
      }
    }
  }
  public ZenmevelRectangle GetEffectiveRectangle(GameEntity Entity)
  {
    ZenmevelRectangle Result = this.GetRelativeRectangle(Entity);
    Result.X += Entity.CurrentLocation.X;
    // The vertical image offset is rounded before it is added, so the rectangle follows the
    // shifted sprite.
    Result.Y += Entity.CurrentLocation.Y + Mathf.RoundToInt(Entity.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY);
    // When the entity faces west, the rectangle is mirrored about the entity's X. For example,
    // with location X 100, relative X 10 and width 20, X first becomes 110 with centre 120. That
    // centre is 20 right of the entity, so X moves back by 40 to 70, and the centre lands at 80.
    if (Entity.ActorInstanceSubData.Facing == ActorFacingDirection.West) Result.X -= ((Result.X + (Result.Width >> 1)) - Entity.CurrentLocation.X) << 1;
    return Result;
  }
}
