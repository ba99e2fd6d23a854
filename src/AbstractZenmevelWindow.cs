using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window. Each window is a singleton that registers itself with the GUI manager
/// when made; the manager draws it on every GUI frame while ShouldBeDrawnNextGUIFrame is set.
/// Controls are added from SubclassInit through the Add* factories, which place them one under the
/// other unless a row, a vertical group, a new column or a unioned area says otherwise (or
/// autoLayoutEnabled is off). childBounds of each control are relative to Bounds, the content area
/// in screen coordinates; windowBoxBounds is the drawn box around it.
/// </summary>
public abstract class AbstractZenmevelWindow
{
    #region Constants
    /// <summary>
    /// Gap left between controls that the layout places one after another.
    /// </summary>
    private const float LAYOUT_SPACING = 4f;
    private const float BOX_PADDING_HORIZONTAL = 24f;
    private const float BOX_PADDING_VERTICAL = 20f;
    private const float TOOLBAR_HEIGHT = 26f;
    /// <summary>
    /// FadeInAmount gained per second of GUI time, so a window fades in over a quarter second.
    /// </summary>
    private const float FADE_IN_PER_SECOND = 4f;
    #endregion

    #region State and flags
    public bool ShouldBeDrawnNextGUIFrame = false;
    public bool HasInitialized = false;
    public string ToolbarText = "";
    public DrawLayer DrawLayer = DrawLayer.GUI_MainWindowsUnsorted;
    public Sprite9PartMeshDefinition OverrideBackgroundStyle = null;

    public bool AllowsDragging = true;
    public bool IsWindowBackgroundDrawn = false;
    public bool ShouldDrawUnderlyingBox = false;
    public bool ShouldDrawUnderlyingDarkness = false;
    public bool ShouldDrawUnderlyingWhiteness = false;
    public bool AllowsKeyboardNavigation = false;
    public bool IsPaletteStyleWindow = false;
    public bool IsTooltipStyleWindow = false;
    public bool IsInterruptWindow = false;
    public bool IsPopupAndShouldPreventOtherInput = false;
    public bool ShowsEvenWhenHasInterruptWindow = false;
    public bool DoesNotImpactOtherWindows = false;
    public bool CanReceiveMouseInput = true;
    /// <summary>
    /// False keeps the window open through ZenmevelGUIManager.HideAllWindows.
    /// </summary>
    public bool CanBeAutoClosed = true;
    public bool SuppressesGameHUD = false;

    public WindowKeyNavigationMap KeyboardNavigationMap = null;
    /// <summary>
    /// 0 when the window starts to show, rising to 1; set it to 0 to fade the window in again.
    /// </summary>
    public float FadeInAmount = 0f;

    public Rect Bounds;
    public Rect windowBoxBounds;
    public List<AbstractZenmevelControl> controls = new List<AbstractZenmevelControl>();
    /// <summary>
    /// Whether this window was drawn on the last GUI frame; a window that was not gets PreShow
    /// before it is drawn again.
    /// </summary>
    internal bool WasDrawnLastGUIFrame = false;
    #endregion

    #region Layout state
    protected bool autoLayoutEnabled = true;

    private float layoutColumnX = 0;
    private float layoutColumnTopY = 0;
    private float layoutNextY = 0;
    private float layoutColumnMaxRight = 0;
    private float layoutSectionLeftX = 0;
    private float layoutSectionMaxBottom = 0;

    private bool layoutInRow = false;
    private float layoutRowY = 0;
    private float layoutRowNextX = 0;
    private float layoutRowMaxBottom = 0;

    private bool layoutInVerticalGroup = false;
    private float layoutGroupX = 0;
    private float layoutGroupNextY = 0;
    private float layoutGroupMaxRight = 0;

    private bool layoutInUnionedArea = false;
    private float layoutUnionX = 0;
    private float layoutUnionY = 0;
    private float layoutUnionMaxRight = 0;
    private float layoutUnionMaxBottom = 0;
    private float layoutOuterColumnTopY = 0;
    private float layoutOuterColumnMaxRight = 0;
    private float layoutOuterSectionLeftX = 0;
    private float layoutOuterSectionMaxBottom = 0;
    #endregion

    private readonly WindowDragHandle dragHandle;

    public AbstractZenmevelWindow()
    {
        this.dragHandle = new WindowDragHandle( this );
        ZenmevelGUIManager.Instance.AllWindows.Add( this );
    }

