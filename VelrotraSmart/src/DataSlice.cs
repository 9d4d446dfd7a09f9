/*
 * Models a two-dimensional result of a multidimensional query: a column axis and a row axis, each
 * a list of headers made of members, and a grid of cells addressed by row and column or by a
 * row-major ordinal. DataSlice loads itself either from an XML for Analysis MDDataSet response
 * through XmlAnalysisReader or from its own DataSlice XML through DataSliceReader, and saves
 * through DataSliceWriter. Readers fill the axes through the internal AddHeader methods and size
 * the grid through the internal ColCount and RowCount setters. The grid is not tied to the axes;
 * the readers set its size themselves.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace Velrotra.Smart
{
	/// <summary>
	/// Outside code can only read: enumeration, Count and the indexer use the private list, and
	/// only subclasses can change it through the protected List property.
	/// </summary>
	public class PrivateList<T> : IEnumerable<T>
	{
		protected List<T> List { get { return p_List; } }

		public int Count { get { return p_List.Count; } }

		public T this[int index] { get { return p_List[index]; } }

		IEnumerator IEnumerable.GetEnumerator()
		{
			return p_List.GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return p_List.GetEnumerator();
		}

		private List<T> p_List = new List<T>();
	}

	public class DataSlice
	{
		public readonly Axis RowAxis = new Axis();

		public readonly Axis ColAxis = new Axis();

		public readonly CellSet Cells = new CellSet();

		public void Clear()
		{
			RowAxis.Clear();
			ColAxis.Clear();
			Cells.Clear();
		}

		public bool LoadMDDataSet(XmlReader reader)
		{
			using (var xmlReader = new XmlAnalysisReader(reader))
				return xmlReader.ReadMDDataSet(this);
		}

		public bool Load(XmlReader reader)
		{
			using (var dataSliceReader = new DataSliceReader(reader))
				return dataSliceReader.ReadDataSlice(this); 
		}

		public bool Load(Stream stream)
		{
			// With default reader settings the stream stays open for the caller after loading.
			using (var reader = XmlReader.Create(stream))
				return Load(reader);
		}

		public void Save(XmlWriter writer)
		{
			// Disposing the writer calls CloseDataSlice again, which does nothing because the root
			// is already closed.
			using (var dataSliceWriter = new DataSliceWriter(writer))
			{
				dataSliceWriter.StartDataSlice();
				dataSliceWriter.WriteAxes(ColAxis, RowAxis);
				dataSliceWriter.WriteCellSet(Cells);
				dataSliceWriter.CloseDataSlice();
			}
		}

		public void Save(Stream stream)
		{
			using (var writer = XmlWriter.Create(stream))
				Save(writer);
		}

		/// <summary>
		/// TupleMember marks the members that make up the header's key, which GetTuple and
		/// IndexOfHeader compare by UniqueName.
		/// </summary>
		public class HeaderMember
		{
			public HeaderMember(string uniqueName, string caption, string lName, int lNum, bool tupleMember)
				: this(uniqueName, caption, lName, lNum, tupleMember, false)
			{}

			public HeaderMember(string uniqueName, string caption, string lName, int lNum, bool tupleMember, bool totalMember)
			{
				UniqueName = uniqueName;
				Caption = caption;
				LevelName = lName;
				LevelNum = lNum;
				TupleMember = tupleMember;
				TotalMember = totalMember;
			}

			public readonly string Caption;
			public readonly string UniqueName;
			public readonly string LevelName;
			public readonly int LevelNum;
			public readonly bool TupleMember;
			public bool TotalMember;
			public virtual bool IsFake { get { return false; } }

			public override string ToString()
			{
				// Fake members print as the type name instead of their empty caption.
				if (IsFake)
					return base.ToString();
				return Caption;
			}
		}

		public class HeaderFakeMember : HeaderMember
		{
			/// <summary>
			/// Unique name and level name both take lName and the caption is empty; the member is
			/// never a tuple member and always a total member.
			/// </summary>
			public HeaderFakeMember(string lName, int lNum)
				: base(lName, "", lName, lNum, false, true)
			{}
				
			public override bool IsFake { get { return true; } }
		}

		public class Header : IEnumerable
		{
			public Header(HeaderMember[] members)
			{
				// The members are copied into a new array, so later changes to the passed array or
				// list do not change the header.
				p_Members = new HeaderMember[members.Length];
				members.CopyTo(p_Members, 0);
			}

			public Header(List<HeaderMember> members)
			{
				p_Members = new HeaderMember[members.Count];
				members.CopyTo(p_Members);
			}

			public Header()
			{
				// An empty header, which the MDDataSet reader puts on an axis that has no tuples.
				p_Members = new HeaderMember[0];
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return p_Members.GetEnumerator();
			}

			public int Count { get { return p_Members.Length; } }
			public HeaderMember this[int index] { get { return p_Members[index]; } }

			/// <summary>
			/// Two passes: the first counts tuple members to size the array, the second fills it in
			/// order; e.g. members [A tuple, B, C tuple] give {A.UniqueName, C.UniqueName}.
			/// </summary>
			public string[] GetTuple()
			{
				// Count tuple members
				int c = 0;
				{
					for (int k = 0; k < Count; k++)
						if (this[k].TupleMember)
							c++;
				}
				// Make an array
				var tuple = new string[c];
				c = 0;
				for (int k = 0; k < Count; k++)
					if (this[k].TupleMember)
					{
						tuple[c] = this[k].UniqueName;
						c++;
					}
				return tuple;
			}

			private HeaderMember[] p_Members;
		}

		/// <summary>
		/// Rank is the largest member count of any header added or put in by ReplaceHeader; it only
		/// grows until Clear, so a shorter replacement keeps the old rank.
		/// </summary>
		public class Axis : PrivateList<Header>
		{
			internal void AddHeader(Header header)
			{
				List.Add(header);
				if (header.Count > p_Rank)
					p_Rank = header.Count;
			}

			internal void AddHeader(List<HeaderMember> members)
			{
				AddHeader(new Header(members));
			}

			internal void Clear()
			{
				List.Clear();
				p_Rank = 0;
			}

			public int IndexOfHeader(Header header)
			{
				return List.IndexOf(header);
			}

			/// <summary>
			/// Finds the first header whose tuple members' unique names equal tuple in order and
			/// number, skipping non-tuple members; e.g. {A, C} matches [A tuple, B, C tuple] but
			/// not [A tuple, C tuple, D tuple]. Returns -1 when none match.
			/// </summary>
			public int IndexOfHeader(string[] tuple)
			{
				for (int k = 0; k < Count; k++)
				{
					var header = List[k];
					bool found = true;
					int c = 0;
					foreach (HeaderMember member in header)
					{
						if (member.TupleMember)
						{
							if (c >= tuple.Length || member.UniqueName != tuple[c])
							{
								found = false;
								break;
							}
							c++;
						}
					}
					// The length check stops a header with fewer tuple members from matching just
					// a prefix of tuple.
					if (found && c == tuple.Length)
						return k;
				}
				return -1;
			}

			public void ReplaceHeader(int index, Header header)
			{
				List[index] = header;
				if (header.Count > p_Rank)
					p_Rank = header.Count;
			}

			public int Rank { get { return p_Rank; } }

			// Dynamic values
			private int p_Rank;
		}

		public class Cell
		{
			public object Value;

			/// <summary>
			/// Cells start with empty formatted text and a null value.
			/// </summary>
			public string FmtValue = "";
		}

		public class CellSet
		{
			protected internal void Clear()
			{
				p_Cells.Clear();
				p_ColCount = 0;
			}

			public Cell this[int row, int col]
			{
				get
				{
					return p_Cells[row][col];
				}
			}

			public Cell this[int ordinal]
			{
				get
				{
					// Row-major: with ColCount 4, ordinal 9 is row 2, column 1; a ColCount of 0
					// makes the division throw DivideByZeroException.
					var row = ordinal / ColCount;
					var col = ordinal % ColCount;
					return p_Cells[row][col];
				}
			}

			public int ColCount
			{
				get { return p_ColCount; }
				protected internal set
				{
					// Every existing row is trimmed or padded to the new width, so ColCount and
					// RowCount can be set in either order and still give a full grid.
					foreach (var row in p_Cells)
					{
						if (row.Count > value)
							row.RemoveRange(value, row.Count - value);
						for (int j = row.Count; j < value; j++)
							row.Add(new Cell());
					}
					p_ColCount = value;
				}
			}

			public int RowCount
			{
				get { return p_Cells.Count; }
				protected internal set
				{
					// Extra rows are removed from the end; new rows get ColCount fresh empty
					// cells.
					if (p_Cells.Count > value)
						p_Cells.RemoveRange(value, p_Cells.Count - value);
					for (int i = p_Cells.Count; i < value; i++)
					{
						var row = new List<Cell>(p_ColCount);
						for (int j = 0; j < p_ColCount; j++)
							row.Add(new Cell());
						p_Cells.Add(row);
					}
				}
			}

			private int p_ColCount;

			private List<List<Cell>> p_Cells = new List<List<Cell>>();
		}
	}
}
