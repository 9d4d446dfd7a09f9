// A plain stand-in for Microsoft Excel and its interop assembly, which no registry serves here
// and which need Excel itself. It is not Excel: it holds only the members that Exporter calls,
// keeps the values written into each sheet, and when the application is made visible prints
// every sheet's written cells with their values to standard output, so that an export can be read.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlSheetType
	{
		xlWorksheet = -4167
	}

	public enum XlLineStyle
	{
		xlContinuous = 1
	}

	public enum XlHAlign
	{
		xlHAlignCenter = -4108,
		xlHAlignLeft = -4131,
		xlHAlignRight = -4152
	}

	public enum XlVAlign
	{
		xlVAlignCenter = -4108
	}

	public class Application
	{
		public readonly Workbooks Workbooks;

		public int SheetsInNewWorkbook = 1;

		public Application()
		{
			Workbooks = new Workbooks(this);
		}

		public string Version
		{
			get { return "16.0"; }
		}

		public bool Visible
		{
			get { return p_Visible; }
			set
			{
				p_Visible = value;
				if (value)
					foreach (Workbook book in Workbooks)
						foreach (Worksheet sheet in book.Sheets)
							sheet.Print();
			}
		}

		private bool p_Visible;
	}

	public class Workbooks : IEnumerable<Workbook>
	{
		private readonly Application p_Application;
		private readonly List<Workbook> p_Books = new List<Workbook>();

		internal Workbooks(Application application)
		{
			p_Application = application;
		}

		public Workbook Add(object template)
		{
			var book = new Workbook();
			for (int i = 0; i < p_Application.SheetsInNewWorkbook; i++)
				book.Sheets.Add(Type.Missing, Type.Missing, 1, XlSheetType.xlWorksheet);
			p_Books.Add(book);
			return book;
		}

		public IEnumerator<Workbook> GetEnumerator()
		{
			return p_Books.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class Workbook
	{
		public readonly Sheets Sheets = new Sheets();

		public bool Excel8CompatibilityMode;
	}

	public class Sheets : IEnumerable<Worksheet>
	{
		private readonly List<Worksheet> p_Sheets = new List<Worksheet>();
		private int p_Created;

		/// <summary>
		/// Sheets are numbered from 1, as in Excel.
		/// </summary>
		public object this[object index]
		{
			get { return p_Sheets[(int)index - 1]; }
		}

		/// <summary>
		/// Adds count new sheets before the sheet given as before, else after the one given as
		/// after, else at the end, and returns the last one added.
		/// </summary>
		public object Add(object before, object after, object count, object type)
		{
			int pos = before is Worksheet ? p_Sheets.IndexOf((Worksheet)before) :
				after is Worksheet ? p_Sheets.IndexOf((Worksheet)after) + 1 : p_Sheets.Count;
			Worksheet sheet = null;
			for (int i = 0; i < (count is int ? (int)count : 1); i++)
			{
				sheet = new Worksheet("Лист" + ++p_Created);
				p_Sheets.Insert(pos++, sheet);
			}
			return sheet;
		}

		public IEnumerator<Worksheet> GetEnumerator()
		{
			return p_Sheets.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public interface _Worksheet
	{
		void Activate();
	}

	public class Worksheet : _Worksheet
	{
		public readonly string Name;

		internal readonly SortedDictionary<Tuple<int, int>, object> Cells = new SortedDictionary<Tuple<int, int>, object>();

		internal Worksheet(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Range[cell1, cell2]: the block between two cells such as "B3", or one cell when cell2
		/// is missing.
		/// </summary>
		public RangeIndexer Range
		{
			get { return new RangeIndexer(this); }
		}

		public void Activate()
		{
		}

		internal void Print()
		{
			Console.WriteLine(Name);
			foreach (var cell in Cells)
				Console.WriteLine("{0}\t{1}", CellName(cell.Key.Item2, cell.Key.Item1), cell.Value);
		}

		internal static string CellName(int column, int row)
		{
			string name = "";
			for (; column > 0; column = (column - 1) / 26)
				name = (char)('A' + (column - 1) % 26) + name;
			return name + row;
		}

		public class RangeIndexer
		{
			private readonly Worksheet p_Sheet;

			internal RangeIndexer(Worksheet sheet)
			{
				p_Sheet = sheet;
			}

			public Range this[object cell1, object cell2]
			{
				get
				{
					int row1, col1, row2, col2;
					ParseCell((string)cell1, out row1, out col1);
					if (cell2 is string)
						ParseCell((string)cell2, out row2, out col2);
					else
					{
						row2 = row1;
						col2 = col1;
					}
					return new Range(p_Sheet, Math.Min(row1, row2), Math.Min(col1, col2), Math.Max(row1, row2), Math.Max(col1, col2));
				}
			}

			private static void ParseCell(string name, out int row, out int column)
			{
				int i = 0;
				column = 0;
				for (; i < name.Length && char.IsLetter(name[i]); i++)
					column = column * 26 + char.ToUpperInvariant(name[i]) - 'A' + 1;
				if (i == 0 || !int.TryParse(name.Substring(i), out row))
					throw new ArgumentException("Неверный адрес ячейки: " + name);
			}
		}
	}

	public class Font
	{
		public object Bold;
	}

	public class Borders
	{
		public object LineStyle;
	}

	public class Interior
	{
		public object Color;
	}

	public class Range
	{
		private readonly Worksheet p_Sheet;
		private readonly int p_Row1, p_Col1, p_Row2, p_Col2;

		public readonly Font Font = new Font();
		public readonly Borders Borders = new Borders();
		public readonly Interior Interior = new Interior();
		public object HorizontalAlignment;
		public object VerticalAlignment;

		internal Range(Worksheet sheet, int row1, int col1, int row2, int col2)
		{
			p_Sheet = sheet;
			p_Row1 = row1;
			p_Col1 = col1;
			p_Row2 = row2;
			p_Col2 = col2;
		}

		/// <summary>
		/// Column widths are not kept, so Columns and EntireColumn stand for the range itself and
		/// AutoFit has nothing to fit.
		/// </summary>
		public Range Columns
		{
			get { return this; }
		}

		public Range EntireColumn
		{
			get { return this; }
		}

		public object AutoFit()
		{
			return true;
		}

		/// <summary>
		/// A two-dimensional array fills the block by [row, column], a one-dimensional one fills
		/// each row, and a single value fills every cell.
		/// </summary>
		public object Value2
		{
			set
			{
				var block = value as Array;
				for (int row = p_Row1; row <= p_Row2; row++)
					for (int col = p_Col1; col <= p_Col2; col++)
					{
						object cell = value;
						if (block != null && block.Rank == 2)
							cell = row - p_Row1 < block.GetLength(0) && col - p_Col1 < block.GetLength(1) ? block.GetValue(row - p_Row1, col - p_Col1) : null;
						else if (block != null)
							cell = col - p_Col1 < block.Length ? block.GetValue(col - p_Col1) : null;
						var key = Tuple.Create(row, col);
						if (cell == null)
							p_Sheet.Cells.Remove(key);
						else
							p_Sheet.Cells[key] = cell;
					}
			}
		}
	}
}