    /// <summary>
    /// Takes a press on the window that none of its controls took, and moves the window with the
    /// mouse until the button is let go.
    /// </summary>
    private class WindowDragHandle : AbstractZenmevelControl
    {
        private readonly AbstractZenmevelWindow window;
        private bool isDragging = false;
        private Vector3 lastMousePosition;

        public WindowDragHandle( AbstractZenmevelWindow Window )
        {
            this.window = Window;
        }

        public override void OnPreShow()
        {
            this.isDragging = false;
        }

        public override void OnInput( Vector3 MousePositionFromTopLeft )
        {
            Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
            if ( e.type == EventType.MouseDown && e.button == 0 && this.window.windowBoxBounds.Contains( MousePositionFromTopLeft ) )
            {
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                this.isDragging = true;
                this.lastMousePosition = MousePositionFromTopLeft;
            }
            else if ( e.type == EventType.MouseUp )
                this.isDragging = false;
            if ( this.isDragging && this.window.AllowsDragging )
            {
                this.window.SetPosition( this.window.Bounds.x + MousePositionFromTopLeft.x - this.lastMousePosition.x,
                                         this.window.Bounds.y + MousePositionFromTopLeft.y - this.lastMousePosition.y );
                this.lastMousePosition = MousePositionFromTopLeft;
            }
        }
    }

    #region Override points
    protected virtual void SubclassReinitializeForNewGame()
    {
    }

    protected virtual void SubclassInit()
    {
    }

    protected virtual void SubclassPreShow()
    {
    }

    /// <summary>
    /// Runs before each draw; false skips drawing this frame.
    /// </summary>
    protected virtual bool SubclassPreRender()
    {
        return true;
    }

    /// <summary>
    /// Runs before anything else of a draw, even before PreShow; false skips the whole draw.
    /// </summary>
    public virtual bool SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender()
    {
        return true;
    }

    /// <summary>
    /// Extra drawing after the controls.
    /// </summary>
    protected virtual void SubclassCustomRender( UnityRenderer R )
    {
    }

    /// <summary>
    /// A key bind newly pressed while this window is shown; true means it was used here, so no
    /// other window and not the default navigation does anything with it.
    /// </summary>
    protected virtual bool CustomHandleKeyboard( KeyBind Bind )
    {
        return false;
    }

    /// <summary>
    /// Runs for every window on every GUI frame, drawn or not, so a window can decide to show or
    /// hide itself.
    /// </summary>
    public virtual void PerformPreGUILogic()
    {
    }

    public virtual void SubclassUpdateNonSim( bool ShouldBeDrawnNextGUIFrame )
    {
    }
    #endregion

    #region Lifecycle
    public void ReinitializeForNewGame()
    {
        this.FadeInAmount = 0f;
        this.SubclassReinitializeForNewGame();
    }

    /// <summary>
    /// Builds the controls once, the first time the window is about to be used.
    /// </summary>
    public void Init()
    {
        if ( this.HasInitialized )
            return;
        this.HasInitialized = true;
        this.ResetLayout();
        this.SubclassInit();
    }

    /// <summary>
    /// Readies the window for being shown: builds it if needed, resets its controls' pressed
    /// states and lets the subclass lay itself out.
    /// </summary>
    public void PreShow()
    {
        this.Init();
        this.FadeInAmount = 0f;
        this.dragHandle.OnPreShow();
        for ( int i = 0; i < this.controls.Count; i++ )
            this.controls[i].OnPreShow();
        this.SubclassPreShow();
    }

    /// <summary>
    /// Drops every control and starts the layout again from the top left.
    /// </summary>
    public void ClearAndResetWindowContent()
    {
        if ( ZenmevelGUIManager.Instance.ActiveTextbox != null && this.controls.Contains( ZenmevelGUIManager.Instance.ActiveTextbox ) )
            ZenmevelGUIManager.Instance.ActiveTextbox = null;
        this.controls.Clear();
        this.ResetLayout();
    }

    /// <summary>
    /// Makes this the window that takes the keyboard while it is shown.
    /// </summary>
    public void SetFocus()
    {
        ZenmevelGUIManager.Instance.FocusedWindow = this;
    }
    #endregion

    #region Position and size
    public void SetX( float NewX )
    {
        this.Bounds.x = NewX;
        this.UpdateWindowBoxBounds();
    }

