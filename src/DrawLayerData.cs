/*
 * Holds one draw layer's per-frame queues of delayed renderers, texts, nine-part sprites, line
 * batches and input targets. Renderers and texts are pooled: the Get methods hand out the next
 * slot by advancing an index and grow the list only when the pool runs out. SortToOptimize orders
 * the renderers when the layer allows it, and Reset rewinds both indices and clears the other
 * lists so the pooled objects are reused next frame. The layer passed to the constructor fixes
 * whether and how sorting happens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrawLayerData
{
    public DrawLayer Layer;
    public List<DelayedRenderer> BaseRenderers = new List<DelayedRenderer>();
    public List<DelayedSpriteText> BaseTexts = new List<DelayedSpriteText>();

    public List<Delayed9PartSprite> Sprite9Parts = new List<Delayed9PartSprite>();
    public List<ZenmevelVectorLineBatch> LineBatches = new List<ZenmevelVectorLineBatch>();

    public List<AbstractZenmevelControl> ControlsForInput = new List<AbstractZenmevelControl>();
    public List<AbstractZenmevelWindow> WindowsForInput = new List<AbstractZenmevelWindow>();

    /// <summary>
    /// Index of the last renderer handed out this frame, with -1 meaning none; pool slots at or
    /// below it are live and those above are idle.
    /// </summary>
    private int lastUsedRendererIndex = -1;
    public int lastUsedTextIndex = -1;

    public bool SkipSorting = false;
    public bool SortButNotByShader = false;
    /// <summary>
    /// Unsorted layers and the dialogue and main-window GUI layers skip sorting, so their renderers
    /// stay in hand-out order. The central entity layer still sorts, but with the comparer that
    /// ignores shader.
    /// </summary>
    public DrawLayerData(DrawLayer Layer)
    {
        this.Layer = Layer;

        switch (this.Layer)
        {
            case DrawLayer.BottommostHiddenJunkUnsorted:
            case DrawLayer.SkyboxUnsorted:
            case DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted:
            case DrawLayer.PreGUI_InterfaceLinesUnsorted:
            case DrawLayer.PreGUI_FreestandingStuffUnsorted:
            case DrawLayer.WorldMap_WaterUnsorted:
            case DrawLayer.WorldMap_LandBackgroundUnsorted:
            case DrawLayer.WorldMap_MissionsUnsorted:
            case DrawLayer.GUI_BossHealthBarUnsorted:
            case DrawLayer.GUI_Dialogue:
            case DrawLayer.GUI_MainWindowsUnsorted:
                this.SkipSorting = true;
                break;

            case DrawLayer.Entities_Central_RegularAndOverlay:
                this.SortButNotByShader = true;
                break;
        }
    }
    /// <summary>
    /// Advances the index and appends a new renderer only when the index passes the end, so
    /// existing objects are reused after a Reset. Example: with 3 pooled and the index at 2, the
    /// next call sets the index to 3 and adds a fourth.
    /// </summary>
    public DelayedRenderer GetNextFreeDelayedRenderer()
    {
        this.lastUsedRendererIndex++;
        if (this.lastUsedRendererIndex >= this.BaseRenderers.Count)
        {
            DelayedRenderer newOne = new DelayedRenderer();
            this.BaseRenderers.Add(newOne);
        }
        DelayedRenderer toReturn = this.BaseRenderers[this.lastUsedRendererIndex];
        toReturn.ShouldBeDrawn = true;
        toReturn.DrawIndex = this.lastUsedRendererIndex;
        return toReturn;
    }
    public DelayedSpriteText GetNextFreeDelayedSpriteText()
    {
        this.lastUsedTextIndex++;
        if (this.lastUsedTextIndex >= this.BaseTexts.Count)
        {
            // Only newly created texts receive the current renderer index; reused texts are not
            // given it again here.
            DelayedSpriteText newOne = new DelayedSpriteText(lastUsedRendererIndex);
            this.BaseTexts.Add(newOne);
        }
        DelayedSpriteText toReturn = this.BaseTexts[this.lastUsedTextIndex];
        // The text is cleared on every hand-out so a reused object carries nothing over from the
        // previous frame.
        toReturn.Text = "";
        return toReturn;
    }
    public void SortToOptimize()
    {
        if (this.SkipSorting) return;
        // Sorting needs at least two live renderers, and an index of 0 means only one; the sort
        // runs over the whole list, idle entries included.
        if (this.lastUsedRendererIndex > 0)
        {
            if (this.SortButNotByShader)
                this.BaseRenderers.Sort(DelayedRenderer.DelayedRendererSorterNoShader);
            else
                this.BaseRenderers.Sort(DelayedRenderer.DelayedRendererSorterNormal);
        }
    }
    public void Reset()
    {
        // Only renderers drawn this frame get their own Reset, but every renderer is marked not
        // drawn and given a DrawIndex of 1000000. Text contents are left alone here; their index
        // rewinds and they are cleared on the next hand-out.
        DelayedRenderer toReset;
        for (int i = 0; i < this.BaseRenderers.Count; i++)
        {
            toReset = this.BaseRenderers[i];
            if (toReset.ShouldBeDrawn)
                toReset.Reset();
            toReset.ShouldBeDrawn = false;
            toReset.DrawIndex = 1000000;
        }
        this.lastUsedRendererIndex = -1;
        this.lastUsedTextIndex = -1;

        this.Sprite9Parts.Clear();
        this.LineBatches.Clear();

        this.ControlsForInput.Clear();
        this.WindowsForInput.Clear();
    }
}
