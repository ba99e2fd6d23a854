// Stand-in for the ExcelLibrary spreadsheet library (ExcelLibrary.SpreadSheet): a sheet's cells by row and column.
using System.Collections.Generic;

namespace ExcelLibrary.SpreadSheet
{
	public class CellCollection
	{
		internal readonly Dictionary<(int Row, int Column), Cell> Entries = new Dictionary<(int Row, int Column), Cell>();

		public Cell this[int row, int col]
		{
			set { Entries[(row, col)] = value; }
		}
	}
}
