/*
 * Describes each feat type: its icon, localized name, the ongoing conditions it grants and the
 * feats it excludes. Initialize builds one entry for every enum value below Length into the static
 * Lookup array. The static helpers read that array, so Initialize must run first. GetRandomFeat
 * picks among the feats after None, and FindFeatThatCausesEffect maps a condition back to a feat
 * that grants it. GetDescription builds its text from the granted conditions once and caches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeatTypeData {
    public readonly FeatType Type;
    public IGameImage FeatImage;
    public string Name;
    public readonly List<OngoingConditionType> Effects = new List<OngoingConditionType>();
    public readonly List<FeatType> MutuallyExclusiveFeats = new List<FeatType>();
    private String stored_Description = null;
    
    /// <summary>
    /// None and Length hit the outer case and get no image or name. Every other value loads its
    /// icon from FeatIcons/ plus the enum name. A value with no inner case is logged, grants
    /// nothing, and uses the raw enum name in place of a localized one.
    /// </summary>
    public FeatTypeData(FeatType Type)
    {
        this.Type = Type;

        switch (this.Type)
        {
            //not defined
            case FeatType.None:
            case FeatType.Length:
                break;
            default:
                string name = this.Type.ToString();
                string filename = name;
                bool isDefined = true;
                switch (this.Type)
                {
                    //feats that do something direct with the player
                    case FeatType.Powerslide:
                        break;
                    //feats that give ongoing conditions (the standard way)
                    case FeatType.Miniature:
                        this.Effects.Add(OngoingConditionType.MayMiniature_Feat_0);
                        break;
                    // DoubleJump and TripleJump list each other as mutually exclusive.
                    case FeatType.DoubleJump:
                        this.Effects.Add(OngoingConditionType.ExtraJumps_Feat_1);
                        this.MutuallyExclusiveFeats.Add(FeatType.TripleJump);
                        break;
                    case FeatType.TripleJump:
                        this.Effects.Add(OngoingConditionType.ExtraJumps_Feat_2);
                        this.MutuallyExclusiveFeats.Add(FeatType.DoubleJump);
                        break;
                    //feats that do something direct with the player - like letting them dash on tiles they would not otherwise
                    case FeatType.StormDash:
                        break;
                    case FeatType.WaterDash:
                        this.Effects.Add(OngoingConditionType.MayWaterDash_Feat_0);
                        break;
                    default:
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Feat " + this.Type + " has no ctor case defined!", Verbosity.Displayed);
                        isDefined = false;
                        this.Name = name;
                        break;
                }

                this.FeatImage = Game.Instance.LoadImage("FeatIcons/" + filename, 64, CompressionType.None, TextureWrapMode.Clamp);
                if (isDefined)
                    this.Name = Language.Current.GetValue("FeatType_Name_" + name );
                break;
        }
    }
    public void PreloadAllImages() {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return; //no images on the server
        this.FeatImage.CheckIfNeedsToLoad();
    }

    private static bool HasInitialized = false;
    public static FeatTypeData[] Lookup = new FeatTypeData[(int)FeatType.Length];
    public static void Initialize() {
        // Repeated calls return at once, so Lookup is built only once.
        if ( HasInitialized ) return;
        HasInitialized = true;

        for ( FeatType type = FeatType.None; type < FeatType.Length; type++ )
            FeatTypeData.Lookup[(int)type] = new FeatTypeData( type );
    }

    private static readonly List<FeatType> temp_GetRandomFeat_Possibilities = new List<FeatType>();
    /// <summary>
    /// Candidates are the Lookup entries after None that are not in DoNotPickOneOfThese, and a null
    /// list excludes nothing. If every feat is excluded, the result is None. The static candidate
    /// list is shared, so calls must not overlap.
    /// </summary>
    public static FeatType GetRandomFeat( MersenneTwister Random, List<FeatType> DoNotPickOneOfThese ) {
        temp_GetRandomFeat_Possibilities.Clear();

        for ( int i = (int)FeatType.None + 1; i < FeatTypeData.Lookup.Length; i++ ) {
            FeatTypeData data = FeatTypeData.Lookup[i];
            if ( DoNotPickOneOfThese != null && DoNotPickOneOfThese.Contains( data.Type ) )
                continue;
            temp_GetRandomFeat_Possibilities.Add( data.Type );
        }

        if ( temp_GetRandomFeat_Possibilities.Count <= 0 )
            return FeatType.None;

        FeatType toReturn = temp_GetRandomFeat_Possibilities[ Random.Next( 0, temp_GetRandomFeat_Possibilities.Count ) ];
        temp_GetRandomFeat_Possibilities.Clear();
        return toReturn;
    }

    private static readonly ZenmevelCharacterDoubleBuffer tempStatic_GetDescriptionBuffer = new ZenmevelCharacterDoubleBuffer();
    public String GetDescription() {
        // The text is built on the first call and cached, so effects added to the list later do
        // not appear. Each effect writes its own description into the shared static buffer, in
        // list order.
        if ( stored_Description == null ) {
            tempStatic_GetDescriptionBuffer.Clear();
            for ( int i = 0; i < this.Effects.Count; i++ ) {
                OngoingConditionTypeData data = OngoingConditionTypeData.Lookup[(int)this.Effects[i]];
                data.EnchantOnly_WriteDescriptionToBuffer( tempStatic_GetDescriptionBuffer, null, null, -1 );
            }
            stored_Description = tempStatic_GetDescriptionBuffer.GetStringAndResetForNextUpdate();
            tempStatic_GetDescriptionBuffer.Clear();
        }
        return stored_Description;
    }

    /// <summary>
    /// Scans from Powerslide to the end of Lookup and returns the first feat whose Effects contain
    /// the condition, so the earlier enum value wins when two feats grant the same one. Returns
    /// None when no feat grants it.
    /// </summary>
    public static FeatType FindFeatThatCausesEffect( OngoingConditionType OngoingConditionType ) {
        for ( FeatType i = FeatType.Powerslide; i < FeatType.Length; i++ ) {
            FeatTypeData data = FeatTypeData.Lookup[ (int)i ];
            if ( !data.Effects.Contains( OngoingConditionType ) )
                continue;
            return i;
        }
        return FeatType.None;
    }
}
