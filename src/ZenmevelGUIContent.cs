using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What one button of a toggle set shows this frame: a main and a secondary text and an image
/// below them, each centred on the button and then moved by its offset. Taken from a pool with
/// GetNextFree each frame; the GUI manager returns the whole pool at the start of every GUI frame.
/// </summary>
public class ZenmevelGUIContent
{
    private static readonly List<ZenmevelGUIContent> pool = new List<ZenmevelGUIContent>();
    private static int nextFreeIndex = 0;

    public string Text;
    public Color TextColor;
    public ZenmevelPoint TextOffset;
    public float TextSize;

    public string SecondaryText;
    public Color SecondaryTextColor;
    public ZenmevelPoint SecondaryTextOffset;
    public float SecondaryTextSize;

    public IGameImage BottomImage;
    public float BottomImageScale;
    public ZenmevelPoint BottomImageOffset;

    private ZenmevelGUIContent()
    {
    }

    /// <summary>
    /// A pooled content, reset to its defaults.
    /// </summary>
    public static ZenmevelGUIContent GetNextFree()
    {
        if ( nextFreeIndex == pool.Count )
            pool.Add( new ZenmevelGUIContent() );
        ZenmevelGUIContent content = pool[nextFreeIndex];
        nextFreeIndex++;
        content.Text = "";
        content.TextColor = ColorMath.MenuTextColor;
        content.TextOffset = ZenmevelPoint.Create( 0, 0 );
        content.TextSize = 14f;
        content.SecondaryText = "";
        content.SecondaryTextColor = ColorMath.MenuTextColor;
        content.SecondaryTextOffset = ZenmevelPoint.Create( 0, 0 );
        content.SecondaryTextSize = 12f;
        content.BottomImage = null;
        content.BottomImageScale = 1f;
        content.BottomImageOffset = ZenmevelPoint.Create( 0, 0 );
        return content;
    }

    internal static void ResetPool()
    {
        nextFreeIndex = 0;
    }
}
