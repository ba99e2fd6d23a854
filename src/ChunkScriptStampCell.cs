/*
 * One cell of a stamp grid, holding the chunk script variable for its position, its X and Y, links
 * to its four neighbours, and working fields for later steps. Cells are built only through the two
 * factories, and the neighbour links start null.
 */
using UnityEngine;

public class ChunkScriptStampCell {
    public ChunkScriptVariable Variable;
    public ChunkScriptVariable WorkingVariable = null;
    public string OriginalSliceFilename = "";
    public bool WorkingBool = false;
    public bool HaveLayersBeenPlaced = false;
    public int WorkingInt = -1;
    public int GroupNumber = -1;
    public int X = -1;
    public int Y = -1;
    public ChunkScriptStampCell CellAbove = null;
    public ChunkScriptStampCell CellBelow = null;
    public ChunkScriptStampCell CellToLeft = null;
    public ChunkScriptStampCell CellToRight = null;

    /// <summary>
    /// One static variable, created once and shared by every cell that CreateEmpty builds.
    /// </summary>
    private static ChunkScriptVariable EmptyVariable = ChunkScriptVariable.Create( ' ', null, null, 0, 0 );
    private ChunkScriptStampCell() {}
    public static ChunkScriptStampCell CreateEmpty( int X, int Y ) {
        return new ChunkScriptStampCell() {
            Variable = ChunkScriptStampCell.EmptyVariable,
            X = X,
            Y = Y
        };
    }
    public static ChunkScriptStampCell Create( ChunkScriptVariable Variable, int X, int Y ) {
        return new ChunkScriptStampCell() {
            Variable = Variable,
            X = X,
            Y = Y
        };
    }
}
