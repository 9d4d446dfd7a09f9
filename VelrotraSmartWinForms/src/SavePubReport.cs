using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Диалог сохранения общего отчета: он всегда сохраняется как новый личный отчет
	/// </summary>
	class SavePubReport : Form
	{
		internal readonly TextBox textTitle = new TextBox();
		internal readonly Button buttonOk = new Button();
		private readonly List<ReportInfo> p_ReportList;

		internal SavePubReport(List<ReportInfo> reportList, string title)
		{
			p_ReportList = reportList;
			this.Text = "Сохранить отчет";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(400, 90);
			Label labelTitle = new Label();
			labelTitle.Text = "Название отчета:";
			labelTitle.SetBounds(12, 12, 376, 20);
			textTitle.Text = title;
			textTitle.SetBounds(12, 32, 376, 23);
			buttonOk.Text = "OK";
			buttonOk.SetBounds(232, 60, 75, 23);
			buttonOk.Click += new EventHandler(this.buttonOk_Click);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Отмена";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(313, 60, 75, 23);
			this.Controls.AddRange(new Control[] { labelTitle, textTitle, buttonOk, buttonCancel });
			this.AcceptButton = buttonOk;
			this.CancelButton = buttonCancel;
		}

		/// <summary>
		/// Введенное название отчета
		/// </summary>
		internal string Title
		{
			get { return textTitle.Text.Trim(); }
		}

		/// <summary>
		/// Проверить название: оно не пустое и не занято другим отчетом из списка
		/// </summary>
		/// <returns>
		/// Сообщение об ошибке, или null, если под этим названием можно сохранить
		/// </returns>
		internal virtual string CheckTitle(string title)
		{
			if (title == "")
				return Messages.NoReportTitle;
			if (p_ReportList.Exists(report => report.Title == title))
				return Messages.ReportTitleExists;
			return null;
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			string error = CheckTitle(this.Title);
			if (error != null)
			{
				Messages.ShowError(this, error);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Запросить название для сохранения общего отчета
		/// </summary>
		/// <returns>
		/// true - если название введено, false - если сохранение отменено
		/// </returns>
		internal static bool ExecuteDlg(IWin32Window owner, List<ReportInfo> reportList, ref string title)
		{
			using (SavePubReport form = new SavePubReport(reportList, title))
			{
				if (form.ShowDialog(owner) != DialogResult.OK)
					return false;
				title = form.Title;
				return true;
			}
		}
	}
}
