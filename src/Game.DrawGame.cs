/*
 * Renders one frame: the scene, the HUD and the overlays. When the asset-wait flag is set, nothing
 * is drawn except the last cross-chunk effect's render variables; the frame counts toward ending
 * the wait. Otherwise the IsRendering flag and a try/finally guard one pass through four stages:
 * cutscene or menu background, then either the no-chunk fallback or the full chunk pipeline, then
 * the text-interjection dialogue, then the controls hint. The chunk pipeline goes lighting prep,
 * sky, parallax backdrops, entities, tiles, effects, weather, black bars, lights, debug overlays
 * and the ability bar. Renderer flags (UseMiddlingLightingModel, UseDiffuseOffset, DiffuseOffsets)
 * and IsAnySkyTileVisible carry state between steps and into the next frame, so the step order
 * matters.
 */
using System;
using UnityEngine;

public partial class Game {
    /// <summary>
    /// Called once per frame. It reads and writes many Game fields: viewport, menu fade alpha,
    /// interjection counters and sky visibility. Several branches assume LocalPlayerAccount and its
    /// CurrentlyControlledEntity are set whenever a chunk is being drawn or the run is past
    /// GameStart.
    /// </summary>
    public void DrawGame() {
        // Cleared at the start of every frame and set back to true only when the ability bar is
        // drawn. Every early return therefore leaves it false: the asset wait, a re-entrant call,
        // a cutscene, initial class selection, or a frame with no chunk.
        ChunkNonGUIHUD.IsDisplayingStats = false;

        // Asset-wait mode draws nothing. It only re-applies the last cross-chunk effect's render
        // variables each frame. It ends once RemainingItems has read zero on more than 30 calls.
        // The count is zeroed only when the wait ends, so frames where items remain do not reset
        // it.
        if (WaitUntilAllAssetsAreLoadedBeforeTryingToDraw && !IsCrossChunkEffectExit) {
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
            if (Instance.RemainingItems == 0) {
                // Example: the counter climbs 1, 2, … on each call that finds nothing remaining.
                // On the 31st such call it exceeds 30, and the flag and counter are both cleared,
                // so the next frame takes the normal drawing path.
                WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount++;
                if (WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount > 30) {
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
                }
            }
        } else {
            //diagnostics
            UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle++;
            // This counter steps up by one per frame and wraps back to 1 once it passes
            // Debug_NumberOfDrawImageCallsLastCycle. For example, with that value at 50 it cycles
            // 1..50 across frames. The compare happens before LastCycle is zeroed for this frame's
            // counting.
            if (UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle > UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle)
                UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle = 1;
            // Both per-cycle tallies restart at zero before any drawing is issued, so they
            // describe only the draws made after this point in the frame.
            UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle = 0;
            UnityRenderer.Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

            //check for mid-render, though in theory this is not needed since we should be single-threaded
            if (IsRendering) return;

            // Before drawing starts, an account whose entity is still in the just-created
            // intermediate state asks for a new character selection. The menu's disallow check is
            // what keeps this from queuing a fresh request every frame.
            if (Instance.RunStatus != RunStatus.GameStart && LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null) {
                if (LocalPlayerAccount.CurrentlyControlledEntity.TypeData.FinalType == GameEntityType.PlayerJustCreatedAccountIntermediateState) {
                    if (!PickNewCharacterMenu.Instance.GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter()) {
                        // The request targets the controlled entity's PrimaryKeyID.
                        // IsWaitingOnChoicesFromServer is set right after queuing so the picker
                        // knows a reply is pending.
                        QueuedAbilityUse quse = QueuedAbilityUse.Create(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartNewCharacterSelection));
                        Instance.QueueAbilityUse(quse);
                        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;
                    }
                }
            }

            // Set here and cleared only in the finally at the end. Every return inside the try,
            // such as the cutscene return, and any thrown exception still reset it.
            IsRendering = true;
            // Everything from here on draws inside the try, so IsRendering is always released
            // whatever path the frame takes.
            try {
                // A running cutscene replaces the whole frame: world, HUD and dialogue are all
                // skipped. The return still goes through the finally, but it leaves
                // UseDiffuseOffset as it was rather than resetting it at the end.
                if (Cutscene.CurrentScene != null) {
                    Cutscene.DrawCutscene(renderer);
                    DrawLetterboxing(true);
                    return;
                }

                // Draws a dark horizontal band across the screen's vertical middle while the
                // character picker is due to draw. Example: with ActualHeight 1080, yCenter is
                // 540. The band runs from x −10 to ActualWidth + 10 so no gap shows at either
                // edge.
                if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame) {
                    int yCenter = ActualHeight / 2;
                    renderer.DrawLineHorizontal(-10, ActualWidth + 10, yCenter, yCenter + 10, ColorMath.BlackThreeQuartersA, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                }

                // A null chunk sends the frame to the world-map / character-creation fallback
                // further down. A non-null chunk goes through the full chunk pipeline.
                Chunk audioVisualChunk = GetChunkOfAudioVisualRelevance(true);
                if (audioVisualChunk != null) {
                    // Assumes that whenever a chunk is returned, the local account has a
                    // controlled entity, because its location is read without a null check.
                    GameEntity ControlledEntity = LocalPlayerAccount.CurrentlyControlledEntity;

                    // Recentres the camera when the controlled entity drifts out of the viewport.
                    // Horizontally it must stay 32 px inside both edges. Vertically it may sit up
                    // to 200 px above the top but not below the bottom. Example: ViewportX 1000,
                    // ViewportWidth 1280 means X must stay within 1032..2248.
                    if (ControlledEntity.CurrentLocation.X - 32 < ViewportX ||
                        ControlledEntity.CurrentLocation.X + 32 > ViewportX + ViewportWidth ||
                        ControlledEntity.CurrentLocation.Y + 200 < ViewportY ||
                        ControlledEntity.CurrentLocation.Y > ViewportY + ViewportHeight)
                        CenterOnDirectlyControlledEntity();
                    // Runs after any recentring, so every later use of ViewportX/Y,
                    // RectForViewport and the tile range sees this frame's camera.
                    RecalculateViewport(audioVisualChunk);
                } else RecalculateViewport(null);

                #region MainMenuBackground
                // The menu background needs all of these: the run is at GameStart, no loading
                // window is up, no multi-stage process is running, the layer images are loaded,
                // and RemainingItems is zero or less. If any of them fails, the else branch zeroes
                // MainMenuImageAlpha so the logos fade in again from nothing next time.
                if (Instance.RunStatus == RunStatus.GameStart && !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame && Instance.CurrentMultiStageProcess == MultiStageProcessType.None &&
                    !imgMainMenuLayer1.CheckIfNeedsToLoad() && !imgMainMenuLayer2.CheckIfNeedsToLoad() && !imgMainMenuLayer2.CheckIfNeedsToLoad() && !imgMainMenuLayer3.CheckIfNeedsToLoad() &&
                    Instance.RemainingItems <= 0 && Instance.CurrentMultiStageProcess == MultiStageProcessType.None) {

                    // The logo fade rises by 0.5 per second of GameDeltaTime, reaching 1 after two
                    // seconds of menu frames. It is not capped here.
                    MainMenuImageAlpha += Instance.GameDeltaTime * 0.5f;
                    // Draws whatever sky was last left in SkyTypeData.CurrentSkyTypeData. The
                    // chunk pipeline sets or clears that sky, so the menu may show the previous
                    // chunk's sky or none.
                    if (SkyTypeData.CurrentSkyTypeData != null)
                        SkyTypeData.CurrentSkyTypeData.Render(renderer);

                    //screen-width draws
                    renderer.DrawImage(imgMainMenuLayer4,
                        0, ActualHeight - 730,
                        ColorMath.AlmostWhite,
                        ShaderType.Normal, 0f, 0f,
                        false, false,
                        MainMenuImageLayer4UVX,
                        0f, Instance.ActualWidth, imgMainMenuLayer4.ImageHeight, false,
                        UVUseType.ExtendedTiled,
                        DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    // Each menu strip is drawn full screen-width with ExtendedTiled UVs, scrolled
                    // by its own UVX field, and placed a fixed distance up from the bottom. With
                    // ActualHeight 1080, layer 4's top is at y 350, layer 3 at 380, layer 2 at 410
                    // and layer 1 at 570.
                    renderer.DrawImage(imgMainMenuLayer3,
                        0, ActualHeight - 700,
                        ColorMath.AlmostWhite,
                        ShaderType.Normal, 0f, 0f,
                        false, false,
                        MainMenuImageLayer3UVX,
                        0f, Instance.ActualWidth, imgMainMenuLayer3.ImageHeight, false,
                        UVUseType.ExtendedTiled,
                        DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    renderer.DrawImage(imgMainMenuLayer2,
                        0, ActualHeight - 670,
                        ColorMath.AlmostWhite,
                        ShaderType.Normal, 
                        0f, 0f,
                        false, false,
                        MainMenuImageLayer2UVX,
                        0f, Instance.ActualWidth, imgMainMenuLayer2.ImageHeight, false,
                        UVUseType.ExtendedTiled,
                        DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    renderer.DrawImage(imgMainMenuLayer1,
                        0, ActualHeight - 510,
                        ColorMath.AlmostWhite,
                        ShaderType.Normal,
                        0f, 0f,
                        false, false,
                        MainMenuImageLayer1UVX,
                        0f, Instance.ActualWidth, imgMainMenuLayer1.ImageHeight, false,
                        UVUseType.ExtendedTiled,
                        DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);

                    // The game logo is hidden while the main menu window itself is drawn. Its x
                    // centres a 400-px-wide image: for ActualWidth 1920, (1920 − 400) / 2 = 760.
                    // Integer division happens before the float cast, so odd remainders are
                    // dropped.
                    if (!MainMenu.Instance.ShouldBeDrawnNextGUIFrame)
                        Instance.renderer.DrawImage(gameLogo,
                                    Mathf.RoundToInt((float)((Instance.ActualWidth - 400) / 2)), 10,
                                    ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha),
                                    ShaderType.Normal, 0, 0,
                                    DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    // The second logo always draws during the menu background, at x 5 and 160 px
                    // above the screen bottom. It uses the same fading alpha as the game logo.
                    Instance.renderer.DrawImage(zenmevelLogo,
                                5, Instance.ActualHeight - 160,
                                ColorMath.FromAlphaAndColor(ColorMath.White, MainMenuImageAlpha),
                                ShaderType.Normal, 0, 0,
                                DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                } else MainMenuImageAlpha = 0;
                #endregion

                #region HUD Nonsim Floating Texts
                // HUD floating texts are drawn every frame whether or not there is a chunk, with
                // no viewport culling.
                for (int i = 0; i < HUDNonSimFloatingTexts.Count; i++) {
                    NonSimFloatingText nsft = HUDNonSimFloatingTexts[i];
                    nsft.Render(renderer);
                }
                #endregion HUD Nonsim Floating Texts

                // These hold the viewport's right and bottom edges. The sky setup subtracts the
                // width and height back out, so it receives ViewportX and ViewportY.
                int viewportX2 = ViewportX + ViewportWidth;
                int viewportY2 = ViewportY + ViewportHeight;

                bool shouldDrawMapOverlayOnTop = false;

                // With no chunk to show, the choice depends on the run state. At GameStart nothing
                // more is drawn. Otherwise: a player on the world map, or one with a pending
                // cross-chunk effect, gets the world map. Failing that, once no ability uses are
                // queued, a new request is made.
                if (audioVisualChunk == null) {
                    if (Instance.RunStatus != RunStatus.GameStart) {
                        // IsOnWorldMap_DoNotSetDirectly is only read here. It is the first reason
                        // to draw the map.
                        if (LocalPlayerAccount.CurrentlyControlledEntity != null && LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly) {
                            DrawWorldMap();
                        } else if (QueuedCrossChunkEffects.Count > 0) {
                            //no chunk right now, but soon to be one with a chunk, so draw the world map, as not to show them the mainmenu
                            DrawWorldMap();
                        } else if (!GetHasQueuedAbilityUses()) {
                            // An existing entity is sent toward the world map chunk. The
                            // surrounding no-queued-abilities check means the exit request is not
                            // queued again on every frame while an earlier one is still pending.
                            if (LocalPlayerAccount.CurrentlyControlledEntity != null) {
                                //trigger a switch to the world map
                                LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true);
                            } else {
                                // Shown only when there is no controlled entity. The text sits at
                                // VIEWPORT_SCROLL_CUTOFF on both axes in screen units.
                                renderer.DrawSpriteText("Debug:WouldDrawWorldMapButNotOnWorldMap", VIEWPORT_SCROLL_CUTOFF, VIEWPORT_SCROLL_CUTOFF, 40f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);

                                //if there's no player, we need to trigger the start of new character creation
                                if (Instance.LocalPlayerAccount != null && Instance.LocalPlayerAccount.CurrentlyControlledEntity == null && ProcessMode == ProcessMode.SinglePlayer) {
                                    //create the default new intro party member, that will then trigger the whole new character creation process
                                    Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
                                    // Same request as the one at the top of the frame, but this
                                    // one also carries the last time period and gender chosen in
                                    // GameSettings. The newly assigned intermediate entity
                                    // supplies the PrimaryKeyID.
                                    if (!PickNewCharacterMenu.Instance.GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter()) {
                                        QueuedAbilityUse quse = QueuedAbilityUse.Create(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartNewCharacterSelection));
                                        quse.TargetTimePeriod = Instance.GameSettings.LastRequestedCharacterSelectTimePeriod;
                                        quse.TargetGenderOrdinal = Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal;
                                        Instance.QueueAbilityUse(quse);
                                        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // Credits roll only on the final boss node after HasDemonaicaBeenKilled is
                    // set. Both scroll columns advance 15 units per second of GameDeltaTime; for
                    // example, after 4 seconds each has moved 60.
                    bool showedCredits = false;
                    if (World.Instance.HasDemonaicaBeenKilled) {
                        if (audioVisualChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.OverlordKeepOverlordBoss3) {
                            MainMenu.Instance.RenderCredits(renderer);
                            showedCredits = true;
                            MainMenu.Instance.rightColScrollProgress += Instance.GameDeltaTime * 15f;
                            MainMenu.Instance.leftColScrollProgress += Instance.GameDeltaTime * 15f;
                        }
                    }
                    // On any other frame the credit scroll is zeroed, so a later visit to that
                    // node starts the credits from the top.
                    if (!showedCredits) {
                        MainMenu.Instance.leftColScrollProgress = 0;
                        MainMenu.Instance.rightColScrollProgress = 0;
                    }

                    shouldDrawMapOverlayOnTop = Instance.RunStatus != RunStatus.GameStart;

                    // During initial character creation the whole chunk, including lighting prep,
                    // sky, tiles and the ability bar, is skipped. Only the dialogue and controls
                    // steps below still run.
                    if (MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame && MageClassSelectionWindow.Instance.IsForInitialCharacterCreation) {
                        //if they are in the initial character creation screen, we don't want to draw the map at all
                    } else {
                        // Set to true on every chunk frame, so the lighting-preparation block
                        // under it always runs here.
                        renderer.UseMiddlingLightingModel = true;

                        // RectForViewport is the world-space view. The steps below use it for
                        // culling entities, effects and text, for sky-tile visibility and for the
                        // black-bar sizes.
                        ZenmevelRectangle RectForViewport = GetViewportRectangle();

                        #region Lighting Preparation
                        // LastHighestSkyTileY ends as the largest Bottom among tiles that are
                        // empty for sky purposes, and never below its start value. Outdoors it
                        // starts at 0; interiors start at the chunk's pixel height, so only a tile
                        // reaching past that could raise it. Example: sky-empty tiles whose
                        // bottoms are 64, 128 and 320 leave it at 320.
                        audioVisualChunk.LastHighestSkyTileY = 0;
                        if (audioVisualChunk.Metadata.DungeonNode.IsInterior)
                            audioVisualChunk.LastHighestSkyTileY = audioVisualChunk.CurrentHeightInPixels;
                        if (renderer.UseMiddlingLightingModel) {
                            // This scan covers every tile in the chunk, not just the culled
                            // visible range, so its cost grows with chunk size.
                            for (int r = 0; r < audioVisualChunk.CurrentHeightInTiles; r++) {
                                for (int c = 0; c < audioVisualChunk.CurrentWidthInTiles; c++) {
                                    Tile tile = audioVisualChunk.Tiles[r][c];

                                    if (tile.BoundsInWorldCoordinates.Bottom > audioVisualChunk.LastHighestSkyTileY &&
                                        tile.GetIsEmptyForSkyPurposes())
                                        audioVisualChunk.LastHighestSkyTileY = tile.BoundsInWorldCoordinates.Bottom;
                                }
                            }

                            // Light decays by 1.0 per second. At 60 fps that is about 0.0167 per
                            // frame, so an amount of 0.5 fades out in half a second. It is clamped
                            // so it never goes negative.
                            float factor = 1f * Instance.GameDeltaTime;

                            for (int i = 0; i < audioVisualChunk.GameEntities.Count; i++) {
                                GameEntity ge = audioVisualChunk.GameEntities[i];

                                // A child copies its parent's current light and is marked lit. It
                                // copies whatever value the parent holds at that moment, so if the
                                // parent comes later in GameEntities, the child gets the parent's
                                // value before this frame's decay.
                                if (ge.ParentEntity != null) {
                                    ge.HasBeenLitThisFrame = true;
                                    ge.CurrentLightAmount = ge.ParentEntity.CurrentLightAmount;
                                } else {
                                    // Root entities start the frame unlit. Their light amount only
                                    // decays here; nothing in this method raises it.
                                    ge.HasBeenLitThisFrame = false;

                                    if (ge.CurrentLightAmount > 0.0f) {
                                        ge.CurrentLightAmount -= factor;
                                        if (ge.CurrentLightAmount < 0f)
                                            ge.CurrentLightAmount = 0f;
                                    }
                                }
                            }
                        }
                        #endregion  Lighting Preparation

                        #region Chunk Basics
                        int chunkHeightPixels = audioVisualChunk.CurrentHeightInPixels;
                        // typeData controls the sky and parallax decisions below. It is forced to
                        // null for the two interior test nodes, which turns off the sky, parallax
                        // backdrops and the "always bright" test.
                        SkyTypeData typeData = audioVisualChunk.Region.SkyTypeData;
                        if (audioVisualChunk.Metadata != null &&
                            (audioVisualChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 ||
                             audioVisualChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2)) typeData = null; //no skies in the interior test chunk

                        // The visible tile range uses TileCullingDistance as the tile size. It
                        // keeps one tile of margin on the left/top and 128 px on the right/bottom.
                        // Example: with size 64, ViewportX 1000 and width 1280, the first column
                        // is 936 / 64 = 14 and the last (exclusive) is 2408 / 64 = 37.
                        int newFirstTixeX = (ViewportX - TileCullingDistance) / TileCullingDistance;
                        // Integer division truncates toward zero, so a view near the left edge can
                        // give a negative index. For example, (−50 − 64) / 64 = −1, which is
                        // clamped to 0.
                        if (newFirstTixeX < 0) newFirstTixeX = 0;
                        int newFirstTileY = (ViewportY - TileCullingDistance) / TileCullingDistance;
                        if (newFirstTileY < 0) newFirstTileY = 0;

                        int newLastTileXExclusive = (ViewportX + ViewportWidth + 128) / TileCullingDistance;
                        // The upper bounds are clamped to the chunk size. The lower bounds are not
                        // clamped from above, so a view entirely past the chunk gives first ≥ last
                        // and the tile loops simply do nothing.
                        if (newLastTileXExclusive > audioVisualChunk.CurrentWidthInTiles)
                            newLastTileXExclusive = audioVisualChunk.CurrentWidthInTiles;
                        int newLastTileYExclusive = (ViewportY + ViewportHeight + 128) / TileCullingDistance;
                        if (newLastTileYExclusive > audioVisualChunk.CurrentHeightInTiles)
                            newLastTileYExclusive = audioVisualChunk.CurrentHeightInTiles;

                        // Stays −1 unless debug output is on. Only the debug block below computes
                        // the tile under the mouse.
                        int cursorTileY = -1;
                        int cursorTileX = -1;

                        // In debug mode, every tile's render-call flags are cleared before the
                        // tiles draw this frame, so the flags reflect only this frame.
                        if (DebugOutputOn) {
                            for (int r = 0; r < audioVisualChunk.CurrentHeightInTiles; r++) {
                                for (int c = 0; c < audioVisualChunk.CurrentWidthInTiles; c++) {
                                    audioVisualChunk.Tiles[r][c].DebugClearHasHadRenderCallFlags();
                                }
                            }

                            cursorTileY = ZenmevelMouseInput.Instance.WorldPoint.Y / TileCullingDistance;
                            cursorTileX = ZenmevelMouseInput.Instance.WorldPoint.X / TileCullingDistance;
                            // DebugTileWithMouseCursorOverIt is assigned only when the mouse's
                            // tile lies inside the grid. The Tiles[0].Length > 0 test guards the
                            // column bound on an empty first row; otherwise the previous value is
                            // kept.
                            if (cursorTileY >= 0 && cursorTileY < audioVisualChunk.Tiles.Length &&
                                cursorTileX >= 0 && audioVisualChunk.Tiles[0].Length > 0 && cursorTileX < audioVisualChunk.Tiles[0].Length) {
                                DebugTileWithMouseCursorOverIt = audioVisualChunk.Tiles[cursorTileY][cursorTileX];
                            }
                        }

                        // Time of day and season feed both the sky setup and the daylight offset
                        // below.
                        float timeOfDay = World.Instance.CurrentTimeOfDay;
                        int season = World.Instance.CurrentSeason;
                        // IsAnySkyTileVisible was written by the previous frame's tile pass, so
                        // this decision and the parallax one lag one frame behind.
                        if (typeData != null &&
                            IsAnySkyTileVisible) {
                            typeData.SetRenderVariables(audioVisualChunk.Region.WeatherTypeData.IsBlowingToLeft,
                                                        audioVisualChunk.Region.RegionPrimaryKeyID,
                                                        viewportX2 - ViewportWidth,
                                                        viewportY2 - ViewportHeight,
                                                        audioVisualChunk.CurrentWidthInPixels,
                                                        audioVisualChunk.CurrentHeightInPixels,
                                                        timeOfDay,
                                                        season);
                        } else {
                            //no sky to draw right now, make sure to clear this out
                            SkyTypeData.CurrentSkyTypeData = null;
                        }

                        //for now this is ground level chunks only.  Technically it would apply to anywhere not
                        //in full light, but since caverns and such are all really chill, the only one that should
                        //be affected for now is the Ground Level
                        if (audioVisualChunk.GetIsGroundLevelChunk() &&
                            (typeData == null || !typeData.IsAlwaysBright || typeData.IsAlwaysDark)) {
                            // The daylight level goes from 0 to 1 over sunrise, from 1 to 0 over
                            // sunset, is 0 at night and 1 in full day. It is then inverted and
                            // scaled by 0.3. Example: sunrise 6 to 8, time 7 gives 1 − 1/2 = 0.5,
                            // inverted 0.5, so the offset is 0.15. Night gives 0.3. Midday gives
                            // 0, which turns the offset off.
                            float sunriseStart = SkyTypeData.SunriseStart(season);
                            float sunriseEnd = SkyTypeData.SunriseEnd(season);
                            float sunsetStart = SkyTypeData.SunsetStart(season);
                            float sunsetEnd = SkyTypeData.SunsetEnd(season);
                            float val = 1f;
                            if (timeOfDay >= sunriseStart && timeOfDay <= sunriseEnd)
                                val = 1f - ((sunriseEnd - timeOfDay) / (sunriseEnd - sunriseStart));
                            else if (timeOfDay >= sunsetStart && timeOfDay <= sunsetEnd)
                                val = (sunsetEnd - timeOfDay) / (sunsetEnd - sunsetStart);
                            else if (timeOfDay < sunriseEnd || timeOfDay > sunsetStart)
                                val = 0f;
                            if (val < 0f) val = 0f;
                            else if (val > 1f) val = 1f;
                            val = 1f - val;

                            if (val > 0f) {
                                val *= 0.3f;
                                if (val > 0f) {
                                    // The remaining darkness becomes a grey DiffuseOffsets colour
                                    // with equal R, G and B. It stays on the renderer until it is
                                    // turned off again after the debug overlays.
                                    renderer.UseDiffuseOffset = true;
                                    renderer.DiffuseOffsets = new Color(val, val, val);
                                } else
                                    renderer.UseDiffuseOffset = false;
                            } else
                                renderer.UseDiffuseOffset = false;
                        } else
                            renderer.UseDiffuseOffset = false;
                        #endregion Chunk Basics

                        #region Backdrop and Parallax
                        // Backdrops, whether parallax or the menu strips, need a sky tile visible
                        // last frame, an exterior node, parallax not disabled in settings, and a
                        // sky type.
                        bool drawParallaxFriendlyBackdropStuff = IsAnySkyTileVisible &&
                                                      !audioVisualChunk.Metadata.DungeonNode.IsInterior &&
                                                      !GameSettings.DisableParallaxBackgrounds &&
                                                      typeData != null;
                        int startDrawingBackdropArtAt = PointToCursor(0, audioVisualChunk.LastHighestSkyTileY + TileCullingDistance).Y;
                        // The backdrops are bottom-aligned to the screen: each one's top is placed
                        // at ActualHeight minus its own image height.
                        startDrawingBackdropArtAt = Instance.ActualHeight;
                        //draw the backdrop
                        if (drawParallaxFriendlyBackdropStuff && audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop3 != null) {
                            // Horizontal scroll is proportional to the camera centre times the
                            // layer's factor. Example: centre 5000 with factor 0.1 gives uvX −500.
                            // A smaller factor moves the texture less per pixel of camera travel.
                            // Layers 3, 2 and 1 each use their own factor.
                            float uvX = -ViewportCenterX * audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop3ParallaxFactorX;

                            int y = startDrawingBackdropArtAt - audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop3.ImageHeight;

                            int startDrawingBackdropArtAt2 = y;
                            renderer.DrawImage(audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop3,
                                0, startDrawingBackdropArtAt2, ColorMath.AlmostWhite,
                                ShaderType.Normal, 0f, 0f,
                                false, false,
                                uvX, 0f, Instance.ActualWidth, audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop3.ImageHeight, false,
                                UVUseType.ExtendedTiled,
                                DrawFrom.UpperLeftScreen, DrawLayer.Parallax3);
                        }
                        if (drawParallaxFriendlyBackdropStuff && audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop2 != null) {
                            float uvX = -ViewportCenterX * audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop2ParallaxFactorX;

                            int y = startDrawingBackdropArtAt - audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop2.ImageHeight;

                            int startDrawingBackdropArtAt2 = y;
                            renderer.DrawImage(audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop2,
                                0, startDrawingBackdropArtAt2, ColorMath.AlmostWhite,
                                ShaderType.Normal, 0f, 0f,
                                false, false,
                                uvX, 0f, Instance.ActualWidth, audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop2.ImageHeight, false,
                                UVUseType.ExtendedTiled,
                                DrawFrom.UpperLeftScreen, DrawLayer.Parallax2);
                        }
                        
                        // Backdrop threats are drawn even when the parallax backdrops are off.
                        // Each one is centred on its screen point by subtracting half the sprite
                        // size. A threat whose image has not loaded is skipped and tried again
                        // next frame.
                        for (int i = 0; i < audioVisualChunk.MacrogameEnvironmentalThreats.Count; i++) {
                                ChunkEnvironmentalThreatData cetd = audioVisualChunk.MacrogameEnvironmentalThreats[i];
                                if (!cetd.Threat.TypeData.ShouldBeDrawnInChunkBackdrop)
                                    continue;
                                ZenmevelPoint nsyPoint = audioVisualChunk.GetScreenPointForBackgroundThreat(cetd, RectForViewport);
                                IGameImage gi = cetd.Threat.TypeData.Animator.Image;
                                if (gi.CheckIfNeedsToLoad()) continue;
                                renderer.DrawImage(gi,
                                    nsyPoint.X - gi.SpriteHalfWidth, nsyPoint.Y - gi.SpriteHalfHeight,
                                    DrawFrom.UpperLeftScreen, DrawLayer.BackgroundEnvironmentalThreats);
                            }

                        //draw the nonsims between the parallax layers
                        for (int i = 0; i < audioVisualChunk.NonSimEffectsBetweenParallax1And2.Count; i++) {
                            // Effects between the parallax layers are drawn without viewport
                            // culling.
                            NonSimEffect nse = audioVisualChunk.NonSimEffectsBetweenParallax1And2[i];

                            nse.Render(renderer, DrawLayer.NonSimEffects_EnvironmentalBackground);
                        }

                        //draw the backdrop
                        if (drawParallaxFriendlyBackdropStuff && audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop1 != null) {
                            float uvX = -ViewportCenterX * audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop1ParallaxFactorX;

                            int y = startDrawingBackdropArtAt - audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop1.ImageHeight;

                            int startDrawingBackdropArtAt2 = y;
                            renderer.DrawImage(audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop1,
                                0, startDrawingBackdropArtAt2, ColorMath.AlmostWhite,
                                ShaderType.Normal, 0f, 0f,
                                false, false,
                                uvX, 0f, Instance.ActualWidth, audioVisualChunk.Region.TypeData.RegionTypeData.Backdrop1.ImageHeight, false,
                                UVUseType.ExtendedTiled,
                                DrawFrom.UpperLeftScreen, DrawLayer.Parallax1);
                        }
                        #endregion Backdrop and Parallax

                        //draw the entities that are below the tiles
                        for (int i = 0; i < audioVisualChunk.GameEntities.Count; i++) {
                            GameEntity ge = audioVisualChunk.GameEntities[i];
                            // Children and extra pieces are skipped here. Children are drawn
                            // through their parent below, so each appears once, next to its
                            // parent.
                            if (ge.ParentEntity != null ||
                                ge.TypeData.IsExtraPiece) continue;//these do not draw at this stage

                            int pointX = ge.CurrentLocation.X + ge.GetMainImageOffsetX();
                            int pointY = ge.CurrentLocation.Y + ge.TypeData.MainImageOffset.Y;
                            // Culling widens the view by each type's own distances: the left bound
                            // by ViewportCullingDistanceEast, the right by West, the top by South
                            // and the bottom by North. Example: X 1000 with East 200 culls
                            // anything whose image point is left of 800.
                            if (pointX < RectForViewport.X - ge.TypeData.ViewportCullingDistanceEast) continue;
                            if (pointX > RectForViewport.Right + ge.TypeData.ViewportCullingDistanceWest) continue;
                            if (pointY < RectForViewport.Y - ge.TypeData.ViewportCullingDistanceSouth) continue;
                            if (pointY > RectForViewport.Bottom + ge.TypeData.ViewportCullingDistanceNorth) continue;

                            // On a multiplayer client, entities that are immune to monster
                            // collisions and carry a nonzero stamp are shown only to the player
                            // whose stamp matches. Example: local SlotOnServer 2 shows stamp 3
                            // (and stamp 0) but hides stamp 1.
                            if (ProcessMode == ProcessMode.MultiplayerClient &&
                                RunStatus != RunStatus.GameStart) {
                                if (ge.TypeData.CollisionProfile.IsImmuneToMonstersForCollisions) {
                                    int immunityStamp = World.Instance.GetStampFromGameEntityID(ge.PrimaryKeyID);
                                    if (immunityStamp != 0 && immunityStamp != Instance.LocalPlayerAccount.SlotOnServer + 1) continue;
                                }
                            }

                            // Children marked DrawsBeforeParent are rendered before the parent;
                            // all other children are rendered after it.
                            if (ge.ChildEntities != null) {
                                for (int j = 0; j < ge.ChildEntities.Count; j++) {
                                    GameEntity child = ge.ChildEntities[j];
                                    if (!child.TypeData.DrawsBeforeParent) continue;
                                    child.Render(renderer);
                                }
                            }

                            ge.Render(renderer);

                            if (ge.ChildEntities != null) {
                                for (int j = 0; j < ge.ChildEntities.Count; j++) {
                                    GameEntity child = ge.ChildEntities[j];
                                    if (child.TypeData.DrawsBeforeParent) continue;
                                    child.Render(renderer);
                                }
                            }
                        }

                        //render the nonsim large debris
                        for (int i = 0; i < audioVisualChunk.CurrentNonSimNonSimLargeDebris.Count; i++) {
                            // Large debris is drawn in full every frame, with no viewport culling.
                            NonSimLargeDebris large = audioVisualChunk.CurrentNonSimNonSimLargeDebris[i];

                            large.Render(renderer);
                        }

                        //draw the tiles
                        {
                            var tiles = audioVisualChunk.Tiles;
                            bool anySkyTileVisible = false;

                            // Only the culled tile range is drawn. Each tile renders every layer
                            // with the shared drawCycleNonSim, the chunk height and the view
                            // rectangle.
                            for (int r = newFirstTileY; r < newLastTileYExclusive; r++) {
                                Tile[] yArray = tiles[r];
                                for (int c = newFirstTixeX; c < newLastTileXExclusive; c++) {
                                    Tile tile = yArray[c];

                                    tile.RenderAllTileLayers(renderer, drawCycleNonSim, chunkHeightPixels, RectForViewport);
                                    // After the first visible sky-empty tile is found, the cheaper
                                    // flag test short-circuits, so IntersectsWith is not called
                                    // for the remaining tiles.
                                    if (tile.GetIsEmptyForSkyPurposes() &&
                                        !anySkyTileVisible &&
                                        RectForViewport.IntersectsWith(tile.BoundsInWorldCoordinates))
                                        anySkyTileVisible = true;
                                }
                            }
                            // Published only after the tile pass. The sky and parallax tests
                            // earlier in the frame therefore used the previous frame's value; the
                            // next frame's sky setup reads this one.
                            IsAnySkyTileVisible = anySkyTileVisible;
                        }

                        //draw the nonsims that are "on the deck", i.e. the background, but above the terrain
                        for (int i = 0; i < audioVisualChunk.NonSimEffectsBackground.Count; i++) {
                            NonSimEffect nse = audioVisualChunk.NonSimEffectsBackground[i];
                            // Effect culling uses one distance for every side. Example: view X
                            // 1000 with distance 150 culls effects whose location is left of 850.
                            // The same test applies to the pre-central and pre-foreground lists,
                            // each drawn to its own DrawLayer.
                            if (nse.CurrentLocation.X < RectForViewport.X - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.X > RectForViewport.Right + nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y < RectForViewport.Y - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y > RectForViewport.Bottom + nse.TypeData.ViewportCullingDistance) continue;
                            nse.Render(renderer, DrawLayer.NonSimEffects_Background);
                        }

                        //draw the nonsims before the central entities
                        for (int i = 0; i < audioVisualChunk.NonSimEffectsPreCentral.Count; i++) {
                            NonSimEffect nse = audioVisualChunk.NonSimEffectsPreCentral[i];
                            if (nse.CurrentLocation.X < RectForViewport.X - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.X > RectForViewport.Right + nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y < RectForViewport.Y - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y > RectForViewport.Bottom + nse.TypeData.ViewportCullingDistance) continue;
                            nse.Render(renderer, DrawLayer.NonSimEffects_PreCenterEntities);
                        }

                        //draw the nonsims before the foreground, i.e. a bit before player is centered
                        for (int i = 0; i < audioVisualChunk.NonSimEffectsPreForeground.Count; i++) {
                            NonSimEffect nse = audioVisualChunk.NonSimEffectsPreForeground[i];
                            if (nse.CurrentLocation.X < RectForViewport.X - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.X > RectForViewport.Right + nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y < RectForViewport.Y - nse.TypeData.ViewportCullingDistance) continue;
                            if (nse.CurrentLocation.Y > RectForViewport.Bottom + nse.TypeData.ViewportCullingDistance) continue;
                            nse.Render(renderer, DrawLayer.NonSimEffects_PreForegroundEntities);
                        }

                        //draw the entity overlays: time-to-live bars, offscreen arrows and name plates
                        for (int i = 0; i < audioVisualChunk.GameEntities.Count; i++) {
                            // Overlays are drawn for every entity in the chunk with no culling.
                            // The time-to-live bar is always requested; the up-arrow appears only
                            // for types that ask for it and whose location is above the view's
                            // top.
                            GameEntity ge = audioVisualChunk.GameEntities[i];

                            ge.RenderTimeToLiveBar(renderer, DrawLayer.PreGUI_IngameHealthBars);
                            if (ge.TypeData.ActorSubData != null && ge.TypeData.ActorSubData.DrawsUpArrowIfOffTopOfScreen && ge.CurrentLocation.Y < RectForViewport.Y)
                                ge.RenderOffscreenLocationIndicator(renderer, DrawLayer.PreGUI_IngameOffscreenEntityArrows);
                            // Name plates are drawn for other players' characters whose actor
                            // collision box overlaps the view, outside GameStart. This assumes a
                            // controlled entity exists, because its key is read directly.
                            if (ge.PlayerCharacterInstanceSubData != null &&
                                RectForViewport.IntersectsWith(ge.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular)) &&
                                Instance.RunStatus != RunStatus.GameStart &&
                                Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID != ge.PrimaryKeyID)
                                ge.RenderNamePlate(renderer);
                        }

                        //draw FLOATING TEXT; round 1
                        for (int i = 0; i < audioVisualChunk.NonSimFloatingTexts.Count; i++) {
                            NonSimFloatingText nsft = audioVisualChunk.NonSimFloatingTexts[i];
                            ZenmevelSize sizeOfText = nsft.GetSize(renderer);

                            // Floating texts are culled using their own measured size as the
                            // margin, so a 200-px-wide text stays drawn until its centre is more
                            // than 200 px past the left or right edge.
                            if (nsft.LocationCenter.x < RectForViewport.X - sizeOfText.Width) continue;
                            if (nsft.LocationCenter.x > RectForViewport.Right + sizeOfText.Width) continue;
                            if (nsft.LocationCenter.y < RectForViewport.Y - sizeOfText.Height) continue;
                            if (nsft.LocationCenter.y > RectForViewport.Bottom + sizeOfText.Height) continue;

                            nsft.Render(renderer);
                        }

                        // Weather is drawn unless the region or metadata is missing, or the node
                        // is the second interior test node.
                        if (audioVisualChunk.Region != null &&
                            audioVisualChunk.Metadata != null &&
                            audioVisualChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.InteriorTesting2)
                            audioVisualChunk.Region.WeatherTypeData.Render(renderer, audioVisualChunk.Region, audioVisualChunk, false);

                        // The wind overlays cover the full screen. The negative camera centre in
                        // their UVs keeps the texture fixed to the world as the view moves, while
                        // each overlay's own UVY field adds a separate vertical scroll.
                        if (audioVisualChunk.Metadata.DungeonNode.IsFreefallNode)
                            renderer.DrawImage(FreefallWind,
                                            0, 0, 
                                            ColorMath.White,
                                            ShaderType.Normal, 0f, 0f,
                                            false, false, -Instance.ViewportCenterX, FreefallWindImageUVY - Instance.ViewportCenterY,
                                            Instance.ActualWidth, Instance.ActualHeight, false,
                                            UVUseType.ExtendedTiled,
                                            DrawFrom.UpperLeftScreen, DrawLayer.Weather_Foreground);
                        if (audioVisualChunk.Metadata.DungeonNode.GetIsActiveTotemBlockadeNode())
                            renderer.DrawImage(TotemBlockadeWind,
                                            0, 0, 
                                            ColorMath.White,
                                            ShaderType.Normal, 0f, 0f,
                                            false, false, -Instance.ViewportCenterX, TotemBlockadeWindImageUVY - Instance.ViewportCenterY,
                                            Instance.ActualWidth, Instance.ActualHeight, false,
                                            UVUseType.ExtendedTiled,
                                            DrawFrom.UpperLeftScreen, DrawLayer.Weather_Foreground);

                        #region Blackspace
                        // Black bars are drawn wherever the view extends past the chunk, but not
                        // at GameStart. Each bar size is halved with >> 1 before being used for
                        // both position and thickness.
                        if (RunStatus != RunStatus.GameStart) {
                            //blackspace above and off to the sides

                            bool isGroundLevelNode = audioVisualChunk.Metadata != null && audioVisualChunk.Metadata.DungeonNode.IsGroundLevel;

                            int topHeight = audioVisualChunk.CurrentHeightInPixels;
                            int currentNormalWidth = audioVisualChunk.CurrentWidthInPixels;
                            int maxLeftHeight = 0;
                            // On ground-level nodes, 128 px on the left is treated as open. That
                            // amount is also taken off the usable width, so the right-edge bar
                            // begins 128 px before the chunk's pixel width.
                            if (isGroundLevelNode) {
                                maxLeftHeight = 128;
                                currentNormalWidth -= maxLeftHeight;
                            }

                            // This is how far the view's bottom goes past the chunk's pixel
                            // height. Example: 40 px past gives a bar at y ActualHeight − 21 with
                            // thickness 22, at the bottom of the screen.
                            int blackAboveThreshold = RectForViewport.Bottom - topHeight;
                            // The usable right edge is converted to a screen x. Any screen width
                            // beyond that point, for example 100 px, gives a bar at x ActualWidth
                            // − 51 with thickness 52.
                            ZenmevelPoint rightPoint = PointToCursor(currentNormalWidth, 0);
                            int blackOnRightScreenSize = ActualWidth - rightPoint.X;

                            if (blackAboveThreshold > 0) {
                                renderer.DrawLineHorizontal(-1, ActualWidth + 1, ActualHeight - (blackAboveThreshold >> 1) - 1, (blackAboveThreshold >> 1) + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }

                            // The top bar is skipped on ground-level and full-light interior
                            // nodes. Elsewhere, a view Y of −60 gives blackOnTop 30, so a bar at y
                            // 29 with thickness 32.
                            if (!isGroundLevelNode &&
                                !audioVisualChunk.Metadata.DungeonNode.IsInteriorFullLightNode) {
                                if (RectForViewport.Y < 0) {
                                    int blackOnTop = (-RectForViewport.Y) >> 1;
                                    renderer.DrawLineHorizontal(-1, ActualWidth + 1, -1 + blackOnTop, blackOnTop + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                }
                            }

                            // Example: on ground level with view X 100, (128 − 100) >> 1 = 14. On
                            // other nodes the threshold is 0, so a view X of −40 gives 20.
                            if (RectForViewport.X < maxLeftHeight) {
                                int blackOnLeft = (maxLeftHeight - RectForViewport.X) >> 1;
                                renderer.DrawLineVertical(-1 + blackOnLeft, -1, ActualHeight + 1, blackOnLeft + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }

                            if (blackOnRightScreenSize > 0) {
                                renderer.DrawLineVertical(ActualWidth - (blackOnRightScreenSize >> 1) - 1, -1, ActualHeight + 1, (blackOnRightScreenSize >> 1) + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }
                        #endregion

                        #region  Light Box
                        if (RunStatus != RunStatus.GameStart) {
                            var tiles = audioVisualChunk.Tiles;

                            // StartLightingPass is called every non-GameStart frame. Light sources
                            // are only added when it reports that a pass should run.
                            Lighting.Instance.StartLightingPass();
                            if (Lighting.Instance.ShouldRunLightingPass) {
                                // backgroundAmount scales only the "background" light bonus.
                                // Ambient starts at 3 and is overwritten by each player processed,
                                // so it only matters inside the player branch.
                                float backgroundAmount = Lighting.Instance.GetDarknessAlpha();
                                int ambient = 3;
                                float lightValue = 0f;

                                LightType lightType = LightType.Normal;
                                Color lightColor = ColorMath.White;
                                for (int i = 0; i < audioVisualChunk.GameEntities.Count; i++) {
                                    GameEntity ge = audioVisualChunk.GameEntities[i];
                                    if (ge == null) continue;

                                    float extraLightValue = ge.CurrentLightIntensity;
                                    float backgroundExtraLightValue = 0f;

                                    // The light type and colour are reloaded from TypeData for
                                    // each entity. That stops a player's violet dim light from
                                    // carrying over to the next entity.
                                    lightType = ge.TypeData.LightType;
                                    lightColor = ge.TypeData.LightColor;

                                    // Testing ghosts get a fixed base of 0.75 plus a 9.25
                                    // background bonus. Example: backgroundAmount 0.4 gives 0.75 +
                                    // 3.7 = 4.45, so a light size of round(180 × 4.45) = 801.
                                    if (ge.IsTestingGhostPlayer) {
                                        extraLightValue = 0.75f;
                                        backgroundExtraLightValue = 9.25f;
                                        lightType = LightType.Dim;
                                    } else if (ge.PlayerCharacterInstanceSubData != null) {
                                        // A player who counts as absent under the most pessimistic
                                        // rule emits no light at all.
                                        if (ge.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForLighting)) continue;

                                        //The only really customized handling; importantly this uses the player's 
                                        //current chunk's light level, not the displayed chunk's, so it's everyone
                                        //doing this.
                                        ambient = ge.CurrentChunk.Region.TypeData.RegionTypeData.LightnessScale;

                                        extraLightValue = 0.75f;

                                        backgroundExtraLightValue = 0.5f;
                                        lightType = LightType.Dim;
                                        lightColor = ColorMath.LightViolet;

                                        // Example: ambient 3 and backgroundAmount 0.4 give a
                                        // background bonus of 0.5 + 1.35 = 1.85, scaled to 0.74.
                                        // The total light is 1.49, so the size is round(180 ×
                                        // 1.49) = 268. The violet colour is brightened by 0.15.
                                        backgroundExtraLightValue += 0.45f * ambient;
                                        lightColor = ColorMath.AdjustBrightness(lightColor, 0.05f * ambient);
                                        // The Awareness_Perk2_0 condition adds another 0.45 before
                                        // scaling and another 0.05 of brightness.
                                        if (ge.GetHasCondition(OngoingConditionType.Awareness_Perk2_0)) {
                                            backgroundExtraLightValue += 0.45f;
                                            lightColor = ColorMath.AdjustBrightness(lightColor, 0.05f);
                                        }
                                    }

                                    // The bonus is scaled by the darkness alpha before being
                                    // added, so at an alpha of zero players fall back to the base
                                    // 0.75.
                                    if (backgroundExtraLightValue > 0f) {
                                        backgroundExtraLightValue *= backgroundAmount;
                                        extraLightValue += backgroundExtraLightValue;
                                    }

                                    // Entities with no positive light are skipped. Light size
                                    // grows linearly at 180 px per unit of light.
                                    if (extraLightValue > 0.0f) {
                                        lightValue = extraLightValue;
                                        ZenmevelPoint foundPoint = ge.CurrentLocation;
                                        // While an explosion spin is active, the light point moves
                                        // left by six times the extra rotation. Example: 10
                                        // degrees shifts it by 60 px.
                                        if (ge.StaticObjectInstanceSubData != null &&
                                            ge.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed != 0)
                                            foundPoint.X -= Mathf.RoundToInt(ge.AdditionalRotationDegrees + ge.AdditionalRotationDegrees + ge.AdditionalRotationDegrees + ge.AdditionalRotationDegrees + ge.AdditionalRotationDegrees + ge.AdditionalRotationDegrees);
                                        //y offset for flying creatures
                                        foundPoint.Y += ge.LastExtraOffsetY;

                                        // The world point, including any flying offset, is turned
                                        // into a screen point. The light is then raised by half
                                        // the type's actor collision height; for example, a height
                                        // of 40 lifts it 20 px.
                                        foundPoint = PointToCursor(foundPoint);
                                        int size = Mathf.RoundToInt(180f * lightValue);

                                        Lighting.Instance.UpdateBrightness(ShaderType.NormalAffectsLighting,
                                            foundPoint.X, foundPoint.Y - (ge.TypeData.BaseCollisionWithActorHeight >> 1),
                                            lightColor, lightType, 0, size);
                                    }
                                }
                            }

                            // The tile-info labels stack at 0, 14 and 28 px below each tile's top:
                            // behaviour type, extended collision type and the skylight marker.
                            // Only the culled visible range is labelled.
                            if (Instance.DebugShowBaseTileLayerInfo) {
                                for (int r = newFirstTileY; r < newLastTileYExclusive; r++) {
                                    Tile[] yArray = tiles[r];

                                    for (int c = newFirstTixeX; c < newLastTileXExclusive; c++) {
                                        Tile tile = yArray[c];

                                        if (tile.BehaviorType != TileBehaviorType.Normal)
                                            renderer.DrawSpriteText(tile.BehaviorType.ToString(), tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates, 12f, ColorMath.Pink, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                        if (tile.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir)
                                            renderer.DrawSpriteText(tile.ExtendedCollisionType.ToString(), tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates + 14, 12f, ColorMath.LightBlue, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                        if (tile.IsSkylight)
                                            renderer.DrawSpriteText("LIGHT", tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates + 28, 12f, ColorMath.LightGreen, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                    }
                                }
                            }

                            // A tile's DebugText is drawn whenever it is non-empty, without any
                            // debug flag. It sits 42 px below the tile's top, under the other
                            // labels.
                            for (int r = newFirstTileY; r < newLastTileYExclusive; r++) {
                                Tile[] yArray = tiles[r];

                                for (int c = newFirstTixeX; c < newLastTileXExclusive; c++) {
                                    Tile tile = yArray[c];

                                    if (tile.DebugText != "")
                                        renderer.DrawSpriteText(tile.DebugText, tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates + 42, 12f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                }
                            }
                        }
                        #endregion  Light Box
                        #region Tile Layer Data

                        if (RunStatus != RunStatus.GameStart) {
                            var tiles = audioVisualChunk.Tiles;
                            if (Instance.DebugShowCTLTileLayerInfo) {
                                Color color = Color.white;
                                // Looks at up to the first three layers of each visible tile,
                                // skipping any index the layer array lacks and any null layer.
                                for (int j = 0; j < 3; j++) {
                                    for (int r = newFirstTileY; r < newLastTileYExclusive; r++) {
                                        Tile[] yArray = tiles[r];

                                        for (int c = newFirstTixeX; c < newLastTileXExclusive; c++) {
                                            Tile tile = yArray[c];
                                            if (tile.LayersThatCanIncludeNulls.Length <= j)
                                                continue;

                                            TileLayer t = tile.LayersThatCanIncludeNulls[j];
                                            if (t == null) continue;
                                            string goodSentence = "";
                                            if (t.CrossTileData != null) {
                                                // A -1 in all three parent fields means the layer
                                                // has no parent. Any other value adds the parent
                                                // row, column and layer index to the label and
                                                // colours it red.
                                                if (t.CrossTileData.ParentLayerRow != -1 ||
                                                    t.CrossTileData.ParentLayerColumn != -1 ||
                                                    t.CrossTileData.ParentLayerIndex != -1) {
                                                    goodSentence += "PR:" + t.CrossTileData.ParentLayerRow +
                                                                           "\nPC:" + t.CrossTileData.ParentLayerColumn +
                                                                           "\nPL:" + t.CrossTileData.ParentLayerIndex;
                                                    color = ColorMath.Red;
                                                }
                                                // Cross-tile span counts colour the label pink,
                                                // replacing red when a layer has both. The colour of
                                                // any drawn label is always the one set for that
                                                // same tile.
                                                if (t.CrossTileData.NumberOfCrossTileColumns > 0 ||
                                                    t.CrossTileData.NumberOfCrossTileRows > 0) {
                                                    goodSentence += "CTC:" + t.CrossTileData.NumberOfCrossTileColumns +
                                                                             "\nCTR:" + t.CrossTileData.NumberOfCrossTileRows;
                                                    color = ColorMath.Pink;
                                                }
                                                if (goodSentence != "")
                                                    renderer.DrawSpriteText(goodSentence, tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates, 12f, color, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion Tile Layer Data

                        #region Debugging Collision
                        if (DebugShowCollisionBoxes) {
                            // Every entity's collision boxes are drawn. Absent entities skip the
                            // remaining overlays further down.
                            bool isAbsentFromChunk = false;
                            for (int i = 0; i < audioVisualChunk.GameEntities.Count; i++) {
                                GameEntity ge = audioVisualChunk.GameEntities[i];
                                isAbsentFromChunk = ge.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting);

                                if (ge.TypeData.HasCollisionRectangle) {
                                    // The hot-pink reference box is the regular actor collision at
                                    // scale 1. Each other variant (yellow default-flavour actor,
                                    // green world no-overlap, turquoise spell) is drawn only when
                                    // its width or height differs from the reference; position is
                                    // not compared.
                                    ZenmevelRectangle tester = ge.TypeData.GetCollisionRectangle(ge.CurrentLocation.X, ge.CurrentLocation.Y, 1f, 1f, CollisionType.WithActor, CollisionFlavor.Regular);
                                    ZenmevelRectangle trueSize = ge.TypeData.GetCollisionRectangle(ge.CurrentLocation.X, ge.CurrentLocation.Y, 1f, 1f, CollisionType.WithActor);

                                    if (tester.Width != trueSize.Width || tester.Height != trueSize.Height) {
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }

                                    trueSize = ge.TypeData.GetCollisionRectangle(ge.CurrentLocation.X, ge.CurrentLocation.Y, 1f, 1f, CollisionType.WithWorldNoOverlap, CollisionFlavor.Regular);

                                    if (tester.Width != trueSize.Width || tester.Height != trueSize.Height) {
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }

                                    trueSize = ge.TypeData.GetCollisionRectangle(ge.CurrentLocation.X, ge.CurrentLocation.Y, 1f, 1f, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);

                                    if (tester.Width != trueSize.Width || tester.Height != trueSize.Height) {
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }

                                    trueSize = tester;

                                    renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                                    // A scaled entity also gets an orange box: the spell-flavour
                                    // rectangle at its current scale and height-only scale.
                                    if (ge.CurrentScaleSim != 1 || ge.CurrentHeightOnlyScaleSim != 1) {
                                        trueSize = ge.TypeData.GetCollisionRectangle(ge.CurrentLocation.X, ge.CurrentLocation.Y, ge.CurrentScaleSim, ge.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }
                                }

                                if (isAbsentFromChunk)
                                    continue;
                                // Monsters show current stamina over effective max in "#,##0.0"
                                // format. For example, 1234.5 is shown as "1,234.5".
                                if (ge.TypeData.ActorSubData != null && ge.TypeData.ActorSubData.MonsterScale != MonsterScale.None)
                                    renderer.DrawSpriteText(ge.CurrentStamina.ToString("#,##0.0") + "\n" + ge.GetEffectiveMaxStamina(HealthMaxType.Normal).ToString("#,##0.0"), ge.CurrentLocation.X, ge.CurrentLocation.Y, 11f, ColorMath.White, BitmapFontType.SommetBlackGradient, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                                if (ge.TilesUnderCollisionFootprint != null) {
                                    for (int j = 0; j < ge.TilesUnderCollisionFootprint.Count; j++) {
                                        Tile tile = ge.TilesUnderCollisionFootprint[j];
                                        // Footprint tiles are outlined as TileCullingDistance
                                        // squares, coloured by how many entities share them: blue
                                        // for one or none, purple for two, orange for three or
                                        // more.
                                        Color color = ColorMath.Blue;
                                        if (tile.GameEntitiesWithCollisionFootprintOnThisTile != null &&
                                            tile.GameEntitiesWithCollisionFootprintOnThisTile.Count > 2) color = ColorMath.Orange;
                                        else if (tile.GameEntitiesWithCollisionFootprintOnThisTile != null &&
                                            tile.GameEntitiesWithCollisionFootprintOnThisTile.Count > 1) color = ColorMath.Purple;

                                        int lX = tile.LeftInWorldCoordinates + TileCullingDistance;
                                        int tY = tile.TopInWorldCoordinates + TileCullingDistance;

                                        renderer.DrawLineHorizontal(tile.LeftInWorldCoordinates, lX, tile.TopInWorldCoordinates, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(tile.LeftInWorldCoordinates, lX, tY, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates, tY, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(lX, tile.TopInWorldCoordinates, tY, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }
                                }

                                // A short hot-pink line marks the entity's exact location.
                                renderer.DrawLineHorizontal(ge.CurrentLocation.X - 2, ge.CurrentLocation.X + 2, ge.CurrentLocation.Y, 2f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                                if (ge.TypeData.StaticObjectSubData != null &&
                                    ge.TypeData.StaticObjectSubData.EntranceDefinitions != null &&
                                    ge.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0) {
                                    for (int j = 0; j < ge.TypeData.StaticObjectSubData.EntranceDefinitions.Length; j++) {
                                        ZenmevelRectangle rawFoot = ge.TypeData.StaticObjectSubData.EntranceDefinitions[j].RelativeFootprint;
                                        ZenmevelRectangle trueSize = ZenmevelRectangle.Create(ge.CurrentLocation.X + rawFoot.X, ge.CurrentLocation.Y + rawFoot.Y, rawFoot.Width, rawFoot.Height);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                                        ZenmevelPoint spawnPoint = ge.TypeData.StaticObjectSubData.EntranceDefinitions[j].GetSpawnPoint(ge);
                                        // The spawn marker box is 34 × 36 px, bottom-centred on
                                        // the spawn point. It spans X − 17 to X + 17 and Y − 36 to
                                        // Y, with a small dark-red tick at the point itself.
                                        trueSize = ZenmevelRectangle.Create(spawnPoint.X - 17, spawnPoint.Y - 36, 34, 36);
                                        renderer.DrawLineHorizontal(spawnPoint.X - 1, spawnPoint.X + 1, spawnPoint.Y, 2f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }
                                }

                                // Actor-category types are assumed to have ActorSubData. Weak
                                // spots are outlined in yellow, and monsters or NPC-capable types
                                // also get a forward-facing centre-of-mass mark.
                                if (ge.TypeData.Category == GameEntityCategory.Actor) {
                                    for (int j = 0; j < ge.TypeData.ActorSubData.Weakspots.Count; j++) {
                                        ZenmevelRectangle trueSize = ge.TypeData.ActorSubData.Weakspots[j].GetEffectiveRectangle(ge);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Top, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineHorizontal(trueSize.Left, trueSize.Right, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Left, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        renderer.DrawLineVertical(trueSize.Right, trueSize.Top, trueSize.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }
                                    if (ge.TypeData.ActorSubData.MonsterScale != MonsterScale.None || ge.TypeData.ActorSubData.GetCanBeNPC(false, false, false)) {
                                        ZenmevelPoint com = ge.CalculateForwardFacingCenterOfMass(0, 0);
                                        renderer.DrawLineHorizontal(com.X - 2, com.X + 2, com.Y, 4f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    }
                                }

                                if (ge.ActorInstanceSubData != null) {
                                    // A path is drawn as a chain of gold segments from the centre
                                    // of mass through each path tile's point, offset 32 px right
                                    // and down from the tile's corner. Each segment starts where
                                    // the previous one ended.
                                    if (ge.ActorInstanceSubData.PathToTargetEntity != null) {
                                        ZenmevelPoint com = ge.CalculateCenterOfMass(0);

                                        for (int j = 0; j < ge.ActorInstanceSubData.PathToTargetEntity.Count; j++) {
                                            Tile pathTile = ge.ActorInstanceSubData.PathToTargetEntity[j];
                                            ZenmevelPoint pathCenter = ZenmevelPoint.Create(pathTile.LeftInWorldCoordinates + 32, pathTile.TopInWorldCoordinates + 32);

                                            renderer.DrawLineAngled(com.X, com.Y, pathCenter.X, pathCenter.Y, 0.5f, ColorMath.Gold, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                                            com = pathCenter;
                                        }
                                    } else {
                                        // Without a path, the wander point is drawn only when it
                                        // differs from the zero point. Pursuit and firing targets
                                        // each get their own line, with thicknesses 2 and 1.
                                        if (ge.ActorInstanceSubData.aiWanderPoint != ZenmevelPoint.ZeroZeroPoint) {
                                            ZenmevelPoint com = ge.CalculateCenterOfMass(0);
                                            ZenmevelPoint wanderPoint = ge.ActorInstanceSubData.aiWanderPoint;
                                            renderer.DrawLineAngled(com.X, com.Y, wanderPoint.X, wanderPoint.Y, 1f, ColorMath.LightBlue, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        }

                                        if (ge.ActorInstanceSubData.PursuingTarget != null) {
                                            ZenmevelPoint com = ge.CalculateCenterOfMass(0);
                                            ZenmevelPoint targPoint = ge.ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass(0);
                                            renderer.DrawLineAngled(com.X, com.Y, targPoint.X, targPoint.Y, 2f, ColorMath.LightBlue, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        }

                                        if (ge.ActorInstanceSubData.FiringAtTarget != null) {
                                            ZenmevelPoint com = ge.CalculateCenterOfMass(0);
                                            ZenmevelPoint targPoint = ge.ActorInstanceSubData.FiringAtTarget.CalculateCenterOfMass(0);
                                            renderer.DrawLineAngled(com.X, com.Y, targPoint.X, targPoint.Y, 1f, ColorMath.LightRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // The daylight diffuse offset is turned off here, so the player messages
                        // and ability bar that follow are drawn with it off.
                        renderer.UseDiffuseOffset = false;

                        // Assumes the local account has a controlled entity whenever the run is
                        // past GameStart.
                        if (RunStatus != RunStatus.GameStart &&
                            LocalPlayerAccount != null) LocalPlayerAccount.CurrentlyControlledEntity.RenderAnyMessagesForLocalPlayer(renderer);

                        if (ProcessMode != ProcessMode.MultiplayerServer &&
                            RunStatus != RunStatus.GameStart &&
                            LocalPlayerAccount != null &&
                            LocalPlayerAccount.CurrentlyControlledEntity != null) {
                            if (!ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow()) {
                                ChunkNonGUIHUD.IsDisplayingStats = true;
                                // The ability bar sits at x 5, with its top 81 px above the screen
                                // bottom, and takes 80 as its size argument. Only this path marks
                                // IsDisplayingStats for the frame.
                                ChunkNonGUIHUD.RenderAbilityBar(5, ActualHeight - 80 - 1, 80, renderer, audioVisualChunk);
                            }
                        }
                    }
                }

                // The dialogue is drawn only on a non-server process past GameStart, with no
                // HUD-suppressing window open, for a player whose character is in a text
                // interjection that is allowed to draw now.
                if (ProcessMode != ProcessMode.MultiplayerServer &&
                    RunStatus != RunStatus.GameStart &&
                    !ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() &&
                    Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
                    Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null &&
                    Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None &&
                    GetAreTextInterjectionsAllowedToDrawRightNow()) {
                    // The interjection type's numeric value indexes the Lookup table. An entry or
                    // page that is not found ends the dialogue step silently for this frame.
                    TextInterjectionTypeData typeData = TextInterjectionTypeData.Lookup[(int)Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.InTextInterjection];

                    TextInterjectionEntry entry = typeData.GetEntryByFilename(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.TextInterjectionFileName);

                    if (entry != null) {
                        TextInterjectionPage page = entry.GetPageByNumber(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.TextInterjectionPageNumber);

                        if (page != null) {
                            GameImage image;
                            string name;
                            // The default name colour code applies to the player and mercenary
                            // portraits. Every other speaker case replaces it with a second code.
                            string nameColorCode = "[#42ff25]";

                            switch (page.PortraitType) {
                            case TextInterjectionPortraitType.MyPlayer:
                                image = Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.ActorSubData.GetPortraitImage(Instance.LocalPlayerAccount.CurrentlyControlledEntity.CharacterInstanceSubData.PortraitIndex);
                                name = Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetEffectiveEntityName();
                                break;
                            case TextInterjectionPortraitType.MyMercenary:
                                image = Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.TextInterjectionTargetPortrait;
                                name = Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.TextInterjectionTargetName;
                                break;
                            // Boss speakers all use the first portrait image and the Name of their
                            // entity type.
                            case TextInterjectionPortraitType.Overlord: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterBossOverlord];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.Elder: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterElder];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.Lilith: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterBossLilith];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.Fanzara: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterBossFanzara];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.Wordrak: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterBossWordrak];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.Vorgga: {
                                    GameEntityTypeData gentd = GameEntityTypeData.Lookup[(int)GameEntityType.MonsterBossVorgga];
                                    image = gentd.ActorSubData.PortraitImages[0];
                                    name = gentd.Name;
                                    nameColorCode = "[#ff4225]";
                                    break;
                                }
                            case TextInterjectionPortraitType.MercenaryOperator:
                                image = imgMercenaryOperator;
                                name = Language.Current.GetValue("MercenaryOperator");
                                nameColorCode = "[#ff4225]";
                                break;
                            case TextInterjectionPortraitType.MysteriousVoice:
                                image = imgMercenaryOperator;
                                name = Language.Current.GetValue("MysteriousVoice");
                                nameColorCode = "[#ff4225]";
                                break;
                            case TextInterjectionPortraitType.SkelebotMainframe:
                                image = imgSkelebotMainframePortrait;
                                name = Language.Current.GetValue("SkelebotMainframe");
                                nameColorCode = "[#ff4225]";
                                break;
                            // The first-survivor case uses that survivor's own portrait and name
                            // when one is found. Otherwise it falls back to the operator image
                            // with the mysterious-voice name.
                            case TextInterjectionPortraitType.FirstSurvivor: {
                                    GameEntity survivor = World.Instance.FindFirstSurvivorNonSim();
                                    if (survivor != null) {
                                        image = survivor.TypeData.ActorSubData.GetPortraitImage(survivor.CharacterInstanceSubData.PortraitIndex);
                                        name = survivor.GetEffectiveEntityName();
                                    } else {
                                        image = imgMercenaryOperator;
                                        name = Language.Current.GetValue("MysteriousVoice");
                                    }
                                    break;
                                }
                            default:
                                // An unlisted portrait type gives no image and an empty name, so
                                // the name step below is skipped and the text starts at x 85.
                                image = null;
                                name = "";
                                break;
                            }

                            if (name.Length > 0) {
                                // The reveal counter is raised to at least the name length plus
                                // 20. For a 6-character name it starts at 26 or above, whatever
                                // typing progress it had.
                                if (TextInterjectionCharactersToShow < name.Length + 9 + 9 + 2)
                                    TextInterjectionCharactersToShow = name.Length + 9 + 9 + 2; //+2 for the :  that we add later
                            }

                            // The floor of the counter caps each call below. The buffer is reset
                            // first, so the colour code, name and separator are rebuilt from
                            // scratch every frame.
                            int charactersToShow = Mathf.FloorToInt(TextInterjectionCharactersToShow);
                            textInterjectionBuffer.EnsureResetForNextUpdate();
                            textInterjectionBuffer.AddUpToNCharacters(nameColorCode, charactersToShow);
                            textInterjectionBuffer.AddUpToNCharacters(name, charactersToShow);
                            textInterjectionBuffer.AddUpToNCharacters(":[#fffff] ", charactersToShow);

                            string text;
                            // Interjection types that ask for it get the target's name substituted
                            // into the page string as format parameter 0.
                            if (typeData.UseTargetNameAsFirstStringFormatParameter)
                                text = string.Format(page.String, Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.TextInterjectionTargetName);
                            else
                                text = page.String;

                            bool hitEndOfString = textInterjectionBuffer.AddUpToNCharacters(text, charactersToShow);
                            // The end-of-page flag is only ever set here, never cleared. Once set,
                            // typing stops advancing and the typing sound stops.
                            if (hitEndOfString) TextInterjectionHaveReachedEndOfCurrentPage = true;

                            int x = 85;
                            int y = 80;

                            //make sure we aren't overlapping the expanded text interjection
                            if (y < MessagesWindow.Instance.windowBoxBounds.yMax + 10f) y = Mathf.RoundToInt(MessagesWindow.Instance.windowBoxBounds.yMax + 10f);

                            // With a portrait, a panel sized to the image is drawn behind it. The
                            // text then shifts right by the image width plus 19 and down 3 px.
                            if (image != null) {
                                renderer.Draw9PartSprite(defPanelTextWhite,
                                            x, y,
                                            image.SpriteWidth, image.SpriteHeight,
                                            true,
                                            DrawIn.ScreenUnits,
                                            NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.TextInterjection, ColorMath.White),
                                            DrawLayer.GUI_Dialogue);
                                renderer.DrawImage(image,
                                    x, y,
                                    NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.TextInterjection, ColorMath.White),
                                    ShaderType.NormalImmuneToDiffuseOffsets,
                                    0f, 0f,
                                    DrawFrom.UpperLeftScreen, DrawLayer.GUI_Dialogue);
                                x += image.SpriteWidth + 19;
                                y += 3;
                            }

                            // The text width limit is the screen width minus 80, capped at 650.
                            // Example: a 640-px-wide screen gives 560, while 1920 gives 650.
                            int maxX = Instance.ActualWidth - 80;
                            if (maxX > 650) maxX = 650;
                            renderer.DrawSpriteTextAutosized(textInterjectionBuffer.GetStringAndResetForNextUpdate(),
                                x, y, maxX,
                                8, 3, AnchorLocation.DownLeft,
                                ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 16f,
                                DrawIn.ScreenUnits, NonWindowFadeDisplayType.TextInterjection, false,
                                defPanelTextWhiteExtendsLeft, DrawLayer.GUI_Dialogue);

                            if (!TextInterjectionHaveReachedEndOfCurrentPage) {
                                // Text types out at 60 characters per second, or 180 while Confirm
                                // or Interact is active and the type allows speeding up. Example:
                                // at 60 fps and 60 chars/s, one character appears per frame.
                                int rate = 60;
                                if ((Instance.ActiveKeyBinds[(int)KeyBind.Confirm] != InputSource.None ||
                                     Instance.ActiveKeyBinds[(int)KeyBind.Interact] != InputSource.None) && typeData.CanTextScrollingBeSpedUp)
                                    rate = 180;

                                TextInterjectionCharactersToShow += Instance.GameDeltaTime * rate;
                                // The typing sound plays on frames where the whole-character count
                                // changes, compared with the count used for this frame's text.
                                if (charactersToShow != Mathf.FloorToInt(TextInterjectionCharactersToShow))
                                    Instance.PlayInstantSound("LandOnHardSurface", SoundType.Interface, true, 50);
                            }
                        }
                    }
                }

                // The controls hint appears only in the two starting keep nodes, and not while
                // class selection or the escape menu is showing.
                if (audioVisualChunk != null &&
                    (audioVisualChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.OverlordKeepGameStart ||
                     audioVisualChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.OverlordKeepArmory) &&
                    !MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame &&
                    !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame) {
                    #region Controls Text
                    string controlText = MainMenu.GetCurrentControlsString();
                    ZenmevelSize size = Instance.renderer.MeasureSpriteText(controlText, BitmapFontType.SommetBlackOutline, 11f);

                    if (controlText.Length > 0) {
                        // Anchored 10 px from the bottom-right corner. It jumps to x 10 when the
                        // player's screen x plus 100 reaches it. Example: width 1920 and text
                        // width 300 give x 1610, and a player at 1550 forces the left side.
                        int x = Instance.ActualWidth - 10 - size.Width;
                        int y = Instance.ActualHeight - 10 - size.Height;
                        ZenmevelPoint playerPos = PointToCursor(Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentLocation);

                        //adjust the position to make sure we do not overlap the actor
                        if (playerPos.X + 100 >= x)
                            x = 10;

                        Instance.renderer.Draw9PartSprite(defPanelTextWhite,
                            x, y,
                            size.Width, size.Height,
                            true,
                            DrawIn.ScreenUnits,
                            NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White),
                            DrawLayer.GUI_MainWindow_PopupUnderlays);
                        Instance.renderer.DrawSpriteText(controlText,
                            x, y, 11f,
                            NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White),
                            BitmapFontType.SommetBlackOutline,
                            SpriteText.Alignment_Type.Right,
                            DrawIn.ScreenUnits,
                            DrawLayer.GUI_MainWindow_PopupUnderlays);
                    }
                    #endregion
                }

                // Turned off once more at the end so the next frame starts without the daylight
                // offset. The cutscene return skips this reset.
                renderer.UseDiffuseOffset = false;
            } finally {
                // Always reached, even after the cutscene return or an exception, so the next
                // frame is not blocked by the re-entry guard.
                IsRendering = false;
            }
        }
    }
}
