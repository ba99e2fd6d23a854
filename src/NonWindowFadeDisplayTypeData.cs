using UnityEngine;

/// <summary>
/// Fades for the displays that are not windows (messages over entities, dialogue, the escape-menu stats...). A
/// display asks for its colour through Fade each frame it is shown; UpdateAllNonSim then brings each type's
/// opacity toward full while it was asked for since the last update, and toward nothing once it was not, over
/// FADE_SECONDS.
/// </summary>
public static class NonWindowFadeDisplayTypeData
{
    private const float FADE_SECONDS = 0.25f;
    private static readonly float[] alphas = new float[(int)NonWindowFadeDisplayType.Length];
    private static readonly bool[] wasShown = new bool[(int)NonWindowFadeDisplayType.Length];
    private static float lastUpdateTime = -1f;

    public static Color Fade( NonWindowFadeDisplayType Type, Color ColorToFade )
    {
        wasShown[(int)Type] = true;
        ColorToFade.a *= alphas[(int)Type];
        return ColorToFade;
    }

    public static void UpdateAllNonSim()
    {
        float now = Time.time;
        float step = lastUpdateTime < 0f ? 0f : ( now - lastUpdateTime ) / FADE_SECONDS;
        lastUpdateTime = now;
        for ( int i = 0; i < alphas.Length; i++ )
        {
            alphas[i] = Mathf.Clamp01( alphas[i] + ( wasShown[i] ? step : -step ) );
            wasShown[i] = false;
        }
    }
}
