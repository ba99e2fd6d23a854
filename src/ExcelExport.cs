/*
 * Collects rows of text cells in memory and writes them out as a spreadsheet with a single
 * worksheet. Callers fill an ExcelDataTable through AddRow and AddCell, then pass it to
 * ExportExcel, which replaces any file at the path and places each cell's Text by its row and
 * column position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using ExcelLibrary.SpreadSheet;

public class ExcelExport
{

  public static void ExportExcel (string FileName, ExcelDataTable Table)
  {
    // An empty table returns before the delete, so an existing file at the path is left as it was.
    if (Table.Rows.Count == 0)
      return;

    if (File.Exists(FileName))
      File.Delete(FileName);

    Workbook workbook = new Workbook();
    Worksheet worksheet = new Worksheet(Table.TableName);

    UInt16 rowIndex = 0;
    UInt16 cellIndex = 0;
    foreach (ExcelDataRow row in Table.Rows)
    {
      // Each row restarts at column 0, so rows with different cell counts give rows of different
      // widths in the sheet.
      cellIndex = 0;
      foreach (ExcelDataCell cell in row.Cells)
      {
        worksheet.Cells[rowIndex, cellIndex] = new Cell(cell.Text);
        cellIndex ++;
      }
      rowIndex ++;
    }

    workbook.Worksheets.Add(worksheet);
    workbook.Save(FileName);
  }
}

public class ExcelDataTable
{
  public List<ExcelDataRow> Rows = new List<ExcelDataRow>();
  public string TableName;


  public ExcelDataRow AddRow ()
  {
    ExcelDataRow row = new ExcelDataRow();
    Rows.Add(row);
    return row;
  }
}

public class ExcelDataRow
{
  public List<ExcelDataCell> Cells = new List<ExcelDataCell>();


  public ExcelDataCell AddCell (string Text, string Style)
  {
    ExcelDataCell item = new ExcelDataCell(Text, Style);
    Cells.Add(item);
    return item;
  }
}

public class ExcelDataCell
{
  public string Text;
  public string Style;

  public ExcelDataCell (string Text, string Style)
  {
    this.Text = Text;
    this.Style = Style;
  }
}
