using System.Collections.Generic;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Диалог сохранения личного отчета: под своим названием отчет перезаписывается, под новым
	/// сохраняется как новый отчет
	/// </summary>
	class SaveUsrReport : SavePubReport
	{
		private readonly string p_OwnTitle;

		internal SaveUsrReport(List<ReportInfo> reportList, string title) : base(reportList, title)
		{
			p_OwnTitle = title;
		}

		internal override string CheckTitle(string title)
		{
			return title == p_OwnTitle ? null : base.CheckTitle(title);
		}

		/// <summary>
		/// Запросить название для сохранения личного отчета
		/// </summary>
		/// <param name="invalidTitle">true - сохранить как новый отчет, false - перезаписать этот</param>
		/// <returns>
		/// true - если название введено, false - если сохранение отменено
		/// </returns>
		internal static bool ExecuteDlg(IWin32Window owner, List<ReportInfo> reportList, ref string title, ref bool invalidTitle)
		{
			using (SaveUsrReport form = new SaveUsrReport(reportList, title))
			{
				if (form.ShowDialog(owner) != DialogResult.OK)
					return false;
				invalidTitle = form.Title != title;
				title = form.Title;
				return true;
			}
		}
	}
}
