/// <summary>
/// Called while the mouse is over a dropdown item.
/// </summary>
public delegate void ZenmevelSingleSelectItemMouseoverDelegate<ItemType>( ItemType Item );
