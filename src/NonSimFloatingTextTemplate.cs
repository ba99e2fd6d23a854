using UnityEngine;

/// <summary>
/// The text, colour and motion of a floating text to show when something happens (a weakspot is
/// hit, an entity dies).
/// </summary>
public class NonSimFloatingTextTemplate
{
    public string TextToDisplayOnHit;
    public float TextMovementSpeedY;
    public float TextTimeToLive;
    public Color TextColor;

    private NonSimFloatingTextTemplate() { }
    public static NonSimFloatingTextTemplate Create( string TextToDisplayOnHit, float TextMovementSpeedY, float TextTimeToLive, Color TextColor )
    {
        return new NonSimFloatingTextTemplate()
        {
            TextToDisplayOnHit = TextToDisplayOnHit,
            TextMovementSpeedY = TextMovementSpeedY,
            TextTimeToLive = TextTimeToLive,
            TextColor = TextColor
        };
    }
}
