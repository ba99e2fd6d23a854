// Stand-in for the ExcelLibrary spreadsheet library (ExcelLibrary.SpreadSheet): a named sheet and its cells.
namespace ExcelLibrary.SpreadSheet
{
	public class Worksheet
	{
		public string Name;
		public CellCollection Cells = new CellCollection();

		public Worksheet(string name)
		{
			Name = name;
		}
	}
}
