using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs every window. MainCameraLogic.OnGUI calls DrawGUI on each OnGUI call and then
/// DelayedRenderer.RunInputForAll, which hands the frame's mouse state to every control that
/// registered itself while drawing. Clicks found there are queued through
/// SetClickDelegateToBeCalled and run at the start of the next GUI frame, so no delegate changes a
/// window while its controls are being walked.
/// </summary>
public class ZenmevelGUIManager
{
    public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();

    private static readonly KeyBind[] WindowKeyBinds = new KeyBind[] {
        KeyBind.Ingame_Up_UKB2, KeyBind.Ingame_Down_UKB2, KeyBind.Ingame_Left_UKB2, KeyBind.Ingame_Right_UKB2,
        KeyBind.Confirm, KeyBind.Cancel };
    private const float TOOLTIP_MAX_WIDTH = 400f;
    private const float TOOLTIP_CHARACTER_SIZE = 13f;

    #region Fields
    public readonly List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();
    public readonly List<TextLine> LocalMessages = new List<TextLine>();
    public MessageLogScale CurrentMessageLogScale = MessageLogScale.Normal;

    public ZenmevelTextbox ActiveTextbox = null;
    public AbstractZenmevelControl ExpandedDropdown = null;
    public DateTime LastDropdownExpandedChangedTime = DateTime.MinValue;
    /// <summary>
    /// The control that a keyboard Confirm (or a window's own key handling) pressed; the control
    /// clicks itself on its next input pass and clears this.
    /// </summary>
    public AbstractZenmevelControl ControlLastReceivingKeyboardConfirmPress = null;
    /// <summary>
    /// Game time added by MainCameraLogic since the last GUI frame; used for window fades.
    /// </summary>
    public float DeltaTimeSinceLastRepaint = 0f;

    /// <summary>
    /// The window that the keyboard goes to this frame, or null (then the game has the keyboard).
    /// </summary>
    private AbstractZenmevelWindow windowTakingKeyboardInput = null;
    internal AbstractZenmevelWindow FocusedWindow = null;
    private bool hasInterruptWindow = false;

    private readonly List<ZenmevelButtonClickDelegate> clickDelegatesToBeCalled = new List<ZenmevelButtonClickDelegate>();
    private readonly List<Action> otherDelegatesToBeCalled = new List<Action>();
    private readonly bool[] windowKeyBindsHeldLastFrame = new bool[(int)KeyBind.Length];
    private readonly List<AbstractZenmevelWindow> windowsInKeyboardOrder = new List<AbstractZenmevelWindow>();

    private readonly List<string> nextTooltipLines = new List<string>();
    private int nextTooltipX = -1;
    private int nextTooltipY = -1;
    private readonly List<string> tooltipLinesToDraw = new List<string>();
    private int tooltipX = -1;
    private int tooltipY = -1;
    #endregion

    private ZenmevelGUIManager()
    {
    }

    public AbstractZenmevelWindow WindowTakingKeyboardInput
    {
        get
        {
            return this.windowTakingKeyboardInput;
        }
    }