    public void SetY( float NewY )
    {
        this.Bounds.y = NewY;
        this.UpdateWindowBoxBounds();
    }

    public void SetPosition( float NewX, float NewY )
    {
        this.Bounds.x = NewX;
        this.Bounds.y = NewY;
        this.UpdateWindowBoxBounds();
    }

    public void SetWidth( float NewWidth )
    {
        this.Bounds.width = NewWidth;
        this.UpdateWindowBoxBounds();
    }

    public void SetHeight( float NewHeight )
    {
        this.Bounds.height = NewHeight;
        this.UpdateWindowBoxBounds();
    }

    public void CenterWindow()
    {
        this.Bounds.x = Mathf.Round( ( Game.Instance.ActualWidth - this.Bounds.width ) / 2f );
        this.Bounds.y = Mathf.Round( ( Game.Instance.ActualHeight - this.Bounds.height ) / 2f );
        this.UpdateWindowBoxBounds();
    }

    /// <summary>
    /// Sizes the window to hold its controls, plus ExtraWidth on the right and ExtraHeight below.
    /// With OnlyVisibleControls, hidden controls don't count.
    /// </summary>
    public void SetFromControls()
    {
        this.SetFromControls( 0, 0, false );
    }

    public void SetFromControls( int ExtraWidth, int ExtraHeight )
    {
        this.SetFromControls( ExtraWidth, ExtraHeight, false );
    }

    public void SetFromControls( int ExtraWidth, int ExtraHeight, bool OnlyVisibleControls )
    {
        float maxRight = 0;
        float maxBottom = 0;
        for ( int i = 0; i < this.controls.Count; i++ )
        {
            AbstractZenmevelControl control = this.controls[i];
            if ( OnlyVisibleControls && !control.IsVisible )
                continue;
            if ( control.childBounds.xMax > maxRight )
                maxRight = control.childBounds.xMax;
            if ( control.childBounds.yMax > maxBottom )
                maxBottom = control.childBounds.yMax;
        }
        this.Bounds.width = Mathf.Ceil( maxRight ) + ExtraWidth;
        this.Bounds.height = Mathf.Ceil( maxBottom ) + ExtraHeight;
        this.UpdateWindowBoxBounds();
    }

    private void UpdateWindowBoxBounds()
    {
        float toolbar = string.IsNullOrEmpty( this.ToolbarText ) ? 0 : TOOLBAR_HEIGHT;
        this.windowBoxBounds = new Rect( this.Bounds.x - BOX_PADDING_HORIZONTAL,
                                         this.Bounds.y - BOX_PADDING_VERTICAL - toolbar,
                                         this.Bounds.width + BOX_PADDING_HORIZONTAL * 2,
                                         this.Bounds.height + BOX_PADDING_VERTICAL * 2 + toolbar );
    }
    #endregion

    #region Layout
    private void ResetLayout()
    {
        this.layoutColumnX = 0;
        this.layoutColumnTopY = 0;
        this.layoutNextY = 0;
        this.layoutColumnMaxRight = 0;
        this.layoutSectionLeftX = 0;
        this.layoutSectionMaxBottom = 0;
        this.layoutInRow = false;
        this.layoutInVerticalGroup = false;
        this.layoutInUnionedArea = false;
    }

    /// <summary>
    /// Adds the control to the window and, while auto layout is on, puts it at the layout cursor.
    /// </summary>
    private T AddControl<T>( T Control ) where T : AbstractZenmevelControl
    {
        this.controls.Add( Control );
        if ( !this.autoLayoutEnabled )
            return Control;

        Rect r = Control.childBounds;
        if ( this.layoutInVerticalGroup )
        {
            r.x = this.layoutGroupX;
            r.y = this.layoutGroupNextY;
            this.layoutGroupNextY = r.yMax + LAYOUT_SPACING;
            if ( r.xMax > this.layoutGroupMaxRight )
                this.layoutGroupMaxRight = r.xMax;
        }
        else if ( this.layoutInRow )
        {
            r.x = this.layoutRowNextX;
            r.y = this.layoutRowY;
            this.layoutRowNextX = r.xMax + LAYOUT_SPACING;
            if ( r.yMax > this.layoutRowMaxBottom )
                this.layoutRowMaxBottom = r.yMax;
        }
        else
        {
            r.x = this.layoutColumnX;
            r.y = this.layoutNextY;
            this.layoutNextY = r.yMax + LAYOUT_SPACING;
        }
        if ( r.xMax > this.layoutColumnMaxRight )
            this.layoutColumnMaxRight = r.xMax;
        if ( r.yMax > this.layoutSectionMaxBottom )
            this.layoutSectionMaxBottom = r.yMax;
        Control.childBounds = r;
        return Control;
    }

