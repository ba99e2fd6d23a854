public static class FourDirectionExtensionMethods
{
    /// <summary>
    /// The direction facing the other way, as Mat.Opposite gives it.
    /// </summary>
    public static FourDirection Opposite( this FourDirection Direction )
    {
        return Mat.Opposite( Direction );
    }
}
