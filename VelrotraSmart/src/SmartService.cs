/*
 * Client proxy for ISmart built on WCF ClientBase, where most members forward straight to the
 * channel. The flat DownloadReport and DownloadUpdate forms pack their arguments into request
 * messages, then unpack the stream and MoreData from the reply. The DataSlice forms of ExecReport
 * and ExecReportId fetch the stream, inflate it as deflate data and load it into a new DataSlice.
 */
using System;
using System.ServiceModel;
using System.IO;
using System.IO.Compression;


namespace Velrotra.Smart
{
	public class SmartService : ClientBase<ISmart>, ISmart
	{
		public SmartService() {}
		public SmartService(string endpointConfigurationName) : base(endpointConfigurationName) {}
		public SmartService(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {}
		public SmartService(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {}
		public SmartService(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {}

		#region ISmart Members

		/// <summary>
		/// Must be the first call on an opened channel, since the contract marks it as the only
		/// initiating operation; SmartServiceAgent sends the login and password hash here.
		/// </summary>
		public UserInfo InitSession(string userName, string password)
		{
			return Channel.InitSession(userName, password);
		}

		public void EndSession()
		{
			// Terminating operation: after it the session is over, and the client must be closed
			// or aborted.
			Channel.EndSession();
		}

		public Cube FindCubeInfo(string cubeName)
		{
			return Channel.FindCubeInfo(cubeName);
		}

		public CubeMember[] GetMembers(string cubeName, string hierUName, CubeMember parent, int start, int count)
		{
			return Channel.GetMembers(cubeName, hierUName, parent, start, count);
		}

		public bool CheckForUpdate(AppVersion clientVersion, out UpdateInfo update)
		{
			return Channel.CheckForUpdate(clientVersion, out update);
		}

		public void DeleteReport(int reportId)
		{
			Channel.DeleteReport(reportId);
		}

		public void DiscardReport(int execId)
		{
			Channel.DiscardReport(execId);
		}

		public void DownloadReport(int execId, int maxBytes, int timeout, out Stream dataStream, out long moreData)
		{
			// Every field of the local struct is assigned before use, as C# requires for an
			// unassigned struct.
			DownloadReportRequest request;
			request.ExecId = execId;
			request.MaxBytes = maxBytes;
			request.Timeout = timeout;
			DownloadData data = Channel.DownloadReport(request);
			// Both values come straight from the reply; nothing is read from the stream here.
			dataStream = data.DataStream;
			moreData = data.MoreData;
		}

		public DownloadData DownloadReport(DownloadReportRequest request)
		{
			return Channel.DownloadReport(request);
		}

		public void DownloadUpdate(AppVersion version, long position, int maxBytes, out Stream dataStream, out long moreData)
		{
			DownloadUpdateRequest request;
			request.Version = version;
			request.Position = position;
			request.MaxBytes = maxBytes;
			DownloadData data = Channel.DownloadUpdate(request);
			dataStream = data.DataStream;
			moreData = data.MoreData;
		}

		public DownloadData DownloadUpdate(DownloadUpdateRequest request)
		{
			return Channel.DownloadUpdate(request);
		}

		public string GetUpdateMD5Hash(AppVersion version)
		{
			return Channel.GetUpdateMD5Hash(version);
		}

		public void ExecReport(MDReport report, FilterValueSet filterSet, out Stream dataStream)
		{
			Channel.ExecReport(report, filterSet, out dataStream);
		}

		/// <summary>
		/// Goes through the stream overload above rather than calling the channel directly.
		/// </summary>
		public void ExecReport(MDReport report, FilterValueSet filterSet, out DataSlice data)
		{
			Stream strm;
			ExecReport(report, filterSet, out strm);
			// The using statements close the received stream even if Load throws.
			using(strm)
			using(DeflateStream deflate = new DeflateStream(strm, CompressionMode.Decompress))
			{
				data = new DataSlice();
				// The stream must hold deflate-compressed data, and Load reads the slice from the
				// decompressed bytes.
				data.Load(deflate);
			}
		}

		public void ExecReportId(int reportId, FilterValueSet filterSet, out Stream data)
		{
			Channel.ExecReportId(reportId, filterSet, out data);
		}

		/// <summary>
		/// Same as the DataSlice form of ExecReport, but for a stored report id.
		/// </summary>
		public void ExecReportId(int reportId, FilterValueSet filterSet, out DataSlice data)
		{
			Stream strm;
			ExecReportId(reportId, filterSet, out strm);
			using (strm)
			using (DeflateStream deflate = new DeflateStream(strm, CompressionMode.Decompress))
			{
				data = new DataSlice();
				data.Load(deflate);
			}
		}

		public void LoadReport(int reportId, out MDReport report)
		{
			Channel.LoadReport(reportId, out report);
		}

		public void PrepareReport(MDReport report, FilterValueSet filterSet, out int execId)
		{
			Channel.PrepareReport(report, filterSet, out execId);
		}

		public void PrepareReportId(int reportId, FilterValueSet filterSet, out int execId)
		{
			Channel.PrepareReportId(reportId, filterSet, out execId);
		}

		public ReportInfo[] ReportList()
		{
			return Channel.ReportList();
		}

		public int SaveReport(int reportId, MDReport report)
		{
			return Channel.SaveReport(reportId, report);
		}
		#endregion
	}
}
