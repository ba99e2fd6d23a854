/*
 * A named grid of stamp cells, held as a list of rows indexed by y and then x. Cells starts null
 * after Create and must be assigned before use; cleanup unlinks the cells and then empties the
 * grid.
 */
using System.Collections.Generic;

public class ChunkScriptStamp {
    public string StampName = null;
    public List<List<ChunkScriptStampCell>> Cells = null;

    private ChunkScriptStamp() {}

    public static ChunkScriptStamp Create( string StampName ) {
        return new ChunkScriptStamp() {
            StampName = StampName
        };
    }

    /// <summary>
    /// Cells must be assigned before this call. Each cell's four neighbour links are cleared before
    /// the rows are emptied, so the cells no longer reference each other.
    /// </summary>
    public void CleanupAfterAllUseIsDone() {
        for ( int i = 0; i < this.Cells.Count; i++ ) {
            List<ChunkScriptStampCell> row = this.Cells[ i ];
            if ( row != null ) {
                for ( int j = 0; j < row.Count; j++ ) {
                    ChunkScriptStampCell cell = row[ j ];
                    cell.CellAbove = null;
                    cell.CellBelow = null;
                    cell.CellToLeft = null;
                    cell.CellToRight = null;

                }
                row.Clear();
            }
        }
        this.Cells.Clear();
    }
}
