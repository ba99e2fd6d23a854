/// <summary>
/// Callback shape that receives a string value as it was before and after a change.
/// </summary>
public delegate void OnChangeDelegate(string OldValue, string NewValue);
