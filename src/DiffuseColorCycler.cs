using UnityEngine;

/// <summary>
/// A diffuse colour that swings back and forth between two colours, one full swing every
/// SecondsPerSwing of game time. Update once per frame; draw with CurrentColor.
/// </summary>
public class DiffuseColorCycler
{
    private readonly Color fromColor;
    private readonly Color toColor;
    private readonly float secondsPerSwing;
    private float progress = 0f;
    private bool isGoingUp = true;

    public Color CurrentColor;

    public DiffuseColorCycler( Color FromColor, Color ToColor, float SecondsPerSwing )
    {
        this.fromColor = FromColor;
        this.toColor = ToColor;
        this.secondsPerSwing = SecondsPerSwing;
        this.CurrentColor = FromColor;
    }

    public void Update()
    {
        float step = Game.Instance.GameDeltaTime / secondsPerSwing;
        if ( isGoingUp )
        {
            progress += step;
            if ( progress >= 1f ) { progress = 1f; isGoingUp = false; }
        }
        else
        {
            progress -= step;
            if ( progress <= 0f ) { progress = 0f; isGoingUp = true; }
        }
        CurrentColor = Color.Lerp( fromColor, toColor, progress );
    }
}
