using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A texture from the data folder, loaded through the engine when first needed. Images are shared by lookup name
/// (GameImagesClamp / GameImagesRepeat, filled by Game.LoadImage). CheckIfNeedsToLoad queues an image on
/// LoadingGameImages; Game.UpdateStreaming then calls StartLoading and CheckLoad. A missing file gives a blank
/// placeholder texture of the desired size and counts in NumberOfMissingImages.
/// </summary>
public class GameImage : IGameImage
{
    public static Dictionary<string, GameImage> GameImagesClamp = new Dictionary<string, GameImage>();
    public static Dictionary<string, GameImage> GameImagesRepeat = new Dictionary<string, GameImage>();
    public static List<GameImage> LoadingGameImages = new List<GameImage>();
    public static int NumberOfMissingImages = 0;
    public static int LoadedTextureWWWs = 0;
    public static int LoadedTextureWWWErrors = 0;
    private static int lastID = 0;

    private readonly int id;
    public readonly string Filename;
    public readonly GameImageData Data;
    public readonly CompressionType Compression;
    private readonly TextureWrapMode wrapMode;
    public readonly bool ShouldLoadEvenOnServer;
    public int DesiredImageSize = 0;
    public Texture2D Texture = null;
    public bool IsHighPriorityLoad = false;
    public bool IsCurrentlyLoading = false;
    public bool FailedToLoad = false;
    public bool ExtraData_ValidForUVAnimation = true;
    public bool ExtraData_RememberToFlipY = false;
    private WWW www = null;
    private Material[] materials = null;
    private Material[] immediateMaterials = null;

    /// <summary>
    /// TextureLookupName is the path under the data folder without extension ("Images/Misc/Light").
    /// IsFileInDataFolder says the name is such a path; otherwise there is no file and the image stays blank.
    /// </summary>
    public GameImage( string TextureLookupName, bool IsFileInDataFolder, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer, bool LoadImmediately )
    {
        this.id = ++lastID;
        this.Filename = TextureLookupName;
        this.Data = new GameImageData( IsFileInDataFolder ? Configuration.CurrentDirectory + TextureLookupName + ".png" : null );
        this.Compression = Compression;
        this.wrapMode = WrapMode;
        this.ShouldLoadEvenOnServer = ShouldLoadEvenOnServer;
        if ( LoadImmediately )
        {
            this.IsHighPriorityLoad = true;
            this.QueueForLoading();
        }
    }

    public int ID { get { return this.id; } }
    public TextureWrapMode WrapMode { get { return this.wrapMode; } }
    public bool IsImmuneToOverallRotations { get; set; }
    public bool ShouldSkipSortingBasedOnShader { get; set; }
    public bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    public bool IsTextureReady { get { return this.Texture != null; } }
    public int SpriteWidth { get { return this.Texture == null ? 0 : this.Texture.width; } }
    public int SpriteHalfWidth { get { return this.SpriteWidth >> 1; } }
    public int SpriteHeight { get { return this.Texture == null ? 0 : this.Texture.height; } }
    public int SpriteHalfHeight { get { return this.SpriteHeight >> 1; } }
    public int ImageWidth { get { return this.SpriteWidth; } }
    public int ImageHeight { get { return this.SpriteHeight; } }
    public string ImageDisplayName { get { return this.Filename; } }

    public Texture2D GetTexture()
    {
        return this.Texture;
    }

    /// <summary>
    /// True while the texture is not there yet; the image is then queued, so callers skip drawing this frame.
    /// </summary>
    public bool CheckIfNeedsToLoad()
    {
        if ( this.Texture != null ) return false;
        this.QueueForLoading();
        return true;
    }

    public void QueueForLoading()
    {
        if ( this.Texture != null ) return;
        // Nothing to read again: an image without a file (or whose file failed) that was unloaded
        // (UnloadAllTextures) gets its blank placeholder back.
        if ( this.FailedToLoad || this.Data.IsNullFile )
        {
            this.SetPlaceholderTexture();
            return;
        }
        // A dedicated server draws nothing, so only images it reads for their own sake are loaded there.
        if ( Game.Instance != null && Game.Instance.ProcessMode == ProcessMode.MultiplayerServer && !this.ShouldLoadEvenOnServer ) return;
        if ( !LoadingGameImages.Contains( this ) )
            LoadingGameImages.Add( this );
    }

