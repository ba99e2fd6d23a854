/*
 * Holds one line of bitmap-font text with its font, character size, color and the size the
 * renderer measured for it. Both constructors and SetDrawnText run the same measuring step. Empty
 * text gets a fixed 0 by 24 size and a MaxTextWidth of 0. A positive MaxTextWidth lets the
 * renderer word-wrap the text and rewrite DrawnText through ref; otherwise the text is measured
 * unwrapped.
 */
using UnityEngine;
using System;
using System.IO;
//forbidden other usings: custom ones that don't match a folder are completely forbidden here. You can "using System.whatever" but not "using NewProject1" unless NewProject1 is a folder in this folderset.

public class TextLine
{
	public const int TextPadding = 0;
	public const int TextPadding2x = 0;

	public string DrawnText;
	public BitmapFontType DrawnFontType;
	public float DrawnFontCharacterSize;
	public Color InnerColor;
	public ZenmevelSize TextSize;
	public Rect LastAdjustedScreenBounds;
	/// <summary>
	/// Wrap width used by the first constructor; the second constructor takes it as an argument.
	/// </summary>
	public int MaxTextWidth = 750;
	public bool IsNew = false;
	public bool IsDisplayUntilSet = false;
	public DateTime DisplayUntil = DateTime.Now;
	public ZenmevelControlMouseoverDelegate MouseoverDelegate = null;
	public ZenmevelButtonClickDelegate ClickDelegate = null;

	public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor )
	{
		this.DrawnText = DrawnText;
		this.DrawnFontType = DrawnFontType;
		this.DrawnFontCharacterSize = DrawnFontCharacterSize;
		this.InnerColor = InnerColor;
		// After this branch MaxTextWidth is 0, so text given later through SetDrawnText is
		// measured without wrapping.
		if ( this.DrawnText == "" )
		{
			this.TextSize = ZenmevelSize.Create( 0, 24 );
			this.MaxTextWidth = 0;
		}
		else
		{
			if ( this.MaxTextWidth > 0 )
				this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
			else
				this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
		}
		// TextPadding2x is 0, so the height is exactly what the renderer measured.
		this.TextSize.Height += TextPadding2x;
	}

	public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor, int MaxTextWidth )
	{
		this.DrawnText = DrawnText;
		this.DrawnFontType = DrawnFontType;
		this.DrawnFontCharacterSize = DrawnFontCharacterSize;
		this.InnerColor = InnerColor;
		this.MaxTextWidth = MaxTextWidth;
		if ( this.DrawnText == "" )
		{
			this.TextSize = ZenmevelSize.Create( 0, 24 );
			this.MaxTextWidth = 0;
		}
		else
		{
			if ( this.MaxTextWidth > 0 )
				this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
			else
				this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
		}
		this.TextSize.Height += TextPadding2x;
	}

	public void SetDrawnText( string NewText )
	{
		// Compares against DrawnText after any wrapping, so passing the unwrapped original of a
		// wrapped line measures it again.
		if ( this.DrawnText == NewText ) return; //nothing to do here!
		
		this.DrawnText = NewText;
		if ( this.DrawnText == "" )
		{
			this.TextSize = ZenmevelSize.Create( 0, 24 );
			this.MaxTextWidth = 0;
		}
		else
		{
			if ( this.MaxTextWidth > 0 )
				this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
			else
				this.TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
		}
		this.TextSize.Height += TextPadding2x;
	}
}
