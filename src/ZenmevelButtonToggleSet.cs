/*
 * SetItems replaces the item list and keeps only the selected items that are still present. On a
 * click the set never changes the selection itself. Each render sizes the scrollbar from the item
 * count times ItemSize.Height. It then fills lastItemScreenBounds in step with the items, using an
 * empty rect for clipped buttons, and draws every visible button through DrawToggleButton. OnInput
 * hit-tests against those bounds from the last render. On a fresh mouse-down it queues a closure
 * with the clicked item and the double-click flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling column of buttons, one per item, each ItemSize big and showing what
/// ItemContentDelegate gives for its item. Selected items are drawn highlighted. A click queues
/// ItemClickDelegate with the item and whether it was a double click; that delegate decides what
/// the selection becomes.
/// </summary>
public class ZenmevelButtonToggleSet<ItemType> : AbstractZenmevelControl
{
    public ZenmevelSize ItemSize;
    public Action<ItemType, bool> ItemClickDelegate = null;
    public Func<ItemType, ZenmevelGUIContent> ItemContentDelegate = null;

    private readonly List<ItemType> items = new List<ItemType>();
    private readonly List<ItemType> selectedItems = new List<ItemType>();
    private readonly ZenmevelScrollbarVertical scrollbar = new ZenmevelScrollbarVertical();
    private readonly List<Rect> lastItemScreenBounds = new List<Rect>();
    private Rect lastAdjustedScreenBounds;
    private bool IsMouseDown = false;

    public void SetItems( IEnumerable<ItemType> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
        // Membership is tested with Contains, so equality decides what survives. For example,
        // selection {A, B} with new items {B, C} leaves {B}.
        this.selectedItems.RemoveAll( delegate( ItemType selected ) { return !this.items.Contains( selected ); } );
    }

    public int SelectedItemCount
    {
        get
        {
            return this.selectedItems.Count;
        }
    }

    public void AddSelectedItem( ItemType Item )
    {
        if ( !this.selectedItems.Contains( Item ) )
            this.selectedItems.Add( Item );
    }

    public void ClearSelection()
    {
        this.selectedItems.Clear();
    }

    public List<ItemType> GetSelectedItems()
    {
        // This is the live selection list itself, so changes made through it change the selection.
        return this.selectedItems;
    }

    public ItemType GetFirstSelectedItemOrNull()
    {
        if ( this.selectedItems.Count == 0 )
            return default( ItemType );
        return this.selectedItems[0];
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
        this.scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( e.type == EventType.MouseUp )
            this.IsMouseDown = false;
        if ( !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            return;
        // Only a fresh mouse-down counts; IsMouseDown blocks repeats until the next MouseUp.
        if ( e.isMouse && e.type == EventType.MouseDown && !this.IsMouseDown && this.IsEnabled && this.CanReceiveMouseInput )
        {
            // The bounds come from the last render, so the loop stops at the shorter list in case
            // SetItems changed the item count since then.
            for ( int i = 0; i < this.lastItemScreenBounds.Count && i < this.items.Count; i++ )
            {
                if ( !this.lastItemScreenBounds[i].Contains( MousePositionFromTopLeft ) )
                    continue;
                // The latch and the sound happen for any hit button, even when no
                // ItemClickDelegate is set.
                this.IsMouseDown = true;
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
                if ( this.ItemClickDelegate != null )
                {
                    // Item, double-click flag and delegate are captured at click time. The queued
                    // closure therefore uses them even if the items or ItemClickDelegate change
                    // before it runs.
                    ItemType item = this.items[i];
                    bool isDoubleClick = ZenmevelMouseInput.Instance.ForGUI_GetIsDoubleClick();
                    Action<ItemType, bool> click = this.ItemClickDelegate;
                    ZenmevelGUIManager.Instance.SetDelegateToBeCalled( delegate { click( item, isDoubleClick ); } );
                }
                break;
            }
        }
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedRect;

        // For example, 10 items 30 high in a set 200 high allow scrolling by up to 100.
        this.scrollbar.MaxScrollingOffset = Mathf.Max( 0f, this.items.Count * this.ItemSize.Height - adjustedRect.height );
        this.scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedRect, EffectiveScrollPosition, MousePositionFromTopLeft );

        this.lastItemScreenBounds.Clear();
        for ( int i = 0; i < this.items.Count; i++ )
        {
            // Buttons take ItemSize.Width, not the set's width. For example, item 3 at height 30
            // with offset 45 sits 45 below the top (90 − 45).
            Rect itemRect = new Rect( adjustedRect.x, adjustedRect.y + i * this.ItemSize.Height - this.scrollbar.CurrentScrollingOffset, this.ItemSize.Width, this.ItemSize.Height );
            // Only buttons wholly inside the set are drawn or can be clicked.
            if ( itemRect.y < adjustedRect.y - 0.5f || itemRect.yMax > adjustedRect.yMax + 0.5f )
            {
                // The empty rect keeps index i of the bounds list matched to index i of the items,
                // and it never contains the mouse.
                this.lastItemScreenBounds.Add( new Rect( 0, 0, 0, 0 ) );
                continue;
            }
            this.lastItemScreenBounds.Add( itemRect );
            ItemType item = this.items[i];
            // With no content delegate, content is null and DrawToggleButton shows the item's own
            // text.
            ZenmevelGUIContent content = this.ItemContentDelegate != null ? this.ItemContentDelegate( item ) : null;
            DrawToggleButton( R, DrawLayer, DrawColor, itemRect, content, item, this.selectedItems.Contains( item ) );
        }
    }

    /// <summary>
    /// One button of a toggle set: highlighted when selected, then the content centred on it and
    /// moved by its offsets. Without content the item's own text is shown.
    /// </summary>
    internal static void DrawToggleButton( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ButtonRect, ZenmevelGUIContent Content, ItemType Item, bool IsHighlighted )
    {
        Sprite9PartMeshDefinition style = IsHighlighted ? Game.defButtonHighlighted : Game.defButton;
        // Without a button style the background is skipped and only the content is drawn.
        if ( style != null )
            R.Draw9PartSprite( style, Mathf.RoundToInt( ButtonRect.x ), Mathf.RoundToInt( ButtonRect.y ), Mathf.RoundToInt( ButtonRect.width ), Mathf.RoundToInt( ButtonRect.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( Content == null )
        {
            // For a value type this test is always true.
            if ( Item != null )
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( ButtonRect, Item.ToString(), BitmapFontType.SommetBlackOutline, 14f, true, true, ColorMath.MenuTextColor * DrawColor, DrawLayer );
            return;
        }
        if ( Content.BottomImage != null )
        {
            // The image is centred by its scaled size. For example, a 32-pixel image at scale 2 is
            // 64 wide, so on a button 100 wide it starts 18 in, plus BottomImageOffset.X.
            float width = Content.BottomImage.SpriteWidth * Content.BottomImageScale;
            float height = Content.BottomImage.SpriteHeight * Content.BottomImageScale;
            int x = Mathf.RoundToInt( ButtonRect.x + ( ButtonRect.width - width ) / 2f + Content.BottomImageOffset.X );
            int y = Mathf.RoundToInt( ButtonRect.y + ( ButtonRect.height - height ) / 2f + Content.BottomImageOffset.Y );
            R.DrawImageScaled( Content.BottomImage, x, y, DrawColor, ShaderType.Normal, 0, 0, Content.BottomImageScale, DrawFrom.UpperLeftScreen, DrawLayer );
        }
        // Main and secondary text are both centred on the same button, kept apart only by their
        // offsets. Empty text is skipped.
        DrawCentredText( R, DrawLayer, ButtonRect, Content.Text, Content.TextSize, Content.TextOffset, Content.TextColor * DrawColor );
        DrawCentredText( R, DrawLayer, ButtonRect, Content.SecondaryText, Content.SecondaryTextSize, Content.SecondaryTextOffset, Content.SecondaryTextColor * DrawColor );
    }

    private static void DrawCentredText( UnityRenderer R, DrawLayer DrawLayer, Rect ButtonRect, string Text, float CharacterSize, ZenmevelPoint Offset, Color TextColor )
    {
        if ( string.IsNullOrEmpty( Text ) )
            return;
        // The measuring uses the same font and size as the drawing, so the centring matches what
        // is drawn.
        ZenmevelSize size = R.MeasureSpriteText( Text, BitmapFontType.SommetBlackOutline, CharacterSize );
        R.DrawSpriteText( Text, Mathf.RoundToInt( ButtonRect.x + ( ButtonRect.width - size.Width ) / 2f + Offset.X ),
            Mathf.RoundToInt( ButtonRect.y + ( ButtonRect.height - size.Height ) / 2f + Offset.Y ), CharacterSize, TextColor, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer );
    }
}
