/*
 * Edits the server connection parameters in a modal dialog and returns them as a new
 * ConnectParams. The constructor lays out rows through AddRow, fills them from the given
 * parameters and keeps the stored password hash aside. Params reads the controls back, and the OK
 * handler runs CheckParams on that result, keeping the dialog open on the first error. ExecuteDlg
 * replaces the caller's parameters only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Диалог параметров подключения к серверу
	/// </summary>
	class ConnectToService : Form
	{
		internal readonly TextBox textServer = new TextBox();
		internal readonly NumericUpDown numPort = new NumericUpDown();
		internal readonly CheckBox checkSSL = new CheckBox();
		internal readonly TextBox textLogin = new TextBox();
		internal readonly TextBox textPassword = new TextBox();
		internal readonly RadioButton radioNoProxy = new RadioButton();
		internal readonly RadioButton radioIEProxy = new RadioButton();
		internal readonly RadioButton radioCustomProxy = new RadioButton();
		internal readonly TextBox textProxyAddress = new TextBox();
		internal readonly NumericUpDown numProxyPort = new NumericUpDown();
		internal readonly TextBox textProxyLogin = new TextBox();
		internal readonly TextBox textProxyPassword = new TextBox();
		private readonly GroupBox groupProxy = new GroupBox();

		/// <summary>
		/// Хеш пароля, с которым открыт диалог: остается, если пароль не введен заново
		/// </summary>
		private string p_PwdHash;

		internal ConnectToService(ConnectParams connParams)
		{
			this.Text = "Подключение к серверу";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;

			int top = 12;
			AddRow(this, "Сервер:", textServer, ref top);
			// Maximum must be raised before numPort.Value is assigned below, because NumericUpDown
			// rejects values above its default Maximum of 100, so a port such as 443 would throw.
			numPort.Maximum = 65535;
			AddRow(this, "Порт:", numPort, ref top);
			checkSSL.Text = "Защищенное соединение (SSL)";
			AddRow(this, "", checkSSL, ref top);
			AddRow(this, "Пользователь:", textLogin, ref top);
			textPassword.UseSystemPasswordChar = true;
			AddRow(this, "Пароль:", textPassword, ref top);

			groupProxy.Text = "Прокси сервер";
			// The group is 215 high: seven rows of 27 starting at 20 put the last control at
			// 182..205. top then advances 223, leaving an 8-pixel gap before the buttons.
			groupProxy.SetBounds(12, top, 356, 215);
			top += 223;
			this.Controls.Add(groupProxy);
			int proxyTop = 20;
			radioNoProxy.Text = "Не использовать";
			radioIEProxy.Text = "Настройки Internet Explorer";
			radioCustomProxy.Text = "Указанный прокси сервер";
			foreach (RadioButton radio in new RadioButton[] { radioNoProxy, radioIEProxy, radioCustomProxy })
			{
				radio.CheckedChanged += new EventHandler(this.radioProxy_CheckedChanged);
				AddRow(groupProxy, "", radio, ref proxyTop);
			}
			AddRow(groupProxy, "Адрес:", textProxyAddress, ref proxyTop);
			numProxyPort.Maximum = 65535;
			AddRow(groupProxy, "Порт:", numProxyPort, ref proxyTop);
			AddRow(groupProxy, "Пользователь:", textProxyLogin, ref proxyTop);
			textProxyPassword.UseSystemPasswordChar = true;
			AddRow(groupProxy, "Пароль:", textProxyPassword, ref proxyTop);

			Button buttonOk = new Button();
			buttonOk.Text = "OK";
			buttonOk.SetBounds(212, top, 75, 23);
			buttonOk.Click += new EventHandler(this.buttonOk_Click);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Отмена";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(293, top, 75, 23);
			this.Controls.Add(buttonOk);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOk;
			this.CancelButton = buttonCancel;
			// With five rows from 12, the group starts at 147, so top is 370 and the client height
			// is 405.
			this.ClientSize = new Size(380, top + 35);

			textServer.Text = connParams.ServerName;
			numPort.Value = connParams.ServerPort;
			checkSSL.Checked = connParams.UseSSL;
			textLogin.Text = connParams.Login;
			// The password box stays empty, so the stored hash is never shown; Params falls back
			// to it when nothing new is typed.
			p_PwdHash = connParams.PwdHash;
			ProxySettings proxy = connParams.ProxySett;
			radioNoProxy.Checked = proxy.Type == ProxyType.None;
			radioIEProxy.Checked = proxy.Type == ProxyType.IE;
			radioCustomProxy.Checked = proxy.Type == ProxyType.Custom;
			textProxyAddress.Text = proxy.Address;
			numProxyPort.Value = proxy.Port;
			textProxyLogin.Text = proxy.Login;
			// Unlike the server password, the proxy password is put back into its box as stored
			// and returned by Params as typed.
			textProxyPassword.Text = proxy.Password;
			// Called directly so that the enabled state of the proxy fields matches the loaded
			// type even when no radio button changed state and no event fired.
			radioProxy_CheckedChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A row with a caption gets a label at x 8 and the control at x 120, 220 wide. A row
		/// without one gets the control at x 8, 330 wide. Each row advances top by 27; for example,
		/// top 12 puts the label at y 15 and the control at y 12, and leaves top at 39.
		/// </summary>
		private static void AddRow(Control parent, string caption, Control control, ref int top)
		{
			if (caption != "")
			{
				Label label = new Label();
				label.Text = caption;
				label.SetBounds(8, top + 3, 110, 20);
				parent.Controls.Add(label);
			}
			control.SetBounds(caption != "" ? 120 : 8, top, caption != "" ? 220 : 330, 23);
			parent.Controls.Add(control);
			top += 27;
		}

		/// <summary>
		/// Параметры подключения, введенные в диалоге
		/// </summary>
		internal ConnectParams Params
		{
			get
			{
				// Custom takes precedence over IE; if no radio button is checked, the result is
				// None.
				ProxyType proxyType = radioCustomProxy.Checked ? ProxyType.Custom : radioIEProxy.Checked ? ProxyType.IE : ProxyType.None;
				ProxySettings proxy = new ProxySettings(proxyType, textProxyAddress.Text.Trim(), (int)numProxyPort.Value, textProxyLogin.Text, textProxyPassword.Text);
				// A typed password is replaced by its hash from GlobalFunctions.CalculateMD5Hash.
				// An empty box keeps the hash the dialog opened with.
				string pwdHash = textPassword.Text != "" ? GlobalFunctions.CalculateMD5Hash(textPassword.Text) : p_PwdHash;
				// The server name, the login and the proxy address are trimmed; the passwords are
				// kept as typed.
				return new ConnectParams(textLogin.Text.Trim(), pwdHash, textServer.Text.Trim(), (int)numPort.Value, checkSSL.Checked, proxy);
			}
		}

		/// <summary>
		/// Проверить параметры подключения
		/// </summary>
		/// <returns>
		/// Сообщение об ошибке, или null, если ошибок нет
		/// </returns>
		internal static string CheckParams(ConnectParams connParams)
		{
			// Checks stop at the first failure. The proxy address and port are checked only for a
			// custom proxy, where a port of 0 counts as not set.
			if (connParams.ServerName == "")
				return Messages.NoServerName;
			if (connParams.Login == "")
				return Messages.NoUserName;
			if (connParams.ProxySett.Type == ProxyType.Custom)
			{
				if (connParams.ProxySett.Address == "")
					return Messages.NoProxyAddress;
				if (connParams.ProxySett.Port == 0)
					return Messages.NoProxyPort;
			}
			return null;
		}

		private void radioProxy_CheckedChanged(object sender, EventArgs e)
		{
			// The four proxy fields can be edited only while a custom proxy is selected.
			textProxyAddress.Enabled = numProxyPort.Enabled = textProxyLogin.Enabled = textProxyPassword.Enabled = radioCustomProxy.Checked;
		}

		/// <summary>
		/// OK has no DialogResult of its own, so invalid input leaves the dialog open; setting
		/// DialogResult here closes it.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			string error = CheckParams(this.Params);
			if (error != null)
			{
				Messages.ShowError(this, error);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Показать диалог подключения
		/// </summary>
		/// <returns>
		/// true - если параметры введены, false - если диалог отменен
		/// </returns>
		internal static bool ExecuteDlg(IWin32Window owner, ref ConnectParams connParams)
		{
			// On cancel, connParams keeps the value the caller passed in.
			using (ConnectToService form = new ConnectToService(connParams))
			{
				if (form.ShowDialog(owner) != DialogResult.OK)
					return false;
				connParams = form.Params;
				return true;
			}
		}
	}
}
