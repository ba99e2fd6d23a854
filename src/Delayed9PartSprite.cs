using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queued 9-part box (see Sprite9PartMesh) in one layer's Sprite9Parts; the sibling of DelayedSpriteText.
/// Entries are pooled: DelayedRenderer.RenderAll hands them back once drawn.
/// </summary>
public class Delayed9PartSprite
{
    private static readonly Stack<Delayed9PartSprite> freeOnes = new Stack<Delayed9PartSprite>();

    private readonly Sprite9PartMesh sprite = new Sprite9PartMesh();
    private Sprite9PartMeshDefinition definition;

    public static Delayed9PartSprite GetNextFree( DrawLayer Layer )
    {
        Delayed9PartSprite toReturn = freeOnes.Count > 0 ? freeOnes.Pop() : new Delayed9PartSprite();
        DelayedRenderer.listsByDrawLayer[(int)Layer].Sprite9Parts.Add( toReturn );
        return toReturn;
    }

    public static void ReturnToPool( List<Delayed9PartSprite> Used )
    {
        for ( int i = 0; i < Used.Count; i++ )
            freeOnes.Push( Used[i] );
    }

    /// <summary>
    /// X and Y are the upper left in screen pixels; the mesh is built in engine space, where Y grows upward.
    /// </summary>
    public void Set( Sprite9PartMeshDefinition Definition, Color Diffuse, int X, int Y, int Width, int Height )
    {
        this.definition = Definition;
        this.sprite.SetFromDefinition( Definition, Diffuse, X, Game.Instance.ActualHeight - Y - Height, Width, Height );
    }

    public void Render( int ZIndex, bool UseDrawMeshNow )
    {
        GameImage image = this.definition == null ? null : this.definition.Image;
        if ( image == null || image.Texture == null ) return;
        Vector3 position = new Vector3( 0f, 0f, ZIndex );
        if ( UseDrawMeshNow )
        {
            if ( image.ID != DelayedRenderer.LastGameImageIDForDrawMeshNow )
            {
                image.GetMaterial( FinalShaderType.Normal, true ).SetPass( 0 );
                DelayedRenderer.LastDirect_MaterialSetCount++;
                DelayedRenderer.LastGameImageIDForDrawMeshNow = image.ID;
            }
            Graphics.DrawMeshNow( this.sprite.mesh, position, Quaternion.identity );
        }
        else
        {
            DelayedRenderer.ReusablePropertyBlock.Clear();
            Graphics.DrawMesh( this.sprite.mesh, Matrix4x4.TRS( position, Quaternion.identity, Vector3.one ),
                image.GetMaterial( FinalShaderType.Normal, false ), 0, null, 0, DelayedRenderer.ReusablePropertyBlock );
        }
        DelayedRenderer.LastExtraDrawCallCount++;
    }
}
