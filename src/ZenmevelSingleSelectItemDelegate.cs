/// <summary>
/// Turns a dropdown item into what is drawn for it: a string, a GameImage, a GameImage[] or a Texture2D.
/// </summary>
public delegate object ZenmevelSingleSelectItemDelegate<ItemType>( ItemType Item );
