using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The looping background sound of the current place (Game.currentAmbientTrack), loaded and played like
/// GameMusic through an AudioSource made from the game's music object, at the ambient volume. Counts its loads
/// and load errors for the debug display.
/// </summary>
public class GameAmbientTrack
{
    public static int LoadedAmbientWWWs = 0;
    public static int LoadedAmbientWWWErrors = 0;

    public readonly string FullFilename;
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;
    public float FadeInPercent = 0f;
    public float FadeInIncrement = 0f;

    public GameAmbientTrack( string FullFilename, float FadeInPercent, float FadeInIncrement )
    {
        this.FullFilename = FullFilename;
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;
        if ( Game.HasHadPThreadError )
            return;
        if ( !File.Exists( FullFilename ) )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Missing ambient track: " + FullFilename, Verbosity.Silent );
            return;
        }
        MainCameraLogic.Instance.StartCoroutine( LoadAsyncInner() );
    }

    IEnumerator LoadAsyncInner()
    {
        this.www = new WWW( "file://" + FullFilename );
        LoadedAmbientWWWs++;
        Game.Instance.inProgressWWWCount++;
        yield return www;

        if ( this.www == null )
        {
            LoadedAmbientWWWErrors++;
            this.Destroy();
            yield break;
        }
        if ( string.IsNullOrEmpty( this.www.error ) )
        {
            this.Clip = www.GetAudioClip( false );
            this.SourceObject = (GameObject)UnityEngine.Object.Instantiate( Game.Instance.musicObj );
            Game.Instance.audioObjects.Add( this.SourceObject );
            this.Source = (AudioSource)this.SourceObject.GetComponent( "AudioSource" );
            this.Source.clip = this.Clip;
            this.Source.panLevel = 0f;
            this.Source.loop = true;
        }
        else
        {
            ZenmevelDebugging.ZenmevelDebugLog( this.www.error, Verbosity.Silent );
            LoadedAmbientWWWErrors++;
            this.Destroy();
        }
    }

    private bool CheckBeforeUse()
    {
        return this.Source != null && this.Source.clip != null && this.Source.clip.isReadyToPlay;
    }

    /// <summary>
    /// Once per tick: fades in, applies the volume and starts or resumes the loop.
    /// </summary>
    public void EnsurePlaying()
    {
        if ( !CheckBeforeUse() ) return;
        if ( this.FadeInPercent < 1f )
            this.FadeInPercent = Mathf.Min( 1f, this.FadeInPercent + this.FadeInIncrement );
        this.SetVolume();
        if ( !this.Source.isPlaying )
            this.Source.Play();
    }

    public void SetVolume()
    {
        GameSettings settings = Game.Instance.GameSettings;
        float volume = ( settings.DisableSound ? 0f : settings.AmbientTrackVolume / 100f ) * this.FadeInPercent;
        if ( this.Source.volume != volume )
            this.Source.volume = volume;
    }

    public void Pause( float FadeInPercent )
    {
        this.FadeInPercent = FadeInPercent;
        if ( !CheckBeforeUse() || !this.Source.isPlaying ) return;
        this.Source.Pause();
    }

    public void Stop()
    {
        if ( !CheckBeforeUse() || !this.Source.isPlaying ) return;
        this.Source.Stop();
    }

    public void Destroy()
    {
        try { Stop(); } catch { }
        if ( this.Clip != null )
        {
            GameObject.Destroy( this.Clip );
            this.Clip = null;
        }
        if ( this.Source != null )
        {
            GameObject.Destroy( this.Source );
            this.Source = null;
        }
        if ( this.SourceObject != null )
        {
            Game.Instance.audioObjects.Remove( this.SourceObject );
            GameObject.Destroy( this.SourceObject );
            this.SourceObject = null;
        }
        if ( this.www != null )
        {
            try { this.www.Dispose(); } catch { }
            Game.Instance.inProgressWWWCount--;
            this.www = null;
        }
    }
}
