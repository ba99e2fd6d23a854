/*
 * Builds a descriptor for each EquipmentAttributeType value by turning an enum name such as
 * EffectivenessPercent_35 into a multiplier of 0.35 and a localized display name. Initialize
 * builds one descriptor per value, from None up to but not including Length, and stores it in the
 * static Lookup array at that value's integer index, so callers read Lookup by casting the enum to
 * int. Initialize has to run before Lookup is read, because until then every slot is null.
 */
using System;

public class EquipmentAttributeTypeData
{
    public EquipmentAttributeType Type;
    /// <summary>
    /// A fraction rather than a percent: the enum name's numeric suffix divided by 100, so 150
    /// gives 1.5f. It stays 0 for None and Length.
    /// </summary>
    public float EffectivenessPercent;
    /// <summary>
    /// Localized text fetched with a key built from the enum name. It stays null for None and
    /// Length.
    /// </summary>
    public string Name;

    // Constructor
    public EquipmentAttributeTypeData( EquipmentAttributeType Type )
    {
        this.Type = Type;

        //Most of these need no special handling, so let's set that up
        bool isSpecialEffectivenssPercent = true;

        //Now let's do the "non-standard" ones
        switch ( this.Type )
        {
            // None and Length have no numeric suffix, so they skip the parse and keep a zero
            // EffectivenessPercent and a null Name.
            case EquipmentAttributeType.None: 
            case EquipmentAttributeType.Length:
                isSpecialEffectivenssPercent = false;
                break;

            // The listed values do nothing in the switch; listing them keeps them out of the
            // default branch, and they are handled by the shared parse after it.
            case EquipmentAttributeType.EffectivenessPercent_30:
            case EquipmentAttributeType.EffectivenessPercent_35:
            case EquipmentAttributeType.EffectivenessPercent_40:
            case EquipmentAttributeType.EffectivenessPercent_45:
            
            case EquipmentAttributeType.EffectivenessPercent_50:
            case EquipmentAttributeType.EffectivenessPercent_55:
            case EquipmentAttributeType.EffectivenessPercent_60:
            case EquipmentAttributeType.EffectivenessPercent_65:
            
            case EquipmentAttributeType.EffectivenessPercent_70:
            case EquipmentAttributeType.EffectivenessPercent_75:
            case EquipmentAttributeType.EffectivenessPercent_80:
            case EquipmentAttributeType.EffectivenessPercent_85:
            
            case EquipmentAttributeType.EffectivenessPercent_90:
            case EquipmentAttributeType.EffectivenessPercent_95:
            case EquipmentAttributeType.EffectivenessPercent_100:
            case EquipmentAttributeType.EffectivenessPercent_105:

            case EquipmentAttributeType.EffectivenessPercent_110:
            case EquipmentAttributeType.EffectivenessPercent_115:
            case EquipmentAttributeType.EffectivenessPercent_120:
            case EquipmentAttributeType.EffectivenessPercent_125:

            case EquipmentAttributeType.EffectivenessPercent_130:
            case EquipmentAttributeType.EffectivenessPercent_135:
            case EquipmentAttributeType.EffectivenessPercent_140:
            case EquipmentAttributeType.EffectivenessPercent_145:

            case EquipmentAttributeType.EffectivenessPercent_150:
            case EquipmentAttributeType.EffectivenessPercent_155:
            case EquipmentAttributeType.EffectivenessPercent_160:
            case EquipmentAttributeType.EffectivenessPercent_165:

            case EquipmentAttributeType.EffectivenessPercent_170:
            case EquipmentAttributeType.EffectivenessPercent_175:
            case EquipmentAttributeType.EffectivenessPercent_180:
            case EquipmentAttributeType.EffectivenessPercent_185:

            case EquipmentAttributeType.EffectivenessPercent_190:
            case EquipmentAttributeType.EffectivenessPercent_195:
            case EquipmentAttributeType.EffectivenessPercent_200:
            case EquipmentAttributeType.EffectivenessPercent_205:

            case EquipmentAttributeType.EffectivenessPercent_210:
            case EquipmentAttributeType.EffectivenessPercent_215:
            case EquipmentAttributeType.EffectivenessPercent_220:
            case EquipmentAttributeType.EffectivenessPercent_225:

            case EquipmentAttributeType.EffectivenessPercent_230:
            case EquipmentAttributeType.EffectivenessPercent_235:
            case EquipmentAttributeType.EffectivenessPercent_240:
            case EquipmentAttributeType.EffectivenessPercent_245:

            case EquipmentAttributeType.EffectivenessPercent_250:
            case EquipmentAttributeType.EffectivenessPercent_255:
            case EquipmentAttributeType.EffectivenessPercent_260:
            case EquipmentAttributeType.EffectivenessPercent_265:

            case EquipmentAttributeType.EffectivenessPercent_270:
            case EquipmentAttributeType.EffectivenessPercent_275:
                break;

            default:
                // A value with no case is only reported here. Construction carries on and parses
                // the name anyway, and it throws below if the name has no numeric last part.
                ZenmevelDebugging.TellTheDeveloper( "EquipmentAttributeTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
                break;
        }

        //Check if we're one of the ones that has a pattern
        if ( isSpecialEffectivenssPercent )
        {
            //EffectivenessPercent_
            string[] parts = this.Type.ToString().Split( new string[] { "_" }, StringSplitOptions.None );
            // A name with no underscore splits into a single part and throws here.
            if ( parts.Length < 2 ) throw new Exception( "EquipmentAttributeTypeData::ctor: incorrect format for enum value '" + this.Type + "', must have at least 2 parts delimited by underscore." );

            // Only the last piece counts, so a name with extra underscores still reads its final
            // number.
            string secondHalf = parts[ parts.Length - 1 ];
            // The suffix has to parse as a 32-bit int; otherwise construction throws instead of
            // leaving EffectivenessPercent at 0.
            if ( !int.TryParse( secondHalf, out int percent ) ) throw new Exception( "EquipmentAttributeTypeData::ctor: incorrect format for enum value '" + this.Type + "', last part must be 32-bit int." );

            // Float division keeps the fraction: 35 becomes 0.35f and 275 becomes 2.75f.
            this.EffectivenessPercent = (float)percent / 100.0f;
            // The key repeats the full enum name, for example
            // "EquipmentAttributeType_Name_EffectivenessPercent_35".
            this.Name = Language.Current.GetValue( "EquipmentAttributeType_Name_" + this.Type.ToString() );
        }
    }

    // Static functions
    #region Statics
    public static EquipmentAttributeTypeData[] Lookup = new EquipmentAttributeTypeData[ (int)EquipmentAttributeType.Length ];
    /// <summary>
    /// Makes Initialize run its loop once; later calls return without rebuilding Lookup.
    /// </summary>
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;

        EquipmentAttributeTypeData data;
        // Visits None through the value just before Length. Length itself gets no entry, which
        // matches the array size of (int)Length, so each slot index equals its enum's integer
        // value.
        for ( EquipmentAttributeType type = EquipmentAttributeType.None; type < EquipmentAttributeType.Length; type++ )
        {
            data = new EquipmentAttributeTypeData( type );
            Lookup[ (int)type ] = data;
        }
    }
    #endregion
}
