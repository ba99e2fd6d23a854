/*
 * Builds one PerkTypeData per PerkType value and keeps them in the static Lookup array, indexed by
 * the enum's integer value. Each constructor reads the perk's level and icon name out of the enum
 * name. It then attaches the ongoing conditions the perk grants, loads a normal and a disabled
 * icon, and fetches a localized name. Initialize must run before GetRandomPerkOfLevel or
 * GetDescription, because both read Lookup. GetRandomPerkOfLevel picks among the perks of one
 * level, and GetDescription builds text from the descriptions of the perk's conditions and caches
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
//forbidden other usings: custom ones that don't match a folder are completely forbidden here. You can "using System.whatever" but not "using NewProject1" unless NewProject1 is a folder in this folderset.

public class PerkTypeData
{
	public readonly PerkType Type;
	public IGameImage PerkImage;
	public IGameImage PerkDisabledImage;
	/// <summary>
	/// Parsed from the second underscore segment of the enum name; it stays 0 for None.
	/// </summary>
	public int Level;
	/// <summary>
	/// Localized through a PerkType_Name_ key built from the full enum name; it is the raw enum
	/// name when the perk has no case in the constructor, and null for None.
	/// </summary>
	public string Name;
	/// <summary>
	/// The conditions the perk grants, filled once in the constructor. Most perks add one
	/// condition; the Risktaker perks add an outgoing and an incoming damage condition.
	/// </summary>
	public readonly List<OngoingConditionType> Effects = new List<OngoingConditionType>();
	/// <summary>
	/// Cache for GetDescription; null means the text has not been built yet.
	/// </summary>
	private string stored_Description = null;
	/// <summary>
	/// Guards Initialize so that Lookup is filled only once.
	/// </summary>
	private static bool HasInitialized = false;

	/// <summary>
	/// Sized by PerkType.Length so that every value before Length has a slot, with None at index 0.
	/// </summary>
	public static PerkTypeData[] Lookup = new PerkTypeData[(int)PerkType.Length];

	public PerkTypeData( PerkType Type )
	{
		this.Type = Type;
		switch ( this.Type )
		{
			case PerkType.None: case PerkType.Length:
				break;

			default:
			{
				// Every name other than None and Length needs at least three underscore segments
				// with a number in the second, or the indexing or Convert.ToInt32 below throws.
				// For example, Lvl_5_SwimBetter_2 splits into Lvl, 5, SwimBetter and 2, which
				// gives Level 5 and icon name SwimBetter; Lvl_2_Awareness gives Level 2 and
				// Awareness.
				string rawName = Type.ToString();
				string[] segments = rawName.Split(new char[]{'_'});
				this.Level = Convert.ToInt32(segments[1]);
				string imagePath = segments[2];
				bool doFinalNameSetup = true;
				
				// Maps each perk to its conditions. A perk missing here still gets its level and
				// icons, but no effects and an unlocalized name.
				switch ( this.Type )
				{
					case PerkType.Lvl_2_SwimBetter_1: this.Effects.Add( OngoingConditionType.SwimBetter_Perk2_25 ); break;
					case PerkType.Lvl_5_SwimBetter_2: this.Effects.Add( OngoingConditionType.SwimBetter_Perk5_25 ); break;
					case PerkType.Lvl_14_SwimBetter_3: this.Effects.Add( OngoingConditionType.SwimBetter_Perk14_25 ); break;
					case PerkType.Lvl_1_AmmoAttack_1: this.Effects.Add( OngoingConditionType.AmmoAttackDamageIncrease_Perk2_100 ); break;
					case PerkType.Lvl_3_AmmoAttack_2: this.Effects.Add( OngoingConditionType.AmmoAttackDamageIncrease_Perk3_100 ); break;
					case PerkType.Lvl_8_AmmoAttack_3: this.Effects.Add( OngoingConditionType.AmmoAttackDamageIncrease_Perk10_100 ); break;
					case PerkType.Lvl_15_AmmoAttack_4: this.Effects.Add( OngoingConditionType.AmmoAttackDamageIncrease_Perk15_100 ); break;
					case PerkType.Lvl_7_AmmoAttack_5: this.Effects.Add( OngoingConditionType.AmmoAttackDamageIncrease_Perk7_100 ); break;
					case PerkType.Lvl_2_Awareness: this.Effects.Add( OngoingConditionType.Awareness_Perk2_0 ); break;
					case PerkType.Lvl_3_ExtraAmmo_1: this.Effects.Add( OngoingConditionType.MaxAmmoIncrease_Perk3_10 ); break;
					case PerkType.Lvl_8_ExtraAmmo_4: this.Effects.Add( OngoingConditionType.MaxAmmoIncrease_Perk8_10 ); break;
					case PerkType.Lvl_11_ExtraAmmo_2: this.Effects.Add( OngoingConditionType.MaxAmmoIncrease_Perk11_20 ); break;
					case PerkType.Lvl_15_ExtraAmmo_3: this.Effects.Add( OngoingConditionType.MaxAmmoIncrease_Perk15_20 ); break;
					case PerkType.Lvl_5_Caliber_1: this.Effects.Add( OngoingConditionType.CaliberIncrease_Perk5_30 ); break;
					case PerkType.Lvl_10_Caliber_2: this.Effects.Add( OngoingConditionType.CaliberIncrease_Perk10_25 ); break;
					case PerkType.Lvl_16_Caliber_3: this.Effects.Add( OngoingConditionType.CaliberIncrease_Perk11_15 ); break;
					case PerkType.Lvl_2_Health_1: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk1_100 ); break;
					case PerkType.Lvl_3_Health_2: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk3_100 ); break;
					case PerkType.Lvl_4_Health_3: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk4_100 ); break;
					case PerkType.Lvl_7_Health_4: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk7_100 ); break;
					case PerkType.Lvl_8_Health_11: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk8_100 ); break;
					case PerkType.Lvl_9_Health_5: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk9_100 ); break;
					case PerkType.Lvl_11_Health_6: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk11_200 ); break;
					case PerkType.Lvl_12_Health_10: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk12_200 ); break;
					case PerkType.Lvl_13_Health_7: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk13_200 ); break;
					case PerkType.Lvl_15_Health_8: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk15_200 ); break;
					case PerkType.Lvl_16_Health_9: this.Effects.Add( OngoingConditionType.MaxHealthIncrease_Perk16_200 ); break;
					case PerkType.Lvl_4_JumpHeight_1: this.Effects.Add( OngoingConditionType.JumpIncrease_Perk4_10 ); break;
					case PerkType.Lvl_6_JumpHeight_2: this.Effects.Add( OngoingConditionType.JumpIncrease_Perk6_15 ); break;
					case PerkType.Lvl_8_JumpHeight_3: this.Effects.Add( OngoingConditionType.JumpIncrease_Perk8_20 ); break;
					case PerkType.Lvl_11_JumpHeight_4: this.Effects.Add( OngoingConditionType.JumpIncrease_Perk11_25 ); break;
					case PerkType.Lvl_2_MovementSpeed_1: this.Effects.Add( OngoingConditionType.MovementSpeedIncrease_Perk1_10 ); break;
					case PerkType.Lvl_7_MovementSpeed_2: this.Effects.Add( OngoingConditionType.MovementSpeedIncrease_Perk7_15 ); break;
					case PerkType.Lvl_10_MovementSpeed_3: this.Effects.Add( OngoingConditionType.MovementSpeedIncrease_Perk10_20 ); break;
					case PerkType.Lvl_13_MovementSpeed_4: this.Effects.Add( OngoingConditionType.MovementSpeedIncrease_Perk13_25 ); break;
					case PerkType.Lvl_1_PrimaryAttack_1: this.Effects.Add( OngoingConditionType.PrimaryAttackDamageIncrease_Perk1_50 ); break;
					case PerkType.Lvl_6_PrimaryAttack_2: this.Effects.Add( OngoingConditionType.PrimaryAttackDamageIncrease_Perk6_50 ); break;
					case PerkType.Lvl_9_PrimaryAttack_3: this.Effects.Add( OngoingConditionType.PrimaryAttackDamageIncrease_Perk9_50 ); break;
					case PerkType.Lvl_13_PrimaryAttack_4: this.Effects.Add( OngoingConditionType.PrimaryAttackDamageIncrease_Perk13_50 ); break;
					case PerkType.Lvl_14_PrimaryAttack_5: this.Effects.Add( OngoingConditionType.PrimaryAttackDamageIncrease_Perk14_50 ); break;
					case PerkType.Lvl_4_PrimaryShotSpeed_1: this.Effects.Add( OngoingConditionType.PrimaryAttackShotSpeedIncrease_Perk4_15 ); break;
					case PerkType.Lvl_5_PrimaryShotSpeed_2: this.Effects.Add( OngoingConditionType.PrimaryAttackShotSpeedIncrease_Perk5_25 ); break;
					case PerkType.Lvl_12_PrimaryShotSpeed_3: this.Effects.Add( OngoingConditionType.PrimaryAttackShotSpeedIncrease_Perk12_35 ); break;
					case PerkType.Lvl_11_PrimaryShotSpeed_4: this.Effects.Add( OngoingConditionType.PrimaryAttackShotSpeedIncrease_Perk16_45 ); break;
					// Risktaker perks add two conditions, so their description combines both.
					case PerkType.Lvl_6_Risktaker_1:
						this.Effects.Add( OngoingConditionType.OutgoingDamageIncrease_Perk6_20 );
						this.Effects.Add( OngoingConditionType.IncomingDamageIncrease_Perk6_20 );
						break;
					case PerkType.Lvl_12_Risktaker_2:
						this.Effects.Add( OngoingConditionType.OutgoingDamageIncrease_Perk12_40 );
						this.Effects.Add( OngoingConditionType.IncomingDamageIncrease_Perk12_40 );
						break;
					case PerkType.Lvl_16_Risktaker_3:
						this.Effects.Add( OngoingConditionType.OutgoingDamageIncrease_Perk16_60 );
						this.Effects.Add( OngoingConditionType.IncomingDamageIncrease_Perk16_60 );
						break;
					case PerkType.Lvl_1_SecondaryAttack_1: this.Effects.Add( OngoingConditionType.SecondaryAttackDamageIncrease_Perk2_50 ); break;
					case PerkType.Lvl_4_SecondaryAttack_2: this.Effects.Add( OngoingConditionType.SecondaryAttackDamageIncrease_Perk4_50 ); break;
					case PerkType.Lvl_9_SecondaryAttack_3: this.Effects.Add( OngoingConditionType.SecondaryAttackDamageIncrease_Perk9_50 ); break;
					case PerkType.Lvl_13_SecondaryAttack_4: this.Effects.Add( OngoingConditionType.SecondaryAttackDamageIncrease_Perk13_50 ); break;
					case PerkType.Lvl_14_SecondaryAttack_5: this.Effects.Add( OngoingConditionType.SecondaryAttackDamageIncrease_Perk14_50 ); break;
					case PerkType.Lvl_6_SecondaryShotSpeed_1: this.Effects.Add( OngoingConditionType.SecondaryAttackShotSpeedIncrease_Perk6_15 ); break;
					case PerkType.Lvl_10_SecondaryShotSpeed_2: this.Effects.Add( OngoingConditionType.SecondaryAttackShotSpeedIncrease_Perk10_25 ); break;
					case PerkType.Lvl_12_SecondaryShotSpeed_3: this.Effects.Add( OngoingConditionType.SecondaryAttackShotSpeedIncrease_Perk12_35 ); break;
					case PerkType.Lvl_14_SecondaryShotSpeed_4: this.Effects.Add( OngoingConditionType.SecondaryAttackShotSpeedIncrease_Perk14_45 ); break;
					case PerkType.Lvl_1_SpecialAttack_1: this.Effects.Add( OngoingConditionType.SpecialAttackDamageIncrease_Perk1_40 ); break;
					case PerkType.Lvl_3_SpecialAttack_2: this.Effects.Add( OngoingConditionType.SpecialAttackDamageIncrease_Perk3_40 ); break;
					case PerkType.Lvl_7_SpecialAttack_5: this.Effects.Add( OngoingConditionType.SpecialAttackDamageIncrease_Perk19_40 ); break;
					case PerkType.Lvl_9_SpecialAttack_3: this.Effects.Add( OngoingConditionType.SpecialAttackDamageIncrease_Perk9_40 ); break;
					case PerkType.Lvl_15_SpecialAttack_4: this.Effects.Add( OngoingConditionType.SpecialAttackDamageIncrease_Perk15_40 ); break;
					case PerkType.Lvl_5_Muse_1: this.Effects.Add( OngoingConditionType.IncreaseConcentration_Perk5_1 ); break;
					case PerkType.Lvl_10_Muse_2: this.Effects.Add( OngoingConditionType.IncreaseConcentration_Perk8_1 ); break;
					case PerkType.Lvl_16_Muse_3: this.Effects.Add( OngoingConditionType.IncreaseConcentration_Perk16_1 ); break;

					default:
						// Logs the missing case and keeps the raw enum name as Name, which skips
						// the localization lookup below.
						ZenmevelDebugging.ZenmevelDebugLogSingleLine("Perk " + this.Type + " has no ctor case defined!", Verbosity.Displayed);
						doFinalNameSetup = false;
						Name = rawName;
						break;
				}
				// Both icons are looked up under PerkIcons by the parsed icon name, the disabled
				// one with Disabled appended. For example, SwimBetter loads PerkIcons/SwimBetter
				// and PerkIcons/SwimBetterDisabled, at size 64, with no compression and clamped
				// wrapping.
				this.PerkImage = Game.Instance.LoadImage(
					"PerkIcons/" + imagePath,
					64,
					CompressionType.None,
					WrapMode:TextureWrapMode.Clamp
					);
				this.PerkDisabledImage = Game.Instance.LoadImage(
					"PerkIcons/" + imagePath + "Disabled",
					64,
					CompressionType.None,
					WrapMode:TextureWrapMode.Clamp
					);
				// The key uses the whole enum name, for example PerkType_Name_Lvl_5_SwimBetter_2.
				if ( doFinalNameSetup )
					Name = Language.Current.GetValue("PerkType_Name_" + rawName);
				break;
			}
		}
	}

	public void PreloadAllImages()
	{
		//this is so mods can add extra ones, but we're really only talking about the vanilla ones, as mods are expected
		//to preload their own images in their own field data ctors
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
		PerkImage.CheckIfNeedsToLoad();
	}

	/// <summary>
	/// Must run after Game.Instance and Language.Current are usable, since each constructor calls
	/// them; later calls return at once.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized ) return;
		HasInitialized = true;
		// Fills every slot from None up to the value before Length. None's constructor sets
		// nothing, so its entry has Level 0, a null Name and null images.
		for ( PerkType type = PerkType.None; type < PerkType.Length; type++ )
			Lookup[(int)type] = new PerkTypeData( type );
	}

	private static readonly List<PerkType> temp_GetRandomPerkOfLevel_Possibilities = new List<PerkType>();
	/// <summary>
	/// Collects every perk whose Level equals the argument and which is not in DoNotPickOneOfThese,
	/// then returns one chosen through Random, or None when no perk qualifies. A null exclusion
	/// list excludes nothing. For example, with Level 2 and Lvl_2_SwimBetter_1 excluded, perks such
	/// as Lvl_2_Awareness, Lvl_2_Health_1 and Lvl_2_MovementSpeed_1 stay candidates.
	/// </summary>
	public static PerkType GetRandomPerkOfLevel( MersenneTwister Random, int Level, List<PerkType> DoNotPickOneOfThese )
	{
		// The candidate list is a static shared by all calls, so it is emptied before filling and
		// again after the pick.
		temp_GetRandomPerkOfLevel_Possibilities.Clear();
		for ( int i = 1; i < Lookup.Length; i++ )
		{ //skip 0 because it's None
			PerkTypeData data = Lookup[i];
			if ( data.Level != Level ) continue;
			if ( DoNotPickOneOfThese != null && DoNotPickOneOfThese.Contains( data.Type ) ) continue; //skip it
			temp_GetRandomPerkOfLevel_Possibilities.Add( data.Type );
		}
		// Covers levels that no perk has and levels whose perks were all excluded.
		if ( temp_GetRandomPerkOfLevel_Possibilities.Count <= 0 )
			return PerkType.None;
		
		PerkType toReturn = temp_GetRandomPerkOfLevel_Possibilities[Random.Next(0, temp_GetRandomPerkOfLevel_Possibilities.Count )];
		temp_GetRandomPerkOfLevel_Possibilities.Clear();
		return toReturn;
	}

	private static readonly ZenmevelCharacterDoubleBuffer tempStatic_GetDescriptionBuffer = new ZenmevelCharacterDoubleBuffer();
	/// <summary>
	/// On the first call, each effect's condition data writes its description into the shared
	/// buffer in the order of Effects, and the result is cached. Later calls return the cached
	/// string, so effects added after the first call do not appear.
	/// </summary>
	public string GetDescription()
	{
		if ( stored_Description == null )
		{
			// The buffer is static and shared, so it is cleared before use and again after the
			// string is taken.
			tempStatic_GetDescriptionBuffer.Clear();
			for ( int i = 0; i < this.Effects.Count; i++ )
			{
				OngoingConditionTypeData data = OngoingConditionTypeData.Lookup[(int)(this.Effects[i])];
				data.EnchantOnly_WriteDescriptionToBuffer( tempStatic_GetDescriptionBuffer, null, null, -1f );
			}
			stored_Description = tempStatic_GetDescriptionBuffer.GetStringAndResetForNextUpdate();
			tempStatic_GetDescriptionBuffer.Clear();
		}
		return stored_Description;
	}
}
