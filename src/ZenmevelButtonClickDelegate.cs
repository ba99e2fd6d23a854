/// <summary>
/// Called when a button, label or grid cell is clicked (or confirmed from the keyboard).
/// </summary>
public delegate void ZenmevelButtonClickDelegate();
