public static class FourDirectionExtensionMethods
{
    /// <summary>
    /// The direction facing the other way; Length (no direction) stays Length.
    /// </summary>
    public static FourDirection Opposite( this FourDirection Direction )
    {
        if ( Direction == FourDirection.Length ) return FourDirection.Length;
        return (FourDirection)( ( (int)Direction + 2 ) % (int)FourDirection.Length );
    }
}