    #region Frame
    /// <summary>
    /// Called on every OnGUI call. The first call of a GUI frame runs the windows' logic, the
    /// keyboard and the sprite drawing; every call does the IMGUI part (the active textbox).
    /// </summary>
    public void DrawGUI()
    {
        Vector3 mouse = ZenmevelMouseInput.Instance.MousePositionFromTopLeft;
        if ( Game.IsFirstOnGUICallOfGUIFrame )
        {
            this.CallQueuedDelegates();
            ZenmevelGUIContent.ResetPool();

            for ( int i = 0; i < this.AllWindows.Count; i++ )
                this.AllWindows[i].PerformPreGUILogic();

            // While an interrupt window is up, only interrupt windows and those that show anyway
            // are drawn.
            this.hasInterruptWindow = false;
            for ( int i = 0; i < this.AllWindows.Count; i++ )
            {
                if ( this.AllWindows[i].ShouldBeDrawnNextGUIFrame && this.AllWindows[i].IsInterruptWindow )
                    this.hasInterruptWindow = true;
            }

            this.windowTakingKeyboardInput = this.FindWindowTakingKeyboardInput();
            this.HandleKeyboard();

            float deltaTime = this.DeltaTimeSinceLastRepaint;
            this.DeltaTimeSinceLastRepaint = 0f;
            UnityRenderer R = Game.Instance.renderer;
            for ( int i = 0; i < this.AllWindows.Count; i++ )
            {
                AbstractZenmevelWindow window = this.AllWindows[i];
                // Held back by an interrupt window, a window keeps its state and is not shown anew.
                if ( this.GetIsHeldBackByInterruptWindow( window ) )
                    continue;
                if ( !window.ShouldBeDrawnNextGUIFrame || !window.SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender() )
                {
                    window.WasDrawnLastGUIFrame = false;
                    continue;
                }
                if ( !window.HasInitialized || !window.WasDrawnLastGUIFrame )
                    window.PreShow();
                window.WasDrawnLastGUIFrame = true;
                window.RenderNonGUI( R, mouse, deltaTime );
            }
            this.DrawTooltip( R );
        }

        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( window.ShouldBeDrawnNextGUIFrame && window.WasDrawnLastGUIFrame && !this.GetIsHeldBackByInterruptWindow( window ) )
                window.RenderGUI( mouse );
        }
    }

    private bool GetIsHeldBackByInterruptWindow( AbstractZenmevelWindow Window )
    {
        return this.hasInterruptWindow && Window.ShouldBeDrawnNextGUIFrame && !Window.IsInterruptWindow && !Window.ShowsEvenWhenHasInterruptWindow;
    }

    /// <summary>
    /// Once per Update: the windows' own per-frame work.
    /// </summary>
    public void UpdateNonSim()
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            window.SubclassUpdateNonSim( window.ShouldBeDrawnNextGUIFrame );
        }
    }

    public void ReinitializeForNewGame()
    {
        this.CloseExpandedDropdownAndActiveTextbox();
        this.ControlLastReceivingKeyboardConfirmPress = null;
        this.clickDelegatesToBeCalled.Clear();
        this.otherDelegatesToBeCalled.Clear();
        this.LocalMessages.Clear();
        this.FocusedWindow = null;
        for ( int i = 0; i < this.AllWindows.Count; i++ )
            this.AllWindows[i].ReinitializeForNewGame();
    }

    public void EnsureSkinIsSet( GUISkin Skin )
    {
        if ( Skin != null && GUI.skin != Skin )
            GUI.skin = Skin;
    }
    #endregion

    #region Clicks
    public void SetClickDelegateToBeCalled( ZenmevelButtonClickDelegate ClickDelegate )
    {
        if ( ClickDelegate != null )
            this.clickDelegatesToBeCalled.Add( ClickDelegate );
    }

    public void SetClickDelegateToBeCalled<ItemType>( ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ItemType Item )
    {
        if ( SelectionChangedDelegate != null )
            this.otherDelegatesToBeCalled.Add( delegate { SelectionChangedDelegate( Item ); } );
    }

    /// <summary>
    /// Queues any other control callback the same way as a click.
    /// </summary>
    internal void SetDelegateToBeCalled( Action ToCall )
    {
        if ( ToCall != null )
            this.otherDelegatesToBeCalled.Add( ToCall );
    }

    private void CallQueuedDelegates()
    {
        if ( this.clickDelegatesToBeCalled.Count == 0 && this.otherDelegatesToBeCalled.Count == 0 )
            return;
        ZenmevelButtonClickDelegate[] clicks = this.clickDelegatesToBeCalled.ToArray();
        Action[] others = this.otherDelegatesToBeCalled.ToArray();
        this.clickDelegatesToBeCalled.Clear();
        this.otherDelegatesToBeCalled.Clear();
        for ( int i = 0; i < others.Length; i++ )
            others[i]();
        for ( int i = 0; i < clicks.Length; i++ )
            clicks[i]();
    }

    public void PlayThatClickingSoundThatJalranoAlwaysAsksFor()
    {
        Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
    }

    public void PlayThatClickingSoundThatChrisAlwaysAsksFor()
    {
        Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
    }

    public void PlayInputRejectedSound()
    {
        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
    }
    #endregion

    #region Keyboard
    /// <summary>
    /// A window with the active textbox or an open dropdown; else the focused window; else a
    /// shown popup that blocks other input; else the shown window in the highest layer that
    /// allows keyboard navigation.
    /// </summary>
    private AbstractZenmevelWindow FindWindowTakingKeyboardInput()
    {
        AbstractZenmevelWindow best = null;
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( !window.ShouldBeDrawnNextGUIFrame )
                continue;
            if ( ( this.ActiveTextbox != null && window.controls.Contains( this.ActiveTextbox ) ) ||
                 ( this.ExpandedDropdown != null && window.controls.Contains( this.ExpandedDropdown ) ) )
                return window;
        }
        if ( this.FocusedWindow != null && this.FocusedWindow.ShouldBeDrawnNextGUIFrame && !this.GetIsHeldBackByInterruptWindow( this.FocusedWindow ) )
            return this.FocusedWindow;
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( !window.ShouldBeDrawnNextGUIFrame || this.GetIsHeldBackByInterruptWindow( window ) )
                continue;
            if ( window.IsPopupAndShouldPreventOtherInput )
                return window;
            if ( !window.AllowsKeyboardNavigation )
                continue;
            if ( best == null || (int)window.DrawLayer > (int)best.DrawLayer )
                best = window;
        }
        return best;
    }

    /// <summary>
    /// Each window bind pressed since the last GUI frame goes to the shown windows, popups that
    /// block other input first and then from the highest layer down, until one's
    /// CustomHandleKeyboard uses it (a blocking popup ends the chain). If none does, the window
    /// taking the keyboard moves its cursor or presses its current control. A used bind is taken
    /// from the game's list of presses waiting to be handled.
    /// </summary>
    private void HandleKeyboard()
    {
        Game game = Game.Instance;
        this.windowsInKeyboardOrder.Clear();
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( window.ShouldBeDrawnNextGUIFrame && window.WasDrawnLastGUIFrame && !this.GetIsHeldBackByInterruptWindow( window ) )
                this.windowsInKeyboardOrder.Add( window );
        }
        this.windowsInKeyboardOrder.Sort( delegate( AbstractZenmevelWindow A, AbstractZenmevelWindow B )
        {
            if ( A.IsPopupAndShouldPreventOtherInput != B.IsPopupAndShouldPreventOtherInput )
                return A.IsPopupAndShouldPreventOtherInput ? -1 : 1;
            return ( (int)B.DrawLayer ).CompareTo( (int)A.DrawLayer );
        } );

        for ( int i = 0; i < WindowKeyBinds.Length; i++ )
        {
            KeyBind bind = WindowKeyBinds[i];
            bool held = game.ActiveKeyBinds[(int)bind] != InputSource.None;
            bool newlyPressed = held && !this.windowKeyBindsHeldLastFrame[(int)bind];
            this.windowKeyBindsHeldLastFrame[(int)bind] = held;
            if ( !newlyPressed )
                continue;
            // While typing, only Confirm and Cancel reach the windows.
            if ( this.ActiveTextbox != null && bind != KeyBind.Confirm && bind != KeyBind.Cancel )
                continue;

            bool handled = false;
            for ( int w = 0; w < this.windowsInKeyboardOrder.Count && !handled; w++ )
            {
                AbstractZenmevelWindow window = this.windowsInKeyboardOrder[w];
                handled = window.OfferKeyBind( bind );
                if ( window.IsPopupAndShouldPreventOtherInput )
                    break;
            }
            if ( !handled && this.windowTakingKeyboardInput != null && this.windowTakingKeyboardInput.WasDrawnLastGUIFrame )
                handled = this.windowTakingKeyboardInput.HandleNavigationKeyBind( bind );
            if ( handled )
                game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)bind] = InputSource.None;
        }
    }

    public bool GetDoesThisControlHaveKeyboardFocus( AbstractZenmevelControl Control )
    {
        AbstractZenmevelWindow window = this.windowTakingKeyboardInput;
        if ( window == null || !window.AllowsKeyboardNavigation || window.KeyboardNavigationMap == null )
            return false;
        return window.KeyboardNavigationMap.GetCurrentControl() == Control;
    }
    #endregion

    #region Windows
    public bool GetHasOpenWindow( bool IncludeTooltipStyleWindows, bool IgnoreWindowsThatCannotBeAutoClosed, bool IgnoreWindowsThatDoNotImpactOtherWindows )
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( !window.ShouldBeDrawnNextGUIFrame )
                continue;
            if ( window.IsTooltipStyleWindow && !IncludeTooltipStyleWindows )
                continue;
            if ( !window.CanBeAutoClosed && IgnoreWindowsThatCannotBeAutoClosed )
                continue;
            if ( window.DoesNotImpactOtherWindows && IgnoreWindowsThatDoNotImpactOtherWindows )
                continue;
            return true;
        }
        return false;
    }

    public bool GetHasOpenGameHUDSuppressingWindow()
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            if ( this.AllWindows[i].ShouldBeDrawnNextGUIFrame && this.AllWindows[i].SuppressesGameHUD )
                return true;
        }
        return false;
    }

    public bool GetHasOpenTextboxOrDropdownWindow()
    {
        return this.ActiveTextbox != null || this.ExpandedDropdown != null;
    }

    public bool GetIsZenmevelPointWithinAShownWindow( ZenmevelPoint ScreenPoint )
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow window = this.AllWindows[i];
            if ( !window.ShouldBeDrawnNextGUIFrame || !window.WasDrawnLastGUIFrame || !window.CanReceiveMouseInput )
                continue;
            if ( window.windowBoxBounds.Contains( new Vector3( ScreenPoint.X, ScreenPoint.Y, 0f ) ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// While a popup that blocks other input is shown, only it (and windows in layers above it)
    /// get the mouse; a popup held back by an interrupt window blocks nothing.
    /// </summary>
    internal bool GetWindowMayReceiveMouseInput( AbstractZenmevelWindow Window )
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow other = this.AllWindows[i];
            if ( other == Window || !other.ShouldBeDrawnNextGUIFrame || !other.IsPopupAndShouldPreventOtherInput || this.GetIsHeldBackByInterruptWindow( other ) )
                continue;
            if ( (int)other.DrawLayer >= (int)Window.DrawLayer )
                return false;
        }
        return true;
    }

    /// <summary>
    /// Closes every window that may be closed automatically.
    /// </summary>
    public void HideAllWindows()
    {
        this.CloseExpandedDropdownAndActiveTextbox();
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            if ( this.AllWindows[i].CanBeAutoClosed )
                this.AllWindows[i].ShouldBeDrawnNextGUIFrame = false;
        }
    }

    public void HideAnyVisibleInterruptWindows()
    {
        for ( int i = 0; i < this.AllWindows.Count; i++ )
        {
            if ( this.AllWindows[i].IsInterruptWindow && this.AllWindows[i].ShouldBeDrawnNextGUIFrame )
                this.AllWindows[i].ShouldBeDrawnNextGUIFrame = false;
        }
    }

    public void CloseExpandedDropdownAndActiveTextbox()
    {
        if ( this.ExpandedDropdown != null )
            this.LastDropdownExpandedChangedTime = DateTime.Now;
        this.ExpandedDropdown = null;
        this.ActiveTextbox = null;
    }
    #endregion

    #region Messages and tooltips
    public void AddLocalMessage( string Message, Color MessageColor )
    {
        this.AddLocalMessage( new TextLine( Message, BitmapFontType.SommetBlackOutline, 13f, MessageColor ) );
    }

    public void AddLocalMessage( TextLine Line )
    {
        Line.IsNew = true;
        this.LocalMessages.Add( Line );
    }

    public void AddLineToNextTooltip( string Line )
    {
        this.AddLineToNextTooltip( Line, TooltipLinePriorityType.Normal );
    }

    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType )
    {
        this.nextTooltipLines.Add( Line );
    }

    /// <summary>
    /// As above, with the tooltip's top left at X, Y instead of beside the mouse.
    /// </summary>
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int X, int Y )
    {
        this.nextTooltipLines.Add( Line );
        this.nextTooltipX = X;
        this.nextTooltipY = Y;
    }

    /// <summary>
    /// The lines gathered since the last GUI frame (mostly by mouseover delegates during input)
    /// are drawn as one box, then a new tooltip starts.
    /// </summary>
    private void DrawTooltip( UnityRenderer R )
    {
        this.tooltipLinesToDraw.Clear();
        this.tooltipLinesToDraw.AddRange( this.nextTooltipLines );
        this.tooltipX = this.nextTooltipX;
        this.tooltipY = this.nextTooltipY;
        this.nextTooltipLines.Clear();
        this.nextTooltipX = -1;
        this.nextTooltipY = -1;
        if ( this.tooltipLinesToDraw.Count == 0 || R == null )
            return;

        string text = string.Join( "\n", this.tooltipLinesToDraw.ToArray() );
        ZenmevelSize size = R.MeasureAndWordWrapSpriteText( ref text, Mathf.RoundToInt( TOOLTIP_MAX_WIDTH ), BitmapFontType.SommetBlackOutline, TOOLTIP_CHARACTER_SIZE );
        int x = this.tooltipX;
        int y = this.tooltipY;
        if ( x < 0 || y < 0 )
        {
            ZenmevelPoint mouse = ZenmevelMouseInput.Instance.ScreenPoint;
            x = mouse.X + 16;
            y = mouse.Y + 16;
            if ( x + size.Width + 10 > Game.Instance.ActualWidth )
                x = Game.Instance.ActualWidth - size.Width - 10;
            if ( y + size.Height + 10 > Game.Instance.ActualHeight )
                y = mouse.Y - size.Height - 10;
        }
        if ( Game.defPanelTextWhite != null )
            R.Draw9PartSprite( Game.defPanelTextWhite, x - 5, y - 5, size.Width + 10, size.Height + 10, true, DrawIn.ScreenUnits, ColorMath.White, DrawLayer.UIOverlay );
        R.DrawSpriteText( text, x, y, TOOLTIP_CHARACTER_SIZE, ColorMath.MenuTextColor, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.UIOverlay );
    }
    #endregion

    #region Text through the renderer
    public ZenmevelSize MeasureSpriteTextViaRenderer( string Text, BitmapFontType FontType, float CharacterSize )
    {
        return Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
    }

    public ZenmevelSize MeasureAndWordWrapSpriteTextViaRenderer( ref string Text, BitmapFontType FontType, float CharacterSize, int MaxWidth )
    {
        return Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, MaxWidth, FontType, CharacterSize );
    }

    /// <summary>
    /// Draws Text word-wrapped to Bounds' width, optionally centred in Bounds.
    /// </summary>
    public void DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color TextColor, DrawLayer DrawLayer )
    {
        string wrapped = Text;
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref wrapped, Mathf.RoundToInt( Bounds.width ), FontType, CharacterSize );
        this.DrawMeasuredText( Bounds, wrapped, size, FontType, CharacterSize, CenterHorizontally, CenterVertically, TextColor, DrawLayer );
    }

    public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color TextColor, DrawLayer DrawLayer )
    {
        ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
        this.DrawMeasuredText( Bounds, Text, size, FontType, CharacterSize, CenterHorizontally, CenterVertically, TextColor, DrawLayer );
    }

    private void DrawMeasuredText( Rect Bounds, string Text, ZenmevelSize Size, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color TextColor, DrawLayer DrawLayer )
    {
        float x = Bounds.x;
        float y = Bounds.y;
        if ( CenterHorizontally )
            x += ( Bounds.width - Size.Width ) / 2f;
        if ( CenterVertically )
            y += ( Bounds.height - Size.Height ) / 2f;
        Game.Instance.renderer.DrawSpriteText( Text, Mathf.RoundToInt( x ), Mathf.RoundToInt( y ), CharacterSize, TextColor, FontType, DrawIn.ScreenUnits, DrawLayer );
    }
    #endregion
}