    /// <summary>
    /// Controls added until EndRow go side by side.
    /// </summary>
    public void BeginRow()
    {
        this.layoutInRow = true;
        this.layoutRowY = this.layoutNextY;
        this.layoutRowNextX = this.layoutColumnX;
        this.layoutRowMaxBottom = this.layoutRowY;
    }

    public void EndRow()
    {
        if ( !this.layoutInRow )
            return;
        this.layoutInRow = false;
        this.layoutNextY = this.layoutRowMaxBottom + LAYOUT_SPACING;
    }

    /// <summary>
    /// Inside a row: controls added until EndVerticalGroupWithinRow stack in one cell of the row.
    /// </summary>
    public void BeginVerticalGroupWithinRow()
    {
        this.layoutInVerticalGroup = true;
        this.layoutGroupX = this.layoutRowNextX;
        this.layoutGroupNextY = this.layoutRowY;
        this.layoutGroupMaxRight = this.layoutGroupX;
    }

    public void EndVerticalGroupWithinRow()
    {
        if ( !this.layoutInVerticalGroup )
            return;
        this.layoutInVerticalGroup = false;
        this.layoutRowNextX = this.layoutGroupMaxRight + LAYOUT_SPACING;
        float groupBottom = this.layoutGroupNextY - LAYOUT_SPACING;
        if ( groupBottom > this.layoutRowMaxBottom )
            this.layoutRowMaxBottom = groupBottom;
    }

    /// <summary>
    /// Further controls start at the top of a new column to the right of everything so far.
    /// </summary>
    public void EndLayoutColumnAndStartAnother()
    {
        this.EndRow();
        this.layoutColumnX = this.layoutColumnMaxRight + LAYOUT_SPACING;
        this.layoutNextY = this.layoutColumnTopY;
    }

    /// <summary>
    /// Further controls start a new band below everything so far, back at the left edge.
    /// </summary>
    public void EndLayoutHorizontalSectionAndStartAnother()
    {
        this.EndRow();
        this.layoutColumnX = this.layoutSectionLeftX;
        this.layoutColumnTopY = this.layoutSectionMaxBottom + LAYOUT_SPACING;
        this.layoutNextY = this.layoutColumnTopY;
    }

    /// <summary>
    /// Every alternate content of a unioned area (started by StartNewAlternateContentForUnionedArea)
    /// begins at the same top left; after EndUnionedArea the layout goes on below the largest.
    /// </summary>
    public void BeginUnionedArea()
    {
        this.EndRow();
        this.layoutInUnionedArea = true;
        this.layoutUnionX = this.layoutColumnX;
        this.layoutUnionY = this.layoutNextY;
        this.layoutUnionMaxRight = this.layoutUnionX;
        this.layoutUnionMaxBottom = this.layoutUnionY;
        this.layoutOuterColumnTopY = this.layoutColumnTopY;
        this.layoutOuterColumnMaxRight = this.layoutColumnMaxRight;
        this.layoutOuterSectionLeftX = this.layoutSectionLeftX;
        this.layoutOuterSectionMaxBottom = this.layoutSectionMaxBottom;
        this.StartAlternateContentAtUnionOrigin();
    }

    public void StartNewAlternateContentForUnionedArea()
    {
        if ( !this.layoutInUnionedArea )
            return;
        this.EndRow();
        this.FoldAlternateContentIntoUnion();
        this.StartAlternateContentAtUnionOrigin();
    }

    public void EndUnionedArea()
    {
        if ( !this.layoutInUnionedArea )
            return;
        this.EndRow();
        this.FoldAlternateContentIntoUnion();
        this.layoutInUnionedArea = false;
        this.layoutColumnX = this.layoutUnionX;
        this.layoutColumnTopY = this.layoutOuterColumnTopY;
        this.layoutSectionLeftX = this.layoutOuterSectionLeftX;
        this.layoutNextY = this.layoutUnionMaxBottom + LAYOUT_SPACING;
        this.layoutColumnMaxRight = Mathf.Max( this.layoutOuterColumnMaxRight, this.layoutUnionMaxRight );
        this.layoutSectionMaxBottom = Mathf.Max( this.layoutOuterSectionMaxBottom, this.layoutUnionMaxBottom );
    }

