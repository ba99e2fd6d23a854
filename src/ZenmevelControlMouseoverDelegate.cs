/// <summary>
/// Called each GUI frame that the mouse is over a control that accepts it.
/// </summary>
public delegate void ZenmevelControlMouseoverDelegate();
