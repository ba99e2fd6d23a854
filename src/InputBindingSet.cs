using System;
using System.IO;
using UnityEngine;


/// <summary>
/// Which keyboard keys hold down each KeyBind: up to two per bind (KeyBindMappingType.Keyboard1
/// and Keyboard2). The player's set lives in the per-user folder; the sets shipped with the game
/// (the defaults among them) are in InputBindings/ under the data folder. A set is a text file of
/// lines "BindName:Key1,Key2" with the names of KeyBind and KeyCode; a bind it leaves out has no
/// key.
/// </summary>
public class InputBindingSet
{
    private const string PlayerSetFileName = "InputBindings.txt";
    private const string DefaultSetName = "Default";

    private static InputBindingSet current = null;

    public readonly KeyCode[] Keyboard1 = new KeyCode[(int)KeyBind.Length];
    public readonly KeyCode[] Keyboard2 = new KeyCode[(int)KeyBind.Length];

    private InputBindingSet()
    {
    }

    /// <summary>
    /// The player's bindings, read on first use: the saved set, else the default set.
    /// </summary>
    public static InputBindingSet Current
    {
        get
        {
            if ( current == null )
            {
                string playerFile = Configuration.GetLocalApplicationDataFolder() + PlayerSetFileName;
                current = ReadFromFile( File.Exists( playerFile ) ? playerFile : GetShippedSetPath( DefaultSetName ) );
            }
            return current;
        }
    }

    public static string GetShippedSetFolder()
    {
        return Configuration.CurrentDirectory + "InputBindings/";
    }

    public static string GetShippedSetPath( string SetName )
    {
        return GetShippedSetFolder() + SetName + ".txt";
    }

    /// <summary>
    /// A missing file gives a set with no keys; an unknown bind or key name is skipped.
    /// </summary>
    public static InputBindingSet ReadFromFile( string Path )
    {
        InputBindingSet set = new InputBindingSet();
        if ( !File.Exists( Path ) )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "InputBindingSet: no bindings file at " + Path, Verbosity.Silent );
            return set;
        }
        foreach ( string line in File.ReadAllLines( Path ) )
        {
            int colon = line.IndexOf( ':' );
            KeyBind bind;
            if ( colon < 0 || !Enum.TryParse( line.Substring( 0, colon ).Trim(), out bind ) || bind <= KeyBind.None || bind >= KeyBind.Length )
                continue;
            string[] keys = line.Substring( colon + 1 ).Split( ',' );
            KeyCode key;
            if ( keys.Length > 0 && Enum.TryParse( keys[0].Trim(), out key ) )
                set.Keyboard1[(int)bind] = key;
            if ( keys.Length > 1 && Enum.TryParse( keys[1].Trim(), out key ) )
                set.Keyboard2[(int)bind] = key;
        }
        return set;
    }

    /// <summary>
    /// Makes the shipped set SetName the player's, and saves it.
    /// </summary>
    public static void LoadShippedSet( string SetName )
    {
        current = ReadFromFile( GetShippedSetPath( SetName ) );
        current.SaveToDisk();
    }

    public void SaveToDisk()
    {
        using ( StreamWriter writer = new StreamWriter( Configuration.GetLocalApplicationDataFolder() + PlayerSetFileName ) )
        {
            for ( KeyBind bind = KeyBind.None + 1; bind < KeyBind.Length; bind++ )
            {
                if ( this.Keyboard1[(int)bind] != KeyCode.None || this.Keyboard2[(int)bind] != KeyCode.None )
                    writer.WriteLine( bind + ":" + this.Keyboard1[(int)bind] + "," + this.Keyboard2[(int)bind] );
            }
        }
    }

    /// <summary>
    /// The newly pressed key becomes the bind's first key and its first key its second; a key
    /// the bind already has changes nothing.
    /// </summary>
    public void SetNewKey( KeyBind Bind, KeyCode Key )
    {
        if ( this.Keyboard1[(int)Bind] == Key || this.Keyboard2[(int)Bind] == Key )
            return;
        this.Keyboard2[(int)Bind] = this.Keyboard1[(int)Bind];
        this.Keyboard1[(int)Bind] = Key;
    }

    public void ClearKeys( KeyBind Bind )
    {
        this.Keyboard1[(int)Bind] = KeyCode.None;
        this.Keyboard2[(int)Bind] = KeyCode.None;
    }

    /// <summary>
    /// The bind's keys as the player reads them, such as "Space, W".
    /// </summary>
    public string GetKeysDescription( KeyBind Bind )
    {
        KeyCode first = this.Keyboard1[(int)Bind];
        KeyCode second = this.Keyboard2[(int)Bind];
        if ( first == KeyCode.None && second == KeyCode.None )
            return Language.Current.GetValue( "InputBindings_NoKey" );
        if ( first == KeyCode.None || second == KeyCode.None )
            return ( first == KeyCode.None ? second : first ).ToString();
        return first + ", " + second;
    }

    /// <summary>
    /// Once per frame from Game.CheckInput: each bind with a key held down is logged as held, and
    /// on the frame its key goes down as newly pressed.
    /// </summary>
    public void LogHeldBinds()
    {
        for ( KeyBind bind = KeyBind.None + 1; bind < KeyBind.Length; bind++ )
        {
            KeyCode first = this.Keyboard1[(int)bind];
            KeyCode second = this.Keyboard2[(int)bind];
            bool held = ( first != KeyCode.None && Input.GetKey( first ) ) || ( second != KeyCode.None && Input.GetKey( second ) );
            if ( !held )
                continue;
            if ( ( first != KeyCode.None && Input.GetKeyDown( first ) ) || ( second != KeyCode.None && Input.GetKeyDown( second ) ) )
                Game.Instance.OnKeyDownFirst( bind, InputSource.Keyboard );
            Game.Instance.LogKeyDown( bind, InputSource.Keyboard );
        }
    }
}
