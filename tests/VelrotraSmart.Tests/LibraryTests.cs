/*
 * Checks the library types without any UI. DataSlice is loaded from its own XML and from an XML
 * for Analysis mddataset response, and saved back. MDReport is written and read both through a
 * stream and through its Xml property. DataSliceView sorting is checked, including how it survives
 * new data, and AppVersion parsing and comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Velrotra.Smart.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void DataSliceSaveThenLoadGivesBackAxesAndCells()
		{
			// Sample shape: the grand total row has a fake quarter member, the row at index 2 is
			// the 2020 total, and Cells[2, 2] is Все товары/Сумма for that total (240, formatted
			// "240").
			var slice = Samples.Slice();
			Assert.Equal(4, slice.ColAxis.Count);
			Assert.Equal(5, slice.RowAxis.Count);
			Assert.True(slice.RowAxis[4][1].IsFake);
			Assert.True(slice.RowAxis[2][1].TotalMember);
			Assert.Equal(2, slice.RowAxis[0][1].LevelNum);
			Assert.Equal(240.0, slice.Cells[2, 2].Value);
			Assert.Equal("240", slice.Cells[2, 2].FmtValue);

			var stream = new MemoryStream();
			// Load reads from a fresh stream over the saved bytes and must return true. The copy
			// must then match the original member by member and cell by cell.
			slice.Save(stream);
			var copy = new DataSlice();
			Assert.True(copy.Load(new MemoryStream(stream.ToArray())));
			Samples.AssertSameSlice(slice, copy);
		}

		/// <summary>
		/// Two measures on Axis0 become the columns and two years on Axis1 the rows. Only cell
		/// ordinals 0 and 3 are sent; with two columns an ordinal is row × 2 + column, so 3 is [1,
		/// 1] and ordinals 1 and 2 stay empty.
		/// </summary>
		const string MDDataSet =
			"<return xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:mddataset\" " +
			"xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
			"<OlapInfo><CubeInfo /></OlapInfo><Axes>" +
			"<Axis name=\"Axis0\"><Tuples>" +
			"<Tuple><Member Hierarchy=\"Measures\"><UName>[Measures].[Sum]</UName><Caption>Сумма</Caption><LName>[Measures].[MeasuresLevel]</LName><LNum>0</LNum></Member></Tuple>" +
			"<Tuple><Member Hierarchy=\"Measures\"><UName>[Measures].[Qty]</UName><Caption>Количество</Caption><LName>[Measures].[MeasuresLevel]</LName><LNum>0</LNum></Member></Tuple>" +
			"</Tuples></Axis>" +
			"<Axis name=\"Axis1\"><Tuples>" +
			"<Tuple><Member Hierarchy=\"Год\"><UName>[Год].[2020]</UName><Caption>2020</Caption><LName>[Год].[Год]</LName><LNum>1</LNum></Member></Tuple>" +
			"<Tuple><Member Hierarchy=\"Год\"><UName>[Год].[2021]</UName><Caption>2021</Caption><LName>[Год].[Год]</LName><LNum>1</LNum></Member></Tuple>" +
			"</Tuples></Axis>" +
			"<Axis name=\"SlicerAxis\"><Tuples><Tuple><Member Hierarchy=\"Товар\"><UName>[Товар].[All]</UName><Caption>Все</Caption><LName>x</LName><LNum>0</LNum></Member></Tuple></Tuples></Axis>" +
			"</Axes><CellData>" +
			"<Cell CellOrdinal=\"0\"><Value xsi:type=\"xsd:double\">1.5</Value><FmtValue>1,5</FmtValue></Cell>" +
			"<Cell CellOrdinal=\"3\"><Value xsi:type=\"xsd:int\">7</Value><FmtValue>7</FmtValue></Cell>" +
			"</CellData></root></return>";

		[Fact]
		public void LoadMDDataSetReadsAxesAndCellsByOrdinal()
		{
			var slice = new DataSlice();
			Assert.True(slice.LoadMDDataSet(XmlReader.Create(new StringReader(MDDataSet))));
			Assert.Equal(new[] { "[Measures].[Sum]", "[Measures].[Qty]" }, slice.ColAxis.Select(h => h[0].UniqueName));
			Assert.Equal(new[] { "2020", "2021" }, slice.RowAxis.Select(h => h[0].Caption));
			Assert.Equal(1, slice.RowAxis[1][0].LevelNum);
			Assert.True(slice.RowAxis[1][0].TupleMember);
			// The xsi:type decides the value's type: 1.5 comes back as a double and 7 as an int,
			// since Assert.Equal(7, …) compares with an int.
			Assert.Equal(1.5, slice.Cells[0, 0].Value);
			Assert.Equal("1,5", slice.Cells[0, 0].FmtValue);
			Assert.Null(slice.Cells[0, 1].Value);
			Assert.Null(slice.Cells[1, 0].Value);
			Assert.Equal(7, slice.Cells[1, 1].Value);
		}

		[Fact]
		public void LoadMDDataSetThrowsTheServersErrors()
		{
			// A reply in the empty namespace that carries a Messages element becomes an
			// XmlAnalysisException listing every error in order. The code 3238658121 is above
			// int's range, so ErrorCode is read as a uint, and the exception's Message contains
			// the first description.
			const string empty = "<root xmlns=\"urn:schemas-microsoft-com:xml-analysis:empty\"><Messages>" +
				"<Error ErrorCode=\"3238658121\" Description=\"Куб не найден\" /><Error ErrorCode=\"1\" Description=\"Запрос отклонён\" />" +
				"</Messages></root>";
			var err = Assert.Throws<XmlAnalysisException>(() => new DataSlice().LoadMDDataSet(XmlReader.Create(new StringReader(empty))));
			Assert.Equal(new[] { "Куб не найден", "Запрос отклонён" }, err.Errors.Select(e => e.Description));
			Assert.Equal(3238658121u, err.Errors.First().ErrorCode);
			Assert.Contains("Куб не найден", err.Message);
		}

		/// <summary>
		/// Covers each axis item kind and each filter value kind: a hierarchy filter whose member
		/// Север carries a nested excluding child filter, a period marked AskAlways, a single date,
		/// and an AskAlways filter with no value.
		/// </summary>
		static MDReport SampleReport()
		{
			var report = new MDReport { CubeName = "Продажи", Title = "Продажи по годам" };
			report.RowAxis.Add(new MDReport.AxisHierLevel("[Год].[Год]", true));
			report.RowAxis.Add(new MDReport.AxisHierLevel("[Год].[Квартал]", false));
			report.ColAxis.Add(new MDReport.AxisAttribute("[Товар].[Товар]", true));
			report.ColAxis.Add(new MDReport.AxisMeasure("[Measures].[Сумма]"));
			var hier = new HierFilter(false, "[Регион].[Область]");
			var child = new HierFilter(true);
			child.Members.Add("[Регион].[Север].[Мурманск]");
			hier.Members.Add("[Регион].[Север]", child);
			hier.Members.Add("[Регион].[Юг]");
			report.Filters.Add(new MDReport.Filter("[Регион]") { Value = hier });
			report.Filters.Add(new MDReport.Filter("[Период]") { AskAlways = true, Value = new PeriodFilter(new DateTime(2020, 1, 1), new DateTime(2020, 12, 31)) });
			report.Filters.Add(new MDReport.Filter("[Дата]") { Value = new DateFilter(new DateTime(2021, 3, 15)) });
			report.Filters.Add(new MDReport.Filter("[Пусто]") { AskAlways = true });
			return report;
		}

		/// <summary>
		/// Axis items are compared by type name, unique name and NoTotals, which is null for
		/// measures, and filters by name and AskAlways. The checks on filter values are written for
		/// SampleReport only.
		/// </summary>
		static void AssertSameReport(MDReport expected, MDReport actual)
		{
			Assert.Equal(expected.CubeName, actual.CubeName);
			Assert.Equal(expected.Title, actual.Title);
			foreach (var axes in new[] { Tuple.Create(expected.RowAxis, actual.RowAxis), Tuple.Create(expected.ColAxis, actual.ColAxis) })
				Assert.Equal(axes.Item1.Select(s => s.GetType().Name + s.UniqueName + ((s as MDReport.AxisHierLevel)?.NoTotals ?? (s as MDReport.AxisAttribute)?.NoTotals)),
					axes.Item2.Select(s => s.GetType().Name + s.UniqueName + ((s as MDReport.AxisHierLevel)?.NoTotals ?? (s as MDReport.AxisAttribute)?.NoTotals)));
			Assert.Equal(expected.Filters.Select(f => f.HierUniqueName + f.AskAlways), actual.Filters.Select(f => f.HierUniqueName + f.AskAlways));

			var hier = (HierFilter)actual.Filters[0].Value;
			Assert.False(hier.Excluding);
			Assert.Equal("[Регион].[Область]", hier.LevelUName);
			Assert.Equal(new[] { "[Регион].[Север]", "[Регион].[Юг]" }, hier.Members.Select(m => m.UniqueName));
			Assert.True(hier.Members[0].ChildFilter.Excluding);
			Assert.Equal("[Регион].[Север].[Мурманск]", hier.Members[0].ChildFilter.Members.Single().UniqueName);
			Assert.Null(hier.Members[1].ChildFilter);
			var period = (PeriodFilter)actual.Filters[1].Value;
			Assert.Equal(new DateTime(2020, 1, 1), period.StartDate);
			Assert.Equal(new DateTime(2020, 12, 31), period.EndDate);
			Assert.Equal(new DateTime(2021, 3, 15), ((DateFilter)actual.Filters[2].Value).Date);
			Assert.Null(actual.Filters[3].Value);
		}

		[Fact]
		public void MDReportSaveLoadAndXmlRoundTrip()
		{
			var report = SampleReport();
			var stream = new MemoryStream();
			report.Save(stream);
			var loaded = new MDReport();
			Assert.True(loaded.Load(new MemoryStream(stream.ToArray())));
			AssertSameReport(report, loaded);

			var fromXml = new MDReport();
			// The stale measure already in fromXml must be gone after Xml is set, so setting Xml
			// replaces the axes instead of adding to them.
			fromXml.RowAxis.Add(new MDReport.AxisMeasure("[Measures].[Старое]"));
			fromXml.Xml = report.Xml;
			AssertSameReport(report, fromXml);
		}

		/// <summary>
		/// For each displayed row, gives its index in the underlying slice's row axis, so [0, 1, 2,
		/// 3, 4] means unsorted.
		/// </summary>
		static int[] RowOrder(DataSliceView view)
		{
			return Enumerable.Range(0, view.RowAxis.Count).Select(i => view.DataSlice.RowAxis.IndexOfHeader(view.RowAxis[i])).ToArray();
		}

		[Fact]
		public void DataSliceViewSortsRowsKeepingTotalsLast()
		{
			var view = new DataSliceView { DataSlice = Samples.Slice() };
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, RowOrder(view));
			// Sorting by column 0 (30, 10, 40, 50, 90) with false gives [1, 0, 2, 3, 4]: 10 before
			// 30 inside 2020, the 2020 total after its quarters, and 2020 (40) before 2021 (50).
			// With true it gives [3, 0, 1, 2, 4]. Every total row stays last in its group.
			view.SortRows(0, false);
			Assert.Equal(new[] { 1, 0, 2, 3, 4 }, RowOrder(view));
			Assert.Same(view.DataSlice.ColAxis[0], view.RowSortByHeader);
			view.SortRows(0, true);
			Assert.Equal(new[] { 3, 0, 1, 2, 4 }, RowOrder(view));
			// view.Cells follows the view's order: its first row is slice row 3, whose Сумма is
			// 50.
			Assert.Equal(Samples.Values[3, 0], view.Cells[0, 0].Value);
			view.SortRowsDefault();
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, RowOrder(view));
			// The slice has columns 0 to 3, so sorting by column 4 throws a plain Exception.
			Assert.Throws<Exception>(() => view.SortRows(4, false));

			// New data keeps the sort by the header's tuple, and falls back to the default order
			// where that header is gone.
			view.SortCols(1, false);
			// SortCols sorts columns by row 1 (2020 Q2), and this call sorts rows by column 0.
			view.SortRows(0, true);
			string q1 = Samples.Member("[Год].[2020].[1]", "Квартал 1", "Квартал", 2);
			var shorter = new DataSlice();
			// Replaces the 2020 Q1 member with a fake one. Row 1 and column 0 keep their tuples,
			// so both sort indexes survive the new data.
			shorter.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Samples.SliceXml().Replace(q1, "<Member Fake=\"1\" LName=\"Квартал\" LNum=\"2\" />"))));
			view.DataSlice = shorter;
			Assert.Equal(1, view.ColSortByIndex);
			Assert.Equal(0, view.RowSortByIndex);
			var other = new DataSlice();
			other.LoadMDDataSet(XmlReader.Create(new StringReader(MDDataSet)));
			// The mddataset slice shares no headers with the sample, so both sorts fall back to
			// the default order.
			view.DataSlice = other;
			Assert.True(view.RowSortDefault && view.ColSortDefault);
			Assert.Equal(new[] { 0, 1 }, RowOrder(view));
			view.SortRows(0, true);
			view.DataSlice = null;
			Assert.True(view.RowSortDefault);
		}

		/// <summary>
		/// TryParse needs exactly three numeric parts. Comparison is by number, so 1.10 is above
		/// 1.9, and a System.Version's fourth part is ignored.
		/// </summary>
		[Fact]
		public void AppVersionParsesAndCompares()
		{
			AppVersion v;
			Assert.True(AppVersion.TryParse("1.10.3", out v));
			Assert.Equal("1.10.3", v.ToString());
			Assert.False(AppVersion.TryParse("1.10", out v));
			Assert.False(AppVersion.TryParse("1.x.3", out v));
			Assert.True(new AppVersion(1, 10, 3) > new AppVersion(1, 9, 9));
			Assert.True(new AppVersion(1, 10, 3) < new AppVersion(2, 0, 0));
			Assert.True(new AppVersion(1, 10, 3) <= new AppVersion(1, 10, 4));
			Assert.True(new AppVersion(1, 10, 3) >= new AppVersion(1, 10, 3));
			Assert.True(new AppVersion(1, 10, 3) == new AppVersion(new Version(1, 10, 3, 7)));
			Assert.True(new AppVersion(1, 10, 3) != new AppVersion(1, 10, 2));
		}
	}
}
