/*
 * Offers a newer program version with its description and, on Yes, downloads the setup file while
 * the dialog shows progress. DownloadFile asks the service for pieces of c_MaxBytes at the current
 * file offset until it reports no bytes left. It then compares the file's MD5 hash with the
 * server's and deletes the file on a mismatch or an error. The Yes handler runs this on the UI
 * thread inside a service session opened and ended around it, and it closes the dialog with OK
 * only after a verified download.
 */
using System;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Окно загрузки обновления программы
	/// </summary>
	class DownloadUpdate : Form
	{
		/// <summary>
		/// Размер одной порции файла: поток передается в base64, так что сообщение остается
		/// заметно меньше предела привязки в 200 КБ
		/// </summary>
		private const int c_MaxBytes = 100 * 1024;

		private readonly Label labelStatus = new Label();
		private readonly ProgressBar progressBar = new ProgressBar();
		private readonly Button buttonYes = new Button();
		private readonly Button buttonNo = new Button();
		private readonly SmartServiceAgent p_ServiceAgent;
		private readonly UpdateInfo p_Update;

		private DownloadUpdate(SmartServiceAgent serviceAgent, UpdateInfo update)
		{
			p_ServiceAgent = serviceAgent;
			p_Update = update;
			this.Text = "Обновление программы";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(400, 250);

			Label labelVersion = new Label();
			labelVersion.Text = "Доступна новая версия программы - " + update.Version;
			labelVersion.Font = new Font(this.Font, FontStyle.Bold);
			labelVersion.SetBounds(12, 12, 376, 20);
			TextBox textDescription = new TextBox();
			textDescription.Multiline = true;
			textDescription.ReadOnly = true;
			textDescription.ScrollBars = ScrollBars.Vertical;
			textDescription.Text = update.Description;
			textDescription.SetBounds(12, 36, 376, 110);
			labelStatus.Text = "Загрузить и установить обновление?";
			labelStatus.SetBounds(12, 154, 376, 20);
			progressBar.SetBounds(12, 178, 376, 20);
			buttonYes.Text = "Да";
			buttonYes.SetBounds(232, 215, 75, 23);
			buttonYes.Click += new EventHandler(this.buttonYes_Click);
			buttonNo.Text = "Нет";
			// No closes the dialog directly, while Yes has no DialogResult, so the download runs
			// in its click handler before the dialog closes.
			buttonNo.DialogResult = DialogResult.No;
			buttonNo.SetBounds(313, 215, 75, 23);
			this.Controls.AddRange(new Control[] { labelVersion, textDescription, labelStatus, progressBar, buttonYes, buttonNo });
			this.AcceptButton = buttonYes;
			this.CancelButton = buttonNo;
			this.ActiveControl = buttonYes;
		}

		/// <summary>
		/// Загрузить файл обновления порциями и сверить его хеш с хешем на сервере
		/// </summary>
		/// <param name="progress">Получает загруженный и полный размер файла</param>
		/// <returns>
		/// true - если файл загружен и хеш совпал; иначе файл удаляется
		/// </returns>
		internal static bool DownloadFile(ISmart service, UpdateInfo update, Action<long, long> progress)
		{
			string fileName = UpdateManager.GetSetupFileName(update);
			// The folder is created first so that FileStream can create the file. FileMode.Create
			// truncates any earlier file of the same name.
			Directory.CreateDirectory(UpdateManager.GetUpdatePath(update));
			bool loaded = false;
			try
			{
				using (FileStream file = new FileStream(fileName, FileMode.Create))
				{
					long moreData;
					do
					{
						Stream piece;
						// The file position serves as the offset, so each request continues where
						// the last piece was written. The do-while always makes at least one
						// request.
						service.DownloadUpdate(update.Version, file.Position, c_MaxBytes, out piece, out moreData);
						using (piece)
							piece.CopyTo(file);
						// total is the bytes received plus those still reported; for example,
						// 102400 written and 51200 left gives 102400 of 153600.
						progress(file.Position, file.Position + moreData);
					}
					while (moreData > 0);
					// The file is rewound so that the hash covers the whole file from its first
					// byte.
					file.Position = 0;
					loaded = String.Equals(GlobalFunctions.CalculateMD5Hash(file), service.GetUpdateMD5Hash(update.Version), StringComparison.OrdinalIgnoreCase);
				}
			}
			finally
			{
				// This also runs when an exception leaves the loop; the partial file is removed
				// and the exception still propagates.
				if (!loaded)
					File.Delete(fileName);
			}
			return loaded;
		}

		private void buttonYes_Click(object sender, EventArgs e)
		{
			// Both buttons are disabled because the download blocks the UI thread until it
			// finishes.
			buttonYes.Enabled = false;
			buttonNo.Enabled = false;
			bool loaded = false;
			try
			{
				using (new WaitCursor())
				{
					ISmart service = p_ServiceAgent.StartSession();
					try
					{
						loaded = DownloadFile(service, p_Update, delegate(long received, long total)
						{
							labelStatus.Text = Messages.DownloadProgress(received, total);
							// A total of 0 yields 100 instead of dividing by zero. Refresh
							// repaints at once because the message loop is not running during the
							// download.
							progressBar.Value = total > 0 ? (int)(received * 100 / total) : 100;
							this.Refresh();
						});
					}
					finally
					{
						// The session is ended even when the download throws.
						p_ServiceAgent.EndSession();
					}
				}
			}
			catch (Exception err) when (err is CommunicationException || err is TimeoutException || err is IOException)
			{
			}
			// Communication, timeout and IO errors are caught above and leave loaded false, so
			// they end in the error branch; other exceptions leave the handler.
			if (loaded)
			{
				Messages.ShowInfo(this, Messages.NewVersionAvailable(p_Update.Version));
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				Messages.ShowError(this, Messages.CantDownloadUpdate);
				this.DialogResult = DialogResult.No;
			}
		}

		/// <summary>
		/// Предложить загрузить обновление программы и загрузить его
		/// </summary>
		/// <returns>
		/// true - если файл установки загружен и проверен
		/// </returns>
		internal static bool ExecuteDlg(IWin32Window owner, SmartServiceAgent serviceAgent, UpdateInfo update)
		{
			using (DownloadUpdate form = new DownloadUpdate(serviceAgent, update))
			{
				return form.ShowDialog(owner) == DialogResult.OK;
			}
		}
	}
}
