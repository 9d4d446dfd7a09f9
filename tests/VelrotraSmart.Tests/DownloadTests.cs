/*
 * Runs the report and update downloads against TestSmart, a test service the tests set up with the
 * bytes to serve (Data), a PieceSize, an expected Hash, a Fault to throw or a BeforePiece hook.
 * Its Calls list is read back as text to check which service calls were made and in what order.
 * The report tests check the unpacked DataSlice against the sample, and the update test checks the
 * written file, the hash check and the command file that starts the install.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Velrotra.Smart.WinForms;
using Xunit;

namespace Velrotra.Smart.Tests
{
	public class DownloadTests
	{
		/// <summary>
		/// The deflate stream must be disposed before ToArray, or its last compressed block is not
		/// yet written into packed. ToArray still works on the closed MemoryStream.
		/// </summary>
		static byte[] PackedSlice()
		{
			var packed = new MemoryStream();
			using (var deflate = new DeflateStream(packed, CompressionMode.Compress))
			{
				var bytes = Encoding.UTF8.GetBytes(Samples.SliceXml());
				deflate.Write(bytes, 0, bytes.Length);
			}
			return packed.ToArray();
		}

		[Fact]
		public void DownloadFetchesThePreparedReportInPieces()
		{
			// With 200-byte pieces the packed sample needs at least three download calls. All of
			// them use id 7 rather than the report's Id 5, and a finished download makes no
			// DiscardReport call.
			var service = new TestSmart { Data = PackedSlice(), PieceSize = 200 };
			DataSlice data;
			Assert.True(DownloadReport.Download(null, service, new ReportInfo { Id = 5, Title = "Продажи" }, null, null, out data));
			Samples.AssertSameSlice(Samples.Slice(), data);
			Assert.Equal("PrepareReportId 5", service.Calls[0]);
			Assert.True(service.Calls.Count(c => c == "DownloadReport 7") >= 3);
			Assert.DoesNotContain("DiscardReport 7", service.Calls);

			service = new TestSmart { Data = PackedSlice() };
			// Passing a changed MDReport prepares that report by its title instead of by the saved
			// Id. With no PieceSize set, a single piece call is expected.
			Assert.True(DownloadReport.Download(null, service, new ReportInfo { Id = 5 }, new MDReport { Title = "Изменённый" }, null, out data));
			Assert.Equal(new[] { "PrepareReport Изменённый", "DownloadReport 7" }, service.Calls);
		}

		[Fact]
		public void CancelDiscardsTheReport()
		{
			var service = new TestSmart { Data = PackedSlice(), PieceSize = 200 };
			service.BeforePiece = delegate
			{
				// Invoke runs the click on the form's own thread. The expected calls show the
				// download stopping after one piece and discarding the prepared report, with
				// Download returning false and data null.
				var form = Application.OpenForms.OfType<DownloadReport>().Single();
				form.Invoke((Action)(() => form.buttonCancel.PerformClick()));
				// The piece is still on its way when Cancel is pressed: the window waits for it.
				System.Threading.Thread.Sleep(200);
			};
			DataSlice data;
			Assert.False(DownloadReport.Download(null, service, new ReportInfo { Id = 5 }, null, null, out data));
			Assert.Null(data);
			Assert.Equal(new[] { "PrepareReportId 5", "DownloadReport 7", "DiscardReport 7" }, service.Calls);
		}

		[Fact]
		public void ServiceFaultIsThrownToTheCaller()
		{
			// A service fault is not turned into a false result: the same FaultException reaches
			// the caller with its message unchanged.
			var service = new TestSmart { Fault = new FaultException("Отчёт не найден") };
			DataSlice data;
			var err = Assert.Throws<FaultException>(() => DownloadReport.Download(null, service, new ReportInfo { Id = 5 }, null, null, out data));
			Assert.Equal("Отчёт не найден", err.Message);
		}

		[Fact]
		public void UpdateIsDownloadedAndCheckedByHash()
		{
			var update = new UpdateInfo { Version = new AppVersion(9, 8, 7), FileName = "setup.exe" };
			// A fixed seed of 1 makes the 250000 random bytes the same on every run. The expected
			// hash is their MD5, in lower case.
			var bytes = new byte[250000];
			new Random(1).NextBytes(bytes);
			var service = new TestSmart { Data = bytes, Hash = GlobalFunctions.CalculateMD5Hash(new MemoryStream(bytes)).ToLowerInvariant() };
			string fileName = UpdateManager.GetSetupFileName(update);
			try
			{
				long last = 0;
				// The progress callback must always get the full size as its total, and its last
				// received count must equal that size.
				Assert.True(DownloadUpdate.DownloadFile(service, update, (received, total) => { last = received; Assert.Equal(bytes.Length, total); }));
				Assert.Equal(bytes, File.ReadAllBytes(fileName));
				Assert.Equal(bytes.Length, last);
				Assert.Contains("DownloadUpdate 9.8.7 102400", service.Calls);

				// A hash that does not match makes DownloadFile return false and delete the file
				// it wrote.
				service.Hash = "00";
				Assert.False(DownloadUpdate.DownloadFile(service, update, delegate { }));
				Assert.False(File.Exists(fileName));

				// The command file is read by the console in its OEM code page.
				var culture = Thread.CurrentThread.CurrentCulture;
				// The ru-RU culture's OEM code page is 866, the one the assertion below decodes
				// with. A Cyrillic setup name that contains a space must survive that encoding
				// inside quotes.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
				var install = new UpdateInfo { Version = update.Version, FileName = "Установка 2.exe" };
				try
				{
					// InstallUpdate writes the command file before it tries to run it, so the file
					// can still be checked after this Win32Exception. The culture is put back in
					// every case.
					UpdateManager.InstallUpdate(install);
				}
				catch (Win32Exception)
				{
					// No command processor runs it here.
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
				string cmdFile = Path.Combine(UpdateManager.GetUpdatePath(update), "runupdate.cmd");
				Assert.StartsWith("\"" + UpdateManager.GetSetupFileName(install) + "\"" + Environment.NewLine, Encoding.GetEncoding(866).GetString(File.ReadAllBytes(cmdFile)));
			}
			finally
			{
				// Removes the whole update folder, including the setup file and runupdate.cmd,
				// even when an assertion fails.
				Directory.Delete(UpdateManager.GetUpdatePath(update), true);
			}
		}
	}
}
