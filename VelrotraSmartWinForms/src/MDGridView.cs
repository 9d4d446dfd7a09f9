/*
 * Shows a DataSlice as a virtual-mode grid. The top ColAxis.Rank rows and the left RowAxis.Rank
 * columns are frozen header bands, and every other cell holds a data value read from a
 * DataSliceView. ShowData stores the corner titles and then assigns Data, which rebuilds the view
 * and sizes the grid. After that, CellValueNeeded, CellFormatting and CellPainting map each grid
 * index back to an axis position by subtracting the rank of the opposite axis. Clicking an
 * innermost column header remembers that header and opens a sort menu, whose handlers re-sort the
 * view's rows and repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
	{
	class MDGridView : DataGridView
		{
		/// <summary>
		/// Cap on data columns only; the frozen row-header columns are added on top of it.
		/// </summary>
		public const int _MaxColCount = 100;

		/// <summary>
		/// Header background shades, indexed by how many total members a header holds; filled in
		/// InitializeComponent2.
		/// </summary>
		private Color[] p_HeaderColors;
		private System.Windows.Forms.ContextMenuStrip contextMenuSort;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortAsc;
		private System.Windows.Forms.ToolStripMenuItem menuItemSortDesc;
		private System.Windows.Forms.ToolStripMenuItem menuItemNoSort;
		/// <summary>
		/// Holds the current slice and its row order; the event handlers read axes and cells
		/// through it.
		/// </summary>
		DataSliceView p_View = new DataSliceView();
		private string[] p_RowTitles;
		private string[] p_ColTitles;
		private Font p_TitleFont;
		/// <summary>
		/// Header picked by the last click on a column header and read by the sort menu handlers;
		/// it stays null until such a click.
		/// </summary>
		private DataSlice.Header p_HeaderToSort;

		public MDGridView() : base()
			{
			InitializeComponent();
			this.InitializeComponent2();
			}

		public MDGridView(IContainer container)
			{
			container.Add(this);
			InitializeComponent();
			this.InitializeComponent2();
			}

		private void InitializeComponent()
			{
			this.components = new System.ComponentModel.Container();
			this.contextMenuSort = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemSortAsc = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSortDesc = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemNoSort = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSort.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();

			this.contextMenuSort.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuItemSortAsc,
			this.menuItemSortDesc,
			this.menuItemNoSort});
			this.contextMenuSort.Name = "contextMenuSort";
			this.contextMenuSort.Size = new System.Drawing.Size(166, 70);

			this.menuItemSortAsc.Name = "menuItemSortAsc";
			this.menuItemSortAsc.Size = new System.Drawing.Size(165, 22);
			this.menuItemSortAsc.Text = "По возрастанию";
			this.menuItemSortAsc.Click += new System.EventHandler(this.menuItemSortAsc_Click);

			this.menuItemSortDesc.Name = "menuItemSortDesc";
			this.menuItemSortDesc.Size = new System.Drawing.Size(165, 22);
			this.menuItemSortDesc.Text = "По убыванию";
			this.menuItemSortDesc.Click += new System.EventHandler(this.menuItemSortDesc_Click);

			this.menuItemNoSort.Name = "menuItemNoSort";
			this.menuItemNoSort.Size = new System.Drawing.Size(165, 22);
			this.menuItemNoSort.Text = "Без сортировки";
			this.menuItemNoSort.Click += new System.EventHandler(this.menuItemNoSort_Click);

			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.AllowUserToResizeRows = false;
			this.BackgroundColor = SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.ReadOnly = true;
			this.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.MDGridView_CellClick);
			this.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.MDGridView_CellFormatting);
			this.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.MDGridView_CellPainting);
			this.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.MDGridView_CellValueNeeded);
			this.RowUnshared += new System.Windows.Forms.DataGridViewRowEventHandler(this.MDGridView_RowUnshared);
			this.contextMenuSort.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			}

		/// <summary>
		/// Builds the grid colour, the header shades and a bold title font from the control's
		/// current font.
		/// </summary>
		private void InitializeComponent2()
			{
			this.GridColor = Color.FromArgb(0x63, 0x93, 0xA3);
			p_HeaderColors = new Color[5];
			p_HeaderColors[0] = Color.FromArgb(0xEC, 0xFB, 0xFf);
			// Each further shade darkens the base by 5% per step and is rounded: step 1 scales
			// 236,251,255 by 0.95 to 224,238,242, and step 4 scales by 0.8 to 189,201,204.
			for(int i = 1; i < p_HeaderColors.Length; i++)
				p_HeaderColors[i] = Color.FromArgb(Decimal.ToInt32(Decimal.Round(p_HeaderColors[0].R * (1m - 0.05m * i))),
												   Decimal.ToInt32(Decimal.Round(p_HeaderColors[0].G * (1m - 0.05m * i))),
												   Decimal.ToInt32(Decimal.Round(p_HeaderColors[0].B * (1m - 0.05m * i))));
			// Bold variant of the grid font, applied to the top-left title cells in
			// CellFormatting.
			p_TitleFont = new Font(this.Font, FontStyle.Bold);
			}

		/// <summary>
		/// The setter is private, so within this class values arrive through ShowData, which stores
		/// the titles first.
		/// </summary>
		public DataSlice Data
			{
			get
				{
				return p_View.DataSlice;
				}
			private set
				{
				p_View.DataSlice = value;
				p_View.Rebuild();
				// In virtual mode no cell values are stored; the grid asks for each one through
				// CellValueNeeded.
				this.VirtualMode = true;
				ColumnHeadersVisible = false;
				RowHeadersVisible = false;
				// Zeroing both counts first removes the previous rows and columns, so the frozen
				// flags and styles set below go onto newly created ones.
				RowCount = 0;
				ColumnCount = 0;
				int colCount = value.ColAxis.Count;
				int rowCount = value.RowAxis.Count;
				// Only data columns are capped: 150 data columns with a row-axis rank of 2 show
				// 100 data columns and give a ColumnCount of 102.
				if(colCount > _MaxColCount)
					{
					Messages.ShowInfo(FindForm(), Messages.TooManyColumns(_MaxColCount));
					colCount = _MaxColCount;
					}
				ColumnCount = colCount + value.RowAxis.Rank;
				RowCount = rowCount + value.ColAxis.Rank;
				// Left header columns are frozen and take the base header colour, so they stay in
				// view while scrolling sideways.
				for(int rh = 0; rh < value.RowAxis.Rank; rh++)
					{
					DataGridViewColumn col = Columns[rh];
					col.Frozen = true;
					col.DefaultCellStyle.BackColor = p_HeaderColors[0];
					}
				// Top header rows are frozen and wrap long captions onto several lines.
				for(int ch = 0; ch < value.ColAxis.Rank; ch++)
					{
					DataGridViewRow row = Rows[ch];
					row.Frozen = true;
					row.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
					}
				for(int ci = 0; ci < colCount; ci++)
					{
					DataGridViewColumn col = Columns[value.RowAxis.Rank + ci];
					col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
					}
				}
			}

		/// <summary>
		/// The titles are stored before Data is assigned, because that assignment resizes the grid
		/// and the corner cells read the titles from then on.
		/// </summary>
		public void ShowData(DataSlice data, string[] colTitles, string[] rowTitles)
			{
			p_ColTitles = colTitles;
			p_RowTitles = rowTitles;
			Data = data;
			}

		void MDGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
			{
			// Cells past the shown columns or rows stay empty.
			e.Value = null;
			if(e.ColumnIndex >= p_View.ColAxis.Count + p_View.RowAxis.Rank ||
				e.RowIndex >= p_View.RowAxis.Count + p_View.ColAxis.Rank)
				return;

			DataSlice.Header head = null;
			int subHeadIndex = 0;

			// Four regions: the top-left corner, the column-header band, the row-header band and
			// the data area.
			if(e.RowIndex < p_View.ColAxis.Rank)
				{
				if(e.ColumnIndex >= p_View.RowAxis.Rank)
					{
					// In the column-header band, the grid column minus the row-axis rank picks the
					// header and the grid row picks its level; with RowAxis.Rank 2, grid column 5
					// is ColAxis[3].
					head = p_View.ColAxis[e.ColumnIndex - p_View.RowAxis.Rank];
					subHeadIndex = e.RowIndex;
					}
				else
					{
					// In the corner, the bottom row takes row titles by column and the last column
					// takes column titles by row; the cell where both meet shows the row title,
					// and other corner cells stay empty.
					if(e.RowIndex == p_View.ColAxis.Rank - 1)
						e.Value = p_RowTitles[e.ColumnIndex];
					else if(e.ColumnIndex == p_View.RowAxis.Rank - 1)
						e.Value = p_ColTitles[e.RowIndex];
					}
				}
			else if(e.ColumnIndex < p_View.RowAxis.Rank)
				{
				head = p_View.RowAxis[e.RowIndex - p_View.ColAxis.Rank];
				subHeadIndex = e.ColumnIndex;
				}
			else
				{
				// Both indices are shifted past the header bands: with ColAxis.Rank 2 and
				// RowAxis.Rank 1, grid row 3, column 4 reads Cells[1,3].
				e.Value = p_View.Cells[e.RowIndex - p_View.ColAxis.Rank, e.ColumnIndex - p_View.RowAxis.Rank].FmtValue;
				}
			// Levels beyond the header's length stay empty.
			if(head != null && subHeadIndex < head.Count)
				{
				// Only the first total level of a header shows the total caption, and deeper total
				// levels return empty: for levels [A, total, total], level 1 shows the caption and
				// level 2 is blank.
				if(head[subHeadIndex].TotalMember)
					{
					for(int i = 0; i < subHeadIndex; i++)
						if(head[i].TotalMember)
							return;
					e.Value = "Итог";
					}
				else
					e.Value = head[subHeadIndex].Caption;
				}
			}

		/// <summary>
		/// Draws a small triangle as lines that widen by one pixel on each side per step away from
		/// a short tip. It steps right for descending and left otherwise, or down and up in the
		/// vertical case, and narrows rect by the space it takes so the caller's text does not
		/// overlap it.
		/// </summary>
		private void DrawSortArrow(Graphics graphics, ref Rectangle rect, bool horizontal, bool descending)
			{
			int dirSign = descending ? 1 : -1;
			int x, y;
			using(Pen arrowPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark)))
				{
				if(horizontal)
					{
					x = rect.Right - (descending ? 8 : 3);
					y = rect.Top + rect.Height / 2;
					rect.Width -= 5 + 3;
					graphics.DrawLine(arrowPen, x, y, x + dirSign, y);
					x += dirSign;
					for(int i = 1; i < 5; i++)
						{
						graphics.DrawLine(arrowPen, x, y - i, x, y + i);
						x += dirSign;
						}
					}
				else
					{
					x = rect.Right - 7;
					y = rect.Top + rect.Height / 2 - dirSign * 2;
					rect.Width -= 9 + 2;
					graphics.DrawLine(arrowPen, x, y, x, y + dirSign);
					y += dirSign;
					for(int i = 1; i < 5; i++)
						{
						graphics.DrawLine(arrowPen, x - i, y, x + i, y);
						y += dirSign;
						}
					}
				}
			}

		/// <summary>
		/// Converts cell alignment to TextRenderer flags in two passes, vertical then horizontal;
		/// NotSet or any unlisted value falls through to Default, which is top-left.
		/// </summary>
		TextFormatFlags CellAlignmentToTextFlags(DataGridViewContentAlignment align)
			{
			TextFormatFlags flags = TextFormatFlags.Default;

			switch(align)
				{
				case DataGridViewContentAlignment.TopLeft: break;
				case DataGridViewContentAlignment.TopCenter: break;
				case DataGridViewContentAlignment.TopRight:
					break;
				case DataGridViewContentAlignment.MiddleLeft:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.MiddleRight:
					flags |= TextFormatFlags.VerticalCenter;
					break;
				case DataGridViewContentAlignment.BottomLeft:
				case DataGridViewContentAlignment.BottomCenter:
				case DataGridViewContentAlignment.BottomRight:
					flags |= TextFormatFlags.Bottom;
					break;
				}
			switch(align)
				{
				case DataGridViewContentAlignment.TopLeft:
				case DataGridViewContentAlignment.MiddleLeft:
				case DataGridViewContentAlignment.BottomLeft:
					break;
				case DataGridViewContentAlignment.TopCenter:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.BottomCenter:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case DataGridViewContentAlignment.TopRight:
				case DataGridViewContentAlignment.MiddleRight:
				case DataGridViewContentAlignment.BottomRight:
					flags |= TextFormatFlags.Right;
					break;
				}
			return flags;
			}

		/// <summary>
		/// Pixel width of one border side: 0 for none or not set, 2 for the double styles, 1 for
		/// the rest.
		/// </summary>
		int CellBorderWidth(DataGridViewAdvancedCellBorderStyle bs)
			{
			if(bs == DataGridViewAdvancedCellBorderStyle.None ||
			   bs == DataGridViewAdvancedCellBorderStyle.NotSet)
				return 0;
			if(bs == DataGridViewAdvancedCellBorderStyle.InsetDouble ||
			   bs == DataGridViewAdvancedCellBorderStyle.OutsetDouble)
				return 2;
			else
				return 1;
			}

		/// <summary>
		/// Moves each side of rect inward by its border width; 1-pixel borders on all sides turn a
		/// 100x20 cell into 98x18, offset by one pixel.
		/// </summary>
		void ExcludeBorder(DataGridViewAdvancedBorderStyle abs, ref Rectangle rect)
			{
			int border = CellBorderWidth(abs.Top);
			int inc = CellBorderWidth(abs.Left);
			rect.X += inc;
			rect.Y += border;
			rect.Width -= inc + CellBorderWidth(abs.Right);
			rect.Height -= border + CellBorderWidth(abs.Bottom);
			}

		/// <summary>
		/// Custom-paints only the innermost header row over the data columns and the innermost
		/// header column beside the data rows, adding a sort arrow where the header is the view's
		/// current sort key; all other cells keep the default painting.
		/// </summary>
		private void MDGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
			{
			bool drawHeader = false;
			bool drawSortArrow = false;
			bool dirSortArrow = false;
			bool arrowHorizontal = false;
			if(e.RowIndex == p_View.ColAxis.Rank - 1 && e.ColumnIndex >= p_View.RowAxis.Rank)
				{ // нижняя строка заголовков столбцов
				drawHeader = true;
				int i = e.ColumnIndex - p_View.RowAxis.Rank;
				if(i < p_View.ColAxis.Count)
					{
					DataSlice.Header h = p_View.ColAxis[i];
					// Reference comparison: the arrow marks the exact header object the view
					// sorted by.
					if(ReferenceEquals(p_View.RowSortByHeader, h))
						{
						drawSortArrow = true;
						dirSortArrow = p_View.RowSortDescending;
						}
					}
				}
			// Row headers get a horizontal arrow and are matched against the column sort.
			if(e.ColumnIndex == p_View.RowAxis.Rank - 1 && e.RowIndex >= p_View.ColAxis.Rank)
				{ // нижний столбец заголовков строк
				drawHeader = true;
				arrowHorizontal = true;
				int i = e.RowIndex - p_View.ColAxis.Rank;
				if(i < p_View.RowAxis.Count)
					{
					DataSlice.Header h = p_View.RowAxis[i];
					if(ReferenceEquals(p_View.ColSortByHeader, h))
						{
						drawSortArrow = true;
						dirSortArrow = p_View.ColSortDescending;
						}
					}
				}
			if(drawHeader)
				{
				// Paints background and border only; the text is drawn below into the reduced
				// rectangle.
				e.PaintBackground(e.ClipBounds, true);

				Rectangle rect = e.CellBounds;
				ExcludeBorder(e.AdvancedBorderStyle, ref rect);
				rect = rect.Shrink(e.CellStyle.Padding);
				if(drawSortArrow)
					DrawSortArrow(e.Graphics, ref rect, arrowHorizontal, dirSortArrow);
				// Trims one pixel at the top and the bottom.
				rect.Inflate(0, -1);

				if(e.Value != null)
					{
					Color fColor;
					if((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
						fColor = e.CellStyle.SelectionForeColor;
					else
						fColor = e.CellStyle.ForeColor;

					TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
					// Only an explicit False keeps one line; True or NotSet allows word breaks.
					if(e.CellStyle.WrapMode == DataGridViewTriState.False)
						flags |= TextFormatFlags.SingleLine;
					else
						flags |= TextFormatFlags.WordBreak;
					flags |= CellAlignmentToTextFlags(e.CellStyle.Alignment);
					TextRenderer.DrawText(e.Graphics, (string)e.Value, e.CellStyle.Font, rect, fColor, flags);
					}
				// Marks the cell handled so the grid's own painting does not draw over it.
				e.Handled = true;
				}
			}

		private void MDGridView_CellClick(object sender, DataGridViewCellEventArgs e)
			{
			// A click on the lowest column-header row offers to sort the rows by that column.
			if(e.RowIndex == p_View.ColAxis.Rank - 1 && e.ColumnIndex >= p_View.RowAxis.Rank &&
				e.ColumnIndex - p_View.RowAxis.Rank < p_View.ColAxis.Count)
				{
				// The header is kept because the menu handlers run later, after the menu closes.
				p_HeaderToSort = p_View.ColAxis[e.ColumnIndex - p_View.RowAxis.Rank];
				contextMenuSort.Show(Cursor.Position);
				}
			}

		private void MDGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
			{
			// Top-left corner cells use the bold title font; cells in its last column above its
			// bottom row hold column titles and are right-aligned.
			if(e.RowIndex < p_View.ColAxis.Rank && e.ColumnIndex < p_View.RowAxis.Rank)
				{ // левый верхний угол
				e.CellStyle.Font = p_TitleFont;
				if(e.RowIndex < p_View.ColAxis.Rank - 1 && e.ColumnIndex == p_View.RowAxis.Rank - 1)
					e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			DataSlice.Header colHead = null;
			if(e.RowIndex < p_View.ColAxis.Rank && e.ColumnIndex >= p_View.RowAxis.Rank)
				{  // столбцы
				int i = e.ColumnIndex - p_View.RowAxis.Rank;
				if(i < p_View.ColAxis.Count)
					colHead = p_View.ColAxis[i];
				}
			DataSlice.Header rowHead = null;
			if(e.ColumnIndex < p_View.RowAxis.Rank && e.RowIndex >= p_View.ColAxis.Rank)
				{ // строки
				int i = e.RowIndex - p_View.ColAxis.Rank;
				if(i < p_View.RowAxis.Count)
					rowHead = p_View.RowAxis[i];
				}
			// The two bands never overlap, so at most one of these is non-null.
			DataSlice.Header head = rowHead != null ? rowHead : colHead;
			if(head != null)
				{
				// The shade darkens with the number of total members in the header and is capped
				// at the last colour: 0 totals gives the base shade, and 6 gives the fifth.
				int lvl = 0;
				for(int i = 0; i < head.Count; i++)
					if(head[i].TotalMember)
						lvl++;
				if(lvl >= p_HeaderColors.Length)
					lvl = p_HeaderColors.Length - 1;
				e.CellStyle.BackColor = p_HeaderColors[lvl];
				}
			}

		private void MDGridView_RowUnshared(object sender, DataGridViewRowEventArgs e)
			{
			}

		private void menuItemNoSort_Click(object sender, EventArgs e)
			{
			// Wait cursor during the re-sort; the finally block restores it even if sorting
			// throws.
			Cursor.Current = Cursors.WaitCursor;
			try
				{
				// Restores the default row order; no clicked header is needed.
				p_View.SortRowsDefault();
				// Virtual mode stores no values, so repainting makes the grid fetch cells in the
				// new order.
				this.Invalidate();
				}
			finally
				{
				Cursor.Current = Cursors.Default;
				}
			}

		private void menuItemSortAsc_Click(object sender, EventArgs e)
			{
			Cursor.Current = Cursors.WaitCursor;
			try
				{
				// Without a clicked header nothing is sorted, but the grid still repaints; false
				// means ascending.
				if(p_HeaderToSort != null)
					p_View.SortRows(p_HeaderToSort, false);
				this.Invalidate();
				}
			finally
				{
				Cursor.Current = Cursors.Default;
				}
			}

		private void menuItemSortDesc_Click(object sender, EventArgs e)
			{
			Cursor.Current = Cursors.WaitCursor;
			try
				{
				// true means descending.
				if(p_HeaderToSort != null)
					p_View.SortRows(p_HeaderToSort, true);
				this.Invalidate();
				}
			finally
				{
				Cursor.Current = Cursors.Default;
				}
			}
		}

	static class RectangleExtensions
		{
		/// <summary>
		/// Takes the padding off each side of the rectangle.
		/// </summary>
		public static Rectangle Shrink(this Rectangle rect, Padding padding)
			{
			// A 100x20 rectangle at (0,0) with padding 2 on every side becomes 96x16 at (2,2).
			return new Rectangle(rect.X + padding.Left, rect.Y + padding.Top, rect.Width - padding.Horizontal, rect.Height - padding.Vertical);
			}
		}
	}
