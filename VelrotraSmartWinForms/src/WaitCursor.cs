/*
 * Shows the wait cursor with a process-wide nesting count: only the first Show saves and replaces
 * the cursor, and only the matching last Hide restores it.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	 public class WaitCursor : IDisposable
	 {
		private static Cursor p_Saved;
		private static int p_Visible = 0;
		private bool p_Shown;

		public WaitCursor()
			{
			Show();
			p_Shown = true;
			}

		public WaitCursor(bool show)
			{
			if(show)
				Show();
			p_Shown = show;
			}
		
		public void Dispose()
			{
			// Only an instance that showed the cursor hides it.
			if(p_Shown)
				Hide();
			}

		public static void Hide()
			{
			if(p_Visible > 0)
				{
				// A Hide with the count already at zero does nothing, so the count never goes
				// negative.
				if(--p_Visible == 0)
					Cursor.Current = p_Saved;
				}
			}
		
		public static void Show()
			{
			if(p_Visible++ == 0)
				{
				p_Saved = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				}
			}
		
		}
	}
