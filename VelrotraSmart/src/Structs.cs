/*
 * Types exchanged with the service: report list entries, message contracts for chunked report and
 * update downloads, an error description and the proxy choice.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.IO;

namespace Velrotra.Smart
{
	#region structs
	/// <summary>
	/// Описание ошибки грамматики XmlAnalysis
	/// </summary>
	public struct XmlAnalysisError
	{
		public uint ErrorCode;
		public string Description;
	}

	[DataContract]
	public struct ReportInfo
	{
		[DataMember] public int Id;
		[DataMember] public string Title;
		[DataMember] public bool Public;
	}

	/// <summary>
	/// Body of DownloadReport; the flat overload fills it from its execId, maxBytes and timeout
	/// arguments.
	/// </summary>
	[MessageContract]
	public struct DownloadReportRequest
	{
		[MessageBodyMember] public int ExecId;
		[MessageBodyMember] public int MaxBytes;
		[MessageBodyMember] public int Timeout;
	}

	[MessageContract]
	public struct DownloadData
	{
		/// <summary>
		/// Sent as a header, because in a streamed message contract the stream must be the only
		/// body member.
		/// </summary>
		[MessageHeader] public long MoreData;
		[MessageBodyMember] public Stream DataStream;
	}

	[MessageContract]
	public struct DownloadUpdateRequest
	{
		[MessageBodyMember] public AppVersion Version;
		[MessageBodyMember] public long Position;
		[MessageBodyMember] public int MaxBytes;
	}
	#endregion

	#region enumerations
	/// <summary>
	/// None clears the default proxy, IE restores the system proxy captured at first use, and
	/// Custom builds a proxy from address and port.
	/// </summary>
	public enum ProxyType
	{
		None,
		IE,
		Custom
	}
	#endregion
}
