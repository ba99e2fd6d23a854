/*
 * Partial Game class: loads and caches images and one-shot sounds, clears session state between
 * games, and drives the per-frame loop. RunFrame advances the simulation through RunNextCycle.
 * UpdateNonFixedAnimations handles visual-only work: menu parallax, floating damage text,
 * cross-chunk transition effects, the world clock and animators. UpdateStreaming runs image
 * loading, music, ambient sound and update downloads. The shared LoadingImageCount field links the
 * two: UpdateStreaming recounts it on each call, and UpdateNonFixedAnimations reads it to decide
 * whether a queued transition must hold until it is fading out. The hasUpdatedCrossChunkEffects
 * flag limits the transition queue to one advance per frame.
 */
using System;
using Ionic.Zip;
using Steamworks;
using System.Linq;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class Game {
    public bool NeedToSaveWorldToDisk {
        get {
            return this.needToSaveWorldToDisk;
        }
        set {
            if (this.needToSaveWorldToDisk == value)
                return;
            this.needToSaveWorldToDisk = value;
            return;
        }
    }

    public bool NeedToSaveRegionsToDisk {
        get {
            return this.needToSaveRegionsToDisk;
        }
        set {
            if (this.needToSaveRegionsToDisk == value)
                return;
            this.needToSaveRegionsToDisk = value;
            return;
        }
    }

    /// <summary>
    /// Loads numbered variants ImageName+MinCount through ImageName+MaxCount, with both ends
    /// included. For example, "Tree" with 1 to 3 loads "Tree1", "Tree2" and "Tree3", then
    /// "TreeColorMask" if requested. If MinCount is greater than MaxCount, no numbered images are
    /// loaded, but the color mask is still loaded when requested.
    /// </summary>
    public void LoadImageList( string ImageName, int MinCount, int MaxCount, int SizeWidthHeight, bool LoadColorMask, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber ) {
        for (int i = MinCount; i <= MaxCount; i++) {
            LoadImage( ImageName + i, SizeWidthHeight, Compression, WrapMode, ExpansionNumber );
        }
        if (LoadColorMask) {
            LoadImage( ImageName + "ColorMask", SizeWidthHeight, Compression, WrapMode, ExpansionNumber );
        }
    }

    /// <summary>
    /// Passes expansion 0, so the images come from the base "Images/" folder.
    /// </summary>
    public void LoadImageListUsingNewNamingConvention( string ImageName, int MinCount, int MaxCount, int SizeWidthHeight, bool LoadColorMask, CompressionType Compression, TextureWrapMode WrapMode ) {
        LoadImageListUsingNewNamingConvention( ImageName, MinCount, MaxCount, SizeWidthHeight, LoadColorMask, Compression, WrapMode, 0 );
    }

    /// <summary>
    /// Same as LoadImageList, except that index 1 uses the bare name. For "Tree" with 1 to 3, it
    /// loads "Tree", "Tree2" and "Tree3". A MinCount of 0 would also load "Tree0".
    /// </summary>
    public void LoadImageListUsingNewNamingConvention( string ImageName, int MinCount, int MaxCount, int SizeWidthHeight, bool LoadColorMask, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber ) {
        for (int i = MinCount; i <= MaxCount; i++) {
            if (i == 1)
                LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, ExpansionNumber );
            else
                LoadImage( ImageName + i, SizeWidthHeight, Compression, WrapMode, ExpansionNumber );
        }
        if (LoadColorMask) {
            LoadImage( ImageName + "ColorMask", SizeWidthHeight, Compression, WrapMode, ExpansionNumber );
        }
    }

    /// <summary>
    /// Convenience overload: base images (expansion 0), and ShouldLoadEvenOnServer is false.
    /// </summary>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode ) {
        return LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, 0, false );
    }
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber ) {
        return LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, ExpansionNumber, false );
    }
    /// <summary>
    /// Returns the cached GameImage if present; otherwise loads it through LoadImageRaw and caches
    /// it. There are two caches, one for Clamp and one for every other wrap mode. Each is keyed by
    /// the bare ImageName, so a second call with the same name and wrap mode returns the first
    /// result whatever size or expansion was asked for.
    /// </summary>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber, bool ShouldLoadEvenOnServer ) {
        if (WrapMode == TextureWrapMode.Clamp) {
            if (GameImage.GameImagesClamp.ContainsKey( ImageName ))
                return GameImage.GameImagesClamp[ImageName];
        } else {
            if (GameImage.GameImagesRepeat.ContainsKey( ImageName ))
                return GameImage.GameImagesRepeat[ImageName];
        }

        GameImage toReturn;
        string path = "Images/";
        // Expansion content sits under a numbered folder, so expansion 2 with "Tree" gives
        // "Expansions/2/Images/Tree".
        if (ExpansionNumber > 0) path = "Expansions/" + ExpansionNumber + "/" + path;
        toReturn = LoadImageRaw( path + ImageName, SizeWidthHeight, false, Compression, WrapMode, ShouldLoadEvenOnServer );

        // Records the requested size on the image, whatever LoadImageRaw produced.
        toReturn.DesiredImageSize = SizeWidthHeight;

        // Stores the image under the same key and dictionary that the lookup at the top checks, so
        // later calls hit the cache.
        if (WrapMode == TextureWrapMode.Clamp) {
            GameImage.GameImagesClamp[ImageName] = toReturn;
        } else {
            GameImage.GameImagesRepeat[ImageName] = toReturn;
        }
        return toReturn;
    }

    /// <summary>
    /// Resets the session so a new game can start in the same process: world state, entity statics,
    /// GUI managers and text-interjection state. The call does nothing if no Game instance exists
    /// yet.
    /// </summary>
    public void ClearAllTraceOfExistingGame() {
        if (Game.Instance == null)
            return; //not a thing

        DisconnectedFromServer = false;

        World.Instance.ClearAllState();
        
        // A client that leaves a multiplayer session falls back to single-player mode. Server and
        // single-player modes are left as they are.
        if (this.ProcessMode == global::ProcessMode.MultiplayerClient)
            SetProcessMode( global::ProcessMode.SinglePlayer );
        this.GameSecond = 0;
        this.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

        this.TextInterjectionCharactersToShow = 0;
        this.TextInterjectionHaveReachedEndOfCurrentPage = false;
        

        GameEntity.ReinitializeForNewGame();

        IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;

        ZenmevelGUIManager.Instance.ReinitializeForNewGame();
        ZenmevelRawGUIManager.Instance.ReinitializeForNewGame();
        
        TextInterjectionTypeData.ClearWorldData();

        // GetTotalMemory(false) reports the current managed heap size without forcing a collection
        // first. A full collection is forced only when that size passes the threshold.
        if (System.GC.GetTotalMemory( false ) > 576716800L) { //600mb
            //lotta garbage piling up, coleeect
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Stores an absolute deadline from the local clock, and UpdateStreaming pauses music until
    /// DateTime.Now passes it. A later call replaces the deadline, even if the new one is shorter.
    /// </summary>
    public void PauseMusicForDuration( int Milliseconds ) {
        MusicPausedUntil = DateTime.Now.AddMilliseconds( Milliseconds );
    }
    
    /// <summary>
    /// Uses the default 200 ms throttle window from the overload chain below.
    /// </summary>
    public void PlaySound( string Filename, SoundType Type ) {
        PlayInstantSound( Filename, Type, true );
    }
    public void PlayInstantSound( string Filename, SoundType Type, bool PlayOneShot ) {
        PlayInstantSound( Filename, Type, PlayOneShot, 200 );
    }
    /// <summary>
    /// Plays a cached clip on the first idle pooled AudioSource. Repeats of the same file within
    /// MaxMsPerSound milliseconds of its last actual playback are dropped. A dedicated server and
    /// disabled sound both skip everything, including the clip lookup.
    /// </summary>
    public void PlayInstantSound( string Filename, SoundType Type, bool PlayOneShot, int MaxMsPerSound ) {
        

        if (Game.Instance.ProcessMode == global::ProcessMode.MultiplayerServer) {
            return;
        }
        if (Filename == "" || this.GameSettings.DisableSound) {
            return;
        }
        AudioClip clip;
        // On the first request, four resource folders are searched in a fixed order, and the first
        // match wins. The result is cached, including a null result for a missing file, so the
        // search and the "not found" message happen only once per name.
        if (!InstantSounds.ContainsKey( Filename )) {
            clip = (AudioClip)Resources.Load( "InstantSounds/" + Filename );
            if (clip == null) clip = (AudioClip)Resources.Load( "InstantSounds/Fighting/" + Filename );
            if (clip == null) clip = (AudioClip)Resources.Load( "InstantSounds/NonMovement/" + Filename );
            if (clip == null) clip = (AudioClip)Resources.Load( "InstantSounds/MonsterSounds/" + Filename );
            if (clip == null) {
                if (this.ProcessMode != global::ProcessMode.MultiplayerServer) {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( Language.Current.GetValue( "CouldNotFindSound" )+" '" + Filename + "'", Verbosity.Silent );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotFindSound" )+" '" + Filename + "'", ColorMath.LightRed );
                }
                // The null entry makes every later request for this name return at the check below
                // without searching again.
                InstantSounds[Filename] = null;
            } else
                InstantSounds[Filename] = RefPair<AudioClip, DateTime>.Create( clip, DateTime.Now.AddMinutes(-1) );
        }
        RefPair<AudioClip, DateTime> outputValue2 = InstantSounds[Filename];
        // Throttle example: a clip last played 150 ms ago with the default 200 ms window is
        // skipped, while one played 250 ms ago plays.
        if (outputValue2 == null || outputValue2.LeftItem == null)
            return;
        
        //check to see when this last played milliseconds ago
        if (DateTime.Now.Subtract(outputValue2.RightItem).TotalMilliseconds < MaxMsPerSound ) {
            //within the window, so do NOT play this!
            return;

        }
        // If every pooled source is busy, the sound is dropped silently.
        GameObject found = GetFirstAvailableSoundObject();
        if (found != null) {
            // The timestamp is updated only when the clip actually starts, so a dropped request
            // does not start a new throttle window.
            outputValue2.RightItem = DateTime.Now;
            found.audio.volume = GetVolume( Type, Filename );
            found.audio.clip = outputValue2.LeftItem;
            found.audio.Play();
        }
    }
    /// <summary>
    /// Scans soundObjs in index order and returns the first entry that is non-null, has an
    /// AudioSource and is not playing. It returns null when none is free, so lower indices are
    /// reused first.
    /// </summary>
    public static GameObject GetFirstAvailableSoundObject() {
        GameObject go;
        for (int i = 0; i < Game.Instance.soundObjs.Length; i++ ) {
            go = Game.Instance.soundObjs[i];
            if (go == null)      continue;
            if (go.audio == null) continue;
            if (go.audio.isPlaying) continue;
            return go;
        }
        return null;
    }
    /// <summary>
    /// Both known sound types start from the same effective volume; any other type throws. A fixed
    /// boost of 0.2 is then added, and a few loud files get their own reduction.
    /// </summary>
    public static float GetVolume( SoundType Type, string Filename ) {
        float vol;
        switch ( Type ) {
            case SoundType.GeneralSound:
                vol = Game.Instance.GameSettings.EffectiveSoundVolume;
                break;
            case SoundType.Interface:
                vol = Game.Instance.GameSettings.EffectiveSoundVolume;
                break;
            default:
                throw new Exception("Unknown sound type!");
        }
        // Example: an effective volume of 0.7 becomes 0.9, and "DeathTouch" then ends at 0.4. An
        // input of 0.9 reaches 1.1 here and is capped to 1 below.
        vol = vol + 0.2f; // overall boost GetVolume
        switch (Filename) {
            case "BigMonsterDeath":
                vol = vol - 0.4f;
                break;
            case "ProjectileImpact3":
                vol = vol - 0.3f;
                break;
            case "DeathTouch":
                vol = vol - 0.5f;
                break;
            default:
                break;
        }
        // Only the upper end is capped in this method.
        if (vol > 1) vol = 1;// c'mon now.
        return vol;
    }
    /// <summary>
    /// Tracks how long the GUI has gone without an open window: the counter resets to 0 every frame
    /// a window is open and grows by GameDeltaTime otherwise. IsRunningCycle is true only while the
    /// simulation cycle runs.
    /// </summary>
    public void RunFrame() {
        if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false,true,true)) {
            this.AmountOfTimeSinceWindowOpen = 0;
        } else {
            this.AmountOfTimeSinceWindowOpen += Game.Instance.GameDeltaTime;
        }

        this.IsRunningCycle = true;
        this.RunNextCycle( true );
        this.IsRunningCycle = false;
    }
    /// <summary>
    /// Turns damage and healing accumulated on entities in the local player's current chunk into
    /// floating text, at most about every 1.5 seconds per entity. Nothing runs on a server, at the
    /// title screen, or when the local player has no entity or chunk. Entities in other chunks keep
    /// accumulating until the player is in their chunk.
    /// </summary>
    private void ProcessDamageResults() {
        if (Game.Instance.ProcessMode == global::ProcessMode.MultiplayerServer)
            return;
        if (Game.Instance.RunStatus == global::RunStatus.GameStart)
            return;
        if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null)
            return;
        Chunk ch = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        for (int i = 0; i < ch.GameEntities.Count; i++) {
            GameEntity e = ch.GameEntities[i];
            // The timers stop growing once they reach 10 seconds. Every threshold used below is
            // far smaller, so the cap changes no decision.
            if (e.TimeSinceLastDamagePopup < 10)
                e.TimeSinceLastDamagePopup += Game.Instance.GameDeltaTime;
            if (e.TimeSinceLastDamageOrHealthAdded < 10)
                e.TimeSinceLastDamageOrHealthAdded += Game.Instance.GameDeltaTime;
            // For player characters, popups are held for 0.3 s after the last damage or health
            // change. The popup branch is skipped until then, and the amounts keep accumulating.
            if (e.TimeSinceLastDamageOrHealthAdded < 0.3f && e.PlayerCharacterInstanceSubData != null) { 
                //a player did an activity that totally resurrected them. Don't spam them with damage after that point. Wait until 0.3 is done
            } else if (e.TimeSinceLastDamagePopup > 1.5f || e.ToBeRemovedAfterShrinks || e.DoNotSetDirectly_ToBeRemovedNow) {
                // Damage is clamped to the range 0.01 to 99999 before display. For player
                // characters it is shown in hundredths with a floor of 0.1. For example, 250
                // damage shows as 2.5, and 5 damage becomes 0.05 and is raised to 0.1.
                if (e.AmountOfDamageAccumulatedSinceLastDamagePopup > 0) {
                    float healthAdded = e.GetEffectiveMaxStamina(HealthMaxType.Normal);
                    if (e.AmountOfDamageAccumulatedSinceLastDamagePopup > 99999)
                        e.AmountOfDamageAccumulatedSinceLastDamagePopup = 99999;
                    if (e.AmountOfDamageAccumulatedSinceLastDamagePopup < 0.01f)
                        e.AmountOfDamageAccumulatedSinceLastDamagePopup = 0.01f;
                    if (e.PlayerCharacterInstanceSubData != null) {
                        e.AmountOfDamageAccumulatedSinceLastDamagePopup = e.AmountOfDamageAccumulatedSinceLastDamagePopup / 100f;
                        if (e.AmountOfDamageAccumulatedSinceLastDamagePopup < 0.1f)
                            e.AmountOfDamageAccumulatedSinceLastDamagePopup = 0.1f;
                    }
                    // The "#,##0.#" format adds group separators and keeps one decimal, so 1234.56
                    // shows as "1,234.6".
                    string addDamageString = string.Format(Language.Current.GetValue( e.PlayerCharacterInstanceSubData == null ? "MonsterDamagePopup" : "CharacterHeartsLostPopup" ), e.AmountOfDamageAccumulatedSinceLastDamagePopup.ToString("#,##0.#"));
                    e.CreateFloatingTextForMinorEvent( addDamageString, ColorMath.White, 12f, 2f );
                    e.AmountOfDamageAccumulatedSinceLastDamagePopup = 0;
                    e.TimeSinceLastDamagePopup = 0;

                    // The death name popup appears only inside the damage branch, so an entity
                    // removed with no pending damage gets no name text. Overlord bosses never get
                    // one.
                    if (( e.ToBeRemovedAfterShrinks || e.DoNotSetDirectly_ToBeRemovedNow ) && e.TypeData.PopsUpNameOnDeath) {
                        switch (e.TypeData.CollisionProfile.BossType) {
                            case BossType.OverlordWithHealthBar:
                            case BossType.OverlordInvincible:
                                break;
                            // A henchman shows a warp-away line only while a boss is still in the
                            // chunk. The localization key is the type name plus "WarpAway" plus a
                            // random number, and this text lasts longer (9 s) than the default
                            // name popup (2 s).
                            case BossType.Henchman:
                                if (e.CurrentChunk.GetFirstBossInChunk(e, AbsenteeType.FullSimulationChecking) != null)
                                    e.CreateFloatingTextForMinorEvent( Language.Current.GetValue(e.TypeData.TypeAsString+"WarpAway"+Configuration.PermanentRandom.Next(0, 3)), ColorMath.LightYellow, 12f, 9f, 20f );
                                break;
                            default:
                                e.CreateFloatingTextForMinorEvent( e.TypeData.Name, ColorMath.LightYellow, 12f, 2f, 20f );
                                break;
                        }
                    }
                }
                // Healing follows the same clamping and hundredths scaling as damage. It shares
                // TimeSinceLastDamagePopup, so a healing popup also restarts the 1.5 s wait for
                // damage.
                if (e.AmountOfHealingAccumulatedSinceLastDamagePopup > 0) {
                    float healthAdded = e.GetEffectiveMaxStamina(HealthMaxType.Normal);
                    if (e.AmountOfHealingAccumulatedSinceLastDamagePopup > 99999)
                        e.AmountOfHealingAccumulatedSinceLastDamagePopup = 99999;
                    if (e.AmountOfHealingAccumulatedSinceLastDamagePopup < 0.01f)
                        e.AmountOfHealingAccumulatedSinceLastDamagePopup = 0.01f;
                    if (e.PlayerCharacterInstanceSubData != null) {
                        e.AmountOfHealingAccumulatedSinceLastDamagePopup = e.AmountOfHealingAccumulatedSinceLastDamagePopup / 100f;
                        if (e.AmountOfHealingAccumulatedSinceLastDamagePopup < 0.1f)
                            e.AmountOfHealingAccumulatedSinceLastDamagePopup = 0.1f;
                    }
                    string addHealingString = string.Format(Language.Current.GetValue( e.PlayerCharacterInstanceSubData == null ? "MonsterHealthGainedPopup" : "CharacterHeartsGainedPopup" ) , e.AmountOfHealingAccumulatedSinceLastDamagePopup.ToString("#,##0.#"));
                    e.CreateFloatingTextForMinorEvent( addHealingString, ColorMath.White, 12f, 2f );
                    e.AmountOfHealingAccumulatedSinceLastDamagePopup = 0;
                    e.TimeSinceLastDamagePopup = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs the per-frame visual updates that do not depend on the fixed simulation step. The steps
    /// that always run come first: GUI, fades, damage text, HUD text, scrolling wind and
    /// character-select poses. An open change-username popup stops the frame after these. Only one
    /// of three paths then runs: loading window, dedicated server, or normal play.
    /// </summary>
    public void UpdateNonFixedAnimations() {
        ZenmevelGUIManager.Instance.UpdateNonSim();
        NonWindowFadeDisplayTypeData.UpdateAllNonSim();
        ProcessDamageResults();

        // Cleared every frame so that UpdateCrossChunkEffects can run exactly once, whichever path
        // below calls it first.
        this.hasUpdatedCrossChunkEffects = false;

        int worldSize;
        SkyTypeData sky;
        if (Game.Instance.RunStatus == RunStatus.GameStart) {
            worldSize = (2048 - UnityEngine.Screen.width) >> 1;

            // The four title-screen layers scroll left at different speeds (20, 15, 8 and 5 units
            // per second) for a parallax effect.
            MainMenuImageLayer1UVX -= 20f * Game.Instance.GameDeltaTime;
            MainMenuImageLayer2UVX -= 15f * Game.Instance.GameDeltaTime;
            MainMenuImageLayer3UVX -= 8f * Game.Instance.GameDeltaTime;
            MainMenuImageLayer4UVX -= 5f * Game.Instance.GameDeltaTime;
            // Adding one 1024-wide period keeps each offset at 1024 or above. For example, 1030
            // minus 10 gives 1020, which wraps to 2044.
            if (MainMenuImageLayer1UVX < 1024f) MainMenuImageLayer1UVX += 1024f;
            if (MainMenuImageLayer2UVX < 1024f) MainMenuImageLayer2UVX += 1024f;
            if (MainMenuImageLayer3UVX < 1024f) MainMenuImageLayer3UVX += 1024f;
            if (MainMenuImageLayer4UVX < 1024f) MainMenuImageLayer4UVX += 1024f;

            // The title screen always shows the DesertBurning sky. Passing null to
            // SkyTypeData.UpdateNonSim means no chunk drives it.
            sky = SkyTypeData.Lookup[(int)SkyType.DesertBurning];
            sky.SetRenderVariables( true, -23434, 0, 0, 100000, 10000, 11, 1 );
            sky.PreloadAllImages();
            SkyTypeData.UpdateNonSim( null );
        }
        NonSimFloatingText toUpdate;
        for (int i = 0; i < HUDNonSimFloatingTexts.Count; i++) {
            toUpdate = HUDNonSimFloatingTexts[i];
            // An entry is removed when its UpdateNonSim returns false. The index steps back so the
            // element that shifts into slot i is not skipped.
            if (toUpdate.UpdateNonSim()==false) {
                HUDNonSimFloatingTexts.RemoveAt( i );
                i--;
            }
        }

        // The SpriteHeight > 0 guard keeps the wrapping while-loops from never ending. The loops
        // fold the offset back into 0..SpriteHeight even after a large frame delta.
        if (FreefallWind != null && FreefallWind.SpriteHeight > 0) {
            FreefallWindImageUVY -= 400f * Game.Instance.GameDeltaTime;

            while (FreefallWindImageUVY < 0) FreefallWindImageUVY += FreefallWind.SpriteHeight;
            while (FreefallWindImageUVY > FreefallWind.SpriteHeight) FreefallWindImageUVY -= FreefallWind.SpriteHeight;
        }
        if (TotemBlockadeWind != null && TotemBlockadeWind.SpriteHeight > 0) {
            TotemBlockadeWindImageUVY -= 1200f * Game.Instance.GameDeltaTime;

            while (TotemBlockadeWindImageUVY < 0) TotemBlockadeWindImageUVY += TotemBlockadeWind.SpriteHeight;
            while (TotemBlockadeWindImageUVY > TotemBlockadeWind.SpriteHeight) TotemBlockadeWindImageUVY -= TotemBlockadeWind.SpriteHeight;
        }
        // Character-select pose animation runs only while that menu will be drawn. Each NPC type's
        // counter advances until it returns to 0 from a nonzero value. It then rests for a random
        // 0.3 to 1.0 seconds before it starts advancing again.
        if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame && GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod != null) {
            for (int i = 0; i < GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod.Count; i++ ) {
                GameEntityType t = GameEntityTypeActorSubData.AllNPCTypesRegardlessOfTimePeriod[i];
                GameEntityTypeData data = GameEntityTypeData.Lookup[(int)t];
                if (data != null && data.ActorSubData != null && data.ActorSubData.MagicPoseCounterForCharacterSelect != null) {
                    if (data.ActorSubData.TimeRemainingToNotCountMagicPoseCounterForCharacterSelect > 0) {
                        data.ActorSubData.TimeRemainingToNotCountMagicPoseCounterForCharacterSelect -= Game.Instance.GameDeltaTime;
                    } else {
                        int old = data.ActorSubData.MagicPoseCounterForCharacterSelect.IntCount;
                        data.ActorSubData.MagicPoseCounterForCharacterSelect.Update();
                        if (old != 0 && data.ActorSubData.MagicPoseCounterForCharacterSelect.IntCount == 0)
                            data.ActorSubData.TimeRemainingToNotCountMagicPoseCounterForCharacterSelect = Configuration.PermanentRandom.NextFloat( 0.3f, 1.0f );
                    }
                }
            }
        }

        // Returning here skips the cross-chunk effects, lighting, world clock and all animators
        // for as long as the popup is shown.
        if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
            return;
        // While the loading window is up, a queued transition advances only once it is fading out.
        // The sky darkness is still drawn so the screen stays covered.
        if (LoadingWindow.Instance.WouldBeShownIfNotBlocked) {
            if (Game.Instance.ProcessMode != global::ProcessMode.MultiplayerServer) {
                this.UpdateCrossChunkEffects( true );
                CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
                Game.Instance.DrawDarknessOverSkyIfNeeded();
            }
        } else if (Game.Instance.ProcessMode == global::ProcessMode.MultiplayerServer) {
            // A dedicated server renders nothing, so queued transitions are discarded instead of
            // played.
            if (this.QueuedCrossChunkEffects.Count > 0)
                this.QueuedCrossChunkEffects.Clear();
        } else {
            // LoadingImageCount is set by UpdateStreaming. While images are still loading, a
            // transition waits until it is fading out.
            if (LoadingImageCount > 0)
                this.UpdateCrossChunkEffects( true );//we want to block here until we're finished fading to black.
            else
                this.UpdateCrossChunkEffects( false );
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();

            CurrentNonSimCycle++;
            // Wraps the cycle counter back to 0 once it passes 200,000,000.
            if (CurrentNonSimCycle > 200000000) CurrentNonSimCycle = 0;

            if (Game.Instance.RunStatus != RunStatus.GameStart) {
                ChunkNonGUIHUD.UpdateNonSim();
                Lighting.Instance.UpdateNonSim();
            }

            // The timer counts up every frame. Other code presumably resets it when a qualifying
            // ability runs, since this file only adds to it.
            if (Game.Instance.RunStatus != RunStatus.GameStart) {
                //world clock
                Game.Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing += Game.Instance.GameDeltaTime;
                bool worldClockShouldBeRunningNow = false;
                // A multiplayer client always treats the clock as running. Other modes need at
                // least one chunk in memory whose simulation is not halted by pause or by having
                // no living players.
                if (Game.Instance.ProcessMode == global::ProcessMode.MultiplayerClient)
                    worldClockShouldBeRunningNow = true;
                else {
                    for ( int i = 0; i < World.Instance.ChunksInMemory.Count; i++ ) {
                        Chunk toCheck = World.Instance.ChunksInMemory[i];
                        if (toCheck.IsChunkSimulationHaltedBecauseAllPlayersPaused || toCheck.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers)
                            continue; //don't count this one!
                        worldClockShouldBeRunningNow = true;
                        break;
                    }
                }
                // Both conditions must hold. For example, an unhalted chunk with 31 seconds since
                // the last qualifying ability stops the clock.
                Game.Instance.WorldClockShouldBeRunning = worldClockShouldBeRunningNow && Game.Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing <= 30;
            }

            Chunk chunkOfAudioVisualRelevance = this.GetChunkOfAudioVisualRelevance( true );

            NonSimTime = Time.time;

            WorldMapEntityDiffuse.Update();
            if (!Game.Instance.GameSettings.ReduceVisualStimulation) {
                WorldMapCorruptButEnterableDiffuse.Update();
                WorldMapCorruptButEnterableDiffuse_OtherOverlay.Update();
            }

            // The jump rotation advances 600 degrees per second and freezes only when the relevant
            // chunk is paused by all players. A null chunk still rotates.
            if (chunkOfAudioVisualRelevance == null || chunkOfAudioVisualRelevance.IsChunkSimulationHaltedBecauseAllPlayersPaused == false) {//paused sim
                CurrentNonSimJumpRotation += 600f * Game.Instance.GameDeltaTime;
                if( CurrentNonSimJumpRotation >= 360f ) CurrentNonSimJumpRotation -= 360f;
            }

            bool justUpdatedWorld = false;
            if (Game.Instance.RunStatus != RunStatus.GameStart) {
                // A local entity with no current chunk is treated as being on the world map. That
                // case switches to the world-map updates below instead of a chunk update.
                if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null) {
                    if (LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
                        LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.UpdateNonSim();
                    else
                        justUpdatedWorld = true;
                }
            }

            if (justUpdatedWorld) {
                ZenmevelRectangle worldViewport = this.GetWorldMapViewport();
                // Only regions whose world rectangle overlaps the visible world-map viewport are
                // animated.
                for (int i = 0; i < World.Instance.AllRegions.Count; i++) {
                    Region r = World.Instance.AllRegions[i];
                    if (r.RegionRectangleInWorldCoordinates.IntersectsWith( worldViewport ))
                        r.UpdateNonSim();
                }
                
                // Only player entities outside any chunk are updated here. Those inside chunks are
                // updated as part of their chunk.
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++) {
                    PlayerAccount pa = World.Instance.AllPlayerAccounts[i];
                    if (pa != null && pa.CurrentlyControlledEntity != null) {
                        if ( pa.CurrentlyControlledEntity.CurrentChunk == null )
                            pa.CurrentlyControlledEntity.UpdateNonSim(true);
                    }
                }

                for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++) {
                    NPCStateDescriptor s = World.Instance.NPCStateDescriptors[i];
                    // Updates NPCs that are outside a chunk or have a non-normal monster scale,
                    // which are presumably drawn on the world map. Player-character entities are
                    // excluded even if they match.
                    if ((s.Entity.CurrentChunk == null || (s.Entity.TypeData.ActorSubData != null && s.Entity.TypeData.ActorSubData.MonsterScale != MonsterScale.Normal)) && s.Entity.PlayerCharacterInstanceSubData == null)
                        s.Entity.UpdateNonSim(true);
                }
                WorldMapMonsterTypeData.UpdateNonSim();
                OverlordSpellTypeData.UpdateNonSim();
            }

            TileLayerTypeData.UpdateAnimators();
            RegionTypeData.UpdateAnimators();
            SkyTypeData.UpdateNonSim( chunkOfAudioVisualRelevance );
            GameEntityTypeData.UpdateNonSim();

            RegionTypeData.UpdateWaterAndWindNonSim();

            if (animOblivionCrystal != null) animOblivionCrystal.UpdateNonSim();
            if (animAmmo != null) animAmmo.UpdateNonSim();
            if (animOverlordToken != null) animOverlordToken.UpdateNonSim();
            if (animElderToken != null) animElderToken.UpdateNonSim();
            if (animWarpTile != null) animWarpTile.UpdateNonSim();
        }
    }

    /// <summary>
    /// Advances only the head of the transition queue, and at most once per frame because of the
    /// flag. The head is removed when its UpdateNonSim returns true, so the next effect starts on a
    /// later frame.
    /// </summary>
    public void UpdateCrossChunkEffects( bool MustBeFadingOut ) {
        if (this.hasUpdatedCrossChunkEffects)
            return;
        this.hasUpdatedCrossChunkEffects = true;

        CrossChunkEffect.UpdateStaticNonSim();

        if (this.QueuedCrossChunkEffects.Count > 0) {
            CrossChunkEffect fromTheBeyond = this.QueuedCrossChunkEffects[0];

            // If the caller requires a fade-out, or assets must finish loading first, a head
            // effect that is not yet fading out is held in place. It is neither updated nor
            // removed.
            if ((MustBeFadingOut || this.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw) && !fromTheBeyond.IsFadingOut)
                return;
            if (fromTheBeyond.UpdateNonSim())
                this.QueuedCrossChunkEffects.RemoveAt( 0 );
        }
    }

    /// <summary>
    /// Runs asset streaming and audio housekeeping. It schedules image loads within a
    /// concurrent-request budget, sets LoadingImageCount and LoadingHighPriorityItems, and picks
    /// and maintains the music and ambient tracks. It also advances update downloads.
    /// </summary>
    public void UpdateStreaming() {
        int highPriorityItemsStillLoading = 0;
        int highPriorityItemsToLoad = 0;

        // The budget of concurrent loads starts at MAX_INPROGRESS_WWW and is zero during a
        // cross-chunk exit. The image block below is also skipped in that case.
        int inProgressWWW = MAX_INPROGRESS_WWW;
        if (Game.Instance.IsCrossChunkEffectExit)
            inProgressWWW = 0;

        // Reset before the recount so that the value read by UpdateNonFixedAnimations reflects
        // only the current list.
        LoadingImageCount = 0;

        // The first pass only counts: loads already in flight use up budget, and high-priority
        // images that have not started are tallied. For example, a budget of 4 with 1 in flight
        // leaves 3 slots.
        if (GameImage.LoadingGameImages.Count > 0 && !IsCrossChunkEffectExit) {
            GameImage img;
            for (int i = 0; i < GameImage.LoadingGameImages.Count; i++) {
                img = GameImage.LoadingGameImages[i];
                if (img.IsHighPriorityLoad)
                    highPriorityItemsStillLoading++;
                if (img.IsCurrentlyLoading) {
                    LoadingImageCount++;
                    inProgressWWW--;
                } else if (img.IsHighPriorityLoad)
                    highPriorityItemsToLoad++;
            }
            // The second pass removes finished loads and starts new ones. While any high-priority
            // image is waiting, only high-priority images may start. Normal images can take the
            // remaining slots once that count reaches 0.
            for (int i = 0; i < GameImage.LoadingGameImages.Count; i++) {
                img = GameImage.LoadingGameImages[i];

                // CheckLoad runs again inside, so an image that finishes between the two checks is
                // still removed. An image is removed at most once per pass, since the loop moves
                // on right after removing it.
                if (img.IsCurrentlyLoading || img.CheckLoad()) {
                    if (img.CheckLoad()) {
                        GameImage.LoadingGameImages.RemoveAt( i ); i--; continue;
                    }
                } else if (inProgressWWW > 0 && (highPriorityItemsToLoad <= 0 || img.IsHighPriorityLoad)) {
                    // Budget and counters change only when StartLoading reports success. A refused
                    // start leaves the slot free for a later image in this pass.
                    if (img.StartLoading()) {
                        inProgressWWW--;
                        LoadingImageCount++;
                        if (img.IsHighPriorityLoad)
                            highPriorityItemsToLoad--;
                    }
                }
                
                // Failed or null-file images are dropped from the list, so they are never retried
                // here.
                if (img.FailedToLoad || img.Data.IsNullFile) {
                    GameImage.LoadingGameImages.RemoveAt( i ); i--; continue;
                }
            }
        }
        // This counts high-priority images seen at the start of the pass, including those that
        // finished and were removed during it.
        LoadingHighPriorityItems = highPriorityItemsStillLoading;

        if (IsUILess == false) {
            //streaming. Oh man...
            bool shouldMusicBeRunning = false;
            // Music is torn down when disabled, on a dedicated server, or when the music table is
            // missing.
            if (this.GameSettings.DisableMusic || this.ProcessMode == global::ProcessMode.MultiplayerServer || MusicTypeData.Lookup == null || shouldMusicBeRunning ) {
                if (currentMusic != null) {
                    currentMusic.Destroy();
                    currentMusic = null;
                }
            } else {
                bool paused = false;
                int currentMusicTrackIndex = 0;
                // Track choice by priority: a cutscene override (a case-insensitive enum parse, so
                // an unknown name throws), then the title theme, then the chunk's music and track
                // index, then the world-map theme. If none applies, currentMusicTypeData keeps its
                // value from the previous call.
                if (Cutscene.CurrentScene != null && Cutscene.CurrentScene.CurrentSegment != null && Cutscene.CurrentScene.CurrentSegment.OverrideMusicTrackName != null && Cutscene.CurrentScene.CurrentSegment.OverrideMusicTrackName != "")
                    currentMusicTypeData = MusicTypeData.Lookup[(int)Enum.Parse( typeof( MusicType ), Cutscene.CurrentScene.CurrentSegment.OverrideMusicTrackName, true )];
                else if (this.RunStatus == global::RunStatus.GameStart)
                    currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.TitleTheme];
                else if (this.LocalPlayerAccount != null && this.LocalPlayerAccount.CurrentlyControlledEntity != null) {
                    if (this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null) { //has a chunk! So in the world as normal
                        currentMusicTypeData = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.MusicForChunk;
                        currentMusicTrackIndex = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.MusicTrackIndexForChunk;
                        paused = LocalPlayerAccount.IsThisPlayerPaused;
                    } else if (this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null &&
                             this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly) { //on the overworld map some other place!
                        currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.WorldMap];
                        paused = LocalPlayerAccount.IsThisPlayerPaused;
                    }
                }
                // The deadline from PauseMusicForDuration overrides any other state and forces a
                // pause.
                if (DateTime.Now < MusicPausedUntil ) paused = true;
                if (currentMusicTypeData != null) {
                    // The current track is replaced when it has finished or when the chosen music
                    // type differs. A finished track is restarted on a later call.
                    if (currentMusic != null)
                        if (currentMusic.HasFinishedPlaying || currentMusic.MusicType != currentMusicTypeData.Type) {
                            currentMusic.Destroy();
                            currentMusic = null;
                        }
                    if (currentMusic == null && currentMusicTypeData.Type != MusicType.None) {
                        if (currentMusicTypeData.MusicList.Count > 0) {
                            string fileToPlay = "";
                            // An out-of-range track index falls back to the first entry of the
                            // list.
                            if (currentMusicTrackIndex >= 0 && currentMusicTrackIndex < currentMusicTypeData.MusicList.Count)
                                fileToPlay = currentMusicTypeData.MusicList[currentMusicTrackIndex];
                            else
                                fileToPlay = currentMusicTypeData.MusicList[0];
                            // If the request limit is reached, no track is created now. The next
                            // call tries again because currentMusic stays null.
                            if (Game.Instance.inProgressWWWCount < MAX_INPROGRESS_WWW)
                                this.currentMusic = new GameMusic( fileToPlay, currentMusicTypeData.Type, 0.2f, 0.005f );
                        }
                    }
                    // The track plays only when no multi-stage process is running and nothing has
                    // paused it. Otherwise it pauses, using 0.2 as the Pause argument.
                    if (currentMusic != null) {
                        if (Instance.CurrentMultiStageProcess == MultiStageProcessType.None && !paused)
                            currentMusic.EnsurePlaying();
                        else
                            currentMusic.Pause( 0.2f );
                    }
                }
            }
        }
        //ambient sound
        if (IsUILess == false) {
            Chunk activeChunk = this.GetChunkOfAudioVisualRelevance( true );
            // The conditions are checked left to right and stop at the first true one.
            // EnsureAmbientTrackPlaying therefore runs only when sound is on, the mode is not
            // server, and a chunk with a region exists, and it can still run at the title screen.
            // The ambient track is destroyed if any condition holds.
            if (this.GameSettings.DisableSound || this.ProcessMode == global::ProcessMode.MultiplayerServer || activeChunk == null || activeChunk.Region == null || activeChunk.Region.WeatherTypeData.EnsureAmbientTrackPlaying( activeChunk, 1f, false ) == false || Game.Instance.RunStatus == RunStatus.GameStart ) {
                if (currentAmbientTrack != null) {
                    currentAmbientTrack.Destroy();
                    currentAmbientTrack = null;
                }
            }
        }
        // While updates are queued or one is downloading, the progress window is shown and
        // downloading continues.
        if (Game.Instance.UpdatesToDownload.Count > 0 || Game.Instance.UpdateWWW != null) {
            if (UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame == false)
                UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
            Game.Instance.StartDownloadingNextUpdate();
        } else if (Game.Instance.DownloadedUpdates.Count > 0) {
            //done downloading, but unable to install
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
            // Downloaded but uninstalled updates hide the window but still call
            // StartDownloadingNextUpdate every frame.
            Game.Instance.StartDownloadingNextUpdate();
        } else {
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
        }
    }

    public void PingHandling() {
        
    }

    public void SetRunStatus( RunStatus Status ) {
        RunStatus oldValue = this.RunStatus;
        this.RunStatus = Status;
    }
    
    /// <summary>
    /// Runs one simulation cycle. The cutscene is processed first. The simulation then steps when
    /// the game is running, paused or a dedicated server, and the world is loaded. Finally, a
    /// pending pause request is applied.
    /// </summary>
    private void RunNextCycle( bool DoRendering ) { 
        // A frozen loop skips cutscene processing as well as the simulation step.
        if (FreezeGameLoop) {
            return;
        }
        Cutscene.ProcessSimForCurrentCutscene();
        if (( this.RunStatus == RunStatus.Running || this.RunStatus == RunStatus.Paused || this.ProcessMode == global::ProcessMode.MultiplayerServer )&& World.Instance.GetIsLoaded()) {
            // When ProcessSimStep returns true, the method returns early. A pending IsPausing
            // request then waits until a cycle where the step returns false.
            if (this.ProcessSimStep()) {
                return;
            }
        }

        // A pause request becomes RunStatus.Paused only after the cycle's simulation step has run.
        if (this.IsPausing) {
            this.IsPausing = false;
            this.SetRunStatus( RunStatus.Paused );
        }
    }
}
