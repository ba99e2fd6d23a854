/// <summary>
/// Supplies an integer bound (minimum or maximum) for an INTEGER textbox.
/// </summary>
public delegate int ZenmevelIntegerForTextboxDelegate( ZenmevelTextbox Textbox );
