/*
 * WCF service contract for a session-based reporting service. InitSession must open the session
 * and EndSession closes it; every other operation is non-initiating and runs only inside that
 * session. A report can be run directly, or prepared into an execution id and then fetched in
 * pieces through DownloadReport, whose reply carries MoreData next to the stream. Overloads
 * without OperationContract are not part of the wire contract; SmartService implements them on the
 * client on top of the contract operations.
 */
using System.Resources;
using System.ServiceModel;
using System.IO;

namespace Velrotra.Smart
{
	[ServiceContract(Namespace = "http://velrotra.ru", SessionMode = SessionMode.Required)]
	public interface ISmart
	{
		/// <summary>
		/// Besides a normal return, this can fail with typed faults for logon, MD connection and
		/// SQL connection errors.
		/// </summary>
		[OperationContract(IsInitiating = true), FaultContract(typeof(LogonFault)), FaultContract(typeof(MDConnFault)), FaultContract(typeof(SqlConnFault))]
		UserInfo InitSession(string userName, string password);
		[OperationContract(IsInitiating = false, IsTerminating = true)]
		void EndSession();

		[OperationContract(IsInitiating = false)]
		Cube FindCubeInfo(string cubeName);
		[OperationContract(IsInitiating = false)]
		CubeMember[] GetMembers(string cubeName, string hierUName, CubeMember parent, int start, int count);
		[OperationContract(IsInitiating = false)]
		void DeleteReport(int reportId);
		[OperationContract(IsInitiating = false)]
		void ExecReport(MDReport report, FilterValueSet filterSet, out Stream dataStream);
		/// <summary>
		/// Not an operation: the client turns the returned stream into a DataSlice.
		/// </summary>
		void ExecReport(MDReport report, FilterValueSet filterSet, out DataSlice data);
		[OperationContract(IsInitiating = false)]
		void ExecReportId(int reportId, FilterValueSet filterSet, out Stream dataStream);
		void ExecReportId(int reportId, FilterValueSet filterSet, out DataSlice data);
		[OperationContract(IsInitiating = false)]
		void LoadReport(int reportId, out MDReport report);
		[OperationContract(IsInitiating = false)]
		ReportInfo[] ReportList();
		[OperationContract(IsInitiating = false)]
		int SaveReport(int reportId, MDReport report);
		[OperationContract(IsInitiating = false)]
		void PrepareReport(MDReport report, FilterValueSet filterSet, out int execId);
		[OperationContract(IsInitiating = false)]
		void PrepareReportId(int reportId, FilterValueSet filterSet, out int execId);
		[OperationContract(IsInitiating = false)]
		void DiscardReport(int execId);
		[OperationContract(IsInitiating = false)]
		DownloadData DownloadReport(DownloadReportRequest request);
		/// <summary>
		/// Flat form of the message-contract call above; the client packs its arguments into a
		/// DownloadReportRequest.
		/// </summary>
		void DownloadReport(int execId, int maxBytes, int timeout, out Stream dataStream, out long moreData);
		[OperationContract(IsInitiating = false)]
		bool CheckForUpdate(AppVersion clientVersion, out UpdateInfo update);
		[OperationContract(IsInitiating = false)]
		DownloadData DownloadUpdate(DownloadUpdateRequest request);
		void DownloadUpdate(AppVersion version, long position, int maxBytes, out Stream dataStream, out long moreData);
		[OperationContract(IsInitiating = false)]
		string GetUpdateMD5Hash(AppVersion version);
	}
}
