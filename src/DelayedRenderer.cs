using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued image draw (a pooled entry of DrawLayerData), plus the static side: the per-layer lists, drawing
/// them all in layer order (RenderAll) and routing mouse input to the controls drawn in each layer (RunInputForAll).
/// Input goes the other way from drawing: the top layer first, and inside a layer the control drawn last first, so
/// a control drawn over another gets the click and consumes it before the one beneath sees it.
/// </summary>
public class DelayedRenderer
{
    public static DrawLayerData[] listsByDrawLayer = CreateLists();
    public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();
    public static int LastGameImageIDForDrawMeshNow = -1;
    public static int LastDirect_RendererCount = 0;
    public static int LastDirect_TextCount = 0;
    public static int LastDirect_MaterialSetCount = 0;
    public static int LastIndirect_RendererCount = 0;
    public static int LastIndirect_TextCount = 0;
    public static int LastExtraDrawCallCount = 0;

    public IGameImage Image = null;
    public SpriteObject Sprite = null;
    public FinalShaderType ShaderType = FinalShaderType.DontDrawAtAll;
    public float HueShift = 0f;
    public int DrawIndex = 1000000;
    public bool ShouldBeDrawn = false;

    private static DrawLayerData[] CreateLists()
    {
        DrawLayerData[] lists = new DrawLayerData[(int)DrawLayer.Length];
        for ( int i = 0; i < lists.Length; i++ )
            lists[i] = new DrawLayerData( (DrawLayer)i );
        return lists;
    }

    public void Reset()
    {
        this.Image = null;
        this.Sprite = null;
        this.ShaderType = FinalShaderType.DontDrawAtAll;
        this.HueShift = 0f;
    }

    #region Sorting
    /// <summary>
    /// Entries in use first, then grouped by shader and image so fewer materials are set, then in draw order.
    /// Images that opt out of shader sorting keep draw order only.
    /// </summary>
    public static int DelayedRendererSorterNormal( DelayedRenderer A, DelayedRenderer B )
    {
        if ( A.ShouldBeDrawn != B.ShouldBeDrawn ) return A.ShouldBeDrawn ? -1 : 1;
        if ( A.Image != null && B.Image != null && !A.Image.ShouldSkipSortingBasedOnShader && !B.Image.ShouldSkipSortingBasedOnShader )
        {
            if ( A.ShaderType != B.ShaderType ) return A.ShaderType.CompareTo( B.ShaderType );
            if ( A.Image.ID != B.Image.ID ) return A.Image.ID.CompareTo( B.Image.ID );
        }
        return DelayedRendererSorterNoShader( A, B );
    }

    /// <summary>
    /// Entries in use first, then in draw order; an image marked to invert goes the other way among its peers.
    /// </summary>
    public static int DelayedRendererSorterNoShader( DelayedRenderer A, DelayedRenderer B )
    {
        if ( A.ShouldBeDrawn != B.ShouldBeDrawn ) return A.ShouldBeDrawn ? -1 : 1;
        int result = A.DrawIndex.CompareTo( B.DrawIndex );
        if ( A.Image != null && B.Image != null && A.Image.ShouldInvertSortingBasedOnDrawOrder && B.Image.ShouldInvertSortingBasedOnDrawOrder )
            result = -result;
        return result;
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Draws every layer bottom first (images, then 9-part boxes, then text), then empties the layers for the next
    /// frame. UseDrawMeshNow draws at once (after the camera has rendered); otherwise the meshes are handed to the
    /// camera's queue.
    /// </summary>
    public static void RenderAll( bool UseDrawMeshNow )
    {
        if ( UseDrawMeshNow )
        {
            LastDirect_RendererCount = 0;
            LastDirect_TextCount = 0;
            LastDirect_MaterialSetCount = 0;
        }
        else
        {
            LastIndirect_RendererCount = 0;
            LastIndirect_TextCount = 0;
        }
        LastExtraDrawCallCount = 0;
        LastGameImageIDForDrawMeshNow = -1;

        for ( int layer = 0; layer < listsByDrawLayer.Length; layer++ )
        {
            DrawLayerData data = listsByDrawLayer[layer];
            // Later layers sit nearer the camera.
            int zIndex = listsByDrawLayer.Length - layer;
            data.SortToOptimize();
            for ( int i = 0; i < data.BaseRenderers.Count; i++ )
            {
                if ( data.BaseRenderers[i].ShouldBeDrawn )
                    data.BaseRenderers[i].Render( zIndex, UseDrawMeshNow );
            }
            for ( int i = 0; i < data.Sprite9Parts.Count; i++ )
                data.Sprite9Parts[i].Render( zIndex, UseDrawMeshNow );
            for ( int i = 0; i <= data.lastUsedTextIndex && i < data.BaseTexts.Count; i++ )
                data.BaseTexts[i].Render( zIndex, layer, UseDrawMeshNow );
            Delayed9PartSprite.ReturnToPool( data.Sprite9Parts );
            data.Reset();
        }
        SpriteObjectList.RenderCycle++;
    }

    private void Render( int ZIndex, bool UseDrawMeshNow )
    {
        if ( this.Image == null || this.Sprite == null || this.ShaderType == FinalShaderType.DontDrawAtAll ) return;
        Vector3 position = new Vector3( 0f, 0f, ZIndex );
        if ( UseDrawMeshNow )
        {
            if ( this.Image.ID != LastGameImageIDForDrawMeshNow )
            {
                this.Image.GetMaterial( this.ShaderType, true ).SetPass( 0 );
                LastDirect_MaterialSetCount++;
                LastGameImageIDForDrawMeshNow = this.Image.ID;
            }
            Graphics.DrawMeshNow( this.Sprite.mesh, position, Quaternion.identity );
            LastDirect_RendererCount++;
        }
        else
        {
            ReusablePropertyBlock.Clear();
            Graphics.DrawMesh( this.Sprite.mesh, Matrix4x4.TRS( position, Quaternion.identity, Vector3.one ),
                this.Image.GetMaterial( this.ShaderType, false ), 0, null, 0, ReusablePropertyBlock );
            LastIndirect_RendererCount++;
        }
    }
    #endregion

    #region Input
    public static void RegisterControlForInputInLayer( DrawLayer Layer, AbstractZenmevelControl Control )
    {
        listsByDrawLayer[(int)Layer].ControlsForInput.Add( Control );
    }

    /// <summary>
    /// Hands the mouse, in pixels from the top left, to every control registered since the last pass, topmost
    /// first (see the class comment); the registrations are then cleared, as each GUI pass registers again.
    /// </summary>
    public static void RunInputForAll()
    {
        Vector3 mouse = Input.mousePosition;
        Vector3 mousePositionFromTopLeft = new Vector3( mouse.x, Screen.height - mouse.y, 0f );
        for ( int layer = listsByDrawLayer.Length - 1; layer >= 0; layer-- )
        {
            List<AbstractZenmevelControl> controls = listsByDrawLayer[layer].ControlsForInput;
            for ( int i = controls.Count - 1; i >= 0; i-- )
            {
                if ( controls[i].IsVisible )
                    controls[i].OnInput( mousePositionFromTopLeft );
            }
            controls.Clear();
        }
    }
    #endregion
}
