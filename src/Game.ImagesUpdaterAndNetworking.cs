/*
 * Handles four jobs for the game singleton: looking up cached textures and handing out pooled
 * sprite objects that match an image's exact pixel size, quitting the application, checking an
 * update server and then downloading, unpacking and launching an external updater, and handling
 * network messages on the server and client sides. The update path runs as Unity coroutines.
 * CheckForUpdatesInner fills OfficialUpdates and BetaUpdates, and StartUpdateProcess copies one of
 * those lists into UpdatesToDownload. StartDownloadingNextUpdate and its coroutine then call each
 * other until that queue is empty, write updatelist.txt and start the updater. Shared fields such
 * as isCheckingForUpdate, UpdateWWW and hasExternalBeenRun keep these steps from overlapping or
 * repeating. Every pooled serialization buffer acquired while handling server messages is released
 * in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using System.IO;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using Ionic.Zip;
using Steamworks;

public partial class Game {
    #region GetGameImage
    /// <summary>
    /// Use this guy to get a game image by name.
    /// </summary>
    public GameImage GetGameImage( string TextureLookupName, TextureWrapMode WrapMode ) {
        // Clamp images live in GameImagesClamp, and every other wrap mode, not only Repeat, is
        // looked up in GameImagesRepeat. Nothing is created or loaded here, so an unknown name
        // yields null.
        if ( WrapMode == TextureWrapMode.Clamp ) {
            if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesClamp[ TextureLookupName ];
        } else {
            if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesRepeat[ TextureLookupName ];
        }
        return null;
    }

	/// <summary>
	/// Does the same lookup as the two-argument overload, but when LoadImmediately is set it also
	/// queues a found image for loading. The null check covers a key that is present but maps to
	/// null; that value is still returned as null, and nothing is queued for it.
	/// </summary>
	public GameImage GetGameImage( string TextureLookupName, TextureWrapMode WrapMode, bool LoadImmediately ) {
		GameImage result;
		if ( WrapMode == TextureWrapMode.Clamp ) {
			if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) ) {
				result = GameImage.GameImagesClamp[ TextureLookupName ];
                if ( LoadImmediately && result != null ) result.QueueForLoading();
                return result;
            }
		} else {
			if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) ) {
                result = GameImage.GameImagesRepeat[ TextureLookupName ];
                if ( LoadImmediately && result != null ) result.QueueForLoading();
                return result;
			}
		}
		return null;
	}

    /// <summary>
    /// Returns the cached image for this name and wrap mode if one exists. Otherwise it builds a
    /// new GameImage, marks it low priority, records the desired size and stores it in the matching
    /// cache. On a cache hit the size, compression, priority and server-load arguments are ignored,
    /// so the first caller for a name fixes those settings.
    /// </summary>
    public GameImage LoadImageRaw( string TextureLookupName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer ) {
        if ( WrapMode == TextureWrapMode.Clamp ) {
            if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesClamp[ TextureLookupName ];
        } else {
            if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesRepeat[ TextureLookupName ];
        }
        GameImage result = new GameImage( TextureLookupName, true, Compression, WrapMode, ShouldLoadEvenOnServer, LoadImmediately );
        result.IsHighPriorityLoad = false;
        result.DesiredImageSize = DesiredImageSize;
        // The image is stored only after its properties are set, so later lookups by the same name
        // and wrap mode get this same instance instead of making another.
        if ( WrapMode == TextureWrapMode.Clamp ) {
            GameImage.GameImagesClamp[ TextureLookupName ] = result;
        } else {
            GameImage.GameImagesRepeat[ TextureLookupName ] = result;
        }
        return result;
    }
    #endregion

    #region GetSpriteForImage

    /// <summary>
    /// Gets the next sprite object of the image's size.  It will return null on bad images instead of crashing.
    /// </summary>
    public SpriteObject GetSpriteForImage( IGameImage Img ) {
        // Images that aren't ready yield null right away. A zero or negative size gets one repair
        // attempt and is checked again, so a texture that the repair fixes still gets a sprite on
        // this call.
        if ( Img == null || !Img.IsTextureReady ) return null;
        if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 ) {
            Img.TryToRepairMissingTexture();
            if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 )  
                return null;
        }
        // The width and height pick a pool with that exact pixel size, and only the listed pairs
        // exist. For example, a 64x128 image draws from sn64x128 and a 128x64 image draws from
        // sn128x64. An unlisted pair such as 2x4 or 300x300 falls out of the switch to the logging
        // below.
        switch ( Img.SpriteWidth ) {
        case 2:
            switch ( Img.SpriteHeight ) {
            case 2: return sn2x2.GetNextSpriteObject();
            }
            break;
        case 4:
            switch ( Img.SpriteHeight ) {
            case 4: return sn4x4.GetNextSpriteObject();
            case 128: return sn4x128.GetNextSpriteObject();
            }
            break;
        case 8:
            switch ( Img.SpriteHeight ) {
            case 8: return sn8x8.GetNextSpriteObject();
            }
            break;
        case 16:
            switch ( Img.SpriteHeight ) {
            case 16: return sn16x16.GetNextSpriteObject();
            case 32: return sn16x32.GetNextSpriteObject(); 
            }
            break;
        case 32:
            switch ( Img.SpriteHeight ) {
            case 32: return sn32x32.GetNextSpriteObject();
            }
            break;
        case 64:
            switch ( Img.SpriteHeight ) {
            case 8: return sn64x8.GetNextSpriteObject();
            case 32: return sn64x32.GetNextSpriteObject();
            case 64: return sn64x64.GetNextSpriteObject();
            case 128: return sn64x128.GetNextSpriteObject();
            case 256: return sn64x256.GetNextSpriteObject();
            case 512: return sn64x512.GetNextSpriteObject();
            }
            break;
        case 128:
            switch ( Img.SpriteHeight ) {
            case 4: return sn128x4.GetNextSpriteObject();
            case 16: return sn128x16.GetNextSpriteObject();
            case 32: return sn128x32.GetNextSpriteObject();
            case 64: return sn128x64.GetNextSpriteObject();
            case 128: return sn128x128.GetNextSpriteObject();
            case 256: return sn128x256.GetNextSpriteObject();
            case 512: return sn128x512.GetNextSpriteObject();
            }
            break;
        case 256:
            switch ( Img.SpriteHeight ) {
            case 32: return sn256x32.GetNextSpriteObject();
            case 64: return sn256x64.GetNextSpriteObject();
            case 128: return sn256x128.GetNextSpriteObject();
            case 256: return sn256x256.GetNextSpriteObject();
            case 512: return sn256x512.GetNextSpriteObject();
            case 1024: return sn256x1024.GetNextSpriteObject();
            }
            break;
        case 512:
            switch ( Img.SpriteHeight ) {
            case 32: return sn512x32.GetNextSpriteObject();
            case 64: return sn512x64.GetNextSpriteObject();
            case 128: return sn512x128.GetNextSpriteObject();
            case 256: return sn512x256.GetNextSpriteObject();
            case 512: return sn512x512.GetNextSpriteObject();
            case 1024: return sn512x1024.GetNextSpriteObject();
            }
            break;
        case 1024:
            switch ( Img.SpriteHeight ) {
            case 256: return sn1024x256.GetNextSpriteObject();
            case 512: return sn1024x512.GetNextSpriteObject();
            case 1024: return sn1024x1024.GetNextSpriteObject();
            }
            break;
        }
        // Unsupported sizes are both logged and written to the on-screen debug text. The caller
        // gets null rather than an exception.
        ZenmevelDebugging.ZenmevelDebugLog("Cannot Get Sprite for texture '" + Img.ImageDisplayName + "' because No standard image size " + Img.SpriteWidth + "x" + Img.SpriteHeight + "!", Verbosity.Displayed );
        Instance.DebugText = "No standard image size " + Img.SpriteWidth + "x" + Img.SpriteHeight + "!";
        return null;
    }
    #endregion

    #region Exiting
    /// <summary>
    /// Shuts down Steam and quits the application.  Does nothing in the editors and the web players.
    /// </summary>
    public void ForceClose() {
        // Editor and web player runs fall through and do nothing, so calling this there leaves the
        // session running. On every other platform Steam is shut down before Application.Quit is
        // called.
        switch (Application.platform) {
            case RuntimePlatform.OSXEditor: 
            case RuntimePlatform.OSXWebPlayer: 
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                break;
            default: 
                SteamworksController.Shutdown();
                Application.Quit(); 
                break;
        }
    }
    #endregion

    #region Update Handling

    /// <summary>
    /// Simple wrapper to kick off the check.
    /// </summary>
    public void CheckForUpdates( MonoBehaviour Behavior ) {
        // A null GameSettings doesn't stop the check. Only settings that exist and turn automatic
        // checks off do.
        if ( GameSettings != null && !GameSettings.AutomaticallyCheckForUpdates ) return;

        // After a pthread error, no coroutine is started at all.
        if ( HasHadPThreadError ) return;

        // The coroutine runs up to its first yield inside StartCoroutine and sets
        // isCheckingForUpdate before that yield. A second call made while the request is pending
        // therefore starts nothing.
        if ( !isCheckingForUpdate ) Behavior.StartCoroutine( CheckForUpdatesInner() );
    }

    private IEnumerator CheckForUpdatesInner() {
        // A world-specific URL wins, and the settings URL is used only when the world's URL is
        // empty.
        string UpdatesURL = World.Instance.UpdatesURL;
        if ( UpdatesURL == "" ) UpdatesURL = GameSettings.UpdatesURL;

        // On desktop editors and players the [B] and [O] markers are removed. On every other
        // platform they become the letters B and O. [GAMERELEASEID] is then replaced with the
        // network game name on all platforms.
        if ( UnityEngine.Application.platform == RuntimePlatform.OSXEditor || UnityEngine.Application.platform == RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer) {
            UpdatesURL = UpdatesURL.Replace( "[B]", "" );
            UpdatesURL = UpdatesURL.Replace( "[O]", "" );
        } else {
            UpdatesURL = UpdatesURL.Replace( "[B]", "B" );
            UpdatesURL = UpdatesURL.Replace( "[O]", "O" );
        }

        UpdatesURL = UpdatesURL.Replace( "[GAMERELEASEID]", this.GameNameForNetwork );

        World world = World.Instance;
        // The act-only and sidebar versions are always reported as 0. Each value is built as a
        // name=value string and joined into the request URL below.
        string ArgActOnlyVersString = "ArgActOnlyVers=0";
        string ArgSideBarVersString = "ArgSideBarVers=0";
		string ArgPlayerIDString = "ArgPlayerID=" + this.PlayerGeneratedID;
        string ArgLanguageID = "ArgLanguageID=" + this.Language.LanguageIsoCode;
        string ArgWorldSize = "ArgWorldSize=" + ZenmevelTime.TimeOfDayTickAsShortClock();
        string ArgElapsedTime = "ArgElapsedTime=" + world.GetWorldTimeInTicks();
        string ArgStarredSettings = "ArgStarredSettings=";
        string ArgNumberOfGamesPlayed = "ArgNumberOfGamesPlayed=" + Configuration.ServerNumberOfGamesLaunched;
        string ArgNumberOfLoadedModules = "ArgNumberOfLoadedModules=" + world.LoadedModNames.Count;
        string ArgNumberOfLoadedScenarios = "ArgNumberOfLoadedScenarios=" + world.LoadedScenarioNames.Count;
        string argRegistrationKeyBase64 = "argRegistrationKeyBase64=" + this.RegistrationKeyBase64;

		// Without a GameSetup, the casual flag is sent as false and the highest tenth is sent with
		// an empty value.
		string highestVisitedTenthString = "argHighestVisitedTenth=";
		string CasualModeString = "argCasualMode=false";
		if ( world.GameSetup != null ) {
            CasualModeString = "argCasualMode=" + world.GameSetup.IsCasual.ToString();
			highestVisitedTenthString = "argHighestVisitedTenth=" + world.GameSetup.HighestTenthVisited.ToString();
		}

        // Each complex setting adds its 1-based index plus its chosen index if its label ends with
        // '*', or -1 otherwise. The string already starts with its name and '=', so a comma goes
        // before every entry. With three settings where only the second is starred and has choice
        // 2, the result is ArgStarredSettings=,1=-1,2=2,3=-1.
        for ( int i = 0; i < GameSettings.ZenmevelComplexSettings.Count; i++ ) {
            if ( ArgStarredSettings.Length > 0 ) ArgStarredSettings += ",";

            ZenmevelComplexSettingEntry entry = GameSettings.ZenmevelComplexSettings[i];
            if ( entry.Label.EndsWith("*") ) {
                ArgStarredSettings += (i+1).ToString() + "=" + entry.GetChosenIndex().ToString();
            } else {
                ArgStarredSettings += (i+1).ToString() + "=-1";
            }
        }

        if ( ArgStarredSettings.Length <= 0 ) ArgStarredSettings = "ArgNoStarredSettings";

        // Every parameter is joined with a '?' character: one between the URL and the platform
        // string, and one before each later name=value pair.
        UnityWebRequest UpdateWWW = UnityWebRequest.Get(
            UpdatesURL
            + "?"
            + ArgPlatformString
            + "?" + ArgVersionString
            + "?" + ArgLanguageID
            + "?" + ArgActOnlyVersString
            + "?" + ArgSideBarVersString
            + "?" + ArgPlayerIDString
            + "?" + ArgElapsedTime
            + "?" + ArgWorldSize
            + "?" + ArgStarredSettings
            + "?" + ArgNumberOfGamesPlayed
            + "?" + ArgNumberOfLoadedModules
            + "?" + ArgNumberOfLoadedScenarios
            + "?" + highestVisitedTenthString
            + "?" + CasualModeString
            + "?" + argRegistrationKeyBase64
        );
        // UnityWebRequest.timeout is in seconds, so the check gives up after 25 seconds.
        UpdateWWW.timeout = 25;
        // The flag is set before the yield so that CheckForUpdates won't start a second request
        // while this one is pending. It is cleared as soon as the request finishes, whether or not
        // it succeeded.
        isCheckingForUpdate = true;

        // Control returns to Unity here. The rest of the method runs in a later frame, once the
        // request completes.
        yield return UpdateWWW.SendWebRequest(); //wait

        isCheckingForUpdate = false;

        // A network or HTTP failure, or a download that didn't finish, ends the check. The popup
        // appears only when automatic checks are turned off; otherwise the failure is silent.
        if ( UpdateWWW.isNetworkError || UpdateWWW.isHttpError ||
                UpdateWWW.downloadHandler.isDone == false ) {
            if ( !GameSettings.AutomaticallyCheckForUpdates ) {
                Instance.ShowInternalPopup( "Could not connect to update server",
                    "ARCENUPD0001: Failed to download the updates!  You may be disconnected from the Internet.\nPlease contact the developer at support@studio.example for help." );
            }
            yield break;
        }

        // An empty response body is treated the same way as a failed request.
        if ( string.IsNullOrEmpty( UpdateWWW.downloadHandler.text ) ) {
            if ( !GameSettings.AutomaticallyCheckForUpdates ) {
                Instance.ShowInternalPopup( "Could not connect to update server 2",
                    "ARCENUPD0001: Failed to download the updates!  You may be disconnected from the Internet or the update server may be down.\nPlease contact the developer at support@studio.example for help." );
            }
            yield break;
        }

        // Each field keeps its empty default if the response stops before reaching it.
        bool hadData = false;
        string headerAsString = "";
        string posterAsString = "";
        string imageURLorIDorHTML = "";
        string imageLinkURLString = "";
        string textAsString = "";
        string eligibilityAsString = "";
        string runStatusAsString = "";
        string actOnlyAsString = "";
        string onlyLoadedDLCInTheList = "";
        // The response is a '|'-separated list in this order: header, poster, image, image link,
        // text, run status, eligibility, act-only list and DLC list. Each pass restarts the
        // segment reader at the start of the text. The break at the end of the loop body stops
        // after the first complete pass, so the loop runs at most once; a missing segment breaks
        // out earlier.
        for ( int i = 0; i < 30; i++ ) { //in case we somehow start a message in the middle or something
            ZenmevelCharacterBuffers.GenericBuffer.StartGettingSegmentsFromString( UpdateWWW.downloadHandler.text, '|' );
            // hadData becomes true as soon as a header segment exists, so segments missing later
            // on don't make the response count as empty.
            hadData = false;
            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                hadData = true;
                headerAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                // A blank header, poster or text segment is replaced with a numbered Diagnostic
                // placeholder, so those three fields are never stored as empty strings.
                if ( headerAsString == "" )
                    headerAsString = "Diagnostic 0";
            } else
                break;
            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                hadData = true;
                posterAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                if ( posterAsString == "" )
                    posterAsString = "Diagnostic 1";
            } else
                break;

            // The image fields are read only while the game is at the main menu. Elsewhere the two
            // segments are skipped, so the text, status and list fields still line up with their
            // positions.
            if ( Instance.RunStatus == RunStatus.GameStart ) { //only parse this on the main menu
                if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                    hadData = true;
                    imageURLorIDorHTML = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                } else
                    break;
                if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                    hadData = true;
                    imageLinkURLString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                } else
                    break;
            } else {
                ZenmevelCharacterBuffers.GenericBuffer.SkipOverCurrentSegment();
                ZenmevelCharacterBuffers.GenericBuffer.SkipOverCurrentSegment();
            }

            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                hadData = true;
                textAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                if ( textAsString == "" )
                    textAsString = "Diagnostic 2";
            } else
                break;

            // The run status, eligibility, act-only and DLC segments may be blank. Only a segment
            // that is missing entirely stops the parse.
            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                runStatusAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
            } else
                break;

            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                eligibilityAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
            } else
                break;

            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                actOnlyAsString = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
            } else
                break;

            if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                onlyLoadedDLCInTheList = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
            } else
                break;

            break;
        }
        // No header means no data. Background checks end quietly, while manual checks report the
        // failure in a popup.
        if ( !hadData ) {
            if ( GameSettings.AutomaticallyCheckForUpdates ) {
                yield break;
            } else {
                Instance.ShowInternalPopup( "No data was received!", "ARCENUPD0002:Failed to download the updates!  You may be disconnected from the Internet or the update server may be down.\nPlease contact the developer at support@studio.example for help." );
                yield break;
            }
        }

        // The server run status is applied only at the main menu. RED and YELLOW map to their
        // levels, and any other value, including an empty one, gives Green.
        if ( Instance.RunStatus == RunStatus.GameStart ) {
            Instance.HasDownloadedRunStatusYet = true;
            if ( runStatusAsString == "RED" ) Instance.ServerRunStatus = ServerRunStatus.Red;
            else if ( runStatusAsString == "YELLOW" ) Instance.ServerRunStatus = ServerRunStatus.Yellow;
            else Instance.ServerRunStatus = ServerRunStatus.Green;
        }

        // DISABLED and CASUAL change the stored membership status and write the options file at
        // once. Any other value leaves the current status unchanged.
        if ( eligibilityAsString == "DISABLED" ) {
            Configuration.PremiumMemberStatus = PremiumMemberStatusType.Disabled;
            Configuration.WriteOutGameOptions();
			Instance.ShowModelessPopup( "Membership ineligible",
                "Your membership for this alpha was not accepted.  Any saved games from previous versions of this alpha have been disabled for your account." +
                    "  Please visit www.store.example/forums for details." +
			        "  Any feedback you wish to send privately will still be accepted; this only affects accessing your PAs and for which modes of the game you can launch.  You'll need a new key when this game eventually becomes open to the public.\n\nYour previous saved games can be viewed from the previous launcher once they release those, provided the MembershipKey.txt and option_file.txt are in place.  You can contact Zenmevel to be upgraded to Premium (if Casual) or to gain access" +
                    " (if Kickstarter Backer).");
        }
        if ( eligibilityAsString == "CASUAL" ) {
            Configuration.PremiumMemberStatus = PremiumMemberStatusType.Casual;
            Configuration.WriteOutGameOptions();
        }

        // Both lists are cleared on every response that gets this far, so an empty act-only or DLC
        // field removes entries left from an earlier check.
        RelatedGameActsOnly.Clear();
        OnlyLoadedDLCInTheList.Clear();
        // Each act-only segment, up to 300 of them, is compared with every scenario's
        // PublicGameID. The first match is added to RelatedGameActsOnly, and the search moves on
        // to the next segment. Segments with no matching scenario are dropped.
        // MaxModTextSizeToKeep starts at 0 and can only grow from matched scenarios.
        if ( actOnlyAsString != "" ) {
            MaxModTextSizeToKeep = 0;
            ZenmevelCharacterBuffers.GenericBuffer.StartGettingSegmentsFromString( actOnlyAsString, '|' );
            for ( int i = 0; i < 300; i++ ) {
                if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                    string curSegment = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                    for ( int j = 0; j < ScenarioListManager.Instance.Metadata.Count; j++ ) {
                        ScenarioMetadata meta = ScenarioListManager.Instance.Metadata[j];
                        if ( curSegment != meta.PublicGameID ) continue;
                        if ( meta.ScenarioName.Length > MaxModTextSizeToKeep )
                            MaxModTextSizeToKeep = meta.FriendlyName.Length;
                        RelatedGameActsOnly.Add( meta );
                        break;
                    }
                } else {
                    break;
                }
            }
        }
        // Only the first segment is used. Its comma-separated IDs map to their 1-based positions,
        // so "a,b,c" gives a=1, b=2 and c=3, and a repeated ID keeps its last position.
        if ( onlyLoadedDLCInTheList != "" ) {
            char commaDelimiter = ',';
            ZenmevelCharacterBuffers.GenericBuffer.StartGettingSegmentsFromString( onlyLoadedDLCInTheList, '|' );
            for ( int i = 0; i < 300; i++ ) {
                if ( ZenmevelCharacterBuffers.GenericBuffer.HasAnotherSegment() ) {
                    string curSegment = ZenmevelCharacterBuffers.GenericBuffer.GetCurrentSegmentOrEmptyStringIfBlank();
                    string[] foundIDs = curSegment.Split( commaDelimiter );
                    for ( int z = 0; z < foundIDs.Length; z++ ) {
                        OnlyLoadedDLCInTheList[ foundIDs[z] ] = (z+1);
                    }
                    break;
                } else
                    break;
            }
        }

        // The new header and poster are passed to new_news_GUI_is_blanking while MainMenuNews
        // still holds the old ones, and are stored there only afterwards. The poster call happens
        // only if the header call returns true.
        this.GuiHeader = headerAsString;
        this.GuiPoster = posterAsString;
        if ( new_news_GUI_is_blanking( this.MainMenuNews.Header, headerAsString ) )
            new_news_GUI_is_blanking( this.MainMenuNews.Poster, posterAsString );
        this.MainMenuNews.Header = headerAsString;
        this.MainMenuNews.Poster = posterAsString;

        // A text field starting with V carries an update list in XML after that letter. At the
        // main menu, any newer update sets NewerStuffExists and queues one notice. The notice
        // shows the number of official updates, or the number of beta updates when there are no
        // official ones.
        if ( textAsString.StartsWith( "V" ) ) {
            ParseUpdatesIntoList( textAsString.Substring( 1 ) );
            if ( Instance.RunStatus == RunStatus.GameStart && ( OfficialUpdates.Count > 0 || BetaUpdates.Count > 0 ) ) {
				if ( OfficialUpdates.Count > 0 ) {
                    NewerStuffExists = true;

                    Instance.QueueNonBlockingPopup( String.Format( Language.Current.GetValue( "NewUpdateAvailText2" ), OfficialUpdates.Count ), null );
				} else {
                    NewerStuffExists = true;
                    Instance.QueueNonBlockingPopup( String.Format( Language.Current.GetValue( "NewUpdateAvailText2" ), BetaUpdates.Count ), null );
				}
            }
        } else if ( textAsString.StartsWith( "H" ) && textAsString.Length > 1 ) {
            // An H prefix with more text after it turns the news into an HTML address, with the
            // image and link fields saved alongside it. Any other text clears all three fields.
            this.MainMenuNews.HTMLAddress = textAsString.Substring( 1 );
            this.MainMenuNews.HTMLImageURLOrIDOrImageString = imageURLorIDorHTML;
            this.MainMenuNews.ImageLinksTo = imageLinkURLString;
        } else {
            this.MainMenuNews.HTMLAddress = "";
            this.MainMenuNews.HTMLImageURLOrIDOrImageString = "";
            this.MainMenuNews.ImageLinksTo = "";
        }
    }

    /// <summary>
    /// Rebuilds OfficialUpdates and BetaUpdates from the update elements of the XML, keeping only
    /// versions above GameVersion. Each element's text is split on '|'. The first part is the
    /// version number, prefixed with B for a beta, and the second part is handed to
    /// VersionData.Create.
    /// </summary>
    private void ParseUpdatesIntoList( string Data ) {
		OfficialUpdates.Clear();
		BetaUpdates.Clear();

		XmlDocument xmlDoc = null;
		XmlElement root = null;
		try {
			using (StringReader stringReader = new StringReader(Data)) {
				xmlDoc = new XmlDocument();
				// With XmlResolver set to null, the document doesn't resolve external DTDs or
				// entities while loading.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(stringReader);
				root = xmlDoc.DocumentElement;
			}
		} catch {
			// Unparseable XML leaves both lists empty, because they were cleared first.
			return;
		}
		if ( root == null ) return; //invalid data

		int HighestOfficialUpdate = GameVersion;
		int HighestEitherUpdate = GameVersion;
		int ThisUpdateNumber = -1;
		bool UpdateIsBeta = false;
		// A beta is dropped when it is below the highest official version found so far, so the
		// order of entries matters. With GameVersion 500, the entries 502 then B501 keep only 502,
		// while B501 then 502 keep both.
		foreach ( XmlNode cNode in root.GetElementsByTagName( "update" ) ) {
			try {
				string[] ThisUpdate = cNode.InnerText.Split( '|' );
                UpdateIsBeta = ThisUpdate[ 0 ].StartsWith( "B" );
				// A malformed entry, such as a non-numeric version or one with no part after '|',
				// throws and is skipped by the catch below without affecting other entries.
				ThisUpdateNumber = System.Convert.ToInt32( ThisUpdate[ 0 ].Replace("B","" ) );
				if ( ThisUpdateNumber > GameVersion ) {
					if ( UpdateIsBeta ) {
						if ( ThisUpdateNumber < HighestOfficialUpdate )
							continue;
						if ( ThisUpdateNumber > HighestEitherUpdate )
							HighestEitherUpdate = ThisUpdateNumber;
						BetaUpdates.Add( VersionData.Create( ThisUpdateNumber, ThisUpdate[ 1 ] ) );
					} else {
						if ( ThisUpdateNumber > HighestOfficialUpdate )
							HighestOfficialUpdate = ThisUpdateNumber;
						OfficialUpdates.Add( VersionData.Create( ThisUpdateNumber, ThisUpdate[ 1 ] ) );
					}
				}
			} catch {
				//do nothing if we have bad data
			}
		}
	}

	/// <summary>
	/// Sets UpdaterFile, UpdaterArguments and UpdaterNoShell for the current platform from the base
	/// directory, then makes sure the updates cache folder exists under the local application data
	/// folder. Windows runs the updater exe directly. Linux picks the x86_64 or x86 binary
	/// depending on whether the command line mentions .x86_64. Every other platform goes through
	/// the open command, passing the app bundle path and -n so that a new instance is launched.
	/// </summary>
	public void SetUpdaterVariables() {
        String BaseDirectory = "";
		if ( UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor ) {
            BaseDirectory = Configuration.CurrentBaseDirectory;
			UpdaterFile = BaseDirectory + "UDA/ZenmevelUpdater.exe";
			UpdaterArguments = "";
			UpdaterNoShell = false;
		} else if ( UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer ) {
            BaseDirectory = Configuration.CurrentBaseDirectory;
            if ( Environment.CommandLine.Contains( ".x86_64" ) ) UpdaterFile = BaseDirectory + "UDA/ZenmevelUpdater_Linux.x86_64";
            else UpdaterFile = BaseDirectory + "UDA/ZenmevelUpdater_Linux.x86";
			UpdaterArguments = "";
			UpdaterNoShell = false;
		} else {
            BaseDirectory = Configuration.CurrentBaseDirectory;
			UpdaterFile = "open";
            UpdaterArguments = "-a '" + BaseDirectory + "UDA/ZenmevelUpdater.app' -n";
			UpdaterNoShell = true;
		}

		// An empty updater path shows an error instead of creating the cache folder, and
		// UpdateCacheFolder is left as it was.
		if ( UpdaterFile == "" ) {
			Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "Err_NoUpdater" ) );
		} else {
			UpdateCacheFolder = Configuration.GetLocalApplicationDataFolder() + "updates/";
			if ( !Directory.Exists( UpdateCacheFolder ) )
				Directory.CreateDirectory( UpdateCacheFolder );
		}
	}

	/// <summary>
	/// Must run before StartDownloadingNextUpdate: it fills in the paths, clears the cancel flag
	/// and builds the queue. Official updates take precedence, and the beta list is queued only
	/// when there are no official ones. Either list is sorted in ascending order, so older versions
	/// download first.
	/// </summary>
	public void StartUpdateProcess() {
		SetUpdaterVariables();
		HasCanceledUpdate = false;
		UpdatesToDownload.Clear();
        if ( Instance.OfficialUpdates.Count > 0 ) {
			Instance.OfficialUpdates.Sort( delegate( VersionData v1, VersionData v2 ) { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );
			foreach ( VersionData cVersion in Instance.OfficialUpdates ) {
				VersionData vData = cVersion;
				UpdatesToDownload.Add( vData );
			}
		} else if ( Instance.BetaUpdates.Count > 0 ) {
			Instance.BetaUpdates.Sort( delegate( VersionData v1, VersionData v2 ) { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );
			foreach ( VersionData cVersion in Instance.BetaUpdates ) {
				VersionData vData = cVersion;
				UpdatesToDownload.Add( vData );
			}
		}
		// Every file directly in the cache folder is deleted, including an old updatelist.txt,
		// before any new download is written there.
		string[] UpdatesDirectory = Directory.GetFiles( UpdateCacheFolder );
		foreach (string cFile in UpdatesDirectory) File.Delete(cFile); //wipe out any old updates first
	}

	/// <summary>
	/// Drives the download chain. While versions remain queued, it starts one coroutine, and that
	/// coroutine calls back here when it finishes. UpdateWWW doubles as the busy flag, so a call
	/// made while a request is in flight does nothing.
	/// </summary>
	public void StartDownloadingNextUpdate() {
		// Stops if SetUpdaterVariables found no updater, if the cache folder was never set, or if
		// the update was canceled.
		if ( UpdaterFile == "" || UpdateCacheFolder == "" || HasCanceledUpdate ) return;

		if ( UpdatesToDownload.Count > 0 ) {
            if ( UpdateWWW == null ) {
                // When a pthread error has been recorded, a local message is shown instead and the
                // chain stops here.
                if ( HasHadPThreadError ) {
                    ZenmevelGUIManager.Instance.AddLocalMessage( "Could not download update because of pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed );
                } else
                    MainCameraLogic.Instance.StartCoroutine( StartDownloadingNextUpdateInner() );
            }
		} else if ( DownloadedUpdates.Count > 0 ) {
            // Once the queue is empty, the downloaded versions are written to updatelist.txt in
            // ascending order, separated by single spaces (for example "612 613 615"). The list is
            // then cleared and the external updater is started.
            if ( UpdateWWW == null ) {
                DownloadedUpdates.Sort( delegate( VersionData v1, VersionData v2 ) { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );

                bool first = true;
                // Passing false overwrites any existing list file instead of appending to it.
                using ( StreamWriter updateListWriter = new StreamWriter( UpdateCacheFolder + "updatelist.txt", false ) ) {
                    foreach ( VersionData version in DownloadedUpdates ) {
                        if ( first )
                            first = false;
                        else
                            updateListWriter.Write( " " );
                        updateListWriter.Write( version.VersionNumber.ToString() );
                    }
                    updateListWriter.Close();
                }

                DownloadedUpdates.Clear();

                RunExternalUpdater( false );
            }
		}
	}

	/// <summary>
	/// Runs the updater at most once per session unless ForceRun is set, then closes the game.
	/// ForceClose does nothing in the editor, so the game keeps running there.
	/// </summary>
	public void RunExternalUpdater( bool ForceRun ) {
		if ( !ForceRun ) {
			if ( hasExternalBeenRun ) return;
		}
		// The flag is set before the launch, so even a failed launch blocks later attempts that
		// don't pass ForceRun.
		hasExternalBeenRun = true;
		// With UpdaterNoShell, the command from SetUpdaterVariables is started directly with its
		// arguments, and a failure shows a popup listing the command and arguments. Otherwise the
		// updater file itself is started through the shell from its own folder, and a failure is
		// only logged. In both cases ForceClose runs only after the process has started.
		if ( UpdaterNoShell ) {
			try {
				Process.Start( new ProcessStartInfo( UpdaterFile, UpdaterArguments ) { UseShellExecute = false } );
				Instance.ForceClose();
			} catch {
				Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "UpdatePackageFailed1" ) + UpdaterFile + UpdaterArguments + "\n\n" + Language.Current.GetValue( "UpdatePackageFailed2" ) );
			}
		} else {
            try {
                Process process = new Process {
                    StartInfo = {
                        UseShellExecute = true,
                        WorkingDirectory = Path.GetDirectoryName(UpdaterFile),
                        FileName = UpdaterFile
                    }
                };
                process.Start();
                Instance.ForceClose();
            } catch (Exception exc) {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(exc.ToString(), Verbosity.Displayed);
            }
		}
    }

    /// <summary>
    /// Downloads the first queued version and extracts the archive into the cache folder. On
    /// success it adds the version to DownloadedUpdates and moves on to the next one.
    /// </summary>
    private IEnumerator StartDownloadingNextUpdateInner() {
		VersionData updateToDownload = UpdatesToDownload[0];
		// The file name is built as channel letter, key, '.', platform, '.', version, '.',
		// extension. For a beta 612 above Legacy_User_Version, that is B, the key, '.',
		// NewPlatform and '.612.zVERSION?BC=612'. Versions at or below that limit use
		// CurrentPlatform and a zip extension instead.
		String UpdateLoc = this.GameVersionKeyString + ".";
		if ( updateToDownload.VersionNumber <= Configuration.Legacy_User_Version ) {
			UpdateLoc += Configuration.CurrentPlatform;
		} else {
			UpdateLoc += Configuration.NewPlatform;
		}
		if ( updateToDownload.IsBeta )
			UpdateLoc = "B" + UpdateLoc;
		else
			UpdateLoc = "O" + UpdateLoc;
		UpdateLoc += ".";
        UpdateLoc += updateToDownload.VersionNumber + ".";
        if ( updateToDownload.VersionNumber <= Configuration.Legacy_User_Version ) {
            UpdateLoc += "zip";
        } else {
            UpdateLoc += "zVERSION";
        }
        UpdateLoc += "?BC=" + updateToDownload.VersionNumber;

		// The version is recorded before the request, so UpdateCurrentVersion already holds the
		// version being fetched during the wait.
		Instance.UpdateCurrentVersion = updateToDownload.VersionNumber;

		String URLAsString = Instance.ZenmevelClubURLBase + @"ProgramData/Versions/" + UpdateLoc;
        UpdateWWW = UnityWebRequest.Get(URLAsString);
        // A timeout of 0 means UnityWebRequest never times out, so large archives are not cut off
        // by a time limit.
        UpdateWWW.timeout = 0;

        yield return UpdateWWW.SendWebRequest(); //wait

		// On a failed request, the version stays at the head of the queue and the chain stops.
		// UpdateWWW is cleared, so a later StartDownloadingNextUpdate call tries the same version
		// again.
		if ( UpdateWWW.isNetworkError || UpdateWWW.isHttpError ||
                UpdateWWW.downloadHandler.isDone == false ) {
            Instance.ShowInternalPopup( Language.Current.GetValue( "Err_NetworkH" ), Language.Current.GetValue( "Err_NetworkDuringUpdate" ) );
            UpdateWWW.Dispose();
			UpdateWWW = null;
			yield break;
		}

		// The version is removed before the size check, so a response under 1000 bytes drops it
		// from the queue without adding it to DownloadedUpdates.
		UpdatesToDownload.Remove( updateToDownload );

		if ( UpdateWWW.downloadHandler.data.Length == 0 || UpdateWWW.downloadHandler.data.Length < 1000 ) {
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "An update has failed to download.", Verbosity.Displayed );
			UpdateWWW.Dispose();
			UpdateWWW = null;
			yield break;
		}

		// The bytes are wrapped in a MemoryStream and the request is disposed, so UpdateWWW is
		// free before extraction starts.
		var saveFile = new MemoryStream(UpdateWWW.downloadHandler.data);
		UpdateWWW.Dispose();
		UpdateWWW = null;

		try {
			// Refers to a zip file.
			ZipFile zip = ZipFile.Read( saveFile );

			// Every entry has to land inside the update cache folder.
			string cacheFolderFullPath = Path.GetFullPath( UpdateCacheFolder );
			// The trailing separator makes the prefix test exact. With a cache folder of
			// .../updates/, an entry resolving to .../updates2/file fails, while
			// .../updates/sub/file passes.
			if ( !cacheFolderFullPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				cacheFolderFullPath += Path.DirectorySeparatorChar;
			// Every entry is checked before anything is written, so one entry outside the folder
			// aborts the whole archive with nothing extracted.
			foreach ( ZipEntry entry in zip ) {
				string entryFullPath = Path.GetFullPath( Path.Combine( cacheFolderFullPath, entry.FileName ) );
				if ( !entryFullPath.StartsWith( cacheFolderFullPath, StringComparison.Ordinal ) )
					throw new IOException( "Update archive entry '" + entry.FileName + "' points outside of the update folder." );
			}

			// Extracts all files from the zip archive into the update cache folder.
            zip.ExtractAll(UpdateCacheFolder, ExtractExistingFileAction.OverwriteSilently);

			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Downloaded update v" + updateToDownload.VersionNumber, Verbosity.Displayed );

			// Only a fully extracted archive counts as downloaded and is written to updatelist.txt
			// later.
			DownloadedUpdates.Add( updateToDownload );
		} catch ( Exception exc ) {
			// Any read, path or extraction error is logged and ends the chain without calling
			// StartDownloadingNextUpdate, so the remaining versions wait for another call.
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "UPDATING ISSUE: " + exc.ToString(), Verbosity.Displayed );
			saveFile.Close();
			yield break;
		}

		saveFile.Close();

		// Calls back into the public method, which either starts the next download or, when the
		// queue is empty, writes updatelist.txt and launches the updater.
		StartDownloadingNextUpdate();
		yield break;
	}
    #endregion

    #region Networking

    public void DoNetworkHandling() {
    }

    /// <summary>
    /// Somebody disconnected, probably naturally
    /// </summary>
    public void ServerHasDisconnectedClient( int PlayerNumber, int ConnectionIndex ) {
        if ( Instance.RunStatus == RunStatus.GameStart ) return; //in the main menu, this is expected, and doesn't matter

        // A player without a controlled entity is handled at once. Otherwise the disconnect is
        // queued as an ability use on that entity, so it goes through the same queue as other
        // ability uses.
        PlayerAccount playerAccount = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
        if ( playerAccount != null ) {
            if ( playerAccount.CurrentlyControlledEntity == null ) {
                playerAccount.HandleAccountHasDisconnected();
            } else {
                QueuedAbilityUse queued = QueuedAbilityUse.Create( playerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.ProcessDisconnectionOfPlayerControllingEntity ) );
                Instance.QueueAbilityUse( queued );
            }
        }
        
    }

    public void ClientDisconnectedFromServer( string Message ) {
        // This is captured before the state below is reset, because SetRunStatus and
        // SetProcessMode change the values it reads. It decides whether the disconnected message
        // or the connection-failed message is shown.
        bool isMPClient = Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.RunStatus != RunStatus.GameStart;

        FreezeGameLoop = false;
        ClearAllTraceOfExistingGame();
        DisconnectedFromServer = true;
        Instance.SetRunStatus( RunStatus.GameStart );
        Instance.SetProcessMode( ProcessMode.SinglePlayer );
        NetworkClientWrapper.Instance.ShutDown( false );
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

        if ( !isMPClient ) {
            Instance.ShowModelessPopup( Language.Current.GetValue( "ConnectionFailedT" ), Language.Current.GetValue( "ConnectionFailed1" ) + "\n" + Message );
        } else {
            Instance.ShowModelessPopup( Language.Current.GetValue( "DisconnectedT" ), Language.Current.GetValue( "Disconnected1" ) + "\n" + Message );
        }
    }

    /// <summary>
    /// This is called by the network managers when a client is sending data to the server
    /// </summary>
    public void ServerReceivingData( int ConnectionIndex, NetworkMessageType Type, string Message ) {
        // Any message from a known account refreshes that account's last-received note before its
        // type is handled, even if the message is later rejected.
        PlayerAccount fromPlayerAccount = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
        if ( fromPlayerAccount != null )
            fromPlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount();

        try {
            switch ( Type ) {
                // First login step. After the load and capacity checks, it reads the customer ID,
                // client version and casual flag. It refuses trial (negative) IDs, clients without
                // version info, mismatched versions and banned IDs, and replies with the usernames
                // known for that ID.
                case NetworkMessageType.S_ReceiveCustomerID: {
                        if ( !World.Instance.GetIsLoaded() ) break; //too early in loading process, ignore this message for now

                        // Only accounts marked connected are counted. A new connection is refused
                        // once that count reaches LastMaxConnectedPlayers, so a limit of 4 turns
                        // away the fifth player.
                        int playerCount = 0;
                        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                            if ( !account.DoNotReferenceOnClient_IsConnected )
                                continue;
                            playerCount++;
                        }
                        if ( playerCount >= Instance.GameSettings.LastMaxConnectedPlayers ) {
                            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex );
                            break;
                        }

                        int RequestedCustomerId;
                        bool IsCasualVersionOfGame = false;
                        ZenmevelDeserializationBuffer readBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try {
                            // A break inside this try leaves the switch, and the finally block
                            // still releases the buffer first.
                            readBuffer.ClearAndSwitchTo( Message );
                            RequestedCustomerId = readBuffer.ReadInt32();
                            bool isCompatInfo;
                            int ClientVersion = readBuffer.TryReadInt32( out isCompatInfo, false );
                            IsCasualVersionOfGame = readBuffer.ReadBool();
                            if ( RequestedCustomerId < 0 ) {
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer, "", ConnectionIndex );
                                break;
                            }
                            // A client whose message lacks the version field is sent raw message
                            // type 60, carrying "<=0.545" and the server's version string,
                            // separated by a comma.
                            if ( !isCompatInfo ) {
                                //Old client request without Version Information
                                //Tell them they should update to our LAST NON-COMPAT Version first
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, ( NetworkMessageType ) 60, "<=" + 0.545.ToString( "0.000" ) + "," + GameVersionString, ConnectionIndex );
                                break;
                            }
                            //Check Version
                            if ( ClientVersion != GameVersion ) {
                                // The client version is sent in thousandths with three decimals,
                                // so a client reporting 545 yields "0.545", followed by a comma
                                // and the server's version string.
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, ( NetworkMessageType ) 60, ( ClientVersion / 1000d ).ToString( "0.000" ) + "," + GameVersionString, ConnectionIndex );
                                break;
                            }
                        } finally {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        if ( World.Instance.BannedCustomerIDs.Contains( RequestedCustomerId ) ) {
                            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToBan, "", ConnectionIndex );
                            break;
                        }

                        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try { 
                            // The reply holds the pair count, then each ID and each username after
                            // a delimiter, and is sent as C_RequestCredentials.
                            List<Pair<int, string>> usernames = World.Instance.FindIDUsernamePairsByCustomerID( RequestedCustomerId, IsCasualVersionOfGame );
                            buffer.Add( usernames.Count );
                            for ( int i = 0; i < usernames.Count; i++ ) {
                                buffer.AddDelimiterAnd( usernames[i].LeftItem );
                                buffer.AddDelimiterAnd( usernames[i].RightItem );
                            }
                            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_RequestCredentials, buffer.ToString(), ConnectionIndex );
                        } finally {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }

                    }
                    break;
                // Applies a client's report about its own entity: facing (true means East), x, y,
                // vertical move input and stance. Then comes a count of attached entities, each
                // given as a primary key, x and y. Reports from unknown accounts, or from accounts
                // without an entity, are dropped with a developer note in developer mode.
                case NetworkMessageType.S_SendUpdateOnLocalClientPlayerEntity: {
                        if ( fromPlayerAccount == null ) {
                            if ( Instance.IsDeveloperMode ) ZenmevelDebugging.TellTheDeveloper( "Rejected S_SendUpdateOnLocalClientPlayerEntity because fromPlayerAccount == null" );
                            break;
                        }
                        if ( fromPlayerAccount.CurrentlyControlledEntity == null ) {
                            if ( Instance.IsDeveloperMode ) ZenmevelDebugging.TellTheDeveloper( "Rejected S_SendUpdateOnLocalClientPlayerEntity because fromPlayerAccount.CurrentlyControlledEntity == null" );
                            break;
                        }
                        NumberEntityUpdatesInMultiplayer++;
                        ZenmevelDeserializationBuffer readBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try {
                            readBuffer.ClearAndSwitchTo( Message );
                            ActorFacingDirection FacingDirection = readBuffer.ReadBool() ? ActorFacingDirection.East : ActorFacingDirection.West;
                            int x = readBuffer.ReadInt32();
                            int y = readBuffer.ReadInt32();
                            int MoveInputY = readBuffer.ReadInt32();

                            fromPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.SetFacing( FacingDirection, true );
                            fromPlayerAccount.CurrentlyControlledEntity.AcceptLocationCorrectionFromNetwork( x, y, false );
                            fromPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.TargetMovementDeltaY = MoveInputY;
                            int stance = readBuffer.ReadInt32();
                            fromPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.Stance = ( ActorImageStance ) stance;
                            int pairs = readBuffer.ReadInt32();
                            for ( int i = 0; i < pairs; i++ ) {
                                long primaryKeyID = readBuffer.ReadInt64();
                                x = readBuffer.ReadInt32();
                                y = readBuffer.ReadInt32();
                                // Attached entities are looked up only in the controlled entity's
                                // current chunk. Keys not found there are still read and then
                                // ignored, so the buffer stays aligned for the next entry.
                                GameEntity attachedEntity = fromPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetEntityByPrimaryKeyID( primaryKeyID );
                                if ( attachedEntity != null )
                                    attachedEntity.AcceptLocationCorrectionFromNetwork( x, y, false );
                            }
                        } finally {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }
                    }
                    break;
                case NetworkMessageType.S_RequestAbilityUse: {
                        QueuedAbilityUse Use;
                        ZenmevelDeserializationBuffer readBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try {
                            readBuffer.ClearAndSwitchTo( Message );
                            // The use is deserialized first, and the buffer is released before any
                            // checks run.
                            Use = QueuedAbilityUse.DeserializeFrom( readBuffer );
                        } finally {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }
                        NumberAbilityUsesInMultiplayer++;
                        // On the server, abilities preprocessed on the client are marked as
                        // processed, so they are only played back. ProcessOnClientOnly abilities
                        // fail an assertion and are dropped. Other model types pass through
                        // unchanged.
                        if ( Use != null && Use.Ability != null ) {
                            if ( Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
                                bool valid = true;
                                switch ( Use.Ability.GetEffectiveMultiplayerModelType() ) {
                                    case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                                    case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                                        Use.HasAlreadyBeenProcessed = true;
                                        break;
                                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                                        //In a normal client/server MP model, the server does all processing, and not much is done on the client.
                                        //ProcessOnClientOnly abilities are obviously an error.
                                        ZenmevelDebugging.ProcessAssertionFailure( "S_RequestAbilityUse received with ability's MP model == ProcessOnClientOnly!" );
                                        valid = false;
                                        break;
                                }
                                if ( !valid ) break;
                            }

                            // A connection index of -1 is treated as a local request and replayed
                            // on this process's client side as C_NotifyOfAbilityUse. Any other
                            // index tags the use with its source connection before it is queued.
                            if ( ConnectionIndex == -1 ) {
                                Instance.ClientReceivingData( NetworkMessageType.C_NotifyOfAbilityUse, Message );
                            } else {
                                Use.CameFromMultiplayerClientConnectionIndex = ConnectionIndex;
                                Instance.QueueAbilityUse( Use );
                            }
                        }
                    }
                    break;
                // Inventory requests are accepted and ignored.
                case NetworkMessageType.S_RequestInventoryAction:
                    break;
                case NetworkMessageType.S_ChatMessage: {
                        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try {
                            // The chat payload is forwarded unchanged, as raw text, through
                            // SendIngameChat.
                            buffer.AddRaw( Message );
                            SendIngameChat( buffer );
                        } finally {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                        break;
                    }
                case NetworkMessageType.S_ReportPause: {
                        NetworkServerWrapper.Instance.SendGlobalMessage( true, NetworkMessageType.C_ReportPause, Message ); //send to everyone, except who sent it, since they already know
                        break;
                    }
                // Second login step. It repeats the load and capacity checks, reads the customer
                // ID and username, and refuses trial IDs. A known account is reconnected after ban
                // and in-use checks. An unknown one is created, announced to the other accounts
                // and given an entity. In both cases the account then gets a slot and the world
                // data.
                case NetworkMessageType.S_SendCredentials: {
                        if ( !World.Instance.GetIsLoaded() ) break; //too early in loading process, ignore this message for now

                        int playerCount = 0;
                        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                            if ( !account.DoNotReferenceOnClient_IsConnected )
                                continue;
                            playerCount++;
                        }
                        if ( playerCount >= Instance.GameSettings.LastMaxConnectedPlayers ) {
                            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex );
                            break;
                        }

                        int RequestedCustomerId;
                        string RequestedUsername;
                        ZenmevelDeserializationBuffer readBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try {
                            readBuffer.ClearAndSwitchTo( Message );
                            RequestedCustomerId = readBuffer.ReadInt32();
                            RequestedUsername = readBuffer.ReadString();
                            if ( RequestedCustomerId < 0 ) {
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer, "", ConnectionIndex );
                                break;
                            }
                        } finally {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        PlayerAccount createdOrFoundAccount = World.Instance.FindPlayerAccountByCustomerIDAndUsername( RequestedCustomerId, RequestedUsername );
                        if ( createdOrFoundAccount != null ) {
                            //congrats, you are already existing!
                            if ( World.Instance.BannedCustomerIDs.Contains( createdOrFoundAccount.CustomerID ) ) {
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToBan, "", ConnectionIndex );
                                break;
                            }
                            if ( createdOrFoundAccount.DoNotReferenceOnClient_IsConnected ) {
                                ZenmevelDebugging.TellTheDeveloper( "Refused attempt by player account #" + RequestedCustomerId + " (" + RequestedUsername + ")  to connect because it is already in use (connected)." );
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse, createdOrFoundAccount.GetNameForShowingToOtherPlayers(), ConnectionIndex );
                                break;
                            }
                            // The existing account takes over this connection index.
                            createdOrFoundAccount.CurrentConnectionIndex = ConnectionIndex;
                            createdOrFoundAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount();
                        } else {
                            //need to make a new one!
                            createdOrFoundAccount = PlayerAccount.CreateBrandNew( RequestedCustomerId, RequestedUsername );
                            createdOrFoundAccount.CurrentConnectionIndex = ConnectionIndex;

                            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                            try {
                                //let everyone else know about it - do this BEFORE the credentials message for UI reasons
                                createdOrFoundAccount.SerializeTo( buffer, true );
                                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                                    PlayerAccount otherAcct = World.Instance.AllPlayerAccounts[i];
                                    if ( otherAcct == createdOrFoundAccount ) continue; //skip ourselves, since we've not even sent ours back yet!
                                    otherAcct.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfNewPlayerAccount, buffer );
                                }
                            } finally {
                                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                            }

                            //give the new player account a ship
                            createdOrFoundAccount.WorldOwnerOnly_AssignNewEntity( GameEntityType.PlayerJustCreatedAccountIntermediateState, 
                                0, 0, true );

                            // This second message holds the account's primary key, a delimiter and
                            // the new entity, so other clients receive the key together with the
                            // entity.
                            buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                            try {
                                //let everyone else get the ship
                                buffer.Add( createdOrFoundAccount.PlayerPrimaryKeyID ).AddDelimiter();
                                createdOrFoundAccount.CurrentlyControlledEntity.SerializeTo( buffer, true );
                                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                                    PlayerAccount otherAcct = World.Instance.AllPlayerAccounts[ i ];
                                    if ( otherAcct == createdOrFoundAccount ) continue; //skip ourselves, as this is just garbage data for us
                                    otherAcct.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity, buffer );
                                }
                            } finally {
                                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                            }
                        }

                        if ( createdOrFoundAccount != null ) {
                            //this is now ONLY for login!
                            createdOrFoundAccount.SetIsConnected( true );
                            createdOrFoundAccount.SlotOnServer = -1;
                            // Slots 0 to 255 are scanned for the first one with no connected
                            // account, so an empty slot or one held by a disconnected account is
                            // reused. If all 256 are taken, the account is marked disconnected
                            // again, an assertion is reported and no reply is sent.
                            for ( int i = 0; i < 256; i++ ) {
                                PlayerAccount existingClient = World.Instance.GetPlayerAccountBySlotOnServer( i );
                                if (existingClient == null || !existingClient.DoNotReferenceOnClient_IsConnected ) {
                                    createdOrFoundAccount.SlotOnServer = i;
                                    break;
                                }
                            }
                            if ( createdOrFoundAccount.SlotOnServer == -1 ) {
                                createdOrFoundAccount.SetIsConnected( false );
                                ZenmevelDebugging.ProcessAssertionFailure( "ServerReceivingData:S_SendCredentials: no available player slots!" );
                            } else {
                                Instance.ComposeAndSendIngameChat( string.Format( Language.Current.GetValue( "PlayerConnected" ), createdOrFoundAccount.GetNameForShowingToOtherPlayers() ) );

                                ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                                string compressedMessage;
                                try {
                                    // The world payload holds the primary key, slot, entity X and
                                    // Y, then the world metadata. It is GZip-compressed as one
                                    // string, then wrapped and sent as C_SendWorldData.
                                    buffer.Add( createdOrFoundAccount.PlayerPrimaryKeyID );
                                    buffer.AddDelimiterAnd( createdOrFoundAccount.SlotOnServer );
                                    buffer.AddDelimiterAnd( createdOrFoundAccount.deserializedCurrentlyControlledEntityLocation.X );
                                    buffer.AddDelimiterAnd( createdOrFoundAccount.deserializedCurrentlyControlledEntityLocation.Y ).AddDelimiter();
                                    World.Instance.SerializeWorldMetadataTo( buffer, true );
                                    compressedMessage = Compressor.CompressStringGZip( buffer.ToString(), false );
                                } finally {
                                    ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                                }
                                ZenmevelSerializationBuffer worldDataBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                                try {
                                    worldDataBuffer.Add( compressedMessage);
                                    createdOrFoundAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_SendWorldData, worldDataBuffer );

                                    // A server that has logged an unhandled exception also sends
                                    // each joining player an empty C_NotifyOfServerHadFatalError
                                    // message.
                                    if ( Instance.HasLoggedUnhandledException ) {
                                        ZenmevelSerializationBuffer tempBuffer = new ZenmevelSerializationBuffer();
                                        createdOrFoundAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfServerHadFatalError, tempBuffer );
                                    }
                                } finally {
                                    ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                                }
                            }
                        }
                    }
                    break;
                // Unknown message types are logged to an error file. Any exception thrown by a
                // handler is written there too, so one bad message doesn't propagate out of this
                // method.
                default:
                    Configuration.WriteToErrorFile( "ServerReceivingData.txt", "Unknown server message type", Type + "|" + Message );
                    break;
                }
        } catch ( Exception e ) {
            Configuration.WriteToErrorFile( "ServerReceivingData.txt", "Server Receiving Data", e.ToString() );
        }
    }

	public void ClientReceivingEncodedData( string EncodedMessage ) {
		// Expects a number, a '|' and a payload: "12|abc" gives type 12 and message "abc", and any
		// later '|' stays inside the message. Empty input, input without '|', a type containing a
		// non-digit such as "a1", or a number above 255 is discarded without a reply.
		if ( EncodedMessage == "" || EncodedMessage.IndexOf( "|" ) < 0 ) return; //invalid message
		string MessageType = EncodedMessage.Substring( 0, EncodedMessage.IndexOf( "|" ) );
		string Message = EncodedMessage.Substring( EncodedMessage.IndexOf( "|" ) + 1 );
		NetworkMessageType Type = NetworkMessageType.None;
		for ( int i = 0; i < MessageType.Length; i++ ) if ( !char.IsDigit( MessageType[ i ] ) ) return;
		int parsedInt = System.Convert.ToInt32( MessageType );
		if ( parsedInt > byte.MaxValue ) return; //invalid message
		Type = ( NetworkMessageType ) ( byte ) parsedInt;

		ClientReceivingData( Type, Message );
	}
    #endregion
}
