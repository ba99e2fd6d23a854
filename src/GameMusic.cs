using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class GameMusic
{
    public MusicType MusicType;
    public string PartialFilename = "";
    public string FullFilename = "";
    public AudioClip Clip = null;

    public GameObject SourceObject = null;
    public AudioSource Source = null;
    /// <summary>
    /// Process-wide totals of music loads started and failed, which are only ever incremented here.
    /// </summary>
    public static int LoadedMusicWWWs = 0;
    public static int LoadedMusicWWWErrors = 0;
    public WWW www = null;

    public float FadeInPercent = 0f; //0 is silent, 1 is full volume of the game
    public float FadeInIncrement = 0f; //the amount to fade in every second, or other game ticker
    public bool HasStartedPlaying = false;
    public bool HasFinishedPlaying = false;
    /// <summary>
    /// Set by Pause so the next EnsurePlaying resumes playback instead of treating the silent
    /// source as finished.
    /// </summary>
    bool isPaused = false;

    public GameMusic( string FullFilename, MusicType MusicType, float FadeInPercent, float FadeInIncrement )
    {
        this.FullFilename = FullFilename;
        this.MusicType = MusicType;
        // Removes every occurrence of the current directory and of ".ogg" from the path, leaving a
        // relative name without its extension.
        this.PartialFilename = FullFilename.Replace( Configuration.CurrentDirectory, "" ).Replace( ".ogg", "" );
        
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;

        if ( Game.HasHadPThreadError )
        {
            this.Destroy();
            return;
        }
        
        // A missing file leaves Source null, so every later playback call returns early.
        if ( !File.Exists( FullFilename ) )
        {
            ZenmevelDebugging.TellTheDeveloper("Missing music file: " + FullFilename);
            return;
        }

        // GameMusic has no MonoBehaviour base of its own, so the coroutine is started through
        // MainCameraLogic.Instance.
        MainCameraLogic.Instance.StartCoroutine( LoadMusicAsyncInner() );
    }

    IEnumerator LoadMusicAsyncInner()
    {
        this.www = new WWW( "file://" + FullFilename );
        LoadedMusicWWWs++;
        // This shared count is decremented only in Destroy, so it stays raised for a loaded clip
        // until the music is destroyed.
        Game.Instance.inProgressWWWCount++;
        yield return www;

        // www can be null here only if Destroy ran while the load was pending.
        if ( this.www == null )
        {
            LoadedMusicWWWErrors++;
            this.Destroy();
            yield break;
        }
        if ( this.www.error == "" || this.www.error == null )
        {
            this.Clip = www.GetAudioClip( false );

            this.SourceObject = (GameObject)UnityEngine.Object.Instantiate( Game.Instance.musicObj );
            Game.Instance.audioObjects.Add( this.SourceObject );
            this.Source = (AudioSource)this.SourceObject.GetComponent( "AudioSource" );
            this.Source.clip = this.Clip;
            // Priority 0 is the highest AudioSource priority, and panLevel 0 plays the clip as
            // unpositioned 2D sound.
            this.Source.priority = 0;
            this.Source.panLevel = 0f;
        }
        else
        {
            ZenmevelDebugging.ZenmevelDebugLog( this.www.error, Verbosity.Displayed );
            LoadedMusicWWWErrors++;
            this.Destroy();
        }
    }

    private bool CheckBeforeUse()
    {
        return this.Source != null && this.Source.clip != null && this.Source.clip.isReadyToPlay;
    }

    public void IncrementFadeIn()
    {
        if ( FadeInPercent >= 1f )
            return;
        
        // The increment is added once per call and is not scaled by time; starting at 0 with 0.3,
        // calls give 0.3, 0.6, 0.9, then 1.2, which is clamped to 1.
        FadeInPercent += FadeInIncrement;
        if ( FadeInPercent > 1f )
            FadeInPercent = 1f;
    }
    
    public void EnsurePlaying()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            //no audio processing on the server
        }
        else
        {
            if ( !CheckBeforeUse() )
                return;
                
            IncrementFadeIn();
            SetVolume();
            
            // Looping is turned off so the end of the clip shows up as isPlaying going false.
            Source.loop = false;
            // Once playback has started and is not paused, a stopped source means the clip ran
            // out; on the first call or after a Pause, playback is started or resumed instead.
            if ( HasStartedPlaying && !isPaused )
            {
                if ( !Source.isPlaying )
                    HasFinishedPlaying = true;
            }
            else
            {
                isPaused = false;
                HasStartedPlaying = true;
                if ( !Source.isPlaying )
                    Source.Play();
            }
        }
    }

    public void SetVolume()
    {                
        float newVol = 0f;
        // Below full fade the effective music volume is scaled, so 0.8 at a fade of 0.5 gives 0.4.
        if ( this.FadeInPercent >= 1f )
            newVol = Game.Instance.GameSettings.EffectiveMusicVolume;
        else
            newVol = Game.Instance.GameSettings.EffectiveMusicVolume * FadeInPercent;
            
        if ( Source.volume != newVol ) //only actually set it if it would actually change things
            Source.volume = newVol;
    }
    
    public void Pause( float FadeInPercent )
    {
        // The fade level is stored even when the clip is not ready or not playing, so it applies
        // once playback resumes.
        this.FadeInPercent = FadeInPercent;
        
        if ( !CheckBeforeUse() )
            return;
        if ( !Source.isPlaying )
            return;

        SetVolume();
        isPaused = true;
        Source.Pause();
    }

    public void Stop()
    {
        if ( !CheckBeforeUse() )
            return;
        if ( !Source.isPlaying )
            return;

        Source.Stop();
    }

    public void Destroy()
    {
        // Stop is wrapped so a failure there does not prevent the releases below.
        try {
            Stop();
        } catch { }
        if ( this.Clip  != null)
        {
            GameObject.Destroy( this.Clip );
            this.Clip  = null;
        }
        if ( this.Source != null)
        {
            GameObject.Destroy( this.Source );
            this.Source = null;
        }
        if ( this.SourceObject != null)
        {
            Game.Instance.audioObjects.Remove( SourceObject );
            GameObject.Destroy( this.SourceObject );
            this.SourceObject = null;
        }
        if ( this.www != null )
        {
            try { this.www.Dispose(); } catch { }
            // Balances the increment made when the load began.
            Game.Instance.inProgressWWWCount--;
            this.www = null;
        }
    }
}
