// Stand-in for the ExcelLibrary spreadsheet library (ExcelLibrary.SpreadSheet): one cell's value.
namespace ExcelLibrary.SpreadSheet
{
	public class Cell
	{
		public object Value;

		public Cell(object value)
		{
			Value = value;
		}
	}
}
