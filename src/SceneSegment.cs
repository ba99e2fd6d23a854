/*
 * Holds one step of a cutscene: its timing, its theme offset target and the text and sprite
 * displays shown together. It passes update, advance, reset and transition-clearing calls on to
 * those displays as Cutscene starts, steps and advances.
 */
using System.Collections.Generic;

public class SceneSegment {
    public readonly string OverrideMusicTrackName;
    /// <summary>
    /// A negative value disables auto-advance.
    /// </summary>
    public readonly float SecondsUntilAutoAdvance;
    public readonly int ThemeOffsetX = 0;
    public readonly int ThemeOffsetY = 0;
    public readonly bool JumpToThemeOffset = false;
    public readonly List<SceneTextDisplay> TextDisplays = new List<SceneTextDisplay>();
    public readonly List<SceneSpriteDisplay> SpriteDisplays = new List<SceneSpriteDisplay>();

    public SceneSegment(string OverrideMusicTrackName, float SecondsUntilAutoAdvance, int ThemeOffsetX, int ThemeOffsetY, bool JumpToThemeOffset) {
        this.OverrideMusicTrackName = OverrideMusicTrackName;
        this.SecondsUntilAutoAdvance = SecondsUntilAutoAdvance;
        this.ThemeOffsetX = ThemeOffsetX;
        this.ThemeOffsetY = ThemeOffsetY;
        this.JumpToThemeOffset = JumpToThemeOffset;
    }

    public void Update() {
        foreach (SceneTextDisplay TextDisplay in this.TextDisplays)
            TextDisplay.Update();
    }
    /// <summary>
    /// Every text display is asked, not only up to the first refusal, so one press reveals or
    /// completes text in all of them at once; sprites never block advancing.
    /// </summary>
    public bool TryAdvance() {
        bool FullyCompleteWithAdvancement = true;
        foreach (SceneTextDisplay TextDisplay in this.TextDisplays) {
            if (!TextDisplay.TryAdvance())
                FullyCompleteWithAdvancement = false;
        }
        return FullyCompleteWithAdvancement;
    }
    /// <summary>
    /// Sprite images are preloaded only when a scene starts, not when it ends.
    /// </summary>
    public void Reset(bool ShouldPreload) {
        foreach (SceneTextDisplay TextDisplay in this.TextDisplays)
            TextDisplay.Reset();

        if (ShouldPreload) {
            foreach (SceneSpriteDisplay SpriteDisplay in this.SpriteDisplays)
                SpriteDisplay.PreloadImages();
        }
    }
    
    public void ClearTransitionalData()
    {
        foreach (SceneSpriteDisplay SpriteDisplay in this.SpriteDisplays)
            SpriteDisplay.ClearTransitionalData();
    }
}
