/*
 * Builds the sample slice as the XML text that DataSlice.Load reads, so tests can load it, save
 * it, pack it for a download, or edit the text before loading it. AssertSameSlice compares two
 * slices member by member and cell by cell.
 */
using System.IO;
using Xunit;
using System.Text;

namespace Velrotra.Smart.Tests
{
	/// <summary>
	/// A report's data as the server sends it: two row levels (year, quarter) with a year total
	/// and a grand total row, and two column levels (product, measure) with a total product.
	/// </summary>
	static class Samples
	{
		/// <summary>
		/// LibraryTests finds one member by this exact text with Replace, so the attribute order
		/// and spacing here must stay as they are. Total="1" is written only for total members.
		/// </summary>
		public static string Member(string uName, string caption, string lName, int lNum, bool total = false)
		{
			return string.Format("<Member Tuple=\"1\"{4} Caption=\"{1}\" UName=\"{0}\" LName=\"{2}\" LNum=\"{3}\" />",
				uName, caption, lName, lNum, total ? " Total=\"1\"" : "");
		}

		public static string Header(params string[] members)
		{
			return "<Header>" + string.Concat(members) + "</Header>";
		}

		/// <summary>
		/// N0 in the invariant culture turns 240 into "240". All sample values are whole numbers
		/// below 1000, so no separators appear. The xs prefix is declared on the root.
		/// </summary>
		public static string Cell(double value)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"<Cell><FmtValue>{0:N0}</FmtValue><Value xsi:type=\"xs:double\">{0}</Value></Cell>", value);
		}

		/// <summary>
		/// Indexed [row, column]. The rows run 2020 Q1, 2020 Q2, 2020 total, 2021 Q1, grand total,
		/// and the columns run Товар A Сумма and Количество, then Все товары Сумма and Количество.
		/// The totals add up: 30 + 10 = 40 and 40 + 50 = 90.
		/// </summary>
		public static readonly double[,] Values = {
			{ 30, 3, 130, 13 },
			{ 10, 1, 110, 11 },
			{ 40, 4, 240, 24 },
			{ 50, 5, 150, 15 },
			{ 90, 9, 390, 39 },
		};

		public static string SliceXml()
		{
			var sb = new StringBuilder();
			sb.Append("<DataSlice xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><ColAxis>");
			// Product is the outer loop and measure the inner one, giving A/Сумма, A/Количество,
			// All/Сумма, All/Количество, with the All product marked as total.
			foreach (var product in new[] { "A", "All" })
				foreach (var measure in new[] { "Сумма", "Количество" })
					sb.Append(Header(Member("[Товар].[" + product + "]", product == "A" ? "Товар A" : "Все товары", "Товар", 1, product == "All"),
						Member("[Measures].[" + measure + "]", measure, "Measures", 0)));
			sb.Append("</ColAxis><RowAxis>");
			sb.Append(Header(Member("[Год].[2020]", "2020", "Год", 1), Member("[Год].[2020].[1]", "Квартал 1", "Квартал", 2)));
			sb.Append(Header(Member("[Год].[2020]", "2020", "Год", 1), Member("[Год].[2020].[2]", "Квартал 2", "Квартал", 2)));
			sb.Append(Header(Member("[Год].[2020]", "2020", "Год", 1), Member("[Год].[2020].[All]", "2020", "Квартал", 2, true)));
			sb.Append(Header(Member("[Год].[2021]", "2021", "Год", 1), Member("[Год].[2021].[1]", "Квартал 1", "Квартал", 2)));
			// The grand total gets a fake quarter member, so every row header has two members,
			// matching the axis rank.
			sb.Append(Header(Member("[Год].[All]", "Все", "Год", 0, true), "<Member Fake=\"1\" LName=\"Квартал\" LNum=\"2\" />"));
			// ColCount and RowCount must match the 5 × 4 loop below, which writes the cells row by
			// row.
			sb.Append("</RowAxis><Cells ColCount=\"4\" RowCount=\"5\">");
			for (int row = 0; row < 5; row++)
				for (int col = 0; col < 4; col++)
					sb.Append(Cell(Values[row, col]));
			sb.Append("</Cells></DataSlice>");
			return sb.ToString();
		}

		static void AssertSameAxis(DataSlice.Axis expected, DataSlice.Axis actual)
		{
			Assert.Equal(expected.Count, actual.Count);
			Assert.Equal(expected.Rank, actual.Rank);
			for (int i = 0; i < expected.Count; i++)
			{
				Assert.Equal(expected[i].Count, actual[i].Count);
				for (int k = 0; k < expected[i].Count; k++)
				{
					DataSlice.HeaderMember e = expected[i][k], a = actual[i][k];
					// The fields are compared as one array, so a failure shows every differing
					// field at once.
					Assert.Equal(new object[] { e.UniqueName, e.Caption, e.LevelName, e.LevelNum, e.TupleMember, e.TotalMember, e.IsFake },
						new object[] { a.UniqueName, a.Caption, a.LevelName, a.LevelNum, a.TupleMember, a.TotalMember, a.IsFake });
				}
			}
		}

		public static void AssertSameSlice(DataSlice expected, DataSlice actual)
		{
			AssertSameAxis(expected.ColAxis, actual.ColAxis);
			AssertSameAxis(expected.RowAxis, actual.RowAxis);
			Assert.Equal(expected.Cells.RowCount, actual.Cells.RowCount);
			Assert.Equal(expected.Cells.ColCount, actual.Cells.ColCount);
			// Walks the cells by flat index, from 0 to RowCount × ColCount − 1.
			for (int c = 0; c < expected.Cells.RowCount * expected.Cells.ColCount; c++)
			{
				Assert.Equal(expected.Cells[c].Value, actual.Cells[c].Value);
				Assert.Equal(expected.Cells[c].FmtValue, actual.Cells[c].FmtValue);
			}
		}

		public static DataSlice Slice()
		{
			var slice = new DataSlice();
			slice.Load(new MemoryStream(Encoding.UTF8.GetBytes(SliceXml())));
			return slice;
		}
	}
}
