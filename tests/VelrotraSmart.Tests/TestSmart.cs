using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velrotra.Smart.Tests
{
	/// <summary>
	/// The test's own ISmart: serves Data in pieces of at most PieceSize bytes, as a report's data
	/// or as an update file, and records the calls it gets.
	/// </summary>
	class TestSmart : ISmart
	{
		public byte[] Data = new byte[0];
		/// <summary>
		/// With the maximum value, only maxBytes and the bytes left limit each piece.
		/// </summary>
		public int PieceSize = int.MaxValue;
		public string Hash;
		public Exception Fault;
		/// <summary>
		/// Runs before every piece, so a test can change Data or throw partway through a download.
		/// </summary>
		public Action BeforePiece = delegate { };
		public readonly List<string> Calls = new List<string>();
		/// <summary>
		/// Marks the end of the last piece served. DownloadReport has no position argument and
		/// continues from here.
		/// </summary>
		private int p_Served;

		private void Serve(long position, int maxBytes, out Stream dataStream, out long moreData)
		{
			BeforePiece();
			// For example, with 10 bytes, PieceSize 4 and maxBytes 100, position 8 gives min(100,
			// 4, 2) = 2 bytes and moreData 0.
			int count = (int)Math.Min(Math.Min(maxBytes, PieceSize), Data.Length - position);
			// The stream wraps that range of Data without copying it.
			dataStream = new MemoryStream(Data, (int)position, count);
			p_Served = (int)position + count;
			moreData = Data.Length - p_Served;
		}

		public void PrepareReport(MDReport report, FilterValueSet filterSet, out int execId)
		{
			Calls.Add("PrepareReport " + report.Title);
			// The id is fixed, so the download and discard calls in Calls show 7.
			execId = 7;
		}

		public void PrepareReportId(int reportId, FilterValueSet filterSet, out int execId)
		{
			// The fault is thrown before the call is recorded, so a failed call does not appear in
			// Calls.
			if (Fault != null)
				throw Fault;
			Calls.Add("PrepareReportId " + reportId);
			execId = 7;
		}

		public void DownloadReport(int execId, int maxBytes, int timeout, out Stream dataStream, out long moreData)
		{
			Calls.Add("DownloadReport " + execId);
			Serve(p_Served, maxBytes, out dataStream, out moreData);
		}

		public void DiscardReport(int execId)
		{
			Calls.Add("DiscardReport " + execId);
		}

		public void DownloadUpdate(AppVersion version, long position, int maxBytes, out Stream dataStream, out long moreData)
		{
			Calls.Add("DownloadUpdate " + version + " " + position);
			Serve(position, maxBytes, out dataStream, out moreData);
		}

		public string GetUpdateMD5Hash(AppVersion version)
		{
			return Hash;
		}

		/// <summary>
		/// Members that no test uses throw, so any unexpected call makes the test fail.
		/// </summary>
		public UserInfo InitSession(string userName, string password) { throw new NotImplementedException(); }
		public void EndSession() { throw new NotImplementedException(); }
		public Cube FindCubeInfo(string cubeName) { throw new NotImplementedException(); }
		public CubeMember[] GetMembers(string cubeName, string hierUName, CubeMember parent, int start, int count) { throw new NotImplementedException(); }
		public void DeleteReport(int reportId) { throw new NotImplementedException(); }
		public void ExecReport(MDReport report, FilterValueSet filterSet, out Stream dataStream) { throw new NotImplementedException(); }
		public void ExecReport(MDReport report, FilterValueSet filterSet, out DataSlice data) { throw new NotImplementedException(); }
		public void ExecReportId(int reportId, FilterValueSet filterSet, out Stream dataStream) { throw new NotImplementedException(); }
		public void ExecReportId(int reportId, FilterValueSet filterSet, out DataSlice data) { throw new NotImplementedException(); }
		public void LoadReport(int reportId, out MDReport report) { throw new NotImplementedException(); }
		public ReportInfo[] ReportList() { throw new NotImplementedException(); }
		public int SaveReport(int reportId, MDReport report) { throw new NotImplementedException(); }
		public DownloadData DownloadReport(DownloadReportRequest request) { throw new NotImplementedException(); }
		public bool CheckForUpdate(AppVersion clientVersion, out UpdateInfo update) { throw new NotImplementedException(); }
		public DownloadData DownloadUpdate(DownloadUpdateRequest request) { throw new NotImplementedException(); }
	}

	static class Modal
	{
		/// <summary>
		/// Runs act on the first form of type T once it is shown, as a user would act on a modal
		/// dialog that the code under test opens.
		/// </summary>
		public static void OnShown<T>(Action<T> act) where T : Form
		{
			// Set to null first so that the delegate can refer to itself when it unsubscribes.
			EventHandler handler = null;
			handler = delegate
			{
				// Idle fires whenever the thread's message loop has nothing to do, so this keeps
				// checking until a visible T exists.
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				// Unsubscribing before act makes the action run only once, even if act pumps
				// messages.
				Application.Idle -= handler;
				act(form);
			};
			// Application.Idle belongs to the calling thread, so the dialog must run its loop on
			// this thread.
			Application.Idle += handler;
		}
	}
}
