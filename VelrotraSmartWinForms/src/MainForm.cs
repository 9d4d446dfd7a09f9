/*
 * Runs the main window of a report client. After the form is shown, a one-shot timer connects to
 * the report service and lists public and user reports as links. Opening a link loads the report
 * definition, its OLAP cube description and a data slice into a grid. Report state lives in the
 * p_Report* fields, and p_ReportInfo.Id equal to 0 marks the report list screen; UpdateButtons,
 * UpdateReportTitle and the refresh and edit paths all read these fields. Each service operation
 * is wrapped in a StartSession/EndSession pair, and errors go through HandleServiceException.
 * Values of AskAlways filters are kept for the session in p_ReportFilterSet; other filter values
 * and builder edits change the definition and mark it modified, so saving is offered before it is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using Velrotra.Smart;

namespace Velrotra.Smart.WinForms
{
    /// <summary>
    /// Главная форма
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public MainForm()
        {
            // InitializeComponent must run first, because every following line sets properties on
            // controls it creates.
            this.InitializeComponent();
            // Replaces the designer placeholder text of the public reports column heading.
            this.labelPubReports.Text = "Отчеты Северкон";
            this.Icon = Properties.Resources.smart;
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            this.statusAppVer.Text = String.Format("Версия {0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
            // Static fields are initialized before any instance constructor runs, so p_MaxSpamSize
            // already holds 425 here; CalcNewSpamHeight then sizes panelSpam from the current form
            // height.
            this.wbSpam.Height = p_MaxSpamSize;
            this.CalcNewSpamHeight();
        }

        /// <summary>
        /// Информация о пользователе
        /// </summary>
        public UserInfo UserInfo
        {
            get
            {
                return p_UserInfo;
            }
            set
            {
                // The setter reads fields of value right away, so value must not be null;
                // LoadReportList assigns it each time a report list is fetched.
                p_UserInfo = value;
                // The "Мои отчеты" heading is hidden for users restricted to static reports.
                this.labelMyReports.Visible = !p_UserInfo.StaticReports;
                // A null or empty InfoURL shows a blank page, so content loaded for an earlier
                // connection does not stay visible.
                if (!String.IsNullOrEmpty(p_UserInfo.InfoURL))
                {
                    this.wbSpam.Navigate(p_UserInfo.InfoURL);
                }
                else
                {
                    this.wbSpam.Navigate("about:blank");
                }
            }
        }

        //
        // Состояние приложения
        //

        /// <summary>
        /// Признак наличия соединения
        /// </summary>
        private bool p_Connected = false;

        /// <summary>
        /// Признак устаревания версии приложения
        /// </summary>
        private bool p_Obsolete = false;

        /// <summary>
        /// Соединение с сервером
        /// </summary>
        private SmartServiceAgent p_ServiceAgent;

        /// <summary>
        /// Информация о таблице
        /// </summary>
        private MDGridView p_Grid = new MDGridView();

        //
        // Состояние отчета
        //

        /// <summary>
        /// Ссылка на текущий отчет
        /// </summary>
        private MDReport p_Report;

        /// <summary>
        /// Информация об отчете
        /// </summary>
        private ReportInfo p_ReportInfo;

        /// <summary>
        /// Информация об OLAP-кубе
        /// </summary>
        private Cube p_ReportCube;

        /// <summary>
        /// Признак изменения содержимого отчета
        /// </summary>
        private bool p_ReportModified = false;

        /// <summary>
        /// Заголовки для члнов измерения в колонках
        /// </summary>
        private string[] p_ColTitles;

        /// <summary>
        /// Заголовки для членов измерения в строках
        /// </summary>
        private string[] p_RowTitles;

        /// <summary>
        /// Список доступных отчетов
        /// </summary>
        private List<ReportInfo> p_ReportList = new List<ReportInfo>();

        /// <summary>
        /// Набор значений фильтров данного отчета
        /// </summary>
        private FilterValueSet p_ReportFilterSet = new FilterValueSet();

        /// <summary>
        /// Признак того, что данные не обновлены после измения настроек отчета
        /// </summary>
        private bool p_NeedsRefresh = false;

        /// <summary>
        /// Информация о пользователе
        /// </summary>
        private UserInfo p_UserInfo;

        /// <summary>
        /// Сменить подключение
        /// </summary>
        /// <returns>
        /// true - при удачной смене, false - в противном случае
        /// </returns>
        private bool ChangeConnection()
        {
            // Starts from the saved parameters; because they are passed by ref, the user's edits
            // carry into the next dialog after a failed attempt.
            ConnectParams newConnParams = ClientConfig.ConnParams;
            // Repeats until the user cancels the dialog (false) or a connection succeeds; each
            // attempt builds its own agent.
            while (ConnectToService.ExecuteDlg(this, ref newConnParams))
            {
                SmartServiceAgent newAgent = new SmartServiceAgent(newConnParams);
                // Fetching the report list is the connection test. It opens a session, reads user
                // info and the list, shows a message on handled service errors and returns false.
                if (this.LoadReportList(newAgent))
                {
                    // The parameters are persisted only after a successful fetch, so a failed
                    // attempt never overwrites the saved configuration.
                    ClientConfig.ConnParams = newConnParams;
                    ClientConfig.SaveConf();
                    // The old agent is closed only once the new one has worked, so a failed
                    // attempt leaves the previous connection in place.
                    if (p_ServiceAgent != null)
                    {
                        p_ServiceAgent.Close();
                    }
                    this.p_ServiceAgent = newAgent;
                    return true;
                }
                else
                {
                    // A failed agent is closed before the dialog is shown again.
                    newAgent.Close();
                }
            }
            // Reached only when the user cancels the connection dialog.
            return false ;
        }

        /// <summary>
        /// Проверить связь с сервером, не запрашивая пользовательских данных, если возможно
        /// </summary>
        /// <returns>
        /// true - связь имеется, false - в противном случае
        /// </returns>
        private bool CheckConnected()
        {
            // Once p_Connected is true, this method returns at once without contacting the server.
            if (!this.p_Connected)
            {
                // A silent attempt is made only when both a login and a server name are stored;
                // otherwise the connection dialog opens directly.
                if (!String.IsNullOrEmpty(p_ServiceAgent.ConnParams.Login) && !String.IsNullOrEmpty(p_ServiceAgent.ConnParams.ServerName))
                {
                    this.p_Connected = this.LoadReportList(p_ServiceAgent);
                }
                if (!this.p_Connected)
                {
                    // If the silent attempt failed, the user gets the connection dialog; false
                    // here means they cancelled it.
                    this.p_Connected = this.ChangeConnection();
                }
            }
            return this.p_Connected;
        }

        /// <summary>
        /// Проверить клиент на наличие обновлений
        /// </summary>
        /// <returns>
        /// true - если требуется завершить работу
        /// </returns>
        private bool CheckProgramUpdate()
        {
            try
            {
                // UpdateManager returns true when the program must close, and it sets p_Obsolete
                // through the out argument, which OpenReport checks.
                return UpdateManager.CheckProgramUpdate(this, this.p_ServiceAgent, out this.p_Obsolete);
            }
            catch (Exception err)
            {
                // A handled service error is reported and treated as "no need to exit", so the
                // application keeps running.
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Убедиться, что измененный отчет сохранен
        /// </summary>
        /// <returns>
        /// false - если сохранение отказано
        /// </returns>
        private bool CheckReportSaved()
        {
            // With no loaded definition or no unsaved changes there is nothing to ask, and callers
            // may proceed.
            if (this.p_Report == null || !p_ReportModified)
            {
                return true;
            }
            // Yes defers to the outcome of SaveReport, No discards the changes, and Cancel or any
            // other result returns false so the caller aborts.
            switch (MessageBox.Show(this, Messages.UnsavedReport, this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return this.SaveReport();
                case DialogResult.No:
                    return true;
                case DialogResult.Cancel:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Закрыть открытый отчет
        /// </summary>
        private void CloseReport()
        {
            // If the user cancels at the save prompt, the report stays open and nothing below
            // runs.
            if (!CheckReportSaved())
            {
                return ;
            }
            this.panelReport.Visible = false;
            this.panelStartup.Visible = true;
            this.statusReportSize.Visible = false;
            // Id 0 is the list-screen marker checked by UpdateButtons, RefreshForm, EditReport and
            // EditFilter.
            this.p_ReportInfo.Id = 0;
            this.p_Report = null;
            this.p_ReportCube = null;
            // The filter set is cleared rather than replaced, so the field stays non-null for the
            // code that reads it.
            this.p_ReportFilterSet.Clear();
            // Runs last because it reads the fields reset above.
            this.UpdateButtons();
        }

        /// <summary>
        /// Создать ссылку на отчет
        /// </summary>
        /// <param name="report">Информация об отчете</param>
        private void CreateReportLink(ReportInfo report)
        {
            // Public reports go to the left column and the user's own reports to the right one.
            FlowLayoutPanel flow = report.Public ? this.flowStdReports : this.flowUsrReports;
            Panel repPanel = new Panel();
            // Each entry is a Panel holding the link at index 0 and, for user reports, the delete
            // button at index 1; flowReports_Layout relies on this order.
            repPanel.Parent = flow;
            repPanel.Margin = new Padding(0, 3, 0, 3);
            LinkLabel repLink = new LinkLabel();
            repLink.AutoSize = false;
            repLink.Parent = repPanel;
            repLink.Text = report.Title;
            // ReportLinkClicked reads this ReportInfo back from Tag to know which report to open.
            repLink.Tag = report;
            repLink.TabStop = true;
            repLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ReportLinkClicked);
            Button delButton = null;
            // Only non-public reports get a delete button.
            if (!report.Public)
            {
                delButton = new Button();
                delButton.Cursor = Cursors.Hand;
                delButton.Parent = repPanel;
                delButton.ImageList = this.imageList16;
                delButton.ImageKey = "delete";
                delButton.FlatStyle = FlatStyle.Flat;
                delButton.FlatAppearance.BorderSize = 0;
                // Hover and pressed colours equal the normal background, so the flat button shows
                // only its icon and hand cursor, with no highlight.
                delButton.FlatAppearance.MouseOverBackColor = delButton.BackColor;
                delButton.FlatAppearance.MouseDownBackColor = delButton.BackColor;
                delButton.Size = new Size(16, 16);
                delButton.Tag = report;
                delButton.Click += new EventHandler(this.DeleteReportClicked);
            }
            // Sizes the new entry to the current width of its column.
            this.MeasureReportLink(flow, repLink, delButton);
        }

        /// <summary>
        /// Удалить сохраненный пользовательский отчет
        /// </summary>
        /// <param name="repInfo">Информация о сохраненном отчете</param>
        /// <returns>
        /// true - если удаление прошло успешно,
        /// false - в противном случае
        /// </returns>
        private bool DeleteReport(ReportInfo repInfo)
        {
            // Anything other than OK aborts without contacting the server.
            if (MessageBox.Show(this, Messages.DeleteReportQuery(repInfo.Title), this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return false;
            }
            try
            {
                using (new WaitCursor())
                {
                    // The session is ended in finally, so it closes even when the delete call
                    // throws.
                    ISmart service = this.p_ServiceAgent.StartSession();
                    try
                    {
                        service.DeleteReport(repInfo.Id);
                    }
                    finally
                    {
                        this.p_ServiceAgent.EndSession();
                    }
                }
            }
            catch (Exception err)
            {
                // Handled service errors are shown and reported as failure; any other exception is
                // rethrown.
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
            // The list is reloaded so the deleted entry disappears; the result of the reload is
            // ignored.
            this.LoadReportList(this.p_ServiceAgent);
            return true;
        }

        /// <summary>
        /// Ввести значение фильтра
        /// </summary>
        /// <param name="filter">Описание фильтра</param>
        /// <returns>
        ///  true - если ввод произведен,
        ///  false - если нет
        /// </returns>
        private bool EditFilter(MDReport.Filter filter)
        {
            // There is no filter to edit while the report list is showing.
            if (this.p_ReportInfo.Id == 0)
            {
                return false;
            }

            // получить описание иерархии, для которой вводится фильтр
            Cube.Hierarchy hier = p_ReportCube.FindHierarchy(filter.HierUniqueName);
            // A filter whose hierarchy is missing from the cube cannot be edited and is skipped
            // silently.
            if (hier == null)
            {
                return false;
            }

            try
            {
                FilterValue filterValue;
                // For AskAlways filters the value is kept only in p_ReportFilterSet for this
                // session; the definition is untouched, so the report is not marked modified.
                if (filter.AskAlways)
                {
                    // The editor starts from the value chosen earlier in this session, falling
                    // back to the value stored in the definition.
                    if (!p_ReportFilterSet.TryGetValue(filter.HierUniqueName, out filterValue))
                    {
                        filterValue = filter.Value;
                    }
                    if (FilterEditors.ExecuteDlg(this, this.p_ServiceAgent, hier, ref filterValue, this.UserInfo))
                    {
                        p_ReportFilterSet[filter.HierUniqueName] = filterValue;
                        // Data is not reloaded here. NeedsRefresh greys the grid text and adds
                        // "(требует обновления)" to the title until the user refreshes.
                        this.NeedsRefresh(true);
                        return true;
                    }
                }
                else
                {
                    // For other filters the new value is written into the definition, which marks
                    // the report modified so it will be offered for saving.
                    filterValue = filter.Value;
                    if (FilterEditors.ExecuteDlg(this, this.p_ServiceAgent, hier, ref filterValue, this.UserInfo))
                    {
                        filter.Value = filterValue;
                        this.NeedsRefresh(true);
                        this.ReportModified(true);
                        return true;
                    }
                }
            }
            catch (Exception err)
            {
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
            // Reached when the user cancels the filter dialog.
            return false;
        }

        /// <summary>
        /// Выполнить настройку параметров отчета
        /// </summary>
        /// <remarks>
        /// Если выбранный в данный момент отчет не изменен, производится редактирование текущего отчета,
        /// в противном случае - копии текущего отчета
        /// </remarks>
        /// <returns>
        ///  true - если было произведено изменение параметров отчета
        ///  false - если изменений не было
        /// </returns>
        private bool EditReport()
        {
            // Editing requires an open report.
            if (this.p_ReportInfo.Id == 0)
            {
                return false;
            }
            bool changed = false;
            try
            {
                // The definition may not be loaded yet; it is fetched in its own session before
                // the builder opens.
                if (this.p_Report == null )
                {
                    using (new WaitCursor())
                    {
                        ISmart service = this.p_ServiceAgent.StartSession();
                        try
                        {
                            service.LoadReport(this.p_ReportInfo.Id, out this.p_Report);
                        }
                        finally
                        {
                            this.p_ServiceAgent.EndSession();
                        }
                    }
                }
                // RepBuilder edits p_Report in place and may replace p_ReportFilterSet through
                // ref; its result says whether anything changed.
                changed = RepBuilder.ExecuteDlg(this, this.p_ServiceAgent, this.p_Report, ref this.p_ReportFilterSet, this.UserInfo);
            }
            catch (Exception err)
            {
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
            // When nothing changed, no flags are set and the report is not rerun.
            if (!changed)
            {
                return false;
            }
            // Order matters: the flags are set first, then the filters menu is rebuilt from the
            // edited definition. UpdateButtons follows the menu because the Filters button depends
            // on its item count. RefreshReport then sends p_ReportModified, now true, so the
            // edited definition goes with the request.
            this.NeedsRefresh(true);
            this.ReportModified(true); // надо спрашивать, хочет ли пользователь сохранить сделанные изменения
            this.UpdateReportFilters();
            this.UpdateButtons();
            this.RefreshReport();
            return true;
        }

        /// <summary>
        /// Выполнить выбранный отчет
        /// </summary>
        /// <param name="reportInfo">Информация об отчете</param>
        /// <param name="reportModified">Признак того, что требутеся скачать измененный отчет</param>
        /// <param name="reportCube">Cсылка на описание куба для отчета</param>
        /// <param name="report">Ссылка на текущее описание отчета</param>
        /// <param name="filterSet">Значения фильтров для отчета</param>
        /// <param name="data">Возвращаемые данные</param>
        /// <returns>
        ///  true - если отчет выполнен успешно,
        ///  false - в противном случае
        /// </returns>
        private bool ExecReport(ReportInfo reportInfo, bool reportModified, ref Cube reportCube, ref MDReport report, ref FilterValueSet filterSet, out DataSlice data)
        {
            // The out parameter must be assigned on every path, including the early returns.
            data = null;

            try
            {
                // service is non-null exactly while this method holds an open session; the finally
                // block ends a session only in that case.
                ISmart service = null;
                try
                {

                    // Only the missing pieces are fetched. OpenReport passes both as null;
                    // RefreshReport passes fields that are usually already filled.
                    if (report == null || reportCube == null)
                    {
                        using (new WaitCursor())
                        {
                            service = this.p_ServiceAgent.StartSession();
                            if (report == null)
                            {
                                service.LoadReport(reportInfo.Id, out report);
                                // A definition just loaded from the server matches the stored
                                // copy, so there is no need to send it with the request.
                                reportModified = false;
                            }
                            if (reportCube == null)
                            {
                                reportCube = service.FindCubeInfo(report.CubeName);
                            }
                        }
                        // service is cleared before EndSession, so the finally block does not end
                        // the same session a second time.
                        if (reportCube == null)
                        {
                            service = null;
                            this.p_ServiceAgent.EndSession();
                            Messages.ShowError(this, Messages.ReportCubeNotFound(report.CubeName), this.Text);
                            return false;
                        }
                    }
                    // Every AskAlways filter with a known hierarchy must end up with a value in
                    // filterSet, and every other filter must have none.
                    for (int i = 0; i < report.Filters.Count; i++)
                    {
                        MDReport.Filter filter = report.Filters[i];
                        Cube.Hierarchy unlistHier = reportCube.FindHierarchy(filter.HierUniqueName);
                        // вывод отсутствующих в отчете фильтров
                        if (unlistHier != null && filter.AskAlways)
                        {
                            // The set is created only when needed; it stays null when the report
                            // has no AskAlways filter with a known hierarchy, and SelectReport
                            // handles that case.
                            if (filterSet == null)
                            {
                                filterSet = new FilterValueSet();
                            }
                            // A value already present from an earlier run or from EditFilter is
                            // reused without prompting.
                            if (!filterSet.ContainsKey(unlistHier.UniqueName))
                            {
                                // The session is closed before the dialog, so none stays open
                                // while the user types; the dialog gets the agent itself, and a
                                // new session is opened afterwards.
                                if (service != null)
                                {
                                    service = null;
                                    this.p_ServiceAgent.EndSession();
                                }
                                FilterValue filterValue = filter.Value;
                                // Cancelling any filter dialog abandons the whole run; values
                                // already added for earlier filters stay in filterSet because it
                                // is passed by ref.
                                if (!FilterEditors.ExecuteDlg(this, this.p_ServiceAgent, unlistHier, ref filterValue, this.UserInfo))
                                {
                                    return false;
                                }
                                filterSet.Add(unlistHier.UniqueName, filterValue);
                            }
                        }
                        // A value left in the set for a filter that is no longer AskAlways is
                        // removed, so it is not sent with the request.
                        if (unlistHier != null && !filter.AskAlways && filterSet != null)
                        {
                            filterSet.Remove(unlistHier.UniqueName);
                        }
                    }
                    // Opens a session when none is open: either both pieces were already loaded,
                    // or a filter dialog closed the earlier session.
                    if (service == null)
                    {
                        service = this.p_ServiceAgent.StartSession();
                    }
                    // With unsaved edits, the full definition is sent with the request; otherwise
                    // null is passed, and only the report info and filter values go to the
                    // download.
                    if (reportModified)
                    {
                        return DownloadReport.Download(this, service, reportInfo, report, filterSet, out data);
                    }
                    else
                    {
                        return DownloadReport.Download(this, service, reportInfo, null, filterSet, out data);
                    }
                }
                finally
                {
                    // Runs on normal return and on exceptions alike, including those raised by the
                    // download.
                    if (service != null)
                    {
                        this.p_ServiceAgent.EndSession();
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions from any step, filter dialogs included, go through the same handling.
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Получить заголовки для координат оси
        /// </summary>
        /// <param name="axis">Ось</param>
        /// <param name="cube">Описание куба</param>
        /// <returns>Массив заголовков</returns>
        private string[] GetAxisTitles(MDReport.Axis axis, Cube cube)
        {
            // One title per axis scale, in axis order; an entry stays null when its scale is of
            // another type or is not found in the cube.
            string[] titles = new string[axis.Count];
            for (int i = 0; i < axis.Count; i++)
            {
                MDReport.AxisScale scale = axis[i];
                // Level scales take the caption of the matching cube level.
                if (scale is MDReport.AxisHierLevel)
                {
                    Cube.Level level = cube.FindLevel(scale.UniqueName);
                    if (level != null)
                    {
                        titles[i] = level.Caption;
                    }
                }
                // A separate if, not else-if: attribute scales take the caption of the matching
                // hierarchy.
                if (scale is MDReport.AxisAttribute)
                {
                    Cube.Hierarchy hier = cube.FindHierarchy(scale.UniqueName);
                    if (hier != null)
                    {
                        titles[i] = hier.Caption;
                    }
                }
            }
            return titles;
        }


        /// <summary>
        /// Обработать исключение, вызванное сбоем сервиса
        /// </summary>
        /// <param name="err">Описание исключения</param>
        /// <returns>
        ///  true - если исключение обработано
        ///  false - в противном случае
        /// </returns>
        private bool HandleServiceException(Exception err)
        {
            // In WCF, FaultException derives from CommunicationException, so it is tested first;
            // this shows the server's own message instead of the generic connection text.
            if (err is FaultException)
            {
                Messages.ShowError(this, err.Message, Messages.ServiceFault);
                return true;
            }

            if (err is CommunicationException)
            {
                Messages.ShowError(this, Messages.CantConnectToServer, Messages.CommunicationFault);
                return true;
            }

            // TimeoutException is not a CommunicationException, so it needs its own branch.
            if (err is TimeoutException)
            {
                Messages.ShowError(this, Messages.TimeOutExpired, Messages.CommunicationFault);
                return true;
            }

            // False tells the caller to rethrow the exception.
            return false;
        }

        /// <summary>
        /// Загрузить список отчетов
        /// </summary>
        /// <param name="usingConn">Объект соединения с сервером</param>
        /// <returns>
        /// true - в случае, если получение списка отчетов произошло успешно,
        /// false - в противном случае
        /// </returns>
        private bool LoadReportList(SmartServiceAgent usingConn)
        {
            // Assigned only inside the try; the catch either returns or rethrows, so repList is
            // definitely set below.
            ReportInfo[] repList;
            try
            {
                using (new WaitCursor())
                {
                    ISmart service = usingConn.StartSession();
                    try
                    {
                        // UserInfo comes from the connection object; the setter updates the "my
                        // reports" heading and navigates wbSpam.
                        this.UserInfo = usingConn.UserInfo;
                        repList = service.ReportList();
                    }
                    finally
                    {
                        usingConn.EndSession();
                    }
                }
            }
            catch (Exception err)
            {
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
            this.statusServer.Text = string.Format("{0}://{1}:{2}", usingConn.ConnParams.UseSSL ? "https" : "http", usingConn.ConnParams.ServerName, usingConn.ConnParams.ServerPort);
            this.statusServer.Visible = true;
            this.statusLogin.Text = usingConn.ConnParams.Login;
            this.statusLogin.Visible = true;

            // The list and both link panels are rebuilt from scratch, so entries from an earlier
            // connection do not remain. The old panels are disposed with their links and buttons.
            this.p_ReportList.Clear();
            this.p_ReportList.AddRange(repList);
            // Disposing a control removes it from its parent's collection, so index 0 always
            // refers to the next remaining entry.
            while (this.flowStdReports.Controls.Count > 0)
                this.flowStdReports.Controls[0].Dispose();
            while (this.flowUsrReports.Controls.Count > 0)
                this.flowUsrReports.Controls[0].Dispose();
            this.flowStdReports.Controls.Clear();
            this.flowUsrReports.Controls.Clear();
            // Each ReportInfo becomes a link in the column chosen by its Public flag.
            foreach (ReportInfo rep in repList)
            {
                this.CreateReportLink(rep);
            }
            return true;
        }

        /// <summary>
        /// Загрузка формы
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы типа EventArgs</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The startup panel fills the content area instead of the fixed position it has in the
            // designer.
            this.panelStartup.Dock = DockStyle.Fill;
            this.panelReport.Visible = false;
            // The tool strip uses imageListMetro32; each ImageKey below must match a key name set
            // on that list in the designer, or the button shows no image from the list.
            this.toolStrip1.ImageList = this.imageListMetro32;
            this.toolButtonRefresh.ImageKey = "refresh";
            this.toolButtonEdit.ImageKey = "edit";
            this.toolButtonSave.ImageKey = "save";
            this.toolButtonExport.ImageKey = "export";
            this.toolButtonConnect.ImageKey = "connect";
            this.toolButtonBack.ImageKey = "back";
            this.toolButtonFilters.ImageKey = "filter";
        }

        /// <summary>
        /// Событие Shown
        /// </summary>
        /// <param name="sender">
        ///  Отправитель события
        /// </param>
        /// <param name="e">
        ///  Аргументы события типа EventArgs
        /// </param>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Sets the list-screen state before connecting; with p_Connected still false,
            // UpdateButtons disables Connect and Refresh.
            this.p_ReportInfo.Id = 0;
            this.UpdateButtons();
            // The agent is built from the saved parameters, but nothing contacts the server until
            // the timer ticks, so the window appears before any dialog or wait cursor.
            this.p_ServiceAgent = new SmartServiceAgent(ClientConfig.ConnParams);
            // No interval is set in the designer, so the Windows Forms timer default of 100 ms
            // applies.
            this.timerConnect.Enabled = true;
        }

        /// <summary>
        /// Событие FormClosing
        /// </summary>
        /// <param name="sender">
        ///  Отправитель события
        /// </param>
        /// <param name="e">
        ///  Аргументы события типа FormClosingEventArgs
        /// </param>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled when the user picks Cancel at the save prompt or the save does
            // not complete.
            if (!this.CheckReportSaved())
            {
                e.Cancel = true;
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The agent is still null if the form closes before Shown has run.
            if (this.p_ServiceAgent != null)
            {
                this.p_ServiceAgent.Close();
            }
        }

        /// <summary>
        /// Разместить ссылку отчета в панели
        /// </summary>
        /// <param name="flow">Панель</param>
        /// <param name="link">Ссылка на отчет</param>
        /// <param name="button">Кнопка удаления (если есть)</param>
        private void MeasureReportLink(FlowLayoutPanel flow, LinkLabel link, Button button)
        {
            // buttonMargin is zero, so it adds nothing to the widths and heights below.
            Size buttonMargin = new Size(0, 0);
            Panel panel = (Panel)link.Parent;
            // Example: a column with client width 335 and a panel margin of 0 left and right gives
            // panelWidth 335; with a 16 px delete button, linkMaxWidth is 319.
            int panelWidth = flow.ClientSize.Width - panel.Margin.Horizontal;
            int panelHeight = 0;
            int buttonWidth = button != null ? button.Width : 0;
            int buttonHeight = button != null ? button.Height : 0;
            int linkMaxWidth = panelWidth - buttonWidth - buttonMargin.Width;
            using (Graphics graph = link.CreateGraphics())
            using (Font linkFont = new Font(link.Font, FontStyle.Underline))
            {
                Size textSize;
                TextFormatFlags textFlags = TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;
                // The title is measured with an underlined variant of the link font, wrapped at
                // word breaks within the maximum width and with unbounded height, so the result
                // height covers every wrapped line.
                textSize = TextRenderer.MeasureText(link.Text, linkFont, new Size(linkMaxWidth, int.MaxValue), textFlags);
                if (textSize.Width > linkMaxWidth)
                {
                    textSize.Width = linkMaxWidth;
                }
                // The link takes all the width left of the button, 335 - 16 = 319 in the example,
                // and is as tall as the wrapped text.
                link.Size = new Size(panelWidth - buttonWidth, textSize.Height + buttonMargin.Height);
            }
            // The panel is as tall as its taller child; for example, a two-line link of height 34
            // beside a 16 px button gives 34.
            panelHeight = link.Height > buttonHeight ? link.Height : buttonHeight;
            panel.Size = new Size(panelWidth, panelHeight);
            // Children are centred vertically with integer division: a panel of 34 and a button of
            // 16 put the button at y = 9, while the taller link sits at 0.
            link.Location = new Point(0, panel.Height > link.Height ? (panel.Height - link.Height) / 2 : 0);
            if (button != null)
            {
                // The button is pinned to the right edge, at x = 335 - 16 = 319 in the example.
                button.Location = new Point(panelWidth - button.Width, panel.Height > button.Height ? (panel.Height - button.Height) / 2 : 0);
            }
        }

        /// <summary>
        /// Установить признак необходимости обновления данных
        /// </summary>
        /// <param name="needs">
        ///  Новое значение
        /// </param>
        private void NeedsRefresh(bool needs)
        {
            // UpdateReportTitle reads this flag; RefreshReport and ShowReportData clear it.
            this.p_NeedsRefresh = needs;
            if (needs)
            {
                // Silver grid text marks the shown data as stale.
                this.p_Grid.DefaultCellStyle.ForeColor = Color.Silver;
            }
            else
            {
                this.p_Grid.DefaultCellStyle.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
            }
            // UpdateReportTitle dereferences p_Report, so this must be called only while a report
            // is open.
            this.UpdateReportTitle();
        }

        /// <summary>
        /// Открыть отчет
        /// </summary>
        /// <param name="reportInfo">Информация об открываемом отчете</param>
        /// <returns>
        ///  true - если отчет был открыт,
        ///  false - если не был
        /// </returns>
        private bool OpenReport(ReportInfo reportInfo)
        {
            // An obsolete client never opens a report: answering Yes runs the update check, and
            // the application exits if the check requires it; otherwise false is returned.
            if (this.p_Obsolete)
            {
                DialogResult dlgRes = MessageBox.Show(this, Messages.InstallUpdateToContinue, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dlgRes == DialogResult.Yes && this.CheckProgramUpdate())
                {
                    Application.Exit();
                }
                return false;
            }
            DataSlice data;
            // The locals start null, so ExecReport loads both the definition and the cube; passing
            // false runs the stored definition.
            MDReport report = null;
            FilterValueSet filterSet = null;
            Cube reportCube = null;
            // On failure or a cancelled filter dialog, nothing has touched the form's state,
            // because all results went into locals.
            if (!this.ExecReport(reportInfo, false, ref reportCube, ref report, ref filterSet, out data))
            {
                return false;
            }
            // SelectReport must come first because ShowReportData reads p_Report and p_ReportCube.
            this.SelectReport(reportInfo, report, reportCube, filterSet);
            this.ShowReportData(data);
            return true;
        }

        /// <summary>
        /// Обновить содержимое формы
        /// </summary>
        private void RefreshForm()
        {
            // On the list screen, F5 or Refresh reloads the report list; otherwise the open report
            // is rerun.
            if (this.p_ReportInfo.Id == 0)
            {
                this.LoadReportList(this.p_ServiceAgent);
                return;
            }
            this.RefreshReport();
        }

        /// <summary>
        /// Обновить данные отчета
        /// </summary>
        /// <returns>
        /// false - если выполнение не удалось
        /// </returns>
        private bool RefreshReport()
        {
            DataSlice data;
            // The fields are passed by ref, so ExecReport fills in a missing cube or definition
            // and updates the filter set in place.
            if (!this.ExecReport(this.p_ReportInfo, this.p_ReportModified, ref this.p_ReportCube, ref this.p_Report, ref this.p_ReportFilterSet, out data))
            {
                // On failure, the needs-refresh flag stays set and the grid keeps its old data.
                return false;
            }
            this.ShowReportData(data);
            this.NeedsRefresh(false);
            return true;
        }

        /// <summary>
        /// Установить признак изменения содержимого отчета
        /// </summary>
        /// <param name="modified">
        ///  Новое значение
        /// </param>
        private void ReportModified(bool modified)
        {
            // UpdateButtons enables or disables Save from this flag, and the title gains
            // "(изменен)" unless the needs-refresh marker takes priority.
            this.p_ReportModified = modified;
            this.UpdateButtons();
            this.UpdateReportTitle();
        }

        /// <summary>
        /// Сохранить отчет
        /// </summary>
        /// <returns>
        /// false - если сохранение не удалось или отказано
        /// </returns>
        private bool SaveReport()
        {
            // Nothing to save counts as success, so CheckReportSaved lets the caller proceed.
            if (this.p_Report == null || !p_ReportModified)
            {
                return true;
            }
            string title;
            try
            {
                // The title is passed by ref to the save dialogs, which may change it; the
                // definition's title is updated only when a new copy is written.
                title = this.p_Report.Title;
                bool invalidTitle = false;
                bool dlgRes;
                // Saving a public report always creates a new user report, so invalidTitle is
                // forced to true.
                if (this.p_ReportInfo.Public)
                {
                    dlgRes = SavePubReport.ExecuteDlg(this, p_ReportList, ref title);
                    invalidTitle = true;
                }
                else
                {
                    // For a user report, the dialog sets invalidTitle to choose between creating a
                    // new report and overwriting the current Id.
                    dlgRes = SaveUsrReport.ExecuteDlg(this, p_ReportList, ref title, ref invalidTitle);
                }
                if (dlgRes)
                {
                    using (new WaitCursor())
                    {
                        ISmart service = this.p_ServiceAgent.StartSession();
                        try
                        {
                            if (invalidTitle)
                            {
                                this.p_Report.Title = title;
                                // Id 0 requests a new report; the returned Id becomes the current
                                // report's Id, and the current info switches to a non-public copy
                                // with the new title.
                                this.p_ReportInfo.Id = service.SaveReport(0, this.p_Report);
                                this.p_ReportInfo.Public = false;
                                this.p_ReportInfo.Title = title;
                                this.p_ReportList.Add(this.p_ReportInfo);
                            }
                            else
                            {
                                // Overwrites the stored report under its current Id.
                                service.SaveReport(this.p_ReportInfo.Id, this.p_Report);
                            }
                        }
                        finally
                        {
                            this.p_ServiceAgent.EndSession();
                        }
                    }
                    // The modified flag is cleared only after the server has accepted the save.
                    this.ReportModified(false);
                }
                // The list is reloaded whether or not the save happened; the result of the reload
                // is ignored.
                this.LoadReportList(this.p_ServiceAgent);
                // False means the dialog was cancelled, which CheckReportSaved passes on, so
                // closing or going back is aborted.
                return dlgRes;
            }
            catch (Exception err)
            {
                // Restores the definition's title from p_ReportInfo.Title, undoing a title set
                // just before a failed save.
                this.p_Report.Title = this.p_ReportInfo.Title;
                if (this.HandleServiceException(err))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Выбрать текущий отчет
        /// </summary>
        /// <param name="reportInfo">Информация об отчете</param>
        /// <param name="report">Ссылка на описание отчета</param>
        /// <param name="reportCube">Ссылка на описание OLAP-куба</param>
        /// <param name="reportFilterSet">Набор значений фильтров отчета</param>
        private void SelectReport(ReportInfo reportInfo, MDReport report, Cube reportCube, FilterValueSet reportFilterSet)
        {
            // p_ReportModified is reset because a report that has just been opened has no unsaved
            // edits.
            this.p_ReportInfo = reportInfo;
            this.p_Report = report;
            this.p_ReportCube = reportCube;
            this.p_ReportModified = false;
            // A null set, meaning no AskAlways filters, clears the existing set instead, so the
            // field stays non-null for UpdateReportTitle and EditFilter, which use it without a
            // check.
            if (reportFilterSet != null)
            {
                this.p_ReportFilterSet = reportFilterSet;
            }
            else
            {
                this.p_ReportFilterSet.Clear();
            }
            // Title and filters read the fields set above; UpdateButtons follows
            // UpdateReportFilters because the Filters button depends on the menu's item count.
            this.UpdateReportTitle();
            this.UpdateReportFilters();
            this.UpdateButtons();
            // Switches from the report list screen to the report screen.
            this.panelStartup.Visible = false;
            this.panelReport.Dock = DockStyle.Fill;
            this.panelReport.Visible = true;
        }

        /// <summary>
        /// Отобразить данные отчета
        /// </summary>
        /// <param name="slice">Данные о представлении отчета</param>
        private void ShowReportData(DataSlice slice)
        {
            // The column count includes the row-header columns: 5 data columns with a row axis of
            // rank 2 show "колонок: 7".
            this.statusReportSize.Text = String.Format("Строк: {0}; колонок: {1}", slice.Cells.RowCount, slice.Cells.ColCount + slice.RowAxis.Rank);
            this.statusReportSize.Visible = true;
            // The axis titles are kept in fields because the XML and XLS exports pass them along
            // with the grid data.
            this.p_ColTitles = this.GetAxisTitles(this.p_Report.ColAxis, this.p_ReportCube);
            this.p_RowTitles = this.GetAxisTitles(this.p_Report.RowAxis, this.p_ReportCube);
            // The shown data now matches the current settings, so the grid text returns to normal
            // colour.
            this.NeedsRefresh(false);
            this.p_Grid.ShowData(slice, this.p_ColTitles, this.p_RowTitles);
            // One grid instance is reused; it is placed into panelReportGrid each time data is
            // shown.
            this.p_Grid.Parent = this.panelReportGrid;
            this.p_Grid.Dock = DockStyle.Fill;
            // Moves keyboard focus to the grid.
            this.ActiveControl = this.p_Grid;
        }

        /// <summary>
        /// Создать файл для записи
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <param name="stream">Поток для записи</param>
        /// <returns>
        /// true - при успехе,
        /// false - при невозможности создания файла
        /// </returns>
        private bool TryCreateFile(string fileName, out Stream stream)
        {
            stream = null;
            try
            {
                // FileMode.Create overwrites an existing file; the caller owns the returned stream
                // and must dispose it.
                stream = new FileStream(fileName, FileMode.Create);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Access-denied and I/O errors show the same message and return false; other
                // exception types propagate to the caller.
                Messages.ShowError(this, Messages.CantWriteFile);
                return false;
            }
            catch (IOException)
            {
                Messages.ShowError(this, Messages.CantWriteFile);
                return false;
            }
        }

        /// <summary>
        /// Обновить видимость кнопок
        /// </summary>
        private void UpdateButtons()
        {
            // Before the first connection UserInfo is null, and the user is treated as not
            // restricted to static reports.
            bool staticReports = this.UserInfo != null ? this.UserInfo.StaticReports : false;
            // Connect is enabled only when connected and on the list screen; the first connection
            // is made by CheckConnected from the timer.
            this.toolButtonConnect.Enabled = this.p_Connected && this.p_ReportInfo.Id == 0;
            // Report-only buttons and separators are shown only while a report is open.
            this.toolButtonBack.Enabled = this.p_ReportInfo.Id != 0;
            this.toolButtonRefresh.Enabled = this.p_Connected;
            this.toolButtonFilters.Visible = this.p_ReportInfo.Id != 0;
            this.toolButtonEdit.Visible = this.p_ReportInfo.Id != 0;
            this.toolButtonSave.Visible = this.p_ReportInfo.Id != 0;
            this.toolButtonExport.Visible = this.p_ReportInfo.Id != 0;
            this.toolStripSeparator2.Visible = this.p_ReportInfo.Id != 0;
            this.toolStripSeparator3.Visible = this.p_ReportInfo.Id != 0;
            // Filters also needs at least one menu item, so UpdateReportFilters must run before
            // this.
            this.toolButtonFilters.Enabled = this.p_ReportInfo.Id != 0 && this.toolButtonFilters.DropDownItems.Count > 0;
            this.toolButtonEdit.Enabled = this.p_ReportInfo.Id != 0 && !staticReports;
            // Save requires a loaded definition with unsaved changes and a user who may edit
            // reports.
            this.toolButtonSave.Enabled = this.p_Report != null && this.p_ReportModified && !staticReports;
            this.toolButtonExport.Enabled = this.p_ReportInfo.Id != 0;
            // For restricted users, the Edit and Save tooltips explain why those buttons are
            // disabled.
            if (staticReports)
            {
                this.toolButtonEdit.ToolTipText = Messages.OnlyStaticReports;
                this.toolButtonSave.ToolTipText = toolButtonEdit.ToolTipText;
            }
        }

        /// <summary>
        /// Обновить меню фильтров
        /// </summary>
        private void UpdateReportFilters()
        {
            // The menu is rebuilt from scratch for the current definition.
            this.toolButtonFilters.DropDownItems.Clear();
            List<ToolStripItem> filterItems = new List<ToolStripItem>();
            for (int i = 0; i < this.p_Report.Filters.Count; i++)
            {
                MDReport.Filter filter = this.p_Report.Filters[i];
                // Requires both p_Report and p_ReportCube to be set.
                Cube.Hierarchy hier = this.p_ReportCube.FindHierarchy(filter.HierUniqueName);
                // Filters whose hierarchy is missing from the cube get no menu item, matching the
                // check in EditFilter.
                if (hier != null)
                {
                    ToolStripMenuItem fltItem = new ToolStripMenuItem(hier.Caption);
                    fltItem.Click += new EventHandler(this.ReportFilterClick);
                    // ReportFilterClick reads the filter back from Tag.
                    fltItem.Tag = filter;
                    filterItems.Add(fltItem);
                }
            }
            // The list is copied to an array because AddRange takes an array.
            ToolStripItem[] items = new ToolStripItem[filterItems.Count];
            filterItems.CopyTo(items);
            this.toolButtonFilters.DropDownItems.AddRange(items);
        }

        /// <summary>
        /// Обновить заголовок отчета
        /// </summary>
        private void UpdateReportTitle()
        {
            string suffix = "";
            // The first AskAlways filter whose session value is a PeriodFilter supplies the
            // suffix; later ones are ignored because of the break.
            foreach (MDReport.Filter filter in this.p_Report.Filters)
            {
                FilterValue filterValue;
                if (filter.AskAlways && p_ReportFilterSet.TryGetValue(filter.HierUniqueName, out filterValue))
                {
                    PeriodFilter periodFilter = filterValue as PeriodFilter;
                    if (periodFilter != null)
                    {
                        // Example: report "Sales" with a period value gives "Sales с <start> по
                        // <end>", both dates in the current culture's long date format.
                        suffix = string.Format(" с {0} по {1}", periodFilter.StartDate.ToLongDateString(), periodFilter.EndDate.ToLongDateString());
                        break;
                    }
                }
            }
            this.labelReportTitle.Text = this.p_ReportInfo.Title + suffix;
            // Only one marker is appended: needs-refresh takes priority over modified.
            if (this.p_NeedsRefresh)
            {
                this.labelReportTitle.Text = String.Format("{0} (требует обновления)", this.labelReportTitle.Text);
            }
            else if (this.p_ReportModified)
            {
                this.labelReportTitle.Text = String.Format("{0} (изменен)", this.labelReportTitle.Text);
            }
        }


        /// <summary>
        /// Upper limit for the height of panelSpam. With p_MinWorkAreaSize it decides when the
        /// panel shrinks: a form Height of 900 exceeds 775 and gets 425, while 712 gets 712 - 350 =
        /// 362.
        /// </summary>
        private static int p_MaxSpamSize = 425;
        /// <summary>
        /// Height reserved for the rest of the form when panelSpam has to shrink.
        /// </summary>
        private static int p_MinWorkAreaSize = 350;

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData matches F5 only without modifier keys; KeyPreview, set in the designer, lets
            // the form see the key before the focused control does, and Handled stops further
            // processing.
            if (e.KeyData == Keys.F5)
            {
                this.RefreshForm();
                e.Handled = true;
            }
        }

        private void toolButtonRefresh_Click(object sender, EventArgs e)
        {
            // Same action as the F5 key.
            this.RefreshForm();
        }

        private void toolButtonEdit_Click(object sender, EventArgs e)
        {
            // The result is ignored; EditReport shows its own error messages.
            this.EditReport();
        }

        private void toolButtonSave_Click(object sender, EventArgs e)
        {
            // The result is ignored; SaveReport shows its own error messages.
            this.SaveReport();
        }

        /// <summary>
        /// Событие панели с отчетами Layout
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void flowReports_Layout(object sender, LayoutEventArgs e)
        {
            // Both report columns share this handler; sender tells which one is being laid out.
            FlowLayoutPanel flow = (FlowLayoutPanel)sender;
            foreach (Control ctrl in flow.Controls)
            {
                // Every entry is re-measured so titles rewrap when the column width changes;
                // controls that do not match the panel-link layout are skipped.
                if (ctrl is Panel && ctrl.Controls.Count > 0 && ctrl.Controls[0] is LinkLabel)
                {
                    this.MeasureReportLink(flow, (LinkLabel)ctrl.Controls[0], ctrl.Controls.Count > 1 ? ctrl.Controls[1] as Button : null);
                }
            }
        }

        /// <summary>
        /// Ссылка на отчет
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Параметры события</param>
        private void ReportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel link = (LinkLabel)sender;
            // The Tag was set to the ReportInfo in CreateReportLink.
            this.OpenReport((ReportInfo)link.Tag);
        }

        /// <summary>
        /// Кнопка удаления пользовательского отчета
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void DeleteReportClicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // The Tag holds the ReportInfo of the user report this button belongs to.
            this.DeleteReport((ReportInfo)button.Tag);
        }

        /// <summary>
        /// Выбор фильтра из меню
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void ReportFilterClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // The Tag holds the filter set by UpdateReportFilters.
            this.EditFilter((MDReport.Filter)item.Tag);
        }

        private void toolButtonConnect_Click(object sender, EventArgs e)
        {
            // Short-circuit order: this works only on the list screen, the update check runs only
            // after a successful change, and the application exits only when the update requires
            // it; a cancelled dialog keeps the previous connection.
            if (this.p_ReportInfo.Id == 0 && this.ChangeConnection() && this.CheckProgramUpdate())
            {
                Application.Exit();
            }
        }

        private void toolButtonBack_Click(object sender, EventArgs e)
        {
            // The report stays open if the user cancels at the save prompt.
            this.CloseReport();
        }

        private void menuItemExportCSV_Click(object sender, EventArgs e)
        {
            // The shared save dialog is reconfigured each time; the default file name is the
            // report title plus the extension.
            this.saveExportDialog.FileName = this.p_ReportInfo.Title + ".csv";
            this.saveExportDialog.Filter = "CSV файлы|*.csv";
            this.saveExportDialog.Title = "Экспорт в CSV";
            Stream stream;
            // The file is created only after OK; when TryCreateFile fails it has already shown its
            // message.
            if (this.saveExportDialog.ShowDialog() == DialogResult.OK && this.TryCreateFile(this.saveExportDialog.FileName, out stream))
            {
                // The using block disposes the stream after the export, even if the export throws.
                using (stream)
                {
                    using (new WaitCursor())
                    {
                        // Exports whatever the grid currently holds, which is the last shown data
                        // even when a refresh is pending.
                        Exporter.ExportToCSV(this.p_Grid.Data, stream);
                    }
                }
            }
        }

        private void menuItemExportXML_Click(object sender, EventArgs e)
        {
            this.saveExportDialog.FileName = this.p_ReportInfo.Title + ".xml";
            this.saveExportDialog.Filter = "XML файлы|*.xml";
            this.saveExportDialog.Title = "Экспорт в XML";
            Stream stream;
            if (this.saveExportDialog.ShowDialog() == DialogResult.OK && this.TryCreateFile(this.saveExportDialog.FileName, out stream))
            {
                using (stream)
                {
                    using (new WaitCursor())
                    {
                        // The XML export also gets the axis titles computed by the last
                        // ShowReportData.
                        Exporter.ExportToXML(this.p_Grid.Data, this.p_ColTitles, this.p_RowTitles, stream);
                    }
                }
            }
        }

        private void menuItemExportXLS_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                // No file dialog is shown here; the last argument is false, while the Excel 2003
                // handler passes true.
                Exporter.ExportToXLS(this.p_Grid.Data, this.p_ColTitles, this.p_RowTitles, false);
            }
        }

        private void menuItemExportXLS2003_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                Exporter.ExportToXLS(this.p_Grid.Data, this.p_ColTitles, this.p_RowTitles, true);
            }
        }

        private void menuItemExportDBF_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Клик по краткой информации о версии программы
        /// </summary>
        /// <param name="sender">Отправитель событя</param>
        /// <param name="e">Аргументы события</param>
        private void statusAppVer_Click(object sender, EventArgs e)
        {
            // Clicking the version label in the status bar opens the about dialog.
            AboutForm.ExecuteDlg(this);
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Recomputed on every size change, so panelSpam tracks the window height while
            // dragging.
            this.CalcNewSpamHeight();
        }

        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Вычислить новую высоту панели с рекламой
        /// </summary>
        private void CalcNewSpamHeight()
        {
            // Example: a Height of 800 exceeds 350 + 425 = 775, so the panel gets its full 425.
            if (this.Height > p_MinWorkAreaSize + p_MaxSpamSize)
            {
                this.panelSpam.Height = p_MaxSpamSize;
            }
            else
            {
                // Otherwise the panel gets whatever exceeds the reserved work area: 712 - 350 =
                // 362.
                this.panelSpam.Height = this.Height - p_MinWorkAreaSize;
            }
        }

        /// <summary>
        /// Таймер установки соединения
        /// </summary>
        private void timerConnect_Tick(object sender, EventArgs e)
        {
            // Returns without doing anything if the timer was already disabled when this tick was
            // handled.
            if (!this.timerConnect.Enabled)
            {
                return;
            }
            // The timer is disabled before the checks, so connecting and the update check run only
            // once, even while their dialogs pump messages.
            this.timerConnect.Enabled = false;
            // The application exits when no connection is made because the dialog was cancelled,
            // or when the update check requires it; short-circuiting skips the update check when
            // not connected.
            if (!this.CheckConnected() || this.CheckProgramUpdate())
            {
                Application.Exit();
            }
            // p_Connected is now set, so Connect and Refresh become available.
            this.UpdateButtons();
        }
    }
}
