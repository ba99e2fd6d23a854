/// <summary>
/// Called (through the GUI manager) after the user picks another item.
/// </summary>
public delegate void ZenmevelSingleSelectSelectionChangedDelegate<ItemType>( ItemType NewSelection );
