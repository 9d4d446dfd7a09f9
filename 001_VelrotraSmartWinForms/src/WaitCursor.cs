using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	 /// <summary>
	 /// Nested instances share one static count, so only the outermost Show saves the cursor and
	 /// only the last matching Hide restores it.
	 /// </summary>
	 public class WaitCursor : IDisposable
	 {
		private static Cursor p_Saved;
		private static int p_Visible = 0;

		public WaitCursor()
			{
			Show();
			}

		public WaitCursor(bool show)
			{
			if(show)
				Show();
			}
		
		public void Dispose()
			{
			Hide();
			}

		public static void Hide()
			{
			// Extra Hide calls are ignored, so the count never goes below zero.
			if(p_Visible > 0)
				{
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
