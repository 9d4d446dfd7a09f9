using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Окно выполнения отчета на сервере и загрузки его данных
	/// </summary>
	class DownloadReport : Form
	{
		/// <summary>
		/// Размер одной порции данных: поток передается в base64, так что сообщение остается
		/// заметно меньше предела привязки в 200 КБ
		/// </summary>
		private const int c_MaxBytes = 100 * 1024;

		/// <summary>
		/// Сколько сервер ждет готовности очередной порции, мс
		/// </summary>
		private const int c_Timeout = 30000;

		private readonly Label labelStatus = new Label();
		private readonly ProgressBar progressBar = new ProgressBar();
		internal readonly Button buttonCancel = new Button();
		private readonly BackgroundWorker p_Worker = new BackgroundWorker();
		private Exception p_Error;
		private DataSlice p_Data;

		private DownloadReport(ISmart service, ReportInfo reportInfo, MDReport report, FilterValueSet filterSet)
		{
			this.Text = reportInfo.Title;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 100);
			labelStatus.SetBounds(12, 12, 336, 20);
			progressBar.SetBounds(12, 36, 336, 20);
			buttonCancel.Text = "Отмена";
			buttonCancel.SetBounds(273, 66, 75, 23);
			buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			this.Controls.AddRange(new Control[] { labelStatus, progressBar, buttonCancel });

			p_Worker.WorkerReportsProgress = true;
			p_Worker.WorkerSupportsCancellation = true;
			p_Worker.DoWork += delegate(object sender, DoWorkEventArgs e)
			{
				p_Data = Execute(service, reportInfo, report, filterSet);
			};
			p_Worker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
			{
				labelStatus.Text = (string)e.UserState;
				progressBar.Value = e.ProgressPercentage;
			};
			p_Worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
			{
				p_Error = e.Error;
				this.DialogResult = p_Data != null ? DialogResult.OK : DialogResult.Cancel;
			};
			this.Shown += delegate { p_Worker.RunWorkerAsync(); };
		}

		/// <summary>
		/// Выполняется в фоновом потоке: подготовка отчета, загрузка порциями, распаковка
		/// </summary>
		/// <returns>Данные отчета, или null, если загрузка отменена</returns>
		private DataSlice Execute(ISmart service, ReportInfo reportInfo, MDReport report, FilterValueSet filterSet)
		{
			int execId;
			p_Worker.ReportProgress(0, Messages.StatusPreparingReport);
			if (report != null)
				service.PrepareReport(report, filterSet, out execId);
			else
				service.PrepareReportId(reportInfo.Id, filterSet, out execId);
			MemoryStream packed = new MemoryStream();
			long moreData = 1;
			p_Worker.ReportProgress(0, Messages.StatusDownloading);
			while (moreData > 0 && !p_Worker.CancellationPending)
			{
				Stream piece;
				service.DownloadReport(execId, c_MaxBytes, c_Timeout, out piece, out moreData);
				using (piece)
					piece.CopyTo(packed);
				long total = packed.Length + moreData;
				p_Worker.ReportProgress(total > 0 ? (int)(packed.Length * 100 / total) : 100, Messages.DownloadProgress(packed.Length, total));
			}
			if (p_Worker.CancellationPending)
			{
				service.DiscardReport(execId);
				return null;
			}
			p_Worker.ReportProgress(100, Messages.StatusUnpacking);
			packed.Position = 0;
			DataSlice data = new DataSlice();
			using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Decompress))
				data.Load(deflate);
			return data;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			labelStatus.Text = Messages.StatusCancelling;
			buttonCancel.Enabled = false;
			p_Worker.CancelAsync();
		}

		/// <summary>
		/// Выполнить отчет на сервере и загрузить его данные
		/// </summary>
		/// <param name="owner">Родительское окно</param>
		/// <param name="service">Открытая сессия сервиса</param>
		/// <param name="reportInfo">Информация об отчете</param>
		/// <param name="report">Измененный отчет, или null - выполнить сохраненный на сервере отчет</param>
		/// <param name="filterSet">Значения фильтров, может быть null</param>
		/// <param name="data">Данные отчета, null при отмене</param>
		/// <returns>
		/// true - если данные загружены, false - если загрузка отменена
		/// </returns>
		internal static bool Download(IWin32Window owner, ISmart service, ReportInfo reportInfo, MDReport report, FilterValueSet filterSet, out DataSlice data)
		{
			using (DownloadReport form = new DownloadReport(service, reportInfo, report, filterSet))
			{
				form.ShowDialog(owner);
				// An error of the service is thrown again here, on the caller's thread, so the
				// caller's own handler deals with it.
				if (form.p_Error != null)
					ExceptionDispatchInfo.Capture(form.p_Error).Throw();
				data = form.p_Data;
				return data != null;
			}
		}
	}
}
