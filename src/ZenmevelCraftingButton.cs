using UnityEngine;

/// <summary>
/// A button with an icon at its left and a main and a secondary text beside it. The main text is
/// drawn in ErrorColor (white while usable); while the button has no mouseover delegate of its
/// own, hovering it shows ErrorText, the reason it can't be used. Clicking and keyboard focus
/// work as for any ZenmevelButton.
/// </summary>
public class ZenmevelCraftingButton : ZenmevelButton
{
    public IGameImage Image = null;

    public string MainText = "";
    public float MainTextCharacterSize = 14f;
    public int MainTextXOffset = 60;

    public string SecondaryText = "";
    public float SecondaryTextCharacterSize = 12f;
    public int SecondaryTextXOffset = 60;

    public string ErrorText = "";
    public Color ErrorColor = ColorMath.White;

    private const int IMAGE_PADDING = 4;
    private Rect lastScreenBounds;

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        base.OnInput( MousePositionFromTopLeft );
        if ( !this.HasMouseoverDelegate && !string.IsNullOrEmpty( this.ErrorText ) && this.IsVisible && this.lastScreenBounds.Contains( MousePositionFromTopLeft ) )
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.ErrorText, TooltipLinePriorityType.Normal );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //background, input registration and highlight are the button's own
        base.RenderNonGUI( R, DrawLayer, DrawColor, ParentBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        Rect adjustedRect = this.GetBounds( ParentBounds );
        this.lastScreenBounds = adjustedRect;
        if ( this.Image != null )
            R.DrawImage( this.Image, Mathf.RoundToInt( adjustedRect.x + IMAGE_PADDING ),
                Mathf.RoundToInt( adjustedRect.y + ( adjustedRect.height - this.Image.SpriteHeight ) / 2f ), DrawFrom.UpperLeftScreen, DrawLayer );

        if ( !string.IsNullOrEmpty( this.MainText ) )
        {
            Rect mainRect = new Rect( adjustedRect.x + this.MainTextXOffset, adjustedRect.y, adjustedRect.width - this.MainTextXOffset, adjustedRect.height );
            ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( mainRect, this.MainText, this.FontType, this.MainTextCharacterSize, false, true, this.ErrorColor * DrawColor, DrawLayer );
        }
        if ( !string.IsNullOrEmpty( this.SecondaryText ) )
        {
            Rect secondaryRect = new Rect( adjustedRect.x + this.SecondaryTextXOffset, adjustedRect.y, adjustedRect.width - this.SecondaryTextXOffset, adjustedRect.height );
            ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( secondaryRect, this.SecondaryText, this.FontType, this.SecondaryTextCharacterSize, false, true, this.TextColor * DrawColor, DrawLayer );
        }
    }
}