    private void FoldAlternateContentIntoUnion()
    {
        if ( this.layoutColumnMaxRight > this.layoutUnionMaxRight )
            this.layoutUnionMaxRight = this.layoutColumnMaxRight;
        if ( this.layoutSectionMaxBottom > this.layoutUnionMaxBottom )
            this.layoutUnionMaxBottom = this.layoutSectionMaxBottom;
    }

    private void StartAlternateContentAtUnionOrigin()
    {
        this.layoutColumnX = this.layoutUnionX;
        this.layoutSectionLeftX = this.layoutUnionX;
        this.layoutColumnTopY = this.layoutUnionY;
        this.layoutNextY = this.layoutUnionY;
        this.layoutColumnMaxRight = this.layoutUnionX;
        this.layoutSectionMaxBottom = this.layoutUnionY;
    }
    #endregion

    #region Control factories
    public ZenmevelButton AddButton( int Width, int Height, string Text, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButton button = new ZenmevelButton();
        button.childBounds = new Rect( 0, 0, Width, Height );
        button.SetText( Text );
        button.SetClickDelegate( ClickDelegate );
        return this.AddControl( button );
    }

    public ZenmevelButton AddButton( int Width, int Height, string Text, BitmapFontType FontType, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButton button = this.AddButton( Width, Height, Text, ClickDelegate );
        button.SetFont( FontType, button.CharacterSize );
        return button;
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text )
    {
        return this.AddLabel( Width, Height, Text, BitmapFontType.SommetBlackOutline, 14f );
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.childBounds = new Rect( 0, 0, Width, Height );
        label.SetText( Text, FontType, CharacterSize );
        return this.AddControl( label );
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text, BitmapFontType FontType, float CharacterSize, bool CenterVertically )
    {
        ZenmevelLabel label = this.AddLabel( Width, Height, Text, FontType, CharacterSize );
        label.CenterVertically = CenterVertically;
        return label;
    }

    /// <summary>
    /// A label sized to its text on one line.
    /// </summary>
    public ZenmevelLabel AddAutosizedOneLineLabel( string Text )
    {
        return this.AddAutosizedOneLineLabel( Text, BitmapFontType.SommetBlackOutline, 14f );
    }

    public ZenmevelLabel AddAutosizedOneLineLabel( string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        label.SetSizeToTextForSingleLineDisplay();
        return this.AddControl( label );
    }

