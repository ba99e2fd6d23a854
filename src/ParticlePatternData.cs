using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// Static table with one entry per particle pattern: the non-sim effects it spawns every frame and
/// the ones it spawns once when triggered. The profiles come from ParticlePatterns.xml beside the
/// game, read at start and again when the texture pack changes:
/// &lt;particle_patterns&gt;
///   &lt;pattern name="EmberShot"&gt;
///     &lt;per_frame effect="..." seconds_between_spawns="0.05" stays_relative_to_entity="false"/&gt;
///     &lt;on_trigger effect="..." seconds_between_spawns="0" stays_relative_to_entity="false"/&gt;
///   &lt;/pattern&gt;
/// &lt;/particle_patterns&gt;
/// A pattern the file does not list spawns nothing.
/// </summary>
public class ParticlePatternData
{
    public ParticlePattern Type;

    public readonly List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public readonly List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();

    public ParticlePatternData( ParticlePattern Type )
    {
        this.Type = Type;
    }

    public static string ExternalConfigurationFile
    {
        get { return Configuration.CurrentDirectory + "ParticlePatterns.xml"; }
    }

    /// <summary>
    /// Clears every pattern's profiles and fills them from the file. A missing or broken file is
    /// logged and leaves every pattern empty; patterns with unknown names are skipped.
    /// </summary>
    public static void ReadAllExternalConfigurationDataFromDisk()
    {
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            if ( Lookup[i] == null )
                continue;
            Lookup[i].PerFrameNonSimEffectSpawningProfiles.Clear();
            Lookup[i].OnTriggerNonSimEffectSpawningProfiles.Clear();
        }

        string file = ExternalConfigurationFile;
        if ( !File.Exists( file ) )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "ParticlePatternFileNotFound:" + file, Verbosity.Displayed );
            return;
        }
        XmlElement root;
        try
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load( file );
            root = document.DocumentElement;
        }
        catch ( System.Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "ErrorReadingParticlePatternFile:" + file + "\n" + e.ToString(), Verbosity.Displayed );
            return;
        }
        if ( root == null )
            return;

        foreach ( XmlNode patternNode in root.ChildNodes )
        {
            if ( patternNode.NodeType != XmlNodeType.Element || patternNode.Name != "pattern" )
                continue;
            ParticlePattern pattern;
            if ( !System.Enum.TryParse( patternNode.Attributes["name"]?.Value, true, out pattern ) || pattern <= ParticlePattern.None || pattern >= ParticlePattern.Length )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Unknown ParticlePattern '" + patternNode.Attributes["name"]?.Value + "'", Verbosity.Displayed );
                continue;
            }
            ParticlePatternData data = Lookup[(int)pattern];
            foreach ( XmlNode profileNode in patternNode.ChildNodes )
            {
                if ( profileNode.NodeType != XmlNodeType.Element )
                    continue;
                NonSimEffectSpawningProfile profile = NonSimEffectSpawningProfile.Create(
                    NonSimEffectTypeData.ParseFromString( profileNode.Attributes["effect"]?.Value ),
                    float.Parse( profileNode.Attributes["seconds_between_spawns"]?.Value ?? "0", CultureInfo.InvariantCulture ),
                    Configuration.ReadBool( profileNode.Attributes["stays_relative_to_entity"]?.Value ?? "false" ) );
                if ( profileNode.Name == "per_frame" )
                    data.PerFrameNonSimEffectSpawningProfiles.Add( profile );
                else if ( profileNode.Name == "on_trigger" )
                    data.OnTriggerNonSimEffectSpawningProfiles.Add( profile );
            }
        }
    }

    #region static cache
    /// <summary>
    /// Must run after NonSimEffectTypeData.Initialize, whose entries the profiles use.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( ParticlePattern i = ParticlePattern.None; i < ParticlePattern.Length; ++i )
            Lookup[(int)i] = new ParticlePatternData( i );
        ReadAllExternalConfigurationDataFromDisk();
    }
    #endregion
    public static ParticlePatternData[] Lookup = new ParticlePatternData[(int)ParticlePattern.Length];
    private static bool HasInitialized = false;
}
