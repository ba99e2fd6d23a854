/*
 * Loads localized strings from XML files into one dictionary per Language instance, keyed by each
 * "ln" element's id attribute, and holds static instances for the main text, dynamic scene text,
 * tips and dispatch results. Initialize must run before any static lookup: it sets the error log
 * path, builds every instance, then calls InitializeFromCurrent, which moves a fixed set of
 * strings out of Current into static fields. Each instance reads an override file under
 * Language/trans first and then, unless Language/trans/transonly.txt exists, the language's own
 * file, keeping the override value for ids found in both. Missing ids are logged once per
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using UnityEngine;

public class Language
{
    public string LanguageName = "";
    public string LanguageFile = "";
    /// <summary>
    /// Set once the language's own file parses, even if it yields no entries; HasLoadedTrans below
    /// does the same for the override file and also makes the later language-file load skip ids
    /// already present instead of calling Add on them.
    /// </summary>
    public bool WasFileOpened = false;
    /// <summary>
    /// Maps id to formatted text; filled only by the OpenLanguageFile overloads and shrunk by
    /// GetValueOnce.
    /// </summary>
    private Dictionary<string,string> valuesDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Ids already written to the error file, shared by GetValue, GetValueOnce,
    /// LogUselessLocaKeyIfExists and GetTranslatedSceneTextIfAny, so each id is reported at most
    /// once per instance whichever method saw it first.
    /// </summary>
    private Dictionary<string, bool> missingValues = new Dictionary<string, bool>();
    public bool HasLoadedTrans = false;
    /// <summary>
    /// The two-letter ISO code of the language named by LanguageName ("English" gives "en"); empty
    /// when the name is no language's English name.
    /// </summary>
    public string LanguageIsoCode
    {
        get
        {
            // The match is an exact, case-sensitive comparison, and the first neutral culture with
            // that English name is used.
            foreach ( System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures( System.Globalization.CultureTypes.NeutralCultures ) )
                if ( culture.EnglishName == LanguageName )
                    return culture.TwoLetterISOLanguageName;
            return "";
        }
    }
    public Dictionary<string, string> Dictionary
    {
        // Returns the live dictionary, so changes made through it affect every later lookup on
        // this instance.
        get { return valuesDictionary; }
    }
    public Language( string LanguageName, string LanguageFile )
    {
        this.LanguageName = LanguageName;
        this.LanguageFile = LanguageFile;
        // Checked before loading; when the marker file exists, only the override file is read and
        // the language's own folder is ignored.
        bool didTransOnlyFileExist = File.Exists( Configuration.CurrentDirectory + "Language/trans/transonly.txt" );
        // Loading the override file first matters: once HasLoadedTrans is set, the second load
        // only adds ids the first did not supply.
        OpenLanguageFile( true ); //trans first
        if ( !didTransOnlyFileExist )
            OpenLanguageFile( false );
    }
    public Language( string LanguageName, string LanguageFile, bool IncludeInUILess )
    {
        this.LanguageName = LanguageName;
        this.LanguageFile = LanguageFile;
        // With loading skipped the dictionary stays empty, so GetValue on this instance returns
        // the missing-text placeholder for every id.
        if ( Game.IsUILess && !IncludeInUILess ) return; //don't bother loading this if we're not going to operate with it anyway
        bool didTransOnlyFileExist = File.Exists( Configuration.CurrentDirectory + "Language/trans/transonly.txt" );
        OpenLanguageFile( 0, true ); //trans first
        if ( !didTransOnlyFileExist )
            OpenLanguageFile( 0, false );
    }
    private void OpenLanguageFile( bool Trans )
    {
        string path;
        if ( Trans )
            path = Configuration.CurrentDirectory + "Language/trans/" + LanguageFile + ".xml";
        else
            path = Configuration.CurrentDirectory + "Language/" + LanguageName + "/" + LanguageFile + ".xml";
        if (!File.Exists(path)) {
          if ( !Trans ) //we don't care if the trans files are missing
            Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing file", path );
          return;
        }

        XmlDocument xmlDoc = null;
        XmlElement root = null;
        try
        {
            xmlDoc = new XmlDocument();
            // Clearing XmlResolver stops the load from fetching external DTDs or entities
            // referenced by the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( path );

            root = xmlDoc.DocumentElement;
        }
        catch
        {
            // A file that fails to parse returns without setting either flag, so a broken override
            // file leaves the language file loaded in plain Add mode.
            if ( !Trans )
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", path );
            return;
        }
        if ( Trans )
            HasLoadedTrans = true;
        else
            WasFileOpened = true;
        if ( root == null )
        {
            Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", path );
            return;
        }
        char[] delimiters = new char[] { ' ', '.', ',', '-' };
        foreach (XmlNode node in root.GetElementsByTagName("ln"))
        {
            try {
              // Without a loaded override file every id goes straight to Add, so a duplicate id
              // within one file throws, is caught below, and the first value is kept.
              if ( Trans || !HasLoadedTrans ) {
                  valuesDictionary.Add((node.Attributes["id"]).Value, FormatInnerText( node.InnerText ) );
                  // WordsLoaded counts the raw text before formatting, split on space, period,
                  // comma and hyphen with empty pieces dropped: "Hello, world." counts 2.
                  if ( Game.Instance.TestMode ) WordsLoaded += node.InnerText.Split( delimiters, StringSplitOptions.RemoveEmptyEntries ).Length;
              }
              else {
                if ( !valuesDictionary.ContainsKey( (node.Attributes["id"]).Value ) ) {
                  valuesDictionary.Add((node.Attributes["id"]).Value, FormatInnerText( node.InnerText ) );
                  if ( Game.Instance.TestMode ) WordsLoaded += node.InnerText.Split( delimiters, StringSplitOptions.RemoveEmptyEntries ).Length;
                }
              }
            }
            catch (Exception e)
            {
                // The attributes are checked again here so building the log message cannot throw
                // on a node without an id; loading then continues with the next node.
                XmlAttribute idAttribute = node.Attributes == null ? null : node.Attributes["id"];
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Node add error", "Error adding " + ( idAttribute == null ? "" : idAttribute.Value ) + "(" + path + "): " + e );
            }
        }
    }

    public static string FormatInnerText( string InnerText )
    {
        // The "[*" test skips the four color-token replacements for text that holds none of them.
        if ( InnerText.Contains( "[*" ) )
        {
            InnerText = InnerText.Replace( "[*White]", ColorMath.WhiteString );
            InnerText = InnerText.Replace( "[*LightGreen]", ColorMath.LightGreenString );
            InnerText = InnerText.Replace( "[*LightYellow]", ColorMath.LightYellowString );
            InnerText = InnerText.Replace( "[*LightRed]", ColorMath.LightRedString );
        }
        // Line-ending normalisation, and tab expansion with it, only runs when the text holds a CR
        // or LF, so a single-line "a\tb" keeps its tab. "\r\n" is replaced first so a Windows
        // break becomes one "\n" rather than two; "\n\r" and lone "\r" follow, and each tab
        // becomes five spaces: "a\r\nb\tc" gives "a\nb     c".
        if ( InnerText.IndexOf( '\r' ) < 0 && InnerText.IndexOf( '\n' ) < 0 ) return InnerText;
        else return InnerText.Replace( "\r\n", "\n" ).Replace( "\n\r", "\n" ).Replace( "\r", "\n" ).Replace( "\t", "     " );
    }

    public bool Contains(string ID)
    {
        return valuesDictionary.ContainsKey(ID);
    }

    public void LogUselessLocaKeyIfExists( string ID )
    {
		// Logs only when the id is present, once per id, using the same once-only set as the
		// missing-value lookups.
		if( !valuesDictionary.ContainsKey(ID) )
        	return;
		
		if ( !missingValues.ContainsKey( ID ) )
		{
			missingValues[ID] = true;
			Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "USELESS LOCALIZATION KEY", ID );
		}
    }
    public string GetValue(string ID)
    {
		// For an absent id such as "Foo" this returns "MISSING LOCALIZATION:Foo" every time but
		// writes to the error file only on the first call.
		if (valuesDictionary.ContainsKey(ID))
			return valuesDictionary[ID];
		else
		{
			if ( !missingValues.ContainsKey( ID ) )
			{
				missingValues[ID] = true;
				Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "MISSING LOCALIZATION", ID );
			}
			return "MISSING LOCALIZATION:" + ID;
		}
    }
    public string GetValueOnce(string ID)
    {
        // The entry is removed after reading, so a second call with the same id, or a later
        // GetValue for it, gets the placeholder and logs the id as missing.
        if (valuesDictionary.ContainsKey(ID))
        {
            string value = valuesDictionary[ID];
            valuesDictionary.Remove(ID);
            return value;
        }
        else
        {
			if ( !missingValues.ContainsKey( ID ) )
			{
				missingValues[ID] = true;
				Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "MISSING LOCALIZATION", ID );
			}
			return "MISSING LOCALIZATION:" + ID;
		}
    }
    public string GetValueIfExists(string ID)
    {
        // Returns an empty string with no logging, so an absent id and an id whose text is empty
        // look the same to callers.
        if (valuesDictionary.ContainsKey(ID))
            return valuesDictionary[ID];
        else
            return "";
    }

    /// <summary>
    /// Null until Initialize runs; InitializeFromCurrent and every static string filled from it
    /// depend on that order.
    /// </summary>
    public static Language Current = null;
    public static Language TranslatedDynamicText = null;    
    /// <summary>
    /// Initialize fills this only while it is empty, so a path assigned before Initialize is kept.
    /// </summary>
    public static string LanguageErrorsFile = "";
    /// <summary>
    /// Shared by all instances and added to only in test mode, so it totals words across every file
    /// loaded so far.
    /// </summary>
    public static int WordsLoaded = 0;
    public static bool LogMissingTranslations = false; //turning this on would pop a missing error every time something asks for translations.
                                                                //only practical for someone working on dynamic text translations, which hasn't happened.

    public static void Initialize(string LanguageSet)
    {
        if ( LanguageErrorsFile == "" )
            LanguageErrorsFile = Configuration.GetLocalApplicationDataFolder() + "LocalizationMissingErrors.txt";
        // Only translateddynamictext is built with IncludeInUILess true, so in UI-less mode it is
        // the sole instance that loads anything.
        Language lang = new Language(LanguageSet, "a_valley2", false);
        Current = lang;
        lang = new Language( LanguageSet, "translateddynamictext", true );
        TranslatedDynamicText = lang;
        if ( TranslatedDynamicText.valuesDictionary.Count > 0 )
        {
            Debug.Log( "TranslatedDynamicText Count: " + TranslatedDynamicText.valuesDictionary.Count );
        }
        lang = new Language(LanguageSet, "tips_combat", false);
        CurrentTips_Combat = lang;
        lang = new Language( LanguageSet, "tips_equipment", false );
        CurrentTips_Equipment = lang;
        lang = new Language( LanguageSet, "tips_characterprogression", false );
        CurrentTips_CharacterProgression = lang;
        lang = new Language( LanguageSet, "tips_multiplayer", false );
        CurrentTips_Multiplayer = lang;
        lang = new Language( LanguageSet, "tips_multiplayergeneralcommands", false );
        CurrentTips_MultiplayerGeneralCommands = lang;
        lang = new Language( LanguageSet, "tips_multiplayeradmincommands", false );
        CurrentTips_MultiplayerAdminCommands = lang;
        lang = new Language( LanguageSet, "tips_strategygame", false );
        CurrentTips_StrategyGame = lang;
        lang = new Language( LanguageSet, "dispatchresults", false );
        CurrentDispatchResults = lang;
        // Must stay last: it reads from Current, which is assigned above.
        InitializeFromCurrent();
    }
    public static void InitializeFromCurrent()
    {
        // GetValueOnce removes each key from Current, so running this a second time without
        // rebuilding Current sets every field below to its placeholder text and logs each key as
        // missing.
        NoneSelected = Current.GetValueOnce( "NoneSelected" );
        LoadingImage = Current.GetValueOnce( "LoadingImage" );
        Start_version = Current.GetValueOnce( "Start_version" );
        Start_server = Current.GetValueOnce( "Start_server" );
        Start_client = Current.GetValueOnce( "Start_client" );
        Start_host = Current.GetValueOnce( "Start_host" );
        Start_trial = Current.GetValueOnce( "Start_trial" );
        Start_trial_expansion = Current.GetValueOnce( "Start_trial_expansion" );
        Start_Steam = Current.GetValueOnce( "Start_Steam" );

        ConnectionLost = Current.GetValueOnce( "ConnectionLost" );
        DirectlyControlledCharacterHUD_Depth = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Depth" );
        DirectlyControlledCharacterHUD_Elevation = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Elevation" );
        DirectlyControlledCharacterHUD_Floor = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Floor" );
        DirectlyControlledCharacterHUD_DistanceFromWorldMap = Current.GetValueOnce( "DirectlyControlledCharacterHUD_DistanceFromWorldMap" );
        RegionMapTitle = Current.GetValueOnce( "RegionMapTitle" );
        DungeonMapTitle = Current.GetValueOnce( "DungeonMapTitle" );
        FPS = Current.GetValueOnce( "FPS" );
        MetersAbbrev = Current.GetValueOnce( "MetersAbbrev" );
        HoursAbbrev = Current.GetValueOnce( "HoursAbbrev" );
        MinutesAbbrev = Current.GetValueOnce( "MinutesAbbrev" );
        SecondsAbbrev = Current.GetValueOnce( "SecondsAbbrev" );
        MillisecondsAbbrev = Current.GetValueOnce( "MillisecondsAbbrev" );
        ItemLevel_Yellow = Current.GetValueOnce( "ItemLevel_Yellow" );
        ItemLevel_Red = Current.GetValueOnce( "ItemLevel_Red" );
        ItemLevel_Green = Current.GetValueOnce( "ItemLevel_Green" );
        WorldMapVisited = Current.GetValueOnce( "WorldMapVisited" );
        WorldMapImpasse = Current.GetValueOnce( "WorldMapImpasse" );
        WorldMapNPCDanger = Current.GetValueOnce( "WorldMapNPCDanger" );
        FoundUpdates = Current.GetValueOnce( "FoundUpdates" );
        Official = Current.GetValueOnce( "Official" );
        Beta = Current.GetValueOnce( "Beta" );
    }
    // EXPANSION VERSIONS
    private void OpenLanguageFile( int ExpansionNumber, bool Trans )
    {
        // Differs from the bool overload in its path and in which missing files it logs: only a
        // missing base-language file other than translateddynamictext is reported.
        string path;
        if ( Trans )
        {
            // Expansion files put the number directly before the file name: expansion 2 of
            // tips_combat for English reads Language/English/2tips_combat.xml under
            // Configuration.CurrentDirectory, while 0 or below uses the plain name.
            if ( ExpansionNumber <= 0 )
                path = Configuration.CurrentDirectory + "Language/trans/" + LanguageFile + ".xml";
            else
                path = Configuration.CurrentDirectory + "Language/trans/" + ExpansionNumber + LanguageFile + ".xml";
        } else
        {
            if ( ExpansionNumber <= 0 )
                path = Configuration.CurrentDirectory + "Language/" + LanguageName + "/" + LanguageFile + ".xml";
            else
                path = Configuration.CurrentDirectory + "Language/" + LanguageName + "/" + ExpansionNumber + LanguageFile + ".xml";
        }
        if ( !File.Exists( path ) ) {
          if ( ExpansionNumber <= 0 && !Trans && LanguageFile != "translateddynamictext" ) { //we don't use this one by default, we just open it first for overriding purposes
            ZenmevelDebugging.ZenmevelDebugLog( "Missing LF: " + LanguageFile + " : " + ExpansionNumber, Verbosity.Displayed );
            Configuration.WriteToErrorFile( LanguageErrorsFile, "MISSING FILE", path );
          }
          return;
        }

        XmlDocument xmlDoc = null;
        XmlElement root = null;
        try
        {
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( path );

            root = xmlDoc.DocumentElement;
        }
        catch
        {
            if ( !Trans )
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", path );
            return;
        }
        if ( Trans )
            HasLoadedTrans = true;
        else
            WasFileOpened = true;
        if ( root == null )
        {
            Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", path );
            return;
        }
        char[] delimiters = new char[] { ' ', '.', ',', '-' };
        // Declared outside the loop so the catch can name the entry in its log message.
        string id = "";
        foreach ( XmlNode node in root.GetElementsByTagName( "ln" ) )
        {
            try
            {
                id = ( node.Attributes["id"] ).Value;
                if ( Trans || !HasLoadedTrans )
                {
                    valuesDictionary.Add( id, FormatInnerText( node.InnerText ) );
                    if ( Game.Instance.TestMode ) WordsLoaded += node.InnerText.Split( delimiters, StringSplitOptions.RemoveEmptyEntries ).Length;
                }
                else
                {
                    if ( !valuesDictionary.ContainsKey( id ) )
                    {
                        valuesDictionary.Add( id, FormatInnerText( node.InnerText ) );
                        if ( Game.Instance.TestMode ) WordsLoaded += node.InnerText.Split( delimiters, StringSplitOptions.RemoveEmptyEntries ).Length;
                    }
                }
            }
            catch ( Exception e )
            {
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Error adding node " + id, "Error adding " + id + "(" + path + "): " + e );
            }
        }
    }
    public static string GetTranslatedSceneTextIfAny( string SceneFileName, int SceneSegmentIndex, int SegmentTextDisplayIndex, int TextDisplaySegmentIndex )
    {
        // For scene "intro", segment 3, display 0 and text segment 1 the key is
        // "SceneLoca_intro_3_0_1".
        string key = "SceneLoca_" + SceneFileName + "_" + SceneSegmentIndex + "_" + SegmentTextDisplayIndex + "_" + TextDisplaySegmentIndex;
        // Requires Initialize to have set TranslatedDynamicText.
        if ( TranslatedDynamicText.Contains( key ) )
        {
            return TranslatedDynamicText.GetValue( key );
        }
        else
        {            
            if ( LogMissingTranslations )
            {
                if ( !TranslatedDynamicText.missingValues.ContainsKey( key ) )
                {
                    TranslatedDynamicText.missingValues[key] = true;
                    Configuration.WriteToErrorFile( LanguageErrorsFile, "MISSING TRANSLATION", key );
                }
            }
            // Null here, unlike GetValue's placeholder, marks the key as untranslated; logging
            // above happens only when LogMissingTranslations is on, once per key.
            return null;
        }
    }
    //Shared stuff so the code works below
    public static string NoneSelected = ""; //used across multiple UIs
    /// <summary>
    /// The static strings in this class stay empty until InitializeFromCurrent fills them; a key
    /// absent from Current leaves the placeholder text instead.
    /// </summary>
    public static string LoadingImage = ""; //used across multiple UIs

    //Tips UI
    public static Language CurrentTips_Combat = null;
    /// <summary>
    /// Each tip and dispatch-result instance here is null until Initialize builds it.
    /// </summary>
    public static Language CurrentTips_Equipment = null;
    public static Language CurrentTips_CharacterProgression = null;
    public static Language CurrentTips_StrategyGame = null;
    public static Language CurrentTips_Multiplayer = null;
    public static Language CurrentTips_MultiplayerGeneralCommands = null;
    public static Language CurrentTips_MultiplayerAdminCommands = null;

    //Dispatch Results UI
    public static Language CurrentDispatchResults = null;

    //For start menu, various generic things
    public static string Start_version = "";
    public static string Start_server = "";
    public static string Start_client = "";
    public static string Start_host = "";
    public static string Start_trial = "";
    public static string Start_trial_expansion = "";
    public static string Start_Steam = "";

    //General messages
    public static string ConnectionLost = "";

    //Directly-Controlled Character HUD
    public static string DirectlyControlledCharacterHUD_Depth = ""; //Depth
    public static string DirectlyControlledCharacterHUD_Elevation = ""; //Elevation
    public static string DirectlyControlledCharacterHUD_Floor = ""; //Floor
    public static string DirectlyControlledCharacterHUD_DistanceFromWorldMap = ""; //Distance from world map

    //Map FDX UI
    public static string RegionMapTitle = "";
    public static string DungeonMapTitle = "";

    //Abbreviations UI
    public static string FPS = "";
    public static string MetersAbbrev = "";
    public static string HoursAbbrev = "";
    public static string MinutesAbbrev = "";
    public static string SecondsAbbrev = "";
    public static string MillisecondsAbbrev = "";

    //Common mapmode things
    public static string ItemLevel_Yellow = "";
    public static string ItemLevel_Red = "";
    public static string ItemLevel_Green = "";
    public static string WorldMapVisited = "";
    public static string WorldMapImpasse = "";
    public static string WorldMapNPCDanger = "";
    public static string FoundUpdates = "";
    public static string Official = "";
    public static string Beta = "";
}
