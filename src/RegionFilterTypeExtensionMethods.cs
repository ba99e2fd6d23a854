/// <summary>
/// Tests whether every flag set in OtherFilterType is also set in FilterType.
/// </summary>
public static class RegionFilterTypeExtensionMethods
{
    public static bool Contains(this RegionFilterType FilterType, RegionFilterType OtherFilterType)
    {
        return (FilterType & OtherFilterType) == OtherFilterType;
    }
}
