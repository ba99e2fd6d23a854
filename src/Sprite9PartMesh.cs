/*
 * Builds a Unity mesh of nine quads that draws an image as a nine-slice box: the corners keep
 * their pixel size, the edges stretch along one axis and the centre stretches along both.
 * Sprite9PartMeshDefinition holds the image plus border and padding sizes in pixels, with chained
 * setters. SetFromDefinition recomputes colours, UVs and vertex positions for a given rectangle,
 * returning early while the texture is not yet loaded. Quads are numbered row by row from the
 * bottom left, 0 to 2 bottom, 3 to 5 middle and 6 to 8 top, each using four vertices and six
 * triangle indices.
 */
using UnityEngine;

public class Sprite9PartMesh {
	public Mesh mesh;
	/// <summary>
	/// Six indices per quad, two triangles each, for nine quads.
	/// </summary>
	protected int[] faces = new int[3 * 6 * 9];
	protected Vector3[] vertices = new Vector3[4 * 9];
	protected Vector2[] uvs = new Vector2[4 * 9];
	protected Color[] colors = new Color[4 * 9];
	/// <summary>
	/// Cache that skips rebuilding the colour array when the colour is unchanged; the constructor's
	/// white call always differs from this black start.
	/// </summary>
	private Color lastColor = Color.black;
	
	public Sprite9PartMesh() {
		mesh = new Mesh();
		mesh.Clear();
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count.
		mesh.vertices = vertices;
		mesh.uv = uvs;

        mesh.normals = new Vector3[4 * 9];

        for (int i = 0; i < 9; i++) {
			// Per quad the vertex order is top-left, bottom-left, bottom-right, top-right, so the
			// triangles are (0,3,1) and (3,2,1).
			faces[i*6] = i*4;
			faces[i*6+1] = i*4+3;
			faces[i*6+2] = i*4+1;
			faces[i*6+3] = i*4+3;
			faces[i*6+4] = i*4+2;
			faces[i*6+5] = i*4+1;
		}
		mesh.triangles = faces;
		mesh.Optimize();
		SetColor(ColorMath.White);
	}

	void SetColor(Color Diffuse) {
		if (Diffuse == lastColor) return;
		lastColor = Diffuse;
		for (int i = 0; i < colors.Length; i++)
			colors[i] = Diffuse;
		mesh.colors = colors;
	}
	
	public void SetFromDefinition(Sprite9PartMeshDefinition Def, Color Diffuse, float X, float Y, int Width, int Height) {
        if (Def.Image == null)
            return;
        // Until the texture exists the mesh is left as it was; loading is requested and a later
        // call builds the geometry.
        if (Def.Image.Texture == null) {
            Def.Image.QueueForLoading();
            return;
        }

        SetColor(Diffuse);
		SetUVs(Def);
		CalcVertices(Def, X, Y, Width, Height);
	}
	
