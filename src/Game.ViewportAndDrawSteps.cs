using System;
using UnityEngine;

public partial class Game {
    #region Screen and viewport
    /// <summary>
    /// The renderer every draw call goes through.
    /// </summary>
    public UnityRenderer renderer = null;
    public int ActualWidth = SCREEN_WIDTH;
    public int ActualHeight = SCREEN_HEIGHT;
    /// <summary>
    /// Where the 1024x768 game-unit area starts inside the window.
    /// </summary>
    public int GameUnitsOffsetX = 0;
    public int GameUnitsOffsetY = 0;

    /// <summary>
    /// The part of the current chunk on screen, in world pixels (Y grows downward).
    /// </summary>
    public int ViewportX = 0;
    public int ViewportY = 0;
    public int ViewportWidth = SCREEN_WIDTH;
    public int ViewportHeight = SCREEN_HEIGHT;
    public int ViewportCenterX = SCREEN_WIDTH / 2;
    public int ViewportCenterY = SCREEN_HEIGHT / 2;
    public int ViewportBaseWidth = SCREEN_WIDTH;
    public int ViewportBaseHeight = SCREEN_HEIGHT;

    public bool IsRendering = false;
    public bool IsAnySkyTileVisible = false;
    public bool RenderedOverlordThisFrame = false;
    public Tile DebugTileWithMouseCursorOverIt = null;
    private bool hasInitializedGUI = false;

    public readonly DiffuseColorCycler WorldMapEntityDiffuse = new DiffuseColorCycler( ColorMath.White, ColorMath.LightYellow, 1f );
    public readonly DiffuseColorCycler WorldMapCorruptButEnterableDiffuse = new DiffuseColorCycler( ColorMath.DarkerGray, ColorMath.White, 0.5f );
    public readonly DiffuseColorCycler WorldMapCorruptButEnterableDiffuse_OtherOverlay = new DiffuseColorCycler( ColorMath.DarkerGray, ColorMath.LightRed, 0.5f );

    /// <summary>
    /// The window size decides the viewport; the game-unit offsets centre 1024x768 in it.
    /// </summary>
    public void InitializeDisplayVariablesFromDeviceDimensions() {
        ActualWidth = Screen.width;
        ActualHeight = Screen.height;
        GameUnitsOffsetX = ( ActualWidth - 1024 ) / 2;
        GameUnitsOffsetY = ( ActualHeight - 768 ) / 2;
        ViewportBaseWidth = ActualWidth;
        ViewportBaseHeight = ActualHeight;
        ViewportWidth = ActualWidth;
        ViewportHeight = ActualHeight;
        ViewportX = ViewportCenterX - ( ViewportWidth >> 1 );
        ViewportY = ViewportCenterY - ( ViewportHeight >> 1 );
    }

    /// <summary>
    /// One world pixel to one screen pixel: the camera spans exactly the window.
    /// </summary>
    public void SetOrthographicPerfect() {
        if ( ViewportBaseWidth != ActualWidth || ViewportBaseHeight != ActualHeight )
            InitializeDisplayVariablesFromDeviceDimensions();
    }

    /// <summary>
    /// Done once, at the first GUI frame after the start.
    /// </summary>
    public void InitializeGUIIfNotInitialized() {
        if ( hasInitializedGUI )
            return;
        hasInitializedGUI = true;
        if ( renderer == null )
            renderer = new UnityRenderer();
    }

    /// <summary>
    /// Shows a queued popup if the way is free, then draws the frame unless the loading display
    /// holds the screen.
    /// </summary>
    public void UpdateDisplay( bool ShouldDrawGame ) {
        RenderedOverlordThisFrame = false;
        ShowNextNonBlockingPopupIfFree();
        if ( ProcessMode == ProcessMode.MultiplayerServer || renderer == null )
            return;
        if ( ShouldDrawGame || Cutscene.CurrentScene != null )
            DrawGame();
        else
            DrawDarknessOverSkyIfNeeded();
    }

    public void CenterOnDirectlyControlledEntity() {
        if ( IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage )
            return; //the camera holds still until the server answers the chunk transition
        if ( LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null )
            return;
        GameEntity entity = LocalPlayerAccount.CurrentlyControlledEntity;
        ViewportCenterX = entity.CurrentLocation.X;
        ViewportCenterY = entity.CurrentLocation.Y;
        if ( GameSettings != null && !GameSettings.AlignCameraCloserToVerticalCenterOfPlayer )
            ViewportCenterY -= ViewportHeight >> 3;
        ViewportX = ViewportCenterX - ( ViewportWidth >> 1 );
        ViewportY = ViewportCenterY - ( ViewportHeight >> 1 );
    }

