/*
 * Provides a single-line text input that draws itself as a sprite box while idle, and switches to
 * a Unity IMGUI TextField or PasswordField only while it is the GUI manager's active textbox.
 * OnInput makes it active on a mouse-down inside the bounds saved by RenderNonGUI and drops it on
 * a mouse-down outside; an expanded dropdown always takes precedence. Each active Render checks
 * the field's edit against the validation mode, keeps the new text only if it passes, and calls
 * OnChangeDelegate when the stored text changed. All textboxes share one IMGUI control name, which
 * works because the manager holds at most one active textbox.
 */
using UnityEngine;
using System;
using System.Linq;

#region Textbox
public class ZenmevelTextbox : AbstractZenmevelControl
{
    private Rect lastAdjustedScreenBounds;
    private string content = "";
    /// <summary>
    /// Shared by every textbox; Render forces focus back to the control with this name whenever
    /// IMGUI focus moves elsewhere.
    /// </summary>
    private static string CurrentActiveTextboxName = "onlytextbox";

    /// <summary>
    /// 0 or less means no limit; otherwise an edit is kept only while it is shorter than this, so a
    /// limit of 10 accepts at most 9 characters.
    /// </summary>
    public int MaxTextLength = 0;
    public bool IsPasswordField = false;

    private ZenmevelTextboxValidationType validationType = ZenmevelTextboxValidationType.NONE;
    private ZenmevelIntegerForTextboxDelegate minimumValueDelegate = null;
    private ZenmevelIntegerForTextboxDelegate maximumValueDelegate = null;
    public OnChangeDelegate OnChangeDelegate = null;
    private bool ShouldSetFocusOnNextRender = false;
    /// <summary>
    /// Number of remaining Render passes that move the cursor to the end of the text; set to 20 on
    /// activation or refocus.
    /// </summary>
    private int SetCursorToEndOfControlOnNextNumberOfRenders = 0;
    public bool ShouldAlwaysBecomeActiveTextboxWhenVisible = false;

    public ZenmevelTextbox() : base()
    {
    }

    public void SetText( string NewText )
    {
        this.content = NewText;
    }

    public string GetText()
    {
        // In INTEGER mode, text that does not parse, including an empty box or a lone minus, reads
        // as "0"; parsed text comes back normalized, so "007" gives "7".
        if ( this.ValidationType == ZenmevelTextboxValidationType.INTEGER )
        {
            int parsedInt;
            if ( int.TryParse( this.content, out parsedInt ) )
                return parsedInt.ToString();
            else
                return "0";
        }
        else if ( this.ValidationType == ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT )
        {
            return this.content;
        }
        return this.content;
    }

    public ZenmevelTextboxValidationType ValidationType
    {
        get
        {
            return validationType;
        }
        set
        {
            validationType = value;
        }
    }
    public ZenmevelIntegerForTextboxDelegate MinimumValueDelegate
    {
        get
        {
            return minimumValueDelegate;
        }
        set
        {
            minimumValueDelegate = value;
        }
    }
    public ZenmevelIntegerForTextboxDelegate MaximumValueDelegate
    {
        get
        {
            return maximumValueDelegate;
        }
        set
        {
            maximumValueDelegate = value;
        }
    }

    /// <summary>
    /// Only sets a flag, which the next active Render clears.
    /// </summary>
    public void SetFocus()
    {
        this.ShouldSetFocusOnNextRender = true;
    }

    public override void OnPreShow()
    {
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        // While a dropdown is expanded, this box loses active status and ignores clicks.
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null )
        {
            if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
                ZenmevelGUIManager.Instance.ActiveTextbox = null;
        }
        else
        {
            if ( this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            {
                if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                {
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
                    {
                        if ( ZenmevelGUIManager.Instance.ActiveTextbox != this )
                            this.SetAsActiveTextbox();
                    }
                }
            }
            else
            {
                // A click elsewhere deactivates the box, unless it is set to stay active whenever
                // it is visible.
                if ( this.ShouldAlwaysBecomeActiveTextboxWhenVisible == false )
                {
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                    {
                        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
                        {
                            if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
                                ZenmevelGUIManager.Instance.ActiveTextbox = null;
                        }
                    }
                }
            }

            this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
        }
    }

    public void SetAsActiveTextbox()
    {
        // Returns without change when the box is already active or a dropdown is expanded.
        // Activation queues focus and 20 cursor-to-end passes for Render.
        if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
            return;
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null )
            return;

        ZenmevelGUIManager.Instance.ActiveTextbox = this;
        this.ShouldSetFocusOnNextRender = true;
        this.SetCursorToEndOfControlOnNextNumberOfRenders = 20;
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect adjustedRect = this.GetBounds( ParentBounds );

        this.lastAdjustedScreenBounds = adjustedRect;

