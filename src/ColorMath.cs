/*
 * Holds the game's fixed colours as read-only Unity Color values, a few text tags that match some
 * of them, and three helpers that return a changed copy of a colour. Channels are floats from 0 to
 * 1, and every helper builds a new Color, so the shared values are not altered.
 */
using UnityEngine;

/// <summary>
/// Named colours shared by the whole game, and the rich-text tags ([#rrggbb]) that switch drawn text
/// to some of them.
/// </summary>
public static class ColorMath
{
	/// <summary>
	/// Color is a struct, so reading one of these fields gives the caller a copy, and changing that
	/// copy leaves the shared value as it is. Most channels are fractions of 255 rounded to three
	/// places: 0.941 is 240 out of 255, and 0.063 is 16.
	/// </summary>
	public static readonly Color White = new Color(1f, 1f, 1f, 1f);
	public static readonly Color AlmostWhite = new Color(0.941f, 0.941f, 0.941f, 1f);
	public static readonly Color WhiteHalfA = new Color(1f, 1f, 1f, 0.5f);
	public static readonly Color Black = new Color(0f, 0f, 0f, 1f);
	public static readonly Color AlmostBlack = new Color(0.063f, 0.063f, 0.063f, 1f);
	public static readonly Color BlackThreeQuartersA = new Color(0f, 0f, 0f, 0.75f);
	public static readonly Color Transparent = new Color(0f, 0f, 0f, 0f);
	public static readonly Color LightestGray = new Color(0.867f, 0.867f, 0.867f, 1f);
	public static readonly Color LightGray = new Color(0.733f, 0.733f, 0.733f, 1f);
	public static readonly Color DarkerGray = new Color(0.333f, 0.333f, 0.333f, 1f);
	public static readonly Color DarkerGrayRed = new Color(0.4f, 0.267f, 0.267f, 1f);
	public static readonly Color Red = new Color(1f, 0f, 0f, 1f);
	public static readonly Color LightRed = new Color(1f, 0.149f, 0.149f, 1f);
	public static readonly Color LighterRed = new Color(1f, 0.353f, 0.353f, 1f);
	public static readonly Color LessLightRed = new Color(1f, 0.251f, 0.251f, 1f);
	public static readonly Color LightestRed = new Color(1f, 0.604f, 0.604f, 1f);
	public static readonly Color DarkRed = new Color(0.627f, 0f, 0f, 1f);
	public static readonly Color DarkerRed = new Color(0.439f, 0f, 0f, 1f);
	public static readonly Color RedForDiffuseOverlay = new Color(1f, 0.502f, 0.502f, 1f);
	public static readonly Color Green = new Color(0f, 1f, 0f, 1f);
	public static readonly Color LightGreen = new Color(0.149f, 1f, 0.149f, 1f);
	public static readonly Color LighterGreen = new Color(0.416f, 1f, 0.416f, 1f);
	public static readonly Color LessLightGreen = new Color(0.251f, 0.878f, 0.251f, 1f);
	public static readonly Color Blue = new Color(0f, 0f, 1f, 1f);
	public static readonly Color LightBlue = new Color(0.502f, 0.753f, 1f, 1f);
	public static readonly Color BlueForDiffuseOverlay = new Color(0.502f, 0.502f, 1f, 1f);
	public static readonly Color LightCyan = new Color(0.627f, 1f, 1f, 1f);
	public static readonly Color Turquoise = new Color(0.251f, 0.878f, 0.816f, 1f);
	public static readonly Color Yellow = new Color(1f, 1f, 0f, 1f);
	/// <summary>
	/// Has the same values as Yellow but is a separate field, so changing either one leaves the
	/// other as it is.
	/// </summary>
	public static readonly Color YellowPlain = new Color(1f, 1f, 0f, 1f);
	public static readonly Color LightYellow = new Color(1f, 0.988f, 0.149f, 1f);
	public static readonly Color Gold = new Color(1f, 0.843f, 0f, 1f);
	public static readonly Color Orange = new Color(1f, 0.549f, 0f, 1f);
	public static readonly Color LightOrange = new Color(1f, 0.698f, 0.302f, 1f);
	public static readonly Color DarkOrange = new Color(0.8f, 0.4f, 0f, 1f);
	public static readonly Color Brown = new Color(0.545f, 0.271f, 0.075f, 1f);
	public static readonly Color Pink = new Color(1f, 0.753f, 0.796f, 1f);
	public static readonly Color HotPink = new Color(1f, 0.412f, 0.706f, 1f);
	public static readonly Color Purple = new Color(0.627f, 0.125f, 0.941f, 1f);
	public static readonly Color LightViolet = new Color(0.847f, 0.627f, 1f, 1f);
	public static readonly Color MenuTextColor = new Color(0.902f, 0.902f, 0.902f, 1f);
	/// <summary>
	/// Has the same grey as MenuTextColor in a separate field, so changing one leaves the other
	/// unchanged.
	/// </summary>
	public static readonly Color DropdownTextColor = new Color(0.902f, 0.902f, 0.902f, 1f);
	public static readonly Color HealthGreenInner = new Color(0.149f, 0.851f, 0.149f, 1f);
	public static readonly Color HealthGreenOuter = new Color(0.059f, 0.451f, 0.059f, 1f);
	public static readonly Color HealthYellowInner = new Color(0.902f, 0.851f, 0.149f, 1f);
	public static readonly Color HealthYellowOuter = new Color(0.451f, 0.412f, 0.059f, 1f);
	public static readonly Color HealthRedNormalInner = new Color(0.851f, 0.149f, 0.149f, 1f);
	public static readonly Color HealthRedNormalOuter = new Color(0.451f, 0.059f, 0.059f, 1f);
	public static readonly Color HealthRedFlashInner = new Color(1f, 0.502f, 0.502f, 1f);
	public static readonly Color HealthBlackInner = new Color(0.149f, 0.149f, 0.149f, 1f);
	public static readonly Color HealthBlackOuter = new Color(0f, 0f, 0f, 1f);
	public static readonly Color MagicGreenInner = new Color(0.251f, 1f, 0.627f, 1f);
	public static readonly Color MagicGreenOuter = new Color(0.059f, 0.451f, 0.251f, 1f);

