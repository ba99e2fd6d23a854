/// <summary>
/// Input-binding display state shared by the binding menus and the axis names.
/// </summary>
public static class InputBindings
{
    /// <summary>
    /// True while bindings are labelled the way an Xbox 360 pad names them.
    /// </summary>
    public static bool IsCurrentlyXBox360LabelMode = false;
}
