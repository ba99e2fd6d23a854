using System;
using UnityEngine;

public partial class Game {
    #region Input
    /// <summary>
    /// What holds each KeyBind down this frame, indexed by (int)KeyBind; None when nothing does.
    /// </summary>
    public readonly InputSource[] ActiveKeyBinds = new InputSource[(int)KeyBind.Length];
    /// <summary>
    /// Set on the frame a bind is first pressed and kept until the directly controlled entity
    /// handles it (or its chunk clears it while paused).
    /// </summary>
    public readonly InputSource[] DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress = new InputSource[(int)KeyBind.Length];
    public float AmountOfTimeSinceWindowOpen = 0f;
    public bool HasIssuedPauseCommandSinceFocusWasLost = false;

    /// <summary>
    /// Once per frame: the binds held last frame are let go, the bound keys and the axes are read again, and the
    /// mouse buttons report what they hold.
    /// </summary>
    public void CheckInput() {
        for ( int i = 0; i < ActiveKeyBinds.Length; i++ )
            ActiveKeyBinds[i] = InputSource.None;
        InputBindingSet.Current.LogHeldBinds();
        CustomAxisInternalData.CheckAllAxes();
        ProcessMouseButtons();
        OpenMenusFromKeys();
        HandleGameKeyBinds();
    }

