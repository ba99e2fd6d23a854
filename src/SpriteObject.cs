using UnityEngine;

/// <summary>
/// One quad mesh, first made Width x Height pixels (the halves are given too). A draw sets its corners, UVs and
/// colours for where the image goes this frame, then the delayed renderer draws it.
/// </summary>
public class SpriteObject
{
    public readonly int Width;
    public readonly int HalfWidth;
    public readonly int Height;
    public readonly int HalfHeight;
    public readonly Mesh mesh;
    /// <summary>
    /// Corner order as in Sprite9PartMesh: top-left, bottom-left, bottom-right, top-right (engine space, Y up).
    /// </summary>
    public Vector3[] Vertices = new Vector3[4];
    private readonly Vector2[] uvs = new Vector2[4];
    private readonly Color[] colors = new Color[4];

    public SpriteObject( int Width, int HalfWidth, int Height, int HalfHeight )
    {
        this.Width = Width;
        this.HalfWidth = HalfWidth;
        this.Height = Height;
        this.HalfHeight = HalfHeight;
        this.mesh = new Mesh();
        this.Vertices[0] = new Vector3( 0f, Height, 0f );
        this.Vertices[1] = new Vector3( 0f, 0f, 0f );
        this.Vertices[2] = new Vector3( Width, 0f, 0f );
        this.Vertices[3] = new Vector3( Width, Height, 0f );
        this.ApplyVertices();
        this.mesh.triangles = new int[] { 0, 3, 1, 3, 2, 1 };
        this.SetUVs( new Rect( 0f, 0f, 1f, 1f ), false, false );
        this.SetColor( Color.white, Color.white );
    }

    public void ApplyVertices()
    {
        this.mesh.vertices = this.Vertices;
    }

    /// <summary>
    /// UV rectangle in engine UV space (origin bottom left); a flip swaps the edges.
    /// </summary>
    public void SetUVs( Rect UV, bool FlipX, bool FlipY )
    {
        float left = FlipX ? UV.xMax : UV.xMin;
        float right = FlipX ? UV.xMin : UV.xMax;
        float bottom = FlipY ? UV.yMax : UV.yMin;
        float top = FlipY ? UV.yMin : UV.yMax;
        uvs[0] = new Vector2( left, top );
        uvs[1] = new Vector2( left, bottom );
        uvs[2] = new Vector2( right, bottom );
        uvs[3] = new Vector2( right, top );
        this.mesh.uv = uvs;
    }

    public void SetColor( Color Top, Color Bottom )
    {
        colors[0] = Top;
        colors[1] = Bottom;
        colors[2] = Bottom;
        colors[3] = Top;
        this.mesh.colors = colors;
    }
}