    /// <summary>
    /// Keeps the viewport inside the chunk; a chunk smaller than the screen is centred.
    /// </summary>
    public void RecalculateViewport( Chunk ForChunk ) {
        ViewportWidth = ViewportBaseWidth;
        ViewportHeight = ViewportBaseHeight;
        ViewportX = ViewportCenterX - ( ViewportWidth >> 1 );
        ViewportY = ViewportCenterY - ( ViewportHeight >> 1 );
        if ( ForChunk != null ) {
            if ( ForChunk.CurrentWidthInPixels <= ViewportWidth )
                ViewportX = ( ForChunk.CurrentWidthInPixels - ViewportWidth ) / 2;
            else if ( ViewportX < 0 )
                ViewportX = 0;
            else if ( ViewportX + ViewportWidth > ForChunk.CurrentWidthInPixels )
                ViewportX = ForChunk.CurrentWidthInPixels - ViewportWidth;

            if ( ForChunk.CurrentHeightInPixels <= ViewportHeight )
                ViewportY = ( ForChunk.CurrentHeightInPixels - ViewportHeight ) / 2;
            else if ( ViewportY < 0 )
                ViewportY = 0;
            else if ( ViewportY + ViewportHeight > ForChunk.CurrentHeightInPixels )
                ViewportY = ForChunk.CurrentHeightInPixels - ViewportHeight;
        }
        ViewportCenterX = ViewportX + ( ViewportWidth >> 1 );
        ViewportCenterY = ViewportY + ( ViewportHeight >> 1 );
    }

    public ZenmevelRectangle GetViewportRectangle() {
        return ZenmevelRectangle.Create( ViewportX, ViewportY, ViewportWidth, ViewportHeight );
    }

