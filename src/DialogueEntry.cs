using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// A bundle of lines an NPC may say, read from the dialogue files of one subdirectory.
/// </summary>
public class DialogueEntry
{
    public readonly List<string> PossibleDialogueStrings = new List<string>();

    /// <summary>
    /// Reads every "ln" element of every xml file under Language/LanguageName/Dialogue/Subdirectory/
    /// (or Language/trans/Dialogue/Subdirectory/ when Trans) into PossibleDialogueStrings. A
    /// missing folder or a broken file is logged and skipped, leaving the list as it was.
    /// </summary>
    public void ReadDialogueFilesInSubdirectory( string Subdirectory, string LanguageName, bool Trans )
    {
        string directory;
        if ( Trans )
            directory = Configuration.CurrentDirectory + "Language/trans/Dialogue/" + Subdirectory + "/";
        else
            directory = Configuration.CurrentDirectory + "Language/" + LanguageName + "/Dialogue/" + Subdirectory + "/";

        if ( !Directory.Exists( directory ) )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "DialogueSubDirectoryNotFound:" + directory, Verbosity.Displayed );
            return;
        }

        string[] files = Directory.GetFiles( directory, "*.xml" );
        for ( int i = 0; i < files.Length; i++ )
        {
            XmlElement root = null;
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load( files[i] );
                root = document.DocumentElement;
            }
            catch ( System.Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "ErrorReadingDialogueFile:" + files[i] + "\n" + e.ToString(), Verbosity.Displayed );
                continue;
            }
            if ( root == null )
                continue;

            XmlNodeList lines = root.GetElementsByTagName( "ln" );
            for ( int j = 0; j < lines.Count; j++ )
            {
                string text = lines[j].InnerText.Trim();
                if ( text != "" )
                    PossibleDialogueStrings.Add( text );
            }
        }
    }
}
