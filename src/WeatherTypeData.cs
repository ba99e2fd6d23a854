/// <summary>
/// Static table with one entry per weather type. The name says which way the wind blows (Left or
/// Right), and "XBecomesY" weather turns into the matching "WindstormY" weather while a windstorm
/// blows.
/// </summary>
public class WeatherTypeData
{
    public WeatherType Type;

    /// <summary>
    /// True for the "...Left" weather types.
    /// </summary>
    public bool IsBlowingToLeft;

    /// <summary>
    /// The windstorm weather this one becomes ("SunnyBecomesRainLeft" becomes "WindstormRainLeft");
    /// null for the windstorm types themselves and for None. Set by Initialize once every entry
    /// exists.
    /// </summary>
    public WeatherTypeData WindstormTypeData = null;

    private string windstormTypeName = null;

    public WeatherTypeData( WeatherType Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            // None and Length are enum bounds: no wind, no windstorm.
            case WeatherType.None:
            case WeatherType.Length:
                break;
            default:
                string name = this.Type.ToString();
                this.IsBlowingToLeft = name.EndsWith( "Left" );
                int becomesAt = name.IndexOf( "Becomes" );
                if ( becomesAt >= 0 )
                    this.windstormTypeName = "Windstorm" + name.Substring( becomesAt + "Becomes".Length );
                break;
        }
    }

    /// <summary>
    /// Weather brings no ambient track of its own, so this answers false and the game keeps no
    /// ambient track playing.
    /// </summary>
    public bool EnsureAmbientTrackPlaying( Chunk Chunk, float Volume, bool ForceRestart )
    {
        return false;
    }

    /// <summary>
    /// Weather has no images of its own to draw.
    /// </summary>
    public void Render( UnityRenderer Renderer, Region Region, Chunk Chunk, bool IsForeground )
    {
    }

    /// <summary>
    /// Weather keeps no per-frame state of its own.
    /// </summary>
    public void UpdateNonSim( Chunk Chunk )
    {
    }

    public void PreloadAllImages()
    {
    }

    public void UnloadAllImages()
    {
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( WeatherType i = WeatherType.None; i < WeatherType.Length; ++i )
            Lookup[(int)i] = new WeatherTypeData( i );

        WeatherType windstormType;
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            if ( Lookup[i].windstormTypeName != null && System.Enum.TryParse( Lookup[i].windstormTypeName, out windstormType ) )
                Lookup[i].WindstormTypeData = Lookup[(int)windstormType];
        }
    }
    #endregion
    public static WeatherTypeData[] Lookup = new WeatherTypeData[(int)WeatherType.Length];
    private static bool HasInitialized = false;
}
