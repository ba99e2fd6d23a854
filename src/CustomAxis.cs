/*
 * Turns raw Unity input axes into directional half-axes that key binds can use.
 * CustomAxisInternalData keeps one sampled Unity axis per CustomAxisInternal value, and
 * CheckAllAxes moves each reading into PriorValue before taking a new one. CustomAxisData pairs
 * each CustomAxis with one of those samples and a sign flag, so opposite directions share one
 * reading. Both classes store instances in static Lookup arrays indexed by enum value;
 * CustomAxisInternalData.Initialize must run first, since the CustomAxisData constructor copies
 * its entry from that table. Binds then query a CustomAxisData through CheckStatusForKeyBind or
 * GetIsCurrentlyActivated.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// One directional half of an input axis; the threshold tests below read the shared sample in
/// InternalAxisData and accept only values on the side picked by AxisGreaterThan0.
/// </summary>
public class CustomAxisData
{
    /// <summary>
    /// Which CustomAxis this instance describes; also its index in Lookup after Initialize.
    /// </summary>
    public CustomAxis Type;

    /// <summary>
    /// Localized long and very short labels, filled once in the constructor, so they keep the
    /// language that was current when Initialize ran.
    /// </summary>
    private string Name = "";
    private string VeryShortName = "";

    /// <summary>
    /// Shared sample: Left and Right of one stick, for example, point at the same
    /// CustomAxisInternalData entry. Stays null if CustomAxisInternalData.Initialize has not filled
    /// the table yet, and every query then returns early.
    /// </summary>
    public CustomAxisInternalData InternalAxisData = null;
    /// <summary>
    /// True means this half fires on values above the threshold; false means below its negation. In
    /// the constructor Right, Down and Positive cases set it, while Left, Up and Negative cases
    /// leave it false.
    /// </summary>
    public bool AxisGreaterThan0 = false;
    /// <summary>
    /// Set only for the two scroll wheel halves; when the cursor is outside the game window both
    /// query methods treat them as inactive.
    /// </summary>
    private bool ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = false;
    /// <summary>
    /// One entry per CustomAxis value, filled by Initialize; entries are null until then, which the
    /// static CheckStatusForKeyBind tolerates.
    /// </summary>
    static public CustomAxisData[] Lookup = new CustomAxisData[(int)CustomAxis.MAX];

    /// <summary>
    /// Chooses the shared internal axis and direction for Type, then links the sample entry and
    /// loads localized labels. Requires Language.Current to be set.
    /// </summary>
    public CustomAxisData( CustomAxis Type )
    {
        this.Type = Type;

        // Stays None for CustomAxis.None and for any unhandled value, which links to the None
        // sample; that entry has an empty name, is never read, and so stays at 0 and never passes
        // a non-negative threshold.
        CustomAxisInternal InternalAxis = CustomAxisInternal.None;
        switch ( this.Type )
        {
            // Each pair of cases maps two opposite directions to one internal axis; for example
            // LeftGamepad1 and RightGamepad1 both use HorizontalG1, and only Right sets
            // AxisGreaterThan0, so a reading of 0.7 activates Right and -0.7 activates Left.
            case CustomAxis.LeftGamepad1:
                InternalAxis = CustomAxisInternal.HorizontalG1;
                break;
            case CustomAxis.RightGamepad1:
                InternalAxis = CustomAxisInternal.HorizontalG1;
                AxisGreaterThan0 = true;
                break;

            // Up is the negative side and Down the positive side of the vertical axis.
            case CustomAxis.UpGamepad1:
                InternalAxis = CustomAxisInternal.VerticalG1;
                break;
            case CustomAxis.DownGamepad1:
                InternalAxis = CustomAxisInternal.VerticalG1;
                AxisGreaterThan0 = true;
                break;

            // For the 3rd to 8th axes the Positive member takes values above the threshold and the
            // Negative member values below its negation.
            case CustomAxis.Positive3rdGamepad1:
                InternalAxis = CustomAxisInternal.a3rdG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative3rdGamepad1:
                InternalAxis = CustomAxisInternal.a3rdG1;
                break;

            case CustomAxis.Positive4thGamepad1:
                InternalAxis = CustomAxisInternal.a4thG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative4thGamepad1:
                InternalAxis = CustomAxisInternal.a4thG1;
                break;

            case CustomAxis.Positive5thGamepad1:
                InternalAxis = CustomAxisInternal.a5thG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative5thGamepad1:
                InternalAxis = CustomAxisInternal.a5thG1;
                break;

            case CustomAxis.Positive6thGamepad1:
                InternalAxis = CustomAxisInternal.a6thG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative6thGamepad1:
                InternalAxis = CustomAxisInternal.a6thG1;
                break;

            case CustomAxis.Positive7thGamepad1:
                InternalAxis = CustomAxisInternal.a7thG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative7thGamepad1:
                InternalAxis = CustomAxisInternal.a7thG1;
                break;

            case CustomAxis.Positive8thGamepad1:
                InternalAxis = CustomAxisInternal.a8thG1;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative8thGamepad1:
                InternalAxis = CustomAxisInternal.a8thG1;
                break;

                
            // Gamepad 2 repeats the gamepad 1 layout against its own G2 internal axes.
            case CustomAxis.LeftGamepad2:
                InternalAxis = CustomAxisInternal.HorizontalG2;
                break;
            case CustomAxis.RightGamepad2:
                InternalAxis = CustomAxisInternal.HorizontalG2;
                AxisGreaterThan0 = true;
                break;

            case CustomAxis.UpGamepad2:
                InternalAxis = CustomAxisInternal.VerticalG2;
                break;
            case CustomAxis.DownGamepad2:
                InternalAxis = CustomAxisInternal.VerticalG2;
                AxisGreaterThan0 = true;
                break;

            case CustomAxis.Positive3rdGamepad2:
                InternalAxis = CustomAxisInternal.a3rdG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative3rdGamepad2:
                InternalAxis = CustomAxisInternal.a3rdG2;
                break;

            case CustomAxis.Positive4thGamepad2:
                InternalAxis = CustomAxisInternal.a4thG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative4thGamepad2:
                InternalAxis = CustomAxisInternal.a4thG2;
                break;

            case CustomAxis.Positive5thGamepad2:
                InternalAxis = CustomAxisInternal.a5thG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative5thGamepad2:
                InternalAxis = CustomAxisInternal.a5thG2;
                break;

            case CustomAxis.Positive6thGamepad2:
                InternalAxis = CustomAxisInternal.a6thG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative6thGamepad2:
                InternalAxis = CustomAxisInternal.a6thG2;
                break;

            case CustomAxis.Positive7thGamepad2:
                InternalAxis = CustomAxisInternal.a7thG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative7thGamepad2:
                InternalAxis = CustomAxisInternal.a7thG2;
                break;

            case CustomAxis.Positive8thGamepad2:
                InternalAxis = CustomAxisInternal.a8thG2;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative8thGamepad2:
                InternalAxis = CustomAxisInternal.a8thG2;
                break;



         
            // Gamepad 3 repeats the same layout against the G3 internal axes.
            case CustomAxis.LeftGamepad3:
                InternalAxis = CustomAxisInternal.HorizontalG3;
                break;
            case CustomAxis.RightGamepad3:
                InternalAxis = CustomAxisInternal.HorizontalG3;
                AxisGreaterThan0 = true;
                break;

            case CustomAxis.UpGamepad3:
                InternalAxis = CustomAxisInternal.VerticalG3;
                break;
            case CustomAxis.DownGamepad3:
                InternalAxis = CustomAxisInternal.VerticalG3;
                AxisGreaterThan0 = true;
                break;

            case CustomAxis.Positive3rdGamepad3:
                InternalAxis = CustomAxisInternal.a3rdG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative3rdGamepad3:
                InternalAxis = CustomAxisInternal.a3rdG3;
                break;

            case CustomAxis.Positive4thGamepad3:
                InternalAxis = CustomAxisInternal.a4thG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative4thGamepad3:
                InternalAxis = CustomAxisInternal.a4thG3;
                break;

            case CustomAxis.Positive5thGamepad3:
                InternalAxis = CustomAxisInternal.a5thG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative5thGamepad3:
                InternalAxis = CustomAxisInternal.a5thG3;
                break;

            case CustomAxis.Positive6thGamepad3:
                InternalAxis = CustomAxisInternal.a6thG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative6thGamepad3:
                InternalAxis = CustomAxisInternal.a6thG3;
                break;

            case CustomAxis.Positive7thGamepad3:
                InternalAxis = CustomAxisInternal.a7thG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative7thGamepad3:
                InternalAxis = CustomAxisInternal.a7thG3;
                break;

            case CustomAxis.Positive8thGamepad3:
                InternalAxis = CustomAxisInternal.a8thG3;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative8thGamepad3:
                InternalAxis = CustomAxisInternal.a8thG3;
                break;


            // Both scroll wheel halves share one internal axis, up being the positive side, and
            // they are the only halves ignored while the cursor is outside the game window.
            case CustomAxis.ScrollwheelUp:
                InternalAxis = CustomAxisInternal.Scrollwheel;
                AxisGreaterThan0 = true;
                ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true;
                break;
            case CustomAxis.ScrollwheelDown:
                InternalAxis = CustomAxisInternal.Scrollwheel;
                ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true;
                break;

            case CustomAxis.None:
                         break;
            // An unhandled CustomAxis is reported to the developer but still gets an object,
            // linked to the None sample, so it stays inert.
            default:
                ZenmevelDebugging.TellTheDeveloper("Missing CustomAxisData initialization for " + this.Type);
                break;
        }

        // Indexes the internal table by the chosen enum; if that table has not been initialized
        // the entry is null and this axis stays inert.
        this.InternalAxisData = CustomAxisInternalData.Lookup[(int)InternalAxis];
        // Labels come from localization keys built from the enum name, such as
        // CustomAxis_Name_LeftGamepad1 and CustomAxis_VeryShortName_LeftGamepad1.
        this.Name = Language.Current.GetValue( "CustomAxis_Name_" + this.Type.ToString() );
        this.VeryShortName = Language.Current.GetValue( "CustomAxis_VeryShortName_" + this.Type.ToString());
    }

    /// <summary>
    /// Returns the label for this axis: ResponseType.Normal gets the long form, any other response
    /// type the short form. In Xbox 360 label mode fixed English names replace the localized ones
    /// for most gamepad axes.
    /// </summary>
    public string GetName(ResponseType ResponseType)
    {
        // Only the cases listed here are overridden; the 8th axes, the scroll wheel and None fall
        // through to the localized labels below.
        if (InputBindings.IsCurrentlyXBox360LabelMode)
        {
            switch (this.Type)
            {
                case CustomAxis.LeftGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Left G1";
                    else return "A1 Left G1";
                case CustomAxis.RightGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Right G1";
                    else return "A1 Right G1";
                case CustomAxis.UpGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Up G1";
                    else return "A1 Up G1";
                case CustomAxis.DownGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Down G1";
                    else return "A1 Down G1";
                // In this mode Positive3rd is labeled LT and Negative3rd RT, while Positive4th is
                // Analog 2 Right and Positive5th Analog 2 Down.
                case CustomAxis.Positive3rdGamepad1:
                    if (ResponseType == ResponseType.Normal) return "XBOX LT G1";
                    else return "LT G1";
                case CustomAxis.Negative3rdGamepad1:
                    if (ResponseType == ResponseType.Normal) return "XBOX RT G1";
                    else return "RT G1";
                case CustomAxis.Positive4thGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Right G1";
                    else return "A2 Right G1";
                case CustomAxis.Negative4thGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Left G1";
                    else return "A2 Left G1";
                case CustomAxis.Positive5thGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Down G1";
                    else return "A2 Down G1";
                case CustomAxis.Negative5thGamepad1:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Up G1";
                    else return "A2 Up G1";
                // The 6th and 7th axes return the same label for every response type.
                case CustomAxis.Positive6thGamepad1:
                    return "Right G1";
                case CustomAxis.Negative6thGamepad1:
                    return "Left G1";
                case CustomAxis.Positive7thGamepad1:
                    return "Up G1";
                case CustomAxis.Negative7thGamepad1:
                    return "Down G1";




                // Gamepads 2 and 3 use the same labels with their own suffix.
                case CustomAxis.LeftGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Left G2";
                    else return "A1 Left G2";
                case CustomAxis.RightGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Right G2";
                    else return "A1 Right G2";
                case CustomAxis.UpGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Up G2";
                    else return "A1 Up G2";
                case CustomAxis.DownGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Down G2";
                    else return "A1 Down G2";
                case CustomAxis.Positive3rdGamepad2:
                    if (ResponseType == ResponseType.Normal) return "XBOX LT G2";
                    else return "LT G2";
                case CustomAxis.Negative3rdGamepad2:
                    if (ResponseType == ResponseType.Normal) return "XBOX RT G2";
                    else return "RT G2";
                case CustomAxis.Positive4thGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Right G2";
                    else return "A2 Right G2";
                case CustomAxis.Negative4thGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Left G2";
                    else return "A2 Left G2";
                case CustomAxis.Positive5thGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Down G2";
                    else return "A2 Down G2";
                case CustomAxis.Negative5thGamepad2:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Up G2";
                    else return "A2 Up G2";
                case CustomAxis.Positive6thGamepad2:
                    return "Right G2";
                case CustomAxis.Negative6thGamepad2:
                    return "Left G2";
                case CustomAxis.Positive7thGamepad2:
                    return "Up G2";
                case CustomAxis.Negative7thGamepad2:
                    return "Down G2";



                case CustomAxis.LeftGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Left G3";
                    else return "A1 Left G3";
                case CustomAxis.RightGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Right G3";
                    else return "A1 Right G3";
                case CustomAxis.UpGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Up G3";
                    else return "A1 Up G3";
                case CustomAxis.DownGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 1 Down G3";
                    else return "A1 Down G3";
                case CustomAxis.Positive3rdGamepad3:
                    if (ResponseType == ResponseType.Normal) return "XBOX LT G3";
                    else return "LT G3";
                case CustomAxis.Negative3rdGamepad3:
                    if (ResponseType == ResponseType.Normal) return "XBOX RT G3";
                    else return "RT G3";
                case CustomAxis.Positive4thGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Right G3";
                    else return "A2 Right G3";
                case CustomAxis.Negative4thGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Left G3";
                    else return "A2 Left G3";
                case CustomAxis.Positive5thGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Down G3";
                    else return "A2 Down G3";
                case CustomAxis.Negative5thGamepad3:
                    if (ResponseType == ResponseType.Normal) return "Analog 2 Up G3";
                    else return "A2 Up G3";
                case CustomAxis.Positive6thGamepad3:
                    return "Right G3";
                case CustomAxis.Negative6thGamepad3:
                    return "Left G3";
                case CustomAxis.Positive7thGamepad3:
                    return "Up G3";
                case CustomAxis.Negative7thGamepad3:
                    return "Down G3";
            }
        }
        // Fallback for non-Xbox mode and for any axis without a fixed label.
        if ( ResponseType == ResponseType.Normal ) return this.Name;
        return this.VeryShortName;
    }

    /// <summary>
    /// Entry point by enum value: looks up the shared instance and forwards the bind, doing nothing
    /// for out-of-range values or before Initialize has filled the table.
    /// </summary>
    public static void CheckStatusForKeyBind( CustomAxis Type, KeyBind Bind, int AxisNoiseCancelingIndex )
    {
        // Rejects None, anything below it and MAX or beyond, so the index stays within Lookup.
        if ( Type <= CustomAxis.None || Type >= CustomAxis.MAX ) return;
        if ( CustomAxisData.Lookup == null ) return;
        CustomAxisData Data = CustomAxisData.Lookup[(int)Type];
        // Entries are null until Initialize has run.
        if ( Data != null ) Data.CheckStatusForKeyBind( Bind, AxisNoiseCancelingIndex );
    }
    /// <summary>
    /// Reports this bind to Game when the sampled axis is past the noise threshold on this half's
    /// side. The threshold is AxisNoiseCancelingIndex times 0.05, so index 4 needs a magnitude
    /// above 0.2 and index 0 accepts any nonzero reading in the right direction.
    /// </summary>
    public void CheckStatusForKeyBind( KeyBind Bind, int AxisNoiseCancelingIndex )
    {
        // No linked sample means nothing to test.
        if ( this.InternalAxisData == null ) return;
        // Scroll wheel halves are skipped entirely while the cursor is outside the window, so no
        // key-down is logged for them.
        if (this.ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow && !Game.Instance.GetIsMouseCursorInsideGameWindow()) return;
        
        float AxisValueRequired = AxisNoiseCancelingIndex * 0.05f;
        // Direction test: a positive half ignores negative readings however large, and a negative
        // half ignores positive ones.
        if ( this.InternalAxisData.CurrentValue > AxisValueRequired
          && this.AxisGreaterThan0 )
        {
            // Rising edge: OnKeyDownFirst fires only when the previous sample was still inside the
            // threshold. With a threshold of 0.2, samples of 0.1 then 0.5 fire it once; a
            // following 0.6 only logs. The test uses the two latest CheckAxis samples, so calling
            // this again before the next sample repeats the first-press call.
            if ( this.InternalAxisData.PriorValue <= AxisValueRequired )
                Game.Instance.OnKeyDownFirst( Bind, InputSource.Gamepad );
            // Logged on every call while held, with the reading as magnitude.
            Game.Instance.LogKeyDown(Bind, InputSource.Gamepad, this.InternalAxisData.CurrentValue);
        }
        else if ( this.InternalAxisData.CurrentValue < -AxisValueRequired
               && !this.AxisGreaterThan0 )
        {
            // Same rising-edge test mirrored for the negative side.
            if ( this.InternalAxisData.PriorValue >= -AxisValueRequired )
                Game.Instance.OnKeyDownFirst( Bind, InputSource.Gamepad );
            // Negated so the logged magnitude is positive; a reading of -0.5 is logged as 0.5.
            Game.Instance.LogKeyDown(Bind, InputSource.Gamepad, -this.InternalAxisData.CurrentValue);
        }
    }
    
    /// <summary>
    /// Polling form of the same test, but AxisNoiseCanceling is the raw threshold itself rather
    /// than an index scaled by 0.05, and nothing is reported to Game.
    /// </summary>
    public bool GetIsCurrentlyActivated(float AxisNoiseCanceling)
    {
        if (this.InternalAxisData == null) return false;
        if (this.ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow && !Game.Instance.GetIsMouseCursorInsideGameWindow()) return false;
        // Strict comparisons: a reading exactly equal to the threshold does not count.
        if (this.InternalAxisData.CurrentValue > AxisNoiseCanceling
          && this.AxisGreaterThan0) return true;
        if (this.InternalAxisData.CurrentValue < -AxisNoiseCanceling
               && !this.AxisGreaterThan0) return true;
        return false;

    }

    /// <summary>
    /// Builds one instance per CustomAxis, including None, and stores it at its enum index. Call
    /// after CustomAxisInternalData.Initialize; calling again replaces every entry and reloads the
    /// labels.
    /// </summary>
    public static void Initialize()
    {
        for (CustomAxis i = CustomAxis.None; i < CustomAxis.MAX; i++)
        {
            CustomAxisData CustomAxisData = new CustomAxisData(i);
            CustomAxisData.Lookup[(int)i] = CustomAxisData;
        }
    }
}

/// <summary>
/// One raw Unity input axis together with its last two samples; several CustomAxisData halves can
/// read the same instance.
/// </summary>
public class CustomAxisInternalData
{
    public CustomAxisInternal Type;

    /// <summary>
    /// The Unity input axis name passed to Input.GetAxis; empty means the entry is never sampled.
    /// </summary>
    public string InternalAxisName = "";
    /// <summary>
    /// Previous and latest readings, both updated only by CheckAxis; comparing them gives the
    /// rising-edge test in CustomAxisData.
    /// </summary>
    public float PriorValue = 0;
    public float CurrentValue = 0;
    /// <summary>
    /// One entry per CustomAxisInternal value, indexed by its int value and filled by Initialize.
    /// </summary>
    static public CustomAxisInternalData[] Lookup = new CustomAxisInternalData[(int)CustomAxis.MAX];

    /// <summary>
    /// Assigns the Unity axis name for Type; the names must match axes defined in the project's
    /// Unity input settings, since Input.GetAxis rejects unknown names.
    /// </summary>
    public CustomAxisInternalData( CustomAxisInternal Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            case CustomAxisInternal.HorizontalG1:
                InternalAxisName = "Horizontal G1";
                break;
            case CustomAxisInternal.VerticalG1:
                InternalAxisName = "Vertical G1";
                break;
            case CustomAxisInternal.a3rdG1:
                InternalAxisName = "3rd Gamepad Axis G1";
                break;
            case CustomAxisInternal.a4thG1:
                InternalAxisName = "4th Gamepad Axis G1";
                break;
            case CustomAxisInternal.a5thG1:
                InternalAxisName = "5th Gamepad Axis G1";
                break;
            case CustomAxisInternal.a6thG1:
                InternalAxisName = "6th Gamepad Axis G1";
                break;
            case CustomAxisInternal.a7thG1:
                InternalAxisName = "7th Gamepad Axis G1";
                break;
            case CustomAxisInternal.a8thG1:
                InternalAxisName = "8th Gamepad Axis G1";
                break;
            case CustomAxisInternal.Scrollwheel:
                InternalAxisName = "Scrollwheel";
                break;




            case CustomAxisInternal.HorizontalG2:
                InternalAxisName = "Horizontal G2";
                break;
            case CustomAxisInternal.VerticalG2:
                InternalAxisName = "Vertical G2";
                break;
            case CustomAxisInternal.a3rdG2:
                InternalAxisName = "3rd Gamepad Axis G2";
                break;
            case CustomAxisInternal.a4thG2:
                InternalAxisName = "4th Gamepad Axis G2";
                break;
            case CustomAxisInternal.a5thG2:
                InternalAxisName = "5th Gamepad Axis G2";
                break;
            case CustomAxisInternal.a6thG2:
                InternalAxisName = "6th Gamepad Axis G2";
                break;
            case CustomAxisInternal.a7thG2:
                InternalAxisName = "7th Gamepad Axis G2";
                break;
            case CustomAxisInternal.a8thG2:
                InternalAxisName = "8th Gamepad Axis G2";
                break;



                
            case CustomAxisInternal.HorizontalG3:
                InternalAxisName = "Horizontal G3";
                break;
            case CustomAxisInternal.VerticalG3:
                InternalAxisName = "Vertical G3";
                break;
            case CustomAxisInternal.a3rdG3:
                InternalAxisName = "3rd Gamepad Axis G3";
                break;
            case CustomAxisInternal.a4thG3:
                InternalAxisName = "4th Gamepad Axis G3";
                break;
            case CustomAxisInternal.a5thG3:
                InternalAxisName = "5th Gamepad Axis G3";
                break;
            case CustomAxisInternal.a6thG3:
                InternalAxisName = "6th Gamepad Axis G3";
                break;
            case CustomAxisInternal.a7thG3:
                InternalAxisName = "7th Gamepad Axis G3";
                break;
            case CustomAxisInternal.a8thG3:
                InternalAxisName = "8th Gamepad Axis G3";
                break;
            // None keeps an empty name, which CheckAxis treats as do-not-sample.
            case CustomAxisInternal.None:
                InternalAxisName = "";
                break;
            // Unhandled values are reported and keep the empty default name, so they are also
            // never sampled.
            default:
                ZenmevelDebugging.TellTheDeveloper("Missing CustomAxisInternalData initialization for " + this.Type);
                break;
        }

    }

    /// <summary>
    /// Shifts the last reading into PriorValue and reads a fresh one; one call per input update
    /// keeps the pair meaningful for edge detection.
    /// </summary>
    public void CheckAxis()
    {
        // Skips unnamed entries, leaving both values at 0.
        if ( this.InternalAxisName == "" ) return;
        // Must happen before the new read, otherwise the previous reading would be lost.
        this.PriorValue = this.CurrentValue;
        this.CurrentValue = UnityEngine.Input.GetAxis ( this.InternalAxisName );
    }

    /// <summary>
    /// Creates an instance for every CustomAxisInternal value starting at None; must precede
    /// CustomAxisData.Initialize.
    /// </summary>
    public static void Initialize()
    {
        for ( CustomAxisInternal i = CustomAxisInternal.None; i < CustomAxisInternal.MAX; i++ )
        {
            CustomAxisInternalData CustomAxisInternalData = new CustomAxisInternalData( i );
            CustomAxisInternalData.Lookup[(int)i] = CustomAxisInternalData;
        }
    }

    /// <summary>
    /// Samples every named axis once, so each shared sample is read once here rather than once per
    /// bound direction.
    /// </summary>
    public static void CheckAllAxes()
    {
        // Starts at HorizontalG1; entries with empty names are skipped inside CheckAxis anyway.
        for ( CustomAxisInternal i = CustomAxisInternal.HorizontalG1; i < CustomAxisInternal.MAX; i++ )
        {
            CustomAxisInternalData BindData = CustomAxisInternalData.Lookup[(int)i];
            // The null check covers calls made before Initialize.
            if ( BindData != null ) BindData.CheckAxis();
        }
    }
}
