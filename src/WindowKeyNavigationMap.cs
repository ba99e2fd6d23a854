/*
 * Keeps a row-and-column grid of controls for moving a keyboard cursor within a window. A control
 * can span several cells. Its top-left cell has no shunting direction. Its other cells shunt Left
 * in the first row and Up below it, so following shunts always leads back to the top-left cell.
 * The cursor starts unset and falls back to the default cell that AddControl records. A move steps
 * with wrap-around until it reaches a different visible control, follows shunts to that control's
 * top-left cell, and puts the cursor back if it finds nothing usable.
 */
using System;
using System.Collections.Generic;


public class WindowKeyNavigationMap
{
    /// <summary>
    /// Indexed [row][column]. AddControl pads every row to the same length, and
    /// GetResultingPosition relies on this by taking the column count from row 0.
    /// </summary>
    private readonly List<List<WindowKeyNavigationMapEntry>> ControlsByPosition = new List<List<WindowKeyNavigationMapEntry>>();

    /// <summary>
    /// The default cell stays -1 until a control is added with IsDefaultControl.
    /// </summary>
    private int DefaultColumn = -1;
    private int DefaultRow = -1;

    /// <summary>
    /// A value of -1 means unset; every read then copies the default cell first.
    /// </summary>
    private int CurrentColumn = -1;
    private int CurrentRow = -1;

    private WindowKeyNavigationMap()
    {
    }
    public static WindowKeyNavigationMap Create()
    {
        WindowKeyNavigationMap toReturn = new WindowKeyNavigationMap();
        return toReturn;
    }