	/// <summary>
	/// Each tag writes one of the colours above in hex. Hex 26 is 38, and 38 out of 255 is 0.149,
	/// the low channels of LightGreen and LightRed. Hex fc is 252, which gives LightYellow's 0.988
	/// green. Changing a colour above does not change its tag, so the two must be edited together.
	/// </summary>
	public const string WhiteString = "[#ffffff]";
	public const string LightGreenString = "[#26ff26]";
	public const string LightYellowString = "[#fffc26]";
	public const string LightRedString = "[#ff2626]";

	/// <summary>
	/// The same colour with its alpha replaced.
	/// </summary>
	public static Color FromAlphaAndColor(Color Color, float Alpha)
	{
		// The alpha is used as given, even outside 0 to 1; of these helpers, only AdjustBrightness
		// clamps.
		return new Color(Color.r, Color.g, Color.b, Alpha);
	}

	/// <summary>
	/// With MultiplyExistingAlpha the color's own alpha is scaled by Alpha instead of replaced.
	/// </summary>
	public static Color FromAlphaAndColor(Color Color, float Alpha, bool MultiplyExistingAlpha)
	{
		// With an Alpha of 0.5 on a colour whose alpha is 0.5, multiplying gives 0.25 and
		// replacing gives 0.5. Red, green and blue are kept either way.
		return new Color(Color.r, Color.g, Color.b, MultiplyExistingAlpha ? Color.a * Alpha : Alpha);
	}

	/// <summary>
	/// Adds Amount to red, green and blue, each kept within 0 to 1; alpha is unchanged. A negative
	/// Amount darkens.
	/// </summary>
	public static Color AdjustBrightness(Color Color, float Amount)
	{
		// Each channel is clamped on its own, so (0.9, 0.5, 0.1) brightened by 0.2 becomes (1,
		// 0.7, 0.3). Once a channel reaches the limit, the ratios between the channels change, so
		// the colour itself shifts.
		return new Color(Mathf.Clamp01(Color.r + Amount), Mathf.Clamp01(Color.g + Amount), Mathf.Clamp01(Color.b + Amount), Color.a);
	}
}