    /// <summary>
    /// The screen-sized part of the world map around the local character.
    /// </summary>
    public ZenmevelRectangle GetWorldMapViewport() {
        int centerX = 0;
        int centerY = 0;
        if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null &&
            LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null ) {
            Vector2 location = LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim;
            centerX = Mathf.RoundToInt( location.x * 128 );
            centerY = Mathf.RoundToInt( location.y * 128 );
        }
        return ZenmevelRectangle.Create( centerX - ( ActualWidth >> 1 ), centerY - ( ActualHeight >> 1 ), ActualWidth, ActualHeight );
    }

    /// <summary>
    /// The chunk the player sees and hears. While a fade-out is running that is the chunk being
    /// faded, if the caller wants it.
    /// </summary>
    public Chunk GetChunkOfAudioVisualRelevance( bool IncludeChunkOfFadingOutCrossChunkEffect ) {
        if ( IncludeChunkOfFadingOutCrossChunkEffect && QueuedCrossChunkEffects.Count > 0 && QueuedCrossChunkEffects[0].IsFadingOut )
            return QueuedCrossChunkEffects[0].ChunkToUseEffectOn;
        if ( RunStatus == RunStatus.GameStart || LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null )
            return null;
        return LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
    }

    /// <summary>
    /// World pixels to screen pixels.
    /// </summary>
    public ZenmevelPoint PointToCursor( int X, int Y ) {
        return ZenmevelPoint.Create( X - ViewportX, Y - ViewportY );
    }

    public ZenmevelPoint PointToCursor( ZenmevelPoint Point ) {
        return PointToCursor( Point.X, Point.Y );
    }

    /// <summary>
    /// Moves an image of the given size so it lies wholly on screen.
    /// </summary>
    public static ZenmevelPoint SnapPointToScreen( int Width, int Height, ZenmevelPoint Point ) {
        if ( Point.X + Width > Instance.ActualWidth ) Point.X = Instance.ActualWidth - Width;
        if ( Point.Y + Height > Instance.ActualHeight ) Point.Y = Instance.ActualHeight - Height;
        if ( Point.X < 0 ) Point.X = 0;
        if ( Point.Y < 0 ) Point.Y = 0;
        return Point;
    }

    /// <summary>
    /// World-map tiles are diamonds 128 wide and 88 high (edge slope ISOMETRIC_EDGE_SLOPE), laid
    /// out as Region.GetRegionRectangleFromWorldMapTileCoordinates does; this is the centre of one.
    /// The non-isometric coordinates count in tile widths (128 pixels): the world-map movement
    /// speeds of 1 to 4 a second are tiles a second.
    /// </summary>
    public static Vector2 TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates( ZenmevelPoint TileCoordinates ) {
        return new Vector2( ( TileCoordinates.X - TileCoordinates.Y ) * 0.5f + 0.5f, ( ( TileCoordinates.X + TileCoordinates.Y ) * 0.5f + 0.5f ) * ISOMETRIC_EDGE_SLOPE );
    }

    /// <summary>
    /// The tile whose diamond holds the point.
    /// </summary>
    public static ZenmevelPoint TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates( Vector2 Location ) {
        float xMinusY = ( Location.x - 0.5f ) * 2f;
        float xPlusY = Location.y / ISOMETRIC_EDGE_SLOPE * 2f - 1f;
        return ZenmevelPoint.Create( Mathf.FloorToInt( ( xPlusY + xMinusY ) / 2f + 0.5f ), Mathf.FloorToInt( ( xPlusY - xMinusY ) / 2f + 0.5f ) );
    }
    #endregion

    #region Drawing steps
    /// <summary>
    /// Regions in view, their backgrounds, then their overlays, then the characters standing on
    /// the map.
    /// </summary>
    public void DrawWorldMap() {
        ZenmevelRectangle viewport = GetWorldMapViewport();
        regionsToDraw.Clear();
        for ( int i = 0; i < World.Instance.AllRegions.Count; i++ ) {
            Region r = World.Instance.AllRegions[i];
            if ( r.CalculateShouldDraw( viewport ) )
                regionsToDraw.Add( r );
        }
        for ( int i = 0; i < regionsToDraw.Count; i++ )
            regionsToDraw[i].RenderBackground( renderer, viewport );
        bool isCharacterDead = LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null &&
            LocalPlayerAccount.CurrentlyControlledEntity.IsDeadPlayer;
        for ( int i = 0; i < regionsToDraw.Count; i++ )
            regionsToDraw[i].RenderOverlay( renderer, isCharacterDead, viewport );
        regionsToDraw.Clear();

        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            PlayerAccount pa = World.Instance.AllPlayerAccounts[i];
            if ( pa == null || pa.CurrentlyControlledEntity == null || pa.CurrentlyControlledEntity.CurrentChunk != null )
                continue;
            GameEntity entity = pa.CurrentlyControlledEntity;
            if ( entity.PlayerCharacterInstanceSubData == null )
                continue;
            Vector2 location = entity.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim;
            ZenmevelPoint center = ZenmevelPoint.Create( Mathf.RoundToInt( location.x * 128 ) - viewport.X, Mathf.RoundToInt( location.y * 128 ) - viewport.Y );
            entity.RenderOnWorldMap( renderer, viewport, center, false );
        }
    }

    /// <summary>
    /// Black bars around the 1024x768 game-unit area, for cutscenes drawn in game units.
    /// </summary>
    public void DrawLetterboxing( bool IncludeSides ) {
        if ( GameUnitsOffsetY > 0 ) {
            renderer.DrawLineHorizontal( -1, ActualWidth + 1, GameUnitsOffsetY >> 1, GameUnitsOffsetY + 2, ColorMath.AlmostBlack, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted );
            renderer.DrawLineHorizontal( -1, ActualWidth + 1, ActualHeight - ( GameUnitsOffsetY >> 1 ), GameUnitsOffsetY + 2, ColorMath.AlmostBlack, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted );
        }
        if ( IncludeSides && GameUnitsOffsetX > 0 ) {
            renderer.DrawLineVertical( GameUnitsOffsetX >> 1, -1, ActualHeight + 1, GameUnitsOffsetX + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted );
            renderer.DrawLineVertical( ActualWidth - ( GameUnitsOffsetX >> 1 ), -1, ActualHeight + 1, GameUnitsOffsetX + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted );
        }
    }

    /// <summary>
    /// While the loading display covers the game, a sky still set from the last frame is hidden
    /// behind black.
    /// </summary>
    public void DrawDarknessOverSkyIfNeeded() {
        if ( renderer == null || SkyTypeData.CurrentSkyTypeData == null )
            return;
        renderer.DrawLineHorizontal( -1, ActualWidth + 1, ActualHeight >> 1, ActualHeight + 2, ColorMath.AlmostBlack, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted );
    }
    #endregion
}
