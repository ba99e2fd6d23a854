/*
 * Builds a static table of every wearable equipment type, recording who can wear it and its
 * localized name. The constructor reads the wearer rule from the last underscore-separated part of
 * the enum value's own name. It uses the switch only to flag unknown values and to skip the None
 * and Length sentinels. Initialize constructs one entry per value, stores it in Lookup at its
 * integer slot, and appends it to a male list, a female list, or both, which the random equipment
 * creator indexes into. Initialize must run before those lists or Lookup are read, and only once
 * Language.Current is usable.
 */
using System;
using System.Collections.Generic;

public class EquipmentTypeData
{
    public EquipmentType Type;

    /// <summary>
    /// Set only from the enum name's suffix. An Either type sets both flags, and None and Length
    /// leave both false.
    /// </summary>
    public bool CanBeWornByMale;
    public bool CanBeWornByFemale;

    /// <summary>
    /// Localized name; null for None and Length.
    /// </summary>
    public string Name;
    
    
    /// <summary>
    /// Checks the value against the known list, then derives the wear flags and name from the enum
    /// name's text; a malformed name throws.
    /// </summary>
    public EquipmentTypeData( EquipmentType Type )
    {        
        this.Type = Type;

        bool hasMaleOrFemalePrefix = true;
        // The listed cases only confirm the value is known. Which group a case sits in has no
        // effect, because the suffix parsing below decides who can wear the type.
        switch (this.Type)
        {            
            // None and Length are the only values that skip parsing, since their names carry no
            // wearer suffix.
            case EquipmentType.None:
            case EquipmentType.Length:
                hasMaleOrFemalePrefix = false;
                break;

            case EquipmentType.BallGown_Female :
            case EquipmentType.Bikini_Female:
            case EquipmentType.Blouse_Female:
            case EquipmentType.Camisole_Female:
            case EquipmentType.Catsuit_Female:
            case EquipmentType.Corset_Female:
            case EquipmentType.Dress_Female:
            case EquipmentType.Ribbon_Female:
            case EquipmentType.AlligatorClip_Female:
            case EquipmentType.Barrette_Female:
            case EquipmentType.Bendini_Female:
            case EquipmentType.Brand_Female:
            case EquipmentType.BobbyPin_Female:
            case EquipmentType.Scrunchie_Female:
            case EquipmentType.SnapClip_Female:
            case EquipmentType.StretchComb_Female:
            case EquipmentType.TopsyTail_Female:
            case EquipmentType.Upzing_Female:
            case EquipmentType.Ji_Female:
            case EquipmentType.BergereHat_Female:
            case EquipmentType.Bloomer_Female:
            case EquipmentType.Bongrace_Female:
            case EquipmentType.Breton_Female:
            case EquipmentType.Capeline_Female:
            case EquipmentType.Capotain_Female:
            case EquipmentType.CartWheelHat_Female:
            case EquipmentType.CocktailHat_Female:
            case EquipmentType.GainsboroughHat_Female:
            case EquipmentType.Hennin_Female:
            case EquipmentType.Kokoshnik_Female:
            case EquipmentType.NonLa_Female:
            case EquipmentType.NonQuaiThao_Female:
            case EquipmentType.Ochipok_Female:
            case EquipmentType.Tantour_Female:
            case EquipmentType.Knickers_Female:
            case EquipmentType.Nightgown_Female:
            case EquipmentType.Pashmina_Female:
            case EquipmentType.Sarong_Female:
            case EquipmentType.Shawl_Female:
            case EquipmentType.Skirt_Female:
            case EquipmentType.Tankini_Female:
            case EquipmentType.FashionBoots_Female:
            case EquipmentType.CourtShoes_Female:
            case EquipmentType.Pumps_Female:


            case EquipmentType.BowTie_Male:
            case EquipmentType.Boxers_Male:
            case EquipmentType.Briefs_Male:
            case EquipmentType.Cravat_Male:
            case EquipmentType.Cufflinks_Male:
            case EquipmentType.Cummerbund_Male:
            case EquipmentType.DinnerJacket_Male:
            case EquipmentType.TopHat_Male:

            case EquipmentType.Ballcap_Male:
            case EquipmentType.Bicorne_Male:
            case EquipmentType.Boater_Male:
            case EquipmentType.Bycoket_Male:
            case EquipmentType.CabbageTreeHat_Male:
            case EquipmentType.Caubeen_Male:
            case EquipmentType.CavalierHat_Male:
            case EquipmentType.ChapeauBras_Male:
            case EquipmentType.Chaperon_Male:
            case EquipmentType.ChimneyPotHat_Male:
            case EquipmentType.CocketHat_Male:
            case EquipmentType.Deerstalker_Male:
            case EquipmentType.Fedora_Male:
            case EquipmentType.Fez_Male:
            case EquipmentType.Homburg_Male:
            case EquipmentType.Kolpik_Male:
            case EquipmentType.PanamaHat_Male:
            case EquipmentType.Papakha_Male:
            case EquipmentType.Peci_Male:
            case EquipmentType.PithHelmet_Male:
            case EquipmentType.PorkPie_Male:
            case EquipmentType.Shtreimel_Male:
            case EquipmentType.Spodik_Male:
            case EquipmentType.Sombrero_Male:
            case EquipmentType.Sudra_Male:
            case EquipmentType.Tiara_Male:
            case EquipmentType.Tricorne_Male:
            case EquipmentType.Trilby_Male:
            case EquipmentType.UmbrellaHat_Male:
            case EquipmentType.Putou_Male:
            case EquipmentType.Wushamao_Male:
            case EquipmentType.SiFangPingdingJin_Male:
            case EquipmentType.Fangjin_Male:
            case EquipmentType.ZhuangziJin_Male:
            case EquipmentType.Pao_Male:
            case EquipmentType.Kilt_Male:
            case EquipmentType.SwimmingTrunks_Male:
            case EquipmentType.SwimmingShorts_Male:
            case EquipmentType.Tailcoat_Male:
            case EquipmentType.Tie_Male:
            case EquipmentType.HighTops_Male:
            case EquipmentType.Loafers_Male:

            case EquipmentType.Bag_Either:
            case EquipmentType.Belt_Either:
            case EquipmentType.Blazer_Either:
            case EquipmentType.Boots_Either:
            case EquipmentType.Cardigan_Either:
            case EquipmentType.Cargos_Either:
            case EquipmentType.Coat_Either:
            case EquipmentType.Dungarees_Either:
            case EquipmentType.Fleece_Either:
            case EquipmentType.Gloves_Either:
            case EquipmentType.Gauntlets_Either:
            case EquipmentType.Hat_Either:
            case EquipmentType.Yi_Either:
            case EquipmentType.Ru_Either:
            case EquipmentType.Shan_Either:
            case EquipmentType.Qun_Either:
            case EquipmentType.Ku_Either:
            case EquipmentType.Shenyi_Either:
            case EquipmentType.Hoody_Either:
            case EquipmentType.Jacket_Either:
            case EquipmentType.Jeans_Either:
            case EquipmentType.JoggingSuit_Either:
            case EquipmentType.Jumper_Either:
            case EquipmentType.Kaftan_Either:
            case EquipmentType.Kurta_Either:
            case EquipmentType.Overalls_Either:
            case EquipmentType.PoloShirt_Either:
            case EquipmentType.Poncho_Either:
            case EquipmentType.Pyjamas_Either:
            case EquipmentType.Robe_Either:
            case EquipmentType.Romper_Either:
            case EquipmentType.Sandals_Either:
            case EquipmentType.Scarf_Either:
            case EquipmentType.Shellsuit_Either:
            case EquipmentType.Shirt_Either:
            case EquipmentType.Shoes_Either:
            case EquipmentType.Shorts_Either:
            case EquipmentType.Slippers_Either:
            case EquipmentType.Socks_Either:
            case EquipmentType.Suit_Either:
            case EquipmentType.Sunglasses_Either:
            case EquipmentType.Sweatshirt_Either:
            case EquipmentType.TShirt_Either:
            case EquipmentType.Tights_Either:
            case EquipmentType.Leggings_Either:
            case EquipmentType.Top_Either:
            case EquipmentType.Trainers_Either:
            case EquipmentType.Trousers_Either:
            case EquipmentType.Underwear_Either:
            case EquipmentType.Vest_Either:
            case EquipmentType.Undershirt_Either:
            case EquipmentType.Waistcoat_Either:
            case EquipmentType.Waterproof_Either:
            case EquipmentType.Zip_Either:
            case EquipmentType.ChukkaBoots_Either:
            case EquipmentType.CombatBoots_Either:
            case EquipmentType.CowboyBoots_Either:
            case EquipmentType.HikingBoots_Either:
            case EquipmentType.Mukluk_Either:
            case EquipmentType.RidingBoots_Either:
            case EquipmentType.Waders_Either:
            case EquipmentType.Galoshes_Either:
            case EquipmentType.Moccasins_Either:
            case EquipmentType.TapShoes_Either:
            case EquipmentType.FlipFlops_Either:
            case EquipmentType.Clogs_Either:
            case EquipmentType.SkiBoots_Either:
            case EquipmentType.Snowshoes_Either:
            case EquipmentType.Swimfins_Either:
            case EquipmentType.Flippers_Either:
            case EquipmentType.Omencat_Either:
            case EquipmentType.Squirrel_Either:
            case EquipmentType.Murdoch_Either:
                break;
            // An unknown value is reported but still goes through suffix parsing, which throws if
            // its name lacks a Male, Female or Either ending.
            default:
                ZenmevelDebugging.TellTheDeveloper("EquipmentTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!");
                break;
        }

        if (hasMaleOrFemalePrefix)
        {
            // For example, BallGown_Female splits into BallGown and Female. Only the last part is
            // checked, so a name with extra underscores still parses.
            string[] parts = this.Type.ToString().Split(new char[] { '_' });
            // A name with no underscore yields a single part and is rejected.
            if (parts.Length < 2)
                throw new Exception("EquipmentTypeData::ctor: incorrect format for enum value '" + this.Type + "', must have at least 2 parts delimited by underscore.");
            // Matching is exact and case-sensitive, so a suffix such as male or Both reaches the
            // throw below.
            string suffix = parts[parts.Length - 1];
            if (suffix == "Male")
                this.CanBeWornByMale = true;
            else if (suffix == "Female")
                this.CanBeWornByFemale = true;
            else if (suffix == "Either")
                this.CanBeWornByMale = this.CanBeWornByFemale = true;
            else
                throw new Exception("EquipmentTypeData::ctor: incorrect format for enum value '" + this.Type + "', last part must be 'Male', 'Female', or 'Either'.");

            // The key is a fixed prefix plus the full enum name, suffix included, so Bag_Either
            // reads EquipmentType_Name_Bag_Either.
            this.Name = Language.Current.GetValue("EquipmentType_Name_" + this.Type.ToString());
        }
    }
    #region static cache
    /// <summary>
    /// Builds Lookup and both gender lists once; every later call returns at once.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        // The flag is set before the loop. If a constructor throws on a malformed name, later
        // calls will not retry, and Lookup and the lists stay partly filled.
        HasInitialized = true;
        EquipmentTypeData implementation;
        EquipmentType i = EquipmentType.None;
        // Visits every value from None up to but not including Length in ascending order, so both
        // lists hold their types in enum order.
        for (; i < EquipmentType.Length; ++i)
        {
            implementation = new EquipmentTypeData(i);

            Lookup[(int)i] = implementation;

            // An Either type lands in both lists; None and Length land in neither, since both of
            // their flags stay false.
            if (implementation.CanBeWornByMale)
                ListOfCanBeWornByMale.Add(implementation);
            if (implementation.CanBeWornByFemale)
                ListOfCanBeWornByFemale.Add(implementation);
        }
    }
    #endregion
    /// <summary>
    /// Indexed by (int)EquipmentType and sized by Length; entries stay null until Initialize runs.
    /// </summary>
    public static EquipmentTypeData[] Lookup = new EquipmentTypeData[(int)EquipmentType.Length];
    private static bool HasInitialized = false;
    
    /// <summary>
    /// Readonly fixes only the list reference; Initialize appends to the list itself. A random
    /// index into it picks a type, so inserting an enum value shifts which type each index gives.
    /// </summary>
    public static readonly List<EquipmentTypeData> ListOfCanBeWornByMale = new List<EquipmentTypeData>();
    public static readonly List<EquipmentTypeData> ListOfCanBeWornByFemale = new List<EquipmentTypeData>();
}
