// Stand-in for the ExcelLibrary spreadsheet library (ExcelLibrary.SpreadSheet): a workbook of worksheets that
// Save writes as a real Excel 97-2003 (.xls) file by handing the cells on to NPOI.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary.SpreadSheet
{
	public class Workbook
	{
		public List<Worksheet> Worksheets = new List<Worksheet>();

		/// <summary>
		/// Writes every worksheet, in order, with each cell's value as text; an existing file is replaced.
		/// </summary>
		public void Save(string file)
		{
			HSSFWorkbook output = new HSSFWorkbook();
			foreach (Worksheet worksheet in Worksheets)
			{
				ISheet sheet = output.CreateSheet(worksheet.Name);
				foreach (KeyValuePair<(int Row, int Column), Cell> entry in worksheet.Cells.Entries)
				{
					IRow row = sheet.GetRow(entry.Key.Row) ?? sheet.CreateRow(entry.Key.Row);
					row.CreateCell(entry.Key.Column).SetCellValue(entry.Value.Value == null ? "" : entry.Value.Value.ToString());
				}
			}
			using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
				output.Write(stream);
		}
	}
}
