using System.Collections.Generic;

/// <summary>
/// Static table with one entry per mage class: its name, icon, tier and the four spells it casts.
/// The spells are the abilities whose data names this class and a category (primary, secondary,
/// special, ammo); a slot no ability fills holds the None ability.
/// </summary>
public class MageClassTypeData
{
    public MageClassType Type;
    public string Name = string.Empty;
    public GameImage ClassImage = null;
    /// <summary>
    /// 1 to 5 from the "LvlN_" prefix; 0 for None and Length.
    /// </summary>
    private int tier = 0;

    public Ability PrimarySpell;
    public Ability SecondarySpell;
    public Ability SpecialSpell;
    public Ability AmmoSpell;

    public MageClassTypeData( MageClassType Type )
    {
        this.Type = Type;

        this.PrimarySpell = Ability.Create( AbilityType.None );
        this.SecondarySpell = Ability.Create( AbilityType.None );
        this.SpecialSpell = Ability.Create( AbilityType.None );
        this.AmmoSpell = Ability.Create( AbilityType.None );

        switch ( this.Type )
        {
            // None and Length are enum bounds with no name, image or spells.
            case MageClassType.None:
            case MageClassType.Length:
                return;
        }

        string name = this.Type.ToString();
        // Names run "Lvl1_Forgician" to "Lvl5_Annihilist".
        this.tier = name[3] - '0';

        for ( int i = 0; i < AbilityTypeData.Lookup.Length; i++ )
        {
            AbilityTypeData ability = AbilityTypeData.Lookup[i];
            if ( ability == null || ability.IsUsedByMageClassType != this.Type )
                continue;
            switch ( ability.MageClassAbilityCategory )
            {
                case MageClassAbilityCategory.Primary:
                    this.PrimarySpell = Ability.Create( ability );
                    break;
                case MageClassAbilityCategory.Secondary:
                    this.SecondarySpell = Ability.Create( ability );
                    break;
                case MageClassAbilityCategory.Special:
                    this.SpecialSpell = Ability.Create( ability );
                    break;
                case MageClassAbilityCategory.Ammo:
                    this.AmmoSpell = Ability.Create( ability );
                    break;
            }
        }

        this.Name = Language.Current.GetValue( "MageClassType_Name_" + name );
        this.ClassImage = Game.Instance.LoadImage( "MageClassIcons/" + name, 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
    }

    public void PreloadAllImages()
    {
        this.PrimarySpell.TypeData.PreloadAllImages();
        this.SecondarySpell.TypeData.PreloadAllImages();
        this.SpecialSpell.TypeData.PreloadAllImages();
        this.AmmoSpell.TypeData.PreloadAllImages();
    }

    /// <summary>
    /// A random class of the given tier (1 to 5) that AlreadyChosen does not hold yet; None when
    /// every class of the tier is taken.
    /// </summary>
    public static MageClassType GetRandomClassOfTier( MersenneTwister Random, int Tier, MageClassType[] AlreadyChosen )
    {
        List<MageClassType> candidates = new List<MageClassType>();
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            MageClassTypeData data = Lookup[i];
            if ( data == null || data.tier != Tier )
                continue;
            if ( System.Array.IndexOf( AlreadyChosen, data.Type ) >= 0 )
                continue;
            candidates.Add( data.Type );
        }
        if ( candidates.Count == 0 )
            return MageClassType.None;
        return candidates[Random.Next( 0, candidates.Count )];
    }

    #region static cache
    /// <summary>
    /// Must run after AbilityTypeData.Initialize, whose entries name the classes' spells.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( MageClassType i = MageClassType.None; i < MageClassType.Length; ++i )
            Lookup[(int)i] = new MageClassTypeData( i );
    }
    #endregion
    public static MageClassTypeData[] Lookup = new MageClassTypeData[(int)MageClassType.Length];
    private static bool HasInitialized = false;
}