    /// <summary>
    /// Starts reading the file; false when nothing was started (already loading or loaded, or no file, which
    /// gives the placeholder at once).
    /// </summary>
    public bool StartLoading()
    {
        if ( this.IsCurrentlyLoading || this.Texture != null ) return false;
        if ( this.Data.FullPath == null || !File.Exists( this.Data.FullPath ) )
        {
            this.Data.IsNullFile = true;
            NumberOfMissingImages++;
            this.SetPlaceholderTexture();
            return false;
        }
        this.www = new WWW( "file://" + this.Data.FullPath );
        LoadedTextureWWWs++;
        this.IsCurrentlyLoading = true;
        return true;
    }

    /// <summary>
    /// True once the texture is there. The call in which a load ends in an error answers false (the placeholder is
    /// set and FailedToLoad is what Game.UpdateStreaming drops the image by, once).
    /// </summary>
    public bool CheckLoad()
    {
        if ( this.Texture != null ) return true;
        if ( this.www == null || !this.www.isDone ) return false;
        if ( !string.IsNullOrEmpty( this.www.error ) )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Image " + this.Filename + ": " + this.www.error, Verbosity.Silent );
            LoadedTextureWWWErrors++;
            this.FailedToLoad = true;
            this.SetPlaceholderTexture();
        }
        else
        {
            Texture2D texture = new Texture2D( 2, 2 );
            if ( !texture.LoadImage( this.www.bytes ) )
            {
                LoadedTextureWWWErrors++;
                this.FailedToLoad = true;
            }
            texture.wrapMode = this.wrapMode;
            this.Texture = texture;
        }
        this.www.Dispose();
        this.www = null;
        this.IsCurrentlyLoading = false;
        return !this.FailedToLoad;
    }

    private void SetPlaceholderTexture()
    {
        int size = this.DesiredImageSize > 0 ? this.DesiredImageSize : 8;
        this.Texture = new Texture2D( size, size );
        this.Texture.wrapMode = this.wrapMode;
    }

    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw )
    {
        if ( this.materials == null )
        {
            this.materials = new Material[(int)FinalShaderType.InverseSubtractive + 1];
            this.immediateMaterials = new Material[(int)FinalShaderType.InverseSubtractive + 1];
        }
        Material[] set = IsForImmediateDraw ? this.immediateMaterials : this.materials;
        if ( set[(int)ShaderType] == null )
            set[(int)ShaderType] = new Material( GetShader( ShaderType ) );
        return set[(int)ShaderType];
    }

    private static Shader GetShader( FinalShaderType ShaderType )
    {
        Game g = Game.Instance;
        switch ( ShaderType )
        {
            case FinalShaderType.Additive: return g.ssAdditive;
            case FinalShaderType.PartialBlend: return g.ssPartialBlend;
            case FinalShaderType.Multiplicative: return g.ssMultiplicative;
            case FinalShaderType.InverseAdditive: return g.ssInverseAdditive;
            case FinalShaderType.InverseAdditiveWithAlpha: return g.ssInverseAdditiveWithAlpha;
            case FinalShaderType.InverseSubtractive: return g.ssInverseSubtractive;
            case FinalShaderType.Experimental: return g.ssExperimental;
            case FinalShaderType.HSV: return g.ssHSV;
            case FinalShaderType.HSVAdditive: return g.ssHSVAdditive;
            default: return g.ssNormal;
        }
    }

    /// <summary>
    /// A texture that went missing after loading is simply loaded again.
    /// </summary>
    public void TryToRepairMissingTexture()
    {
        if ( this.Texture == null )
            this.QueueForLoading();
    }

    public void UnloadTexture()
    {
        if ( this.www != null )
        {
            this.www.Dispose();
            this.www = null;
        }
        this.IsCurrentlyLoading = false;
        this.Texture = null;
        this.materials = null;
        this.immediateMaterials = null;
        LoadingGameImages.Remove( this );
    }
}
