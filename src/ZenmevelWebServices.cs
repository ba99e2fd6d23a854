using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Calls the web services on the maker's server (the host advertisements): a GET of
/// ZenmevelClubURLBase + "WebServices/" + the service name, carrying the elements and the game's version as
/// query values. The reply text goes to the callback on the main thread, from a coroutine; a failed call logs
/// its error and hands the callback an empty reply, so a caller waiting on it carries on.
/// </summary>
public class ZenmevelWebServices {
    public static ZenmevelWebServices Instance = new ZenmevelWebServices();
    public static int LoadedWebServiceWWWs = 0;
    public static int LoadedWebServiceWWWErrors = 0;

    private ZenmevelWebServices() {}

    /// <summary>
    /// Elements and OnResult may be null.
    /// </summary>
    public void InvokeWebService( string ServiceName, List<Pair<string, string>> Elements, Action<string> OnResult ) {
        StringBuilder url = new StringBuilder( Game.Instance.ZenmevelClubURLBase );
        url.Append( "WebServices/" ).Append( ServiceName ).Append( "?GameVersion=" ).Append( Game.GameVersion );
        if ( Elements != null ) {
            foreach ( Pair<string, string> element in Elements )
                url.Append( '&' ).Append( Uri.EscapeDataString( element.LeftItem ) ).Append( '=' ).Append( Uri.EscapeDataString( element.RightItem ?? "" ) );
        }
        MainCameraLogic.Instance.StartCoroutine( InvokeWebServiceInner( url.ToString(), OnResult ) );
    }

    private IEnumerator InvokeWebServiceInner( string URL, Action<string> OnResult ) {
        string result = "";
        using ( WWW www = new WWW( URL ) ) {
            LoadedWebServiceWWWs++;
            Game.Instance.inProgressWWWCount++;
            yield return www;
            Game.Instance.inProgressWWWCount--;

            if ( www.error == null )
                result = www.text;
            else {
                LoadedWebServiceWWWErrors++;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Web service call failed: " + www.error, Verbosity.Displayed );
            }
        }
        if ( OnResult != null )
            OnResult( result );
    }
}
