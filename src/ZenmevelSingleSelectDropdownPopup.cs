/*
 * Layout and hit-testing are split across the per-frame calls. RenderNonGUI sizes the list from
 * the dropdown's last screen bounds and stores one rectangle per entry in lastEntryScreenBounds.
 * The next OnInput then tests the mouse against those stored rectangles, so input always acts on
 * the layout from the latest render. When the dropdown includes a clearing button, that button is
 * entry 0 and every item sits one entry lower, so entry i maps to item i - offset.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The open list of a ZenmevelSingleSelectDropdown, drawn under it (in the expanded-dropdown
/// layer) while the GUI manager holds that dropdown as ExpandedDropdown. Clicking an item selects
/// it, fires the dropdown's selection-changed event and closes the list; clicking anywhere else
/// just closes it.
/// </summary>
public class ZenmevelSingleSelectDropdownPopup<ItemType> : AbstractZenmevelControl
{
    /// <summary>
    /// Used when the dropdown's heightPerItem is zero or negative.
    /// </summary>
    private const int DEFAULT_HEIGHT_PER_ITEM = 24;

    private readonly ZenmevelSingleSelectDropdown<ItemType> dropdown;
    private readonly List<ItemType> items;
    /// <summary>
    /// Index i here is entry i, including the clearing entry. Entries scrolled out of view get an
    /// empty rectangle, so the indexes stay aligned while such entries can never contain the mouse.
    /// </summary>
    private readonly List<Rect> lastEntryScreenBounds = new List<Rect>();
    /// <summary>
    /// The whole visible list, scrollbar included, so a press on the scrollbar does not count as a
    /// press outside.
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    private readonly ZenmevelScrollbarVertical scrollbar = new ZenmevelScrollbarVertical();

    public ZenmevelSingleSelectDropdownPopup( ZenmevelSingleSelectDropdown<ItemType> Dropdown, List<ItemType> Items )
    {
        this.dropdown = Dropdown;
        this.items = Items;
    }

    private int EntryCount
    {
        get
        {
            // For example, 5 items plus a clearing button give 6 entries.
            return this.items.Count + ( this.dropdown.IncludeClearingButtonInDropdown ? 1 : 0 );
        }
    }

    public override void OnPreShow()
    {
        this.scrollbar.OnPreShow();
        // Each time the list opens, it starts scrolled to the top.
        this.scrollbar.CurrentScrollingOffset = 0;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        // The popup stays registered for input, so it must ignore the mouse unless its own
        // dropdown is the open one.
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != this.dropdown )
            return;
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        bool isMouseDown = e.isMouse && e.type == EventType.MouseDown;
        int offset = this.dropdown.IncludeClearingButtonInDropdown ? 1 : 0;
        for ( int i = 0; i < this.lastEntryScreenBounds.Count; i++ )
        {
            if ( !this.lastEntryScreenBounds[i].Contains( MousePositionFromTopLeft ) )
                continue;
            // The clearing entry gives -1 here. It fires no mouseover, but a click on it still
            // passes -1 to SetSelectedItemByIndex.
            int itemIndex = i - offset;
            if ( itemIndex >= 0 && this.dropdown.itemMouseoverDelegate != null )
                this.dropdown.itemMouseoverDelegate( this.items[itemIndex] );
            if ( isMouseDown )
            {
                // The press is consumed before the list closes, so nothing beneath it acts on the
                // same click.
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
                this.dropdown.SetSelectedItemByIndex( itemIndex );
                this.dropdown.FireSelectionChangedEvent();
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            }
            // Entries do not overlap, so only the first hit matters. Hovering without a press also
            // stops here and does not close the list.
            return;
        }
        // The scrollbar takes presses on itself; any other press outside the list closes it.
        if ( isMouseDown && !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect dropdownRect = this.dropdown.lastAdjustedScreenBounds;
        int heightPerItem = this.dropdown.heightPerItem > 0 ? this.dropdown.heightPerItem : DEFAULT_HEIGHT_PER_ITEM;
        float width = dropdownRect.width + this.dropdown.AmountToAddToPopupWidth;
        float fullHeight = this.EntryCount * heightPerItem;
        // The list hangs below the dropdown, down to the bottom of the screen at most.
        float height = Mathf.Min( fullHeight, Game.Instance.ActualHeight - dropdownRect.yMax - 4 );
        if ( height < heightPerItem )
            height = heightPerItem;
        Rect listRect = new Rect( dropdownRect.x, dropdownRect.yMax, width, height );
        this.lastAdjustedScreenBounds = listRect;

        if ( Game.defSingleSelectLabel != null )
            R.Draw9PartSprite( Game.defSingleSelectLabel, Mathf.RoundToInt( listRect.x ), Mathf.RoundToInt( listRect.y ), Mathf.RoundToInt( listRect.width ), Mathf.RoundToInt( listRect.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
        // In the example above, 240 - 164 gives 76 px of scrolling. A list that fits gets 0.
        this.scrollbar.MaxScrollingOffset = Mathf.Max( 0f, fullHeight - height );
        this.scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, listRect, EffectiveScrollPosition, MousePositionFromTopLeft );

        int offset = this.dropdown.IncludeClearingButtonInDropdown ? 1 : 0;
        int selectedIndex = this.dropdown.GetIndexOfSelection();
        this.lastEntryScreenBounds.Clear();
        for ( int i = 0; i < this.EntryCount; i++ )
        {
            Rect entryRect = new Rect( listRect.x, listRect.y + i * heightPerItem - this.scrollbar.CurrentScrollingOffset, width, heightPerItem );
            // Entries only partly inside the list are neither drawn nor clickable. The half-pixel
            // allowance keeps rounding from hiding entries that sit exactly on an edge.
            if ( entryRect.y < listRect.y - 0.5f || entryRect.yMax > listRect.yMax + 0.5f )
            {
                this.lastEntryScreenBounds.Add( new Rect( 0, 0, 0, 0 ) );
                continue;
            }
            this.lastEntryScreenBounds.Add( entryRect );
            int itemIndex = i - offset;
            bool isHovered = entryRect.Contains( MousePositionFromTopLeft );
            // The clearing entry, at itemIndex -1, is highlighted when GetIndexOfSelection gives
            // -1.
            if ( ( isHovered || itemIndex == selectedIndex ) && Game.defSingleSelectEntry != null )
                R.Draw9PartSprite( Game.defSingleSelectEntry, Mathf.RoundToInt( entryRect.x ), Mathf.RoundToInt( entryRect.y ), Mathf.RoundToInt( entryRect.width ), Mathf.RoundToInt( entryRect.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

            object o;
            if ( itemIndex < 0 )
                o = Language.NoneSelected;
            else if ( this.dropdown.itemDelegate != null )
                o = this.dropdown.itemDelegate( this.items[itemIndex] );
            else
                o = this.items[itemIndex] == null ? null : this.items[itemIndex].ToString();

            if ( o is GameImage )
                R.DrawImage( (GameImage)o, Mathf.RoundToInt( entryRect.x + 2 ), Mathf.RoundToInt( entryRect.y + 2 ), DrawFrom.UpperLeftScreen, DrawLayer );
            else if ( o is GameImage[] )
            {
                // Images are inset 2 px and laid left to right, each one moved over by the
                // previous image's SpriteWidth.
                float x = entryRect.x + 2;
                GameImage[] images = (GameImage[])o;
                for ( int j = 0; j < images.Length; j++ )
                {
                    R.DrawImage( images[j], Mathf.RoundToInt( x ), Mathf.RoundToInt( entryRect.y + 2 ), DrawFrom.UpperLeftScreen, DrawLayer );
                    x += images[j].SpriteWidth;
                }
            }
            else if ( o != null )
            {
                Color c = ColorMath.DropdownTextColor;
                // ItemTextColors is keyed by item index, not entry index, so the clearing entry
                // never uses it.
                if ( itemIndex >= 0 && this.dropdown.ItemTextColors != null && this.dropdown.ItemTextColors.ContainsKey( itemIndex ) )
                    c = this.dropdown.ItemTextColors[itemIndex];
                // Multiplying by DrawColor lets the caller's tint or fade apply to the text as
                // well.
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( entryRect, o.ToString(), BitmapFontType.SommetBlackOutline, 13f, true, true, c * DrawColor, DrawLayer );
            }
        }
    }
}
