/*
 * Holds the rendering, collision and cross-tile settings for each tile layer type, one instance
 * per TileLayerType value. Initialize builds every instance into the static Lookup array, indexed
 * by the enum value. The constructor configures an instance in stages: a switch on the type, then
 * a second switch that attaches edge overlay images, then normalization of cross-tile sizes,
 * minimap flags and shader defaults. Animators created with a frame count above 1, and instances
 * with UV scrolling and a positive period, go into two static lists that UpdateAnimators walks
 * each frame, along with the shared IceAgeHue. Renderers call GetDrawLayer and GetMatchesType, and
 * textures move through PreloadAllImages, UnloadAllImages and UnloadAllTileLayerImages.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One instance describes one TileLayerType, and the constructor sets all of its configuration.
/// Callers reach an instance through Lookup[(int)Type] and read its public fields. The static
/// members hold the shared update lists and the hue that every instance reads.
/// </summary>
public class TileLayerTypeData
{
    /// <summary>
    /// The enum value this instance was built for. GetMatchesType compares it directly, and
    /// GetRandomLavaLayerTypeData collects it for lava types.
    /// </summary>
    public TileLayerType Type;
    /// <summary>
    /// Created fresh for every type, with IsTileLayer and IsAbleToBePlacedOnNonGroundLocations
    /// always set. The type switch then adds flags such as IsGround, IsFloor, IsAngled,
    /// CannotBeStoodUpon, IsTopSolidOnly and WaterType. GetMatchesType reads this profile's IsFloor
    /// flag, not the IsFloor field of this class.
    /// </summary>
    public CollisionProfile CollisionProfile;
    /// <summary>
    /// Writes the shared IceAgeHue into the renderer's NextHueShift only when UseIceAgeHue is set.
    /// For every other type the renderer's current NextHueShift is left untouched, so whatever was
    /// set before this call stays in effect.
    /// </summary>
    public void SetHSVIfNeeded( UnityRenderer R )
    {
        if ( UseIceAgeHue ) R.NextHueShift = IceAgeHue;
    }

    /// <summary>
    /// Shorthand for the next overload with IsImmuneToOverallRotations false. Each filename becomes
    /// an animator created with 1, false and 20f ahead of the compression and wrap settings. None
    /// of these animators is registered for per-frame updates, because that overload never touches
    /// the static animated list.
    /// </summary>
    private void AddOtherAnimatorsToList( ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode, params string[] Filenames )
    {
        AddOtherAnimatorsToList(ref List, NumberToAdd, Compression, WrapMode, false, Filenames);
    }
    /// <summary>
    /// Creates the list through the ref parameter if it is still null, so a field such as
    /// BaseCenterAnimators can be passed while null and comes back filled. One animator is created
    /// per filename and that same instance is appended NumberToAdd times. With NumberToAdd 0 the
    /// animator is built but nothing is added.
    /// </summary>
    private void AddOtherAnimatorsToList( ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode, bool IsImmuneToOverallRotations, params string[] Filenames )
    {
        if ( List == null ) List = new List<OtherAnimator>();
        OtherAnimator A;
        for ( int i = 0; i < Filenames.Length; i++ )
        {
            A = OtherAnimator.Create( Filenames[i], 1, false, 20f, Compression,WrapMode );
            // The rotation flag is set on every image of the animator rather than on the animator
            // itself. The water bases, the top solid platforms and InitializeStandardFloor go
            // through this path with the flag on.
            if ( IsImmuneToOverallRotations )
            {
                for ( int k = 0; k < A.Images.Length; k++ )
                    A.Images[k].IsImmuneToOverallRotations = true;
            }
            // The repeated entries are the same object, so they share frames and any animation
            // state the animator keeps.
            for ( int k = 0; k < NumberToAdd; k++ )
                List.Add( A );
        }
    }

    /// <summary>
    /// Metadata-driven variant: each AnimatorMetadata supplies its own filename, frame count,
    /// looping flag and speed. An animator with more than one frame is registered in
    /// TileLayerTypeDataAnimatorsThatAreActuallyAnimated, so UpdateAnimators ticks it. This
    /// overload has no rotation-immunity option.
    /// </summary>
    private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
                                         params AnimatorMetadata[] AnimatorTypes)
    {
        if ( List == null ) List = new List<OtherAnimator>();
        AnimatorMetadata Metadata;
        OtherAnimator A;
        for ( int i = 0; i < AnimatorTypes.Length; i++ )
        {
            Metadata = AnimatorTypes[i];
            A = OtherAnimator.Create( Metadata.Filename, Metadata.NumberOfFrames, Metadata.IsAnimationLooping, Metadata.AnimationSpeed, Compression,
                                        WrapMode );
            // A frame count of 0 or 1 keeps the animator out of the static list that
            // UpdateAnimators walks.
            if (Metadata.NumberOfFrames > 1)
                TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Add( A );
            for ( int k = 0; k < NumberToAdd; k++ )
                List.Add( A );
        }
    }

    /// <summary>
    /// Full variant used for the liquid toppers: the caller chooses MaxAnimationIndex, looping and
    /// speed, and can mark the images rotation-immune. For example, the water toppers pass 0 and
    /// are not registered, while the lava topper passes 5 and speed 2f and is registered.
    /// </summary>
    private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
                                         bool IsImmuneToOverallRotations,
                                         int MaxAnimationIndex, bool IsAnimationLooping, float AnimationSpeed, params string[] Filenames)
    {
        if ( List == null ) List = new List<OtherAnimator>();
        OtherAnimator A;
        for ( int i = 0; i < Filenames.Length; i++ )
        {
            A = OtherAnimator.Create( Filenames[i], MaxAnimationIndex, IsAnimationLooping, AnimationSpeed, Compression, WrapMode);
            // Registration happens once per filename, before the NumberToAdd loop. An animator
            // appended several times to the list is therefore in the static list once and is
            // ticked once per UpdateAnimators call.
            if (MaxAnimationIndex > 1)
                TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Add( A );
            if (IsImmuneToOverallRotations)
            {
                for ( int k = 0; k < A.Images.Length; k++ )
                    A.Images[k].IsImmuneToOverallRotations = true;
            }
            for ( int k = 0; k < NumberToAdd; k++ )
                List.Add( A );
        }
    }

    /// <summary>
    /// Picks the draw layer from LayerFunction plus the two flags. Only CenterWalls reads
    /// IsForMiddlelay, and it tests middlelay before overlay, so passing both true gives the
    /// Middlelay layer. BG and BGForward ignore IsForMiddlelay and return their plain or Overlay
    /// layer. Any other LayerFunction value falls back to TileFunction_BG.
    /// </summary>
    public DrawLayer GetDrawLayer( bool IsForOverlay, bool IsForMiddlelay )
    {
        switch ( LayerFunction )
        {
            case TileLayerFunction.BG:
                if ( IsForOverlay ) return DrawLayer.TileFunction_BG_Overlay;
                return DrawLayer.TileFunction_BG;
            // BGForward splits on DrawsLate. The top solid platforms set it, so with IsForOverlay
            // true they get TileFunction_BGForward_Late_Overlay, and otherwise
            // TileFunction_BGForward_Late.
            case TileLayerFunction.BGForward:
                if ( DrawsLate )
                {
                    if ( IsForOverlay ) return DrawLayer.TileFunction_BGForward_Late_Overlay;
                    return DrawLayer.TileFunction_BGForward_Late;
                }
                if ( IsForOverlay ) return DrawLayer.TileFunction_BGForward_Early_Overlay;
                return DrawLayer.TileFunction_BGForward_Early;
            // CenterWalls is the default LayerFunction, so ground, shadow floor, stair and glass
            // types all land here. Floors, stairs and glass set DrawsAtFloorLayerInsteadOfGround,
            // which moves them to the Low wall layers. Ground types leave it false and stay on the
            // High layers.
            case TileLayerFunction.CenterWalls:
                if ( DrawsAtFloorLayerInsteadOfGround )
                {
                    if ( IsForMiddlelay ) return DrawLayer.TileFunction_CenterWallsLow_Middlelay;
                    if ( IsForOverlay ) return DrawLayer.TileFunction_CenterWallsLow_Overlay;
                    return DrawLayer.TileFunction_CenterWallsLow;
                }
                if ( IsForMiddlelay ) return DrawLayer.TileFunction_CenterWallsHigh_Middlelay;
                if ( IsForOverlay ) return DrawLayer.TileFunction_CenterWallsHigh_Overlay;
                return DrawLayer.TileFunction_CenterWallsHigh;
            default:
                return DrawLayer.TileFunction_BG;
        }
    }

    /// <summary>
    /// Normal unless a case changes it. In the constructor only LavaFlowing does, switching to
    /// NormalAffectsLighting.
    /// </summary>
    public ShaderType ShaderType = ShaderType.Normal;
    /// <summary>
    /// Invalid means "not chosen". The end of the constructor copies ShaderType into it, so the
    /// overlay shader follows the base shader unless a type assigns one; no constructor case
    /// assigns one, so lava's overlay also gets NormalAffectsLighting.
    /// </summary>
    public ShaderType OverlayShaderType = ShaderType.Invalid;
    /// <summary>
    /// No constructor case sets this true; platforms and glass set false explicitly. Only
    /// InitializeStandardFloor turns it on.
    /// </summary>
    public bool IsOpaque = false;

    /// <summary>
    /// This is only used to decide whether a point makes sky
    /// </summary>
    public bool IsGlassOrSky = false;

    public int VerticalTileSortingOffsetY = 0;
    public bool IsHole = false;

    /// <summary>
    /// Other types that GetMatchesType treats as the same surface, checked only from this
    /// instance's side. Ground and background types list their Angled partner and each Angled type
    /// lists its base, so those pairs match in both directions. The shadow floors list all thirteen
    /// floor types.
    /// </summary>
    public TileLayerType[] MatchingTypes = null;

    public TileBehaviorType TileBehaviorTypeToSet = TileBehaviorType.Normal;

    public bool CanBeSeededOnWater = false;
    public bool CanOverrideDoNotAlterTilesFurther = false;

    /// <summary>
    /// The constructor fills only BaseCenterAnimators here, plus OverlayNorthAnimators below. The
    /// other base lists stay null unless assigned elsewhere, and the preload and unload loops skip
    /// any list that is null.
    /// </summary>
    public List<OtherAnimator> BaseCenterAnimators = null;
    public List<OtherAnimator> BaseNorthAnimators = null;
    public List<OtherAnimator> BaseNorthWestAnimators = null;
    public List<OtherAnimator> BaseNorthWestAngledAnimators = null;
    public List<OtherAnimator> BaseNorthWestEastAnimators = null;
    public List<OtherAnimator> BaseNorthSouthAnimators = null;

    /// <summary>
    /// The constructor fills this only for WaterFlowing, WaterBlack and LavaFlowing, each with its
    /// topper animator.
    /// </summary>
    public List<OtherAnimator> OverlayNorthAnimators = null;
    public GameImage OverlayAlwaysImage = null;

    /// <summary>
    /// The end of the constructor forces this on whenever SetsMainAnimatorFromSideType is set.
    /// Every ground, background, wall, shadow-floor and liquid case also sets it directly.
    /// </summary>
    public bool UsesDisplaySideType = false;
    public bool SetsMainAnimatorFromSideType = false;
    /// <summary>
    /// Length serves as "not chosen". A type that turns on UsesDisplaySideType without choosing
    /// gets its own LayerFunction copied in, so the water types end up with BG. A type with
    /// UsesDisplaySideType off keeps Length.
    /// </summary>
    public TileLayerFunction UsesDisplaySideTypeOf = TileLayerFunction.Length;

    /// <summary>
    /// The default of 0.1 is kept by WaterFlowing. WaterBlack raises it to 0.6 and LavaFlowing to
    /// 0.8.
    /// </summary>
    public float WaterAlpha = .1f;

    /// <summary>
    /// Set only by the three liquid types, which are also the only ones with UV scrolling.
    /// </summary>
    public bool DrawsWithWaterUVOffsets = false;

    /// <summary>
    /// UpdateNonSim adds UVXSpeed and UVYSpeed times GameDeltaTime to UVAnimationX and
    /// UVAnimationY, then wraps both into 0..UVXYMax, so UVXYMax is the period in offset units. The
    /// constructor registers the instance for these updates only when UsesUVAnimation is set and
    /// UVXYMax is above 0.
    /// </summary>
    public bool UsesUVAnimation = false;
    public float UVXSpeed = 0f;
    public float UVYSpeed = 0f;
    public float UVAnimationX = 0f;
    public float UVAnimationY = 0f;
    public int UVXYMax = 0;

    /// <summary>
    /// Overlay scrolling works the same way with its own period, for example 512 for water and 32
    /// for lava. These values advance only on instances that UpdateAnimators walks, and those are
    /// chosen by the base UsesUVAnimation and UVXYMax test, not by this flag.
    /// </summary>
    public bool UsesUVAnimationOverlay = false;
    public float UVXSpeedOverlay = 0f;
    public float UVYSpeedOverlay = 0f;
    public float UVAnimationXOverlay = 0f;
    public float UVAnimationYOverlay = 0f;
    public int UVXYMaxOverlay = 0;

    public float UVAnimationSineOffsetXOverlay = 0f;
    public float UVAnimationSineOffsetYOverlay = 0f;
    public float UVAnimationSineSpeedXOverlay = 0f;
    public float UVAnimationSineSpeedYOverlay = 0f;


    /// <summary>
    /// This one gets slightly different behavior from the others, in that it is only applied at render time when drawing the tile,
    /// instead of being permanently applied to the renderer.  That's so that other non-tile stuff isn't affected.
    /// </summary>
    public bool UseIceAgeHue = false;

    /// <summary>
    /// True by default. Four background families turn it off: IceAgeIce, CraggyHighlandsRock,
    /// OceanShallows and EvergreenForest. These are exactly the ones whose overlays load from a
    /// separate Background folder.
    /// </summary>
    public bool DarkenDiffuseColorOfOverlayIfBG = true;

    /// <summary>
    /// Shared by every instance and changed only by UpdateAnimators. It rises by 0.1 per unit of
    /// GameDeltaTime and snaps back to 0 once it passes 1, so for non-negative deltas it stays
    /// within 0..1.
    /// </summary>
    public static float IceAgeHue = 0f;

    /// <summary>
    /// Types that never assign this stay on CenterWalls: ground, angled ground, shadow floors,
    /// stairs and glass. GetDrawLayer and the minimap rule near the end of the constructor both
    /// branch on it.
    /// </summary>
    public TileLayerFunction LayerFunction = TileLayerFunction.CenterWalls;

    public bool IsWall = false; //alignment needed for two-way skin application
    /// <summary>
    /// Separate from CollisionProfile.IsFloor, which is what GetMatchesType reads. In this class
    /// only InitializeStandardFloor sets this field.
    /// </summary>
    public bool IsFloor = false; //alignment needed for two-way skin application

    /// <summary>
    /// Angled ground, angled background and stair types set this directly. The constructor also
    /// forces it on whenever any Definitely, Prefers or Max claim size is above 1, which covers
    /// every type given an 8x8 or 16-row maximum.
    /// </summary>
    public bool UseCrossTileLogic = false;
    public bool UseAutomatedCrossTileLogic = false;
    public bool UseGroundAngledSkew = false;
    /// <summary>
    /// All claim sizes default to 1. Once the constructor finishes, each axis's Max and Check
    /// values are at least that axis's Definitely and Prefers values.
    /// </summary>
    public int CrossTileDefinitelyMustClaimRows = 1;
    public int CrossTileDefinitelyMustClaimColumns = 1;
    public int CrossTilePrefersToClaimRows = 1;
    public int CrossTilePrefersToClaimColumns = 1;
    public int CrossTileCheckClaimRows = 1;
    public int CrossTileCheckClaimColumns = 1;
    public int CrossTileMaxClaimRows = 1;
    public int CrossTileMaxClaimColumns = 1;
    /// <summary>
    /// Both alignment flags default to true. Only the stair types clear them, and only the stair
    /// types set CrossTileSizeUpToImageIfWouldDrawSmaller.
    /// </summary>
    public bool CrossTileIsAlignedToChunk0X = true;
    public bool CrossTileIsAlignedToChunk0Y = true;
    public bool CrossTileSizeUpToImageIfWouldDrawSmaller = false;

    /// <summary>
    /// The constructor sets DrawOffsetY only for the top solid platforms, with a value per platform
    /// style.
    /// </summary>
    public int DrawOffsetX = 0;
    public int DrawOffsetY = 0;
    public Color DiffuseColor = ColorMath.White;

    /// <summary>
    /// OverlayDrawOffsetY is set to -2 for both water types and to -10 for lava.
    /// </summary>
    public int OverlayDrawOffsetX = 0;
    public int OverlayDrawOffsetY = 0;

    public bool AlwaysMirrorOnXAxis = false;
    public bool AlwaysMirrorOnYAxis = false;
    public bool AllowedToMirrorOnXAxis = false;
    public bool AllowedToMirrorOnYAxis = false;
    /// <summary>
    /// Only the stair types set this flag.
    /// </summary>
    public bool MirrorOnXIfHasUnlikeTileToLeft = false;
    public bool MirrorOverlayOnXIfHasUnlikeTileToLeft = false;
    public bool UsesAngledCollisions = false;
    public bool ViewportCenterXGetsAddedToUVX = false;

    /// <summary>
    /// Once the constructor finishes, this can stay true only on types whose LayerFunction is
    /// CenterWalls. Any other type that set it is switched to CountsAsLightShadingOnMinimap
    /// instead.
    /// </summary>
    public bool CountsAsBlockedOnMinimap = false;
    public bool CountsAsLightShadingOnMinimap = false;
    public bool DrawsLate = false;

    public IZenmevelSkews ImageSkews = null;
    public float GlobalUVOffsetX = 0f;
    public float GlobalUVOffsetY = 0f;

    /// <summary>
    /// SetOverlays fills all five lists with one image each. The SetShadow methods fill only Top,
    /// Bottom and Side, as does the interior wall case. Floor and wall types therefore keep the two
    /// angled lists null.
    /// </summary>
    public List<GameImage> TopOverlays = null;
    public List<GameImage> TopAngledOverlays = null;
    public List<GameImage> BottomOverlays = null;
    public List<GameImage> BottomAngledOverlays = null;
    public List<GameImage> SideOverlays = null;
    public bool DrawsAtFloorLayerInsteadOfGround = false;

    /// <summary>
    /// Four shared skew objects, each passing 32 or -32 in a different one of its four constructor
    /// arguments. The constructor never assigns them to ImageSkews.
    /// </summary>
    public static IZenmevelSkews AngledGroundNWSkew = new ZenmevelAngledGroundSkews( 32, 0, 0, 0);
    public static IZenmevelSkews AngledGroundSWSkew = new ZenmevelAngledGroundSkews( 0, -32, 0, 0);
    public static IZenmevelSkews AngledGroundNESkew = new ZenmevelAngledGroundSkews( 0, 0, 32, 0);
    public static IZenmevelSkews AngledGroundSESkew = new ZenmevelAngledGroundSkews( 0, 0, 0, -32);

    /// <summary>
    /// Sized to hold every enum value below Length and indexed by (int)TileLayerType. Entries stay
    /// null until Initialize fills them.
    /// </summary>
    public static TileLayerTypeData[] Lookup = new TileLayerTypeData[(int)TileLayerType.Length];

    /// <summary>
    /// Configures the instance in four stages: base collision flags, a per-type switch for images
    /// and behaviour, a second switch for edge overlays, then normalization of minimap flags,
    /// cross-tile sizes, update registration, side-type and overlay shader defaults. The
    /// normalization must come last because it reads values set by both switches.
    /// </summary>
    public TileLayerTypeData( TileLayerType Type )
    {
        this.Type = Type;
        this.CollisionProfile = new CollisionProfile();
        this.CollisionProfile.IsTileLayer = true;
        this.CollisionProfile.IsAbleToBePlacedOnNonGroundLocations = true;

        // Declared outside the switch so that the angled ground, angled background and stair cases
        // can each assign it.
        string AngledBaseName;
        switch ( Type )
        {
            // Gets only IsGlassOrSky, with no images and LayerFunction left at CenterWalls.
            // Initialize never constructs Length, because its loop stops before that value.
            case TileLayerType.None:
            case TileLayerType.Length:
                IsGlassOrSky = true;
                break;
            // Marked as BG and glass-or-sky, with no images of their own.
            case TileLayerType.CopyBGFromTileAbove:
            case TileLayerType.CopyBGFromTileBelow:
            case TileLayerType.CopyBGFromFirstNonEmptySide:
            case TileLayerType.CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls:
                LayerFunction = TileLayerFunction.BG;
                IsGlassOrSky = true;
                break;
            case TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava:
                LayerFunction = TileLayerFunction.BG;
                IsGlassOrSky = true;
                break;

            // Both water types load their base from "LayerBases/Water/" plus the enum name, for
            // example "LayerBases/Water/WaterBlack", with rotation-immune images.
            case TileLayerType.WaterFlowing:
            case TileLayerType.WaterBlack:
            {
                AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, true, "LayerBases/Water/" + Type );
                if ( Type == TileLayerType.WaterBlack )
                {
                    // The topper passes 0 as MaxAnimationIndex, so it is not registered for
                    // per-frame animator updates. Its movement comes from the overlay UV scroll
                    // set below.
                    AddOtherAnimatorsToList(ref OverlayNorthAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, true, 0, false, 10f, "LayerBases/WaterTopper/WaterTopperBlack" );
                    WaterAlpha = .6f;
                }
                else
                {
                    AddOtherAnimatorsToList( ref OverlayNorthAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, true, 0, false, 10f, "LayerBases/WaterTopper/WaterTopper" );
                    WaterAlpha = .1f;
                }

                UsesDisplaySideType = true;
                LayerFunction = TileLayerFunction.BG;
                CountsAsLightShadingOnMinimap = true;
                SetsMainAnimatorFromSideType = false;
                this.OverlayDrawOffsetY = -2;

                // Sets an 8x8 maximum claim, which later also turns on UseCrossTileLogic during
                // normalization.
                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8; //owch, these are super slow.  good to just 8x8 at a time?  maybe
                CrossTileMaxClaimColumns = 8;

                DrawsWithWaterUVOffsets = true;
                UsesUVAnimation = true;

                // Both inner cases do the same thing, so both water types get a 512 period, a
                // vertical speed of 10 and AcidWaterPool. For example, at 10 per unit of
                // GameDeltaTime the base offset takes 51.2 units to cycle through 512.
                switch ( Type )
                {
                    case TileLayerType.WaterFlowing:
                    case TileLayerType.WaterBlack:
                    {
                        UVXYMax = 512;
                        UVYSpeed = 10f;
                        this.CollisionProfile.WaterType = WaterType.AcidWaterPool;
                        break;
                    }
                }

                // The overlay scrolls horizontally at -30 per unit within 512. The negative speed
                // relies on the below-zero wrap in UpdateNonSim, for example 10 minus 15 gives -5,
                // which becomes 507.
                UsesUVAnimationOverlay = true;
                UVXSpeedOverlay = -30f;
                UVXYMaxOverlay = 512;

                break;
            }
            // The lava base uses the plain string overload, so its images are not rotation-immune.
            // The topper passes 5 frames and speed 2f, so it is registered for animator updates.
            // WaterType.Lava is what GetRandomLavaLayerTypeData selects on.
            case TileLayerType.LavaFlowing:
            {
                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, "LayerBases/LavaFlowing/" + Type );
                AddOtherAnimatorsToList( ref OverlayNorthAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, true, 5, false, 2f, "LayerBases/WaterTopper/LavaFlowingTopper" );

                UsesDisplaySideType = true;
                LayerFunction = TileLayerFunction.BG;
                this.CollisionProfile.WaterType = WaterType.Lava;
                CountsAsLightShadingOnMinimap = true;
                SetsMainAnimatorFromSideType = false;
                OverlayDrawOffsetY = -10;
                WaterAlpha = .8f;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8; //owch, these are super slow.  good to just 8x8 at a time?  maybe
                CrossTileMaxClaimColumns = 8;

                DrawsWithWaterUVOffsets = true;
                UsesUVAnimation = true;
                UVYSpeed = 20f;
                UVXYMax = 512;
                this.ShaderType = ShaderType.NormalAffectsLighting;

                UsesUVAnimationOverlay = true;
                UVXSpeedOverlay = -10f;
                // With a period of 32 and a speed of -10, the lava overlay offset cycles every 3.2
                // units of GameDeltaTime.
                UVXYMaxOverlay = 32;

                break;
            }

            // Surface ground types: collidable ground blocked on the minimap, with an 8x8
            // automated claim and the image "Ground/" plus the enum name. LayerFunction stays
            // CenterWalls, so the minimap block survives normalization.
            case TileLayerType.IceAgeSnow:
            case TileLayerType.ThawingSnow:
            case TileLayerType.DesertSand:
            case TileLayerType.CraggyHighlandsRock:
            case TileLayerType.GrasslandGround:
            case TileLayerType.FutureJunkyard:
            case TileLayerType.LavaFlats:
            case TileLayerType.OceanShallows:
            case TileLayerType.AbandonedTown:
            case TileLayerType.Swamp:
            case TileLayerType.DeciduousForest:
            case TileLayerType.EvergreenForest:
            case TileLayerType.TheDeep:
            case TileLayerType.EvilOverlord:
            case TileLayerType.AncientMoss:
            {
                this.CollisionProfile.IsGround = true;
                UsesDisplaySideType = true;
                CountsAsBlockedOnMinimap = true;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8;
                CrossTileMaxClaimColumns = 8;

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.BrandNew, TextureWrapMode.Repeat, "Ground/" + Type );

                this.CollisionProfile.CannotBeStoodUpon = true;

                UsesDisplaySideType = true;
                // Builds the partner name by appending "Angled", so DesertSand parses
                // "DesertSandAngled". If the name were not an enum value, ParseFromString would
                // show a message and return None rather than throw.
                this.MatchingTypes = new TileLayerType[] { ParseFromString( this.Type.ToString() + "Angled" ) };

                break;
            }
            // Angled ground claims a single tile through manual cross-tile logic with the ground
            // skew, and uses angled collisions. It reuses its base type's image: "SwampAngled"
            // becomes "Swamp" and loads "Ground/Swamp".
            case TileLayerType.IceAgeSnowAngled:
            case TileLayerType.ThawingSnowAngled:
            case TileLayerType.DesertSandAngled:
            case TileLayerType.CraggyHighlandsRockAngled:
            case TileLayerType.GrasslandGroundAngled:
            case TileLayerType.FutureJunkyardAngled:
            case TileLayerType.LavaFlatsAngled:
            case TileLayerType.OceanShallowsAngled:
            case TileLayerType.AbandonedTownAngled:
            case TileLayerType.SwampAngled:
            case TileLayerType.DeciduousForestAngled:
            case TileLayerType.EvergreenForestAngled:
            case TileLayerType.TheDeepAngled:
            case TileLayerType.EvilOverlordAngled:
            case TileLayerType.AncientMossAngled:
            {
                this.CollisionProfile.IsGround = true;
                CountsAsBlockedOnMinimap = true;

                UseCrossTileLogic = true;
                UseGroundAngledSkew = true;

                CrossTileMaxClaimRows = 1;
                CrossTileMaxClaimColumns = 1;

                AngledBaseName =  this.Type.ToString().Replace( "Angled", "" );

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1, CompressionType.BrandNew, TextureWrapMode.Repeat, "Ground/" + AngledBaseName );

                this.CollisionProfile.CannotBeStoodUpon = true;
                this.CollisionProfile.IsAngled = true;
                this.UsesAngledCollisions = true;

                UsesDisplaySideType = true;
                this.MatchingTypes = new TileLayerType[] { ParseFromString( AngledBaseName ) };

                break;
            }


            // Background ground types draw as BG and never set the minimap block. Their images
            // load from "Ground/Background/" plus the enum name, so the ice background loads
            // "Ground/Background/IceAgeIceBackground".
            case TileLayerType.IceAgeIceBackground:
            case TileLayerType.ThawingSnowBackground:
            case TileLayerType.DesertSandBackground:
            case TileLayerType.CraggyHighlandsRockBackground:
            case TileLayerType.GrasslandGroundBackground:
            case TileLayerType.FutureJunkyardBackground:
            case TileLayerType.LavaFlatsBackground:
            case TileLayerType.OceanShallowsBackground:
            case TileLayerType.AbandonedTownBackground:
            case TileLayerType.SwampBackground:
            case TileLayerType.DeciduousForestBackground:
            case TileLayerType.EvergreenForestBackground:
            case TileLayerType.TheDeepBackground:
            case TileLayerType.EvilOverlordBackground:
            case TileLayerType.AncientMossBackground:
            {
                LayerFunction = TileLayerFunction.BG;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8;
                CrossTileMaxClaimColumns = 8;

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.BrandNew, TextureWrapMode.Repeat, "Ground/Background/" + Type );

                UsesDisplaySideType = true;
                this.MatchingTypes = new TileLayerType[] { ParseFromString( this.Type.ToString() + "Angled" ) };

                break;
            }
            // Stripping "Angled" from a name like "SwampBackgroundAngled" gives "SwampBackground".
            // That name serves both as the image name under "Ground/Background/" and as the single
            // matching type.
            case TileLayerType.IceAgeIceBackgroundAngled:
            case TileLayerType.ThawingSnowBackgroundAngled:
            case TileLayerType.DesertSandBackgroundAngled:
            case TileLayerType.CraggyHighlandsRockBackgroundAngled:
            case TileLayerType.GrasslandGroundBackgroundAngled:
            case TileLayerType.FutureJunkyardBackgroundAngled:
            case TileLayerType.LavaFlatsBackgroundAngled:
            case TileLayerType.OceanShallowsBackgroundAngled:
            case TileLayerType.AbandonedTownBackgroundAngled:
            case TileLayerType.SwampBackgroundAngled:
            case TileLayerType.DeciduousForestBackgroundAngled:
            case TileLayerType.EvergreenForestBackgroundAngled:
            case TileLayerType.TheDeepBackgroundAngled:
            case TileLayerType.EvilOverlordBackgroundAngled:
            case TileLayerType.AncientMossBackgroundAngled:
            {
                LayerFunction = TileLayerFunction.BG;

                UseCrossTileLogic = true;
                UseGroundAngledSkew = true;

                CrossTileMaxClaimRows = 1;
                CrossTileMaxClaimColumns = 1;

                UsesDisplaySideType = true;
                AngledBaseName = this.Type.ToString().Replace( "Angled", "" );

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.BrandNew, TextureWrapMode.Repeat, "Ground/Background/" + AngledBaseName );
                this.MatchingTypes = new TileLayerType[] { ParseFromString( AngledBaseName ) };

                break;
            }
            // Interior walls draw as BG with an 8x8 automated claim and a base image from
            // "LayerBases/Wall/" plus the enum name. None of them appears in the second switch, so
            // the three BackgroundEdge overlays set here are kept, and the angled overlay lists
            // stay null.
            case TileLayerType.ClinicInteriorWall:
            case TileLayerType.ContemporaryApartments:
            case TileLayerType.ContemporaryCafe:
            case TileLayerType.ContemporaryHome:
            case TileLayerType.ContemporaryOfficeBuildingInteriorWall:
            case TileLayerType.DesertBuildingsInteriorWall:
            case TileLayerType.DesertSalvageYardInterior:
            case TileLayerType.ElizabethanHeavilyDestroyedInteriorWall:
            case TileLayerType.ElizabethanRuralInteriorWall:
            case TileLayerType.EvilOverlordKeepPenthouse:
            case TileLayerType.EvilOverlordKeepPhase1:
            case TileLayerType.EvilOverlordKeepPhase2:
            case TileLayerType.EvilOverlordKeepPhase3:
            case TileLayerType.EvilOverlordKeepPhase4:
            case TileLayerType.GeneralEvilOutpostInteriorWall:
            case TileLayerType.IceAgeInteriorWall:
            case TileLayerType.IceAgeThawingMilitaryInteriorWall:
            case TileLayerType.IndustrialRevolutionChateauInteriorWall:
            case TileLayerType.IndustrialRevolutionCityHallInteriorWall:
            case TileLayerType.IndustrialRevolutionInteriorWall:
            case TileLayerType.LavaFlatsTower:
            case TileLayerType.LevelUpWindmillPhase1InteriorWall:
            case TileLayerType.LevelUpWindmillPhase2InteriorWall:
            case TileLayerType.LevelUpWindmillPhase3InteriorWall:
            case TileLayerType.OceanShallowsInteriorWall:
            case TileLayerType.OceanShallowsShipInterior:
            case TileLayerType.PyramidInteriorWall:
            case TileLayerType.ShackInteriorWall:
            case TileLayerType.SkelebotFactoryInterior:
            case TileLayerType.SkelebotResearchFacilityInteriorWall:
            case TileLayerType.SkelebotTowersInterior:
            case TileLayerType.SwampHovelInteriorWall:
            case TileLayerType.SwampPagodaInteriorWall:
            case TileLayerType.TheDeepEvilOutpost:
            case TileLayerType.TheDeepInteriorWall:
            case TileLayerType.TheDeepMausoleumInteriorWall:
            case TileLayerType.TheDeepReservoirInteriorWall:
            case TileLayerType.TheDeepShackInteriorWall:
            case TileLayerType.TimeOfMagicInteriorWall:
            case TileLayerType.WarehousesInteriorWall:
            {
                LayerFunction = TileLayerFunction.BG;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8;
                CrossTileMaxClaimColumns = 8;

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.BrandNew, TextureWrapMode.Repeat, "LayerBases/Wall/" + Type );

                UsesDisplaySideType = true;

                //y64 on the overlays tile them as needed, and it does not save much to pre-tile them into one big ass image
                this.TopOverlays = new List<GameImage>();
                TopOverlays.Add( Game.Instance.LoadImage( "LayerBases/BackgroundEdge/Floor", 128, CompressionType.None, TextureWrapMode.Clamp ) );
                this.BottomOverlays = new List<GameImage>();
                BottomOverlays.Add( Game.Instance.LoadImage( "LayerBases/BackgroundEdge/Ceiling", 128, CompressionType.None, TextureWrapMode.Clamp ) );
                SideOverlays = new List<GameImage>();
                SideOverlays.Add( Game.Instance.LoadImage( "LayerBases/BackgroundEdge/Wall", 128, CompressionType.None, TextureWrapMode.Clamp ) );

                break;
            }
            // Shadow floors use floor collision, draw at the floor layer and claim up to 8x8.
            // Their LayerFunction stays CenterWalls, so they keep the minimap block.
            case TileLayerType.FloorBlack:
            case TileLayerType.FloorShadowAncientMysterious:
            case TileLayerType.FloorShadowBronzeAgeDesert:
            case TileLayerType.FloorShadowContemporary:
            case TileLayerType.FloorShadowIceAge:
            case TileLayerType.FloorShadowIndustrialRevolution:
            case TileLayerType.FloorShadowMedievalSwamp:
            case TileLayerType.FloorShadowMedievalTheDeep:
            case TileLayerType.FloorShadowOverlord:
            case TileLayerType.FloorShadowPreIndustrial:
            case TileLayerType.FloorShadowTimeAfterPeople:
            case TileLayerType.FloorShadowTimeOfMagic:
            case TileLayerType.FloorShadowWildGardenAge:
            {
                this.CollisionProfile.IsFloor = true;
                CountsAsBlockedOnMinimap = true;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 8;
                CrossTileMaxClaimColumns = 8;

                this.CollisionProfile.CannotBeStoodUpon = true;
                UsesDisplaySideType = true;
                DrawsAtFloorLayerInsteadOfGround = true;

                // Each call loads numbered images from "LayerBases/FloorEdge/Floor/", "Ceiling/"
                // or "Wall/". For example, SetShadowFloorEdgeOverlays(9, 9, 10) puts Floor/9 into
                // TopOverlays twice and Floor/10 once. FloorBlack gets a base image and no edge
                // overlays, while every other floor gets edge overlays and no BaseCenterAnimators.
                switch ( Type )
                {
                    case TileLayerType.FloorBlack:
                        AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.None, TextureWrapMode.Repeat, "LayerBases/Inaccessible/Inaccessible" );
                        break;
                    case TileLayerType.FloorShadowAncientMysterious:
                        SetShadowFloorEdgeOverlays( 9, 9, 10 );
                        SetShadowCeilingEdgeOverlays( 1, 10 );
                        SetShadowWallEdgeOverlays( 1, 7 );
                        break;
                    case TileLayerType.FloorShadowBronzeAgeDesert:
                        SetShadowFloorEdgeOverlays( 5, 8, 10 );
                        SetShadowCeilingEdgeOverlays( 3, 7 );
                        SetShadowWallEdgeOverlays( 5, 10 );
                        break;
                    case TileLayerType.FloorShadowContemporary:
                        SetShadowFloorEdgeOverlays( 5, 6, 7 );
                        SetShadowCeilingEdgeOverlays( 9 );
                        SetShadowWallEdgeOverlays( 4, 5, 6 );
                        break;
                    case TileLayerType.FloorShadowIceAge:
                        SetShadowFloorEdgeOverlays( 1, 3, 4, 10 );
                        SetShadowCeilingEdgeOverlays( 5, 6, 9 );
                        SetShadowWallEdgeOverlays( 2, 5, 8, 9 );
                        break;
                    case TileLayerType.FloorShadowIndustrialRevolution:
                        SetShadowFloorEdgeOverlays( 6, 7 );
                        SetShadowCeilingEdgeOverlays( 2, 3 );
                        SetShadowWallEdgeOverlays( 4, 7 );
                        break;
                    case TileLayerType.FloorShadowMedievalSwamp:
                        SetShadowFloorEdgeOverlays( 1, 2, 4, 9 );
                        SetShadowCeilingEdgeOverlays( 5, 8, 10 );
                        SetShadowWallEdgeOverlays( 2, 3, 10 );
                        break;
                    case TileLayerType.FloorShadowMedievalTheDeep:
                        SetShadowFloorEdgeOverlays( 1, 2, 4 );
                        SetShadowCeilingEdgeOverlays( 10 );
                        SetShadowWallEdgeOverlays( 2, 3 );
                        break;
                    case TileLayerType.FloorShadowOverlord:
                        SetShadowFloorEdgeOverlays( 1, 4, 3 );//y73 - changed 3 to 4
                        SetShadowCeilingEdgeOverlays( 1, 8, 10 );
                        SetShadowWallEdgeOverlays( 1, 2, 3, 10 );
                        break;
                    case TileLayerType.FloorShadowPreIndustrial:
                        SetShadowFloorEdgeOverlays( 6, 7, 8 );
                        SetShadowCeilingEdgeOverlays( 2, 9 );
                        SetShadowWallEdgeOverlays( 4, 10 );
                        break;
                    case TileLayerType.FloorShadowTimeAfterPeople:
                        SetShadowFloorEdgeOverlays( 3, 4, 9, 10 );
                        SetShadowCeilingEdgeOverlays( 4, 5, 6 );
                        SetShadowWallEdgeOverlays( 1, 8, 9 );
                        break;
                    case TileLayerType.FloorShadowTimeOfMagic:
                        SetShadowFloorEdgeOverlays( 9, 10 );
                        SetShadowCeilingEdgeOverlays( 4, 10 );
                        SetShadowWallEdgeOverlays( 1, 4 );
                        break;
                    case TileLayerType.FloorShadowWildGardenAge:
                        SetShadowFloorEdgeOverlays( 1, 2, 3, 4 );
                        SetShadowCeilingEdgeOverlays( 1, 4, 8 );
                        SetShadowWallEdgeOverlays( 1, 2, 3, 7 );
                        break;
                }

                // GetMatchesType already matches any two types whose collision profiles both have
                // IsFloor. With this list as well, every shadow floor also matches each listed
                // floor type by enum value.
                this.MatchingTypes = new TileLayerType[] { TileLayerType.FloorBlack, TileLayerType.FloorShadowAncientMysterious,
            TileLayerType.FloorShadowBronzeAgeDesert, TileLayerType.FloorShadowContemporary, TileLayerType.FloorShadowIceAge,
            TileLayerType.FloorShadowIndustrialRevolution, TileLayerType.FloorShadowMedievalSwamp, TileLayerType.FloorShadowMedievalTheDeep,
            TileLayerType.FloorShadowOverlord, TileLayerType.FloorShadowPreIndustrial, TileLayerType.FloorShadowTimeAfterPeople, TileLayerType.FloorShadowTimeOfMagic,
            TileLayerType.FloorShadowWildGardenAge};

                break;
            }
            // Stairs take their number from the name: "FloorShadowAngled7" loses its prefix to
            // give "7" and loads "LayerBases/Stairs/7".
            case TileLayerType.FloorShadowAngled1:
            case TileLayerType.FloorShadowAngled2:
            case TileLayerType.FloorShadowAngled3:
            case TileLayerType.FloorShadowAngled4:
            case TileLayerType.FloorShadowAngled5:
            case TileLayerType.FloorShadowAngled6:
            case TileLayerType.FloorShadowAngled7:
            case TileLayerType.FloorShadowAngled8:
            case TileLayerType.FloorShadowAngled9:
            case TileLayerType.FloorShadowAngled10:
            {
                this.CollisionProfile.IsFloor = true;
                CountsAsBlockedOnMinimap = true;

                this.CollisionProfile.CannotBeStoodUpon = true;

                CrossTileMaxClaimRows = 16; //can be decreased as small as 4x4 but purposely aren't to reduce draw counts
                CrossTileMaxClaimColumns = 16;

                UseAutomatedCrossTileLogic = true;
                CrossTileIsAlignedToChunk0X = false;
                CrossTileIsAlignedToChunk0Y = false;
                CrossTileSizeUpToImageIfWouldDrawSmaller = true;

                AngledBaseName =  this.Type.ToString().Replace( "FloorShadowAngled", "" );

                this.MirrorOnXIfHasUnlikeTileToLeft = true;
                DrawsAtFloorLayerInsteadOfGround = true;
                this.CollisionProfile.IsAngled = true;
                this.UsesAngledCollisions = true;

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.None, TextureWrapMode.Repeat, "LayerBases/Stairs/" + AngledBaseName );

                // These later assignments replace the automated 16x16 setup above, leaving manual
                // cross-tile logic with 1x1 maximum claims. Since no claim size is then above 1,
                // normalization leaves these values alone. The alignment, size-up and mirroring
                // settings made above remain.
                this.UseAutomatedCrossTileLogic = false;
                this.UseCrossTileLogic = true;
                this.CrossTileMaxClaimRows = 1;
                this.CrossTileMaxClaimColumns = 1;

                break;
            }

            // Platforms draw on the late BGForward layers and collide only from the top. They
            // claim up to 16 rows by 1 column and set light shading on the minimap directly.
            case TileLayerType.TopSolidPlatformTheDeep:
            case TileLayerType.TopSolidPlatformLavaFlats:
            case TileLayerType.TopSolidPlatformEvil:
            case TileLayerType.TopSolidPlatformFancyWhite:
            case TileLayerType.TopSolidPlatformMetal:
            case TileLayerType.TopSolidPlatformSimpleWood:
            case TileLayerType.TopSolidPlatformStone:
            case TileLayerType.TopSolidPlatformSteampunk:
            {
                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1, CompressionType.None, TextureWrapMode.Repeat, true,
                                         "LayerBases/TopSolidPlatforms/" + Type );

                LayerFunction = TileLayerFunction.BGForward;
                IsOpaque = false;
                this.CollisionProfile.IsTopSolidOnly = true;
                CountsAsLightShadingOnMinimap = true;
                DrawsLate = true;
                DrawsAtFloorLayerInsteadOfGround = true;

                UseAutomatedCrossTileLogic = true;
                CrossTileMaxClaimRows = 16;
                CrossTileMaxClaimColumns = 1;

                // Each style gets its own vertical draw offset, from 0 for Metal and SimpleWood to
                // -15 for Steampunk.
                switch ( Type )
                {
                    case TileLayerType.TopSolidPlatformTheDeep:
                        this.DrawOffsetY = -1;
                        break;
                    case TileLayerType.TopSolidPlatformLavaFlats:
                        this.DrawOffsetY = -4;
                        break;
                    case TileLayerType.TopSolidPlatformEvil:
                        this.DrawOffsetY = -8;
                        break;
                    case TileLayerType.TopSolidPlatformFancyWhite:
                        this.DrawOffsetY = -1;
                        break;
                    case TileLayerType.TopSolidPlatformMetal:
                        this.DrawOffsetY = 0;
                        break;
                    case TileLayerType.TopSolidPlatformSimpleWood:
                        this.DrawOffsetY = 0;
                        break;
                    case TileLayerType.TopSolidPlatformStone:
                        this.DrawOffsetY = -5;
                        break;
                    case TileLayerType.TopSolidPlatformSteampunk:
                        this.DrawOffsetY = -15;
                        break;
                }

                break;
            }
            // Glass collides as ground yet counts as glass-or-sky and non-opaque. It draws at the
            // floor layer with an 8x8 automated claim.
            case TileLayerType.GlassVisible:
            {
                this.CollisionProfile.IsGround = true;
                CountsAsBlockedOnMinimap = true;

                UseAutomatedCrossTileLogic = true; //y74, added this back... I'm pretty sure this was just accidentally removed
                CrossTileMaxClaimRows = 8;
                CrossTileMaxClaimColumns = 8;

                AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.BrandNew, TextureWrapMode.Repeat, "LayerBases/Glass/Glass" );

                this.CollisionProfile.CannotBeStoodUpon = true;

                IsOpaque = false;
                IsGlassOrSky = true;

                DrawsAtFloorLayerInsteadOfGround = true;

                break;
            }
            // Takes the same collision, glass and floor-layer settings as GlassVisible, but
            // without a base animator or any cross-tile settings.
            case TileLayerType.GlassTransparent:
            {
                this.CollisionProfile.IsGround = true;
                CountsAsBlockedOnMinimap = true;

                this.CollisionProfile.CannotBeStoodUpon = true;

                IsOpaque = false;
                IsGlassOrSky = true;

                DrawsAtFloorLayerInsteadOfGround = true;

                break;
            }

            // Every enum value below Length needs a case here. Otherwise Initialize throws
            // part-way, after HasInitialized is already true, so a repeat call returns at once and
            // later Lookup entries stay null.
            default:
                throw new Exception( "TileLayerTypeData.ctor: no switch case defined for TileLayerType '" + Type.ToString() + "'!");
        }

        // Attaches edge overlays by family: base, Angled, Background and Background Angled share
        // one folder unless a background has its own folder, in which case overlay darkening is
        // also turned off. For example, DesertSand loads ".../DesertSand/DesertSandTop". Types not
        // listed keep whatever the first switch gave them.
        switch ( this.Type )
        {
            case TileLayerType.IceAgeSnow:
            case TileLayerType.IceAgeSnowAngled:
                SetOverlays( "LayerBases/GroundEdge/IceAgeSnow/IceAgeSnow" );
                break;

            case TileLayerType.IceAgeIceBackground:
            case TileLayerType.IceAgeIceBackgroundAngled:
                DarkenDiffuseColorOfOverlayIfBG = false;
                SetOverlays( "LayerBases/GroundEdge/IceAgeSnow/Background/IceAgeSnow" );
                break;

            case TileLayerType.ThawingSnow:
            case TileLayerType.ThawingSnowAngled:
            case TileLayerType.ThawingSnowBackground:
            case TileLayerType.ThawingSnowBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/ThawingSnow/ThawingSnow" );
                break;

            case TileLayerType.DesertSand:
            case TileLayerType.DesertSandAngled:
            case TileLayerType.DesertSandBackground:
            case TileLayerType.DesertSandBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/DesertSand/DesertSand" );
                break;

            case TileLayerType.CraggyHighlandsRock:
            case TileLayerType.CraggyHighlandsRockAngled:
                SetOverlays( "LayerBases/GroundEdge/CraggyHighlands/CraggyHighlands" );
                break;

            case TileLayerType.CraggyHighlandsRockBackground:
            case TileLayerType.CraggyHighlandsRockBackgroundAngled:
                DarkenDiffuseColorOfOverlayIfBG = false;
                SetOverlays( "LayerBases/GroundEdge/CraggyHighlands/Background/CraggyHighlands" );
                break;

            
            case TileLayerType.GrasslandGround:
            case TileLayerType.GrasslandGroundAngled:
            case TileLayerType.GrasslandGroundBackground:
            case TileLayerType.GrasslandGroundBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/Grassland/Grassland" );
                break;

            
            case TileLayerType.FutureJunkyard:
            case TileLayerType.FutureJunkyardAngled:
            case TileLayerType.FutureJunkyardBackground:
            case TileLayerType.FutureJunkyardBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/FutureJunkyard/FutureJunkyard" );
                break;

            
            case TileLayerType.LavaFlats:
            case TileLayerType.LavaFlatsAngled:
            case TileLayerType.LavaFlatsBackground:
            case TileLayerType.LavaFlatsBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/LavaFlats/LavaFlats" );
                break;

            
            case TileLayerType.OceanShallows:
            case TileLayerType.OceanShallowsAngled:
                SetOverlays( "LayerBases/GroundEdge/OceanShallows/OceanShallows" );
                break;

            case TileLayerType.OceanShallowsBackground:
            case TileLayerType.OceanShallowsBackgroundAngled:
                DarkenDiffuseColorOfOverlayIfBG = false;
                SetOverlays( "LayerBases/GroundEdge/OceanShallows/Background/OceanShallows" );
                break;

            
            case TileLayerType.AbandonedTown:
            case TileLayerType.AbandonedTownAngled:
            case TileLayerType.AbandonedTownBackground:
            case TileLayerType.AbandonedTownBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/AbandonedTown/AbandonedTown" );
                break;

            
            case TileLayerType.Swamp:
            case TileLayerType.SwampAngled:
            case TileLayerType.SwampBackground:
            case TileLayerType.SwampBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/Swamp/Swamp" );
                break;

            
            case TileLayerType.DeciduousForest:
            case TileLayerType.DeciduousForestAngled:
            case TileLayerType.DeciduousForestBackground:
            case TileLayerType.DeciduousForestBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/DeciduousForest/DeciduousForest" );
                break;

            case TileLayerType.EvergreenForest:
            case TileLayerType.EvergreenForestAngled:
                SetOverlays( "LayerBases/GroundEdge/EvergreenForest/EvergreenForest" );
                break;

            case TileLayerType.EvergreenForestBackground:
            case TileLayerType.EvergreenForestBackgroundAngled:
                DarkenDiffuseColorOfOverlayIfBG = false;
                SetOverlays( "LayerBases/GroundEdge/EvergreenForest/Background/EvergreenForest" );
                break;

            
            case TileLayerType.TheDeep:
            case TileLayerType.TheDeepAngled:
            case TileLayerType.TheDeepBackground:
            case TileLayerType.TheDeepBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/TheDeep/TheDeep" );
                break;

            
            case TileLayerType.EvilOverlord:
            case TileLayerType.EvilOverlordAngled:
            case TileLayerType.EvilOverlordBackground:
            case TileLayerType.EvilOverlordBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/EvilOverlord/EvilOverlord" );
                break;

            
            case TileLayerType.AncientMoss:
            case TileLayerType.AncientMossAngled:
            case TileLayerType.AncientMossBackground:
            case TileLayerType.AncientMossBackgroundAngled:
                SetOverlays( "LayerBases/GroundEdge/AncientMoss/AncientMoss" );
                break;
        }
        // For example, a type that set the minimap block but uses BG or BGForward ends up with
        // light shading instead.
        if ( CountsAsBlockedOnMinimap && LayerFunction != TileLayerFunction.CenterWalls )
        {
            //if any layer function other than center needs it, then... kinda overkill
            CountsAsBlockedOnMinimap = false;
            CountsAsLightShadingOnMinimap = true;
        }

        // The water types' 8x8 maximum switches on UseCrossTileLogic, and with Definitely and
        // Prefers still at 1 nothing else changes. If a type set DefinitelyMustClaimColumns to 3
        // with Max at 2, both Max and Check columns would be raised to 3.
        if ( this.CrossTileDefinitelyMustClaimRows > 1 || CrossTileDefinitelyMustClaimColumns > 1
                || CrossTilePrefersToClaimRows > 1 || CrossTilePrefersToClaimColumns > 1
                || CrossTileMaxClaimRows > 1 || CrossTileMaxClaimColumns > 1 )
        {
            UseCrossTileLogic = true;
            if ( CrossTileMaxClaimColumns < CrossTileDefinitelyMustClaimColumns )
                CrossTileMaxClaimColumns = CrossTileDefinitelyMustClaimColumns;
            if ( CrossTileMaxClaimRows < CrossTileDefinitelyMustClaimRows )
                CrossTileMaxClaimRows = CrossTileDefinitelyMustClaimRows;
            if ( CrossTileMaxClaimColumns < CrossTilePrefersToClaimColumns )
                CrossTileMaxClaimColumns = CrossTilePrefersToClaimColumns;
            if ( CrossTileMaxClaimRows < CrossTilePrefersToClaimRows )
                CrossTileMaxClaimRows = CrossTilePrefersToClaimRows;

            if ( CrossTileCheckClaimColumns < CrossTileDefinitelyMustClaimColumns )
                CrossTileCheckClaimColumns = CrossTileDefinitelyMustClaimColumns;
            if ( CrossTileCheckClaimColumns < CrossTilePrefersToClaimColumns )
                CrossTileCheckClaimColumns = CrossTilePrefersToClaimColumns;
            if ( CrossTileCheckClaimRows < CrossTileDefinitelyMustClaimRows )
                CrossTileCheckClaimRows = CrossTileDefinitelyMustClaimRows;
            if ( CrossTileCheckClaimRows < CrossTilePrefersToClaimRows )
                CrossTileCheckClaimRows = CrossTilePrefersToClaimRows;
        }

        // Each constructor call adds its instance, so the list gets one entry per qualifying type,
        // provided Initialize runs once. In the constructor only the water and lava types set both
        // conditions.
        if ( UsesUVAnimation && UVXYMax > 0 )
            TileLayerTypeDataThatAreAnimated.Add( this );

        if ( SetsMainAnimatorFromSideType )
            UsesDisplaySideType = true;

        if ( UsesDisplaySideType && UsesDisplaySideTypeOf == TileLayerFunction.Length )
            UsesDisplaySideTypeOf = LayerFunction;

        if ( OverlayShaderType == ShaderType.Invalid )
            OverlayShaderType = ShaderType;
    }

    /// <summary>
    /// Replaces TopOverlays with a new list, one image per number from
    /// "LayerBases/FloorEdge/Floor/". Repeated numbers give repeated entries, and calling with no
    /// numbers leaves an empty list rather than null.
    /// </summary>
    public void SetShadowFloorEdgeOverlays( params int[] CeilingIndexes)
    {
        this.TopOverlays = new List<GameImage>();
        for ( int i = 0; i < CeilingIndexes.Length; i++ )
            TopOverlays.Add( Game.Instance.LoadImage( "LayerBases/FloorEdge/Floor/" + CeilingIndexes[i], 128, CompressionType.None, TextureWrapMode.Clamp ) );
    }
    /// <summary>
    /// Replaces BottomOverlays with one image per number from "LayerBases/FloorEdge/Ceiling/".
    /// </summary>
    public void SetShadowCeilingEdgeOverlays( params int[] CeilingIndexes)
    {
        this.BottomOverlays = new List<GameImage>();
        for ( int i = 0; i < CeilingIndexes.Length; i++ )
            BottomOverlays.Add( Game.Instance.LoadImage( "LayerBases/FloorEdge/Ceiling/" + CeilingIndexes[i], 128, CompressionType.None, TextureWrapMode.Clamp ) );
    }
    /// <summary>
    /// Replaces SideOverlays with one image per number from "LayerBases/FloorEdge/Wall/".
    /// </summary>
    public void SetShadowWallEdgeOverlays( params int[] CeilingIndexes)
    {
        this.SideOverlays = new List<GameImage>();
        for ( int i = 0; i < CeilingIndexes.Length; i++ )
            SideOverlays.Add( Game.Instance.LoadImage( "LayerBases/FloorEdge/Wall/" + CeilingIndexes[i], 128, CompressionType.None, TextureWrapMode.Clamp ) );
    }
    /// <summary>
    /// Replaces all five overlay lists with one image each, named by appending a suffix to the
    /// given path. For example, ".../Swamp/Swamp" yields "SwampTop", "SwampTopAngled",
    /// "SwampBottom", "SwampBottomAngled" and "SwampSide".
    /// </summary>
    public void SetOverlays( string FolderAndBaseType)
    {
        this.TopOverlays = new List<GameImage>();
        TopOverlays.Add( Game.Instance.LoadImage( FolderAndBaseType + "Top", 128, CompressionType.None, TextureWrapMode.Clamp ) );
        this.TopAngledOverlays = new List<GameImage>();
        TopAngledOverlays.Add( Game.Instance.LoadImage( FolderAndBaseType + "TopAngled", 128, CompressionType.None, TextureWrapMode.Clamp ) );
        this.BottomOverlays = new List<GameImage>();
        BottomOverlays.Add( Game.Instance.LoadImage( FolderAndBaseType + "Bottom", 128, CompressionType.None, TextureWrapMode.Clamp ) );
        this.BottomAngledOverlays = new List<GameImage>();
        BottomAngledOverlays.Add( Game.Instance.LoadImage( FolderAndBaseType + "BottomAngled", 128, CompressionType.None, TextureWrapMode.Clamp ) );
        SideOverlays = new List<GameImage>();
        SideOverlays.Add( Game.Instance.LoadImage( FolderAndBaseType + "Side", 128, CompressionType.None, TextureWrapMode.Clamp ) );
    }

    /// <summary>
    /// Checks in this order: the same enum value, then both collision profiles being floors, then
    /// this instance's MatchingTypes. A.GetMatchesType(B) can differ from B.GetMatchesType(A) when
    /// only one side lists the other. OtherType must be non-null.
    /// </summary>
    public bool GetMatchesType( TileLayerTypeData OtherType )
    {
        if ( OtherType.Type == this.Type ) return true;

        if ( this.CollisionProfile.IsFloor && OtherType.CollisionProfile.IsFloor )
            return true;

        if ( this.MatchingTypes != null )
        {
            for ( int i = 0; i < this.MatchingTypes.Length; i++ )
            {
                if ( this.MatchingTypes[i] == OtherType.Type ) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds a rotation-immune base animator with OptionalCompressed, sets an 8x8 automated claim,
    /// and marks the type opaque and floor. It does not touch CollisionProfile or
    /// UseCrossTileLogic. Claim normalization runs only in the constructor, so calling this
    /// afterwards leaves UseCrossTileLogic as it was.
    /// </summary>
    public void InitializeStandardFloor( string Filename )
    {
        AddOtherAnimatorsToList( ref BaseCenterAnimators, 1,  CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true, Filename );

        UseAutomatedCrossTileLogic = true;
        CrossTileMaxClaimRows = 8;
        CrossTileMaxClaimColumns = 8;
        IsOpaque = true;
        IsFloor = true;
    }

    /// <summary>
    /// Both lists are filled during construction and walked by UpdateAnimators. Nothing in this
    /// class removes entries.
    /// </summary>
    public static List<OtherAnimator> TileLayerTypeDataAnimatorsThatAreActuallyAnimated = new List<OtherAnimator>();
    public static List<TileLayerTypeData> TileLayerTypeDataThatAreAnimated = new List<TileLayerTypeData>();

    /// <summary>
    /// Advances the base and overlay UV offsets by speed times GameDeltaTime and wraps each into
    /// 0..period. For example, a water Y offset of 505 advanced by 10 with delta 1 reaches 515,
    /// which is above 512, so it drops to 3.
    /// </summary>
    public void UpdateNonSim()
    {
        if ( UsesUVAnimation )
        {
            UVAnimationX += UVXSpeed * Game.Instance.GameDeltaTime;
            UVAnimationY += UVYSpeed * Game.Instance.GameDeltaTime;
            // The while loops handle steps larger than one period. An offset exactly equal to the
            // period is kept, because the upper tests are strict.
            while ( UVAnimationX < 0 )
                UVAnimationX += UVXYMax;
            while ( UVAnimationY < 0 )
                UVAnimationY += UVXYMax;
            while ( UVAnimationX > UVXYMax )
                UVAnimationX -= UVXYMax;
            while ( UVAnimationY > UVXYMax )
                UVAnimationY -= UVXYMax;
        }
        if ( UsesUVAnimationOverlay )
        {
            UVAnimationXOverlay += UVXSpeedOverlay * Game.Instance.GameDeltaTime;
            UVAnimationYOverlay += UVYSpeedOverlay * Game.Instance.GameDeltaTime;
            while ( UVAnimationXOverlay < 0 )
                UVAnimationXOverlay += UVXYMaxOverlay;
            while ( UVAnimationYOverlay < 0 )
                UVAnimationYOverlay += UVXYMaxOverlay;
            while ( UVAnimationXOverlay > UVXYMaxOverlay )
                UVAnimationXOverlay -= UVXYMaxOverlay;
            while ( UVAnimationYOverlay > UVXYMaxOverlay )
                UVAnimationYOverlay -= UVXYMaxOverlay;
        }
    }

    /// <summary>
    /// Does nothing before Initialize or on a multiplayer server. Otherwise it ticks every
    /// registered multi-frame animator, then every registered UV-scrolling type, then advances the
    /// shared hue.
    /// </summary>
    public static void UpdateAnimators()
    {
        if ( !HasInitialized ) return;
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;

        int C = TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Count;
        for ( int i = 0; i < C; i++ )
            TileLayerTypeDataAnimatorsThatAreActuallyAnimated[i].UpdateNonSim();
        C = TileLayerTypeDataThatAreAnimated.Count;
        for ( int i = 0; i < C; i++ )
            TileLayerTypeDataThatAreAnimated[i].UpdateNonSim();

        // The hue climbs by 0.1 per unit of GameDeltaTime and resets to 0 instead of carrying the
        // excess. For example, 0.98 plus 0.05 gives 1.03, which becomes 0.
        IceAgeHue += Game.Instance.GameDeltaTime * .1f;
        if ( IceAgeHue > 1f )
            IceAgeHue = 0f;
    }

    /// <summary>
    /// Guards both Initialize and UpdateAnimators. It is set before construction starts, so a
    /// constructor exception still leaves it true.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Builds Lookup once. Later calls return at once and never rebuild or re-register instances.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;
        // Runs from None up to Length minus 1, relying on the enum values being consecutive from
        // None, because each value is used directly as its Lookup index.
        for ( TileLayerType Type = TileLayerType.None; (int)Type < (int)TileLayerType.Length; Type++ )
        {
            Lookup[(int)Type] = new TileLayerTypeData( Type );
        }
    }
    
    /// <summary>
    /// Lets a later unload know this type's textures were requested. UnloadAllImages resets it.
    /// </summary>
    private bool hasPreloadedImages = false;
    /// <summary>
    /// Skips the work on a multiplayer server and after a previous preload. It asks every non-null
    /// animator list and the overlay image to load, then the edge overlay lists.
    /// </summary>
    public void PreloadAllImages()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;

        if ( hasPreloadedImages )
            return;

        if ( this.BaseCenterAnimators != null )
        {
            for ( int i = 0; i < this.BaseCenterAnimators.Count; i++ )
            {
                this.BaseCenterAnimators[i].PreloadAllImages();
            }
        }
        if ( this.BaseNorthAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthAnimators.Count; i++ )
            {
                this.BaseNorthAnimators[i].PreloadAllImages();
            }
        }
        if ( this.BaseNorthWestAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestAnimators.Count; i++ )
            {
                this.BaseNorthWestAnimators[i].PreloadAllImages();
            }
        }
        if ( this.BaseNorthWestAngledAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestAngledAnimators.Count; i++ )
            {
                this.BaseNorthWestAngledAnimators[i].PreloadAllImages();
            }
        }
        if ( this.BaseNorthWestEastAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestEastAnimators.Count; i++ )
            {
                this.BaseNorthWestEastAnimators[i].PreloadAllImages();
            }
        }
        if ( this.BaseNorthSouthAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthSouthAnimators.Count; i++ )
            {
                this.BaseNorthSouthAnimators[i].PreloadAllImages();
            }
        }
        if ( this.OverlayNorthAnimators != null )
        {
            for ( int i = 0; i < this.OverlayNorthAnimators.Count; i++ )
            {
                this.OverlayNorthAnimators[i].PreloadAllImages();
            }
        }

        if ( this.OverlayAlwaysImage != null )
            this.OverlayAlwaysImage.CheckIfNeedsToLoad();

        hasPreloadedImages = true; //before the overlay, so that we dont't recurse into overlay stuff

        if ( this.TopOverlays != null )
        {
            for ( int i = 0; i < this.TopOverlays.Count; i++ )
            {
                this.TopOverlays[i].CheckIfNeedsToLoad();
            }
        }
        if ( this.TopAngledOverlays != null )
        {
            for ( int i = 0; i < this.TopAngledOverlays.Count; i++ )
            {
                this.TopAngledOverlays[i].CheckIfNeedsToLoad();
            }
        }
        if ( this.BottomOverlays != null )
        {
            for ( int i = 0; i < this.BottomOverlays.Count; i++ )
            {
                this.BottomOverlays[i].CheckIfNeedsToLoad();
            }
        }
        if ( this.BottomAngledOverlays != null )
        {
            for ( int i = 0; i < this.BottomAngledOverlays.Count; i++ )
            {
                this.BottomAngledOverlays[i].CheckIfNeedsToLoad();
            }
        }
        if ( this.SideOverlays != null )
        {
            for ( int i = 0; i < this.SideOverlays.Count; i++ )
            {
                this.SideOverlays[i].CheckIfNeedsToLoad();
            }
        }
    }

    /// <summary>
    /// Unless ForceUnload is set, unloads only after a preload. It releases every animator list,
    /// the overlay image and the edge overlays, then clears the flag so a later PreloadAllImages
    /// loads again.
    /// </summary>
    public void UnloadAllImages( bool ForceUnload )
    {
        if ( !hasPreloadedImages && !ForceUnload )
            return;
        
        if ( this.BaseCenterAnimators != null )
        {
            for ( int i = 0; i < this.BaseCenterAnimators.Count; i++ )
            {
                this.BaseCenterAnimators[i].UnloadAllImages();
            }
        }
        if ( this.BaseNorthAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthAnimators.Count; i++ )
            {
                this.BaseNorthAnimators[i].UnloadAllImages();
            }
        }
        if ( this.BaseNorthWestAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestAnimators.Count; i++ )
            {
                this.BaseNorthWestAnimators[i].UnloadAllImages();
            }
        }
        if ( this.BaseNorthWestAngledAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestAngledAnimators.Count; i++ )
            {
                this.BaseNorthWestAngledAnimators[i].UnloadAllImages();
            }
        }
        if ( this.BaseNorthWestEastAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthWestEastAnimators.Count; i++ )
            {
                this.BaseNorthWestEastAnimators[i].UnloadAllImages();
            }
        }
        if ( this.BaseNorthSouthAnimators != null )
        {
            for ( int i = 0; i < this.BaseNorthSouthAnimators.Count; i++ )
            {
                this.BaseNorthSouthAnimators[i].UnloadAllImages();
            }
        }
        if ( this.OverlayNorthAnimators != null )
        {
            for ( int i = 0; i < this.OverlayNorthAnimators.Count; i++ )
            {
                this.OverlayNorthAnimators[i].UnloadAllImages();
            }
        }

        if ( this.OverlayAlwaysImage != null )
            this.OverlayAlwaysImage.UnloadTexture();

        if ( this.TopOverlays != null )
        {
            for ( int i = 0; i < this.TopOverlays.Count; i++ )
            {
                this.TopOverlays[i].UnloadTexture();
            }
        }
        if ( this.TopAngledOverlays != null )
        {
            for ( int i = 0; i < this.TopAngledOverlays.Count; i++ )
            {
                this.TopAngledOverlays[i].UnloadTexture();
            }
        }
        if ( this.BottomOverlays != null )
        {
            for ( int i = 0; i < this.BottomOverlays.Count; i++ )
            {
                this.BottomOverlays[i].UnloadTexture();
            }
        }
        if ( this.BottomAngledOverlays != null )
        {
            for ( int i = 0; i < this.BottomAngledOverlays.Count; i++ )
            {
                this.BottomAngledOverlays[i].UnloadTexture();
            }
        }
        if ( this.SideOverlays != null )
        {
            for ( int i = 0; i < this.SideOverlays.Count; i++ )
            {
                this.SideOverlays[i].UnloadTexture();
            }
        }

        this.hasPreloadedImages = false;
    }

    /// <summary>
    /// Passes false, so only types that were preloaded release their textures. Null Lookup entries,
    /// which is all of them before Initialize, are skipped.
    /// </summary>
    public static void UnloadAllTileLayerImages()
    {
        TileLayerTypeData D;
        for (int i = 0; i < Lookup.Length; i++)
        {
            D = Lookup[i];
            if ( D == null ) continue;
            D.UnloadAllImages( false );
        }
    }

    /// <summary>
    /// Maps the one special name "FloorStoneBlock6" to FloorBlack, then parses case-insensitively.
    /// Unknown names never throw: they post a light red local message, write a debug log and return
    /// None.
    /// </summary>
    public static TileLayerType ParseFromString( string Value )
    {
        switch ( Value )
        {
            //renamed
            case "FloorStoneBlock6": return TileLayerType.FloorBlack;
        }

        try
        {
            return (TileLayerType)Enum.Parse( typeof( TileLayerType ), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown TileLayerType '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown TileLayerType '" + Value + "'", Verbosity.Displayed );
            return TileLayerType.None;
        }
    }

    private static List<TileLayerType> listOfLavaLayerTypes = null;
    /// <summary>
    /// Builds a cached list of the types whose WaterType is Lava from the current Lookup on the
    /// first call, then picks one with the given generator. The cache is built only once, so
    /// calling this before Initialize caches an empty list and always returns null. LavaFlowing is
    /// the only constructor case that assigns Lava.
    /// </summary>
    public static TileLayerTypeData GetRandomLavaLayerTypeData( MersenneTwister RandomToUse )
    {
        if ( listOfLavaLayerTypes == null )
        {
            listOfLavaLayerTypes = new List<TileLayerType>();
            TileLayerTypeData D;
            for ( int i = 0; i < TileLayerTypeData.Lookup.Length; i++ )
            {
                D = TileLayerTypeData.Lookup[i];
                if ( D == null ) continue;
                if ( D.CollisionProfile.WaterType == WaterType.Lava )
                    listOfLavaLayerTypes.Add( D.Type );
            }
        }
        if ( listOfLavaLayerTypes.Count <= 0 ) return null;
        // The random value is used as an index into the cached list, and the type found there is
        // used to index Lookup.
        return TileLayerTypeData.Lookup[(int)listOfLavaLayerTypes[RandomToUse.Next( 0, listOfLavaLayerTypes.Count )]];
    }


    /// <summary>
    /// Describes one animator for the metadata overload of AddOtherAnimatorsToList: filename, frame
    /// count, looping and speed.
    /// </summary>
    private struct AnimatorMetadata
    {
        public string Filename;
        public int NumberOfFrames;
        public bool IsAnimationLooping;
        public float AnimationSpeed;
        /// <summary>
        /// Builds and returns a new value, leaving the instance it is called on unchanged.
        /// </summary>
        public AnimatorMetadata Create(string Filename, int NumberOfFrames, bool IsAnimationLooping, float AnimationSpeed)
        {
            AnimatorMetadata Metadata = new AnimatorMetadata();
            Metadata.Filename = Filename;
            Metadata.NumberOfFrames = NumberOfFrames;
            Metadata.IsAnimationLooping = IsAnimationLooping;
            Metadata.AnimationSpeed = AnimationSpeed;
            return Metadata;
        }
    }
}
