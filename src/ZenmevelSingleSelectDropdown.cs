/*
 * Implements a single-choice dropdown control that owns its item list, selection index and display
 * rules. A companion popup, created once in the constructor with this control's item list, draws
 * the expanded choices. Each item is shown through its ToString, or through an item delegate that
 * may return a string, a GameImage or a GameImage array. RenderNonGUI stores the drawn bounds, and
 * OnInput uses them on the next input pass to detect clicks. A click toggles this control as the
 * GUI manager's single expanded dropdown, and the popup is drawn only while it is expanded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#region SingleDropdown
public class ZenmevelSingleSelectDropdown<ItemType> : AbstractZenmevelControl
{
    private ZenmevelSingleSelectDropdownPopup<ItemType> Popup;
    private Vector3 lastMousePositionFromTopLeft;

    /// <summary>
    /// Passed to the popup in the constructor. SetItems clears and refills this same object instead
    /// of replacing it, so the object handed to the popup stays the one holding the items.
    /// </summary>
    private List<ItemType> items = new List<ItemType>();
    public int AmountToAddToPopupWidth = 0;
    //These are in terms of 0-1.0
    public Dictionary<int, Color> ItemTextColors = null;

    /// <summary>
    /// -1 means no selection; the readers below also treat an index at or past the item count as no
    /// selection.
    /// </summary>
    private int selectedIndex = -1;
    internal int heightPerItem = -1;
    private bool autoSizesWidthToItems = false;
    
    public bool IncludeClearingButtonInDropdown = false;

    /// <summary>
    /// Screen rectangle from the last RenderNonGUI, which OnInput hit-tests against; before the
    /// first render it is the default zero Rect.
    /// </summary>
    internal Rect lastAdjustedScreenBounds;
    internal ZenmevelSingleSelectSelectionChangedDelegate<ItemType> selectionChangedDelegate = null;
    internal ZenmevelSingleSelectItemDelegate<ItemType> itemDelegate = null;
    internal ZenmevelSingleSelectItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
    private bool IsMouseDown = false;

    public int InternalContentDrawingOffsetX = 0;
    public int InternalContentDrawingOffsetY = 0;

    public ZenmevelSingleSelectDropdown() : base()
    {
        this.Popup = new ZenmevelSingleSelectDropdownPopup<ItemType>( this, this.items );
        this.IsDropdown = true;
    }

    /// <summary>
    /// Replaces the items and clears the selection, so callers must restore a selection afterwards;
    /// a null sequence leaves the list empty.
    /// </summary>
    public void SetItems( IEnumerable<ItemType> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
        this.selectedIndex = -1;
        // Auto-sizing measures each item's display object and keeps the largest width and the
        // largest height separately. An image array counts its first texture's size times the
        // array length on both axes, so three 32x32 images give 96x96. Null results are skipped,
        // and an empty list sets the size to 0 by 0.
        if ( this.AutoSizesToItems )
        {
            object o;
            ZenmevelSize size;
            float maxWidth = 0;
            float maxHeight = 0;
            for ( int i = 0; i < this.items.Count; i++ )
            {
                ItemType item = this.items[i];
                if ( this.itemDelegate != null )
                    o = this.itemDelegate( item );
                else
                    o = item == null ? null : item.ToString();
                if ( o != null )
                {
                    if ( o is Texture2D )
                    {
                        Texture2D t = (Texture2D)o;
                        if ( maxWidth < t.width )
                            maxWidth = t.width;
                        if ( maxHeight < t.height )
                            maxHeight = t.height;
                    }
                    else if ( o is GameImage )
                    {
                        GameImage g = (GameImage)o;
                        if ( g.Texture != null )
                        {
                            if ( maxWidth < g.Texture.width )
                                maxWidth = g.Texture.width;
                            if ( maxHeight < g.Texture.height )
                                maxHeight = g.Texture.height;
                        }
                    }
                    else if ( o is GameImage[] )
                    {
                        GameImage[] gi = (GameImage[])o;
                        if ( gi.Length > 0 && gi[0].Texture != null )
                        {
                            float width = gi[0].Texture.width * gi.Length;
                            float height = gi[0].Texture.height * gi.Length;
                            if ( maxWidth < width )
                                maxWidth = width;
                            if ( maxHeight < height )
                                maxHeight = height;
                        }
                    }
                    else if ( o is string )
                    {
                        // Strings are measured in the SommetLight font at size 14.
                        size = Game.Instance.renderer.MeasureSpriteText( o.ToString(), BitmapFontType.SommetLight, 14.0f );
                        if ( maxWidth < size.Width )
                            maxWidth = size.Width;
                        if ( maxHeight < size.Height )
                            maxHeight = size.Height;
                    }
                }
            }
            this.SetWidth( maxWidth );
            this.SetHeight( maxHeight );
        }
    }

    public List<ItemType> GetItems()
    {
        return this.items;
    }

    public void SetSelectedItem(ItemType NewSelectedItem)
    {
        // With duplicate items, IndexOf picks the first match; an item not in the list clears the
        // selection.
        if ( this.items.Contains( NewSelectedItem ) )
            this.selectedIndex = this.items.IndexOf( NewSelectedItem );
        else
            this.selectedIndex = -1;
    }

    public void SetSelectedItemByIndex( int NewIndex )
    {
        // The index is stored without any range check.
        this.selectedIndex = NewIndex;
    }

    public void SetSelectedItemToRandom()
    {
        // Does nothing when the list is empty.
        if ( this.items.Count == 0 )
            return;

        this.selectedIndex = Configuration.PermanentRandom.Next( 0, this.items.Count - 1 );
    }

    public void SetSelectionToFirstItemIfCurrentlyNull()
    {
        // Selects index 0 only when nothing is selected and at least one item exists.
        if ( this.selectedIndex == -1 )
        {
            if ( this.items.Count > 0 )
                this.selectedIndex = 0;
        }
    }

    public void ClearSelectedItem()
    {
        this.selectedIndex = -1;
    }

    public ItemType GetSelectedItem()
    {
        // Returns default(ItemType), which is null for reference types, when there is no valid
        // selection.
        if ( this.selectedIndex == -1 || this.selectedIndex >= this.items.Count )
            return default( ItemType );
        return this.items[this.selectedIndex];
    }

    public int GetIndexOfSelection()
    {
        return this.selectedIndex;
    }

    public bool HasSelectedItem()
    {
        return this.selectedIndex != -1;
    }

    public void SetHeightPerItem(int HeightPerItem)
    {
        this.heightPerItem = HeightPerItem;
    }

    public bool AutoSizesToItems
    {
        get
        {
            return this.autoSizesWidthToItems;
        }
        set
        {
            this.autoSizesWidthToItems = value;
        }
    }

    public void SetSelectionChangedDelegate(ZenmevelSingleSelectSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate)
    {
        this.selectionChangedDelegate = NewSelectionChangedDelegate;
    }

    public void FireSelectionChangedEvent()
    {
        // The call is queued through the GUI manager rather than made directly. It passes the
        // selected item, or default(ItemType) when the index is out of range, and nothing is
        // queued when no delegate is set.
        if ( this.selectionChangedDelegate != null )
        {
            if ( this.selectedIndex >= 0 && this.selectedIndex < this.items.Count )
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.selectionChangedDelegate, this.items[this.selectedIndex] );
            else
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.selectionChangedDelegate, default( ItemType ) );
        }
    }

    public void SetItemDelegate(ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegate)
    {
        this.itemDelegate = NewItemDelegate;
    }

    public void SetItemMouseoverDelegate(ZenmevelSingleSelectItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void OnPreShow()
    {
        // Clears the pressed state and lets the popup reset before the control is shown.
        this.IsMouseDown = false;
        this.Popup.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool hasMouseDown = false;
        // A mouse-down counts only when it lands inside the bounds from the last render.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown )
            {
                if ( !this.IsMouseDown )
                    hasMouseDown = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
            }
        }

        // Consumes the mouse-down when this control was just clicked or is still marked as
        // pressed.
        if ( hasMouseDown || this.IsMouseDown )
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

        if ( hasMouseDown && this.IsEnabled )
        {
            // A click closes the expanded dropdown and the active textbox if this dropdown is
            // already expanded, or if the last expand change was under 200 ms ago. Otherwise this
            // dropdown becomes the expanded one and the time is stamped, so a click 150 ms after
            // another dropdown opened closes it rather than opening this one.
            if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this || ( DateTime.Now - ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime ).TotalMilliseconds < 200)
            {
                Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            }
            else
            {
                Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                ZenmevelGUIManager.Instance.ExpandedDropdown = this;
                ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = DateTime.Now;
            }
        }
        else
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
            {
                this.IsMouseDown = false;
            }
        }

        // The mouseover delegate receives the selected item, not the hovered one, and only when a
        // selection is valid and the pointer is inside the bounds.
        if ( this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && this.IsEnabled ) )
        {
            if ( this.itemMouseoverDelegate != null )
            {
                if ( this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
                {
                    if ( this.selectedIndex > -1 && this.selectedIndex < this.items.Count )
                        this.itemMouseoverDelegate( this.items[this.selectedIndex] );
                }
            }
        }
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        // The rectangle and mouse position from this pass are kept for the next OnInput.
        Rect adjustedRect = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedRect;
        this.lastMousePositionFromTopLeft = MousePositionFromTopLeft;

        R.Draw9PartSprite( Game.defSingleSelectLabel, Mathf.RoundToInt( adjustedRect.x ), Mathf.RoundToInt( adjustedRect.y ), Mathf.RoundToInt( adjustedRect.width ), Mathf.RoundToInt( adjustedRect.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
        object o = null;
        GameImage oGI = null;
        GameImage[] oImages = null;
        // Chooses what to show: the none-selected text, the item's ToString, or the delegate's
        // result, which may be a string, a single image or a row of images.
        if ( this.selectedIndex == -1 || this.selectedIndex >= this.items.Count )
            o = Language.NoneSelected;
        else if ( this.itemDelegate == null )
        {
            o = this.items[this.selectedIndex] == null ? null : this.items[this.selectedIndex].ToString();
        }
        else
        {
            o = itemDelegate( this.items[this.selectedIndex] );
            if ( o is GameImage )
                oGI = (GameImage)o;
            else if ( o is GameImage[] )
                oImages = (GameImage[])o;
        }

        if ( o is string )
        {
            Color c = ColorMath.DropdownTextColor;
            // ItemTextColors is keyed by item index, and the chosen color is tinted by DrawColor.
            if ( this.ItemTextColors != null && this.ItemTextColors.ContainsKey( this.selectedIndex ) )
                c = this.ItemTextColors[this.selectedIndex];

            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( adjustedRect, o.ToString(), BitmapFontType.SommetBlackOutline, 13.0f, true, true, c * DrawColor, DrawLayer );
        }

        // A single image sits 2 pixels inside the frame plus the internal drawing offsets. An
        // image array is laid left to right from the same 2-pixel inset, without those offsets,
        // each image advancing x by its texture width.
        if ( oGI != null )
            Game.Instance.renderer.DrawImage( oGI, (int)Mathf.Round( adjustedRect.xMin + 2.0f + InternalContentDrawingOffsetX), (int)Mathf.Round( adjustedRect.yMin + 2.0f + InternalContentDrawingOffsetY), DrawFrom.UpperLeftScreen, DrawLayer );
        else if ( oImages != null )
        {
            float x = adjustedRect.xMin + 2.0f;
            for ( int i = 0; i < oImages.Length; i++ )
            {
                GameImage gi = oImages[i];
                Game.Instance.renderer.DrawImage( gi, (int)Mathf.Round(x), (int)Mathf.Round(adjustedRect.yMin + 2.0f), DrawFrom.UpperLeftScreen, DrawLayer );
                if ( gi.Texture != null )
                    x += gi.Texture.width;
            }
        }

        // The popup draws on the expanded-dropdown layer only while the GUI manager marks this
        // control as expanded.
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this )
            this.Popup.RenderNonGUI( R, DrawLayer.GUI_ExpandedDropdown, DrawColor, ParentBounds, EffectiveScrollPosition, MousePositionFromTopLeft );
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        // All drawing happens in RenderNonGUI, so this pass does nothing.
        ;
    }
}
#endregion