        // An idle box draws a sprite frame inset from its bounds plus the text, masked as one
        // asterisk per character for passwords; the active box is drawn by Render instead.
        if ( ZenmevelGUIManager.Instance.ActiveTextbox != this )
        {
            R.Draw9PartSprite( Game.defTextbox, Mathf.RoundToInt( adjustedRect.x + 7 ), Mathf.RoundToInt( adjustedRect.y + 8 ), Mathf.RoundToInt( adjustedRect.width - 16 ), Mathf.RoundToInt( adjustedRect.height - 16 ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
            Game.Instance.renderer.DrawSpriteText( IsPasswordField ? new string( '*', content.Length ) : content, (int)Mathf.Round( adjustedRect.x + 6 ), (int)Mathf.Round( adjustedRect.y + 4 ), 14f, ColorMath.MenuTextColor * DrawColor, BitmapFontType.SommetLight, DrawIn.ScreenUnits, DrawLayer );
        }
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
        {
            GUI.SetNextControlName( CurrentActiveTextboxName );
            string oldContent = content;
            string newContent = "";
            // The field is always given the stored content, so on the next frame a rejected edit
            // is replaced by the old text.
            if ( IsPasswordField )
                newContent = GUI.PasswordField( lastAdjustedScreenBounds, this.content, '*' );
            else
            {
                newContent = GUI.TextField( lastAdjustedScreenBounds, this.content );
            }
            if ( this.ShouldSetFocusOnNextRender )
            {
            }
            string currentFocus = GUI.GetNameOfFocusedControl();
            // If focus has moved away, it is forced back and the cursor is queued to jump to the
            // end again.
            if ( currentFocus != CurrentActiveTextboxName )
            {
                GUI.FocusControl( CurrentActiveTextboxName );
                this.SetCursorToEndOfControlOnNextNumberOfRenders = 20;
            }

            this.ShouldSetFocusOnNextRender = false;
            if ( SetCursorToEndOfControlOnNextNumberOfRenders > 0 )
            {
                // Moves the caret to the end through the TextEditor state tied to the
                // keyboard-focused control.
                TextEditor textedit = (TextEditor)GUIUtility.GetStateObject( typeof( TextEditor ), GUIUtility.keyboardControl );
                if ( textedit != null )
                {
                    textedit.MoveTextEnd();
                }
                SetCursorToEndOfControlOnNextNumberOfRenders--;
            }

            // A disabled box keeps its content whatever the field returned.
            if ( IsEnabled )
            {
                switch ( ValidationType )
                {
                    case ZenmevelTextboxValidationType.NONE:
                        if ( MaxTextLength <= 0 || newContent.Length < MaxTextLength )
                            content = newContent;
                        break;
                    case ZenmevelTextboxValidationType.INTEGER:
                        // An empty box or a lone minus is accepted as typed, so the value can be
                        // cleared or begun as a negative; neither parses, so either one stays.
                        // Parsed values outside the min or max delegate bounds are refused (for
                        // example, 12 against a range of 0 to 10), and accepted values are stored
                        // normalized.
                        if ( newContent == "" )
                            content = "";
                        else if ( newContent == "-" )
                            content = "-";
                        int parsedInt;
                        if ( int.TryParse( newContent, out parsedInt ) )
                        {
                            if ( this.MinimumValueDelegate != null )
                            {
                                int min = this.MinimumValueDelegate( this );
                                if ( parsedInt < min )
                                    break;
                            }
                            if ( this.MaximumValueDelegate != null )
                            {
                                int max = this.MaximumValueDelegate( this );
                                if ( parsedInt > max )
                                    break;
                            }
                            content = parsedInt.ToString();
                        }
                        break;
                    case ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT:
                        //Any serialization unsafe text will be dropped
                        if ( MaxTextLength <= 0 || newContent.Length < MaxTextLength )
                        {
                            // Every character must be a letter, a digit, a space, '-' or '_', and
                            // char.IsLetterOrDigit also accepts non-Latin letters. One disallowed
                            // character rejects the whole edit, so "my-save" is kept but "my.save"
                            // is not.
                            char newestChar;
                            bool shouldBreak = false;
                            for ( int i = 0; i < newContent.Length; i++ )
                            {
                                newestChar = newContent[i];
                                if ( !char.IsLetterOrDigit( newestChar ) )
                                {
                                    switch ( newestChar )
                                    {
                                        case ' ':
                                        case '-':
                                        case '_':
                                            break;
                                        default:
                                            //invalid, make a note of that and break
                                            shouldBreak = true;
                                            break;
                                    }
                                }
                                if ( shouldBreak )
                                {
                                    break;
                                }
                            }
                            if ( !shouldBreak )
                                content = newContent;
                        }
                        break;
                }
            }

            // Fires with the old and new text only when the stored text actually changed, so
            // rejected edits raise nothing.
            if ( oldContent != content && this.OnChangeDelegate != null )
            {
                this.OnChangeDelegate( oldContent, content );
            }
        }
        else
        {
            // A box set to stay active claims active status during this pass while it is inactive,
            // unless a dropdown is expanded.
            if ( ShouldAlwaysBecomeActiveTextboxWhenVisible )
                this.SetAsActiveTextbox();
        }
    }
}
#endregion