    /// <summary>
    /// A label wrapped to MaxWidth and as tall as the wrapped text.
    /// </summary>
    public ZenmevelLabel AddAutosizedMultiLineLabel( string Text, BitmapFontType FontType, float CharacterSize, int MaxWidth )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.childBounds = new Rect( 0, 0, MaxWidth, 0 );
        label.SetText( Text, FontType, CharacterSize );
        label.SetHeightToTextAndWordWrap();
        return this.AddControl( label );
    }

    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel( int Width, int Height )
    {
        return this.AddDoubleBufferedLabel( Width, Height, BitmapFontType.SommetBlackOutline, 14f );
    }

    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel( int Width, int Height, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelDoubleBufferedLabel label = new ZenmevelDoubleBufferedLabel();
        label.childBounds = new Rect( 0, 0, Width, Height );
        label.SetFontType( FontType, CharacterSize );
        return this.AddControl( label );
    }

    public ZenmevelTextbox AddTextbox( int Width, int Height, string Text )
    {
        ZenmevelTextbox textbox = new ZenmevelTextbox();
        textbox.childBounds = new Rect( 0, 0, Width, Height );
        textbox.SetText( Text );
        return this.AddControl( textbox );
    }

    public ZenmevelToggle AddToggle( int Width, int Height, string Text, Func<bool, bool> ChangedDelegate )
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.childBounds = new Rect( 0, 0, Width, Height );
        toggle.Text = Text;
        toggle.ChangedDelegate = ChangedDelegate;
        return this.AddControl( toggle );
    }

    public ZenmevelSingleSelectDropdown<ItemType> AddSingleSelect<ItemType>( int Width, int Height, IEnumerable<ItemType> Items,
        ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<ItemType> ItemDelegate )
    {
        ZenmevelSingleSelectDropdown<ItemType> dropdown = new ZenmevelSingleSelectDropdown<ItemType>();
        dropdown.childBounds = new Rect( 0, 0, Width, Height );
        dropdown.SetSelectionChangedDelegate( SelectionChangedDelegate );
        dropdown.SetItemDelegate( ItemDelegate );
        dropdown.SetItems( Items );
        return this.AddControl( dropdown );
    }

    /// <summary>
    /// A slider over Items; ValueLabelWidth is the room kept at its right for the selected value.
    /// </summary>
    public ZenmevelHorizontalSlider<ItemType> AddHorizontalSlider<ItemType>( int Width, int Height, int ValueLabelWidth, IEnumerable<ItemType> Items,
        ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<ItemType> ItemDelegate )
    {
        ZenmevelHorizontalSlider<ItemType> slider = new ZenmevelHorizontalSlider<ItemType>();
        slider.childBounds = new Rect( 0, 0, Width, Height );
        slider.ValueLabelWidth = ValueLabelWidth;
        slider.SelectionChangedDelegate = SelectionChangedDelegate;
        slider.ItemDelegate = ItemDelegate;
        slider.SetItems( Items );
        return this.AddControl( slider );
    }

    public ZenmevelButtonTextlineSet AddButtonTextlineSet( int Width, int Height, IEnumerable<TextLine> Items, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButtonTextlineSet set = new ZenmevelButtonTextlineSet();
        set.childBounds = new Rect( 0, 0, Width, Height );
        set.ClickDelegate = ClickDelegate;
        set.SetItems( Items );
        return this.AddControl( set );
    }

    public ZenmevelCraftingButton AddCraftingButton( int Width, int Height, string MainText, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelCraftingButton button = new ZenmevelCraftingButton();
        button.childBounds = new Rect( 0, 0, Width, Height );
        button.MainText = MainText;
        button.SetClickDelegate( ClickDelegate );
        return this.AddControl( button );
    }

    public ZenmevelGrid AddZenmevelGrid( int Width, int Height )
    {
        ZenmevelGrid grid = new ZenmevelGrid();
        grid.childBounds = new Rect( 0, 0, Width, Height );
        return this.AddControl( grid );
    }

    public ZenmevelButtonToggleSet<ItemType> AddButtonToggleSet<ItemType>( int Width, int Height, ZenmevelSize ItemSize, IEnumerable<ItemType> Items,
        Action<ItemType, bool> ItemClickDelegate, Func<ItemType, ZenmevelGUIContent> ItemContentDelegate )
    {
        ZenmevelButtonToggleSet<ItemType> set = new ZenmevelButtonToggleSet<ItemType>();
        set.childBounds = new Rect( 0, 0, Width, Height );
        set.ItemSize = ItemSize;
        set.ItemClickDelegate = ItemClickDelegate;
        set.ItemContentDelegate = ItemContentDelegate;
        set.SetItems( Items );
        return this.AddControl( set );
    }

    public ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> AddKeyboardNavigableButtonToggleSet<ItemType>( int Width, int Height, ZenmevelSize ItemSize, IEnumerable<ItemType> Items,
        Func<ItemType, bool, bool> ItemToggledDelegate, Func<ItemType, ZenmevelGUIContent> ItemContentDelegate )
    {
        ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> set = new ZenmevelButtonToggleSet_KeyboardNavigable<ItemType>();
        set.childBounds = new Rect( 0, 0, Width, Height );
        set.ItemSize = ItemSize;
        set.ItemToggledDelegate = ItemToggledDelegate;
        set.ItemContentDelegate = ItemContentDelegate;
        this.AddControl( set );
        if ( Items != null )
        {
            foreach ( ItemType item in Items )
                set.AddItem( item );
        }
        return set;
    }
    #endregion

    #region Drawing and input (called by ZenmevelGUIManager)
    /// <summary>
    /// Unless SubclassPreRender says no, draws the window and its visible controls into its DrawLayer; each control registers itself
    /// for input as it draws.
    /// </summary>
    internal void RenderNonGUI( UnityRenderer R, Vector3 MousePositionFromTopLeft, float DeltaTime )
    {
        if ( !this.SubclassPreRender() || !this.ShouldBeDrawnNextGUIFrame )
            return;
        this.FadeInAmount += DeltaTime * FADE_IN_PER_SECOND;
        if ( this.FadeInAmount > 1f )
            this.FadeInAmount = 1f;
        if ( this.FadeInAmount < 0f )
            this.FadeInAmount = 0f;
        Color drawColor = new Color( 1f, 1f, 1f, this.FadeInAmount );
        this.UpdateWindowBoxBounds();

        if ( this.ShouldDrawUnderlyingDarkness && Game.defPanelDarkness != null )
            R.Draw9PartSprite( Game.defPanelDarkness, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, true, DrawIn.ScreenUnits, drawColor, DrawLayer.GUI_MainWindow_PopupUnderlays );
        if ( this.ShouldDrawUnderlyingWhiteness && Game.defPanelWhiteness != null )
            R.Draw9PartSprite( Game.defPanelWhiteness, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, true, DrawIn.ScreenUnits, drawColor, DrawLayer.GUI_MainWindow_PopupUnderlays );

        if ( this.IsWindowBackgroundDrawn || this.ShouldDrawUnderlyingBox )
        {
            Sprite9PartMeshDefinition style = this.OverrideBackgroundStyle != null ? this.OverrideBackgroundStyle : Game.defPanel;
            if ( style != null )
                R.Draw9PartSprite( style, Mathf.RoundToInt( this.windowBoxBounds.x ), Mathf.RoundToInt( this.windowBoxBounds.y ),
                    Mathf.RoundToInt( this.windowBoxBounds.width ), Mathf.RoundToInt( this.windowBoxBounds.height ), true, DrawIn.ScreenUnits, drawColor, this.DrawLayer );
        }
        if ( !string.IsNullOrEmpty( this.ToolbarText ) )
            R.DrawSpriteText( this.ToolbarText, Mathf.RoundToInt( this.Bounds.x ), Mathf.RoundToInt( this.Bounds.y - TOOLBAR_HEIGHT ), 16f,
                ColorMath.MenuTextColor * drawColor, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, this.DrawLayer );

        // Registered before the controls, so it gets the mouse only after all of them.
        if ( this.AllowsDragging && this.CanReceiveMouseInput )
            DelayedRenderer.RegisterControlForInputInLayer( this.DrawLayer, this.dragHandle );

        for ( int i = 0; i < this.controls.Count; i++ )
        {
            AbstractZenmevelControl control = this.controls[i];
            if ( !control.IsVisible )
                continue;
            control.CanReceiveMouseInput = this.CanReceiveMouseInput && ZenmevelGUIManager.Instance.GetWindowMayReceiveMouseInput( this );
            control.RenderNonGUI( R, this.DrawLayer, drawColor, this.Bounds, new Vector2( 0f, 0f ), MousePositionFromTopLeft );
        }
        this.SubclassCustomRender( R );
    }

    /// <summary>
    /// The IMGUI part (the active textbox), which has to run on every OnGUI call.
    /// </summary>
    internal void RenderGUI( Vector3 MousePositionFromTopLeft )
    {
        for ( int i = 0; i < this.controls.Count; i++ )
        {
            AbstractZenmevelControl control = this.controls[i];
            if ( control.IsVisible )
                control.Render( this.Bounds, new Vector2( 0f, 0f ), MousePositionFromTopLeft );
        }
    }

    /// <summary>
    /// Offers a newly pressed bind to the subclass; true means it was used.
    /// </summary>
    internal bool OfferKeyBind( KeyBind Bind )
    {
        return this.CustomHandleKeyboard( Bind );
    }

    /// <summary>
    /// The default keyboard handling: the navigation binds move the keyboard cursor and Confirm
    /// presses the control under it.
    /// </summary>
    internal bool HandleNavigationKeyBind( KeyBind Bind )
    {
        if ( !this.AllowsKeyboardNavigation || this.KeyboardNavigationMap == null )
            return false;
        switch ( Bind )
        {
            case KeyBind.Ingame_Up_UKB2:
                this.KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Up );
                return true;
            case KeyBind.Ingame_Down_UKB2:
                this.KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Down );
                return true;
            case KeyBind.Ingame_Left_UKB2:
                this.KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Left );
                return true;
            case KeyBind.Ingame_Right_UKB2:
                this.KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Right );
                return true;
            case KeyBind.Confirm:
                AbstractZenmevelControl current = this.KeyboardNavigationMap.GetCurrentControl();
                if ( current == null )
                    return false;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = current;
                return true;
        }
        return false;
    }
    #endregion
}
