/*
 * Shows an ordered list of text segments in groups inside one box. CurrentMinSegmentShow marks
 * where the on-screen group starts, and a segment flagged ShowsImmediatelyAfterPrior joins the
 * group before it. Update reveals segments as earlier ones finish typing, TryAdvance turns presses
 * into showing or completing text, and Render draws a background sized to the group and then the
 * visible lines stacked.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneTextDisplay {
    public readonly List<SceneTextDisplaySegment> Segments;
    public readonly BitmapFontType TextFont;
    public readonly int Width;
    public readonly int LocationX;
    public readonly int LocationY;
    public readonly bool ShowBackground;

    /// <summary>
    /// Index of the first segment in the group now on screen; earlier segments are hidden and
    /// skipped.
    /// </summary>
    public int CurrentMinSegmentShow = 0;

    public SceneTextDisplay(List<SceneTextDisplaySegment> Segments, BitmapFontType TextFont, int Width, int LocationX, int LocationY, bool ShowBackground) {
        this.Segments = Segments;
        this.TextFont = TextFont;
        this.Width = Width;
        this.LocationX = LocationX;
        this.LocationY = LocationY;
        this.ShowBackground = ShowBackground;
    }

    /// <summary>
    /// The walk stops at the first segment still typing, so later segments wait. With A, then B
    /// chained to A, then C: A types, B appears as soon as A finishes, and C waits for a press;
    /// once C is visible, it becomes the group start and hides A and B.
    /// </summary>
    public void Update() {
        int SegmentIndex = 0;
        foreach (SceneTextDisplaySegment Segment in this.Segments) {
            if (CurrentMinSegmentShow > SegmentIndex) {
                SegmentIndex++;
                continue;
            }
            if (!Segment.CurrentIsVisible) {
                if (SegmentIndex <= CurrentMinSegmentShow || Segment.ShowsImmediatelyAfterPrior)
                    Segment.CurrentIsVisible = true;
                else
                    break;
            }
            if (Segment.CurrentIsVisible && !Segment.ShowsImmediatelyAfterPrior && CurrentMinSegmentShow < SegmentIndex)
                CurrentMinSegmentShow = SegmentIndex;
            if (!Segment.Update(this.TextFont, this.Width))
                break;
            SegmentIndex++;
        }
    }
    
    /// <summary>
    /// Passes the press to segments in order and stops at the first one that was not finished.
    /// Returns true only if every segment was already visible and fully typed.
    /// </summary>
    public bool TryAdvance() {
        int SegmentIndex = 0;
        foreach (SceneTextDisplaySegment Segment in this.Segments) {
            if (SegmentIndex > CurrentMinSegmentShow)
                SegmentIndex = CurrentMinSegmentShow;
            if (!Segment.TryAdvance())
                return false;
            SegmentIndex++;
        }

        return true;
    }
    public void Reset() {
        this.CurrentMinSegmentShow = 0;
        foreach (SceneTextDisplaySegment Segment in this.Segments)
            Segment.Reset();
    }

    /// <summary>
    /// The background covers only the current group: its width is the widest segment plus 10 and
    /// its height is the sum of their heights.
    /// </summary>
    public void Render(UnityRenderer R) {
        int FullLocationX = this.LocationX + Game.Instance.GameUnitsOffsetX;
        int FullLocationY = this.LocationY + Game.Instance.GameUnitsOffsetY;

        if (this.ShowBackground) {
            int BackgroundWidth = 0;
            int BackgroundHeight = 0;
            SceneTextDisplaySegment Segment;
            int OverallSegmentIndex;
            for (OverallSegmentIndex = 0; OverallSegmentIndex < Segments.Count; OverallSegmentIndex++) {
                Segment = Segments[OverallSegmentIndex];
                if (CurrentMinSegmentShow > OverallSegmentIndex)
                    continue;
                if (CurrentMinSegmentShow < OverallSegmentIndex && !Segment.ShowsImmediatelyAfterPrior)
                    break;
                Segment.EnsureHasSetSize(this.TextFont, this.Width);
                if (Segment.TextSize.Width > BackgroundWidth)
                    BackgroundWidth = Segment.TextSize.Width;
                BackgroundHeight += Segment.TextSize.Height;
            }

            R.Draw9PartSprite(Game.defPanelTextWhite, FullLocationX, FullLocationY, BackgroundWidth + 10, BackgroundHeight, true, DrawIn.ScreenUnits, ColorMath.White, DrawLayer.CutsceneGUIAndText);
        }

        int SegmentNum = 0;
        foreach (SceneTextDisplaySegment CurSegment in this.Segments) {
            SceneTextDisplaySegment Segment = CurSegment;
            // A partially typed segment shows its first characters up to the ceiling of the
            // fractional count.
            if (Segment.CurrentIsVisible && CurrentMinSegmentShow <= SegmentNum && Segment.CurrentCharactersDisplayed > 0) {
                R.DrawSpriteText(Segment.CurrentCharactersDisplayed >= Segment.Text.Length ? Segment.Text : Segment.Text.Substring(0, Mathf.CeilToInt(Segment.CurrentCharactersDisplayed)), 
                                 FullLocationX, 
                                 FullLocationY, 
                                 14f, 
                                 Segment.TextInnerColor, 
                                 this.TextFont, 
                                 DrawIn.ScreenUnits, 
                                 DrawLayer.CutsceneGUIAndText);
                FullLocationY += Segment.TextSize.Height;
            }
            SegmentNum++;
        }
    }
}
