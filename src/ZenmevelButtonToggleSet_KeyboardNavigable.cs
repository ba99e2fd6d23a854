/*
 * Each item becomes its own toggle sub-control, and its position is fixed by its index when it is
 * added. The selection lives in this set, and ToggleItem applies a toggle only once
 * ItemToggledDelegate agrees. Rendering passes the set's bounds and its mouse-input flag down to
 * every visible sub-control each frame. There is no scrollbar, so items past the set's height are
 * not scrolled into view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A column of toggle buttons, one per item, each a control of its own (SubControls) so the
/// window can put them in its keyboard navigation map. Toggling asks ItemToggledDelegate with the
/// item and its new state; only when it answers true does the selection change. Without
/// AllowMultiSelect, selecting an item deselects the others.
/// </summary>
public class ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> : AbstractZenmevelControl
{
    public ZenmevelSize ItemSize;
    public bool AllowMultiSelect = false;
    public Func<ItemType, bool, bool> ItemToggledDelegate = null;
    public Func<ItemType, ZenmevelGUIContent> ItemContentDelegate = null;
    public readonly List<ZenmevelButtonToggle_KeyboardNavigable<ItemType>> SubControls = new List<ZenmevelButtonToggle_KeyboardNavigable<ItemType>>();

    private readonly List<ItemType> selectedItems = new List<ItemType>();

    public int TotalItemCount
    {
        get
        {
            return this.SubControls.Count;
        }
    }

    public void AddItem( ItemType Item )
    {
        ZenmevelButtonToggle_KeyboardNavigable<ItemType> toggle = new ZenmevelButtonToggle_KeyboardNavigable<ItemType>( this, Item );
        // For example, with ItemSize.Height 40 the third item added sits at y 80. Changing
        // ItemSize later does not move toggles already added.
        toggle.childBounds = new Rect( 0, this.SubControls.Count * this.ItemSize.Height, this.ItemSize.Width, this.ItemSize.Height );
        this.SubControls.Add( toggle );
    }

    public void ClearItems()
    {
        this.SubControls.Clear();
        this.selectedItems.Clear();
    }

    public void AddSelectedItem( ItemType Item )
    {
        // Without multi-select, a programmatic selection also replaces the current one.
        if ( !this.AllowMultiSelect )
            this.selectedItems.Clear();
        if ( !this.selectedItems.Contains( Item ) )
            this.selectedItems.Add( Item );
    }

    public bool GetIsItemSelected( ItemType Item )
    {
        return this.selectedItems.Contains( Item );
    }

    internal void ToggleItem( ItemType Item )
    {
        bool newState = !this.selectedItems.Contains( Item );
        // Without a delegate, every toggle goes through.
        if ( this.ItemToggledDelegate != null && !this.ItemToggledDelegate( Item, newState ) )
            return;
        if ( newState )
            this.AddSelectedItem( Item );
        else
            this.selectedItems.Remove( Item );
    }

    public override void OnPreShow()
    {
        for ( int i = 0; i < this.SubControls.Count; i++ )
            this.SubControls[i].OnPreShow();
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect adjustedRect = this.GetBounds( ParentBounds );
        for ( int i = 0; i < this.SubControls.Count; i++ )
        {
            ZenmevelButtonToggle_KeyboardNavigable<ItemType> toggle = this.SubControls[i];
            // A hidden toggle keeps its slot, so the toggles below it do not move up.
            if ( !toggle.IsVisible )
                continue;
            // Set again on every render so the toggles follow the set's current state.
            toggle.CanReceiveMouseInput = this.CanReceiveMouseInput;
            toggle.RenderNonGUI( R, DrawLayer, DrawColor, adjustedRect, EffectiveScrollPosition, MousePositionFromTopLeft );
        }
    }
}