    /// <summary>
    /// In a running game with no other window up (the HUD windows, which cannot be closed
    /// automatically, do not count), OpenMenu opens the escape menu and
    /// OpenReference_StrategicOverview the strategic overview. A press is used up either way, so
    /// one made while another window was up (Escape also cancels windows) opens nothing later.
    /// </summary>
    private void OpenMenusFromKeys() {
        bool openMenu = DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenMenu] != InputSource.None;
        bool openOverview = DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenReference_StrategicOverview] != InputSource.None;
        DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenMenu] = InputSource.None;
        DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenReference_StrategicOverview] = InputSource.None;
        if ( !openMenu && !openOverview )
            return;
        if ( RunStatus == RunStatus.GameStart || ProcessMode == ProcessMode.MultiplayerServer
            || LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null
            || ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) )
            return;
        if ( openMenu )
            EscapeMenu.Instance.Show();
        else {
            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            ReferenceMenu.Instance.IsFromWorldMapMenu = false;
            ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.StrategicOverview );
        }
    }

    private static readonly KeyBind[] GameKeyBinds = new KeyBind[] {
        KeyBind.TriggerAllPointsOfInterest, KeyBind.EnterNPCMovementMode, KeyBind.Debug, KeyBind.DebugCollision,
        KeyBind.DebugGhostInvisible, KeyBind.DebugBaseTileLayerInfo, KeyBind.DebugCTLTileLayerInfo, KeyBind.DebugEntityAlignmentMode,
        KeyBind.StartStopPerFrameDebugger, KeyBind.NextFrameInPerFrameDebugger, KeyBind.DebugReloadParticlePatterns,
        KeyBind.DebugReloadLanguageFiles, KeyBind.DebugShowAllRegions, KeyBind.DebugEscapeToWorldMap, KeyBind.OpenDebugMenu };

    /// <summary>
    /// In a running game, with no other window up: TriggerAllPointsOfInterest explores the points of
    /// interest on screen (in a chunk), EnterNPCMovementMode picks the helper here for a move order (on
    /// the world map). The debugging binds act only in developer mode. A press is used up either way.
    /// </summary>
    private void HandleGameKeyBinds() {
        for ( int i = 0; i < GameKeyBinds.Length; i++ ) {
            KeyBind bind = GameKeyBinds[i];
            if ( DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)bind] == InputSource.None )
                continue;
            DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)bind] = InputSource.None;
            if ( RunStatus == RunStatus.GameStart || ProcessMode == ProcessMode.MultiplayerServer
                || LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null )
                continue;
            GameEntity player = LocalPlayerAccount.CurrentlyControlledEntity;
            if ( !ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) ) {
                if ( bind == KeyBind.TriggerAllPointsOfInterest && player.CurrentChunk != null ) {
                    QueuedAbilityUse use = QueuedAbilityUse.Create( player, null, Ability.Create( AbilityType.TriggerExplorationOfPointsOfInterestInRectangle ) );
                    use.OriginPoint = ZenmevelPoint.Create( ViewportX, ViewportY );
                    use.TargetPoint = ZenmevelPoint.Create( ViewportX + ViewportWidth, ViewportY + ViewportHeight );
                    player.TryToUseAbility( use );
                }
                else if ( bind == KeyBind.EnterNPCMovementMode && player.CurrentChunk == null )
                    ReferenceMenu.ReferenceSectionData.DoMovementModeControlsOrAction( null );
            }
            if ( !IsDeveloperMode )
                continue;
            switch ( bind ) {
                case KeyBind.Debug: ZenmevelRawGUIManager.Instance.DebugDisplayOn = !ZenmevelRawGUIManager.Instance.DebugDisplayOn; break;
                case KeyBind.DebugCollision: DebugShowCollisionBoxes = !DebugShowCollisionBoxes; break;
                case KeyBind.DebugGhostInvisible: DebugHideGhost = !DebugHideGhost; break;
                case KeyBind.DebugBaseTileLayerInfo: DebugShowBaseTileLayerInfo = !DebugShowBaseTileLayerInfo; break;
                case KeyBind.DebugCTLTileLayerInfo: DebugShowCTLTileLayerInfo = !DebugShowCTLTileLayerInfo; break;
                case KeyBind.DebugEntityAlignmentMode:
                    EntityAlignmentEditorWindow.Instance.ShouldBeDrawnNextGUIFrame = !EntityAlignmentEditorWindow.Instance.ShouldBeDrawnNextGUIFrame;
                    EntityAlignmentEditorWindow.Instance.PopulateEntityTypes();
                    break;
                // -1 runs every step, 0 holds the game still, a count above 0 runs that many steps.
                case KeyBind.StartStopPerFrameDebugger: NumberOfDebuggingStepsRemaining = NumberOfDebuggingStepsRemaining < 0 ? 0 : -1; break;
                case KeyBind.NextFrameInPerFrameDebugger: if ( NumberOfDebuggingStepsRemaining >= 0 ) NumberOfDebuggingStepsRemaining++; break;
                case KeyBind.DebugReloadParticlePatterns: ParticlePatternData.ReadAllExternalConfigurationDataFromDisk(); break;
                case KeyBind.DebugReloadLanguageFiles: global::Language.Initialize( global::Language.Current.LanguageName ); break;
                case KeyBind.DebugShowAllRegions:
                    for ( int r = 0; r < World.Instance.AllRegions.Count; r++ )
                        World.Instance.AllRegions[r].FlagAsScouted();
                    break;
                case KeyBind.DebugEscapeToWorldMap:
                    if ( player.CurrentChunk != null )
                        player.TryToUseChunkTransitionAbility( AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true );
                    break;
                case KeyBind.OpenDebugMenu: DeveloperHijinksWindow.Instance.Show(); break;
            }
        }
    }

    /// <summary>
    /// The first frame a bind goes down; remembered until the controlled entity handles it.
    /// </summary>
    public void OnKeyDownFirst( KeyBind Bind, InputSource Source ) {
        if ( Bind <= KeyBind.None || Bind >= KeyBind.Length )
            return;
        DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
    }

    public void LogKeyDown( KeyBind Bind, InputSource Source ) {
        LogKeyDown( Bind, Source, 1f );
    }

    /// <summary>
    /// A bind held this frame. The magnitude only says how far an axis was pushed; a bind is held
    /// or not.
    /// </summary>
    public void LogKeyDown( KeyBind Bind, InputSource Source, float Magnitude ) {
        if ( Bind <= KeyBind.None || Bind >= KeyBind.Length )
            return;
        if ( Magnitude <= 0f )
            return;
        ActiveKeyBinds[(int)Bind] = Source;
    }

    /// <summary>
    /// Everything held or waiting is dropped, so keys pressed while the window was away do not act
    /// once it is back.
    /// </summary>
    public void ClearAllInputDueToHavingRecentlyRegainedFocus() {
        for ( int i = 0; i < ActiveKeyBinds.Length; i++ ) {
            ActiveKeyBinds[i] = InputSource.None;
            DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[i] = InputSource.None;
        }
        mouseButtonsDownFromGUI[MOUSE_BUTTON_LEFT] = false;
        mouseButtonsDownFromGUI[MOUSE_BUTTON_RIGHT] = false;
        mouseButtonsDownFromGUI[MOUSE_BUTTON_MIDDLE] = false;
    }

    private readonly bool[] mouseButtonsDownFromGUI = new bool[3];
    private bool mouseEventWasUsedByGUI = false;

    /// <summary>
    /// Before the windows draw: a mouse press or release in this GUI event is noted, so the game
    /// can act on it if no window takes it.
    /// </summary>
    public void CheckMouseInputFromGUIBeforeDrawGUI() {
        mouseEventWasUsedByGUI = false;
        Event e = Event.current;
        if ( e == null || !e.isMouse )
            return;
        if ( e.button < 0 || e.button >= mouseButtonsDownFromGUI.Length )
            return;
        if ( e.type == EventType.MouseDown )
            mouseButtonsDownFromGUI[e.button] = true;
        else if ( e.type == EventType.MouseUp )
            mouseButtonsDownFromGUI[e.button] = false;
    }

    /// <summary>
    /// After the windows draw: a press that a window used belongs to that window, not the game.
    /// </summary>
    public void CheckMouseInputFromGUIAfterDrawGUI() {
        Event e = Event.current;
        if ( e == null )
            return;
        if ( e.type == EventType.Used ) {
            mouseEventWasUsedByGUI = true;
            for ( int i = 0; i < mouseButtonsDownFromGUI.Length; i++ )
                mouseButtonsDownFromGUI[i] = false;
        }
    }

    /// <summary>
    /// The left and right buttons fire the primary and secondary abilities while they are down
    /// outside any window.
    /// </summary>
    private void ProcessMouseButtons() {
        if ( mouseEventWasUsedByGUI || !GetIsMouseCursorInsideGameWindow() )
            return;
        if ( mouseButtonsDownFromGUI[MOUSE_BUTTON_LEFT] ) {
            if ( ActiveKeyBinds[(int)KeyBind.Ingame_UsePrimaryAbility_UKB1] == InputSource.None )
                OnKeyDownFirst( KeyBind.Ingame_UsePrimaryAbility_UKB1, InputSource.Mouse );
            LogKeyDown( KeyBind.Ingame_UsePrimaryAbility_UKB1, InputSource.Mouse );
        }
        if ( mouseButtonsDownFromGUI[MOUSE_BUTTON_RIGHT] ) {
            if ( ActiveKeyBinds[(int)KeyBind.Ingame_UseSecondaryAbility_UKB2] == InputSource.None )
                OnKeyDownFirst( KeyBind.Ingame_UseSecondaryAbility_UKB2, InputSource.Mouse );
            LogKeyDown( KeyBind.Ingame_UseSecondaryAbility_UKB2, InputSource.Mouse );
        }
    }

    public bool GetIsMouseCursorInsideGameWindow() {
        Vector3 mouse = Input.mousePosition;
        return mouse.x >= 0 && mouse.y >= 0 && mouse.x < Screen.width && mouse.y < Screen.height;
    }

    /// <summary>
    /// Runs even without focus: a single-player game that loses focus pauses once, and
    /// only once until focus returns.
    /// </summary>
    public void CheckPauseStatus() {
        // With focus back, a single-player game (paused only by losing focus) runs again.
        if ( ApplicationHasFocus && ProcessMode == ProcessMode.SinglePlayer && RunStatus == RunStatus.Paused )
            SetRunStatus( RunStatus.Running );
        if ( ApplicationHasFocus || HasIssuedPauseCommandSinceFocusWasLost )
            return;
        if ( ProcessMode != ProcessMode.SinglePlayer || RunStatus != RunStatus.Running )
            return;
        HasIssuedPauseCommandSinceFocusWasLost = true;
        IsPausing = true;
    }
    #endregion
}
