/*
 * Shows a fixed-size modal dialog with the product name in bold and the version of the executing
 * assembly, closed by a single OK button. ExecuteDlg builds the form, shows it modally over the
 * owner and disposes it once it closes.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Окно "О программе"
	/// </summary>
	class AboutForm : Form
	{
		internal readonly Label labelProduct = new Label();
		internal readonly Label labelVersion = new Label();

		internal AboutForm()
		{
			this.Text = "О программе";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(320, 120);

			labelProduct.Text = Application.ProductName;
			labelProduct.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
			labelProduct.SetBounds(12, 12, 296, 24);
			labelVersion.Text = Messages.AboutFormVersion(Assembly.GetExecutingAssembly().GetName().Version);
			labelVersion.SetBounds(12, 44, 296, 20);
			Button buttonOk = new Button();
			buttonOk.Text = "OK";
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.SetBounds(233, 85, 75, 23);
			this.Controls.AddRange(new Control[] { labelProduct, labelVersion, buttonOk });
			this.AcceptButton = buttonOk;
			// OK is both the accept and the cancel button, so Enter, Esc and a click all close the
			// dialog with DialogResult.OK.
			this.CancelButton = buttonOk;
		}

		/// <summary>
		/// Показать окно "О программе"
		/// </summary>
		internal static void ExecuteDlg(IWin32Window owner)
		{
			using (AboutForm form = new AboutForm())
			{
				form.ShowDialog(owner);
			}
		}
	}
}
