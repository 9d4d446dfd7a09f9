/*
 * Runs a modal editor for a multidimensional report definition: it loads the report's cube schema
 * through a service session, shows the cube's measures, dimensions, hierarchies and levels as a
 * tree, and shows the report's filters, row fields, column fields and measures in four list boxes.
 * The user moves items between the tree and the lists with context menus or drag-and-drop. Tree
 * nodes mirror the lists: a check state image marks anything on an axis or in the measures, and
 * blue text marks a hierarchy used as a filter. The entry point is ExecuteDlg, which builds the
 * form and calls Execute. Execute fetches the cube, fills the controls and shows the dialog. Only
 * when the dialog returns OK does ModifyReport write the lists back into the report and the filter
 * value set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;

namespace Velrotra.Smart.WinForms
  {
  /// <summary>
  /// Форма-конструктор отчета
  /// </summary>
  public class RepBuilder : Form
    {
    /// <summary>
    /// Container that owns the context menus and image lists created in InitializeComponent;
    /// Dispose releases it together with the form.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private TreeView treeViewCube;
    private Button buttonCancel;
    private Button buttonOk;
    private ImageList imageList32;
    private SplitContainer splitContainer1;
    private ImageList imageList16;
    private TextBox textBoxTitle;
    private TableLayoutPanel tableLayoutPanel1;
    private ContextMenuStrip contextMenuCube;
    private ToolStripMenuItem menuItemAddFilter;
    private ToolStripMenuItem menuItemAddRow;
    private ToolStripMenuItem menuItemAddColumn;
    private ToolStripMenuItem menuItemAddMeasure;
    private ContextMenuStrip contextMenuRows;
    private ContextMenuStrip contextMenuCols;
    private ContextMenuStrip contextMenuMeasures;
    private ContextMenuStrip contextMenuFilters;
    private ToolStripMenuItem menuItemRowUp;
    private ToolStripMenuItem menuItemRowDown;
    private ToolStripMenuItem menuItemColUp;
    private ToolStripMenuItem menuItemColDown;
    private ToolStripMenuItem menuItemFilterUp;
    private ToolStripMenuItem menuItemFilterDown;
    private ToolStripMenuItem menuItemRowRemove;
    private ToolStripMenuItem menuItemColRemove;
    private ToolStripMenuItem menuItemFilterRemove;
    private ToolStripMenuItem menuItemFilterSet;
    private ToolStripMenuItem menuItemFilterClear;
    private ToolStripMenuItem menuItemFilterRequest;
    private ToolStripMenuItem menuItemMsrUp;
    private ToolStripMenuItem menuItemMsrDown;
    private ToolStripMenuItem menuItemMsrRemove;
    private PictureBox pictureFilters;
    private PictureBox pictureRows;
    private PictureBox pictureCols;
    private PictureBox pictureMeasures;
    private ListBox listBoxMeasures;
    private ListBox listBoxRows;
    private ListBox listBoxCols;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem menuItemColAddFilter;
    private ToolStripMenuItem menuItemColToRow;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripSeparator toolStripMenuItem3;
    private ToolStripMenuItem menuItemRowToCol;
    private ToolStripSeparator toolStripMenuItem4;
    private ToolStripMenuItem menuItemRowAddFilter;
    private ListBox listBoxFilters;
    private ToolStripSeparator toolStripMenuItem5;
    private ToolStripSeparator toolStripMenuItem6;
    private ToolStripMenuItem menuItemRowShowTotals;
    private ToolStripMenuItem menuItemColShowTotals;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem menuItemRowEnableTotals;
    private ToolStripMenuItem menuItemRowDisableTotals;
    private ToolStripMenuItem menuItemColEnableTotals;
    private ToolStripMenuItem menuItemColDisableTotals;

    /// <summary>
    /// Cube schema fetched in Execute; null until then, and every Fill and lookup method below
    /// reads it.
    /// </summary>
    private Cube p_Cube;
    /// <summary>
    /// Stored by Execute; used there to open a session and later handed to the filter editor
    /// dialog.
    /// </summary>
    private SmartServiceAgent p_ServiceAgent;
    /// <summary>
    /// Root node for measures, created lazily by CreateMeasuresNode; it stays null when no measure
    /// is shown, and LocateTreeNode for a measure then returns null.
    /// </summary>
    private TreeNode p_MeasuresNode;
    /// <summary>
    /// Passed through to FilterEditors.ExecuteDlg when a filter value is edited.
    /// </summary>
    private UserInfo p_userInfo;
    /// <summary>
    /// List box where the left mouse button went down; it is cleared on mouse up or after one drag,
    /// so each press starts at most one drag.
    /// </summary>
    private ListBox p_DragListBox;
    /// <summary>
    /// Box of the system drag size centred on the press point; a drag starts only once the pointer
    /// leaves it.
    /// </summary>
    private Rectangle p_DragRectangle;
    /// <summary>
    /// Index of the list item under the pointer at the press, or -1 when the press was not on an
    /// item.
    /// </summary>
    private int p_DragListItemIndex = -1;

    /// <summary>
    /// Освобождает ресурсы формы
    /// </summary>
    protected override void Dispose(bool disposing)
      {
      // The components container holds the menus and image lists, so disposing it frees them.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
      }

    /// <summary>
    /// Создает и размещает элементы управления формы
    /// </summary>
    private void InitializeComponent()
      {
      this.components = new System.ComponentModel.Container();
      Label label1;
      Panel panel4;
      Panel panel12;
      Label label2;
      Panel panel13;
      Panel panel7;
      Panel panel15;
      Label label3;
      Panel panel14;
      Panel panel9;
      Panel panel17;
      Label label4;
      Panel panel16;
      Panel panel11;
      Panel panel19;
      Label label5;
      Panel panel18;
      Panel panel1;
      Panel panel6;
      Panel panel2;
      Panel panel5;
      Panel panel8;
      Panel panel10;
      Panel panel3;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepBuilder));
      this.pictureFilters = new PictureBox();
      this.pictureRows = new PictureBox();
      this.pictureCols = new PictureBox();
      this.pictureMeasures = new PictureBox();
      this.buttonCancel = new Button();
      this.buttonOk = new Button();
      this.listBoxFilters = new ListBox();
      this.contextMenuFilters = new ContextMenuStrip(this.components);
      this.menuItemFilterUp = new ToolStripMenuItem();
      this.menuItemFilterDown = new ToolStripMenuItem();
      this.toolStripMenuItem5 = new ToolStripSeparator();
      this.menuItemFilterSet = new ToolStripMenuItem();
      this.menuItemFilterClear = new ToolStripMenuItem();
      this.menuItemFilterRequest = new ToolStripMenuItem();
      this.toolStripMenuItem6 = new ToolStripSeparator();
      this.menuItemFilterRemove = new ToolStripMenuItem();
      this.listBoxRows = new ListBox();
      this.contextMenuRows = new ContextMenuStrip(this.components);
      this.menuItemRowUp = new ToolStripMenuItem();
      this.menuItemRowDown = new ToolStripMenuItem();
      this.toolStripMenuItem3 = new ToolStripSeparator();
      this.menuItemRowAddFilter = new ToolStripMenuItem();
      this.menuItemRowShowTotals = new ToolStripMenuItem();
      this.menuItemRowEnableTotals = new ToolStripMenuItem();
      this.menuItemRowDisableTotals = new ToolStripMenuItem();
      this.toolStripMenuItem4 = new ToolStripSeparator();
      this.menuItemRowToCol = new ToolStripMenuItem();
      this.menuItemRowRemove = new ToolStripMenuItem();
      this.listBoxCols = new ListBox();
      this.contextMenuCols = new ContextMenuStrip(this.components);
      this.menuItemColUp = new ToolStripMenuItem();
      this.menuItemColDown = new ToolStripMenuItem();
      this.toolStripMenuItem1 = new ToolStripSeparator();
      this.menuItemColAddFilter = new ToolStripMenuItem();
      this.menuItemColShowTotals = new ToolStripMenuItem();
      this.menuItemColEnableTotals = new ToolStripMenuItem();
      this.menuItemColDisableTotals = new ToolStripMenuItem();
      this.toolStripMenuItem2 = new ToolStripSeparator();
      this.menuItemColToRow = new ToolStripMenuItem();
      this.menuItemColRemove = new ToolStripMenuItem();
      this.listBoxMeasures = new ListBox();
      this.contextMenuMeasures = new ContextMenuStrip(this.components);
      this.menuItemMsrUp = new ToolStripMenuItem();
      this.menuItemMsrDown = new ToolStripMenuItem();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.menuItemMsrRemove = new ToolStripMenuItem();
      this.textBoxTitle = new TextBox();
      this.imageList16 = new ImageList(this.components);
      this.treeViewCube = new TreeView();
      this.contextMenuCube = new ContextMenuStrip(this.components);
      this.menuItemAddFilter = new ToolStripMenuItem();
      this.menuItemAddRow = new ToolStripMenuItem();
      this.menuItemAddColumn = new ToolStripMenuItem();
      this.menuItemAddMeasure = new ToolStripMenuItem();
      this.imageList32 = new ImageList(this.components);
      this.splitContainer1 = new SplitContainer();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      label1 = new Label();
      panel4 = new Panel();
      panel12 = new Panel();
      label2 = new Label();
      panel13 = new Panel();
      panel7 = new Panel();
      panel15 = new Panel();
      label3 = new Label();
      panel14 = new Panel();
      panel9 = new Panel();
      panel17 = new Panel();
      label4 = new Label();
      panel16 = new Panel();
      panel11 = new Panel();
      panel19 = new Panel();
      label5 = new Label();
      panel18 = new Panel();
      panel1 = new Panel();
      panel6 = new Panel();
      panel2 = new Panel();
      panel5 = new Panel();
      panel8 = new Panel();
      panel10 = new Panel();
      panel3 = new Panel();
      panel4.SuspendLayout();
      panel12.SuspendLayout();
      panel13.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureFilters)).BeginInit();
      panel7.SuspendLayout();
      panel15.SuspendLayout();
      panel14.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureRows)).BeginInit();
      panel9.SuspendLayout();
      panel17.SuspendLayout();
      panel16.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureCols)).BeginInit();
      panel11.SuspendLayout();
      panel19.SuspendLayout();
      panel18.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureMeasures)).BeginInit();
      panel1.SuspendLayout();
      panel6.SuspendLayout();
      panel2.SuspendLayout();
      this.contextMenuFilters.SuspendLayout();
      panel5.SuspendLayout();
      this.contextMenuRows.SuspendLayout();
      panel8.SuspendLayout();
      this.contextMenuCols.SuspendLayout();
      panel10.SuspendLayout();
      this.contextMenuMeasures.SuspendLayout();
      panel3.SuspendLayout();
      this.contextMenuCube.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new Point(13, 13);
      label1.Name = "label1";
      label1.Size = new Size(122, 17);
      label1.TabIndex = 0;
      label1.Text = "Название отчета";
      // 
      // panel4
      // 
      panel4.Controls.Add(panel12);
      panel4.Controls.Add(panel13);
      panel4.Dock = DockStyle.Top;
      panel4.Location = new Point(0, 0);
      panel4.Name = "panel4";
      panel4.Size = new Size(299, 24);
      panel4.TabIndex = 0;
      // 
      // panel12
      // 
      panel12.Controls.Add(label2);
      panel12.Dock = DockStyle.Fill;
      panel12.Location = new Point(24, 0);
      panel12.Name = "panel12";
      panel12.Size = new Size(275, 24);
      panel12.TabIndex = 2;
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Dock = DockStyle.Bottom;
      label2.Location = new Point(0, 3);
      label2.Name = "label2";
      label2.Padding = new Padding(0, 0, 0, 4);
      label2.Size = new Size(69, 21);
      label2.TabIndex = 1;
      label2.Text = "Фильтры";
      // 
      // panel13
      // 
      panel13.Controls.Add(this.pictureFilters);
      panel13.Dock = DockStyle.Left;
      panel13.Location = new Point(0, 0);
      panel13.Name = "panel13";
      panel13.Size = new Size(24, 24);
      panel13.TabIndex = 3;
      // 
      // pictureFilters
      // 
      this.pictureFilters.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pictureFilters.Location = new Point(4, 4);
      this.pictureFilters.Name = "pictureFilters";
      this.pictureFilters.Size = new Size(16, 16);
      this.pictureFilters.TabIndex = 0;
      this.pictureFilters.TabStop = false;
      // 
      // panel7
      // 
      panel7.Controls.Add(panel15);
      panel7.Controls.Add(panel14);
      panel7.Dock = DockStyle.Top;
      panel7.Location = new Point(0, 0);
      panel7.Name = "panel7";
      panel7.Size = new Size(299, 24);
      panel7.TabIndex = 0;
      // 
      // panel15
      // 
      panel15.Controls.Add(label3);
      panel15.Dock = DockStyle.Fill;
      panel15.Location = new Point(24, 0);
      panel15.Name = "panel15";
      panel15.Size = new Size(275, 24);
      panel15.TabIndex = 4;
      // 
      // label3
      // 
      label3.AutoSize = true;
      label3.Dock = DockStyle.Bottom;
      label3.Location = new Point(0, 3);
      label3.Name = "label3";
      label3.Padding = new Padding(0, 0, 0, 4);
      label3.Size = new Size(55, 21);
      label3.TabIndex = 2;
      label3.Text = "Строки";
      // 
      // panel14
      // 
      panel14.Controls.Add(this.pictureRows);
      panel14.Dock = DockStyle.Left;
      panel14.Location = new Point(0, 0);
      panel14.Name = "panel14";
      panel14.Size = new Size(24, 24);
      panel14.TabIndex = 3;
      // 
      // pictureRows
      // 
      this.pictureRows.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pictureRows.Location = new Point(4, 4);
      this.pictureRows.Name = "pictureRows";
      this.pictureRows.Size = new Size(16, 16);
      this.pictureRows.TabIndex = 1;
      this.pictureRows.TabStop = false;
      // 
      // panel9
      // 
      panel9.Controls.Add(panel17);
      panel9.Controls.Add(panel16);
      panel9.Dock = DockStyle.Top;
      panel9.Location = new Point(0, 0);
      panel9.Name = "panel9";
      panel9.Size = new Size(299, 24);
      panel9.TabIndex = 0;
      // 
      // panel17
      // 
      panel17.Controls.Add(label4);
      panel17.Dock = DockStyle.Fill;
      panel17.Location = new Point(24, 0);
      panel17.Name = "panel17";
      panel17.Size = new Size(275, 24);
      panel17.TabIndex = 4;
      // 
      // label4
      // 
      label4.AutoSize = true;
      label4.Dock = DockStyle.Bottom;
      label4.Location = new Point(0, 3);
      label4.Name = "label4";
      label4.Padding = new Padding(0, 0, 0, 4);
      label4.Size = new Size(66, 21);
      label4.TabIndex = 2;
      label4.Text = "Столбцы";
      // 
      // panel16
      // 
      panel16.Controls.Add(this.pictureCols);
      panel16.Dock = DockStyle.Left;
      panel16.Location = new Point(0, 0);
      panel16.Name = "panel16";
      panel16.Size = new Size(24, 24);
      panel16.TabIndex = 3;
      // 
      // pictureCols
      // 
      this.pictureCols.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pictureCols.Location = new Point(4, 4);
      this.pictureCols.Name = "pictureCols";
      this.pictureCols.Size = new Size(16, 16);
      this.pictureCols.TabIndex = 1;
      this.pictureCols.TabStop = false;
      // 
      // panel11
      // 
      panel11.Controls.Add(panel19);
      panel11.Controls.Add(panel18);
      panel11.Dock = DockStyle.Top;
      panel11.Location = new Point(0, 0);
      panel11.Name = "panel11";
      panel11.Size = new Size(299, 24);
      panel11.TabIndex = 0;
      // 
      // panel19
      // 
      panel19.Controls.Add(label5);
      panel19.Dock = DockStyle.Fill;
      panel19.Location = new Point(24, 0);
      panel19.Name = "panel19";
      panel19.Size = new Size(275, 24);
      panel19.TabIndex = 4;
      // 
      // label5
      // 
      label5.AutoSize = true;
      label5.Dock = DockStyle.Bottom;
      label5.Location = new Point(0, 3);
      label5.Name = "label5";
      label5.Padding = new Padding(0, 0, 0, 4);
      label5.Size = new Size(73, 21);
      label5.TabIndex = 2;
      label5.Text = "Значения";
      // 
      // panel18
      // 
      panel18.Controls.Add(this.pictureMeasures);
      panel18.Dock = DockStyle.Left;
      panel18.Location = new Point(0, 0);
      panel18.Name = "panel18";
      panel18.Size = new Size(24, 24);
      panel18.TabIndex = 3;
      // 
      // pictureMeasures
      // 
      this.pictureMeasures.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pictureMeasures.Location = new Point(4, 4);
      this.pictureMeasures.Name = "pictureMeasures";
      this.pictureMeasures.Size = new Size(16, 16);
      this.pictureMeasures.TabIndex = 1;
      this.pictureMeasures.TabStop = false;
      // 
      // panel1
      // 
      panel1.Controls.Add(panel6);
      panel1.Dock = DockStyle.Bottom;
      panel1.Location = new Point(0, 511);
      panel1.Margin = new Padding(2);
      panel1.Name = "panel1";
      panel1.Size = new Size(613, 41);
      panel1.TabIndex = 2;
      // 
      // panel6
      // 
      panel6.Controls.Add(this.buttonCancel);
      panel6.Controls.Add(this.buttonOk);
      panel6.Dock = DockStyle.Right;
      panel6.Location = new Point(344, 0);
      panel6.Margin = new Padding(2);
      panel6.Name = "panel6";
      panel6.Size = new Size(269, 41);
      panel6.TabIndex = 0;
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Location = new Point(137, 5);
      this.buttonCancel.Margin = new Padding(2);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new Size(125, 28);
      this.buttonCancel.TabIndex = 1;
      this.buttonCancel.Text = "Отмена";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = DialogResult.OK;
      this.buttonOk.Location = new Point(5, 5);
      this.buttonOk.Margin = new Padding(2);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new Size(124, 28);
      this.buttonOk.TabIndex = 0;
      this.buttonOk.Text = "OK";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
      // 
      // panel2
      // 
      panel2.Controls.Add(this.listBoxFilters);
      panel2.Controls.Add(panel4);
      panel2.Dock = DockStyle.Fill;
      panel2.Location = new Point(3, 0);
      panel2.Margin = new Padding(3, 0, 3, 3);
      panel2.Name = "panel2";
      panel2.Size = new Size(299, 111);
      panel2.TabIndex = 0;
      // 
      // listBoxFilters
      // 
      this.listBoxFilters.AllowDrop = true;
      this.listBoxFilters.ContextMenuStrip = this.contextMenuFilters;
      this.listBoxFilters.Dock = DockStyle.Fill;
      this.listBoxFilters.FormattingEnabled = true;
      this.listBoxFilters.IntegralHeight = false;
      this.listBoxFilters.ItemHeight = 16;
      this.listBoxFilters.Location = new Point(0, 24);
      this.listBoxFilters.Name = "listBoxFilters";
      this.listBoxFilters.SelectionMode = SelectionMode.MultiExtended;
      this.listBoxFilters.Size = new Size(299, 87);
      this.listBoxFilters.TabIndex = 2;
      this.listBoxFilters.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
      this.listBoxFilters.DragDrop += new DragEventHandler(this.listBoxFilters_DragDrop);
      this.listBoxFilters.DragEnter += new DragEventHandler(this.listBoxFilters_DragEnter);
      this.listBoxFilters.DoubleClick += new EventHandler(this.listBoxFilters_DoubleClick);
      this.listBoxFilters.Leave += new EventHandler(this.listBox_Leave);
      this.listBoxFilters.MouseDown += new MouseEventHandler(this.listBox_MouseDown);
      this.listBoxFilters.MouseMove += new MouseEventHandler(this.listBox_MouseMove);
      this.listBoxFilters.MouseUp += new MouseEventHandler(this.listBox_MouseUp);
      // 
      // contextMenuFilters
      // 
      this.contextMenuFilters.Items.AddRange(new ToolStripItem[] {
        this.menuItemFilterUp,
        this.menuItemFilterDown,
        this.toolStripMenuItem5,
        this.menuItemFilterSet,
        this.menuItemFilterClear,
        this.menuItemFilterRequest,
        this.toolStripMenuItem6,
        this.menuItemFilterRemove});
      this.contextMenuFilters.Name = "contextMenuFilters";
      this.contextMenuFilters.Size = new Size(203, 148);
      // 
      // menuItemFilterUp
      // 
      this.menuItemFilterUp.Name = "menuItemFilterUp";
      this.menuItemFilterUp.Size = new Size(202, 22);
      this.menuItemFilterUp.Text = "Переместить вверх";
      this.menuItemFilterUp.Click += new EventHandler(this.menuItemFilterUp_Click);
      // 
      // menuItemFilterDown
      // 
      this.menuItemFilterDown.Name = "menuItemFilterDown";
      this.menuItemFilterDown.Size = new Size(202, 22);
      this.menuItemFilterDown.Text = "Переместить вниз";
      this.menuItemFilterDown.Click += new EventHandler(this.menuItemFilterDown_Click);
      // 
      // toolStripMenuItem5
      // 
      this.toolStripMenuItem5.Name = "toolStripMenuItem5";
      this.toolStripMenuItem5.Size = new Size(199, 6);
      // 
      // menuItemFilterSet
      // 
      this.menuItemFilterSet.Name = "menuItemFilterSet";
      this.menuItemFilterSet.Size = new Size(202, 22);
      this.menuItemFilterSet.Text = "Задать значение";
      this.menuItemFilterSet.Click += new EventHandler(this.menuItemFilterSet_Click);
      // 
      // menuItemFilterClear
      // 
      this.menuItemFilterClear.Name = "menuItemFilterClear";
      this.menuItemFilterClear.Size = new Size(202, 22);
      this.menuItemFilterClear.Text = "Очистить";
      this.menuItemFilterClear.Click += new EventHandler(this.menuItemFilterClear_Click);
      // 
      // menuItemFilterRequest
      // 
      this.menuItemFilterRequest.Name = "menuItemFilterRequest";
      this.menuItemFilterRequest.Size = new Size(202, 22);
      this.menuItemFilterRequest.Text = "Запрашивать значение";
      this.menuItemFilterRequest.Click += new EventHandler(this.menuItemFilterRequest_Click);
      // 
      // toolStripMenuItem6
      // 
      this.toolStripMenuItem6.Name = "toolStripMenuItem6";
      this.toolStripMenuItem6.Size = new Size(199, 6);
      // 
      // menuItemFilterRemove
      // 
      this.menuItemFilterRemove.Name = "menuItemFilterRemove";
      this.menuItemFilterRemove.Size = new Size(202, 22);
      this.menuItemFilterRemove.Text = "Удалить фильтр";
      this.menuItemFilterRemove.Click += new EventHandler(this.menuItemFilterRemove_Click);
      // 
      // panel5
      // 
      panel5.Controls.Add(this.listBoxRows);
      panel5.Controls.Add(panel7);
      panel5.Dock = DockStyle.Fill;
      panel5.Location = new Point(3, 117);
      panel5.Name = "panel5";
      panel5.Size = new Size(299, 108);
      panel5.TabIndex = 1;
      // 
      // listBoxRows
      // 
      this.listBoxRows.AllowDrop = true;
      this.listBoxRows.ContextMenuStrip = this.contextMenuRows;
      this.listBoxRows.Dock = DockStyle.Fill;
      this.listBoxRows.FormattingEnabled = true;
      this.listBoxRows.IntegralHeight = false;
      this.listBoxRows.ItemHeight = 16;
      this.listBoxRows.Location = new Point(0, 24);
      this.listBoxRows.Name = "listBoxRows";
      this.listBoxRows.SelectionMode = SelectionMode.MultiExtended;
      this.listBoxRows.Size = new Size(299, 84);
      this.listBoxRows.TabIndex = 2;
      this.listBoxRows.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
      this.listBoxRows.DragDrop += new DragEventHandler(this.listBoxAxis_DragDrop);
      this.listBoxRows.DragEnter += new DragEventHandler(this.listBoxAxis_DragEnter);
      this.listBoxRows.Leave += new EventHandler(this.listBox_Leave);
      this.listBoxRows.MouseDown += new MouseEventHandler(this.listBox_MouseDown);
      this.listBoxRows.MouseMove += new MouseEventHandler(this.listBox_MouseMove);
      this.listBoxRows.MouseUp += new MouseEventHandler(this.listBox_MouseUp);
      // 
      // contextMenuRows
      // 
      this.contextMenuRows.Items.AddRange(new ToolStripItem[] {
        this.menuItemRowUp,
        this.menuItemRowDown,
        this.toolStripMenuItem3,
        this.menuItemRowAddFilter,
        this.menuItemRowShowTotals,
        this.menuItemRowEnableTotals,
        this.menuItemRowDisableTotals,
        this.toolStripMenuItem4,
        this.menuItemRowToCol,
        this.menuItemRowRemove});
      this.contextMenuRows.Name = "contextMenuRows";
      this.contextMenuRows.Size = new Size(207, 192);
      // 
      // menuItemRowUp
      // 
      this.menuItemRowUp.Name = "menuItemRowUp";
      this.menuItemRowUp.Size = new Size(206, 22);
      this.menuItemRowUp.Text = "Переместить вверх";
      this.menuItemRowUp.Click += new EventHandler(this.menuItemRowUp_Click);
      // 
      // menuItemRowDown
      // 
      this.menuItemRowDown.Name = "menuItemRowDown";
      this.menuItemRowDown.Size = new Size(206, 22);
      this.menuItemRowDown.Text = "Переместить вниз";
      this.menuItemRowDown.Click += new EventHandler(this.menuItemRowDown_Click);
      // 
      // toolStripMenuItem3
      // 
      this.toolStripMenuItem3.Name = "toolStripMenuItem3";
      this.toolStripMenuItem3.Size = new Size(203, 6);
      // 
      // menuItemRowAddFilter
      // 
      this.menuItemRowAddFilter.Name = "menuItemRowAddFilter";
      this.menuItemRowAddFilter.Size = new Size(206, 22);
      this.menuItemRowAddFilter.Text = "Добавить в фильтр";
      this.menuItemRowAddFilter.Click += new EventHandler(this.menuItemRowAddFilter_Click);
      // 
      // menuItemRowShowTotals
      // 
      this.menuItemRowShowTotals.Name = "menuItemRowShowTotals";
      this.menuItemRowShowTotals.Size = new Size(206, 22);
      this.menuItemRowShowTotals.Text = "Показывать итоги";
      this.menuItemRowShowTotals.Click += new EventHandler(this.menuItemRowShowTotals_Click);
      // 
      // menuItemRowEnableTotals
      // 
      this.menuItemRowEnableTotals.Name = "menuItemRowEnableTotals";
      this.menuItemRowEnableTotals.Size = new Size(206, 22);
      this.menuItemRowEnableTotals.Text = "Показывать итоги";
      this.menuItemRowEnableTotals.Click += new EventHandler(this.menuItemRowEnableTotals_Click);
      // 
      // menuItemRowDisableTotals
      // 
      this.menuItemRowDisableTotals.Name = "menuItemRowDisableTotals";
      this.menuItemRowDisableTotals.Size = new Size(206, 22);
      this.menuItemRowDisableTotals.Text = "Не показывать итоги";
      this.menuItemRowDisableTotals.Click += new EventHandler(this.menuItemRowDisableTotals_Click);
      // 
      // toolStripMenuItem4
      // 
      this.toolStripMenuItem4.Name = "toolStripMenuItem4";
      this.toolStripMenuItem4.Size = new Size(203, 6);
      // 
      // menuItemRowToCol
      // 
      this.menuItemRowToCol.Name = "menuItemRowToCol";
      this.menuItemRowToCol.Size = new Size(206, 22);
      this.menuItemRowToCol.Text = "Переместить в столбцы";
      this.menuItemRowToCol.Click += new EventHandler(this.menuItemRowToCol_Click);
      // 
      // menuItemRowRemove
      // 
      this.menuItemRowRemove.Name = "menuItemRowRemove";
      this.menuItemRowRemove.Size = new Size(206, 22);
      this.menuItemRowRemove.Text = "Удалить поле";
      this.menuItemRowRemove.Click += new EventHandler(this.menuItemRowRemove_Click);
      // 
      // panel8
      // 
      panel8.Controls.Add(this.listBoxCols);
      panel8.Controls.Add(panel9);
      panel8.Dock = DockStyle.Fill;
      panel8.Location = new Point(3, 231);
      panel8.Name = "panel8";
      panel8.Size = new Size(299, 108);
      panel8.TabIndex = 2;
      // 
      // listBoxCols
      // 
      this.listBoxCols.AllowDrop = true;
      this.listBoxCols.ContextMenuStrip = this.contextMenuCols;
      this.listBoxCols.Dock = DockStyle.Fill;
      this.listBoxCols.FormattingEnabled = true;
      this.listBoxCols.IntegralHeight = false;
      this.listBoxCols.ItemHeight = 16;
      this.listBoxCols.Location = new Point(0, 24);
      this.listBoxCols.Name = "listBoxCols";
      this.listBoxCols.SelectionMode = SelectionMode.MultiExtended;
      this.listBoxCols.Size = new Size(299, 84);
      this.listBoxCols.TabIndex = 1;
      this.listBoxCols.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
      this.listBoxCols.DragDrop += new DragEventHandler(this.listBoxAxis_DragDrop);
      this.listBoxCols.DragEnter += new DragEventHandler(this.listBoxAxis_DragEnter);
      this.listBoxCols.Leave += new EventHandler(this.listBox_Leave);
      this.listBoxCols.MouseDown += new MouseEventHandler(this.listBox_MouseDown);
      this.listBoxCols.MouseMove += new MouseEventHandler(this.listBox_MouseMove);
      this.listBoxCols.MouseUp += new MouseEventHandler(this.listBox_MouseUp);
      // 
      // contextMenuCols
      // 
      this.contextMenuCols.Items.AddRange(new ToolStripItem[] {
        this.menuItemColUp,
        this.menuItemColDown,
        this.toolStripMenuItem1,
        this.menuItemColAddFilter,
        this.menuItemColShowTotals,
        this.menuItemColEnableTotals,
        this.menuItemColDisableTotals,
        this.toolStripMenuItem2,
        this.menuItemColToRow,
        this.menuItemColRemove});
      this.contextMenuCols.Name = "contextMenuCols";
      this.contextMenuCols.Size = new Size(197, 214);
      // 
      // menuItemColUp
      // 
      this.menuItemColUp.Name = "menuItemColUp";
      this.menuItemColUp.Size = new Size(196, 22);
      this.menuItemColUp.Text = "Переместить вверх";
      this.menuItemColUp.Click += new EventHandler(this.menuItemColUp_Click);
      // 
      // menuItemColDown
      // 
      this.menuItemColDown.Name = "menuItemColDown";
      this.menuItemColDown.Size = new Size(196, 22);
      this.menuItemColDown.Text = "Переместить вниз";
      this.menuItemColDown.Click += new EventHandler(this.menuItemColDown_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new Size(193, 6);
      // 
      // menuItemColAddFilter
      // 
      this.menuItemColAddFilter.Name = "menuItemColAddFilter";
      this.menuItemColAddFilter.Size = new Size(196, 22);
      this.menuItemColAddFilter.Text = "Добавить в фильтр";
      this.menuItemColAddFilter.Click += new EventHandler(this.menuItemColAddFilter_Click);
      // 
      // menuItemColShowTotals
      // 
      this.menuItemColShowTotals.Name = "menuItemColShowTotals";
      this.menuItemColShowTotals.Size = new Size(196, 22);
      this.menuItemColShowTotals.Text = "Показывать итоги";
      this.menuItemColShowTotals.Click += new EventHandler(this.menuItemColShowTotals_Click);
      // 
      // menuItemColEnableTotals
      // 
      this.menuItemColEnableTotals.Name = "menuItemColEnableTotals";
      this.menuItemColEnableTotals.Size = new Size(196, 22);
      this.menuItemColEnableTotals.Text = "Показывать итоги";
      this.menuItemColEnableTotals.Click += new EventHandler(this.menuItemColEnableTotals_Click);
      // 
      // menuItemColDisableTotals
      // 
      this.menuItemColDisableTotals.Name = "menuItemColDisableTotals";
      this.menuItemColDisableTotals.Size = new Size(196, 22);
      this.menuItemColDisableTotals.Text = "Не показывать итоги";
      this.menuItemColDisableTotals.Click += new EventHandler(this.menuItemColDisableTotals_Click);
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      this.toolStripMenuItem2.Size = new Size(193, 6);
      // 
      // menuItemColToRow
      // 
      this.menuItemColToRow.Name = "menuItemColToRow";
      this.menuItemColToRow.Size = new Size(196, 22);
      this.menuItemColToRow.Text = "Переместить в строки";
      this.menuItemColToRow.Click += new EventHandler(this.menuItemColToRow_Click);
      // 
      // menuItemColRemove
      // 
      this.menuItemColRemove.Name = "menuItemColRemove";
      this.menuItemColRemove.Size = new Size(196, 22);
      this.menuItemColRemove.Text = "Удалить поле";
      this.menuItemColRemove.Click += new EventHandler(this.menuItemColRemove_Click);
      // 
      // panel10
      // 
      panel10.Controls.Add(this.listBoxMeasures);
      panel10.Controls.Add(panel11);
      panel10.Dock = DockStyle.Fill;
      panel10.Location = new Point(3, 345);
      panel10.Margin = new Padding(3, 3, 3, 0);
      panel10.Name = "panel10";
      panel10.Size = new Size(299, 113);
      panel10.TabIndex = 3;
      // 
      // listBoxMeasures
      // 
      this.listBoxMeasures.AllowDrop = true;
      this.listBoxMeasures.ContextMenuStrip = this.contextMenuMeasures;
      this.listBoxMeasures.Dock = DockStyle.Fill;
      this.listBoxMeasures.FormattingEnabled = true;
      this.listBoxMeasures.IntegralHeight = false;
      this.listBoxMeasures.ItemHeight = 16;
      this.listBoxMeasures.Location = new Point(0, 24);
      this.listBoxMeasures.Name = "listBoxMeasures";
      this.listBoxMeasures.SelectionMode = SelectionMode.MultiExtended;
      this.listBoxMeasures.Size = new Size(299, 89);
      this.listBoxMeasures.TabIndex = 2;
      this.listBoxMeasures.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
      this.listBoxMeasures.DragDrop += new DragEventHandler(this.listBoxMeasures_DragDrop);
      this.listBoxMeasures.DragEnter += new DragEventHandler(this.listBoxMeasures_DragEnter);
      this.listBoxMeasures.Leave += new EventHandler(this.listBox_Leave);
      this.listBoxMeasures.MouseDown += new MouseEventHandler(this.listBox_MouseDown);
      this.listBoxMeasures.MouseMove += new MouseEventHandler(this.listBox_MouseMove);
      this.listBoxMeasures.MouseUp += new MouseEventHandler(this.listBox_MouseUp);
      // 
      // contextMenuMeasures
      // 
      this.contextMenuMeasures.Items.AddRange(new ToolStripItem[] {
        this.menuItemMsrUp,
        this.menuItemMsrDown,
        this.toolStripSeparator1,
        this.menuItemMsrRemove});
      this.contextMenuMeasures.Name = "contextMenuMeasures";
      this.contextMenuMeasures.Size = new Size(180, 76);
      // 
      // menuItemMsrUp
      // 
      this.menuItemMsrUp.Name = "menuItemMsrUp";
      this.menuItemMsrUp.Size = new Size(179, 22);
      this.menuItemMsrUp.Text = "Переместить вверх";
      this.menuItemMsrUp.Click += new EventHandler(this.menuItemMsrUp_Click);
      // 
      // menuItemMsrDown
      // 
      this.menuItemMsrDown.Name = "menuItemMsrDown";
      this.menuItemMsrDown.Size = new Size(179, 22);
      this.menuItemMsrDown.Text = "Переместить вниз";
      this.menuItemMsrDown.Click += new EventHandler(this.menuItemMsrDown_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(176, 6);
      // 
      // menuItemMsrRemove
      // 
      this.menuItemMsrRemove.Name = "menuItemMsrRemove";
      this.menuItemMsrRemove.Size = new Size(179, 22);
      this.menuItemMsrRemove.Text = "Удалить значение";
      this.menuItemMsrRemove.Click += new EventHandler(this.menuItemMsrRemove_Click);
      // 
      // panel3
      // 
      panel3.Controls.Add(this.textBoxTitle);
      panel3.Controls.Add(label1);
      panel3.Dock = DockStyle.Top;
      panel3.Location = new Point(0, 0);
      panel3.Name = "panel3";
      panel3.Size = new Size(613, 45);
      panel3.TabIndex = 0;
      // 
      // textBoxTitle
      // 
      this.textBoxTitle.Enabled = false;
      this.textBoxTitle.Location = new Point(141, 12);
      this.textBoxTitle.Name = "textBoxTitle";
      this.textBoxTitle.Size = new Size(464, 23);
      this.textBoxTitle.TabIndex = 1;
      // 
      // imageList16
      // 
      this.imageList16.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
      this.imageList16.TransparentColor = Color.Fuchsia;
      this.imageList16.Images.SetKeyName(0, "column");
      this.imageList16.Images.SetKeyName(1, "row");
      this.imageList16.Images.SetKeyName(2, "totals");
      this.imageList16.Images.SetKeyName(3, "measure");
      this.imageList16.Images.SetKeyName(4, "down");
      this.imageList16.Images.SetKeyName(5, "up");
      this.imageList16.Images.SetKeyName(6, "filter");
      this.imageList16.Images.SetKeyName(7, "clear");
      this.imageList16.Images.SetKeyName(8, "request");
      this.imageList16.Images.SetKeyName(9, "delete");
      this.imageList16.Images.SetKeyName(10, "hier");
      this.imageList16.Images.SetKeyName(11, "dimension");
      this.imageList16.Images.SetKeyName(12, "check");
      this.imageList16.Images.SetKeyName(13, "fieldchk");
      this.imageList16.Images.SetKeyName(14, "field2");
      this.imageList16.Images.SetKeyName(15, "valuechk");
      this.imageList16.Images.SetKeyName(16, "value2");
      this.imageList16.Images.SetKeyName(17, "field");
      this.imageList16.Images.SetKeyName(18, "value");
      // 
      // treeViewCube
      // 
      this.treeViewCube.AllowDrop = true;
      this.treeViewCube.ContextMenuStrip = this.contextMenuCube;
      this.treeViewCube.Dock = DockStyle.Fill;
      this.treeViewCube.ImageKey = "field";
      this.treeViewCube.ImageList = this.imageList16;
      this.treeViewCube.Location = new Point(4, 4);
      this.treeViewCube.Margin = new Padding(2);
      this.treeViewCube.Name = "treeViewCube";
      this.treeViewCube.SelectedImageKey = "field";
      this.treeViewCube.Size = new Size(292, 458);
      this.treeViewCube.StateImageList = this.imageList16;
      this.treeViewCube.TabIndex = 0;
      this.treeViewCube.ItemDrag += new ItemDragEventHandler(this.treeViewCube_ItemDrag);
      this.treeViewCube.AfterSelect += new TreeViewEventHandler(this.treeViewCube_AfterSelect);
      this.treeViewCube.DragDrop += new DragEventHandler(this.treeViewCube_DragDrop);
      this.treeViewCube.DragEnter += new DragEventHandler(this.treeViewCube_DragEnter);
      this.treeViewCube.MouseClick += new MouseEventHandler(this.treeViewCube_MouseClick);
      // 
      // contextMenuCube
      // 
      this.contextMenuCube.Items.AddRange(new ToolStripItem[] {
        this.menuItemAddFilter,
        this.menuItemAddRow,
        this.menuItemAddColumn,
        this.menuItemAddMeasure});
      this.contextMenuCube.Name = "contextMenuCube";
      this.contextMenuCube.Size = new Size(190, 92);
      // 
      // menuItemAddFilter
      // 
      this.menuItemAddFilter.Name = "menuItemAddFilter";
      this.menuItemAddFilter.Size = new Size(189, 22);
      this.menuItemAddFilter.Text = "Добавить в фильтр";
      this.menuItemAddFilter.Click += new EventHandler(this.menuItemAddFilter_Click);
      // 
      // menuItemAddRow
      // 
      this.menuItemAddRow.Name = "menuItemAddRow";
      this.menuItemAddRow.Size = new Size(189, 22);
      this.menuItemAddRow.Text = "Добавить в строки";
      this.menuItemAddRow.Click += new EventHandler(this.menuItemAddRow_Click);
      // 
      // menuItemAddColumn
      // 
      this.menuItemAddColumn.Name = "menuItemAddColumn";
      this.menuItemAddColumn.Size = new Size(189, 22);
      this.menuItemAddColumn.Text = "Добавить в столбцы";
      this.menuItemAddColumn.Click += new EventHandler(this.menuItemAddColumn_Click);
      // 
      // menuItemAddMeasure
      // 
      this.menuItemAddMeasure.Name = "menuItemAddMeasure";
      this.menuItemAddMeasure.Size = new Size(189, 22);
      this.menuItemAddMeasure.Text = "Добавить в значения";
      this.menuItemAddMeasure.Click += new EventHandler(this.menuItemAddMeasure_Click);
      // 
      // imageList32
      // 
      this.imageList32.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
      this.imageList32.TransparentColor = Color.Transparent;
      this.imageList32.Images.SetKeyName(0, "112_LeftArrowShort_Blue_32x32_72.png");
      this.imageList32.Images.SetKeyName(1, "112_RightArrowShort_Blue_32x32_72.png");
      this.imageList32.Images.SetKeyName(2, "settings_32.png");
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = DockStyle.Fill;
      this.splitContainer1.Location = new Point(0, 45);
      this.splitContainer1.Margin = new Padding(2);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.treeViewCube);
      this.splitContainer1.Panel1.Padding = new Padding(4);
      this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
      this.splitContainer1.Panel2.Padding = new Padding(0, 4, 4, 4);
      this.splitContainer1.Size = new Size(613, 466);
      this.splitContainer1.SplitterDistance = 300;
      this.splitContainer1.TabIndex = 1;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(panel2, 0, 0);
      this.tableLayoutPanel1.Controls.Add(panel5, 0, 1);
      this.tableLayoutPanel1.Controls.Add(panel8, 0, 2);
      this.tableLayoutPanel1.Controls.Add(panel10, 0, 3);
      this.tableLayoutPanel1.Dock = DockStyle.Fill;
      this.tableLayoutPanel1.Location = new Point(0, 4);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 4;
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
      this.tableLayoutPanel1.Size = new Size(305, 458);
      this.tableLayoutPanel1.TabIndex = 1;
      // 
      // RepBuilder
      // 
      this.AcceptButton = this.buttonOk;
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new Size(613, 552);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(panel1);
      this.Controls.Add(panel3);
      this.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.Margin = new Padding(2);
      this.MinimizeBox = false;
      this.Name = "RepBuilder";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Редактор отчета";
      panel4.ResumeLayout(false);
      panel12.ResumeLayout(false);
      panel12.PerformLayout();
      panel13.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureFilters)).EndInit();
      panel7.ResumeLayout(false);
      panel15.ResumeLayout(false);
      panel15.PerformLayout();
      panel14.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureRows)).EndInit();
      panel9.ResumeLayout(false);
      panel17.ResumeLayout(false);
      panel17.PerformLayout();
      panel16.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureCols)).EndInit();
      panel11.ResumeLayout(false);
      panel19.ResumeLayout(false);
      panel19.PerformLayout();
      panel18.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureMeasures)).EndInit();
      panel1.ResumeLayout(false);
      panel6.ResumeLayout(false);
      panel2.ResumeLayout(false);
      this.contextMenuFilters.ResumeLayout(false);
      panel5.ResumeLayout(false);
      this.contextMenuRows.ResumeLayout(false);
      panel8.ResumeLayout(false);
      this.contextMenuCols.ResumeLayout(false);
      panel10.ResumeLayout(false);
      this.contextMenuMeasures.ResumeLayout(false);
      panel3.ResumeLayout(false);
      panel3.PerformLayout();
      this.contextMenuCube.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      }

    /// <summary>
    /// Создает экземпляр конструктора отчета
    /// </summary>
    /// <param name="userInfo"></param>
    public RepBuilder(UserInfo userInfo)
      {
      // Must run first, because every control field used below is created there.
      InitializeComponent();

      p_userInfo = userInfo;

      // Resets the tree-wide default image that the designer set through the "field" key; each
      // node created later sets its own image keys.
      treeViewCube.SelectedImageIndex = -1;
      treeViewCube.ImageIndex = -1;

      // Each context menu shares imageList16, so its items pick images by the keys named in
      // InitializeComponent; a key missing from that list would show no image.
      contextMenuFilters.ImageList = imageList16;
      menuItemFilterDown.ImageKey = "down";
      menuItemFilterUp.ImageKey = "up";
      menuItemFilterSet.ImageKey = "filter";
      menuItemFilterClear.ImageKey = "clear";
      menuItemFilterRequest.ImageKey = "request";
      menuItemFilterRemove.ImageKey = "delete";

      contextMenuCols.ImageList = imageList16;
      menuItemColDown.ImageKey = "down";
      menuItemColUp.ImageKey = "up";
      menuItemColAddFilter.ImageKey = "filter";
      menuItemColToRow.ImageKey = "row";
      menuItemColShowTotals.ImageKey = "totals";
      menuItemColRemove.ImageKey = "delete";

      contextMenuRows.ImageList = imageList16;
      menuItemRowDown.ImageKey = "down";
      menuItemRowUp.ImageKey = "up";
      menuItemRowAddFilter.ImageKey = "filter";
      menuItemRowToCol.ImageKey = "column";
      menuItemRowShowTotals.ImageKey = "totals";
      menuItemRowRemove.ImageKey = "delete";
        
      contextMenuMeasures.ImageList = imageList16;
      menuItemMsrDown.ImageKey = "down";
      menuItemMsrUp.ImageKey = "up";
      menuItemMsrRemove.ImageKey = "delete";

      contextMenuCube.ImageList = imageList16;
      menuItemAddColumn.ImageKey = "column";
      menuItemAddRow.ImageKey = "row";
      menuItemAddMeasure.ImageKey = "measure";
      menuItemAddFilter.ImageKey = "filter";

      // The small pictures beside the four list headers reuse the same icons as the matching menu
      // commands.
      pictureFilters.Image = imageList16.Images["filter"];
      pictureRows.Image = imageList16.Images["row"];
      pictureCols.Image = imageList16.Images["column"];
      pictureMeasures.Image = imageList16.Images["measure"];
      }

    /// <summary>
    /// Добавляет выбранные элементы в строки или столбцы
    /// </summary>
    private bool AddHierToAxis(ListBox axList, Cube.Hierarchy hier)
      {
      // A hierarchy may sit on only one axis, so the other axis is scanned first and an error is
      // shown if the hierarchy is already there. A hierarchy already on this axis is treated as
      // success without adding a duplicate, so the caller still checks its tree node.
      ListBox oppAxList = (axList == this.listBoxRows) ? this.listBoxCols : this.listBoxRows;
      // проверяем попытку добавить на оппозитную ось
      foreach (AxisItem item in oppAxList.Items)
        if (item.Hierarchy == hier)
          {
          Messages.ShowError(this, Messages.HierarchyAlreadyOnTheAxis(oppAxList == this.listBoxRows), this.Text);
          return false;
          }
      // проверяем, есть если измерение уже в этой оси
      foreach (AxisItem ai in axList.Items)
        if (ai.Hierarchy == hier)
          return true;
      // добавляем измерение на ось
      axList.Items.Add(new AxisItem(hier));
      // New whole-hierarchy items go to the end of the axis.
      return true;
      }

    /// <summary>
    /// Добавляет выбранные элементы в строки или столбцы
    /// </summary>
    private bool AddLevelToAxis(ListBox axList, Cube.Level level)
      {
      // Same one-axis rule as AddHierToAxis, applied to the level's parent hierarchy.
      ListBox oppAxList = (axList == this.listBoxRows) ? this.listBoxCols : this.listBoxRows;
      // проверяем попытку добавить на оппозитную ось
      foreach (AxisItem item in oppAxList.Items)
        if (item.Hierarchy == level.ParentHier)
          {
          Messages.ShowError(this, Messages.LevelAlreadyOnTheAxis(oppAxList == this.listBoxRows), this.Text);
          return false;
          }
      // если иерархия уже есть в оси, то определяем ее позицию
      int hierPos = -1;
      // Finds where to insert the level so that levels of one hierarchy stay together and ordered
      // by LevelNum. Example: with [A.L1, A.L3, B.L1], adding A.L2 gives hierPos 1 after A.L1,
      // then A.L3 has a higher number and the loop breaks, so A.L2 goes in at 1. Adding A.L4
      // instead runs past A.L3 to hierPos 2 and stops at B.L1. If the hierarchy is absent, hierPos
      // stays -1 and the level is appended.
      for (int i = 0; i < axList.Items.Count; i++)
        {
        AxisItem ai = (AxisItem)axList.Items[i];
        // The same level already on the axis counts as success and nothing is added.
        if (ai.Level == level) 
          return true;
        // Only level items take part in the grouping; a whole-hierarchy item of the same hierarchy
        // is treated as another group.
        if (ai.Level != null && ai.Hierarchy == level.ParentHier)
          {
          hierPos = i;
          if (ai.Level.LevelNum > level.LevelNum)
            break;
          hierPos++;
          }
        else
          if (hierPos >= 0)
            break;
        }
      // добавляем уровень иерархии на ось
      if (hierPos >= 0)
        axList.Items.Insert(hierPos, new AxisItem(level));
      else
        axList.Items.Add(new AxisItem(level));
      return true;
      }

    /// <summary>
    /// Добавляет выбранные элементы в строки или столбцы
    /// </summary>
    private bool AddNodeToAxis(TreeNode sel, ListBox axList)
      {
      // The node's Tag may be a level, a hierarchy or some other cube object, or it may be null
      // for the measures root. Anything other than a level or a hierarchy of a handled type
      // returns false.
      if (sel != null && sel.Tag != null)
        {
        Cube.Hierarchy hier = sel.Tag as Cube.Hierarchy;
        Cube.Level level = sel.Tag as Cube.Level;
        if (level != null)
          {
          // добавляем уровень
          if (!AddLevelToAxis(axList, level))
            return false;
          // Both the level node and its parent hierarchy node are marked, so the hierarchy shows
          // as used while any of its levels is on an axis.
          SetNodeState(sel, NodeState.Checked);
          TreeNode pn = sel.Parent;
          if (pn != null)
            SetNodeState(pn, NodeState.Checked);
          return true;
          }

        if (hier != null)
          {
          // добавляем иерархию
          if (hier.HierType == Cube.HierType.ParentChildHierarchy)
            {
            if (!AddHierToAxis(axList, hier))
              return false;
            SetNodeState(sel, NodeState.Checked);
            return true;
            }
          if (hier.HierType == Cube.HierType.AttrHierarchy)
            {
            // An attribute hierarchy is added level by level. The first failure returns false, and
            // levels already added stay on the axis.
            foreach (TreeNode nd in sel.Nodes)
              {
              level = nd.Tag as Cube.Level;
              if (level != null)
                {
                if (!AddLevelToAxis(axList, level))
                  return false;
                SetNodeState(nd, NodeState.Checked);
                }
              }
            SetNodeState(sel, NodeState.Checked);
            return true;
            }
          }
        }
      // Hierarchies of other types, dimensions, measures and untagged nodes all end here.
      return false;
      }

    /// <summary>
    /// Добавляет выбранные уровни в строки или столбцы
    /// </summary>
    private void AddSelectedToAxis(ListBox axList, bool selectNext)
      {
      // AddNodeToAxis returns false for a null node, so sel is non-null inside the branch. After a
      // success the selection moves to the next sibling, or else to the next visible node, so
      // repeated menu use walks down the tree.
      TreeNode sel = treeViewCube.SelectedNode;
      if (AddNodeToAxis(sel, axList))
        if (selectNext)
          {
          this.treeViewCube.SelectedNode = sel.NextNode;
          if (this.treeViewCube.SelectedNode == null)
            this.treeViewCube.SelectedNode = sel.NextVisibleNode;
          }
      }

    /// <summary>
    /// Добавляет показатель в список значений
    /// </summary>
    private bool AddMeasure(Cube.Measure measure)
      {
      // проверяем не был ли добавлен этот показатель ранее
      if (measure != null)
        {
        // Duplicates are detected by reference to the same Cube.Measure object; a duplicate or
        // null measure returns false and leaves the list unchanged.
        foreach (MeasureItem item in listBoxMeasures.Items)
          if (item.Measure == measure)
            return false;
        listBoxMeasures.Items.Add(new MeasureItem(measure));
        return true;
        }
      return false;
      }

    /// <summary>
    /// Добавляет показатель из узла дерева в список значений
    /// </summary>
    private bool AddNodeToMeasures(TreeNode sel)
      {
      if (sel != null && sel.Tag != null)
        {
        // A non-measure Tag yields null here, and AddMeasure then rejects it.
        Cube.Measure measure = sel.Tag as Cube.Measure;
        if (!AddMeasure(measure))
          return false;
        SetNodeState(sel, NodeState.Checked);
        return true;
        }
      return false;
      }

    /// <summary>
    /// Добавляет выбранные показатели в таблицу значений
    /// </summary>
    private void AddSelectedToMeasures(bool selectNext)
      {
      // Same selection advance as AddSelectedToAxis, applied to measures.
      TreeNode sel = treeViewCube.SelectedNode;
      if (AddNodeToMeasures(sel))
        if (selectNext)
          {
          this.treeViewCube.SelectedNode = sel.NextNode;
          if (this.treeViewCube.SelectedNode == null)
            this.treeViewCube.SelectedNode = sel.NextVisibleNode;
          }
      }

    /// <summary>
    /// Добавляет выбранную иерархию в фильтр
    /// </summary>
    private bool AddHierToFilter(Cube.Hierarchy hier)
      {
      // проверяем не была ли добавлена эта иерархия ранее
      if (hier != null)
        {
        // A hierarchy can appear in the filter list only once; a repeat returns false and leaves
        // the tree untouched.
        foreach (FilterItem item in listBoxFilters.Items)
          if (item.Hierarchy == hier)
            return false;
        listBoxFilters.Items.Add(new FilterItem(hier));
        return true;
        }
      return false;
      }

    /// <summary>
    /// Добавляет выбранный узел дерева в фильтр
    /// </summary>
    private bool AddNodeToFilter(TreeNode sel)
      {
      if (sel != null && sel.Tag != null)
        {
        // Filters work on whole hierarchies, so a level node is replaced by its parent hierarchy
        // and parent node, and the blue mark goes on the hierarchy node. A dimension or measure
        // node gives a null hierarchy and returns false.
        Cube.Hierarchy hier = sel.Tag as Cube.Hierarchy;
        Cube.Level level = sel.Tag as Cube.Level;
        if (level != null)
          {
          hier = level.ParentHier;
          sel = sel.Parent;
          }
        if (!AddHierToFilter(hier))
          return false;
        SetNodeState(sel, NodeState.Filter);
        return true;
        }
      return false;
      }

    /// <summary>
    /// Добавляет выбранные уровни в фильтр
    /// </summary>
    private void AddSelectedToFilter()
      {
      // The result is ignored; an unsuitable selection simply adds nothing.
      AddNodeToFilter(this.treeViewCube.SelectedNode);
      }

    /// <summary>
    /// Copies the hierarchies of the selected axis items into the filters and leaves them on the
    /// axis too; a hierarchy with no tree node gets no mark.
    /// </summary>
    private void AddSelectedFromAxisToFilter(ListBox axList)
      {
      foreach (AxisItem item in axList.SelectedItems)
        if (AddHierToFilter(item.Hierarchy))
          SetHierState(item.Hierarchy, NodeState.Filter);
      }

    /// <summary>
    /// Проверяет состояние узла
    /// </summary>
    private bool CheckNodeState(TreeNode node, NodeState state)
      {
      // Each flag present in state must hold: Checked means the state image key is "check", Filter
      // means blue text. With both flags both must hold; with no flag the result is true.
      if ((state & NodeState.Checked) == NodeState.Checked)
        if (node.StateImageKey != "check")
          return false;
      if ((state & NodeState.Filter) == NodeState.Filter)
        if (node.ForeColor != Color.Blue)
          return false;
      return true;
      }

    /// <summary>
    /// Сбрасывает состояние узла дерева
    /// </summary>
    private void ClearNodeState(TreeNode node, NodeState state)
      {
      // Undoes SetNodeState. Checked image keys go back to their plain forms, and other keys such
      // as "hier" are left as they are.
      if ((state & NodeState.Checked) == NodeState.Checked)
        {
        if (node.ImageKey == "fieldchk")
          node.ImageKey = "field";
        if (node.ImageKey == "valuechk")
          node.ImageKey = "value";
        node.SelectedImageKey = node.ImageKey;
        if (node.StateImageKey == "check")
          node.StateImageKey = "";
        }
      // Filter removal restores black text, the colour that SetNodeState replaced with blue.
      if ((state & NodeState.Filter) == NodeState.Filter)
        node.ForeColor = Color.Black;
      }

    /// <summary>
    /// Очищает значения выбранных фильтров
    /// </summary>
    private void ClearSelectedFilter()
      {
      // A null Value means the filter has no value; UpdateButtons then disables Clear when no
      // selected filter still has one.
      foreach (FilterItem item in listBoxFilters.SelectedItems)
        item.Value = null;
      UpdateButtons();
      }

    /// <summary>
    /// Created once and inserted at index 0 so measures come before the dimensions. Its Tag stays
    /// null, so add commands and lookups by cube object never match it.
    /// </summary>
    private TreeNode CreateMeasuresNode()
      {
      if (p_MeasuresNode == null)
        {
        p_MeasuresNode = new TreeNode("Показатели");
        p_MeasuresNode.ImageKey = "measure";
        p_MeasuresNode.SelectedImageKey = "measure";
        treeViewCube.Nodes.Insert(0, p_MeasuresNode);
        }
      return p_MeasuresNode;
      }

    /// <summary>
    /// Создает ноду дерева схемы
    /// </summary>
    private TreeNode CreateTreeNode(TreeNodeCollection nodes, Cube.NamedItem item, int index = -1)
      {
      // The cube object goes into Tag, and every later lookup compares Tag by reference. A
      // negative index appends the node; otherwise it is inserted at that position.
      TreeNode node = new TreeNode(item.Caption);
      node.Tag = item;
      if (index >= 0)
        nodes.Insert(index, node);
      else
        nodes.Add(node);
      node.ImageKey = "field";
      node.SelectedImageKey = "field";
      return node;
      }

    /// <summary>
    /// Редактируем выбранный фильтр
    /// </summary>
    private void EditSelectedFilter()
      {
      // Editing needs exactly one selected filter. The current value is passed by ref and is kept
      // only when the editor dialog returns true.
      if (listBoxFilters.SelectedItems.Count == 1)
        {
        FilterItem item = (FilterItem)this.listBoxFilters.SelectedItem;
        FilterValue fv = item.Value;
        if (FilterEditors.ExecuteDlg(this, p_ServiceAgent, item.Hierarchy, ref fv, p_userInfo))
          {
          item.Value = fv;
          UpdateButtons();
          }
        }
      }

    /// <summary>
    /// Выполняет форму-конструктор отчета
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="serviceAgent"></param>
    /// <param name="report"></param>
    /// <param name="filterSet"></param>
    /// <returns></returns>
    internal bool Execute(IWin32Window owner, SmartServiceAgent serviceAgent, MDReport report, ref FilterValueSet filterSet)
      {
      // Must be set before the session is opened and before any filter editing, which reuses it.
      p_ServiceAgent = serviceAgent;

      Cursor.Current = Cursors.WaitCursor;
      ISmart smart = p_ServiceAgent.StartSession();
      // The session is opened only for the cube lookup; the finally block ends it and restores the
      // cursor even if the lookup throws.
      try
        {
        p_Cube = smart.FindCubeInfo(report.CubeName);
        }
      finally
        {
        p_ServiceAgent.EndSession();
        Cursor.Current = Cursors.Default;
        }
      // A report whose cube no longer exists shows an error and returns false without showing the
      // dialog.
      if (p_Cube == null)
        {
        Messages.ShowError(owner, Messages.ReportCubeNotFound(report.CubeName), this.Text);
        return false;
        }

      FillControls(report, filterSet);
      UpdateButtons();

      // The report and filterSet are changed only after OK. buttonOk_Click can cancel the close,
      // so this call returns OK only once at least one measure is chosen.
      if (ShowDialog(owner) != DialogResult.OK)
        return false;

      ModifyReport(report, ref filterSet);
      return true;
      }

    /// <summary>
    /// Выполняет форму-конструктор отчета
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="serviceAgent"></param>
    /// <param name="report"></param>
    /// <param name="filterSet"></param>
    /// <param name="userInfo"></param>
    /// <returns></returns>
    internal static bool ExecuteDlg(IWin32Window owner, SmartServiceAgent serviceAgent, MDReport report, ref FilterValueSet filterSet, UserInfo userInfo)
      {
      // The form lives for one run and is disposed when Execute returns.
      using (RepBuilder form = new RepBuilder(userInfo))
        {
        return form.Execute(owner, serviceAgent, report, ref filterSet);
        }
      }

    /// <summary>
    /// Заполняет оси
    /// </summary>
    private void FillAxisList(MDReport.Axis repAxis, ListBox axList)
      {
      // Each axis entry is resolved by unique name against the current cube; entries not found are
      // dropped silently. Entries that are neither attributes nor hierarchy levels are skipped
      // here.
      foreach (MDReport.AxisScale item in repAxis)
        {
        MDReport.AxisAttribute repAxAttr = item as MDReport.AxisAttribute;
        MDReport.AxisHierLevel repAxLevel = item as MDReport.AxisHierLevel;
        if (repAxAttr != null)
          {
          Cube.Hierarchy hier = p_Cube.FindHierarchy(repAxAttr.UniqueName);
          if (hier != null)
            {
            AxisItem ai = new AxisItem(hier);
            // The saved NoTotals flag replaces the AxisItem default of true.
            ai.NoTotals = repAxAttr.NoTotals;
            axList.Items.Add(ai);
            }
          }
        if (repAxLevel != null)
          {
          Cube.Level level = p_Cube.FindLevel(repAxLevel.UniqueName);
          if (level != null)
            {
            AxisItem ai = new AxisItem(level);
            ai.NoTotals = repAxLevel.NoTotals;
            axList.Items.Add(ai);
            }
          }
        }
      }

    /// <summary>
    /// Заполняет таблицы с отобранными показателями
    /// </summary>
    private void FillMeasures(MDReport report)
      {
      // Measures from both axes are gathered into the single measures list; ModifyReport later
      // writes them all to the column axis.
      foreach (MDReport.AxisMeasure axMeasure in report.RowAxis.OfType<MDReport.AxisMeasure>())
        {
        Cube.Measure measure = p_Cube.FindMeasure(axMeasure.UniqueName);
        if (measure != null)
          listBoxMeasures.Items.Add(new MeasureItem(measure));
        }
      foreach (MDReport.AxisMeasure axMeasure in report.ColAxis.OfType<MDReport.AxisMeasure>())
        {
        Cube.Measure measure = p_Cube.FindMeasure(axMeasure.UniqueName);
        if (measure != null)
          listBoxMeasures.Items.Add(new MeasureItem(measure));
        }
      }

    /// <summary>
    /// Заполняет отборы и установливает состояния элементов на форме
    /// </summary>
    private void FillFilters(MDReport report, FilterValueSet filterSet)
      {
      // Filters are matched to cube hierarchies by unique name, and unknown ones are dropped.
      foreach (MDReport.Filter repFilter in report.Filters)
        {
        Cube.Hierarchy hier = p_Cube.FindHierarchy(repFilter.HierUniqueName);
        if (hier != null)
          {
          FilterItem filterItem = new FilterItem(hier);
          filterItem.AskAlways = repFilter.AskAlways;
          // An ask-always filter takes its value from the caller's filter set, keyed by the
          // hierarchy's unique name; other filters take the value stored in the report.
          if (repFilter.AskAlways)
            {
            // With no filter set the value stays null, so the filter starts without a value.
            if (filterSet != null)
              filterSet.TryGetValue(repFilter.HierUniqueName, out filterItem.Value);
            }
          else
            filterItem.Value = repFilter.Value;
          listBoxFilters.Items.Add(filterItem);
          }
        }
      }

    /// <summary>
    /// Заполняет дерево схемы куба
    /// </summary>
    private void FillCubeTree(MDReport report)
      {
      // Measures are listed by caption. A hidden measure is still shown when the report uses it,
      // so it can be removed. The measures root is created only if at least one measure is shown.
      TreeNode measuresNode = null;
      foreach (Cube.Measure measure in p_Cube.Measures.OrderBy(msr => msr.Caption))
        {
        MDReport.AxisMeasure colMeasure = report.ColAxis.FindMeasure(measure);
        MDReport.AxisMeasure rowMeasure = report.RowAxis.FindMeasure(measure);
        if (!measure.Hidden || colMeasure != null || rowMeasure != null)
          {
          if (measuresNode == null)
            measuresNode = CreateMeasuresNode();
          TreeNode node = CreateTreeNode(measuresNode.Nodes, measure);
          node.ImageKey = "value";
          node.SelectedImageKey = "value";
          if (colMeasure != null || rowMeasure != null)
            SetNodeState(node, NodeState.Checked);
          }
        }
      if (measuresNode != null)
        measuresNode.Expand();

      // Dimensions are sorted by caption. Hierarchies get a prefixed sort key so parent-child ones
      // come first: a parent-child "Org" sorts as "0Org" ahead of an attribute "Date" as "1Date".
      foreach (Cube.Dimension dim in p_Cube.Dimensions.OrderBy(dim => dim.Caption))
        {
        TreeNode dimNode = null;
        foreach (Cube.Hierarchy hier in dim.Hierarchies.OrderBy(hier => (hier.HierType == Cube.HierType.ParentChildHierarchy ? "0" : "1") + hier.Caption))
          {
          // A hierarchy counts as filtered when its unique name appears in the report's filter
          // list.
          bool hierInFilters = report.Filters.IndexOf(hier.UniqueName) >= 0;
          if (hier.HierType == Cube.HierType.ParentChildHierarchy)
            {
            MDReport.AxisAttribute colAttr = report.ColAxis.FindAttribute(hier);
            MDReport.AxisAttribute rowAttr = report.RowAxis.FindAttribute(hier);
            // The && binds tighter than ||, so the node is shown when both the hierarchy and the
            // dimension are visible, or else when the hierarchy is on an axis.
            if (!hier.Hidden && !dim.Hidden || colAttr != null || rowAttr != null)
              {
              if (dimNode == null)
                dimNode = CreateTreeNode(treeViewCube.Nodes, dim);
              TreeNode hierNode = CreateTreeNode(dimNode.Nodes, hier);
              hierNode.ImageKey = "field";
              hierNode.SelectedImageKey = "field";
              if (colAttr != null || rowAttr != null)
                SetNodeState(hierNode, NodeState.Checked);
              if (hierInFilters)
                SetNodeState(hierNode, NodeState.Filter);
              }
            }
          else
            {
            // Dimension and hierarchy nodes are created only when the first visible level is
            // found, so a hierarchy with no visible levels gets no node. A filter on it then has
            // no node to mark.
            TreeNode hierNode = null;
            bool hierInRepFlag = false;
            foreach (Cube.Level level in hier.Levels)
              {
              MDReport.AxisHierLevel colLevel = report.ColAxis.FindLevel(level);
              MDReport.AxisHierLevel rowLevel = report.RowAxis.FindLevel(level);
              // Levels flagged LevelAll never get a node. Other levels are shown under the same
              // visibility rule as parent-child hierarchies, checked level by level.
              if (!level.LevelAll && (!hier.Hidden && !dim.Hidden || colLevel != null || rowLevel != null))
                {
                if (hierNode == null)
                  {
                  if (dimNode == null)
                    dimNode = CreateTreeNode(treeViewCube.Nodes, dim);
                  hierNode = CreateTreeNode(dimNode.Nodes, hier);
                  }
                TreeNode levelNode = CreateTreeNode(hierNode.Nodes, level);
                levelNode.ImageKey = "field";
                levelNode.SelectedImageKey = "field";
                if (colLevel != null || rowLevel != null)
                  {
                  SetNodeState(levelNode, NodeState.Checked);
                  hierInRepFlag = true;
                  }
                }
              }
            if (hierNode != null)
              {
              // An attribute hierarchy node gets the "hier" image, set after its levels, because
              // CreateTreeNode gave it "field".
              hierNode.ImageKey = "hier";
              hierNode.SelectedImageKey = "hier";
              if (hierInRepFlag)
                SetNodeState(hierNode, NodeState.Checked);
              if (hierInFilters)
                SetNodeState(hierNode, NodeState.Filter);
              }
            }
          }
        if (dimNode != null)
          {
          dimNode.ImageKey = "dimension";
          dimNode.SelectedImageKey = "dimension";
          dimNode.Expand();
          }
        }
      }

    /// <summary>
    /// Заполняет все контролы на форме
    /// </summary>
    private void FillControls(MDReport report, FilterValueSet filterSet)
      {
      // The title box is disabled in the designer, so the title shown here is written back
      // unchanged by ModifyReport.
      this.textBoxTitle.Text = report.Title;

      treeViewCube.BeginUpdate();
      listBoxRows.BeginUpdate();
      listBoxCols.BeginUpdate();
      listBoxMeasures.BeginUpdate();
      try
        {
        // The lists are filled before the tree, and the finally block pairs every BeginUpdate with
        // an EndUpdate even if filling throws.
        FillAxisList(report.ColAxis, listBoxCols);
        FillAxisList(report.RowAxis, listBoxRows);
        FillMeasures(report);
        FillFilters(report, filterSet);
        FillCubeTree(report);
        }
      finally
        {
        treeViewCube.EndUpdate();
        listBoxRows.EndUpdate();
        listBoxCols.EndUpdate();
        listBoxMeasures.EndUpdate();
        }
      }

    /// <summary>
    /// Находит уровень в дереве
    /// </summary>
    private TreeNode LocateTreeNode(Cube.Level level)
      {
      // A level is found through its hierarchy node, and the result is null if the dimension,
      // hierarchy or level has no node.
      TreeNode hierNode = LocateTreeNode(level.ParentHier);
      if (hierNode == null)
        return null;
      return LocateTreeNode(level, hierNode.Nodes);
      }

    /// <summary>
    /// Находит иерархию в дереве
    /// </summary>
    private TreeNode LocateTreeNode(Cube.Hierarchy hier)
      {
      // A dimension is searched among the top-level nodes only; the measures root there has a null
      // Tag and never matches.
      Cube.Dimension dim = hier.ParentDim;
      TreeNode dimNode = LocateTreeNode(dim, treeViewCube.Nodes);
      if (dimNode == null)
        return null;
      return LocateTreeNode(hier, dimNode.Nodes);
      }

    /// <summary>
    /// Находит показатель в дереве
    /// </summary>
    private TreeNode LocateTreeNode(Cube.Measure measure)
      {
      // Without a measures root no measure node exists.
      if (p_MeasuresNode == null)
        return null;
      return LocateTreeNode(measure, p_MeasuresNode.Nodes);
      }

    /// <summary>
    /// Находит узел в дереве
    /// </summary>
    private TreeNode LocateTreeNode(Cube.NamedItem item, TreeNodeCollection nodes)
      {
      // Only the direct children are searched, comparing Tag by reference with the cube object.
      foreach (TreeNode node in nodes)
        if (node.Tag == item)
          return node;
      return null;
      }

    /// <summary>
    /// Заполняет объект отчета данными из контролов на форме
    /// </summary>
    private void ModifyReport(MDReport report, ref FilterValueSet filterSet)
      {
      // Filters go last because ModifyReportFilters may create or change filterSet through the ref
      // parameter.
      report.Title = textBoxTitle.Text;
      // Only the column axis receives the measures, after its fields; the row axis gets none.
      ModifyReportAxis(report.ColAxis, listBoxCols, this.listBoxMeasures);
      ModifyReportAxis(report.RowAxis, listBoxRows);
      ModifyReportFilters(report, ref filterSet);
      }

    /// <summary>
    /// Заполнение оси отчета
    /// </summary>
    private void ModifyReportAxis(MDReport.Axis axis, ListBox axList, ListBox msrList = null)
      {
      // The axis is rebuilt from scratch in list order. Level items are added as levels and
      // whole-hierarchy items as attributes, each with its NoTotals flag.
      axis.Clear();
      for (int i = 0; i < axList.Items.Count; i++)
        {
        AxisItem item = (AxisItem)axList.Items[i];
        if (item.Level != null)
          axis.AddLevel(item.Level, item.NoTotals);
        else
          axis.AddAttribute(item.Hierarchy, item.NoTotals);
        }
      if (msrList != null)
        {
        for (int i = 0; i < msrList.Items.Count; i++)
          {
          MeasureItem item = (MeasureItem)msrList.Items[i];
          axis.AddMeasure(item.Measure);
          }
        }
      }

    /// <summary>
    /// Заполняет фильтры
    /// </summary>
    private void ModifyReportFilters(MDReport report, ref FilterValueSet filterSet)
      {
      // The report's filters are rebuilt in list order.
      report.Filters.Clear();
      foreach (FilterItem item in listBoxFilters.Items)
        {
        MDReport.Filter repFilter = new MDReport.Filter(item.Hierarchy.UniqueName);
        repFilter.AskAlways = item.AskAlways;
        // An ask-always filter keeps its value in filterSet rather than in the report. A non-null
        // value creates the set on demand, and the caller receives it through ref; a null value
        // removes that hierarchy's entry.
        if (item.AskAlways)
          {
          if (item.Value != null)
            {
            if (filterSet == null)
              filterSet = new FilterValueSet();
            filterSet[item.Hierarchy.UniqueName] = item.Value;
            }
          else
            if (filterSet != null)
              filterSet.Remove(item.Hierarchy.UniqueName);
          }
        else
          repFilter.Value = item.Value;
        report.Filters.Add(repFilter);
        }
      }

    /// <summary>
    /// Перемещает выбранные элементы в списке
    /// </summary>
    private void MoveItems(ListBox listBox, int delta)
      {
      // With nothing selected there is nothing to move and the list is left untouched.
      if (listBox.SelectedItems.Count == 0)
        return;

      listBox.BeginUpdate();
      try
        {
        object[] items = new object[listBox.SelectedIndices.Count];
        int[] idxs = new int[listBox.SelectedIndices.Count];
        int i = 0;
        // Selected indices are taken in ascending order so the first and last entries bound the
        // block.
        foreach (int idx in listBox.SelectedIndices.Cast<int>().OrderBy(n => n))
          {
          idxs[i] = idx;
          items[i] = listBox.Items[idx];
          i++;
          }

        // Delta is clamped so no item leaves the list. With 5 items and selection [3,4], a move of
        // +1 becomes 0 and nothing happens; with selection [0,2], a move of -1 also becomes 0. The
        // selection moves as a whole, keeping its gaps, or not at all.
        if (idxs[idxs.Length - 1] + delta > listBox.Items.Count - 1)
          delta = listBox.Items.Count - 1 - idxs[idxs.Length - 1];
        if (idxs[0] + delta < 0)
          delta = -idxs[0];

        // This return still runs the finally block, so EndUpdate is called.
        if (delta == 0)
          return;

        // Removing from the highest index first keeps the lower stored indices valid. Reinserting
        // in ascending order at index+delta then rebuilds the block. Example: [a,b,c,d] with b and
        // c selected and a delta of -1 becomes [a,d], then [b,a,d], then [b,c,a,d].
        for (int idx = items.Length - 1; idx >= 0; idx--)
          listBox.Items.RemoveAt(idxs[idx]);
        for (int idx = 0; idx < items.Length; idx++)
          {
          listBox.Items.Insert(idxs[idx] + delta, items[idx]);
          listBox.SelectedIndices.Add(idxs[idx] + delta);
          }
        }
      finally
        {
        listBox.EndUpdate();
        }
      }

    /// <summary>
    /// Перемещает выбранные элементы в списке строк или списке столбцов
    /// </summary>
    private void MoveAxisItems(ListBox listBox, int delta)
      {
      // Moves whole hierarchy groups rather than single rows, relying on the levels of one
      // hierarchy being adjacent as AddLevelToAxis keeps them.
      if (listBox.SelectedItems.Count == 0)
        return;

      List<Cube.Hierarchy> hierList = new List<Cube.Hierarchy>();
      List<int> idxs = new List<int>();
      // hierList gets the distinct hierarchies in list order. idxs gets, in ascending order, the
      // group positions that contain any selected item.
      for (int i = 0; i < listBox.Items.Count; i++)
        {
        AxisItem ai = (AxisItem)listBox.Items[i];
        int idx = hierList.IndexOf(ai.Hierarchy);
        if (idx == -1)
          {
          hierList.Add(ai.Hierarchy);
          idx = hierList.Count - 1;
          }
        if (listBox.SelectedIndices.Contains(i) && !idxs.Contains(idx))
          idxs.Add(idx);
        }
      
      int idxsCount = idxs.Count;
      Cube.Hierarchy[] hierarchies = new Cube.Hierarchy[idxsCount];
      List<AxisItem>[] axItems = new List<AxisItem>[idxsCount];
      // All items of each chosen hierarchy move, including its unselected levels.
      for (int i = 0; i < idxsCount; i++)
        {
        int idx = idxs[i];
        hierarchies[i] = hierList[idx];
        axItems[i] = new List<AxisItem>();
        foreach (AxisItem ai in listBox.Items)
          if (ai.Hierarchy == hierarchies[i])
            axItems[i].Add(ai);
        }
      
      // Clamped on group positions the same way as MoveItems, so the groups move together or not
      // at all.
      if (idxs[idxsCount - 1] + delta > hierList.Count - 1)
        delta = hierList.Count - 1 - idxs[idxsCount - 1];
      if (idxs[0] + delta < 0)
        delta = -idxs[0];

      if (delta == 0)
        return;

      listBox.BeginUpdate();
      try
        {
        // Groups are removed last-first from both hierList and the list, leaving only the groups
        // that stay.
        for (int i = idxsCount - 1; i >= 0; i--)
          {
          hierList.RemoveAt(idxs[i]);
          foreach (AxisItem ai in axItems[i])
            listBox.Items.Remove(ai);
          }
        int itemsIdx = 0;
        int hierIdx = 0;
        int idxIdx = 0;
        for (; idxIdx < idxsCount; idxIdx++)
          {
          // Walks the remaining groups up to the target group position, skipping over their items
          // to find the list index. Example: [A.1, A.2, B.1, C.1] with B moved by -1 leaves [A.1,
          // A.2, C.1]; the target is group 0, so B.1 goes in at index 0.
          for (; hierIdx < idxs[idxIdx] + delta; hierIdx++)
            while (itemsIdx < listBox.Items.Count && ((AxisItem)listBox.Items[itemsIdx]).Hierarchy == hierList[hierIdx])
              itemsIdx++;
          hierList.Insert(hierIdx, hierarchies[idxIdx]);
          foreach (AxisItem ai in axItems[idxIdx])
            {
            listBox.Items.Insert(itemsIdx, ai);
            listBox.SelectedIndices.Add(itemsIdx);
            itemsIdx++;
            }
          hierIdx++;
          }
        }
      finally
        {
        listBox.EndUpdate();
        }
      }

    /// <summary>
    /// Перемещает выбранные элементы в другую ось
    /// </summary>
    private void MoveAxisItemsTo(ListBox axFrom, ListBox axTo)
      {
      // The distinct hierarchies of the selected items are collected first, and each whole group
      // is moved, unselected levels included. Both axes are handled by the same tree marks, so no
      // tree state changes.
      List<Cube.Hierarchy> hierList = new List<Cube.Hierarchy>();
      for (int i = 0; i < axFrom.SelectedItems.Count; i++)
        {
        AxisItem ai = (AxisItem)axFrom.SelectedItems[i];
        if (!hierList.Contains(ai.Hierarchy))
          hierList.Add(ai.Hierarchy);
        }

      foreach (Cube.Hierarchy hier in hierList)
        {
        // Every item of a group is inserted at the same index i, which is the old end of the
        // target list. Scanning the source backwards therefore keeps the original order: A.2 goes
        // in first and A.1 then lands in front of it.
        int i = axTo.Items.Count;
        for (int j = axFrom.Items.Count - 1; j >= 0; j--)
          {
          AxisItem ai = (AxisItem)axFrom.Items[j];
          if (ai.Hierarchy == hier)
            {
            axFrom.Items.RemoveAt(j);
            axTo.Items.Insert(i, ai);
            axTo.SelectedIndices.Add(i);
            }
          }
        }
      // Focus moves to the target list because the list that loses focus clears its own selection.
      if (axTo.CanFocus)
        axTo.Focus();
      }

    /// <summary>
    /// Удаляет выбранный фильтры
    /// </summary>
    private void RemoveSelectedFilter()
      {
      // Walks the selection backwards, so removing an item never shifts the index of an item still
      // to be processed. SelectedItems[i] and SelectedIndices[i] refer to the same item.
      for (int i = listBoxFilters.SelectedItems.Count - 1; i >= 0; i--)
        {
        FilterItem item = (FilterItem)listBoxFilters.SelectedItems[i];
        int idx = listBoxFilters.SelectedIndices[i];
        listBoxFilters.Items.RemoveAt(idx);
        // A filter on a hidden hierarchy has no node in the tree.
        TreeNode hierNode = LocateTreeNode(item.Hierarchy);
        if (hierNode != null)
          ClearNodeState(hierNode, NodeState.Filter);
        }
      }

    /// <summary>
    /// Удаляет выбранный элемент оси
    /// </summary>
    private void RemoveSelectedFromAxis(ListBox axList)
      {
      // Walks the selection backwards for the same reason as RemoveSelectedFilter.
      for (int i = axList.SelectedItems.Count - 1; i >= 0; i--)
        {
        AxisItem item = (AxisItem)axList.SelectedItems[i];
        int idx = axList.SelectedIndices[i];
        axList.Items.RemoveAt(idx);
        TreeNode treeNode;
        // For a level item the level node is unchecked, and the check then moves to its parent
        // hierarchy node.
        if (item.Level != null)
          {
          treeNode = LocateTreeNode(item.Level);
          ClearNodeState(treeNode, NodeState.Checked);
          treeNode = treeNode.Parent;
          }
        else
          treeNode = LocateTreeNode(item.Hierarchy);
        // The hierarchy node stays checked while any of its level nodes is still checked. A
        // parent-child hierarchy node has no level children, so the count is 0 and it is
        // unchecked.
        int lvlOnAxis = 0;
        foreach (TreeNode node in treeNode.Nodes)
          if (CheckNodeState(node, NodeState.Checked))
            lvlOnAxis++;
        if (lvlOnAxis == 0)
          ClearNodeState(treeNode, NodeState.Checked);
        }
      }

    /// <summary>
    /// Удаляет выбранные показатели
    /// </summary>
    private void RemoveSelectedMeasures()
      {
      // Walks the selection backwards and unchecks each removed measure's tree node.
      for (int i = listBoxMeasures.SelectedItems.Count - 1; i >= 0; i--)
        {
        int idx = listBoxMeasures.SelectedIndices[i];
        MeasureItem item = (MeasureItem)listBoxMeasures.SelectedItems[i];
        Cube.Measure measure = item.Measure;
        listBoxMeasures.Items.RemoveAt(idx);
        TreeNode treeNode = LocateTreeNode(measure);
        ClearNodeState(treeNode, NodeState.Checked);
        }
      }

    /// <summary>
    /// Устанавливает состояние узла дерева
    /// </summary>
    private void SetNodeState(TreeNode node, NodeState state)
      {
      // Checked swaps "field" for "fieldchk" and "value" for "valuechk", and sets the "check"
      // state image on every node type. CheckNodeState tests only that state image.
      if ((state & NodeState.Checked) == NodeState.Checked)
        {
        if (node.ImageKey == "field")
          node.ImageKey = "fieldchk";
        if (node.ImageKey == "value")
          node.ImageKey = "valuechk";
        node.SelectedImageKey = node.ImageKey;
        node.StateImageKey = "check";
        }
      if ((state & NodeState.Filter) == NodeState.Filter)
        node.ForeColor = Color.Blue;
      }

    /// <summary>
    /// Обновление состояния кнопок, команд и панелей
    /// </summary>
    private void UpdateButtons()
      {
      // Command availability depends only on how many items are selected in each list and on the
      // tree selection. It is re-run after every selection change and every edit.
      int axisColsSelCount = listBoxCols.SelectedIndices.Count;
      int axisRowsSelCount = listBoxRows.SelectedIndices.Count;
      int measureSelCount = listBoxMeasures.SelectedIndices.Count;
      int filterSelCount = listBoxFilters.SelectedIndices.Count;
      menuItemRowUp.Enabled = axisRowsSelCount > 0;
      menuItemRowDown.Enabled = axisRowsSelCount > 0;
      menuItemRowAddFilter.Enabled = axisRowsSelCount > 0;
      menuItemRowToCol.Enabled = axisRowsSelCount > 0;
      menuItemRowRemove.Enabled = axisRowsSelCount > 0;
      menuItemColUp.Enabled = axisColsSelCount > 0;
      menuItemColDown.Enabled = axisColsSelCount > 0;
      menuItemColAddFilter.Enabled = axisColsSelCount > 0;
      menuItemColToRow.Enabled = axisColsSelCount > 0;
      menuItemColRemove.Enabled = axisColsSelCount > 0;
      menuItemMsrUp.Enabled = measureSelCount > 0;
      menuItemMsrDown.Enabled = measureSelCount > 0;
      menuItemMsrRemove.Enabled = measureSelCount > 0;
      menuItemFilterUp.Enabled = filterSelCount > 0;
      menuItemFilterDown.Enabled = filterSelCount > 0;
      menuItemFilterRemove.Enabled = filterSelCount > 0;
      // Setting a value edits a single filter, so it needs exactly one selection.
      menuItemFilterSet.Enabled = filterSelCount == 1;

      // With several columns selected, the single toggle is replaced by explicit enable and
      // disable commands. With one column the toggle is checked when totals are on, that is when
      // NoTotals is false.
      menuItemColEnableTotals.Visible = axisColsSelCount > 1;
      menuItemColDisableTotals.Visible = axisColsSelCount > 1;
      menuItemColShowTotals.Visible = axisColsSelCount <= 1;
      menuItemColShowTotals.Enabled = axisColsSelCount == 1;
      if (axisColsSelCount == 1)
        {
        AxisItem ai = (AxisItem)listBoxCols.SelectedItem;
        menuItemColShowTotals.Checked = !ai.NoTotals;
        }
      else
        menuItemColShowTotals.Checked = false;

      menuItemRowEnableTotals.Visible = axisRowsSelCount > 1;
      menuItemRowDisableTotals.Visible = axisRowsSelCount > 1;
      menuItemRowShowTotals.Visible = axisRowsSelCount <= 1;
      menuItemRowShowTotals.Enabled = axisRowsSelCount == 1;
      if (axisRowsSelCount == 1)
        {
        AxisItem ai = (AxisItem)listBoxRows.SelectedItem;
        menuItemRowShowTotals.Checked = !ai.NoTotals;
        }
      else
        menuItemRowShowTotals.Checked = false;

      // Clear is enabled as soon as any selected filter has a value.
      bool filterCanBeCleared = false;
      for (int i = 0; i < listBoxFilters.SelectedItems.Count; i++)
        {
        FilterItem fi = (FilterItem)listBoxFilters.SelectedItems[i];
        if (fi.Value != null)
          {
          filterCanBeCleared = true;
          break;
          }
        }
      menuItemFilterClear.Enabled = filterCanBeCleared;
      menuItemFilterRequest.Enabled = filterSelCount == 1;
      if (filterSelCount == 1)
        {
        FilterItem fi = (FilterItem)listBoxFilters.SelectedItems[0];
        menuItemFilterRequest.Checked = fi.AskAlways;
        }
      else
        menuItemFilterRequest.Checked = false;

      // Adding to an axis or to the filters needs a hierarchy or level node; dimension nodes,
      // measure nodes and the measures root disable these commands.
      menuItemAddColumn.Enabled = treeViewCube.SelectedNode != null && treeViewCube.SelectedNode.Tag != null && 
        ((treeViewCube.SelectedNode.Tag is Cube.Hierarchy) || (treeViewCube.SelectedNode.Tag is Cube.Level));
      menuItemAddRow.Enabled = menuItemAddColumn.Enabled;
      menuItemAddFilter.Enabled = menuItemAddColumn.Enabled;
      menuItemAddMeasure.Enabled = treeViewCube.SelectedNode != null && treeViewCube.SelectedNode.Tag != null && 
        (treeViewCube.SelectedNode.Tag is Cube.Measure);
      }

    /// <summary>
    /// Изменяет состояние иерархии в дереве измерений куба
    /// </summary>
    private void SetHierState(Cube.Hierarchy hier, NodeState state)
      {
      // A hierarchy without a node, for example a hidden one, is skipped silently.
      TreeNode hierNode = LocateTreeNode(hier);
      if (hierNode == null)
        return;
      SetNodeState(hierNode, state);
      }

    /// <summary>
    /// Изменяет состояние уровня в дереве измерений куба
    /// </summary>
    private void SetLevelState(Cube.Level level, NodeState state)
      {
      // A level without a node is skipped silently.
      TreeNode levelNode = LocateTreeNode(level);
      if (levelNode == null)
        return;
      SetNodeState(levelNode, state);
      }

    /// <summary>
    /// Устанавливает свойство NoTotals
    /// для выбранных элементов списка
    /// </summary>
    private void SetNoTotals(ListBox axisList, bool noTotals)
      {
      // Every selected item gets the same flag, unlike ToggleNoTotals, which flips a single item.
      foreach (AxisItem item in axisList.SelectedItems)
        item.NoTotals = noTotals;
      UpdateButtons();
      }

    /// <summary>
    /// Переключает свойство NoTotals
    /// для выбранного элемента списка
    /// </summary>
    /// <param name="axisList"></param>
    private void ToggleNoTotals(ListBox axisList)
      {
      // Acts only on a single selection; the menu item that calls it is visible only when at most
      // one item is selected.
      if (axisList.SelectedItems.Count == 1)
        {
        AxisItem item = (AxisItem)axisList.SelectedItem;
        item.NoTotals = !item.NoTotals;
        UpdateButtons();
        }
      }

    #region Обработчики нажатий на кнопках
    /// <summary>
    /// Обработка нажатия кнопки отмены
    /// </summary>
    private void buttonCancel_Click(object sender, EventArgs e)
      {
      }

    /// <summary>
    /// Обработка нажатия кнопки подтверждения
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
      {
      // A report needs at least one measure. Setting DialogResult to None cancels the close that
      // the button's OK result would cause, so the form stays open.
      if (listBoxMeasures.Items.Count == 0)
        {
        Messages.ShowError(this, Messages.NoMeasureInReport, this.Text);
        DialogResult = DialogResult.None;
        }
      }

    /// <summary>
    /// Обработка двойного клика по элементу списка значений фильтрации 
    /// </summary>
    private void listBoxFilters_DoubleClick(object sender, EventArgs e)
      {
      // Opens the value editor for the filter under a single selection.
      EditSelectedFilter();
      }
    #endregion Обработчики нажатий на кнопках

    /// <summary>
    /// Изменение выбора элемента дерева
    /// </summary>
    private void treeViewCube_AfterSelect(object sender, TreeViewEventArgs e)
      {
      // The add commands depend on the node type, so they are refreshed for each new selection.
      UpdateButtons();
      }

    #region Обработчики событий меню
    /// <summary>
    /// Обработка нажатия пункта меню для добавления выделенного уровня в фильтр
    /// </summary>
    private void menuItemAddFilter_Click(object sender, EventArgs e)
      {
      AddSelectedToFilter();
      }

    /// <summary>
    /// Обработка нажатия пункта меню для добавления выделенных уровней в таблицу строк
    /// </summary>
    private void menuItemAddRow_Click(object sender, EventArgs e)
      {
      // The true argument advances the tree selection after a successful add, so repeated use
      // walks through the tree.
      AddSelectedToAxis(listBoxRows, true);
      }

    /// <summary>
    /// Обработка нажатия пункта меню для добавления выделенных уровней в таблицу столбцов
    /// </summary>
    private void menuItemAddColumn_Click(object sender, EventArgs e)
      {
      AddSelectedToAxis(listBoxCols, true);
      }

    /// <summary>
    /// Обработка нажатия пункта меню для добавления выделенных показателей в таблицу значений
    /// </summary>
    private void menuItemAddMeasure_Click(object sender, EventArgs e)
      {
      AddSelectedToMeasures(true);
      }

    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных уровней строк вверх
    /// </summary>
    private void menuItemRowUp_Click(object sender, EventArgs e)
      {
      // Axis lists use MoveAxisItems, so whole hierarchy groups move; the filter and measure lists
      // use MoveItems.
      MoveAxisItems(this.listBoxRows, -1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных уровней строк вниз
    /// </summary>
    private void menuItemRowDown_Click(object sender, EventArgs e)
      {
      MoveAxisItems(this.listBoxRows, 1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных уровней столбцов вверх
    /// </summary>
    private void menuItemColUp_Click(object sender, EventArgs e)
      {
      MoveAxisItems(this.listBoxCols, -1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных уровней столбцов вниз
    /// </summary>
    private void menuItemColDown_Click(object sender, EventArgs e)
      {
      MoveAxisItems(this.listBoxCols, 1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных фильтров вверх
    /// </summary>
    private void menuItemFilterUp_Click(object sender, EventArgs e)
      {
      // Filters move item by item, because each filter is already one hierarchy.
      MoveItems(this.listBoxFilters, -1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных фильтров вниз
    /// </summary>
    private void menuItemFilterDown_Click(object sender, EventArgs e)
      {
      MoveItems(this.listBoxFilters, 1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных показателей вверх
    /// </summary>
    private void menuItemMsrUp_Click(object sender, EventArgs e)
      {
      MoveItems(listBoxMeasures, -1);
      }

    /// <summary>
    /// Обработка нажатия пункта меню перемещения выбранных показателей вниз
    /// </summary>
    private void menuItemMsrDown_Click(object sender, EventArgs e)
      {
      MoveItems(listBoxMeasures, 1);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню удаления выбранного уровня из строк
    /// </summary>
    private void menuItemRowRemove_Click(object sender, EventArgs e)
      {
      RemoveSelectedFromAxis(this.listBoxRows);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню удаления выбранного уровня из столбцов
    /// </summary>
    private void menuItemColRemove_Click(object sender, EventArgs e)
      {
      RemoveSelectedFromAxis(this.listBoxCols);
      }
    
    /// <summary>
    /// Обработка нажатия пункта меню удаления выбранного уровня из фильтра
    /// </summary>
    private void menuItemFilterRemove_Click(object sender, EventArgs e)
      {
      RemoveSelectedFilter();
      }

    /// <summary>
    /// Обработка нажатия пункта меню удаления выбранных показателей
    /// </summary>
    private void menuItemMsrRemove_Click(object sender, EventArgs e)
      {
      RemoveSelectedMeasures();
      }

    /// <summary>
    /// Обработка нажатия пункта меню задания значений для фильтра
    /// </summary>
    private void menuItemFilterSet_Click(object sender, EventArgs e)
      {
      EditSelectedFilter();
      }

    /// <summary>
    /// Очищает выбранные значения фильтров
    /// </summary>
    private void menuItemFilterClear_Click(object sender, EventArgs e)
      {
      ClearSelectedFilter();
      }

    /// <summary>
    /// Переключает привязку фильтра к запросу
    /// </summary>
    private void menuItemFilterRequest_Click(object sender, EventArgs e)
      {
      // Toggles whether this filter's value is asked for at run time; with ask-always on,
      // ModifyReportFilters stores the value in filterSet rather than in the report.
      if (listBoxFilters.SelectedItems.Count == 1)
        {
        FilterItem item = (FilterItem)listBoxFilters.SelectedItems[0];
        item.AskAlways = !item.AskAlways;
        }
      UpdateButtons();
      }

    /// <summary>
    /// Переключает показ итогов по колонке
    /// </summary>
    private void menuItemColShowTotals_Click(object sender, EventArgs e)
      {
      ToggleNoTotals(this.listBoxCols);
      }

    /// <summary>
    /// Включает создание итогов по колонке из иерархии
    /// </summary>
    private void menuItemColEnableTotals_Click(object sender, EventArgs e)
      {
      SetNoTotals(this.listBoxCols, false);
      }

    /// <summary>
    /// Выключает создание итогов по колонке из иерархии
    /// </summary>
    private void menuItemColDisableTotals_Click(object sender, EventArgs e)
      {
      SetNoTotals(this.listBoxCols, true);
      }

    /// <summary>
    /// Переключает показ итогов по строке
    /// </summary>
    private void menuItemRowShowTotals_Click(object sender, EventArgs e)
      {
      ToggleNoTotals(this.listBoxRows);
      }

    /// <summary>
    /// Включает создание итогов по строке из иерархии
    /// </summary>
    private void menuItemRowEnableTotals_Click(object sender, EventArgs e)
      {
      SetNoTotals(this.listBoxRows, false);
      }

    /// <summary>
    /// Выключает создание итогов по строке из иерархии
    /// </summary>
    private void menuItemRowDisableTotals_Click(object sender, EventArgs e)
      {
      SetNoTotals(this.listBoxRows, true);
      }

    #endregion Обработчики событий меню для комманд на форме

    #region Обработчики событий дерева куба

    /// <summary>
    /// Обработка событий мыши в дереве куба
    /// </summary>
    private void treeViewCube_MouseClick(object sender, MouseEventArgs e)
      {
      // A right click selects the node under the pointer, so the context menu acts on that node.
      // The selection change raises AfterSelect, which refreshes the commands.
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
        {
        TreeNode node = treeViewCube.GetNodeAt(e.Location);
        if (node != null)
          treeViewCube.SelectedNode = node;
        }
      }

    #endregion Обработчики событий дерева куба

    #region Обработчики событий списков 

    /// <summary>
    /// Обработчик смены выделения в любом из списков
    /// </summary>
    private void listBox_SelectedIndexChanged(object sender, EventArgs e)
      {
      UpdateButtons();
      }

    /// <summary>
    /// Обработчик нажатия кнопки мыши над списком
    /// </summary>
    private void listBox_MouseDown(object sender, MouseEventArgs e)
      {
      // A right click on an item outside the current selection replaces the selection with that
      // item, while one inside keeps a multi-selection. Focus moves to the list because leaving a
      // list clears its selection.
      ListBox list = (ListBox)sender;
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
        {
        int itemIndex = list.IndexFromPoint(e.X, e.Y);
        if (itemIndex >= 0 && itemIndex < list.Items.Count)
          {
          if (list.SelectedIndices.IndexOf(itemIndex) == -1)
            { 
            list.SelectedIndices.Clear();
            list.SelectedIndex = itemIndex;
            }
          if (list.CanFocus)
            list.Focus();
          }
        }
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
        // Records the drag start. With a system drag size of 4x4 and a press at (100,50), the box
        // is (98,48,4,4).
        p_DragListItemIndex = list.IndexFromPoint(e.X, e.Y);
        p_DragListBox = list;
        Size dragSize = SystemInformation.DragSize;
        p_DragRectangle = new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2,
          dragSize.Width, dragSize.Height);
        }
      }

    /// <summary>
    /// Обработчик движения мышки над списком
    /// </summary>
    private void listBox_MouseMove(object sender, MouseEventArgs e)
      {
      // The list box itself is the drag data, and each drop target acts on that list's current
      // selection. DoDragDrop returns once the drop ends, and the commands are then refreshed.
      // Clearing p_DragListBox stops a second drag in the same press.
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left && p_DragListBox == sender)
        if (!p_DragRectangle.Contains(e.X, e.Y))
          {
          if (p_DragListItemIndex >= 0 && p_DragListItemIndex < p_DragListBox.Items.Count)
            {
            DoDragDrop(p_DragListBox, DragDropEffects.All);
            UpdateButtons();
            }

          p_DragListBox = null;
          }
      }

    /// <summary>
    /// Обработчик отпускания кнопки мыши над списком
    /// </summary>
    private void listBox_MouseUp(object sender, MouseEventArgs e)
      {
      // Ends the press, so later mouse moves without a new press start no drag.
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
        p_DragListBox = null;
      }

    /// <summary>
    /// Обработчик выхода фокуса из списка
    /// </summary>
    private void listBox_Leave(object sender, EventArgs e)
      {
      ListBox list = (ListBox)sender;
      // Only the focused list keeps a selection, so the selection-based commands and drops act on
      // one list at a time.
      list.SelectedIndices.Clear();
      }

    #endregion Обработчики событий списков

    #region Обработчики событий меню
    /// <summary>
    /// Обработчик события пункта меню списка "Строки" - "Добавить в фильтр"
    /// </summary>
    private void menuItemRowAddFilter_Click(object sender, EventArgs e)
      {
      // The hierarchies stay on the row axis and are also added to the filters.
      AddSelectedFromAxisToFilter(listBoxRows);
      }

    /// <summary>
    /// Обработчик события пункта меню списка "Столбцы" - "Добавить в фильтр"
    /// </summary>
    private void menuItemColAddFilter_Click(object sender, EventArgs e)
      {
      AddSelectedFromAxisToFilter(listBoxCols);
      }

    /// <summary>
    /// Обработчик события пункта меню списка "Столбцы" - "Переместить в строки"
    /// </summary>
    private void menuItemColToRow_Click(object sender, EventArgs e)
      {
      // Moves whole hierarchy groups, not only the selected rows.
      MoveAxisItemsTo(listBoxCols, listBoxRows);
      }

    /// <summary>
    /// Обработчик события пункта меню списка "Строки" - "Переместить в столбцы"
    /// </summary>
    private void menuItemRowToCol_Click(object sender, EventArgs e)
      {
      MoveAxisItemsTo(listBoxRows, listBoxCols);
      }
    
    #endregion Обработчики событий меню



    /// <summary>
    /// Обработчик события перетаскивания элемента в дереве куба
    /// </summary>
    private void treeViewCube_ItemDrag(object sender, ItemDragEventArgs e)
      {
      // Only nodes tagged with a level, hierarchy or measure start a drag, and the node itself is
      // the drag data. The receiving list decides whether it accepts it.
      TreeNode node = e.Item as TreeNode;
      if (e.Button == System.Windows.Forms.MouseButtons.Left && node != null && node.Tag != null)
        {
        Cube.Hierarchy hier = node.Tag as Cube.Hierarchy;
        Cube.Level level = node.Tag as Cube.Level;
        Cube.Measure measure = node.Tag as Cube.Measure;
        if (level != null || hier != null || measure != null)
          {
          DoDragDrop(node, DragDropEffects.Copy | DragDropEffects.Move);
          }
        }
      }

    /// <summary>
    /// Обработка входа перетаскиваемого объекта в дерево
    /// </summary>
    private void treeViewCube_DragEnter(object sender, DragEventArgs e)
      {
      // The tree accepts only dragged list boxes, as a Move, which means removal.
      e.Effect = DragDropEffects.None;
      if (e.Data.GetDataPresent(typeof(ListBox)))
        e.Effect = DragDropEffects.Move;
      }

    /// <summary>
    /// Обработка перетаскиваемого объекта в дерево
    /// </summary>
    private void treeViewCube_DragDrop(object sender, DragEventArgs e)
      {
      // Dropping a list on the tree removes that list's selected items and updates the tree marks.
      ListBox axList = (ListBox)e.Data.GetData(typeof(ListBox));
      if (axList == listBoxRows || axList == listBoxCols)
        RemoveSelectedFromAxis(axList);
      if (axList == listBoxMeasures)
        RemoveSelectedMeasures();
      if (axList == listBoxFilters)
        RemoveSelectedFilter();
      }

    /// <summary>
    /// Обработка входа перетаскиваемого объекта
    /// </summary>
    private void listBoxFilters_DragEnter(object sender, DragEventArgs e)
      {
      // The filters accept hierarchy and level nodes and the row and column lists, but not measure
      // nodes or the measures list.
      e.Effect = DragDropEffects.None;
      if (e.Data.GetDataPresent(typeof(TreeNode)))
        {
        TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode;
        Cube.Hierarchy hier = node.Tag as Cube.Hierarchy;
        Cube.Level level = node.Tag as Cube.Level;
        if (hier != null || level != null)
          e.Effect = DragDropEffects.Copy;
        }
      if (e.Data.GetDataPresent(typeof(ListBox)))
        {
        ListBox axList = (ListBox)e.Data.GetData(typeof(ListBox));
        if (axList == listBoxRows || axList == listBoxCols)
          e.Effect = DragDropEffects.Copy;
        }
      }

    /// <summary>
    /// Обработка перетаскиваемого объекта
    /// </summary>
    private void listBoxFilters_DragDrop(object sender, DragEventArgs e)
      {
      // A node drop is handled as a node; otherwise the data is treated as a dragged list box.
      TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
      if (node != null)
        {
        AddNodeToFilter(node);
        return;
        }
      ListBox axList = (ListBox)e.Data.GetData(typeof(ListBox));
      if (axList != null)
        AddSelectedFromAxisToFilter(axList);
      }

    /// <summary>
    /// Обработка входа перетаскиваемого объекта
    /// </summary>
    private void listBoxMeasures_DragEnter(object sender, DragEventArgs e)
      {
      // Only measure nodes can be dropped on the measures list.
      e.Effect = DragDropEffects.None;
      if (e.Data.GetDataPresent(typeof(TreeNode)))
        {
        TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode;
        Cube.Measure measure = node.Tag as Cube.Measure;
        if (measure != null)
          e.Effect = DragDropEffects.Move;
        }
      }

    /// <summary>
    /// Обработка перетаскиваемого объекта
    /// </summary>
    private void listBoxMeasures_DragDrop(object sender, DragEventArgs e)
      {
      // A null or non-measure node is rejected inside AddNodeToMeasures.
      TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode;
      AddNodeToMeasures(node);
      }

    /// <summary>
    /// Обработка входа перетаскиваемого объекта
    /// </summary>
    private void listBoxAxis_DragEnter(object sender, DragEventArgs e)
      {
      // Accepts hierarchy and level nodes, or the other axis list; a list dropped on itself is
      // refused.
      e.Effect = DragDropEffects.None;
      if (e.Data.GetDataPresent(typeof(TreeNode)))
        {
        TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
        Cube.Hierarchy hier = node.Tag as Cube.Hierarchy;
        Cube.Level level = node.Tag as Cube.Level;
        if (hier != null || level != null)
          e.Effect = DragDropEffects.Move;
        }
      if (e.Data.GetDataPresent(typeof(ListBox)))
        {
        ListBox axList = (ListBox)sender; 
        ListBox sourceList = (ListBox)e.Data.GetData(typeof(ListBox));
        if (axList != sourceList)
          if (sourceList == listBoxRows || sourceList == listBoxCols)
            e.Effect = DragDropEffects.Move;
        }
      }

    /// <summary>
    /// Обработка перетаскиваемого объекта
    /// </summary>
    private void listBoxAxis_DragDrop(object sender, DragEventArgs e)
      {
      // A node is added to this axis with the one-axis rule; a dragged axis list moves its
      // selected hierarchies here.
      ListBox axList = (ListBox)sender;
      TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
      if (node != null)
        {
        AddNodeToAxis(node, axList);
        return;
        }
      ListBox sourceList = (ListBox)e.Data.GetData(typeof(ListBox));
      if (sourceList != null)
        MoveAxisItemsTo(sourceList, axList);
      }

    #region Классы-обертки для хранения элементов списков
    /// <summary>
    /// Класс для хранения фильтра
    /// </summary>
    private class FilterItem
      {
      /// <summary>
      /// Holds the filtered hierarchy; a null Value means no value has been set. The list box
      /// displays the ToString caption.
      /// </summary>
      public readonly Cube.Hierarchy Hierarchy;
      /// <summary>
      /// When true, the value travels in the caller's filter set instead of the report.
      /// </summary>
      public bool AskAlways;
      public FilterValue Value;

      public FilterItem(Cube.Hierarchy hier)
        {
        Hierarchy = hier;
        }

      public override string ToString()
        {
        return Hierarchy.Caption;
        }
      }

    /// <summary>
    /// Класс для хранения показателя
    /// </summary>
    private class MeasureItem
      {
      /// <summary>
      /// List wrapper for a measure; the list displays the measure's caption.
      /// </summary>
      public readonly Cube.Measure Measure;

      public MeasureItem(Cube.Measure msr)
        {
        Measure = msr;
        }

      public override string ToString()
        {
        return Measure.Caption;
        }
      }


    /// <summary>
    /// Класс для хранения иерархии в списках строк либо столбцов
    /// </summary>
    private class AxisItem
      {
      /// <summary>
      /// A null Level means the item stands for a whole hierarchy, as with parent-child
      /// hierarchies; otherwise it is one level of Hierarchy.
      /// </summary>
      public readonly Cube.Hierarchy Hierarchy;
      public readonly Cube.Level Level;
      /// <summary>
      /// New items start with totals off. FillAxisList replaces this with the saved flag for items
      /// loaded from the report.
      /// </summary>
      public bool NoTotals = true;

      public AxisItem(Cube.Hierarchy hier)
        {
        Hierarchy = hier;
        Level = null;
        }

      /// <summary>
      /// The hierarchy is taken from the level, so the grouping and one-axis checks can compare
      /// Hierarchy alone.
      /// </summary>
      public AxisItem(Cube.Level level)
        {
        Hierarchy = level.ParentHier;
        Level = level;
        }

      /// <summary>
      /// A level item shows as "hierarchy caption.level caption", for example "Date.Year"; a
      /// whole-hierarchy item shows only the hierarchy caption.
      /// </summary>
      public override string ToString()
        {
        if (Level != null)
          return Hierarchy.Caption + '.' + Level.Caption;
        else
          return Hierarchy.Caption;
        }
      }
    #endregion Классы-обертки для хранения элементов списков

    #region Описание внутренних структур
    /// <summary>
    /// Состояние элемента в дереве
    /// </summary>
    [Flags]
    private enum NodeState
      {
      /// <summary>
      /// The values are flags, so Checked | Filter (3) sets, clears or tests both marks in one
      /// call.
      /// </summary>
      Checked = 1,
      Filter = 2
      }

    #endregion Описание внутренних структур
    }
  }
