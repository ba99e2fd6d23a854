/// <summary>
/// How far an image's texture may be compressed once loaded, weighed against the player's
/// DesiredCompression setting; None leaves it uncompressed.
/// </summary>
public enum CompressionType
{
	None,
	BrandNew,
	OptionalCompressed,
	UsuallyCompressed,
	AlwaysCompressed,
	AlwaysCompressedUnlessLowCompression
}
