using System;
using UnityEngine;

/// <summary>
/// The mouse as the GUI and the game see it. Once per Update, UpdateMouseLocationFromUpdate reads
/// the engine's Input and builds ExtendedUseEvent: a MouseDown or MouseUp when a button went down
/// or up this frame, else a MouseMove. The event lasts the whole frame, through every OnGUI call,
/// until a control takes it with ConsumeMouseDownEvent.
/// </summary>
public class ZenmevelMouseInput
{
    public static ZenmevelMouseInput Instance = new ZenmevelMouseInput();

    /// <summary>
    /// Two presses of the same button closer together than this make a double click.
    /// </summary>
    private const double DOUBLE_CLICK_SECONDS = 0.35;

    public Event ExtendedUseEvent = new Event();
    /// <summary>
    /// The mouse in screen pixels from the top left.
    /// </summary>
    public ZenmevelPoint ScreenPoint;
    /// <summary>
    /// The mouse in world coordinates, through the game's current viewport.
    /// </summary>
    public ZenmevelPoint WorldPoint;
    public Vector3 MousePositionFromTopLeft;

    private ClickType clickType = ClickType.None;
    private bool isDoubleClick = false;
    private DateTime lastMouseDownTime = DateTime.MinValue;
    private int lastMouseDownButton = -1;
    private readonly bool[] pressCounted = new bool[3];

    private ZenmevelMouseInput()
    {
    }

    public void UpdateMouseLocationFromUpdate()
    {
        Vector3 raw = Input.mousePosition;
        this.MousePositionFromTopLeft = new Vector3( raw.x, Screen.height - raw.y, 0f );
        this.ScreenPoint = ZenmevelPoint.Create( Mathf.RoundToInt( this.MousePositionFromTopLeft.x ), Mathf.RoundToInt( this.MousePositionFromTopLeft.y ) );

        Game game = Game.Instance;
        if ( game != null && game.ActualWidth > 0 && game.ActualHeight > 0 )
            this.WorldPoint = ZenmevelPoint.Create( game.ViewportX + Mathf.RoundToInt( this.ScreenPoint.X * (float)game.ViewportWidth / game.ActualWidth ),
                                                    game.ViewportY + Mathf.RoundToInt( this.ScreenPoint.Y * (float)game.ViewportHeight / game.ActualHeight ) );

        Event e = new Event();
        e.mousePosition = new Vector2( this.MousePositionFromTopLeft.x, this.MousePositionFromTopLeft.y );
        e.type = EventType.MouseMove;
        for ( int button = 0; button < 3; button++ )
        {
            if ( Input.GetMouseButtonDown( button ) )
            {
                e.type = EventType.MouseDown;
                e.button = button;
                // Update reads the mouse twice in a frame (MainCameraLogic.MainUpdateLogic and
                // ActuallyRender): a press is timed once, or it would be a double click of itself.
                if ( !this.pressCounted[button] )
                {
                    this.pressCounted[button] = true;
                    DateTime now = DateTime.Now;
                    this.isDoubleClick = this.lastMouseDownButton == button && ( now - this.lastMouseDownTime ).TotalSeconds < DOUBLE_CLICK_SECONDS;
                    this.lastMouseDownTime = now;
                    this.lastMouseDownButton = button;
                    this.clickType = button == 0 ? ClickType.Left : button == 1 ? ClickType.Right : ClickType.Middle;
                }
                break;
            }
            this.pressCounted[button] = false;
            if ( Input.GetMouseButtonUp( button ) )
            {
                e.type = EventType.MouseUp;
                e.button = button;
                break;
            }
        }
        this.ExtendedUseEvent = e;
    }

    /// <summary>
    /// Marks this frame's mouse press as taken, so no other control (and not the game) acts on it.
    /// A release is left alone: every control that was held down needs to see it.
    /// </summary>
    public void ConsumeMouseDownEvent()
    {
        if ( this.ExtendedUseEvent.type == EventType.MouseDown )
            this.ExtendedUseEvent.Use();
        Event current = Event.current;
        if ( current != null && current.type == EventType.MouseDown )
            current.Use();
    }

    /// <summary>
    /// Which button made the last GUI mouse press.
    /// </summary>
    public ClickType ForGUI_GetClickType()
    {
        return this.clickType;
    }

    /// <summary>
    /// Whether the last GUI mouse press was the second of a double click.
    /// </summary>
    public bool ForGUI_GetIsDoubleClick()
    {
        return this.isDoubleClick;
    }
}
