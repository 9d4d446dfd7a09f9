/*
 * Shows a DataSlice in a sorted order without changing the slice itself. Two Sorter objects map
 * view positions to axis positions, one for columns and one for rows, and AxisView and CellSetView
 * read through them. Columns are sorted by the values in a chosen row, and rows by the values in a
 * chosen column. The chosen header's tuple is kept, so after Rebuild the sort can be found again
 * on the new axes, or it falls back to axis order. Each Sorter computes its order lazily, on the
 * next index access after a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Velrotra.Smart
{
	public class DataSliceView
	{
		private DataSlice p_DataSlice;
		private Sorter p_ColSorter;
		private Sorter p_RowSorter;
		/// <summary>
		/// Tuple of the row header that columns are sorted by; Rebuild uses it to find that row
		/// again after the axes change. p_ColSortByIndex holds the row's current position, and -1
		/// means axis order.
		/// </summary>
		private string[] p_ColSortByTuple;
		private int p_ColSortByIndex = -1;
		private bool p_ColSortDescending;
		private string[] p_RowSortByTuple;
		private int p_RowSortByIndex = -1;
		private bool p_RowSortDescending;
		public readonly AxisView ColAxis;
		public readonly AxisView RowAxis;
		public readonly CellSetView Cells;

		public DataSliceView()
		{
			// Each sorter gets three comparisons of axis indexes: by cell value ascending, by cell
			// value descending, and by plain index for the default order.
			p_ColSorter = new Sorter(CompareCols, CompareColsDesc, CompareDefault);
			p_RowSorter = new Sorter(CompareRows, CompareRowsDesc, CompareDefault);
			ColAxis = new AxisView(p_ColSorter);
			RowAxis = new AxisView(p_RowSorter);
			Cells = new CellSetView(this, p_ColSorter, p_RowSorter);
		}

		private int CompareCols(int index1, int index2)
		{
			// Orders two columns by their cells in row p_ColSortByIndex. Comparer.Default places
			// null before any value and needs values that implement IComparable. This is reached
			// only when p_ColSortByIndex is not -1, because the sorter otherwise uses the default
			// comparison.
			return Comparer.Default.Compare(DataSlice.Cells[p_ColSortByIndex, index1].Value, DataSlice.Cells[p_ColSortByIndex, index2].Value);
		}

		private int CompareColsDesc(int index1, int index2)
		{
			return CompareCols(index2, index1);
		}

		private int CompareRows(int index1, int index2)
		{
			// Mirror of CompareCols: orders two rows by their cells in column p_RowSortByIndex.
			return Comparer.Default.Compare(DataSlice.Cells[index1, p_RowSortByIndex].Value, DataSlice.Cells[index2, p_RowSortByIndex].Value);
		}

		private int CompareRowsDesc(int index1, int index2)
		{
			return CompareRows(index2, index1);
		}

		private int CompareDefault(int index1, int index2)
		{
			// Keeps axis order; for example, indexes 3 and 5 compare as 3 before 5.
			return Comparer<int>.Default.Compare(index1, index2);
		}

		/// <summary>
		/// Sorter.Rebuild drops the tree and the cached order but keeps the Default and Descending
		/// flags. Rows are sorted by a column, so rebuilding the columns means re-resolving the row
		/// sort: the saved column tuple is looked up in the new ColAxis, and the rows are either
		/// resorted by its new index or returned to axis order. Rebuilding the rows does the same
		/// for the column sort.
		/// </summary>
		public void Rebuild(bool cols, bool rows)
		{
			if(cols)
				p_ColSorter.Rebuild(p_DataSlice != null ? p_DataSlice.ColAxis : null);
			if(rows)
				p_RowSorter.Rebuild(p_DataSlice != null ? p_DataSlice.RowAxis : null);
			if(cols)
			{
				// Example: rows are sorted by column 4 with tuple T, and in the new data T sits at
				// column 2, so rows are resorted by column 2. If the lookup yields a negative
				// index, the default order is restored.
				int colIndex = p_RowSortByTuple != null && p_DataSlice != null ? p_DataSlice.ColAxis.IndexOfHeader(p_RowSortByTuple) : -1;
				if(colIndex >= 0)
					SortRows(colIndex, p_RowSortDescending);
				else
					SortRowsDefault();
			}
			if(rows)
			{
				int rowIndex = p_ColSortByTuple != null && p_DataSlice != null ? p_DataSlice.RowAxis.IndexOfHeader(p_ColSortByTuple) : -1;
				if(rowIndex >= 0)
					SortCols(rowIndex, p_ColSortDescending);
				else
					SortColsDefault();
			}
		}

		public void Rebuild()
		{
			Rebuild(true, true);
		}

		public void RebuildCols()
		{
			Rebuild(true, false);
		}

		public void RebuildRows()
		{
			Rebuild(false, true);
		}

		private void ResortCols()
		{
			// The sorter switches to default order exactly when no row is chosen, so the value
			// comparison is never used with index -1.
			p_ColSorter.Resort(p_ColSortByIndex == -1, p_ColSortDescending);
		}

		private void ResortRows()
		{
			p_RowSorter.Resort(p_RowSortByIndex == -1, p_RowSortDescending);
		}

		public void SortCols(int rowIndex, bool descending)
		{
			// Also covers the header overload when its lookup gives an index outside the row axis.
			if(DataSlice == null || rowIndex < 0 || rowIndex >= DataSlice.RowAxis.Count)
				throw new Exception("Недопустимый индекс строки");
			// Resorting only on a real change keeps the cached order. The tuple is captured here
			// so Rebuild can find this row again.
			if(p_ColSortByIndex != rowIndex || p_ColSortDescending != descending)
			{
				p_ColSortByTuple = DataSlice.RowAxis[rowIndex].GetTuple();
				p_ColSortByIndex = rowIndex;
				p_ColSortDescending = descending;
				ResortCols();
			}
		}

		public void SortCols(DataSlice.Header rowHeader, bool descending)
		{
			SortCols(DataSlice.RowAxis.IndexOfHeader(rowHeader), descending);
		}

		public void SortColsDefault()
		{
			// Direction is reset to ascending even when already in default order.
			p_ColSortDescending = false;
			if(p_ColSortByIndex != -1)
			{
				p_ColSortByTuple = null;
				p_ColSortByIndex = -1;
				ResortCols();
			}
		}

		public void SortRows(int colIndex, bool descending)
		{
			if(DataSlice == null || colIndex < 0 || colIndex >= DataSlice.ColAxis.Count)
				throw new Exception("Недопустимый индекс колонки");
			if(p_RowSortByIndex != colIndex || p_RowSortDescending != descending)
			{
				p_RowSortByTuple = DataSlice.ColAxis[colIndex].GetTuple();
				p_RowSortByIndex = colIndex;
				p_RowSortDescending = descending;
				ResortRows();
			}
		}

		public void SortRows(DataSlice.Header colHeader, bool descending)
		{
			SortRows(DataSlice.ColAxis.IndexOfHeader(colHeader), descending);
		}

		public void SortRowsDefault()
		{
			p_RowSortDescending = false;
			if(p_RowSortByIndex != -1)
			{
				p_RowSortByTuple = null;
				p_RowSortByIndex = -1;
				ResortRows();
			}
		}

		public DataSlice DataSlice 
		{
			get { return p_DataSlice; }
			set
			{
				// When the value equals the current one, nothing is rebuilt; after changing the
				// content of the same slice, call Rebuild explicitly.
				if(p_DataSlice != value)
				{
					p_DataSlice = value;
					Rebuild();
				}
			}
		}

		public DataSlice.Header ColSortByHeader
		{
			get
			{
				if(p_ColSortByIndex < 0)
					return null;
				else
					return DataSlice.RowAxis[p_ColSortByIndex];
			}
		}

		public int ColSortByIndex
		{
			get { return p_ColSortByIndex; }
		}

		public bool ColSortDefault
		{
			get { return p_ColSortByIndex == -1; }
		}

		public bool ColSortDescending
		{
			get { return p_ColSortDescending; }
			set
			{
				// While sorting by a row, the change goes through SortCols so the order is
				// recomputed. In default order only the flag is stored, and since SortCols takes
				// its own direction argument, that flag is then only what the getter returns.
				if(p_ColSortDescending != value)
					if(p_ColSortByIndex >= 0)
						SortCols(p_ColSortByIndex, value);
					else
						p_ColSortDescending = value;
			}
		}

		public DataSlice.Header RowSortByHeader
		{
			get
			{
				if(p_RowSortByIndex < 0)
					return null;
				else
					return DataSlice.ColAxis[p_RowSortByIndex];
			}
		}

		public int RowSortByIndex
		{
			get { return p_RowSortByIndex; }
		}

		public bool RowSortDefault
		{
			get { return p_RowSortByIndex == -1; }
		}

		public bool RowSortDescending
		{
			get { return p_RowSortDescending; }
			set
			{
				if(p_RowSortDescending != value)
					if(p_RowSortByIndex >= 0)
						SortRows(p_RowSortByIndex, value);
					else
						p_RowSortDescending = value;
			}
		}

		/// <summary>
		/// Maps view positions to axis positions for one axis. Rebuild and Resort clear p_Sorted,
		/// and the indexer calls InternalSort when it is null, building the header tree first if
		/// needed.
		/// </summary>
		internal class Sorter
		{
			private HeaderNode p_Root;
			private int[] p_Sorted;
			private DataSlice.Axis p_Axis;
			private Comparison<int> p_AscComparison;
			private Comparison<int> p_DescComparison;
			private Comparison<int> p_DefComparison;
			/// <summary>
			/// Starts true so a fresh sorter gives axis order.
			/// </summary>
			private bool p_Default = true;
			private bool p_Descending;

			public Sorter(Comparison<int> ascComp, Comparison<int> descComp, Comparison<int> defComp)
			{
				p_AscComparison = ascComp;
				p_DescComparison = descComp;
				p_DefComparison = defComp;
			}

			public DataSlice.Axis Axis
			{
				get { return p_Axis; }
				set
				{
					if(p_Axis != value)
						Rebuild(value);
				}
			}

			public int Count
			{
				get { return p_Axis == null ? 0 : p_Axis.Count; }
			}

			public bool Descending
			{
				get { return p_Descending; }
				set
				{
					if(p_Descending != value)
					{
						p_Descending = value;
						p_Sorted = null;
					}
				}
			}

			public bool Default
			{
				get { return p_Default; }
				set
				{
					if(p_Default != value)
					{
						p_Default = value;
						p_Sorted = null;
					}
				}
			}

			public int this[int index]
			{
				get
				{
					// With no axis, p_Sorted stays null, so any access throws below.
					if(p_Sorted == null)
						InternalSort();
					// Only the upper bound is checked here; a negative index fails on the array
					// access itself.
					if(p_Sorted == null || index >= p_Sorted.Length)
						throw new Exception("Значение индекса строки или колонки вышел за границы допустимого диапазона");
					return p_Sorted[index];
				}
			}

			/// <summary>
			/// Each header becomes a path of its members from the root, so headers with the same
			/// leading members share nodes.
			/// </summary>
			private void BuildTree()
			{
				if(p_Axis == null) return;
				p_Root = new HeaderNode();
				for(int i = 0; i < p_Axis.Count; i++)
				{
					DataSlice.Header header = p_Axis[i];
					p_Root.Locate(header, 0, i);
				}
			}

			private void InternalSort()
			{
				if(p_Axis == null) return;
				if(p_Root == null)
					BuildTree();
				p_Sorted = new int[p_Axis.Count];
				int pos = 0;
				if(!p_Default)
				{
					// Descending reverses the ascending comparison; total nodes still go last,
					// because HeaderNode.Sort places them outside the comparison.
					if(p_Descending)
						p_Root.Sort((index1, index2) => p_AscComparison(index2, index1), ref p_Sorted, ref pos);
					else
						p_Root.Sort(p_AscComparison, ref p_Sorted, ref pos);
				}
				else
					p_Root.Sort(p_DefComparison, ref p_Sorted, ref pos);
			}

			public void Rebuild(DataSlice.Axis axis)
			{
				p_Axis = axis;
				p_Root = null;
				p_Sorted = null;
			}

			public void Resort(bool def, bool desc)
			{
				p_Default = def;
				p_Descending = desc;
				p_Sorted = null;
			}

			/// <summary>
			/// One member level of the header tree. Index is the axis index of a header ending
			/// exactly here, or -1. SortIndex is the axis index whose cells represent this node
			/// when siblings are compared.
			/// </summary>
			private class HeaderNode
			{
				public int Index = -1;
				public int SortIndex = -1;
				public bool Total;

				private Dictionary<string, HeaderNode> p_Childs;

				/// <summary>
				/// Finds or creates the child for each level's member, keyed by UniqueName. On the
				/// way back, an inner node takes as SortIndex the index of its total child if it
				/// has one, otherwise that of its first descendant in axis order. Example with
				/// headers 0 [A,x], 1 [A,Total], 2 [B,y]: node A first gets 0 from x, then 1 from
				/// its total child, and B gets 2.
				/// </summary>
				public void Locate(DataSlice.Header header, int level, int index)
				{
					if(level < header.Count)
					{
						if(p_Childs == null)
							p_Childs = new Dictionary<string,HeaderNode>();
						HeaderNode scan;
						if(!p_Childs.TryGetValue(header[level].UniqueName, out scan))
						{
							scan = new HeaderNode();
							if(header[level].TotalMember)
								scan.Total = true;
							p_Childs.Add(header[level].UniqueName, scan);
						}
						scan.Locate(header, level + 1, index);
						// A node that is itself the end of a header keeps its own index.
						if(Index == -1 && scan.Total)
							SortIndex = scan.SortIndex;
						if(SortIndex == -1)
							SortIndex = scan.SortIndex;
					}
					else
					{
						Index = index;
						SortIndex = index;
					}
				}

				/// <summary>
				/// Writes axis indexes in pre-order: a node's own header first, then each child
				/// subtree in sorted order, with pos advancing through the shared array. In the
				/// Locate example with default order, A (1) comes before B (2), and within A x
				/// precedes Total, giving 0, 1, 2.
				/// </summary>
				public void Sort(Comparison<int> comp, ref int[] array, ref int pos)
				{
					if(Index >= 0)
					{
						array[pos] = Index;
						pos++;
					}
					if(p_Childs != null)
					{
						List<HeaderNode> nodes = new List<HeaderNode>(p_Childs.Values);
						// A total node always sorts after its non-total siblings; only pairs with
						// the same Total flag reach comp.
						nodes.Sort((node1, node2) => (node1.Total && !node2.Total) ? 1 :
							(node2.Total && !node1.Total) ? -1 : comp(node1.SortIndex, node2.SortIndex));
						foreach(HeaderNode node in nodes)
							node.Sort(comp, ref array, ref pos);
					}
				}
			}
		}

		/// <summary>
		/// Read-only sorted view of one axis: position i returns the header at the axis index that
		/// the sorter maps i to.
		/// </summary>
		public class AxisView
		{
			private Sorter p_Sorter;

			internal AxisView(Sorter sorter)
			{
				p_Sorter = sorter;
			}

			public int Count
			{
				get { return p_Sorter.Count; }
			}

			public int Rank
			{
				get { return p_Sorter.Axis.Rank; }
			}

			public DataSlice.Header this [int index]
			{
				get { return p_Sorter.Axis[p_Sorter[index]]; }
			}
		}

		/// <summary>
		/// Cell access in view coordinates: the row and column positions each go through their
		/// sorter before the slice's cell is read.
		/// </summary>
		public class CellSetView
		{
			private Sorter p_ColSorter;
			private Sorter p_RowSorter;
			private DataSliceView p_View;

			internal CellSetView(DataSliceView view, Sorter colSorter, Sorter rowSorter)
			{
				p_View = view;
				p_ColSorter = colSorter;
				p_RowSorter = rowSorter;
			}

			public int ColCount
			{
				get { return p_ColSorter.Count; }
			}

			public int RowCount
			{
				get { return p_RowSorter.Count; }
			}

			public DataSlice.Cell this[int row, int col]
			{
				get { return p_View.DataSlice.Cells[p_RowSorter[row], p_ColSorter[col]]; }
			}
		}
	}
}
