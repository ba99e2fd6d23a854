using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cutscene animation: its frames in order, shown at FramesPerSecond and looping (Cutscene.LoadAnimator makes
/// them from the images under an animator path).
/// </summary>
public class GameImageAnimator
{
    public readonly string Name;
    public readonly List<GameImage> Images;
    public float FramesPerSecond = 10f;
    private float startTime = -1f;
    private int currentFrame = 0;

    public GameImageAnimator( string Name, List<GameImage> Images )
    {
        this.Name = Name;
        this.Images = Images;
    }

    public GameImage Image
    {
        get { return this.Images == null || this.Images.Count == 0 ? null : this.Images[this.currentFrame]; }
    }

    public void UpdateNonSim()
    {
        if ( this.Images == null || this.Images.Count == 0 ) return;
        if ( this.startTime < 0f ) this.startTime = Time.time;
        this.currentFrame = (int)( ( Time.time - this.startTime ) * this.FramesPerSecond ) % this.Images.Count;
    }

    public void PreloadAllImages()
    {
        if ( this.Images == null ) return;
        for ( int i = 0; i < this.Images.Count; i++ )
            this.Images[i].QueueForLoading();
    }
}
