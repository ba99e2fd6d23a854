/*
 * Loads scene XML into a list of segments, each holding text and sprite displays, and plays a
 * scene back one segment at a time. Load reads a file from the Scenes folder, and LoadFromString
 * parses it into SceneSegment objects. Start makes one scene the shared CurrentScene.
 * DoFixedTimingUpdates then advances its clocks each simulation step and auto-advances timed
 * segments, while RenderFromInTheme and RenderGUI draw the current segment. Updates do nothing
 * until the scene has been rendered once. End clears the shared scene, resets every segment and
 * fires the one-shot end callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public partial class Cutscene {
    /// <summary>
    /// The one scene that the static update and draw entry points act on, or null when no cutscene
    /// is playing; Start sets it and End clears it.
    /// </summary>
    public static Cutscene CurrentScene = null;
    /// <summary>
    /// Written only by RecalculateThemeShouldUseStaticBackground, which sets it true exactly when
    /// CurrentScene is null.
    /// </summary>
    public static bool ThemeShouldUseStaticBackground = false;
    /// <summary>
    /// Shared theme offset that DoFixedTimingUpdates moves toward the current segment's target, one
    /// unit per update unless the segment jumps straight to it.
    /// </summary>
    public static int ThemeOffsetX = 0;
    public static int ThemeOffsetY = 0;
    public static bool ReducedVisualStimulation = false;
    public static Shaker CurrentBackgroundShaker = null;
    /// <summary>
    /// Dictionary, List and ListOfNames are refilled by ResetInstanceCollections; the keys and
    /// names are file names without the .xml extension.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, Cutscene> Dictionary = new System.Collections.Generic.Dictionary<string, Cutscene>();
    public static System.Collections.Generic.List<Cutscene> List = new System.Collections.Generic.List<Cutscene>();
    public static System.Collections.Generic.List<string> ListOfNames = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Both defaults are chosen by file-name prefix in ResetInstanceCollections; if several files
    /// match, the last one in directory listing order wins.
    /// </summary>
    public static Cutscene DefaultPlushyPileScene = null;
    public static Cutscene DefaultCreditsScene = null;

    public readonly string FileName;
    /// <summary>
    /// The raw XML text the scene was parsed from.
    /// </summary>
    public readonly string StringData;
    public readonly List<SceneSegment> Segments = new List<SceneSegment>();
    /// <summary>
    /// Returns null whenever the index is outside the list, which covers both the -1 state before
    /// Start and the Count state after the last segment.
    /// </summary>
    public SceneSegment CurrentSegment {
        get {
            if (this.CurrentSegmentIndex < 0 || this.CurrentSegmentIndex >= this.Segments.Count) return null;
            return this.Segments[this.CurrentSegmentIndex];
        }
    }
    /// <summary>
    /// -1 means not started or already ended; it reaches Segments.Count once playback has moved
    /// past the last segment.
    /// </summary>
    private int CurrentSegmentIndex = -1;
    /// <summary>
    /// Seconds since the current segment began; RenderFromInTheme samples every sprite phase value
    /// at this time.
    /// </summary>
    private float CurrentSecondWithinSegment = -1;
    /// <summary>
    /// Separate clock that is compared against SecondsUntilAutoAdvance; it is reset on every
    /// auto-advance attempt, while the segment clock keeps running.
    /// </summary>
    private float CurrentSecondWithinSubSegment = -1;
    /// <summary>
    /// Called by End and then set to null, so each assigned delegate fires at most once.
    /// </summary>
    public ZenmevelButtonClickDelegate CallOnEndDelegate = null;

    /// <summary>
    /// One-shot flag: the next manual advance is swallowed and the flag cleared, but a timed
    /// auto-advance clears it and still proceeds.
    /// </summary>
    public bool IgnoreNextTriggerNextSegment = false;
    /// <summary>
    /// Set by the first RenderFromInTheme call; until then DoFixedTimingUpdates returns at once, so
    /// the clocks do not run before the first segment is drawn.
    /// </summary>
    public bool HasRenderedYet = false;
    /// <summary>
    /// Set to true whenever a segment is drawn; nothing in this class sets it back to false.
    /// </summary>
    public static bool RenderedAnySceneLastFrame = false;

    /// <summary>
    /// Private, so scenes are created only through LoadFromString.
    /// </summary>
    private Cutscene(string FileName, string StringData, bool ShowImmediately) {
        this.FileName = FileName;
        this.StringData = StringData;
    }

    /// <summary>
    /// Resets every segment with sprite image preloading, clears leftover sprite transitions and
    /// makes this the current scene. A scene with no segments ends immediately, so
    /// CallOnEndDelegate still fires.
    /// </summary>
    public void Start() {
        CurrentSegmentIndex = 0;
        this.CurrentSecondWithinSegment = 0;
        this.CurrentSecondWithinSubSegment = 0;
        Cutscene.CurrentScene = this;
        foreach (SceneSegment Segment in this.Segments) Segment.Reset(true);
        ClearTransitionalData();

        if (!(Segments.Count > 0))
            End();
    }
    /// <summary>
    /// CurrentScene is cleared before the recalculation so that the theme returns to its static
    /// background. Segments are reset without preloading. Because the delegate field is cleared
    /// after the call, any delegate assigned from inside the callback is discarded.
    /// </summary>
    public void End() {
        Cutscene.CurrentScene = null;
        RecalculateThemeShouldUseStaticBackground();
        this.CurrentSegmentIndex = -1;
        this.CurrentSecondWithinSegment = -1;
        this.CurrentSecondWithinSubSegment = -1;
        foreach (SceneSegment Segment in this.Segments) Segment.Reset(false);

        if (this.CallOnEndDelegate != null)
        {
            this.CallOnEndDelegate();
            this.CallOnEndDelegate = null;
        }
    }
    /// <summary>
    /// Advances only when the current segment's text displays all report completion; otherwise the
    /// press just reveals or finishes text. On a real advance both clocks restart at zero. Each
    /// sprite in the new segment that matches exactly one previous sprite by resource, with both
    /// moving, starts a transition from where the old sprite was last drawn, so it glides into
    /// place instead of jumping.
    /// </summary>
    public void TriggerNextSegment(bool IsFromAutoTimeOut) {
        // A manual press is dropped here, while an auto-timeout continues past the cleared flag.
        if (this.IgnoreNextTriggerNextSegment) {
            this.IgnoreNextTriggerNextSegment = false;
            if (!IsFromAutoTimeOut) return;
        }

        SceneSegment PrevSegment = null;
        if (CurrentSegmentIndex < this.Segments.Count) {
            PrevSegment = this.Segments[this.CurrentSegmentIndex];
            //If we're able to take a hard press of "next" and have it do nothing
            //due to things being animated or not complete, then we don't want to
            //advance. Only advance if we should
            if (!PrevSegment.TryAdvance()) return;
        }

		// Captured before the clock resets so that the previous sprite's speed is sampled at the
		// moment it was left.
		float PrevSegmentCurrentSecond = this.CurrentSecondWithinSegment;
        this.CurrentSegmentIndex++;
        this.CurrentSecondWithinSegment = 0;
        this.CurrentSecondWithinSubSegment = 0;

        if (CurrentSegmentIndex < this.Segments.Count) {
            SceneSegment Segment = this.Segments[this.CurrentSegmentIndex];

            foreach (SceneSpriteDisplay SpriteDisplay in Segment.SpriteDisplays) {
                int CountForThisSpriteDisplay = 0;
                SceneSpriteDisplay PrevDisplayToUse = null;
                // The loop stops at a second match. With two or more candidates the pairing is
                // ambiguous, so, for example, two same-resource sprites in the old segment leave
                // the new sprite to appear at its own position.
                foreach (SceneSpriteDisplay PrevDisplay in PrevSegment.SpriteDisplays) {
                    if (SpriteDisplay.GetUsesSameResourceAs(PrevDisplay)) {
                        PrevDisplayToUse = PrevDisplay;
                        CountForThisSpriteDisplay++;
                    }
                    if (CountForThisSpriteDisplay >= 2) break;
                }
                // Both speeds must be nonzero; if either sprite is stationary, the new sprite is
                // placed directly with no glide.
                if (CountForThisSpriteDisplay == 1 && PrevDisplayToUse.GetAverageSpeed(PrevSegmentCurrentSecond) != 0 && SpriteDisplay.GetAverageSpeed(this.CurrentSecondWithinSegment) != 0) {
                    SpriteDisplay.InTransition = true;
                    SpriteDisplay.TransitionalCoordinates = PrevDisplayToUse.LastCoordinatesDrawnAt;
                }
            }
        }
    }

    /// <summary>
    /// Runs once per simulation step. It adds GameDeltaTime to both clocks, auto-advances when the
    /// sub-segment clock reaches the segment's limit, updates text reveal on the resulting segment
    /// and steps the shared theme offset.
    /// </summary>
    public void DoFixedTimingUpdates() {
        //this ensures that the initial segment in a song has happened, which
        //is honestly critical for the pacing but since it's on an Update
        //instead of an ActualRender, since we don't need to always draw those
        //updates in that event some junk events could be triggered
        //so I just put this in here
        if (!this.HasRenderedYet) return;

        // Running past the last segment ends the scene on the next step.
        if (!(this.CurrentSegmentIndex < this.Segments.Count)) {
            this.End();
        } else {
            this.CurrentSecondWithinSegment += Game.Instance.GameDeltaTime;
            this.CurrentSecondWithinSubSegment += Game.Instance.GameDeltaTime;
            SceneSegment Segment =this.Segments[CurrentSegmentIndex];
            // A negative limit disables auto-advance. For example,
            // MillisecondsUntilAutoAdvance="2500" gives 2.5, so the advance is attempted on the
            // first step at or after 2.5 seconds.
            if (Segment.SecondsUntilAutoAdvance >= 0 && CurrentSecondWithinSubSegment >= Segment.SecondsUntilAutoAdvance) {
                TriggerNextSegment(true);
                // If the advance was refused because text was still revealing, this reset makes
                // the next automatic attempt wait one full interval again.
                this.CurrentSecondWithinSubSegment = 0;
                if (!(this.CurrentSegmentIndex < this.Segments.Count)) {
                    End();
                    return;
                } else {
                    // Re-fetched so that the new segment is updated in this same step.
                    Segment = this.Segments[this.CurrentSegmentIndex];
                }
            }

            Segment.Update();
            
            // A jump copies the target outright; otherwise each axis moves one unit per call. For
            // example, an offset of 3 with a target of 0 takes three updates to settle.
            if (Segment.JumpToThemeOffset) {
                Cutscene.ThemeOffsetX = Segment.ThemeOffsetX;
                Cutscene.ThemeOffsetY = Segment.ThemeOffsetY;
            } else {
                if (Cutscene.ThemeOffsetX > Segment.ThemeOffsetX)
                    Cutscene.ThemeOffsetX--;
                else if (Cutscene.ThemeOffsetX < Segment.ThemeOffsetX)
                    Cutscene.ThemeOffsetX++;
                if (Cutscene.ThemeOffsetY > Segment.ThemeOffsetY)
                    Cutscene.ThemeOffsetY--;
                else if (Cutscene.ThemeOffsetY < Segment.ThemeOffsetY)
                    Cutscene.ThemeOffsetY++;
            }
        }
    }

    //this returns NULL if there's no scene named this
    public static Cutscene Load(string FileName) {
        // The name is given without extension and resolved under CurrentDirectory; a missing file
        // is logged and gives null.
        string FilePath = Configuration.CurrentDirectory + "Scenes/" + FileName + ".xml";
        if (!File.Exists(FilePath)) {
            Cutscene.LogError("Missing scene: " + FileName);
            return null;
        }

        string StringData = File.ReadAllText(FilePath);
        return Cutscene.LoadFromString(FileName, StringData);
    }
    //even loading from string requires FileName, since that's for finding things that are attached
    public static Cutscene LoadFromString(string FileName, string StringData) {
        XmlDocument Document = null;
        XmlElement RootElement = null;
        try {
            Document = new XmlDocument();
            // With no resolver, the XmlDocument does not fetch external resources referenced by
            // the text.
            Document.XmlResolver = null;
            using (TextReader tr = new StringReader(StringData)) {
                Document.Load(tr);
            }
            RootElement = Document.DocumentElement;
        } catch (Exception e) {
            Cutscene.LogError("Error opening scene: " + FileName + Environment.NewLine + e.ToString());
            return null;
        }
        if (RootElement == null) {
            Cutscene.LogError("Blank scene: " + FileName);
            return null;
        }

        bool ShowImmediately = GetAttributeAsBool(RootElement, "ShowImmediately", false);
        Cutscene Scene = new Cutscene(FileName, StringData, ShowImmediately);

        // Counts every SceneSegment element, including ones that fail, so translation lookups stay
        // aligned with element order; GetElementsByTagName matches descendants at any depth, not
        // only direct children.
        int SegmentIndex = -1;
		foreach (XmlElement SegmentElement in RootElement.GetElementsByTagName("SceneSegment")) {
            SegmentIndex++;
            try {
                String OverrideMusicTrackPath = GetAttributeAsString(SegmentElement, "OverrideMusicTrackPath", null);
                // Milliseconds become seconds; a missing or unparsable value gives -1/1000 =
                // -0.001, which is still negative and keeps auto-advance off.
                float SecondsUntilAutoAdvance = GetAttributeAsInt(SegmentElement, "MillisecondsUntilAutoAdvance", -1) / 1000f;
                int ThemeOffsetX = GetAttributeAsInt(SegmentElement, "ThemeOffsetX", 0);
                int ThemeOffsetY = GetAttributeAsInt(SegmentElement, "ThemeOffsetY", 0);
                bool JumpToThemeOffset = GetAttributeAsBool(SegmentElement, "JumpToThemeOffset", false);

                SceneSegment Segment = new SceneSegment(OverrideMusicTrackPath, SecondsUntilAutoAdvance, ThemeOffsetX, ThemeOffsetY, JumpToThemeOffset);
                Scene.Segments.Add(Segment);

                int TextDisplayIndex = -1;
                foreach (XmlElement TextElement in SegmentElement.GetElementsByTagName("TextDisplay")) {
                    TextDisplayIndex++;
                    List<SceneTextDisplaySegment> TextSegments = new List<SceneTextDisplaySegment>();

                    XmlNodeList TextSegmentElements = TextElement.GetElementsByTagName("TextSegment");
                    string Text;
                    // Without TextSegment children, the whole element becomes one unchained
                    // segment with no border colour or sound. In both branches, a translation
                    // found for this scene, segment, display and text index replaces the XML text.
                    if (TextSegmentElements.Count == 0) {
                        Text = Language.GetTranslatedSceneTextIfAny(Scene.FileName, SegmentIndex, TextDisplayIndex, 0);
                        if (Text == null) Text = TextElement.InnerText;
                        TextSegments.Add(new SceneTextDisplaySegment(Language.FormatInnerText(Text), false, 1, "", ""));
                    } else {
                        int TextSegmentIndex = -1;
                        foreach (XmlElement TextSegment in TextSegmentElements) {
                            TextSegmentIndex++;
                            Text = Language.GetTranslatedSceneTextIfAny(Scene.FileName, SegmentIndex, TextDisplayIndex, TextSegmentIndex);
                            if (Text == null) Text = TextSegment.InnerText;
                            TextSegments.Add(new SceneTextDisplaySegment(Language.FormatInnerText(Text), 
                                                                         GetAttributeAsBool(TextSegment, "ShowsImmediatelyAfterPrior", false),
                                                                         GetAttributeAsInt(TextSegment, "MaxDisplaySkip", 1), 
                                                                         GetAttributeAsString(TextSegment, "BorderColor", ""), 
                                                                         GetAttributeAsString(TextSegment, "SoundOnShow", "")));
                        }
                    }

                    // An unrecognised enum name throws from GetAttributeAsEnum and is caught by
                    // the per-segment handler, which drops the rest of that segment.
                    BitmapFontType TextFont = GetAttributeAsEnum<BitmapFontType>(TextElement, "FontName", BitmapFontType.SommetBlackOutline);
                    int TextWidth = GetAttributeAsInt(TextElement, "Width", 300);
                    int TextLocationX = GetAttributeAsInt(TextElement, "LocationX", 0);
                    int TextLocationY = GetAttributeAsInt(TextElement, "LocationY", 0);
                    bool TextShowBackground = GetAttributeAsBool(TextElement, "ShowBackground", true);
                    SceneTextDisplay TextDisplay = new SceneTextDisplay(TextSegments, TextFont, TextWidth, TextLocationX, TextLocationY, TextShowBackground);
                    Segment.TextDisplays.Add(TextDisplay);
                }

                foreach (XmlElement SpriteDisplayElement in SegmentElement.GetElementsByTagName("SpriteDisplay")) {
                    GameImageAnimator Animator = null;
                    GameImage SourceImage = null;

                    // TilesImage selects Repeat or Clamp wrapping for both the animator frames and
                    // the raw image.
                    int SpriteImageSize = GetAttributeAsInt(SpriteDisplayElement, "ImageSize", 32);
                    bool SpriteTilesImage = GetAttributeAsBool(SpriteDisplayElement, "TilesImage", false);
                    string AnimatorPath = GetAttributeAsString(SpriteDisplayElement, "AnimatorPath", null);
                    // A sprite can have an animator, a raw image, both or neither, depending on
                    // which path attributes are present.
                    if (AnimatorPath != null) {
                        List<GameImage> Images = new List<GameImage>();
                        Game.Instance.FillAnimationList(Images, AnimatorPath, SpriteImageSize, false, CompressionType.None, (SpriteTilesImage ? TextureWrapMode.Repeat : TextureWrapMode.Clamp));
                        Animator = LoadAnimator(AnimatorPath, Images, false);
                    }

                    string ImageRawPath = GetAttributeAsString(SpriteDisplayElement, "ImageRawPath", null);
                    int ImageRawSideLength = GetAttributeAsInt(SpriteDisplayElement, "ImageSideLength", 0);
                    if (ImageRawPath != null) {
                        SourceImage = Cutscene.LoadImageRaw(ImageRawPath, ImageRawSideLength, SpriteTilesImage ? TextureWrapMode.Repeat : TextureWrapMode.Clamp);
                    }
                    
                    bool SpriteLoopsMovement = GetAttributeAsBool(SpriteDisplayElement, "LoopsMovement", false);
                    SceneSpriteDisplay SpriteDisplay = new SceneSpriteDisplay(Animator, SourceImage, SpriteLoopsMovement);
                    Segment.SpriteDisplays.Add(SpriteDisplay);

                    // Each omitted phase attribute inherits the previous phase's value, and the
                    // first phase falls back to fixed defaults. For example, a first phase with
                    // StartingX="10" followed by one without StartingX keeps x at 10.
                    SceneSpriteDisplayPhase PrevPhase = null;
                    foreach (XmlElement PhaseElement in SpriteDisplayElement.GetElementsByTagName("Phase")) {
                        // A missing duration gives a zero-length phase; durations are not
                        // inherited.
                        float Duration = GetAttributeAsInt(PhaseElement, "DurationInMilliseconds", 0) / 1000f;
                        ZenmevelPoint StartingLocation;
                        StartingLocation.X = GetAttributeAsInt(PhaseElement, "StartingX", (PrevPhase == null ? 0 : PrevPhase.StartingLocation.X));
                        StartingLocation.Y = GetAttributeAsInt(PhaseElement, "StartingY", (PrevPhase == null ? 0 : PrevPhase.StartingLocation.Y));
                        SceneSpriteMovementType MovementType = GetAttributeAsEnum<SceneSpriteMovementType>(PhaseElement, "MovementType", (PrevPhase == null ? SceneSpriteMovementType.STRAIGHT_LINE : PrevPhase.MovementType));
                        int SpecialMovementMaximumMagnitude = GetAttributeAsInt(PhaseElement, "SpecialMovementMaximumMagnitude", (PrevPhase == null ? 0 : PrevPhase.SpecialMovementMaximumMagnitude));
                        // Percentages are stored as fractions. An inherited value is turned back
                        // into a percent by rounding, so 0.5 becomes 50 and then 0.5 again.
                        float StartingAlpha = GetAttributeAsInt(PhaseElement, "StartingAlphaPercent", (PrevPhase == null ? 100 : Mathf.RoundToInt(PrevPhase.StartingAlpha*100))) / 100f;
                        float StartingRotationDegrees = GetAttributeAsInt(PhaseElement, "StartingRotationDegrees", (PrevPhase == null ? 0 : Mathf.RoundToInt(PrevPhase.StartingRotationDegrees)));
                        AnchorLocation RotationAnchorType = GetAttributeAsEnum<AnchorLocation>(PhaseElement, "RotationAnchorType", (PrevPhase == null ? AnchorLocation.Center : PrevPhase.RotationAnchorType));
                        float StartingHorizontalScale = GetAttributeAsInt(PhaseElement, "StartingHorizontalScalePercent", (PrevPhase == null ? 100 : Mathf.RoundToInt(PrevPhase.StartingHorizontalScale*100))) / 100f;
                        float StartingVerticalScale = GetAttributeAsInt(PhaseElement, "StartingVerticalScalePercent", (PrevPhase == null ? 100 : Mathf.RoundToInt(PrevPhase.StartingVerticalScale*100))) / 100f;
                        bool FlipHorizontally = GetAttributeAsBool(PhaseElement, "FlipHorizontally", (PrevPhase != null && PrevPhase.FlipHorizontally));
                        bool FlipVertically = GetAttributeAsBool(PhaseElement, "FlipVertically", (PrevPhase != null && PrevPhase.FlipVertically));
                        int StartingUVWidth = GetAttributeAsInt(PhaseElement, "StartingUVWidth", (PrevPhase == null ? 0 : PrevPhase.StartingUVWidth));
                        int StartingUVHeight = GetAttributeAsInt(PhaseElement, "StartingUVHeight", (PrevPhase == null ? 0 : PrevPhase.StartingUVHeight));
                        ZenmevelPoint StartingUV;
                        StartingUV.X = GetAttributeAsInt(PhaseElement, "StartingU", (PrevPhase == null ? 0 : PrevPhase.StartingUV.X));
                        StartingUV.Y = GetAttributeAsInt(PhaseElement, "StartingV", (PrevPhase == null ? 0 : PrevPhase.StartingUV.Y));
                        SceneSpriteDisplayPhase Phase = new SceneSpriteDisplayPhase(Duration, StartingLocation, MovementType, SpecialMovementMaximumMagnitude, StartingAlpha, 
                                            StartingRotationDegrees, RotationAnchorType, StartingHorizontalScale, StartingVerticalScale, FlipHorizontally, 
                                            FlipVertically, StartingUVWidth, StartingUVHeight, StartingUV);
                        SpriteDisplay.Phases.Add(Phase);
                        PrevPhase = Phase;
                    }
                }
            } catch (Exception e) {
                Cutscene.LogError("Error loading scene: " + FileName + Environment.NewLine + e);
            }
        }

        // Returned even if every segment failed; a scene with no segments ends as soon as it is
        // started.
        return Scene;

    }

	/// <summary>
	/// Appends points laid out as a triangular pile without clearing either list. Row n holds n
	/// points, and each new row starts half a spacing further left and one spacing further along Y.
	/// For 4 points at distance 10, this gives (0,0); (-5,10), (5,10); (-10,20). Each point gets a
	/// random rotation from PermanentRandom, and an odd distance halves by integer division, so 5
	/// gives 2.
	/// </summary>
	private void FillListsWithOffsetsAndRotationsForPlushies(List<ZenmevelPoint> OffsetListToFill, List<int> RotationListToFill, int PointsDesired, int DesiredDistanceBetweenPoints) {
        if (!(PointsDesired > 0)) return;
        int Remaining = PointsDesired;
        int HalfDistance = DesiredDistanceBetweenPoints/2;
        int PilesTall = 0;
        int CurOffsetVertical = 0;
        int CurOffsetHorizontal = 0;
        while (Remaining > 0) {
            PilesTall++;
            for (int i=0;i<PilesTall;i++) {
                OffsetListToFill.Add(ZenmevelPoint.Create(CurOffsetHorizontal + i*DesiredDistanceBetweenPoints, CurOffsetVertical*DesiredDistanceBetweenPoints));
                RotationListToFill.Add(Configuration.PermanentRandom.Next(0,360));
                Remaining--;
                if (!(Remaining > 0)) return;
            }
            CurOffsetVertical++;
            CurOffsetHorizontal -= HalfDistance;
        }
    }

    /// <summary>
    /// Loads from disk each time rather than reusing the Dictionary entry; a failed load leaves
    /// nothing started.
    /// </summary>
    public static void StartTestCutscene() {
        Cutscene.CurrentScene = Cutscene.Load("Testing");
        if (Cutscene.CurrentScene != null)
            Cutscene.CurrentScene.Start();
    }
    public static void StartCutscene(string Name) {
        Cutscene.CurrentScene = Cutscene.Load(Name);
        if (Cutscene.CurrentScene != null)
            Cutscene.CurrentScene.Start();
    }
    public static void ProcessSimForCurrentCutscene() {
        if (Cutscene.CurrentScene != null)
            Cutscene.CurrentScene.DoFixedTimingUpdates();
    }
    /// <summary>
    /// Text is submitted before sprites; the draw layers passed to the renderer decide the final
    /// stacking.
    /// </summary>
    public static void DrawCutscene(UnityRenderer R) {
        if (Cutscene.CurrentScene != null) {
            Cutscene.CurrentScene.RenderGUI(R);
            Cutscene.CurrentScene.RenderFromInTheme(R);
        }
    }
    public static void RecalculateThemeShouldUseStaticBackground() {
        if (Cutscene.CurrentScene == null)
            Cutscene.ThemeShouldUseStaticBackground = true;
        else
            Cutscene.ThemeShouldUseStaticBackground = false;
    }

    /// <summary>
    /// Samples every sprite's phase values at the segment clock. A transitioning sprite moves
    /// toward its target by GetAverageSpeed per call on each axis and snaps when it is within one
    /// step. For example, x at 100, target 130 and speed 12 give 112, 124, then 130.
    /// </summary>
    public void RenderFromInTheme(UnityRenderer R) {
        this.HasRenderedYet = true;

        if (this.CurrentSegmentIndex < this.Segments.Count) {
            Cutscene.RenderedAnySceneLastFrame = true;
            SceneSegment Segment = this.Segments[this.CurrentSegmentIndex];
            foreach (SceneSpriteDisplay SpriteDisplay in Segment.SpriteDisplays) {
                SpriteDisplay.SetAnimationIfAny();
                Vector2 Anchor = SpriteDisplay.GetPosition(this.CurrentSecondWithinSegment);
                if (SpriteDisplay.InTransition) {
                    float DiffX = Anchor.x - SpriteDisplay.TransitionalCoordinates.x;
                    float DiffY = Anchor.y - SpriteDisplay.TransitionalCoordinates.y;
                    float Speed = SpriteDisplay.GetAverageSpeed(this.CurrentSecondWithinSegment);
                    if (DiffX < 0) {
                        if (-DiffX < Speed)
                            SpriteDisplay.TransitionalCoordinates.x = Anchor.x;
                        else
                            SpriteDisplay.TransitionalCoordinates.x -= Speed;
                    } else if (DiffX > 0) {
                        if (DiffX < Speed)
                            SpriteDisplay.TransitionalCoordinates.x = Anchor.x;
                        else
                            SpriteDisplay.TransitionalCoordinates.x += Speed;
                    }
                    if (DiffY < 0) {
                        if (-DiffY < Speed)
                            SpriteDisplay.TransitionalCoordinates.y = Anchor.y;
                        else
                            SpriteDisplay.TransitionalCoordinates.y -= Speed;
                    } else if (DiffY > 0) {
                        if (DiffY < Speed)
                            SpriteDisplay.TransitionalCoordinates.y = Anchor.y;
                        else
                            SpriteDisplay.TransitionalCoordinates.y += Speed;
                    }

                    // The transition ends only when both axes equal the target; because the target
                    // can keep moving, the sprite chases it until it catches up.
                    if (SpriteDisplay.TransitionalCoordinates.x == Anchor.x && SpriteDisplay.TransitionalCoordinates.y == Anchor.y)
                        SpriteDisplay.InTransition = false;
                    Anchor = SpriteDisplay.TransitionalCoordinates;
                }
                // Recorded so that a sprite in the next segment can start its transition from
                // here.
                SpriteDisplay.LastCoordinatesDrawnAt = Anchor;
                float Alpha = SpriteDisplay.GetAlpha(this.CurrentSecondWithinSegment);
                float Rotation = SpriteDisplay.GetRotation(this.CurrentSecondWithinSegment);
                AnchorLocation RotationAnchor = SpriteDisplay.GetRotationAnchor(this.CurrentSecondWithinSegment);
                bool FlipHorizontally = SpriteDisplay.GetFlipHorizontally(this.CurrentSecondWithinSegment);
                bool FlipVertically = SpriteDisplay.GetFlipVertically(this.CurrentSecondWithinSegment);
                float ScaleHorizontally = SpriteDisplay.GetHorizontalScale(this.CurrentSecondWithinSegment);
                float ScaleVertically = SpriteDisplay.GetVerticalScale(this.CurrentSecondWithinSegment);
                float UVWidth = SpriteDisplay.GetUVWidth(this.CurrentSecondWithinSegment);
                float UVHeigth = SpriteDisplay.GetUVHeight(this.CurrentSecondWithinSegment);
                Vector2 UVOffset = SpriteDisplay.GetUVOffset(this.CurrentSecondWithinSegment);

                // A nonzero UV size selects extended tiling; otherwise, a flip or a UV offset
                // selects basic UV handling, and plain sprites use none.
                UVUseType UVUse = UVUseType.None;
                if (UVWidth != 0 || UVHeigth != 0) {
                    UVUse = UVUseType.ExtendedTiled;
                } else if (FlipHorizontally || FlipVertically || UVOffset.x != 0 || UVOffset.y != 0) {
                    UVUse = UVUseType.Basic;
                }
                
                // The position has the game-unit offset added and is rounded to whole pixels.
                R.DrawImage(SpriteDisplay.CurrentImage, 
                            Mathf.RoundToInt(Anchor.x + Game.Instance.GameUnitsOffsetX), 
                            Mathf.RoundToInt(Anchor.y + Game.Instance.GameUnitsOffsetY), 
                            ColorMath.FromAlphaAndColor(ColorMath.White, Alpha), 
                            ShaderType.Normal, 
                            Rotation,
                            0,
                            ScaleHorizontally, 
                            ScaleVertically,
                            FlipHorizontally,
                            FlipVertically,
                            UVOffset.x,
                            UVOffset.y,
                            UVWidth,
                            UVHeigth,
                            false,
                            UVUse,
                            DrawFrom.UpperLeftScreen,
                            RotationAnchor,
                            ZenmevelPoint.ZeroZeroPoint,
                            null,
                            TileType.XY,
                            FadeType.None,
                            DrawLayer.CutsceneGraphicsUnsorted);
            }
        }
    }
    public void RenderGUI(UnityRenderer R) {
        if (this.CurrentSegmentIndex < this.Segments.Count) {
            SceneSegment Segment = this.Segments[this.CurrentSegmentIndex];
            foreach (SceneTextDisplay TextDisplay in Segment.TextDisplays) {
                TextDisplay.Render(R);
            }
        }
    }
    public void ClearTransitionalData()
    {
        foreach (SceneSegment Segment in this.Segments)
            Segment.ClearTransitionalData();
    }

    /// <summary>
    /// Rebuilds all static collections from the Scenes folder. A missing folder leaves them empty,
    /// and files that fail to load are skipped. The dictionary is assigned by index, so a repeated
    /// name replaces the earlier entry instead of throwing.
    /// </summary>
    public static void ResetInstanceCollections() {
        Cutscene.Dictionary.Clear();
        Cutscene.List.Clear();
        Cutscene.ListOfNames.Clear();
        Cutscene.DefaultPlushyPileScene = null;
        Cutscene.DefaultCreditsScene = null;

        string SceneDirectory = "Scenes/";
        string Directory = Configuration.CurrentDirectory + SceneDirectory;
        if (!System.IO.Directory.Exists(Directory))
            return;

        string[] FilePaths = System.IO.Directory.GetFiles(Directory, "*.xml");
        Cutscene Scene;
        foreach (string FilePath in FilePaths) {
            Scene = Cutscene.Load(System.IO.Path.GetFileNameWithoutExtension(FilePath));
            if (Scene == null)
                continue;
            Cutscene.List.Add(Scene);
            Cutscene.ListOfNames.Add(Scene.FileName);
            Cutscene.Dictionary[Scene.FileName] = Scene;

            if (Scene.FileName.StartsWith("DefaultPlushyPileScene"))
                Cutscene.DefaultPlushyPileScene = Scene;
            else if (Scene.FileName.StartsWith("DefaultCreditsScene"))
                Cutscene.DefaultCreditsScene = Scene;
        }
    }
    
    public static GameImage LoadImageRaw(string TextureLookupName, int SideLength, TextureWrapMode WrapMode) {
        return Game.Instance.LoadImage(TextureLookupName, SideLength, CompressionType.None, WrapMode);
    }

    /// <summary>
    /// Shows the message in light red in the GUI and also writes it to the debug log.
    /// </summary>
    public static void LogError(string Text) {
        ZenmevelGUIManager.Instance.AddLocalMessage(Text, ColorMath.LightRed);
        ZenmevelDebugging.ZenmevelDebugLog(Text, Verbosity.Silent);
    }

    /// <summary>
    /// Only the exact lowercase strings "true" and "false" are recognised; values such as "True" or
    /// "1" fall back to the default.
    /// </summary>
    private static bool GetAttributeAsBool(XmlElement Element, string AttributeName, bool DefaultValue) {
        if (Element.HasAttribute(AttributeName)) {
            if (Element.GetAttribute(AttributeName) == "false")
                return false;
            if (Element.GetAttribute(AttributeName) == "true")
                return true;
        }
        return DefaultValue;
    }
    /// <summary>
    /// An attribute that is present but empty returns an empty string, not the default.
    /// </summary>
    private static string GetAttributeAsString(XmlElement Element, string AttributeName, string DefaultValue) {
        if (Element.HasAttribute(AttributeName))
            return Element.GetAttribute(AttributeName);
        return DefaultValue;
    }
    /// <summary>
    /// An unparsable value such as "12px" falls back to the default.
    /// </summary>
    private static int GetAttributeAsInt(XmlElement Element, string AttributeName, int DefaultValue) {
        if (Element.HasAttribute(AttributeName)) {
            int Result;
            if (int.TryParse(Element.GetAttribute(AttributeName), out Result))
                return Result;
        }
        return DefaultValue;
    }
    /// <summary>
    /// Unlike the other readers, this one throws on an unknown name instead of using the default.
    /// </summary>
    private static T GetAttributeAsEnum<T>(XmlElement Element, string AttributeName, T DefaultValue) {
        if (Element.HasAttribute(AttributeName)) {
            return (T)Enum.Parse(typeof(T), Element.GetAttribute(AttributeName));
        }
        return DefaultValue;
    }
}
