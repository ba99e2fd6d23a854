/*
 * One run of text that is revealed character by character. It is word-wrapped and measured once,
 * on its first update or render, and plays its optional sound once when it first updates. The text
 * reveal state is cleared by Reset.
 */
using UnityEngine;

public class SceneTextDisplaySegment {
    public string Text;
    public readonly bool ShowsImmediatelyAfterPrior;
    public readonly Color TextInnerColor;
    public readonly Color TextOuterColor;
    public readonly string SoundOnShow;
    public ZenmevelSize TextSize;

    public bool CurrentIsVisible = false;
    public float CurrentCharactersDisplayed = 0;

    public bool HasSetSize = false;

    public bool HasPlayedSound = false;

    public SceneTextDisplaySegment(string Text, bool ShowsImmediatelyAfterPrior, int MaxDisplaySkip, string TextBorderColorName, string SoundOnShow) {
        this.Text = Text;
        this.ShowsImmediatelyAfterPrior = ShowsImmediatelyAfterPrior;
        this.SoundOnShow = SoundOnShow;
        // "darkred" selects red tones; any other name, including an empty string, gives grey.
        switch (TextBorderColorName) {
            case "darkred":
                TextInnerColor = ColorMath.LightestRed;
                TextOuterColor = ColorMath.DarkerRed;
                break;
            default:
                TextInnerColor = ColorMath.LightestGray;
                TextOuterColor = ColorMath.DarkerGray;
                break;
        }
    }

    /// <summary>
    /// Reveals 60 characters per second of game time; for example, a 0.5-second step adds 30.
    /// Returns true once the whole text is shown.
    /// </summary>
    public bool Update(BitmapFontType TextFont, int Width) {
        this.EnsureHasSetSize(TextFont, Width);
        if (!HasPlayedSound) {
            if (SoundOnShow != "") Game.Instance.PlaySound(SoundOnShow, SoundType.GeneralSound);
            HasPlayedSound = true;
        }
        if (CurrentCharactersDisplayed < this.Text.Length)
            CurrentCharactersDisplayed += Game.Instance.GameDeltaTime * 60f;

        return CurrentCharactersDisplayed >= Text.Length;
    }
    public void EnsureHasSetSize(BitmapFontType TextFont, int Width) {
        if (!HasSetSize) {
            HasSetSize = true;
            // The text is passed by reference, so the wrapped result replaces Text; after Reset,
            // it is measured again starting from that already wrapped text.
            this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref this.Text, Width, TextFont, 14f);
        }
    }

    /// <summary>
    /// The first press makes the segment visible, the second completes its typing, and only the
    /// third reports it as finished.
    /// </summary>
    public bool TryAdvance() {
        if (!this.CurrentIsVisible) {
            this.CurrentIsVisible = true;
            return false;
        }

        if (this.CurrentCharactersDisplayed < this.Text.Length) {
            this.CurrentCharactersDisplayed = this.Text.Length;
            return false;
        }

        return true;
    }
    public void Reset() {
        this.CurrentIsVisible = false;
        this.CurrentCharactersDisplayed = 0;
        this.HasSetSize = false;
        this.HasPlayedSound = false;
    }
}