	/// <summary>
	/// Converts the border sizes into texture-space cut lines; for a 64 pixel wide texture with 8
	/// pixel left and right borders the u cuts are 0, 0.125, 0.875 and 1.
	/// </summary>
	void SetUVs(Sprite9PartMeshDefinition Def) {
		//BOTTOM ROW
		SetUVForIndex(0, 
			0f,
            UVXFromX(Def.BorderLeft, Def), 
			UVYFromY(0f, Def), 
			UVYFromY(Def.BorderBottom, Def));
		SetUVForIndex(1, 
            UVXFromX(Def.BorderLeft, Def), 
			UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
			UVYFromY(0f, Def), 
			UVYFromY(Def.BorderBottom, Def));
		SetUVForIndex(2, 
            UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
			1f, 
			UVYFromY(0f, Def), 
			UVYFromY(Def.BorderBottom, Def));
		
		//MIDDLE ROW
		SetUVForIndex(3, 
			0f,
            UVXFromX(Def.BorderLeft, Def), 
			UVYFromY(Def.BorderBottom, Def), 
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def));
		SetUVForIndex(4, 
            UVXFromX(Def.BorderLeft, Def), 
			UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
			UVYFromY(Def.BorderBottom, Def), 
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def));
		SetUVForIndex(5, 
            UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
			1f, 
			UVYFromY(Def.BorderBottom, Def), 
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def));
		
		//TOP ROW
		SetUVForIndex(6, 
			0f,
            UVXFromX(Def.BorderLeft, Def), 
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def), 
            UVYFromY(Def.Image.Texture.height, Def));
		SetUVForIndex(7, 
            UVXFromX(Def.BorderLeft, Def), 
            UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def), 
            UVYFromY(Def.Image.Texture.height, Def));
		SetUVForIndex(8, 
            UVXFromX(Def.Image.Texture.width - Def.BorderRight, Def), 
			1f,
            UVYFromY(Def.Image.Texture.height - Def.BorderTop, Def), 
            UVYFromY(Def.Image.Texture.height, Def));
		
		mesh.uv = uvs;
	}
	
	/// <summary>
	/// Writes UVs in the same corner order as SetVertexesForIndex, so YEnd pairs with the top
	/// vertices.
	/// </summary>
	void SetUVForIndex(int Index, float XStart, float XEnd, float YStart, float YEnd) {
		uvs[Index*4].x = XStart;
		uvs[Index*4].y = YEnd;
		uvs[Index*4+1].x = XStart;
		uvs[Index*4+1].y = YStart;
		uvs[Index*4+2].x = XEnd;
		uvs[Index*4+2].y = YStart;
		uvs[Index*4+3].x = XEnd;
		uvs[Index*4+3].y = YEnd;
    }

    void CalcVertices(Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height)
    {
        // Padding shifts the origin inward and is also taken off the stretchable space below.
        X += Def.PaddingLeft;
        Y += Def.PaddingBottom;

        // For example Width 100, borders 8 and 8, padding 2 and 2 leaves 80, placing the columns
        // at X+2, X+10 and X+90 and ending at X+98.
        int remainingHorizontalSpace = Width - Def.BorderLeft - Def.BorderRight
            - Def.PaddingLeft - Def.PaddingRight;
        // Clamped at zero, so when the rectangle is narrower than its borders the centre collapses
        // while the corners keep full size and extend past the requested width.
        if (remainingHorizontalSpace < 0)
            remainingHorizontalSpace = 0;
        int remainingVerticalSpace = Height - Def.BorderTop - Def.BorderBottom
            - Def.PaddingTop - Def.PaddingBottom;
        if (remainingVerticalSpace < 0)
            remainingVerticalSpace = 0;

        //bottom row
        SetVertexesForIndex(0,
            X,
            Def.BorderLeft,
            Y,
            Def.BorderBottom);
        SetVertexesForIndex(1,
            X + Def.BorderLeft,
            remainingHorizontalSpace,
            Y,
            Def.BorderBottom);
        SetVertexesForIndex(2,
            X + Def.BorderLeft + remainingHorizontalSpace,
            Def.BorderRight,
            Y,
            Def.BorderBottom);
        //middle row
        SetVertexesForIndex(3,
            X,
            Def.BorderLeft,
            Y + Def.BorderBottom,
            remainingVerticalSpace);
        SetVertexesForIndex(4,
            X + Def.BorderLeft,
            remainingHorizontalSpace,
            Y + Def.BorderBottom,
            remainingVerticalSpace);
        SetVertexesForIndex(5, 
            X + Def.BorderLeft + remainingHorizontalSpace,
            Def.BorderRight,
            Y + Def.BorderBottom,
            remainingVerticalSpace);
        //top row
        SetVertexesForIndex(6,
            X,
            Def.BorderLeft,
            Y + Def.BorderBottom + remainingVerticalSpace,
            Def.BorderTop);
        SetVertexesForIndex(7,
            X + Def.BorderLeft,
            remainingHorizontalSpace,
            Y + Def.BorderBottom + remainingVerticalSpace,
            Def.BorderTop);
        SetVertexesForIndex(8,
            X + Def.BorderLeft + remainingHorizontalSpace,
            Def.BorderRight,
            Y + Def.BorderBottom + remainingVerticalSpace,
            Def.BorderTop);

		mesh.vertices = vertices;
		// Bounds are recalculated after the vertices move so culling uses the new extents.
		mesh.RecalculateBounds();
	}
	
	void SetVertexesForIndex(int Index, float X, float Width, float Y, float Height) {
		vertices[Index*4] = new Vector3(X, Y+Height, 0f);
		vertices[Index*4+1] = new Vector3(X, Y, 0f);
		vertices[Index*4+2] = new Vector3(X+Width, Y, 0f);
		vertices[Index*4+3] = new Vector3(X+Width, Y+Height, 0);
	}
	
	/// <summary>
	/// Divides by the texture size to turn a pixel position into a 0 to 1 texture coordinate.
	/// </summary>
	float UVXFromX(float SpriteX, Sprite9PartMeshDefinition Def) {
		return SpriteX / Def.Image.Texture.width;
	}
		
	float UVYFromY(float SpriteY, Sprite9PartMeshDefinition Def) {
        return SpriteY / Def.Image.Texture.height;
	}
}

public class Sprite9PartMeshDefinition
{
    public GameImage Image;
    public int BorderTop = 0, BorderLeft = 0, BorderRight = 0, BorderBottom = 0;
    public int OffsetX = 0, OffsetY = 0;

    public int PaddingTop = 0, PaddingLeft = 0, PaddingRight = 0, PaddingBottom = 0;

    public Sprite9PartMeshDefinition(int BorderTop, int BorderLeft, int BorderRight, int BorderBottom)
    {
        this.BorderTop = BorderTop;
        this.BorderLeft = BorderLeft;
        this.BorderRight = BorderRight;
        this.BorderBottom = BorderBottom;
    }

    /// <summary>
    /// Both setters return the same object so they can be chained after the constructor.
    /// </summary>
    public Sprite9PartMeshDefinition Offsets(int OffsetX, int OffsetY)
    {
        this.OffsetX = OffsetX;
        this.OffsetY = OffsetY;
        return this;
    }

    public Sprite9PartMeshDefinition Padding(int PaddingTop, int PaddingLeft, int PaddingRight, int PaddingBottom)
    {
        this.PaddingTop = PaddingTop;
        this.PaddingLeft = PaddingLeft;
        this.PaddingRight = PaddingRight;
        this.PaddingBottom = PaddingBottom;
        return this;
    }
}