    /// <summary>
    /// Returns null when no default exists. An empty cell gives its entry's Control, which the
    /// movement code treats as nothing there.
    /// </summary>
    public AbstractZenmevelControl GetCurrentControl()
    {
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            return null;
        }
        return ControlsByPosition[CurrentRow][CurrentColumn].Control;
    }

    private WindowKeyNavigationDirection GetCurrentShuntingDirection()
    {
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            return WindowKeyNavigationDirection.None;
        }
        return ControlsByPosition[CurrentRow][CurrentColumn].ShuntingDirection;
    }


    public void MoveCursorInDirection(WindowKeyNavigationDirection Direction)
    {
        HelperActuallyDoCursorMovement(Direction, false);
    }

    /// <summary>
    /// Returns whether any step wrapped. The current fields are passed as out arguments, so each
    /// step writes the new cell straight into the cursor. Example: row 0 holds A at column 0 and B
    /// spanning columns 1–2. Moving Left from A wraps to column 2, which holds B, so didWrap is
    /// true. Column 2 shunts Left to column 1, whose direction is None, so the cursor ends at
    /// (0,1).
    /// </summary>
    private bool HelperActuallyDoCursorMovement(WindowKeyNavigationDirection Direction, bool DoNotActuallyMoveCursor)
    {
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            return false;
        }

        bool didWrap = false;
        AbstractZenmevelControl startingControl = GetCurrentControl();
        int tempRow = CurrentRow;
        int tempColumn = CurrentColumn;

        WindowKeyNavigationDirection effectiveDirection = Direction;

        //keep moving the selection until we have a control that is NOT null, and whose visibility is true
        AbstractZenmevelControl curControl = null;
        // A single budget of 100 steps covers both loops, so a grid with no other visible control
        // cannot loop forever.
        int leftAtFail = 100;
        // Keeps stepping past empty cells, hidden controls and the starting control's own cells.
        while (curControl == null || curControl == startingControl || !curControl.IsVisible)
        {
            if (GetResultingPosition(effectiveDirection, out CurrentRow, out CurrentColumn))
                didWrap = true;
            curControl = GetCurrentControl();
            leftAtFail--;
            if (leftAtFail <= 0)
                break;
        }
        // perform directional shunts until we resolve a movement request
        effectiveDirection = GetCurrentShuntingDirection();
        // The first loop may stop on a spanned cell, so this loop follows shunts back to the
        // top-left cell.
        while (!(effectiveDirection == WindowKeyNavigationDirection.None))
        {
            if (GetResultingPosition(effectiveDirection, out CurrentRow, out CurrentColumn))
                didWrap = true;

            WindowKeyNavigationDirection newEffectiveDir = GetCurrentShuntingDirection();
            // If the new cell has no direction but is empty, the loop keeps the previous direction
            // and steps again.
            if (newEffectiveDir != WindowKeyNavigationDirection.None)
                effectiveDirection = newEffectiveDir;
            //couldn't shunt further, return what we have
            else if (GetCurrentControl() != null) break;

            leftAtFail--;
            if (leftAtFail <= 0)
                break;
        }
        // Restores the saved cell for a probe, or when the move found nothing new.
        if (GetCurrentControl() == null || DoNotActuallyMoveCursor || GetCurrentControl() == startingControl)
        {
            //reset
            this.CurrentRow = tempRow;
            this.CurrentColumn = tempColumn;
        }
        return didWrap;
    }
    /// <summary>
    /// Computes one step from the current cell and returns true when it wrapped. For example, Up
    /// from row 0 in a three-row grid goes to row 2. None leaves the cell unchanged.
    /// </summary>
    private bool GetResultingPosition(WindowKeyNavigationDirection Direction, out int ToRow, out int ToColumn)
    {
        bool didWrap = false;
        ToRow = CurrentRow;
        ToColumn = CurrentColumn;
        switch (Direction)
        {
            case WindowKeyNavigationDirection.None:
                {
                    break;
                }
            case WindowKeyNavigationDirection.Up:
                {
                    ToRow--;
                    if (ToRow < 0)
                    {
                        didWrap = true;
                        ToRow = ControlsByPosition.Count - 1;
                    }
                    break;
                }

            case WindowKeyNavigationDirection.Right:
                {
                    ToColumn++;
                    if (ToColumn >= ControlsByPosition[0].Count)
                    {
                        didWrap = true;
                        ToColumn = 0;
                    }
                    break;
                }
            case WindowKeyNavigationDirection.Down:
                {
                    ToRow++;
                    if (ToRow >= ControlsByPosition.Count)
                    {
                        didWrap = true;
                        ToRow = 0;
                    }
                    break;
                }


            case WindowKeyNavigationDirection.Left:
                {
                    ToColumn--;
                    if (ToColumn < 0)
                    {
                        didWrap = true;
                        ToColumn = ControlsByPosition[0].Count - 1;
                    }
                    break;
                }
        }
        return didWrap;
    }
    /// <summary>
    /// Throws if either count is zero. It adds rows and pads every row with empty entries up to the
    /// widest column needed. Later calls overwrite overlapping cells. Example: (X, column 1, row 0,
    /// 2 columns, 2 rows) marks (0,1) None, (0,2) Left, and (1,1) and (1,2) Up.
    /// </summary>
    public void AddControl(AbstractZenmevelControl Control, int StartingColumn, int StartingRow, int NumberOfColumns, int NumberOfRows, bool IsDefaultControl = false)
    {
        if (NumberOfRows == 0 || NumberOfColumns == 0) throw new ArgumentException("<= 0 rows or columns");

        int endIndexRow = StartingRow + NumberOfRows - 1;
        int endIndexColumn = StartingColumn + NumberOfColumns - 1;
        while (ControlsByPosition.Count <= endIndexRow)
            ControlsByPosition.Add(new List<WindowKeyNavigationMapEntry>());


        int maxColumns = ControlsByPosition.Count <= 0 ? 0 : ControlsByPosition[0].Count;
        if (maxColumns < endIndexColumn + 1) maxColumns = endIndexColumn + 1;
        for (int rowIndex = 0; rowIndex < ControlsByPosition.Count; rowIndex++)
        {
            List<WindowKeyNavigationMapEntry> row = ControlsByPosition[rowIndex];
            while (row.Count < maxColumns)
                row.Add(WindowKeyNavigationMapEntry.EmptyInstance);
        }

        bool isFirstEntryOverall = true;
        for (int rowIndex = StartingRow; rowIndex <= endIndexRow; rowIndex++)
        {
            List<WindowKeyNavigationMapEntry> row = ControlsByPosition[rowIndex];
            for (int columnIndex = StartingColumn; columnIndex <= endIndexColumn; columnIndex++)
            {
                WindowKeyNavigationMapEntry entryToAdd;
                entryToAdd.Control = Control;
                if (isFirstEntryOverall)
                {
                    entryToAdd.ShuntingDirection = WindowKeyNavigationDirection.None;
                    if (IsDefaultControl)
                    {
                        DefaultRow = rowIndex;
                        DefaultColumn = columnIndex;
                    }
                    isFirstEntryOverall = false;
                }
                else
                {
                    if (rowIndex == StartingRow)
                        entryToAdd.ShuntingDirection = WindowKeyNavigationDirection.Left;
                    else
                        entryToAdd.ShuntingDirection = WindowKeyNavigationDirection.Up;
                }

                row[columnIndex] = entryToAdd;
            }
        }

    }
    /// <summary>
    /// Sets the column as given; -1 makes the next read fall back to the default.
    /// </summary>
    public void SetColumnManually(int NewColumn)
    {
        this.CurrentColumn = NewColumn;
    }
    public void SetRowManually(int NewRow)
    {
        this.CurrentRow = NewRow;
    }
    /// <summary>
    /// Logs one character per cell and one line per row: the direction symbols for filled cells,
    /// '_' for an empty cell with no direction, and '?' otherwise.
    /// </summary>
    public void DebugLogState()
    {
        ZenmevelCharacterBuffer buf = new ZenmevelCharacterBuffer();
        for (int rowIndex = 0; rowIndex < ControlsByPosition.Count; rowIndex++)
        {
            List<WindowKeyNavigationMapEntry> row = ControlsByPosition[rowIndex];
            for (int columnIndex = 0; columnIndex < row.Count; columnIndex++)
            {
                WindowKeyNavigationMapEntry curEntry = row[columnIndex];
                if (curEntry.Control != null)
                {
                    //it's legit 
                    switch (curEntry.ShuntingDirection)
                    {
                        case WindowKeyNavigationDirection.None: buf.Add('*'); break;
                        case WindowKeyNavigationDirection.Up: buf.Add('^'); break;
                        case WindowKeyNavigationDirection.Right: buf.Add('>'); break;
                        case WindowKeyNavigationDirection.Down: buf.Add('v'); break;
                        case WindowKeyNavigationDirection.Left: buf.Add('<'); break;
                    }
                }
                else
                {
                    //bad!
                    if (curEntry.ShuntingDirection == WindowKeyNavigationDirection.None)
                        buf.Add('_');
                    else
                        buf.Add('?');
                }
            }
            buf.Add('\n');
        }
        ZenmevelDebugging.ZenmevelDebugLog(buf.ToString(), Verbosity.Silent);
    }

    /// <summary>
    /// Probes a move without keeping it and returns true unless reaching the next control needed a
    /// wrap.
    /// </summary>
    public bool GetControlExistsInDirectionWithoutWrappingAround(WindowKeyNavigationDirection Direction)
    {
        return !HelperActuallyDoCursorMovement(Direction, true);
    }
}
