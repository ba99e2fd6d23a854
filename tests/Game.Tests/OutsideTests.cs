/*
 * Writes a two-row table through ExcelExport into a temporary .xls file, then reads it back with
 * NPOI's HSSF reader and checks each cell's text. The file is deleted whether or not the checks
 * pass.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests;

public class OutsideTests
{
	[Fact]
	public void ExportExcelWritesATableThatReadsBackCellForCell()
	{
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
		ExcelDataTable table = new ExcelDataTable { TableName = "Abilities" };
		ExcelDataRow header = table.AddRow();
		header.AddCell("Name", "");
		header.AddCell("Damage", "");
		ExcelDataRow row = table.AddRow();
		row.AddCell("Fireball", "");
		row.AddCell("12", "");
		try
		{
			ExcelExport.ExportExcel(file, table);

			using FileStream stream = File.OpenRead(file);
			// The sheet is found by the table's TableName, and the first row added to the table is
			// row 0.
			ISheet sheet = new HSSFWorkbook(stream).GetSheet("Abilities");
			Assert.Equal("Name", sheet.GetRow(0).GetCell(0).StringCellValue);
			Assert.Equal("Damage", sheet.GetRow(0).GetCell(1).StringCellValue);
			Assert.Equal("Fireball", sheet.GetRow(1).GetCell(0).StringCellValue);
			Assert.Equal("12", sheet.GetRow(1).GetCell(1).StringCellValue);
		}
		finally
		{
			File.Delete(file);
		}
	}
}
