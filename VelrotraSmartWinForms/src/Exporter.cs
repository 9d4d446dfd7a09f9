using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Xml;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Класс для экспорта данных в MS Excel, XML, CSV
	/// </summary>
	public class Exporter
	{
		#region области листа Excel
		private enum ExcelArea
		{
			Corner,
			ColTitles,
			RowTitles,
			ColHeaders,
			RowHeaders,
			Data
		}

		#endregion

		/// <summary>
		/// A header counts as a total when any one of its members is a total, so a tuple that mixes
		/// regular and total members is dropped as a whole.
		/// </summary>
		protected static bool IsTotalHeader(DataSlice.Header header)
		{
			for (int i = 0; i < header.Count; i++)
				if (header[i].TotalMember)
					return true;
			return false;
		}

		/// <summary>
		/// Converts a 1-based column number to letters plus the row number. For example, 26 gives
		/// "Z", 28 gives "AB", and (28, 5) gives "AB5". A column of 0 or less yields only the row
		/// number.
		/// </summary>
		private static string ExcelCellName(int columnNumber, int rowNumber)
		{
			string columnName = string.Empty;
			while (columnNumber > 0)
			{
				int m = (columnNumber - 1) % 26;
				columnName = Convert.ToChar('A' + m) + columnName;
				// Subtracting m before dividing makes Z map to 26 rather than carrying into the
				// next letter.
				columnNumber = (columnNumber - m)/26;
			}
			return columnName + rowNumber;
		}

		/// <summary>
		/// A field that holds the separator, a quote or a line break is quoted, its quotes doubled.
		/// </summary>
		private static string CsvField(string text)
		{
			if (text != null && text.IndexOfAny(new char[] { ';', '"', '\r', '\n' }) >= 0)
				return '"' + text.Replace("\"", "\"\"") + '"';
			return text;
		}

		internal static void ExportToCSV(DataSlice data, System.IO.Stream stream)
		{
			// Writes in the system ANSI code page. Each value is followed by ';', so every line
			// ends with a separator.
			using (StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.Default))
			{
				// названия колонок -------------------
				DataSlice.Header header = null;
				// Writes one header line per column-axis level. The leading separators leave room
				// for the row-header columns so the captions line up over the data.
				for (int rank = 0; rank < data.ColAxis.Rank; rank++)
				{
					// пустое пространство заголовков строк ------
					for (int j = 0; j < data.RowAxis.Rank; j++)
						sw.Write(';');
					// заголовки колонок
					for (int i = 0; i < data.ColAxis.Count; i++)
					{
						header = data.ColAxis[i];
						if (IsTotalHeader(header))
							continue;
						sw.Write(CsvField(header[rank].Caption) + ";");
					}
					sw.Write("\n");
				}
				// ------------------------------------
				for (int i = 0; i < data.Cells.RowCount; i++)
				{
					header = data.RowAxis[i];
					if (IsTotalHeader(header))
						continue;
					for (int rank = 0; rank < data.RowAxis.Rank; rank++)
						sw.Write(CsvField(header[rank].Caption) + ";");
					for (int j = 0; j < data.Cells.ColCount; j++)
					{
						// Total columns are skipped here just as they are in the header lines, so
						// data fields stay under their captions.
						if (IsTotalHeader(data.ColAxis[j]))
							continue;
						DataSlice.Cell cell = data.Cells[i, j];
						// A null value produces an empty field, but the separator is still written
						// so the columns keep their positions.
						if (cell.Value != null)
							sw.Write(CsvField(cell.Value.ToString()));
						sw.Write(';');
					}
					sw.Write("\n");
				}
			}
		}

		internal static void ExportToXML(DataSlice data, string[] colTitles, string[] rowTitles, System.IO.Stream stream)
		{
			using (XmlTextWriter xw = new XmlTextWriter(stream, null))
			{
				xw.WriteStartDocument();
				xw.WriteStartElement("report");
				// Maps output column positions to slice column indexes. Only the first totalCount
				// entries are filled.
				int[] indexes = new int[data.ColAxis.Count];

				int totalCount;
				xw.WriteStartElement("axes");
				xw.WriteStartElement("columns");
				// Titles beyond the axis rank are ignored. A missing title just produces fewer
				// header elements.
				for (totalCount = 0; totalCount < data.ColAxis.Rank && totalCount < colTitles.Length; totalCount++)
					xw.WriteElementString("header", colTitles[totalCount]);
				xw.WriteEndElement();
				xw.WriteStartElement("rows");
				for (totalCount = 0; totalCount < data.RowAxis.Rank && totalCount < rowTitles.Length; totalCount++)
					xw.WriteElementString("header", rowTitles[totalCount]);
				xw.WriteEndElement();
				xw.WriteEndElement();

				xw.WriteStartElement("columns");
				totalCount = 0;
				for (int j = 0; j < data.Cells.ColCount && j < data.ColAxis.Count ; j++)
					if (!IsTotalHeader(data.ColAxis[j]))
					{
						DataSlice.Header header = data.ColAxis[j];
						xw.WriteStartElement("column");
						foreach (DataSlice.HeaderMember m in header)
							xw.WriteElementString("header", m.Caption);
						xw.WriteEndElement();
						indexes[totalCount++] = j;
					}
				xw.WriteEndElement();

				xw.WriteStartElement("rows");
				for (int j = 0; j < data.RowAxis.Count && j < data.Cells.RowCount; j++)
					if (!IsTotalHeader(data.RowAxis[j]))
					{
						DataSlice.Header header = data.RowAxis[j];
						xw.WriteStartElement("row");
						foreach (DataSlice.HeaderMember m in header)
							xw.WriteElementString("header", m.Caption);

						for (int i = 0; i < totalCount; i++)
						{
							DataSlice.Cell cell = data.Cells[j, indexes[i]];
							if (cell.Value != null)
							{
								xw.WriteStartElement("cell");
								// The col attribute is the position among the exported columns,
								// with totals already removed. It is not the slice column index.
								xw.WriteAttributeString("col", i.ToString());
								xw.WriteValue(cell.Value);
								xw.WriteEndElement();
							}
						}
						xw.WriteEndElement();
					}
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.WriteEndDocument();
			}
		}

		internal static void ExportToXLS(DataSlice data, string[] colTitles, string[] rowTitles, bool excel2003)
		{
			// Slice rows run down sheet rows and slice columns across sheet columns.
			int maxSheetRows = 65536;
			int maxSheetCols = 256;

			Excel.Application excelApp = new Excel.Application();
			excelApp.SheetsInNewWorkbook = 1;
			try
			{
				Excel.Workbook newWorkbook = excelApp.Workbooks.Add(Type.Missing);
				Excel.Worksheet sheet1 = (Excel.Worksheet) newWorkbook.Sheets[1];
				if (!excel2003)
				{
					string[] versionParts = excelApp.Version.Split('.');
					int version;
					// The larger grid of 1048576 rows by 16384 columns is used only from version
					// 12 on, and only when the workbook is not in compatibility mode.
					if (int.TryParse(versionParts[0], out version) && version >= 12 && !newWorkbook.Excel8CompatibilityMode)
					{
						maxSheetRows = 1048576;
						maxSheetCols = 16384;
					}
				}

				int[] colIndexes = new int[data.ColAxis.Count];
				int[] rowIndexes = new int[data.RowAxis.Count];

				int totalColCount = 0;
				int totalRowCount = 0;

				for (int j = 0; j < data.Cells.ColCount; j++)
					if (!IsTotalHeader(data.ColAxis[j]))
						colIndexes[totalColCount++] = j;

				for (int i = 0; i < data.Cells.RowCount; i++)
					if (!IsTotalHeader(data.RowAxis[i]))
						rowIndexes[totalRowCount++] = i;

				// Column headers take the top sheet rows and row headers the left sheet columns.
				int headerRows = data.ColAxis.Rank;
				int headerCols = data.RowAxis.Rank;
				// The header levels take space on every sheet, so the room left for data shrinks
				// by the axis ranks.
				maxSheetRows -= headerRows;
				maxSheetCols -= headerCols;

				// Splits the data into blocks of at most cc slice rows by tc slice columns. Each
				// block goes on its own sheet, added after the previous one, and every block after
				// the first gets a new sheet.
				for (int j = 0; j < totalRowCount; )
				{
					int cc = (totalRowCount - j) > maxSheetRows ? maxSheetRows : (totalRowCount - j);
					for (int i = 0; i < totalColCount; )
					{
						if ((j > 0) || (i > 0))
							sheet1 = (Excel.Worksheet)newWorkbook.Sheets.Add(Type.Missing, sheet1, 1, Excel.XlSheetType.xlWorksheet);

						PrintTitles(sheet1, colTitles, rowTitles, headerRows, headerCols);

						int tc = (totalColCount - i) > maxSheetCols ? maxSheetCols : (totalColCount - i);
						PrintColHeaders(sheet1, data.ColAxis, colIndexes, i, tc, headerCols);
						PrintRowHeaders(sheet1, data.RowAxis, rowIndexes, j, cc, headerRows);

						for (int k = 0; k < tc; )
						{
							// Data is sent to Excel in pieces of at most 500 by 500 values per
							// Range assignment.
							int dx1 = (tc - k) > 500 ? 500 : (tc - k);
							for (int l = 0; l < cc; )
							{
								int dy = (cc - l) > 500 ? 500 : (cc - l);

								// The array is indexed [sheet row, sheet column]. Its shape must
								// match the range from ace1 to ace2, which is dy rows by dx1
								// columns.
								object[,] values = new object[dy, dx1];
								for (int jj = 0; jj < dx1; jj++)
								{
									for (int ii = 0; ii < dy; ii++)
									{
										DataSlice.Cell cell = data.Cells[rowIndexes[j + l + ii], colIndexes[i + k + jj]];
										values[ii, jj] = cell.Value;
									}
								}
								// The first argument is the sheet column. Slice columns start
								// after the headerCols row-header columns, and slice rows start
								// below the headerRows column-header rows.
								var ace1 = ExcelCellName(headerCols + k + 1, headerRows + l + 1);
								var ace2 = ExcelCellName(headerCols + k + dx1, headerRows + l + dy);
								Excel.Range range = sheet1.Range[ace1, ace2];
								range.Value2 = values;
								l += dy;
							}
							k += dx1;
						}


						// A separate corner block exists only when both axes have more than one
						// level.
						if (headerCols > 1 && headerRows > 1)
						{
							var ace1 = ExcelCellName(1, 1);
							var ace2 = ExcelCellName(headerCols - 1, headerRows - 1);
							FormatExcelCells(sheet1.Range[ace1, ace2], ExcelArea.Corner);
						}
						FormatExcelCells(sheet1.Range[ExcelCellName(1, headerRows), ExcelCellName(headerCols, headerRows)], ExcelArea.RowTitles);
						if (headerRows > 1)
							FormatExcelCells(sheet1.Range[ExcelCellName(headerCols, 1), ExcelCellName(headerCols, headerRows - 1)], ExcelArea.ColTitles);
						FormatExcelCells(sheet1.Range[ExcelCellName(headerCols + 1, 1), ExcelCellName(headerCols + tc, headerRows)], ExcelArea.ColHeaders);
						FormatExcelCells(sheet1.Range[ExcelCellName(1, headerRows), ExcelCellName(headerCols, headerRows + cc)], ExcelArea.RowHeaders);
						FormatExcelCells(sheet1.Range[ExcelCellName(headerCols + 1, headerRows + 1), ExcelCellName(headerCols + tc, headerRows + cc)], ExcelArea.Data);
						Excel.Range range0 = sheet1.Range[ExcelCellName(1, 1), ExcelCellName(headerCols + tc, 1)];
						range0.Columns.EntireColumn.AutoFit();
						i += tc;
					}
					j += cc;
				}
				((Excel._Worksheet)sheet1).Activate();
			}
			finally
			{
				// The workbook is shown even if the export fails, so the user gets the Excel
				// instance along with whatever was written so far.
				excelApp.Visible = true;
			}
		}

		private static void PrintColHeaders(Excel.Worksheet workSheet, DataSlice.Axis colAxis, int[] indexes, int baseCol, int colCount, int offset)
		{
			for (int rank = 0; rank < colAxis.Rank; rank++)
				for (int i = 0; i < colCount; )
				{
					// Caption rows are written in chunks of 500 cells per range assignment. A
					// one-dimensional array fills a single sheet row.
					int colWindow = (colCount - i) > 500 ? 500 : (colCount - i);
					string[] values = new string[colWindow];
					for (int j = 0; j < colWindow; j++)
					{
						DataSlice.Header header = colAxis[indexes[baseCol + i + j]];
						values[j] = header[rank].Caption;
					}
					var ace1 = ExcelCellName(offset + i + 1, rank + 1);
					var ace2 = ExcelCellName(offset + i + colWindow, rank + 1);
					workSheet.Range[ace1, ace2].Value2 = values;
					i += colWindow;
				}
		}

		private static void PrintRowHeaders(Excel.Worksheet workSheet, DataSlice.Axis rowAxis, int[] indexes, int baseRow, int rowCount, int offset)
		{
			for (int rank = 0; rank < rowAxis.Rank; rank++)
				for (int i = 0; i < rowCount; )
				{
					int rowWindow = (rowCount - i) > 500 ? 500 : (rowCount - i);
					// A single sheet column needs an [n, 1] array, because a flat array would be
					// spread across a row.
					string[,] values = new string[rowWindow, 1];
					for (int j = 0; j < rowWindow; j++)
					{
						DataSlice.Header header = rowAxis[indexes[baseRow + i + j]];
						values[j, 0] = header[rank].Caption;
					}
					var ace1 = ExcelCellName(rank + 1, offset + i + 1);
					var ace2 = ExcelCellName(rank + 1, offset + i + rowWindow);
					workSheet.Range[ace1, ace2].Value2 = values;
					i += rowWindow;
				}
		}

		private static void PrintTitles(Excel.Worksheet workSheet, string[] colTitles, string[] rowTitles, int colRank, int rowRank)
		{
			// Row-axis titles go into the last column-header row, one per row-header column.
			// Column-axis titles go into the last row-header column, one per header row. Null
			// titles leave their cell empty.
			for (int i = 0, row = 1; row <= rowRank && i < rowTitles.Length; i++, row++)
				if (rowTitles[i] != null)
				{
					var ace = ExcelCellName(row, colRank);
					workSheet.Range[ace, Type.Missing].Value2 = rowTitles[i];
				}
			for (int j = 0, row = 1; row <= colRank && j < colTitles.Length; j++, row++)
				if (colTitles[j] != null)
				{
					var ace = ExcelCellName(rowRank, row);
					workSheet.Range[ace, Type.Missing].Value2 = colTitles[j];
				}
		}

		private static void FormatExcelCells(Excel.Range range, ExcelArea area)
		{
			// Data cells keep the default formatting. Only header and title areas get borders,
			// shading and alignment.
			if (area != ExcelArea.Data)
			{
				if ((area == ExcelArea.RowTitles) || (area == ExcelArea.ColTitles))
					range.Font.Bold = true;
				range.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
				range.Interior.Color = Color.FromArgb(236, 251, 255);

				if (area == ExcelArea.ColHeaders)
					range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
				if ((area == ExcelArea.RowHeaders) || (area == ExcelArea.RowTitles))
					range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
				if (area == ExcelArea.ColTitles)
					range.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;

				range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
			}
		}
	}
}
