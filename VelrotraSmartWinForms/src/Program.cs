/*
 * Enables visual styles, makes GDI text rendering the default, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	static class Program
	{
		/// <summary>
		/// Точка входа программы
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
