using System;

/// <summary>
/// Blend options that combine as bits; EnumExtensionMethods.Has tests them.
/// </summary>
[Flags]
public enum BlendFlags
{
    None = 0
}
