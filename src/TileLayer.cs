/*
 * Holds the drawable state of one tile layer and draws it each frame. Two types are kept: the one
 * written to disk and the one whose data drives drawing. ConstructNonSerializedData has to run
 * before drawing. It uses the neighbouring tiles to pick a side type, a base animator, mirroring
 * and rotation. Render draws the layer at most once per draw cycle. It tries cross-tile drawing
 * first, through a parent layer or the layer itself, then falls back to a single-tile base draw,
 * and then adds side overlays. SerializeTo and ReadStateString must stay in step on the mirroring
 * code. PerformPostDropToDiskLogic cuts the links to the tile and the cross-tile group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tile layer is a graphical layer of a tile, each tile will have 3 tile
/// layers, the background one lowest, the foreground one highest and the
/// action one in-between the two, so that things can be behind it or on top of it.
/// </summary>
public class TileLayer
{
    #region Data to Serialize/Deserialize
    /// <summary>
    /// This used to be a field, but needed to be changed to a getter instead, hence the "DoNotSetDirectly".
    /// </summary>
    public TileLayerType TypeForSerialization
    {
        // Returns the type that SerializeTo writes. It differs from TypeData.Type after
        // SetTileLayerType was called with ChangeTypeForSerialization false.
        get
        {
            return typeForSerializationDoNotSetDirectly;
        }
    }
    /// <summary>
    /// This used to be a field, but needed to be changed to a getter instead, hence the "DoNotSetDirectly".
    /// </summary>
    public TileLayerTypeData TypeData
    {
        // Returns the data looked up for the last type given to SetTileLayerType, whether or not
        // that call also changed the serialized type. Every draw path reads this, so a temporary
        // type changes how the layer looks without changing what gets saved.
        get
        {
            return effectiveTypeDataDoNotSetDirectly;
        }
    }
    //Do not directly use these vars! They should be effectively read only and passed around, but code changes would have been difficult, so I took this brute-force approach to convert a large number of usages. You should use the effective versions wherever possible, as those will redirect on reads when necessary.
    private TileLayerType typeForSerializationDoNotSetDirectly = TileLayerType.None;
    /// <summary>
    /// Stays null only until the constructor calls SetTileLayerType, which fills it from
    /// TileLayerTypeData.Lookup.
    /// </summary>
    private TileLayerTypeData effectiveTypeDataDoNotSetDirectly = null;
    /// <summary>
    /// When ParentLayer is set, this layer lets the parent draw the whole group. When it is null,
    /// this layer is the parent and draws a NumberOfCrossTileColumns by NumberOfCrossTileRows area
    /// starting at CrossTileX, CrossTileY.
    /// </summary>
    public CrossTileLayerData CrossTileData;
    /// <summary>
    /// ConstructNonSerializedData chooses this from the type's animator lists. If it stays null, no
    /// base image is drawn by either draw path.
    /// </summary>
    public OtherAnimator BaseAnimator = null;
    public Tile Tile;
    /// <summary>
    /// ConstructNonSerializedData sets this to 90 or 270 for the E, W, NES, NWS and EW side types.
    /// Only RenderBaseOnly applies it; the cross-tile draws pass a rotation of 0.
    /// </summary>
    public float BaseRotationDegrees = 0;
    /// <summary>
    /// When false, SerializeTo writes mirror code 0 whatever the mirror flags hold. Mirroring
    /// picked at random in ConstructNonSerializedData is therefore not saved unless this flag is
    /// true.
    /// </summary>
    public bool HaveOverridedMirroringFlags = false;
    public bool MirrorOnXAxis = false;
    /// <summary>
    /// Applies only to the OverlayAlwaysImage draws. The base image uses MirrorOnXAxis instead.
    /// </summary>
    public bool MirrorOverlayOnXAxis = false;
    public bool MirrorOnYAxis = false;
    /// <summary>
    /// Recomputed by ConstructNonSerializedData. It decides which base animator list is used, which
    /// side overlays are drawn, and which skew the angled ground uses.
    /// </summary>
    public DisplaySideType SideType = DisplaySideType.NWES;
    #endregion //end Data to Serialize/Deserialize

    #region Non-Serialized Data
    /// <summary>
    /// Stamped with the cycle number once the layer has drawn. A child layer also stamps its
    /// parent's copy, so the parent's group is drawn once per cycle. The starting value of -1 lets
    /// the first non-negative cycle draw.
    /// </summary>
    private int LastDrawCycleNonSim = -1;

    #endregion //end Non-Serialized Data

    /// <summary>
    /// Passes true so that the new layer's saved type and effective type start out the same.
    /// </summary>
    public TileLayer( Tile Tile, TileLayerType Type )
    {
        this.Tile = Tile;
        SetTileLayerType( Type, true );
    }
    /// <summary>
    /// Never call this directly, use Tile.SetLayerType to make sure that pathing is updated correctly!
    /// </summary>
    public void SetTileLayerType( TileLayerType TypeToSet, bool ChangeTypeForSerialization )
    {
        // With false, only the effective data changes, and SerializeTo keeps writing the previous
        // type.
        if ( ChangeTypeForSerialization )
            typeForSerializationDoNotSetDirectly = TypeToSet;
        // The enum's integer value is used as the index into Lookup. A value with no entry in the
        // array throws here.
        effectiveTypeDataDoNotSetDirectly = TileLayerTypeData.Lookup[(int)TypeToSet];
        //ALL of the caches invalidation STUFF that often happens after tile changes happens in the Tile.SetLayerType method, not here.
        //basically, never call this yourself, please.
    }
    public void PreloadAllImages()
    {
        // A multiplayer server skips image loading entirely. Neither the animator nor the type
        // data preloads on it.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;
        if ( BaseAnimator != null )
            BaseAnimator.PreloadAllImages();
        if ( TypeData != null )
            TypeData.PreloadAllImages();
    }
    public void Render( UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        // A None layer draws nothing and does not stamp LastDrawCycleNonSim.
        if ( TypeData.Type == TileLayerType.None )
            return;
        // Makes repeat calls in the same cycle do nothing. This covers a parent whose group was
        // already drawn for it by a child this cycle.
        if ( DrawCycleNonSim == LastDrawCycleNonSim )
            return;

        // RenderCrossTileLayer returns true on every path except an exception, including when it
        // skips drawing because of culling or loading. So the base fallback below runs only when
        // the cross-tile draw threw, or when no cross-tile draw was attempted.
        bool RenderedViaCTL = false;
        //if we have a parent layer, that needs to render first
        if ( CrossTileData != null )
        {
            // As a child, ask the parent to draw the group, then stamp the parent. Later calls
            // this cycle, from sibling children or from the parent's own Render, then return at
            // the cycle check. If the parent drew first, its own stamp already stops those calls.
            if ( CrossTileData.ParentLayer != null )
            {
                if ( CrossTileData.ParentLayer.RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
                    RenderedViaCTL = true;
                //this should cause us to pass the check in RenderCrossTileLayer
                CrossTileData.ParentLayer.LastDrawCycleNonSim = DrawCycleNonSim;
            }
            else
            {
                //we are the parent layer, so render us
                if ( RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
                    RenderedViaCTL = true;
            }
        }

        if ( !RenderedViaCTL )
        {
            //if we are set up for old CTL but don't have new CTL data...
            if ( TypeData.UseCrossTileLogic || TypeData.UseAutomatedCrossTileLogic )
            {
                //...then we should render us
                if ( RenderCrossTileLayer( R, DrawCycleNonSim, ChunkHeightInPixels, ViewportRectangleInWorldCoordinates ) )
                    RenderedViaCTL = true;
            }

            //if we still don't have a render, try to render as base
            if ( !RenderedViaCTL )
            {
                // Reached when no cross-tile draw was attempted or the attempt failed with an
                // exception.
                RenderBaseOnly( R, ViewportRectangleInWorldCoordinates );
                RenderedViaCTL = true;
            }
        }

        // Overlays are drawn per layer, so cross-tile children still get their own edge overlays
        // after the group draw.
        RenderOverlayIfExists( R, ViewportRectangleInWorldCoordinates );

        // Stamped even when nothing could be drawn, for example while the image is loading. The
        // layer then tries again only on the next cycle.
        LastDrawCycleNonSim = DrawCycleNonSim;
    }
    /// <summary>
    /// Draws the base animator's current image and the optional always-on overlay at this tile
    /// only. If there is no animator, or the image is still loading, nothing is drawn.
    /// </summary>
    private void RenderBaseOnly( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        if ( BaseAnimator != null )
        {
            IGameImage Image = BaseAnimator.Image;
            // An image that is still loading makes the method return without drawing this frame.
            // The always-on overlay is skipped as well.
            if ( Image.CheckIfNeedsToLoad() )
            {
                if ( Tile.DebuggingDrawing )
                    ZenmevelDebugging.ZenmevelDebugLog( "unable to render base, still waiting on image", Verbosity.Silent );
                return;
            }
            if ( Tile.DebuggingDrawing )
                ZenmevelDebugging.ZenmevelDebugLog( "rendering base", Verbosity.Silent );

            bool FlipX = MirrorOnXAxis;
            bool FlipY = MirrorOnYAxis;
            float Rotation = BaseRotationDegrees;
            // The square size each tile covers in world units, the same value as 1 << 6 in
            // RenderCrossTileLayer.
            const int Size = 64;

            Color EffectiveDiffuseColor = GetDiffuseEffective();

            // The tiled branch below runs when the sprite is narrower or shorter than 64. It also
            // runs when the sprite is larger than 64 with Repeat wrapping, or when the type uses
            // cross-tile logic or UV animation, but only if the type has no ImageSkews. For
            // example, a 32 by 32 sprite is repeated across the 64 by 64 square. A 64 by 64 sprite
            // on a plain type takes the direct draw in the else branch.
            int ImageSpriteWidth = Image.SpriteWidth;
            int ImageSpriteHeight = Image.SpriteHeight;

            //we need color + async check + cross-tile check
            if ( ( ImageSpriteWidth < Size || ImageSpriteHeight < Size || ( ( ImageSpriteWidth > Size || ImageSpriteHeight > Size ) && Image.WrapMode == TextureWrapMode.Repeat ) || ( TypeData.UseCrossTileLogic || TypeData.UsesUVAnimation ) ) && TypeData.ImageSkews == null )
            {
                // U and V are texture offsets in the repeating image. Deriving them from world
                // position lets neighbouring tiles continue one texture.
                float U = 0;
                float V = 0;
                int X = Tile.LeftInWorldCoordinates;
                int Y = Tile.TopInWorldCoordinates;
                int Width = Size;
                int Height = Size;
                if ( TypeData.UseCrossTileLogic )
                {
                    //Special case! The tile group is based the absolute total image size, not the image size reduced for the viewport!
                    ZenmevelRectangle TileRect = ViewportRectangleInWorldCoordinates.GetIntersectionWith(ZenmevelRectangle.Create( X, Y, Width, Height ) );
                    // The tile is clipped to the viewport first. A tile outside the viewport
                    // leaves an empty rectangle, and nothing is drawn.
                    if ( TileRect.Width == 0 || TileRect.Height == 0 )
                        return; //no render for us!


                    // The clipped area is widened by one unit to the left, and U follows the world
                    // X. For example, TileRect.X 128 with width 64 gives X 127, U -127 and Width
                    // 65.
                    if ( TypeData.CrossTileIsAlignedToChunk0X )
                    {
                        X = TileRect.X-1;
                        U = -X;
                        Width = TileRect.Width+1;
                    }
                    // V is measured from the clipped area's bottom edge up to
                    // Game.Instance.ActualHeight. For example, ActualHeight 720 and Bottom 640
                    // give V 80.
                    if ( TypeData.CrossTileIsAlignedToChunk0Y )
                    {
                        Y = TileRect.Y;
                        V = Game.Instance.ActualHeight-TileRect.Bottom;
                        Height = TileRect.Height;
                    }
                }
                // The draw area grows to the sprite size and stays centred on the old area. For
                // example, Width 64 with a 128-wide sprite moves X left by 32 and sets Width to
                // 128.
                if ( TypeData.CrossTileSizeUpToImageIfWouldDrawSmaller )
                {
                    if ( Width < ImageSpriteWidth )
                    {
                        X -= ( ImageSpriteWidth - Width ) / 2;
                        Width = ImageSpriteWidth;
                    }
                    if ( Height < ImageSpriteHeight )
                    {
                        Y -= ( ImageSpriteHeight - Height ) / 2;
                        Height = ImageSpriteHeight;
                    }
                }
                
                // Animation and global offsets are added after the alignment, so they shift the
                // texture on top of the world-based offset.
                U += TypeData.UVAnimationX + TypeData.GlobalUVOffsetX;
                V += TypeData.UVAnimationY + TypeData.GlobalUVOffsetY;

                // SetHSVIfNeeded is called before each DrawImage here and in the other draw
                // methods. Keep that order when adding draws.
                TypeData.SetHSVIfNeeded(R);
                R.DrawImage( Image, X + TypeData.DrawOffsetX, Y + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, Rotation, 0, FlipX, FlipY, U, V, Width, Height, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.UpLeft, TypeData.GetDrawLayer( false, false ) );//false means don't refresh
                if ( TypeData.OverlayAlwaysImage != null )
                {
                    // The always-on overlay reuses the base rectangle. It takes only the overlay
                    // UV animation, not the aligned U and V, and it never flips on Y.
                    Image = TypeData.OverlayAlwaysImage;
                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Image, X + TypeData.DrawOffsetX, Y + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, Rotation, 0, MirrorOverlayOnXAxis, false, TypeData.UVAnimationXOverlay, TypeData.UVAnimationYOverlay, Width, Height, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.UpLeft, TypeData.GetDrawLayer( true, false ) );
                }
            }
            else
            {
                //But if it's not a CTL, and we match the tile size, then render normally
                TypeData.SetHSVIfNeeded(R);
                // Direct draw of the sprite at its own size at the tile's upper-left corner plus
                // the draw offsets, using the type's ImageSkews.
                R.DrawImage( Image, this.Tile.LeftInWorldCoordinates + TypeData.DrawOffsetX, this.Tile.TopInWorldCoordinates + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, Rotation, 0, FlipX, FlipY, false, DrawFrom.UpperLeftGameUnits, TypeData.ImageSkews, TypeData.GetDrawLayer( false, false ) );//false means don't refresh
                if ( TypeData.OverlayAlwaysImage != null )
                {
                    Image = TypeData.OverlayAlwaysImage;

                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Image, this.Tile.LeftInWorldCoordinates + TypeData.DrawOffsetX, this.Tile.TopInWorldCoordinates + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, Rotation, 0, MirrorOverlayOnXAxis, false, false, DrawFrom.UpperLeftGameUnits, TypeData.ImageSkews, TypeData.GetDrawLayer( true, false ) );
                }
            }
        }
    }
    /// <summary>
    /// Draws two kinds of decoration. One is the first north overlay animator, for side types that
    /// include a north edge without being NWES. The others are the top, side and bottom overlay
    /// images that GetOverlayFromSideType selects.
    /// </summary>
    private void RenderOverlayIfExists( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        OtherAnimator Overlay = null;

        switch ( SideType )
        {
            case DisplaySideType.N:
            case DisplaySideType.NW:
            case DisplaySideType.NE:
            case DisplaySideType.NWE:
            case DisplaySideType.NWS:
            case DisplaySideType.NES:
            case DisplaySideType.NS:
            {
                if ( TypeData.OverlayNorthAnimators != null && TypeData.OverlayNorthAnimators.Count > 0 )
                    Overlay = TypeData.OverlayNorthAnimators[0];
                break;
            }
        }
        
        OverlayData Data = GetOverlayFromSideType();

        // Returns before any HSV or colour work when neither the north animator nor any overlay
        // group applies.
        if ( Overlay == null && !Data.UseBottom && !Data.UseBottomAngled && !Data.UseSideFlipped && !Data.UseSideNormal && !Data.UseTop && !Data.UseTopAngled )
            return;
        DrawLayer EffectiveDrawLayer = TypeData.GetDrawLayer( true, false );
        // Water layers put all of this layer's overlays on WaterTransparentTopper instead of the
        // type's overlay layer.
        if ( TypeData.DrawsWithWaterUVOffsets )
            EffectiveDrawLayer = DrawLayer.WaterTransparentTopper;

        Color EffectiveDiffuseColor = GetDiffuseEffective();

        TypeData.SetHSVIfNeeded(R);
        if (Overlay != null)
        {
            IGameImage Image = Overlay.Image;
            // A north overlay that is still loading is simply skipped this frame. The side
            // overlays below still draw.
            if (!Image.CheckIfNeedsToLoad())
                R.DrawImage(Image, this.Tile.LeftInWorldCoordinates + TypeData.OverlayDrawOffsetX, this.Tile.TopInWorldCoordinates + TypeData.OverlayDrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, 0, 0, false, false, TypeData.UVAnimationXOverlay, TypeData.UVAnimationYOverlay, Image.SpriteWidth, Image.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer );//false means don't refresh
        }

        // The side overlays always use the Normal shader. Only the north animator overlay above
        // uses the type's ShaderType.
        ShaderType EffectiveShaderType = ShaderType.Normal;

        // Runs after the north overlay has drawn, so the darker colour reaches only the side
        // overlays below.
        if ( TypeData.LayerFunction == TileLayerFunction.BG && TypeData.DarkenDiffuseColorOfOverlayIfBG )
            EffectiveDiffuseColor = ColorMath.AdjustBrightness( EffectiveDiffuseColor, -0.6f );

        // A negative Index_Bottom marks the tile's overlay picks as unset. All six are rolled
        // together, each from 0 to 99. They are kept on the Tile, so the picks stay the same from
        // frame to frame and are shared by the tile's layers.
        if ( this.Tile.Index_Bottom < 0 )
        {
            this.Tile.Index_Top = Configuration.PermanentRandom.Next( 0, 100 );
            this.Tile.Index_TopAngled = Configuration.PermanentRandom.Next( 0, 100 );
            this.Tile.Index_Bottom = Configuration.PermanentRandom.Next( 0, 100 );
            this.Tile.Index_BottomAngled = Configuration.PermanentRandom.Next( 0, 100 );
            this.Tile.Index_Left = Configuration.PermanentRandom.Next( 0, 100 );
            this.Tile.Index_Right = Configuration.PermanentRandom.Next( 0, 100 );
        }

        // Every overlay image is placed 32 units up and to the left of the tile corner. The index
        // wraps by list size; for example, Index_Top 57 with 3 top overlays picks entry 0.
        if ( Data.UseTop && TypeData.TopOverlays != null && TypeData.TopOverlays.Count > 0 )
            R.DrawImage( TypeData.TopOverlays[this.Tile.Index_Top % TypeData.TopOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer );
        // The draw layer offsets put side overlays 2 layers and bottom overlays 3 layers below top
        // overlays, with angled tops 1 layer below. Changing these offsets changes how the overlay
        // edges stack.
        if ( Data.UseSideNormal && TypeData.SideOverlays != null && TypeData.SideOverlays.Count > 0 )
            R.DrawImage( TypeData.SideOverlays[this.Tile.Index_Left % TypeData.SideOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer - 2 );
        // The flipped side uses its own pick, Index_Right, and is mirrored on X so one set of side
        // art serves both edges.
        if ( Data.UseSideFlipped && TypeData.SideOverlays != null && TypeData.SideOverlays.Count > 0 )
            R.DrawImage( TypeData.SideOverlays[this.Tile.Index_Right % TypeData.SideOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, true, false, false, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer - 2 );
        if ( Data.UseBottom && TypeData.BottomOverlays != null && TypeData.BottomOverlays.Count > 0 )
            R.DrawImage( TypeData.BottomOverlays[this.Tile.Index_Bottom % TypeData.BottomOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer - 3 );
        // IsAngleFlipped mirrors the angled art on X for the NW and SW angled cases.
        if ( Data.UseTopAngled && TypeData.TopAngledOverlays != null && TypeData.TopAngledOverlays.Count > 0 )
            R.DrawImage( TypeData.TopAngledOverlays[this.Tile.Index_TopAngled % TypeData.TopAngledOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, Data.IsAngleFlipped, false, false, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer - 1 );
        if ( Data.UseBottomAngled && TypeData.BottomAngledOverlays != null && TypeData.BottomAngledOverlays.Count > 0 )
            R.DrawImage( TypeData.BottomAngledOverlays[this.Tile.Index_BottomAngled % TypeData.BottomAngledOverlays.Count], this.Tile.LeftInWorldCoordinates - 32, this.Tile.TopInWorldCoordinates - 32, EffectiveDiffuseColor, EffectiveShaderType, 0, 0, Data.IsAngleFlipped, false, false, DrawFrom.UpperLeftGameUnits, EffectiveDrawLayer - 3 );
        
    }
    /// <summary>
    /// Every draw in the class takes its tint from here. At present it passes TypeData.DiffuseColor
    /// through unchanged.
    /// </summary>
    public Color GetDiffuseEffective()
    {
        Color EffectiveDiffuseColor;
        {
            EffectiveDiffuseColor = TypeData.DiffuseColor;
        }
        return EffectiveDiffuseColor;
    }
    /// <summary>
    /// Draws a whole cross-tile group, or the single tile when there is no group. It returns false
    /// only when an exception is caught, which tells Render to fall back to RenderBaseOnly.
    /// </summary>
    private bool RenderCrossTileLayer( UnityRenderer R, int DrawCycleNonSim, int ChunkHeightInPixels, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        try
        {
            // The group was already drawn this cycle, by this layer or by a child that stamped it.
            if ( DrawCycleNonSim == LastDrawCycleNonSim )
                return true;

            // A layer cleared by PerformPostDropToDiskLogic has no tile and draws nothing.
            if ( Tile == null )
                return true;

            //what is the individual size of our tile?
            int EffectiveX = Tile.LeftInWorldCoordinates;
            int EffectiveY = Tile.TopInWorldCoordinates;
            int EffectiveWidth = 1 << 6;
            int EffectiveHeight = 1 << 6;

            //if we're not on base, and we have a CTL, let's use that size
            if ( CrossTileData != null
              && CrossTileData.NumberOfCrossTileColumns > 0
              && CrossTileData.NumberOfCrossTileRows > 0 )
            {
                // Group size is the column and row count times 64 via the shift. For example, 3
                // columns and 2 rows give 192 by 128 from CrossTileX, CrossTileY.
                EffectiveX = CrossTileData.CrossTileX;
                EffectiveY = CrossTileData.CrossTileY;
                if ( CrossTileData.NumberOfCrossTileColumns > 1 )
                    EffectiveWidth = CrossTileData.NumberOfCrossTileColumns << 6;
                if ( CrossTileData.NumberOfCrossTileRows > 1 )
                    EffectiveHeight = CrossTileData.NumberOfCrossTileRows << 6;
            }

            ZenmevelRectangle EffectiveRect = ZenmevelRectangle.Create( EffectiveX, EffectiveY, EffectiveWidth, EffectiveHeight );

            // Shrinks only the rectangle used for the viewport test. The drawn size comes from
            // EffectiveWidth and EffectiveHeight.
            if ( Game.Instance.DebugShowCTLTileLayerInfo )
            {
                EffectiveRect.Width = EffectiveRect.Width - 1;
                EffectiveRect.Height = EffectiveRect.Height - 1;
            }
            // The offsets are added after EffectiveRect is built. Culling uses the unshifted area,
            // while the Repeat path draws at the shifted position.
            EffectiveX += TypeData.DrawOffsetX;
            EffectiveY += TypeData.DrawOffsetY;

            if ( !ViewportRectangleInWorldCoordinates.IntersectsWith( EffectiveRect ) )
                return true;

            // Returning true here means Render does not try the base fallback, which would have no
            // image to draw either.
            if ( BaseAnimator == null || BaseAnimator.Image == null )
            {
                return true; //no frames yet?
            }

            IGameImage Base = BaseAnimator.Image;
            if ( Base.CheckIfNeedsToLoad() )
            {
                return true; //not loaded yet
            }
            
            // The same centred growth as in RenderBaseOnly. It happens after the viewport test, so
            // the grown area is not culled.
            if (TypeData.CrossTileSizeUpToImageIfWouldDrawSmaller)
            {
                int BaseWidth = Base.SpriteWidth;
                int BaseHeight = Base.SpriteHeight;
                if (EffectiveWidth < BaseWidth)
                {
                    EffectiveX -= (BaseWidth - EffectiveWidth) / 2;
                    EffectiveWidth = BaseWidth;
                }
                if (EffectiveHeight < BaseHeight)
                {
                    EffectiveY -= (BaseHeight - EffectiveHeight) / 2;
                    EffectiveHeight = BaseHeight;
                }
            }

            Color EffectiveDiffuseColor = GetDiffuseEffective();

            // Repeat-wrapped images are tiled across the whole group area through UV offsets.
            // Other images are drawn once at the group origin at their own size.
            if ( Base.WrapMode == TextureWrapMode.Repeat )
            {
                float X = 0;
                float Y = 0;
                if ( TypeData.CrossTileIsAlignedToChunk0X )
                {
                    // C# % keeps the dividend's sign. For example, EffectiveX 200 with a 128-wide
                    // sprite gives -72, so the texture lines up with world X across tiles and
                    // groups.
                    X = -EffectiveX % Base.SpriteWidth;
                }
                if ( TypeData.CrossTileIsAlignedToChunk0Y )
                {
                    // Y is aligned from the group's bottom edge. For example, EffectiveY 100,
                    // height 64 and a 128-high sprite give -(164 % 128) = -36.
                    Y = -( EffectiveY + EffectiveHeight ) % Base.SpriteHeight;
                }

                // Moves the texture by one eighth of the viewport's centre X. For example, CenterX
                // 800 subtracts 100 from X.
                if ( TypeData.ViewportCenterXGetsAddedToUVX )
                    X -= ( ViewportRectangleInWorldCoordinates.CenterX >> 3 );


                X += TypeData.UVAnimationX + TypeData.GlobalUVOffsetX;
                Y += TypeData.UVAnimationY + TypeData.GlobalUVOffsetY;

                IZenmevelSkews Skew = null;

                // A skew is chosen only for the four angled side types. Every other side type
                // draws without skew.
                if ( TypeData.UseGroundAngledSkew )
                    switch(SideType)
                    {
                        case DisplaySideType.NWAngled:
                            Skew = TileLayerTypeData.AngledGroundNWSkew;
                            break;
                        case DisplaySideType.NEAngled:
                            Skew = TileLayerTypeData.AngledGroundNESkew;
                            break;
                        case DisplaySideType.SWAngled:
                            Skew = TileLayerTypeData.AngledGroundSWSkew;
                            break;
                        case DisplaySideType.SEAngled:
                            Skew = TileLayerTypeData.AngledGroundSESkew;
                            break;
                    }

                // Water draws the base twice with the same moving offsets. X sways by up to 40 at
                // speed 0.5 and Y by up to 10 at speed 0.2. The second copy uses WaterAlpha on the
                // WaterTransparent layer.
                if ( TypeData.DrawsWithWaterUVOffsets )
                {
                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Base, EffectiveX, EffectiveY, EffectiveDiffuseColor, TypeData.ShaderType, 0, 0, MirrorOnXAxis, MirrorOnYAxis,
                        X + Mathf.Sin( Game.Instance.NonSimTime * 0.5f ) * 40,
                        Y + Mathf.Sin( Game.Instance.NonSimTime * 0.2f ) * -10,
                        EffectiveWidth, EffectiveHeight, false /*this should always be false, the only place that we need a texture to refresh is for the map editor*/, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, Skew, TypeData.GetDrawLayer( false, false ) );
                    R.DrawImage( Base, EffectiveX, EffectiveY, ColorMath.FromAlphaAndColor( EffectiveDiffuseColor, TypeData.WaterAlpha ), TypeData.ShaderType, 0, 0, MirrorOnXAxis, MirrorOnYAxis,
                            X + Mathf.Sin( Game.Instance.NonSimTime * 0.5f ) * 40,
                            Y + Mathf.Sin( Game.Instance.NonSimTime * 0.2f ) * -10,
                            EffectiveWidth, EffectiveHeight, false /*this should always be false, the only place that we need a texture to refresh is for the map editor*/, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, Skew, DrawLayer.WaterTransparent );
                }
                else
                {
                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Base, EffectiveX, EffectiveY, EffectiveDiffuseColor, TypeData.ShaderType, 0, 0, MirrorOnXAxis, MirrorOnYAxis, X, Y, EffectiveWidth, EffectiveHeight, false /*this should always be false, the only place that we need a texture to refresh is for the map editor*/, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, Skew, TypeData.GetDrawLayer( false, false ) );
                }


                // If the overlay is not aligned to chunk 0, X and Y carry over from the base. They
                // then already include the base UV animation, global offset, and any viewport
                // term. The overlay's own animation is added on top. This path uses
                // OverlayShaderType, while the other always-on overlay draws use ShaderType.
                if ( TypeData.OverlayAlwaysImage != null )
                {
                    Base = TypeData.OverlayAlwaysImage;

                    if ( TypeData.CrossTileIsAlignedToChunk0X )
                        X = -EffectiveX % Base.SpriteWidth;
                    if ( TypeData.CrossTileIsAlignedToChunk0Y )
                        Y = -( EffectiveY + EffectiveHeight ) % Base.SpriteHeight;

                    X += TypeData.UVAnimationXOverlay;
                    Y += TypeData.UVAnimationYOverlay;

                    // The sine sway is added only when its offset is positive. Zero or negative
                    // settings turn it off.
                    if ( TypeData.UVAnimationSineOffsetXOverlay > 0 )
                        X += Mathf.Sin( Game.Instance.NonSimTime * TypeData.UVAnimationSineSpeedXOverlay ) * TypeData.UVAnimationSineOffsetXOverlay;
                    if ( TypeData.UVAnimationSineOffsetYOverlay > 0 )
                        Y += Mathf.Sin( Game.Instance.NonSimTime * TypeData.UVAnimationSineSpeedYOverlay ) * TypeData.UVAnimationSineOffsetYOverlay;

                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Base, EffectiveX, EffectiveY, EffectiveDiffuseColor, TypeData.OverlayShaderType, 0, 0, MirrorOverlayOnXAxis, false, X, Y, EffectiveWidth, EffectiveHeight, false /*this should always be false, the only place that we need a texture to refresh is for the map editor*/, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, Skew, TypeData.GetDrawLayer( true, false ) );
                }
            }
            else
            {
                TypeData.SetHSVIfNeeded(R);
                // Drawn from EffectiveRect, which lacks the offsets, so the offsets are added
                // here. Size and the grown area are ignored in favour of the sprite's own size and
                // ImageSkews.
                R.DrawImage( Base, EffectiveRect.X + TypeData.DrawOffsetX, EffectiveRect.Y + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, 0, 0, MirrorOnXAxis, MirrorOnYAxis, false, DrawFrom.UpperLeftGameUnits, TypeData.ImageSkews, TypeData.GetDrawLayer( false, false ) );
                if ( TypeData.OverlayAlwaysImage != null )
                {
                    Base = TypeData.OverlayAlwaysImage;

                    TypeData.SetHSVIfNeeded(R);
                    R.DrawImage( Base, EffectiveRect.X + TypeData.DrawOffsetX, EffectiveRect.Y + TypeData.DrawOffsetY, EffectiveDiffuseColor, TypeData.ShaderType, 0, 0, MirrorOverlayOnXAxis, false, false, DrawFrom.UpperLeftGameUnits, TypeData.ImageSkews, TypeData.GetDrawLayer( true, false ) );
                }
            }
            return true;
        }
        catch ( Exception e )
        {
            // HasLoggedErrorNonSim limits the report to one per tile, however many frames keep
            // throwing.
            if ( Tile != null
              && !Tile.HasLoggedErrorNonSim )
            {
                ZenmevelDebugging.TellTheDeveloper( e.ToString() );
                Tile.HasLoggedErrorNonSim = true;
            }
            return false;
        }
    }
    /// <summary>
    /// Writes the layer type and, if the type is not None, the mirroring flags.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        // Writes the serialized type, not the effective one, so a temporary type set without
        // saving never reaches the buffer.
        Buffer.Add( (int)typeForSerializationDoNotSetDirectly );

        // Chooses between the current data and a lookup of the saved type. A saved None writes no
        // mirror code, matching ReadStateString, which reads one only for types other than None.
        // The codes are 0 for no override or no mirroring, 1 for X, 2 for Y and 3 for both.
        TileLayerTypeData TypeDataToUse = TypeData;
        if ( typeForSerializationDoNotSetDirectly != TypeDataToUse.Type )
            TypeDataToUse = TileLayerTypeData.Lookup[(int)typeForSerializationDoNotSetDirectly];
        if ( TypeDataToUse.Type != TileLayerType.None )
        {
            if ( !HaveOverridedMirroringFlags )
                Buffer.AddDelimiterAnd( 0 );
            else if ( MirrorOnXAxis && !MirrorOnYAxis )
                Buffer.AddDelimiterAnd( 1 );
            else if ( !MirrorOnXAxis && MirrorOnYAxis )
                Buffer.AddDelimiterAnd( 2 );
            else if ( MirrorOnXAxis && MirrorOnYAxis )
                Buffer.AddDelimiterAnd( 3 );
            else
                Buffer.AddDelimiterAnd( 0 );
        }
    }
    /// <summary>
    /// The type has already been read by the caller. For a type other than None, this reads the
    /// mirror code and, for versions below 18, two optional legacy blocks. The read order must
    /// match what SerializeTo and older writers put in the buffer.
    /// </summary>
    public void ReadStateString( TileLayerType TileLayerType, ZenmevelDeserializationBuffer InputBuffer, int DeserializationChunkDataVersion )
    {
        if ( TileLayerType != TileLayerType.None )
        {
            SetTileLayerType( TileLayerType, true );
            int rawMirrors = InputBuffer.ReadInt32();
            // A code of 0 leaves MirrorOnXAxis and MirrorOnYAxis untouched, so values from
            // ConstructNonSerializedData or earlier state remain.
            HaveOverridedMirroringFlags = rawMirrors > 0;
            if ( HaveOverridedMirroringFlags )
            {
                MirrorOnXAxis = rawMirrors == 1 || rawMirrors == 3;
                MirrorOnYAxis = rawMirrors == 2 || rawMirrors == 3;
            }
            // The legacy blocks are read and thrown away only to keep the buffer position right.
            // Each bool says whether its block follows: three ints after the first and two after
            // the second.
            if ( DeserializationChunkDataVersion < 18 )
            {
                //these prior two position bools used to be there, but they haven't been used since v15, which means that no maps since that time should have them. However, in some 18 versions, they were still sometimes there (from when they were originally used in v9), and if that happens, they screw stuff up if not handled
                //Previously saved v18 files, and all v19 and later versions, will not be an issue, since those v17 bools are removed
                if ( InputBuffer.ReadBool() )
                {
                    //This tile has an XPosition; but again that should not ever happen
                    InputBuffer.ReadInt32(); //tileX
                    InputBuffer.ReadInt32(); //tilePos
                    InputBuffer.ReadInt32(); //unused int
                }
                if ( InputBuffer.ReadBool() )
                {
                    //This tile has a YPosition
                    InputBuffer.ReadInt32(); //tileY
                    InputBuffer.ReadInt32(); //tilePos
                }
            }
        }
    }
    /// <summary>
    /// After this call the Tile is gone. RenderCrossTileLayer returns early, but RenderBaseOnly,
    /// RenderOverlayIfExists and ConstructNonSerializedData dereference Tile. ParentLayer is
    /// cleared before CrossTileData is dropped, so this layer's group data no longer points at the
    /// parent.
    /// </summary>
    public void PerformPostDropToDiskLogic()
    {
        //set our cross references to null, so we don't spread
        //memory leaks


        this.Tile = null;
        if ( CrossTileData != null )
        {
            CrossTileData.ParentLayer = null;
            CrossTileData = null;
        }
    }

    /// <summary>
    /// The work runs in order. It works out SideType from neighbouring tiles, picks the base
    /// animator along with mirroring and rotation, then may replace SideType with an angled one.
    /// That last step runs after the animator is chosen, so an angled SideType set here affects
    /// overlays and skew but not this call's animator.
    /// </summary>
    public void ConstructNonSerializedData( MersenneTwister RandomForPickingDoodadsAndSuch, Tile[][] TileArray, int ChunkWidthInTiles, int ChunkHeightInTiles )
    {
        if ( TypeData.UsesDisplaySideType )
        {
            // Positions are within the chunk. TileArray is indexed by row and then column, and a
            // neighbour beyond the chunk edge counts as no edge.
            int AbsoluteColumnInMap = this.Tile.ColumnInChunk;
            int AbsoluteRowInMap = this.Tile.RowInChunk;
            int LayerToUse = (int)TypeData.UsesDisplaySideTypeOf;
            // A peer layer that already has a side type other than NWES lends it directly,
            // skipping the neighbour test.
            DisplaySideType tempSideType = this.Tile.GetLayerDisplaySideTypeByIndex( LayerToUse );
            if ( tempSideType != DisplaySideType.NWES )
                SideType = tempSideType;
            else
            {
                TileLayerTypeData PeerTypeData = this.Tile.GetLayerTypeData( LayerToUse );
                // A flag is true when the neighbour does not match the peer type, meaning an edge
                // faces that way. For example, unlike tiles above and to the right with like tiles
                // left and below give NE.
                bool TopMatches = AbsoluteRowInMap > 0 && !TileArray[AbsoluteRowInMap - 1][AbsoluteColumnInMap].GetDoesTileLayerTypeMatch( PeerTypeData );
                bool BottomMatches = AbsoluteRowInMap < ChunkHeightInTiles - 1 && !TileArray[AbsoluteRowInMap + 1][AbsoluteColumnInMap].GetDoesTileLayerTypeMatch( PeerTypeData );
                bool LeftMatches = AbsoluteColumnInMap > 0 && !TileArray[AbsoluteRowInMap][AbsoluteColumnInMap - 1].GetDoesTileLayerTypeMatch( PeerTypeData );
                bool RightMatches = AbsoluteColumnInMap < ChunkWidthInTiles - 1 && !TileArray[AbsoluteRowInMap][AbsoluteColumnInMap + 1].GetDoesTileLayerTypeMatch( PeerTypeData );

                // The tree maps the four flags to one of sixteen side types. An edge on all four
                // sides gives NWES and no edge gives None. Right maps to E and left to W.
                if ( TopMatches )
                {
                    if ( RightMatches )
                    {
                        if ( LeftMatches )
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.NWES;
                            else
                                SideType = DisplaySideType.NWE;
                        }
                        else
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.NES;
                            else
                                SideType = DisplaySideType.NE;
                        }
                    }
                    else
                    {
                        if ( LeftMatches )
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.NWS;
                            else
                                SideType = DisplaySideType.NW;
                        }
                        else
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.NS;
                            else
                                SideType = DisplaySideType.N;
                        }
                    }
                }
                else
                {
                    if ( RightMatches )
                    {
                        if ( LeftMatches )
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.SWE;
                            else
                                SideType = DisplaySideType.EW;
                        }
                        else
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.SE;
                            else
                                SideType = DisplaySideType.E;
                        }
                    }
                    else
                    {
                        if ( LeftMatches )
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.SW;
                            else
                                SideType = DisplaySideType.W;
                        }
                        else
                        {
                            if ( BottomMatches )
                                SideType = DisplaySideType.S;
                            else
                                SideType = DisplaySideType.None;
                        }
                    }
                }
            }
        }
        // Without side-based art, the animator is picked at random from the centre list, and
        // mirroring and rotation are left as they were.
        if ( !TypeData.SetsMainAnimatorFromSideType )
        {
            if ( TypeData.BaseCenterAnimators != null && TypeData.BaseCenterAnimators.Count > 0 )
                BaseAnimator = TypeData.BaseCenterAnimators[RandomForPickingDoodadsAndSuch.Next( 0, TypeData.BaseCenterAnimators.Count )];
        }
        else
        {
            // BaseAnimator is reset first. For None, or a side type whose list is null or empty,
            // it stays null and no base is drawn. Mirror flags and rotation are only set, never
            // cleared, here.
            BaseAnimator = null;
            List<OtherAnimator> piecesToUse = null;
            switch ( SideType )
            {
                // The number and order of NextBool and Next calls set which values later tiles
                // draw from the shared generator.
                case DisplaySideType.NWES:
                {
                    piecesToUse = TypeData.BaseCenterAnimators;

                    if ( TypeData.UsesDisplaySideType )
                        MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool();
                    break;
                }
                // Single-edge tiles share the north art. S flips it on Y, while E and W rotate it
                // by 90 and 270.
                case DisplaySideType.N:
                {
                    piecesToUse = TypeData.BaseNorthAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); break;
                }
                case DisplaySideType.S:
                {
                    piecesToUse = TypeData.BaseNorthAnimators; MirrorOnYAxis = true; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); break;
                }
                case DisplaySideType.E:
                {
                    piecesToUse = TypeData.BaseNorthAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); BaseRotationDegrees = 90; break;
                }
                case DisplaySideType.W:
                {
                    piecesToUse = TypeData.BaseNorthAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); BaseRotationDegrees = 270; break;
                }
                // Corners reuse the NW art: mirrored on X for NE, on Y for SW, and on both for SE.
                case DisplaySideType.NW:
                {
                    piecesToUse = TypeData.BaseNorthWestAnimators; break;
                }
                case DisplaySideType.NE:
                {
                    piecesToUse = TypeData.BaseNorthWestAnimators; MirrorOnXAxis = true; break;
                }
                case DisplaySideType.SW:
                {
                    piecesToUse = TypeData.BaseNorthWestAnimators; MirrorOnYAxis = true; break;
                }
                case DisplaySideType.SE:
                {
                    piecesToUse = TypeData.BaseNorthWestAnimators; MirrorOnYAxis = true; MirrorOnXAxis = true; break;
                }
                // Three-edge tiles reuse the NWE art. SWE flips it on Y, NWS rotates it by 270,
                // and NES by 90.
                case DisplaySideType.NWE:
                {
                    piecesToUse = TypeData.BaseNorthWestEastAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); break;
                }
                case DisplaySideType.SWE:
                {
                    piecesToUse = TypeData.BaseNorthWestEastAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); MirrorOnYAxis = true; break;
                }
                case DisplaySideType.NWS:
                {
                    piecesToUse = TypeData.BaseNorthWestEastAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); BaseRotationDegrees = 270; break;
                }
                case DisplaySideType.NES:
                {
                    piecesToUse = TypeData.BaseNorthWestEastAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); BaseRotationDegrees = 90; break;
                }
                // Opposite-edge tiles share the NS art with random flips on both axes, and EW also
                // turns by 90.
                case DisplaySideType.NS:
                {
                    piecesToUse = TypeData.BaseNorthSouthAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); MirrorOnYAxis = RandomForPickingDoodadsAndSuch.NextBool(); break;
                }
                case DisplaySideType.EW:
                {
                    piecesToUse = TypeData.BaseNorthSouthAnimators; MirrorOnXAxis = RandomForPickingDoodadsAndSuch.NextBool(); MirrorOnYAxis = RandomForPickingDoodadsAndSuch.NextBool(); BaseRotationDegrees = 90; break;
                }
                // Angled tiles reuse the NW angled art, mirrored the same way as the plain
                // corners.
                case DisplaySideType.NWAngled:
                {
                    piecesToUse = TypeData.BaseNorthWestAngledAnimators; break;
                }
                case DisplaySideType.NEAngled:
                {
                    piecesToUse = TypeData.BaseNorthWestAngledAnimators; MirrorOnXAxis = true; break;
                }
                case DisplaySideType.SWAngled:
                {
                    piecesToUse = TypeData.BaseNorthWestAngledAnimators; MirrorOnYAxis = true; break;
                }
                case DisplaySideType.SEAngled:
                {
                    piecesToUse = TypeData.BaseNorthWestAngledAnimators; MirrorOnYAxis = true; MirrorOnXAxis = true; break;
                }
            }
            if ( piecesToUse != null && piecesToUse.Count > 0 )
                BaseAnimator = piecesToUse[RandomForPickingDoodadsAndSuch.Next( 0, piecesToUse.Count )];
        }
        // This test uses the layer's own LayerFunction as the peer layer rather than
        // UsesDisplaySideTypeOf, and it always ends with one of the four angled side types. For
        // example, an unlike tile above with a like tile to the left gives NEAngled.
        if ( TypeData.UseGroundAngledSkew || TypeData.MirrorOnXIfHasUnlikeTileToLeft || TypeData.MirrorOverlayOnXIfHasUnlikeTileToLeft )
        {
            int AbsoluteColumnInMap = this.Tile.ColumnInChunk;
            int AbsoluteRowInMap = this.Tile.RowInChunk;
            int LayerToUse = (int)TypeData.LayerFunction;
            TileLayerTypeData PeerTypeData = this.Tile.GetLayerTypeData( LayerToUse );
            bool TopMatches = AbsoluteRowInMap > 0 && !TileArray[AbsoluteRowInMap - 1][AbsoluteColumnInMap].GetDoesTileLayerTypeMatch( PeerTypeData );
            bool LeftMatches = AbsoluteColumnInMap > 0 && !TileArray[AbsoluteRowInMap][AbsoluteColumnInMap - 1].GetDoesTileLayerTypeMatch( PeerTypeData );
            if ( TopMatches )
            {
                if ( LeftMatches )
                {
                    SideType = DisplaySideType.NWAngled;
                }
                else
                {
                    SideType = DisplaySideType.NEAngled;
                }
            }
            else
            {
                if ( LeftMatches )
                {
                    SideType = DisplaySideType.SWAngled;
                }
                else
                {
                    SideType = DisplaySideType.SEAngled;
                }
            }
            // An unlike tile to the left also turns on X mirroring for the base, the overlay, or
            // both, depending on the type's flags.
            if ( LeftMatches )
            {
                if ( TypeData.MirrorOnXIfHasUnlikeTileToLeft )
                    MirrorOnXAxis = true;
                if ( TypeData.MirrorOverlayOnXIfHasUnlikeTileToLeft )
                    MirrorOverlayOnXAxis = true;
            }
        }
    }

    /// <summary>
    /// Turns SideType into the set of overlay groups RenderOverlayIfExists draws. E uses the normal
    /// side and W the flipped side, and the NW and SW angled cases mirror their art. Side types
    /// with no case, such as None, leave every group off.
    /// </summary>
    public OverlayData GetOverlayFromSideType()
    {
        // The struct local is declared without new, so each field has to be assigned before it is
        // returned. A new OverlayData field needs a line here as well.
        OverlayData result;
        result.UseTop = false;
        result.UseTopAngled = false;
        result.UseBottom = false;
        result.UseBottomAngled = false;
        result.UseSideNormal = false;
        result.UseSideFlipped = false;
        result.IsAngleFlipped = false;


        switch ( SideType )
        {
            case DisplaySideType.None: break;
            case DisplaySideType.NWES:
            {
                result.UseTop = true;
                result.UseBottom = true;
                result.UseSideNormal = true;
                result.UseSideFlipped = true;
                break;
            }
            case DisplaySideType.N:
            {
                result.UseTop = true;
                break;
            }
            case DisplaySideType.S:
            {
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.E:
            {
                result.UseSideNormal = true;
                break;
            }
            case DisplaySideType.W:
            {
                result.UseSideFlipped = true;
                break;
            }
            case DisplaySideType.NW:
            {
                result.UseSideFlipped = true;
                result.UseTop = true;
                break;
            }
            case DisplaySideType.NE:
            {
                result.UseSideNormal = true;
                result.UseTop = true;
                break;
            }
            case DisplaySideType.SW:
            {
                result.UseSideFlipped = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.SE:
            {
                result.UseSideNormal = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.NWE:
            {
                result.UseSideNormal = true;
                result.UseSideFlipped = true;
                result.UseTop = true;
                break;
            }
            case DisplaySideType.SWE:
            {
                result.UseSideNormal = true;
                result.UseSideFlipped = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.NWS:
            {
                result.UseSideFlipped = true;
                result.UseTop = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.NES:
            {
                result.UseSideNormal = true; 
                result.UseTop = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.NS:
            {
                result.UseTop = true;
                result.UseBottom = true;
                break;
            }
            case DisplaySideType.EW:
            {
                result.UseSideNormal = true;
                result.UseSideFlipped = true;
                break;
            }
            case DisplaySideType.NWAngled:
            {
                result.IsAngleFlipped = true;
                result.UseTopAngled = true;
                break;
            }
            case DisplaySideType.NEAngled:
            {
                result.UseTopAngled = true;
                break;
            }
            case DisplaySideType.SWAngled:
            {
                result.IsAngleFlipped = true;
                result.UseBottomAngled = true;
                break;
            }
            case DisplaySideType.SEAngled:
            {
                result.UseBottomAngled = true;
                break;
            }
        }
        return result;
    }
}
