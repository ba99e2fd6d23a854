using UnityEngine;

/// <summary>
/// One frame of a sprite sheet: a square of Size pixels at index Frame, counted left to right and top to bottom.
/// It draws with the sheet's texture and its own UV rectangle.
/// </summary>
public class GameImageIndexer : IGameImage
{
    public readonly GameImage Sheet;
    public readonly int Size;
    public readonly int Frame;

    public GameImageIndexer( GameImage Sheet, int Size, int Frame )
    {
        this.Sheet = Sheet;
        this.Size = Size;
        this.Frame = Frame;
    }

    /// <summary>
    /// The frame's part of the sheet in UV space (origin bottom left, as the engine has it).
    /// </summary>
    public Rect UVRect
    {
        get
        {
            int sheetWidth = this.Sheet.SpriteWidth;
            int sheetHeight = this.Sheet.SpriteHeight;
            if ( sheetWidth <= 0 || sheetHeight <= 0 || this.Size <= 0 ) return new Rect( 0f, 0f, 1f, 1f );
            int perRow = Mathf.Max( 1, sheetWidth / this.Size );
            int column = this.Frame % perRow;
            int row = this.Frame / perRow;
            float w = (float)this.Size / sheetWidth;
            float h = (float)this.Size / sheetHeight;
            return new Rect( column * w, 1f - ( row + 1 ) * h, w, h );
        }
    }

    public int ID { get { return this.Sheet.ID; } }
    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw ) { return this.Sheet.GetMaterial( ShaderType, IsForImmediateDraw ); }
    public Texture2D GetTexture() { return this.Sheet.GetTexture(); }
    public bool CheckIfNeedsToLoad() { return this.Sheet.CheckIfNeedsToLoad(); }
    public bool IsImmuneToOverallRotations { get; set; }
    public bool IsTextureReady { get { return this.Sheet.IsTextureReady; } }
    public bool ShouldSkipSortingBasedOnShader { get; set; }
    public bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    public int SpriteWidth { get { return this.Size; } }
    public int SpriteHalfWidth { get { return this.Size >> 1; } }
    public int SpriteHeight { get { return this.Size; } }
    public int SpriteHalfHeight { get { return this.Size >> 1; } }
    public string ImageDisplayName { get { return this.Sheet.ImageDisplayName + "#" + this.Frame; } }
    public void TryToRepairMissingTexture() { this.Sheet.TryToRepairMissingTexture(); }
    public void UnloadTexture() { this.Sheet.UnloadTexture(); }
    public TextureWrapMode WrapMode { get { return this.Sheet.WrapMode; } }
}
