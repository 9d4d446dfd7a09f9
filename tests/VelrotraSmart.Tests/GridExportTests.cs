/*
 * Checks how MDGridView shows and sorts the sample slice, and what Exporter writes to Excel, CSV
 * and XML for the same data. The Excel types print each sheet's stored cells to standard output
 * when the application is made visible, so that test captures Console.Out and compares the printed
 * lines. Every export is expected to leave out the total columns (Все товары) and the total rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Velrotra.Smart.WinForms;
using Xunit;

namespace Velrotra.Smart.Tests
{
	public class GridExportTests
	{
		static readonly string[] ColTitles = { "Товар", "Показатели" };
		static readonly string[] RowTitles = { "Год", "Квартал" };

		/// <summary>
		/// Exposes the protected OnCellClick, so a header click can be simulated without a mouse.
		/// </summary>
		class ClickableGrid : MDGridView
		{
			public void ClickCell(int column, int row)
			{
				OnCellClick(new DataGridViewCellEventArgs(column, row));
			}
		}

		/// <summary>
		/// Grid rows 0 and 1 hold the two column-header levels, so data starts at row 2. With 5
		/// slice rows the grid has 7 rows and this returns 5 values.
		/// </summary>
		static string[] Column(DataGridView grid, int column)
		{
			return Enumerable.Range(2, grid.RowCount - 2).Select(r => (string)grid.Rows[r].Cells[column].Value).ToArray();
		}

		[Fact]
		public void GridSortsRowsByAClickedColumnHeader()
		{
			using (var form = new Form())
			using (var grid = new ClickableGrid())
			{
				grid.Parent = form;
				grid.ShowData(Samples.Slice(), ColTitles, RowTitles);
				// Grid columns 0 and 1 hold the year and quarter, so column 2 is Товар A/Сумма.
				// Total members are shown with the caption "Итог".
				Assert.Equal(new[] { "30", "10", "40", "50", "90" }, Column(grid, 2));
				Assert.Equal("Товар A", grid.Rows[0].Cells[2].Value);
				Assert.Equal("Итог", grid.Rows[4].Cells[1].Value);

				// Clicking the measure header in row 1 fills the private sort menu, which is read
				// by reflection. Item 1 orders 2021 (50) ahead of 2020 and 30 ahead of 10, with
				// the 2020 total (40) after its quarters and the grand total last. Item 2 returns
				// to the slice's order.
				grid.ClickCell(2, 1);
				var menu = (ContextMenuStrip)typeof(MDGridView).GetField("contextMenuSort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
				menu.Items[1].PerformClick();
				Assert.Equal(new[] { "50", "30", "10", "40", "90" }, Column(grid, 2));
				Assert.Equal(new[] { "2021", "2020", "2020", "2020", "Итог" }, Column(grid, 0));
				menu.Items[2].PerformClick();
				Assert.Equal(new[] { "30", "10", "40", "50", "90" }, Column(grid, 2));
			}
		}

		[Fact]
		public void ExcelExportWritesTitlesHeadersAndValuesWithoutTotals()
		{
			var output = new StringWriter();
			TextWriter console = Console.Out;
			// Console.Out is put back in finally, so a failing export cannot leave later tests
			// writing into this buffer.
			Console.SetOut(output);
			try
			{
				Exporter.ExportToXLS(Samples.Slice(), ColTitles, RowTitles, false);
			}
			finally
			{
				Console.SetOut(console);
			}
			// The lines come out ordered by row and then column, because the sheet keys its cells
			// by a sorted (row, column) tuple. Only columns C and D and three data rows appear, so
			// the totals are left out.
			Assert.Equal(new[] {
				"Лист1",
				"B1\tТовар", "C1\tТовар A", "D1\tТовар A",
				"A2\tГод", "B2\tПоказатели", "C2\tСумма", "D2\tКоличество",
				"A3\t2020", "B3\tКвартал 1", "C3\t30", "D3\t3",
				"A4\t2020", "B4\tКвартал 2", "C4\t10", "D4\t1",
				"A5\t2021", "B5\tКвартал 1", "C5\t50", "D5\t5",
			}, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void CsvExportLeavesTotalsOut()
		{
			var stream = new MemoryStream();
			Exporter.ExportToCSV(Samples.Slice(), stream);
			// Values are separated by semicolons, every line ends with ";" and "\n", and header
			// lines start with two empty fields for the row headers. The text is read back in
			// Encoding.Default.
			Assert.Equal(";;Товар A;Товар A;\n;;Сумма;Количество;\n2020;Квартал 1;30;3;\n2020;Квартал 2;10;1;\n2021;Квартал 1;50;5;\n",
				new StreamReader(new MemoryStream(stream.ToArray()), Encoding.Default).ReadToEnd());
		}

		[Fact]
		public void XmlExportKeepsEachFieldUnderItsCaption()
		{
			var stream = new MemoryStream();
			Exporter.ExportToXML(Samples.Slice(), ColTitles, RowTitles, stream);
			var report = XDocument.Load(new MemoryStream(stream.ToArray())).Root;
			// The axis titles sit under axes/columns and axes/rows. Each column lists its member
			// captions, and each row gives its header captions and its cells, keyed by a col
			// attribute that counts from 0.
			Assert.Equal(ColTitles, report.Element("axes").Element("columns").Elements("header").Select(h => h.Value));
			Assert.Equal(RowTitles, report.Element("axes").Element("rows").Elements("header").Select(h => h.Value));
			Assert.Equal(new[] { "Товар A/Сумма", "Товар A/Количество" },
				report.Element("columns").Elements("column").Select(c => string.Join("/", c.Elements("header").Select(h => h.Value))));
			Assert.Equal(new[] { "2020/Квартал 1: 0=30 1=3", "2020/Квартал 2: 0=10 1=1", "2021/Квартал 1: 0=50 1=5" },
				report.Element("rows").Elements("row").Select(r => string.Join("/", r.Elements("header").Select(h => h.Value)) + ": " +
					string.Join(" ", r.Elements("cell").Select(c => c.Attribute("col").Value + "=" + c.Value))));
		}
	}
}
