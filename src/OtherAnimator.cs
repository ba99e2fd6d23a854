/*
 * A Create overload loads the frames once, through LoadFrames, into the Images array, where a
 * repeated frame is the same object appearing several times. After that, UpdateNonSim only picks
 * an index into that array from the time passed, and Image returns the frame at that index.
 * PreloadAllImages and UnloadAllImages walk the array to load or free each frame's texture.
 * Unloading is skipped for animations created to stay loaded.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A looping (or play-once) animation of images for objects, tiles and effects: Image is the current frame and
/// UpdateNonSim moves it on by the time passed. Frames come from separate files (BaseImageName, then
/// BaseImageName2, 3, ...) or, with a SpriteDict, from sprite sheets of the sizes the dict names, cut into
/// squares of SpriteSize (the later sheets named BaseImageName2, 3, ...).
/// </summary>
public class OtherAnimator
{
    public readonly string BaseImageName;
    public IGameImage[] Images;
    public readonly float FramesPerSecond;
    public readonly bool IsLooping;
    private int currentFrame = 0;
    private float secondsIntoAnimation = 0f;
    /// <summary>
    /// -1 marks that no update has happened yet, so the first UpdateNonSim only records the time.
    /// </summary>
    private float lastUpdateTime = -1f;
    private bool neverUnload = false;

    private OtherAnimator( string BaseImageName, float FramesPerSecond, bool IsLooping )
    {
        this.BaseImageName = BaseImageName;
        this.FramesPerSecond = FramesPerSecond;
        this.IsLooping = IsLooping;
    }

    public IGameImage Image
    {
        // With no frames this gives no image rather than an index error.
        get { return this.Images == null || this.Images.Length == 0 ? null : this.Images[this.currentFrame]; }
    }

    #region Create
    public static OtherAnimator Create( string BaseImageName, int NumberOfFrames, bool IsLooping, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode )
    {
        OtherAnimator animator = new OtherAnimator( BaseImageName, FramesPerSecond, IsLooping );
        // This overload keeps the given IsLooping, loads separate files with SpriteSize 0, and
        // loads them lazily.
        animator.Images = LoadFrames( BaseImageName, NumberOfFrames, 1, true, Compression, WrapMode, 0, SpriteDict.None, false );
        return animator;
    }

    public static OtherAnimator Create( string BaseImageName, int NumberOfFrames, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediatelyAndNeverUnload )
    {
        // Separate files are used only when there is no SpriteDict, and the rate is fixed at 20
        // frames per second.
        return Create( BaseImageName, NumberOfFrames, 1, Dict == SpriteDict.None, 20f, Compression, WrapMode, SpriteSize, Dict, LoadImmediatelyAndNeverUnload );
    }

    public static OtherAnimator Create( string BaseImageName, int NumberOfFrames, bool IsIndividualTextures, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediatelyAndNeverUnload )
    {
        return Create( BaseImageName, NumberOfFrames, 1, IsIndividualTextures, FramesPerSecond, Compression, WrapMode, SpriteSize, Dict, LoadImmediatelyAndNeverUnload );
    }

    /// <summary>
    /// NumberOfTimesToCopySingleFrame shows each frame for that many steps.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int NumberOfFrames, int NumberOfTimesToCopySingleFrame, bool IsIndividualTextures, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediatelyAndNeverUnload )
    {
        // Animators built through this overload always loop.
        OtherAnimator animator = new OtherAnimator( BaseImageName, FramesPerSecond, true );
        animator.neverUnload = LoadImmediatelyAndNeverUnload;
        // A None dict names no sheet sizes to cut, so it forces separate files.
        animator.Images = LoadFrames( BaseImageName, NumberOfFrames, NumberOfTimesToCopySingleFrame, IsIndividualTextures || Dict == SpriteDict.None, Compression, WrapMode, SpriteSize, Dict, LoadImmediatelyAndNeverUnload );
        return animator;
    }

    private static IGameImage[] LoadFrames( string BaseImageName, int NumberOfFrames, int Copies, bool IsIndividualTextures, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediately )
    {
        // Counts below 1 become 1, so there is always at least one frame.
        if ( NumberOfFrames < 1 ) NumberOfFrames = 1;
        if ( Copies < 1 ) Copies = 1;
        List<IGameImage> frames = new List<IGameImage>( NumberOfFrames * Copies );
        int[] sheetSizes = GetSheetSizes( Dict );
        int sheet = 0, frameInSheet = 0;
        GameImage sheetImage = null;
        for ( int i = 0; i < NumberOfFrames; i++ )
        {
            IGameImage frame;
            if ( IsIndividualTextures )
                frame = Game.Instance.LoadImage( i == 0 ? BaseImageName : BaseImageName + ( i + 1 ), SpriteSize, Compression, WrapMode, 0, false );
            else
            {
                // Frames per side of the current sheet; the sheet holds that number squared. With
                // d1024_512 and SpriteSize 256, the first sheet holds 16 frames, and the 17th
                // starts the second sheet, named BaseImageName2, which holds 4.
                int perSheet = Mathf.Max( 1, sheetSizes[sheet] / Mathf.Max( 1, SpriteSize ) );
                // Moves to the next sheet only when one remains in the dict.
                if ( frameInSheet >= perSheet * perSheet && sheet + 1 < sheetSizes.Length )
                {
                    sheet++;
                    frameInSheet = 0;
                    // Clearing the sheet image makes the next step load the new sheet; frames in
                    // one sheet share one loaded image.
                    sheetImage = null;
                }
                if ( sheetImage == null )
                    sheetImage = Game.Instance.LoadImage( sheet == 0 ? BaseImageName : BaseImageName + ( sheet + 1 ), sheetSizes[sheet], Compression, WrapMode, 0, false );
                frame = new GameImageIndexer( sheetImage, SpriteSize, frameInSheet );
                frameInSheet++;
            }
            if ( LoadImmediately ) frame.CheckIfNeedsToLoad();
            // The same frame object is added Copies times: 3 frames with 2 copies give A A B B C
            // C, six entries.
            for ( int c = 0; c < Copies; c++ )
                frames.Add( frame );
        }
        return frames.ToArray();
    }

    /// <summary>
    /// The sheet sizes a SpriteDict names, e.g. d1024_1024_512 gives 1024, 1024, 512.
    /// </summary>
    private static int[] GetSheetSizes( SpriteDict Dict )
    {
        if ( Dict == SpriteDict.None ) return new int[] { 0 };
        // Substring(1) drops the leading letter before the sizes; int.Parse throws on any part
        // that is not a number.
        string[] parts = Dict.ToString().Substring( 1 ).Split( '_' );
        int[] sizes = new int[parts.Length];
        for ( int i = 0; i < parts.Length; i++ )
            sizes[i] = int.Parse( parts[i] );
        return sizes;
    }
    #endregion

    /// <summary>
    /// Moves to the frame for the time passed since the last call; a play-once animation stays on its last frame.
    /// </summary>
    public void UpdateNonSim()
    {
        float now = Time.time;
        // Elapsed time comes from Time.time, so a gap between calls advances the animation by the
        // whole gap.
        if ( this.lastUpdateTime >= 0f )
            this.secondsIntoAnimation += now - this.lastUpdateTime;
        this.lastUpdateTime = now;
        // Time keeps adding up even with one frame or none; only the frame choice is skipped.
        if ( this.Images == null || this.Images.Length <= 1 ) return;
        // 0.3 seconds at 20 frames per second gives frame 6. With 4 images, a looping animation
        // shows 6 % 4 = 2, and a play-once animation shows min(6, 3) = 3.
        int frame = (int)( this.secondsIntoAnimation * this.FramesPerSecond );
        this.currentFrame = this.IsLooping ? frame % this.Images.Length : Mathf.Min( frame, this.Images.Length - 1 );
    }

    public void PreloadAllImages()
    {
        if ( this.Images == null ) return;
        for ( int i = 0; i < this.Images.Length; i++ )
            this.Images[i].CheckIfNeedsToLoad();
    }

    /// <summary>
    /// Animations made to load at once and never unload keep their images.
    /// </summary>
    public void UnloadAllImages()
    {
        if ( this.neverUnload || this.Images == null ) return;
        for ( int i = 0; i < this.Images.Length; i++ )
            this.Images[i].UnloadTexture();
    }
}
