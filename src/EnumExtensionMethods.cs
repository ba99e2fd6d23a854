public static class EnumExtensionMethods
{
    /// <summary>
    /// Used for flags type enums: it checks that the enum passed in includes all bits that are set for the flags
    /// in the flag check.  So, for instance, Flags_Yes.Has( AboveAll | BelowAll ) would be FALSE, while
    /// ( Flags_Yes.AbovePlayer | Flags_Yes.BelowPlayer ).Has( AbovePlayer | BelowPlayer )  would be TRUE.
    /// This is much more succinct and readable than doing the math inline.  Looks nicer, too.
    /// </summary>
    public static bool Has( this BlendFlags FlagSet, BlendFlags FlagsToCheckFor )
    {
        // True only when every bit in FlagsToCheckFor is set; checking for no flags is always
        // true.
        return (FlagSet & FlagsToCheckFor) == FlagsToCheckFor;
    }

}
