/*
 * Value type for one row of a region detail window: an entry type, an optional icon, a name, a
 * description and rendering flags.
 */
using System;

public struct RegionDetailWindowEntry
{
    public RegionDetailWindowEntryType Type;

    public IGameImage Icon; //optional

    public string Name; //null if just an icon

    public string Description;

    public bool UseSpecialRenderingForTacticalUnit;
    public bool FlipX;

    public float ScaleToApplyToIcon;


    public static RegionDetailWindowEntry Create()
    {
        RegionDetailWindowEntry returnThis = default(RegionDetailWindowEntry);
        returnThis.Type = RegionDetailWindowEntryType.Normal;
        returnThis.Icon = null;
        returnThis.Name = null;
        returnThis.Description = null;
        returnThis.UseSpecialRenderingForTacticalUnit = false;
        returnThis.FlipX = false;
        // default(RegionDetailWindowEntry) would leave the scale at 0; Create sets it to 1, so
        // icons are drawn at their own size.
        returnThis.ScaleToApplyToIcon = 1;


        return returnThis;
    }
}
