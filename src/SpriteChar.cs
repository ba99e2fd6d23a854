using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character info for prebaked bitmap fonts.
/// </summary>

public class SpriteChar
{
    public int id;
    public Rect UVs;
    public float xOffset;
    public float yOffset;
    public float xAdvance;
    public Dictionary<int, float> kernings;
    public Dictionary<int, float> origKernings;

    /// <summary>
    /// Convenience function to retrieve the kerning for the specified character.
    /// </summary>
    public float GetKerning (int prevChar)
    {
        // Characters without kerning data return 0; an unknown previous character also returns 0.
        if (kernings == null) return 0f;
        float val = 0f;
        kernings.TryGetValue(prevChar, out val);
        return val;
    }
}
