namespace Velrotra.Smart.WinForms
{
    partial class MainForm
    {
        /// <summary>
        /// Контейнер компонентов формы
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить используемые ресурсы
        /// </summary>
        /// <param name="disposing">true - если управляемые ресурсы должны быть освобождены</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusAppVer = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLogin = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusServer = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusReportSize = new System.Windows.Forms.ToolStripStatusLabel();
            this.panelReport = new System.Windows.Forms.Panel();
            this.panelReportGrid = new System.Windows.Forms.Panel();
            this.panelReportFilters = new System.Windows.Forms.Panel();
            this.panelReportTitle = new System.Windows.Forms.Panel();
            this.labelReportTitle = new System.Windows.Forms.Label();
            this.panelStartup = new System.Windows.Forms.Panel();
            this.panelMainInfo = new System.Windows.Forms.Panel();
            this.panelReportList = new System.Windows.Forms.Panel();
            this.tableLayoutReports = new System.Windows.Forms.TableLayoutPanel();
            this.labelMyReports = new System.Windows.Forms.Label();
            this.flowUsrReports = new System.Windows.Forms.FlowLayoutPanel();
            this.flowStdReports = new System.Windows.Forms.FlowLayoutPanel();
            this.labelPubReports = new System.Windows.Forms.Label();
            this.panelSpam = new System.Windows.Forms.Panel();
            this.wbSpam = new System.Windows.Forms.WebBrowser();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolButtonConnect = new System.Windows.Forms.ToolStripButton();
            this.toolButtonBack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolButtonFilters = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.toolButtonSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolButtonExport = new System.Windows.Forms.ToolStripDropDownButton();
            this.menuItemExportXLS = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExportXLS2003 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExportDBF = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExportXML = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExportCSV = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.imageListVista32 = new System.Windows.Forms.ImageList(this.components);
            this.imageListMetro32 = new System.Windows.Forms.ImageList(this.components);
            this.saveExportDialog = new System.Windows.Forms.SaveFileDialog();
            this.timerConnect = new System.Windows.Forms.Timer(this.components);
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panelReport.SuspendLayout();
            this.panelReportTitle.SuspendLayout();
            this.panelStartup.SuspendLayout();
            this.panelMainInfo.SuspendLayout();
            this.panelReportList.SuspendLayout();
            this.tableLayoutReports.SuspendLayout();
            this.panelSpam.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panelReport);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panelStartup);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(984, 651);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(984, 712);
            this.toolStripContainer1.TabIndex = 1;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusAppVer,
            this.statusLogin,
            this.statusServer,
            this.toolStripStatusLabel3,
            this.statusReportSize});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStrip1.Size = new System.Drawing.Size(984, 22);
            this.statusStrip1.TabIndex = 0;
            // 
            // statusAppVer
            // 
            this.statusAppVer.ActiveLinkColor = System.Drawing.Color.Blue;
            this.statusAppVer.AutoSize = false;
            this.statusAppVer.ForeColor = System.Drawing.SystemColors.GrayText;
            this.statusAppVer.IsLink = true;
            this.statusAppVer.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.statusAppVer.LinkColor = System.Drawing.SystemColors.GrayText;
            this.statusAppVer.Name = "statusAppVer";
            this.statusAppVer.Size = new System.Drawing.Size(150, 17);
            this.statusAppVer.Text = "statusAppVer";
            this.statusAppVer.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.statusAppVer.Click += new System.EventHandler(this.statusAppVer_Click);
            // 
            // statusLogin
            // 
            this.statusLogin.AutoSize = false;
            this.statusLogin.ForeColor = System.Drawing.SystemColors.GrayText;
            this.statusLogin.Name = "statusLogin";
            this.statusLogin.Size = new System.Drawing.Size(80, 17);
            this.statusLogin.Text = "statusLogin";
            this.statusLogin.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.statusLogin.Visible = false;
            // 
            // statusServer
            // 
            this.statusServer.AutoSize = false;
            this.statusServer.ForeColor = System.Drawing.SystemColors.GrayText;
            this.statusServer.Name = "statusServer";
            this.statusServer.Size = new System.Drawing.Size(200, 17);
            this.statusServer.Text = "statusServer";
            this.statusServer.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.statusServer.Visible = false;
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(819, 17);
            this.toolStripStatusLabel3.Spring = true;
            // 
            // statusReportSize
            // 
            this.statusReportSize.AutoSize = false;
            this.statusReportSize.ForeColor = System.Drawing.SystemColors.GrayText;
            this.statusReportSize.Name = "statusReportSize";
            this.statusReportSize.Size = new System.Drawing.Size(200, 17);
            this.statusReportSize.Text = "statusReportSize";
            this.statusReportSize.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.statusReportSize.Visible = false;
            // 
            // panelReport
            // 
            this.panelReport.Controls.Add(this.panelReportGrid);
            this.panelReport.Controls.Add(this.panelReportFilters);
            this.panelReport.Controls.Add(this.panelReportTitle);
            this.panelReport.Location = new System.Drawing.Point(774, 17);
            this.panelReport.Name = "panelReport";
            this.panelReport.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
            this.panelReport.Size = new System.Drawing.Size(187, 533);
            this.panelReport.TabIndex = 2;
            this.panelReport.Visible = false;
            // 
            // panelReportGrid
            // 
            this.panelReportGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelReportGrid.Location = new System.Drawing.Point(20, 154);
            this.panelReportGrid.Name = "panelReportGrid";
            this.panelReportGrid.Size = new System.Drawing.Size(147, 369);
            this.panelReportGrid.TabIndex = 3;
            // 
            // panelReportFilters
            // 
            this.panelReportFilters.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelReportFilters.Location = new System.Drawing.Point(20, 54);
            this.panelReportFilters.Name = "panelReportFilters";
            this.panelReportFilters.Size = new System.Drawing.Size(147, 100);
            this.panelReportFilters.TabIndex = 2;
            this.panelReportFilters.Visible = false;
            // 
            // panelReportTitle
            // 
            this.panelReportTitle.Controls.Add(this.labelReportTitle);
            this.panelReportTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelReportTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelReportTitle.Location = new System.Drawing.Point(20, 20);
            this.panelReportTitle.Name = "panelReportTitle";
            this.panelReportTitle.Size = new System.Drawing.Size(147, 34);
            this.panelReportTitle.TabIndex = 1;
            // 
            // labelReportTitle
            // 
            this.labelReportTitle.AutoSize = true;
            this.labelReportTitle.Location = new System.Drawing.Point(4, 4);
            this.labelReportTitle.Name = "labelReportTitle";
            this.labelReportTitle.Size = new System.Drawing.Size(66, 24);
            this.labelReportTitle.TabIndex = 1;
            this.labelReportTitle.Text = "Отчет";
            // 
            // panelStartup
            // 
            this.panelStartup.Controls.Add(this.panelMainInfo);
            this.panelStartup.Controls.Add(this.panelSpam);
            this.panelStartup.Location = new System.Drawing.Point(12, 17);
            this.panelStartup.Name = "panelStartup";
            this.panelStartup.Size = new System.Drawing.Size(722, 533);
            this.panelStartup.TabIndex = 1;
            // 
            // panelMainInfo
            // 
            this.panelMainInfo.Controls.Add(this.panelReportList);
            this.panelMainInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMainInfo.Location = new System.Drawing.Point(0, 0);
            this.panelMainInfo.Name = "panelMainInfo";
            this.panelMainInfo.Size = new System.Drawing.Size(722, 403);
            this.panelMainInfo.TabIndex = 1;
            // 
            // panelReportList
            // 
            this.panelReportList.Controls.Add(this.tableLayoutReports);
            this.panelReportList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelReportList.Location = new System.Drawing.Point(0, 0);
            this.panelReportList.Name = "panelReportList";
            this.panelReportList.Padding = new System.Windows.Forms.Padding(20);
            this.panelReportList.Size = new System.Drawing.Size(722, 403);
            this.panelReportList.TabIndex = 1;
            // 
            // tableLayoutReports
            // 
            this.tableLayoutReports.ColumnCount = 2;
            this.tableLayoutReports.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutReports.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutReports.Controls.Add(this.labelMyReports, 1, 0);
            this.tableLayoutReports.Controls.Add(this.flowUsrReports, 1, 1);
            this.tableLayoutReports.Controls.Add(this.flowStdReports, 0, 1);
            this.tableLayoutReports.Controls.Add(this.labelPubReports, 0, 0);
            this.tableLayoutReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutReports.Location = new System.Drawing.Point(20, 20);
            this.tableLayoutReports.Name = "tableLayoutReports";
            this.tableLayoutReports.RowCount = 2;
            this.tableLayoutReports.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tableLayoutReports.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutReports.Size = new System.Drawing.Size(682, 363);
            this.tableLayoutReports.TabIndex = 2;
            // 
            // labelMyReports
            // 
            this.labelMyReports.AutoSize = true;
            this.labelMyReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMyReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelMyReports.Location = new System.Drawing.Point(344, 0);
            this.labelMyReports.Name = "labelMyReports";
            this.labelMyReports.Size = new System.Drawing.Size(335, 33);
            this.labelMyReports.TabIndex = 4;
            this.labelMyReports.Text = "Мои отчеты";
            this.labelMyReports.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowUsrReports
            // 
            this.flowUsrReports.AutoScroll = true;
            this.flowUsrReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowUsrReports.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowUsrReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.flowUsrReports.Location = new System.Drawing.Point(344, 36);
            this.flowUsrReports.Name = "flowUsrReports";
            this.flowUsrReports.Size = new System.Drawing.Size(335, 324);
            this.flowUsrReports.TabIndex = 2;
            this.flowUsrReports.WrapContents = false;
            this.flowUsrReports.Layout += new System.Windows.Forms.LayoutEventHandler(this.flowReports_Layout);
            // 
            // flowStdReports
            // 
            this.flowStdReports.AutoScroll = true;
            this.flowStdReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowStdReports.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowStdReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.flowStdReports.Location = new System.Drawing.Point(3, 36);
            this.flowStdReports.Name = "flowStdReports";
            this.flowStdReports.Size = new System.Drawing.Size(335, 324);
            this.flowStdReports.TabIndex = 1;
            this.flowStdReports.WrapContents = false;
            this.flowStdReports.Layout += new System.Windows.Forms.LayoutEventHandler(this.flowReports_Layout);
            // 
            // labelPubReports
            // 
            this.labelPubReports.AutoSize = true;
            this.labelPubReports.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPubReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelPubReports.Location = new System.Drawing.Point(3, 0);
            this.labelPubReports.Name = "labelPubReports";
            this.labelPubReports.Size = new System.Drawing.Size(335, 33);
            this.labelPubReports.TabIndex = 3;
            this.labelPubReports.Text = "PubReports";
            this.labelPubReports.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelSpam
            // 
            this.panelSpam.Controls.Add(this.wbSpam);
            this.panelSpam.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSpam.Location = new System.Drawing.Point(0, 403);
            this.panelSpam.MaximumSize = new System.Drawing.Size(0, 420);
            this.panelSpam.Name = "panelSpam";
            this.panelSpam.Size = new System.Drawing.Size(722, 130);
            this.panelSpam.TabIndex = 1;
            // 
            // wbSpam
            // 
            this.wbSpam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbSpam.IsWebBrowserContextMenuEnabled = false;
            this.wbSpam.Location = new System.Drawing.Point(0, 0);
            this.wbSpam.MaximumSize = new System.Drawing.Size(0, 420);
            this.wbSpam.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbSpam.Name = "wbSpam";
            this.wbSpam.ScrollBarsEnabled = false;
            this.wbSpam.Size = new System.Drawing.Size(722, 130);
            this.wbSpam.TabIndex = 2;
            this.wbSpam.Url = new System.Uri("", System.UriKind.Relative);
            this.wbSpam.WebBrowserShortcutsEnabled = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolButtonConnect,
            this.toolButtonBack,
            this.toolStripSeparator1,
            this.toolButtonRefresh,
            this.toolButtonFilters,
            this.toolStripSeparator2,
            this.toolButtonEdit,
            this.toolButtonSave,
            this.toolStripSeparator3,
            this.toolButtonExport});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(635, 39);
            this.toolStrip1.TabIndex = 1;
            // 
            // toolButtonConnect
            // 
            this.toolButtonConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolButtonConnect.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonConnect.Image")));
            this.toolButtonConnect.Name = "toolButtonConnect";
            this.toolButtonConnect.Size = new System.Drawing.Size(36, 36);
            this.toolButtonConnect.Text = "Подключение";
            this.toolButtonConnect.ToolTipText = "Сменить подключение";
            this.toolButtonConnect.Click += new System.EventHandler(this.toolButtonConnect_Click);
            // 
            // toolButtonBack
            // 
            this.toolButtonBack.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonBack.Image")));
            this.toolButtonBack.Name = "toolButtonBack";
            this.toolButtonBack.Size = new System.Drawing.Size(75, 36);
            this.toolButtonBack.Text = "Назад";
            this.toolButtonBack.ToolTipText = "Вернуться к списку отчетов";
            this.toolButtonBack.Click += new System.EventHandler(this.toolButtonBack_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 39);
            // 
            // toolButtonRefresh
            // 
            this.toolButtonRefresh.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonRefresh.Image")));
            this.toolButtonRefresh.Name = "toolButtonRefresh";
            this.toolButtonRefresh.Size = new System.Drawing.Size(97, 36);
            this.toolButtonRefresh.Text = "Обновить";
            this.toolButtonRefresh.ToolTipText = "Обновить данные";
            this.toolButtonRefresh.Click += new System.EventHandler(this.toolButtonRefresh_Click);
            // 
            // toolButtonFilters
            // 
            this.toolButtonFilters.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonFilters.Image")));
            this.toolButtonFilters.Name = "toolButtonFilters";
            this.toolButtonFilters.Size = new System.Drawing.Size(102, 36);
            this.toolButtonFilters.Text = "Фильтры";
            this.toolButtonFilters.ToolTipText = "Список фильтров отчета";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
            // 
            // toolButtonEdit
            // 
            this.toolButtonEdit.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonEdit.Image")));
            this.toolButtonEdit.Name = "toolButtonEdit";
            this.toolButtonEdit.Size = new System.Drawing.Size(97, 36);
            this.toolButtonEdit.Text = "Изменить";
            this.toolButtonEdit.ToolTipText = "Изменить отчет";
            this.toolButtonEdit.Click += new System.EventHandler(this.toolButtonEdit_Click);
            // 
            // toolButtonSave
            // 
            this.toolButtonSave.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonSave.Image")));
            this.toolButtonSave.Name = "toolButtonSave";
            this.toolButtonSave.Size = new System.Drawing.Size(101, 36);
            this.toolButtonSave.Text = "Сохранить";
            this.toolButtonSave.ToolTipText = "Сохранить отчет";
            this.toolButtonSave.Click += new System.EventHandler(this.toolButtonSave_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 39);
            // 
            // toolButtonExport
            // 
            this.toolButtonExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemExportXLS,
            this.menuItemExportXLS2003,
            this.menuItemExportDBF,
            this.menuItemExportXML,
            this.menuItemExportCSV});
            this.toolButtonExport.Image = ((System.Drawing.Image)(resources.GetObject("toolButtonExport.Image")));
            this.toolButtonExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolButtonExport.Name = "toolButtonExport";
            this.toolButtonExport.Size = new System.Drawing.Size(97, 36);
            this.toolButtonExport.Text = "Экспорт";
            this.toolButtonExport.ToolTipText = "Экспортировать данные";
            // 
            // menuItemExportXLS
            // 
            this.menuItemExportXLS.Name = "menuItemExportXLS";
            this.menuItemExportXLS.Size = new System.Drawing.Size(184, 22);
            this.menuItemExportXLS.Text = "Экспорт в Excel";
            this.menuItemExportXLS.Click += new System.EventHandler(this.menuItemExportXLS_Click);
            // 
            // menuItemExportXLS2003
            // 
            this.menuItemExportXLS2003.Name = "menuItemExportXLS2003";
            this.menuItemExportXLS2003.Size = new System.Drawing.Size(184, 22);
            this.menuItemExportXLS2003.Text = "Экспорт в Excel 2003";
            this.menuItemExportXLS2003.Click += new System.EventHandler(this.menuItemExportXLS2003_Click);
            // 
            // menuItemExportDBF
            // 
            this.menuItemExportDBF.Name = "menuItemExportDBF";
            this.menuItemExportDBF.Size = new System.Drawing.Size(184, 22);
            this.menuItemExportDBF.Text = "Экспорт в DBF";
            this.menuItemExportDBF.Visible = false;
            this.menuItemExportDBF.Click += new System.EventHandler(this.menuItemExportDBF_Click);
            // 
            // menuItemExportXML
            // 
            this.menuItemExportXML.Name = "menuItemExportXML";
            this.menuItemExportXML.Size = new System.Drawing.Size(184, 22);
            this.menuItemExportXML.Text = "Экcпорт в XML";
            this.menuItemExportXML.Click += new System.EventHandler(this.menuItemExportXML_Click);
            // 
            // menuItemExportCSV
            // 
            this.menuItemExportCSV.Name = "menuItemExportCSV";
            this.menuItemExportCSV.Size = new System.Drawing.Size(184, 22);
            this.menuItemExportCSV.Text = "Экспорт в CSV";
            this.menuItemExportCSV.Click += new System.EventHandler(this.menuItemExportCSV_Click);
            // 
            // imageList16
            // 
            this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
            this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16.Images.SetKeyName(0, "delete");
            // 
            // imageListVista32
            // 
            this.imageListVista32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListVista32.ImageStream")));
            this.imageListVista32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListVista32.Images.SetKeyName(0, "connect");
            this.imageListVista32.Images.SetKeyName(1, "back");
            this.imageListVista32.Images.SetKeyName(2, "refresh");
            this.imageListVista32.Images.SetKeyName(3, "обновить2");
            this.imageListVista32.Images.SetKeyName(4, "filter");
            this.imageListVista32.Images.SetKeyName(5, "edit");
            this.imageListVista32.Images.SetKeyName(6, "save");
            this.imageListVista32.Images.SetKeyName(7, "настройки");
            this.imageListVista32.Images.SetKeyName(8, "export");
            // 
            // imageListMetro32
            // 
            this.imageListMetro32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMetro32.ImageStream")));
            this.imageListMetro32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListMetro32.Images.SetKeyName(0, "connect");
            this.imageListMetro32.Images.SetKeyName(1, "back");
            this.imageListMetro32.Images.SetKeyName(2, "refresh");
            this.imageListMetro32.Images.SetKeyName(3, "filter");
            this.imageListMetro32.Images.SetKeyName(4, "edit");
            this.imageListMetro32.Images.SetKeyName(5, "save");
            this.imageListMetro32.Images.SetKeyName(6, "export");
            // 
            // timerConnect
            // 
            this.timerConnect.Tick += new System.EventHandler(this.timerConnect_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(984, 712);
            this.Controls.Add(this.toolStripContainer1);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Text = "Смарт";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panelReport.ResumeLayout(false);
            this.panelReportTitle.ResumeLayout(false);
            this.panelReportTitle.PerformLayout();
            this.panelStartup.ResumeLayout(false);
            this.panelMainInfo.ResumeLayout(false);
            this.panelReportList.ResumeLayout(false);
            this.tableLayoutReports.ResumeLayout(false);
            this.tableLayoutReports.PerformLayout();
            this.panelSpam.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolButtonRefresh;
        private System.Windows.Forms.ImageList imageList16;
        private System.Windows.Forms.ToolStripButton toolButtonEdit;
        private System.Windows.Forms.ToolStripButton toolButtonSave;
        private System.Windows.Forms.Panel panelStartup;
        private System.Windows.Forms.Panel panelReport;
        private System.Windows.Forms.Panel panelReportTitle;
        private System.Windows.Forms.Panel panelReportList;
        private System.Windows.Forms.FlowLayoutPanel flowStdReports;
        private System.Windows.Forms.TableLayoutPanel tableLayoutReports;
        private System.Windows.Forms.FlowLayoutPanel flowUsrReports;
        private System.Windows.Forms.Label labelMyReports;
        private System.Windows.Forms.Label labelPubReports;
        private System.Windows.Forms.ImageList imageListVista32;
        private System.Windows.Forms.ToolStripButton toolButtonConnect;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton toolButtonFilters;
        private System.Windows.Forms.Panel panelReportFilters;
        private System.Windows.Forms.ToolStripButton toolButtonBack;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.Panel panelReportGrid;
        private System.Windows.Forms.Label labelReportTitle;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ImageList imageListMetro32;
        private System.Windows.Forms.SaveFileDialog saveExportDialog;
        private System.Windows.Forms.ToolStripDropDownButton toolButtonExport;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportXLS;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportDBF;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportXML;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportCSV;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusAppVer;
        private System.Windows.Forms.ToolStripStatusLabel statusServer;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripStatusLabel statusReportSize;
        private System.Windows.Forms.ToolStripStatusLabel statusLogin;
        private System.Windows.Forms.Panel panelMainInfo;
        private System.Windows.Forms.WebBrowser wbSpam;
        private System.Windows.Forms.Panel panelSpam;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportXLS2003;
        private System.Windows.Forms.Timer timerConnect;
    }
}
